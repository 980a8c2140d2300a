using System;
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
	/// <summary>
	/// The neutral age gate of the title screen: the player picks an age with the up and down buttons (no age is
	/// suggested, so Confirm waits for one) and confirms it. It cannot be dismissed without an answer.
	/// </summary>
	public class AgeGatePopup : AnimatorPopup
	{
		public event Action<int> AgeReceived;

		[SerializeField]
		private Text m_ageText;
		[SerializeField]
		private Button m_increaseAgeButton;
		[SerializeField]
		private Button m_decreaseAgeButton;
		[SerializeField]
		private Button m_confirmButton;
		[SerializeField]
		private int m_maxAge = 99;

		private const int NO_AGE = 0;
		private int m_age = NO_AGE;

		private void OnEnable()
		{
			m_increaseAgeButton.onClick.AddListener(OnIncreaseAgeClicked);
			m_decreaseAgeButton.onClick.AddListener(OnDecreaseAgeClicked);
			m_confirmButton.onClick.AddListener(OnConfirmClicked);
			UpdateView();
		}

		private void OnDisable()
		{
			if (m_increaseAgeButton)
			{
				m_increaseAgeButton.onClick.RemoveListener(OnIncreaseAgeClicked);
			}
			if (m_decreaseAgeButton)
			{
				m_decreaseAgeButton.onClick.RemoveListener(OnDecreaseAgeClicked);
			}
			if (m_confirmButton)
			{
				m_confirmButton.onClick.RemoveListener(OnConfirmClicked);
			}
		}

		private void OnIncreaseAgeClicked()
		{
			m_age = Mathf.Min(m_age + 1, m_maxAge);
			UpdateView();
		}

		private void OnDecreaseAgeClicked()
		{
			m_age = Mathf.Max(m_age - 1, NO_AGE + 1);
			UpdateView();
		}

		private void OnConfirmClicked()
		{
			if (m_age == NO_AGE || !isOn || isTransitioningOut)
			{
				return;
			}

			if (AgeReceived != null)
			{
				AgeReceived(m_age);
			}
		}

		private void UpdateView()
		{
			m_ageText.text = m_age == NO_AGE ? "--" : m_age.ToString();
			m_confirmButton.interactable = m_age != NO_AGE;
		}
	}
}
