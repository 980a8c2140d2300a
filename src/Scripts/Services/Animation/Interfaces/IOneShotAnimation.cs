/*
 * Animation contract that is started with Play, reports isPlaying, and raises start and end events
 * typed to pass an IOneShotAnimation.
 */
using UnityEngine;
using System;

namespace QuameVio.BubbleShooter {
	public interface IOneShotAnimation {
		event Action<IOneShotAnimation> StartEvent;
		event Action<IOneShotAnimation> EndEvent;
		void Play();
		bool isPlaying { get; }
	}
}
