/*
 * Popup contract with intro and outro start and end events typed to pass an IPopup, plus on,
 * interactable, transition and active-object state.
 */
using System;

namespace QuameVio.BubbleShooter {
	public interface IPopup {
		event Action<IPopup> IntroStartEvent;
		event Action<IPopup> IntroEndEvent;
		event Action<IPopup> OutroStartEvent;
		event Action<IPopup> OutroEndEvent;
		bool isOn { get; set; }
		bool interactable { get; set; }
		bool isTransitioningIn { get; }
		bool isTransitioningOut { get; }
		bool gameObjectActive { get; set; }
	}
}
