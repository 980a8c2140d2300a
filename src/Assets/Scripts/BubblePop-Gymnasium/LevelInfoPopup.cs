/*
 * Adds a Play button and a level label to ClosePopup. Play raises PlayEvent with the stored index,
 * and closing raises CancelEvent after the base close handling.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter
{
	/// <summary>The popup before a level: Play starts the level shown, closing it cancels.</summary>
	public class LevelInfoPopup : ClosePopup
	{
		public event Action<int> PlayEvent;
		public event Action CancelEvent;

		[SerializeField]
		private Button playButton;
		[SerializeField]
		private Text levelText;

		private int m_levelIndex;
		public int levelIndex
		{
			get { return m_levelIndex; }
			set
			{
				m_levelIndex = value;
				if (levelText)
				{
					// The label is 1-based, so index 0 shows "1".
					levelText.text = (m_levelIndex + 1).ToString();
				}
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			playButton.onClick.AddListener(OnPlayClicked);
		}

		protected override void OnDisable()
		{
			if (playButton)
			{
				playButton.onClick.RemoveListener(OnPlayClicked);
			}
			base.OnDisable();
		}

		protected virtual void OnPlayClicked()
		{
			if (PlayEvent != null)
			{
				// Passes the stored 0-based index, not the number shown.
				PlayEvent(levelIndex);
			}
		}

		protected override void OnCloseClicked()
		{
			// The base close handling runs before listeners hear the cancel.
			base.OnCloseClicked();
			if (CancelEvent != null)
			{
				CancelEvent();
			}
		}
	}
}
