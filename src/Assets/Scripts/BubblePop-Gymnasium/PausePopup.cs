/*
 * Turns the pause popup's toggles and quit button into events. Listeners are attached in OnEnable
 * and removed in OnDisable, so controls changed while the popup is disabled raise nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter
{
	/// <summary>The pause popup: the level, sound and music toggles, quit; closing it resumes.</summary>
	public class PausePopup : ClosePopup
	{
		public event Action<bool> SfxToggleEvent;
		public event Action<bool> BgmToggleEvent;
		public event Action QuitEvent;

		[SerializeField]
		private Toggle sfxToggle;
		[SerializeField]
		private Toggle bgmToggle;
		[SerializeField]
		private Button quitButton;
		[SerializeField]
		private Text levelText;

		public int levelIndex
		{
			// Write-only: the index is only shown, 1-based, and not kept.
			set
			{
				if (levelText)
				{
					levelText.text = (value + 1).ToString();
				}
			}
		}

		public void SetSfxToggleValue(bool isOn)
		{
			// A Unity Toggle raises onValueChanged when isOn changes. While enabled, this echoes
			// through SfxToggleEvent; call it before enabling to set the value quietly.
			sfxToggle.isOn = isOn;
		}

		public void SetBgmToggleValue(bool isOn)
		{
			// Same echo through BgmToggleEvent as the sound toggle.
			bgmToggle.isOn = isOn;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			sfxToggle.onValueChanged.AddListener(OnSfxToggled);
			bgmToggle.onValueChanged.AddListener(OnBgmToggled);
			quitButton.onClick.AddListener(OnQuitClicked);
		}

		protected override void OnDisable()
		{
			// Each control is checked because any may already be destroyed when the popup is
			// disabled.
			if (sfxToggle)
			{
				sfxToggle.onValueChanged.RemoveListener(OnSfxToggled);
			}
			if (bgmToggle)
			{
				bgmToggle.onValueChanged.RemoveListener(OnBgmToggled);
			}
			if (quitButton)
			{
				quitButton.onClick.RemoveListener(OnQuitClicked);
			}
			base.OnDisable();
		}

		private void OnSfxToggled(bool isOn)
		{
			if (SfxToggleEvent != null)
			{
				SfxToggleEvent(isOn);
			}
		}

		private void OnBgmToggled(bool isOn)
		{
			if (BgmToggleEvent != null)
			{
				BgmToggleEvent(isOn);
			}
		}

		private void OnQuitClicked()
		{
			if (QuitEvent != null)
			{
				QuitEvent();
			}
		}
	}
}
