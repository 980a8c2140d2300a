/*
 * Shows a reward sprite inside a treasure chest and reveals it when the chest button is clicked.
 * The chest's open state is stored only in the Animator's "isOpen" bool. After the reveal, a short
 * delay passes before CloseEvent is raised.
 */
using System;
using System.Collections;
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
	public class BonusMissionRewardPopup : AnimatorPopup
	{
		public event Action CloseEvent;

		/// <summary>
		/// Sets the reward sprite and resets the chest to closed, so each display starts unopened.
		/// </summary>
		public void DisplayReward(Sprite rewardSprite)
		{
			m_rewardImage.sprite = rewardSprite;
			chestIsOpen = false;
		}

		/// <summary>
		/// Listener registration is paired with OnDisable, so the click handler is attached only
		/// while the popup is active.
		/// </summary>
		private void OnEnable()
		{
			m_chestRevealButton.onClick.AddListener(HandleChestRevealButtonClicked);
		}

		private void OnDisable()
		{
			m_chestRevealButton.onClick.RemoveListener(HandleChestRevealButtonClicked);
		}

		/// <summary>
		/// Each click starts a separate routine, and each routine raises CloseEvent after its own
		/// delay.
		/// </summary>
		private void HandleChestRevealButtonClicked()
		{
			StartCoroutine(ChestRevealRoutine());
		}

		private IEnumerator ChestRevealRoutine()
		{
			chestIsOpen = true;
			// Gives the opening animation two seconds of scaled game time before the close
			// notification.
			yield return new WaitForSeconds(2f);
			
			if (CloseEvent != null)
				CloseEvent();
		}

		/// <summary>
		/// The chest state is read from and written to the Animator parameter rather than a field,
		/// so the popup and the animation cannot drift apart.
		/// </summary>
		private bool chestIsOpen
		{
			get
			{
				return m_treasureChestAnimator.GetBool(chestAnimatorKey);
			}
			set
			{
				m_treasureChestAnimator.SetBool(chestAnimatorKey, value);
			}
		}

		#region Private Unity Methods
		[SerializeField]
		private BonusMissionDatabase m_bonusMissionDatabase;

		[SerializeField]
		private Button m_chestRevealButton;

		[SerializeField]
		private Animator m_treasureChestAnimator;

		[SerializeField]
		private Image m_rewardImage;
		#endregion

		private const string chestAnimatorKey = "isOpen";
	}
}
