/*
 * Turns clicks on the about popup's three buttons into its three events, and writes the
 * application version into its text each time the intro starts. Listeners are added in OnEnable
 * after the base class runs, and removed in OnDisable before it, so each button has one listener
 * while the popup is enabled. A click with no subscriber raises nothing.
 */
using System;
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
	/// <summary>
	/// The about popup: the game's version, the support button, and the debug buttons (level menu, a new daily
	/// gift); closing it closes it.
	/// </summary>
	public class AboutPopup : ClosePopup
	{
		public event Action DebugLevelMenuRequested;
		public event Action NewDailyGiftRequested;
		public event Action SupportClickEvent;

		[SerializeField]
		private Button m_supportButton;
		[SerializeField]
		private Button m_debugLevelMenuButton;
		[SerializeField]
		private Button m_newDailyGiftButton;
		[SerializeField]
		private Text m_versionText;

		protected override void OnEnable()
		{
			base.OnEnable();
			m_supportButton.onClick.AddListener(OnSupportClicked);
			m_debugLevelMenuButton.onClick.AddListener(OnDebugLevelMenuClicked);
			m_newDailyGiftButton.onClick.AddListener(OnNewDailyGiftClicked);
		}

		/// <summary>
		/// Unity's bool test on a button is false once the button is destroyed, as during scene
		/// unload, so removal is skipped there.
		/// </summary>
		protected override void OnDisable()
		{
			if (m_supportButton)
			{
				m_supportButton.onClick.RemoveListener(OnSupportClicked);
			}
			if (m_debugLevelMenuButton)
			{
				m_debugLevelMenuButton.onClick.RemoveListener(OnDebugLevelMenuClicked);
			}
			if (m_newDailyGiftButton)
			{
				m_newDailyGiftButton.onClick.RemoveListener(OnNewDailyGiftClicked);
			}
			base.OnDisable();
		}

		protected override void OnIntroStart()
		{
			base.OnIntroStart();
			// An Application.version of "1.2.0" shows as "v1.2.0"; it is set on each intro, not
			// once.
			m_versionText.text = "v" + Application.version;
		}

		private void OnSupportClicked()
		{
			if (SupportClickEvent != null)
			{
				SupportClickEvent();
			}
		}

		private void OnDebugLevelMenuClicked()
		{
			if (DebugLevelMenuRequested != null)
			{
				DebugLevelMenuRequested();
			}
		}

		private void OnNewDailyGiftClicked()
		{
			if (NewDailyGiftRequested != null)
			{
				NewDailyGiftRequested();
			}
		}
	}
}
