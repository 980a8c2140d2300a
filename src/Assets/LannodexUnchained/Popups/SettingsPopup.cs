using System;
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
	/// <summary>
	/// The settings popup of the collection screen: sound and music toggles (showing the volumes in force when it
	/// opens), the about popup, and inviting friends; closing it closes it.
	/// </summary>
	public class SettingsPopup : ClosePopup
	{
		public event Action<bool> BgmToggleEvent;
		public event Action<bool> SfxToggleEvent;
		public event Action AboutButtonClicked;
		public event Action InviteFriendsClicked;

		[SerializeField]
		private Toggle m_sfxToggle;
		[SerializeField]
		private Toggle m_bgmToggle;
		[SerializeField]
		private Button m_aboutButton;
		[SerializeField]
		private Button m_inviteFriendsButton;

		private bool m_showingVolumes;

		protected override void OnEnable()
		{
			base.OnEnable();
			m_sfxToggle.onValueChanged.AddListener(OnSfxToggled);
			m_bgmToggle.onValueChanged.AddListener(OnBgmToggled);
			m_aboutButton.onClick.AddListener(OnAboutClicked);
			m_inviteFriendsButton.onClick.AddListener(OnInviteFriendsClicked);
		}

		protected override void OnDisable()
		{
			if (m_sfxToggle)
			{
				m_sfxToggle.onValueChanged.RemoveListener(OnSfxToggled);
			}
			if (m_bgmToggle)
			{
				m_bgmToggle.onValueChanged.RemoveListener(OnBgmToggled);
			}
			if (m_aboutButton)
			{
				m_aboutButton.onClick.RemoveListener(OnAboutClicked);
			}
			if (m_inviteFriendsButton)
			{
				m_inviteFriendsButton.onClick.RemoveListener(OnInviteFriendsClicked);
			}
			base.OnDisable();
		}

		protected override void OnIntroStart()
		{
			base.OnIntroStart();

			// The toggles show what is in force; setting them is not the player's choice, so it raises nothing.
			m_showingVolumes = true;
			m_sfxToggle.isOn = AudioManager.instance.sfxVolume > 0f;
			m_bgmToggle.isOn = AudioManager.instance.bgmVolume > 0f;
			m_showingVolumes = false;
		}

		private void OnSfxToggled(bool isOn)
		{
			if (!m_showingVolumes && SfxToggleEvent != null)
			{
				SfxToggleEvent(isOn);
			}
		}

		private void OnBgmToggled(bool isOn)
		{
			if (!m_showingVolumes && BgmToggleEvent != null)
			{
				BgmToggleEvent(isOn);
			}
		}

		private void OnAboutClicked()
		{
			if (AboutButtonClicked != null)
			{
				AboutButtonClicked();
			}
		}

		private void OnInviteFriendsClicked()
		{
			if (InviteFriendsClicked != null)
			{
				InviteFriendsClicked();
			}
		}
	}
}
