using System;
using QuameVio.Frameworks.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
	/// <summary>
	/// The play button of the collection HUD: shows the next level to play and asks for it when pressed.
	/// </summary>
	public class PlayButtonHud : MonoBehaviour
	{
		public event Action PlayGameplayRequested;

		private const string LEVEL_TEXT_ID = "Level";

		[SerializeField]
		private Button m_playButton;
		[SerializeField]
		private Text m_levelText;

		private int m_level;

		/// <summary>The level number (from 1) that the button plays.</summary>
		public int level
		{
			get { return m_level; }
			set
			{
				m_level = value;
				m_levelText.text = Localization.GetText(LEVEL_TEXT_ID) + " " + m_level;
			}
		}

		private void OnEnable()
		{
			m_playButton.onClick.AddListener(HandlePlayButtonClicked);
		}

		private void OnDisable()
		{
			if (m_playButton)
			{
				m_playButton.onClick.RemoveListener(HandlePlayButtonClicked);
			}
		}

		private void HandlePlayButtonClicked()
		{
			if (PlayGameplayRequested != null)
			{
				PlayGameplayRequested();
			}
		}
	}
}
