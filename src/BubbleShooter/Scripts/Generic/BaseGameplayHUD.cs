/*
 * Turns pause-button clicks into PauseButtonClickEvent unless PAUSE is locked in InputLocker. Init
 * stores the shooter, then calls Setup, then Bind, which subclasses can extend. isOn and
 * interactable are passed through to animatorPopup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter
{
	public class BaseGameplayHUD : MonoBehaviour
	{
		[SerializeField]
		protected Button pauseButton = null;
		public Canvas canvas;
		public CanvasGroup canvasGroup;
		public AnimatorPopup animatorPopup = null;
		
		public event System.Action PauseButtonClickEvent;

		public bool isOn
		{
			get { return animatorPopup.isOn; }
			set { animatorPopup.isOn = value; }
		}

		private bool m_interactable;
		public bool interactable
		{
			get { return m_interactable; }
			set
			{
				m_interactable = value;
				// The getter returns this cached value, not the popup's own state.
				animatorPopup.interactable = m_interactable;
			}
		}

		public BubbleShooter bubbleShooter { get; protected set; }

		/// <summary>
		/// This method should initialized and setup the HUD.
		/// </summary>
		/// <param name="bubbleShooter">BubbleShooter.</param>
		public virtual void Init(BubbleShooter bubbleShooter)
		{
			this.bubbleShooter = bubbleShooter;
			Setup();
			Bind();
		}

		protected virtual void Setup()
		{
		}

		protected virtual void OnDestroy()
		{
			UnBind();
		}

		protected virtual void Bind()
		{
			pauseButton.onClick.AddListener(OnPauseClicked);
		}

		protected virtual void UnBind()
		{
			// This uses Unity's object check, so an already destroyed button is skipped during
			// teardown.
			if (pauseButton)
				pauseButton.onClick.RemoveListener(OnPauseClicked);
		}

		private void OnPauseClicked()
		{
			// A click made while PAUSE is locked is dropped silently.
			if (InputLocker.IsLocked(InputLocker.Inputs.PAUSE))
				return;

			if (PauseButtonClickEvent != null)
				PauseButtonClickEvent();
		}
	}
}
