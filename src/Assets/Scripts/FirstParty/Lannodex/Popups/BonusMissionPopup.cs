/*
 * Shows one active bonus mission: its giver, a localized task blurb, a live countdown and a
 * progress bar, plus the reward sprite. DisplayBonusMission must run first, because it stores the
 * mission and its looked-up BonusMissionData, which the timer, progress bar and blurb then read.
 * Update refreshes the countdown every frame. The popup shows one of two layouts: a play button
 * before the player accepts, or progress meters after. AcceptMission raises AcceptMissionEvent and
 * switches to the accepted layout.
 */
using System;
using QuameVio.BubbleShooter;
using QuameVio.Frameworks.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
	public class BonusMissionPopup : ClosePopup
	{
		public event Action AcceptMissionEvent;

		/// <summary>
		/// The giver animation is activated before the base intro runs, so it is visible as the
		/// popup animates in.
		/// </summary>
		protected override void OnIntroStart()
		{
			ShowAnimations();
			base.OnIntroStart();
		}

		#region Animating
		private void ShowAnimations()
		{
			if (m_missionGiverAnim != null)
				m_missionGiverAnim.gameObject.SetActive(true);
		}
		#endregion

		#region Initialization
		/// <summary>
		/// The mission is stored before the database lookup. If the lookup fails, the method
		/// returns after logging, but the per-frame timer still counts down for this mission while
		/// the rest of the UI keeps its previous content.
		/// </summary>
		public void DisplayBonusMission(ActiveBonusMission mission, Sprite rewardSprite)
		{
			m_activeBonusMission = mission;
			BonusMissionData? potentialBonusData = m_bonusMissionDatabase.GetMissionInfo(mission.bonusMissionId);
			if (!potentialBonusData.HasValue)
			{
				LogIt.Error("BonusMissionPopup", "Could not find BonusMissionData.");
				return;
			}
			m_bonusMissionData = potentialBonusData.Value;

			string giverFirstName = m_mivilinDatabase.GetFirstName(m_bonusMissionData.giverMivilinId);
			// The subheader is the giver's first name, a space, then the localized text for the
			// key "has a task!".
			m_subheaderText.text = giverFirstName + " " + Localization.GetText(hasATaskLocalizationKey);

			InstantiateMivilinAnim();
			DisplayBlurb(m_bonusMissionData);
			// These calls must follow the assignments above, since they read m_activeBonusMission
			// and m_bonusMissionData.
			UpdateTimer();
			UpdateProgressBar();

			//Display Reward Booster
			m_rewardImage.sprite = rewardSprite;

			// An accepted mission shows the meters and hides play; otherwise the reverse.
			// AcceptMission produces the same end state.
			if (mission.playerHasAccepted)
			{
				ShowProgressMeters();
				HidePlayButton();
			}
			else
			{
				ShowPlayButton();
				HideProgressMeters();
			}
		}

		/// <summary>
		/// Fills the meter with progress over the required quantity, clamped to 0..1. For example,
		/// 7 of 10 fills 0.7, while 12 of 10 clamps to a full bar but the label still reads
		/// "12/10".
		/// </summary>
		private void UpdateProgressBar()
		{
			float amount = (float)m_activeBonusMission.progress / (float)m_bonusMissionData.quantityRequired;
			amount = Mathf.Clamp(amount, 0, 1);

			Debug.Log("Got progress " + amount);
			// Both the meter's initial value and its current fill are set, so it shows the value
			// directly.
			m_progressMeter.SetInitialValue(amount);
			m_progressMeter.fillAmount = amount;

			m_progressNumberText.text = m_activeBonusMission.progress + "/" + m_bonusMissionData.quantityRequired;
		}
		/// <summary>
		/// Raises the event first and then changes only this popup's own layout; the mission object
		/// itself is not modified here.
		/// </summary>
		public void AcceptMission()
		{
			if (AcceptMissionEvent != null)
				AcceptMissionEvent();

			HidePlayButton();
			ShowProgressMeters();
		}

		private void ShowProgressMeters()
		{
			m_progressBarsParent.gameObject.SetActive(true);
		}

		private void HideProgressMeters()
		{
			m_progressBarsParent.gameObject.SetActive(false);
		}

		private void ShowPlayButton()
		{
			m_playButtonParent.gameObject.SetActive(true);
		}

		private void HidePlayButton()
		{
			m_playButtonParent.gameObject.SetActive(false);
		}
		#endregion

		#region Updates
		/// <summary>
		/// The timer text is recomputed every frame from the stored expiration.
		/// </summary>
		protected override void Update()
		{
			UpdateTimer();
			base.Update();
		}

		/// <summary>
		/// Clears the text while no mission has been shown yet, because Update can run before
		/// DisplayBonusMission. Otherwise it shows the expiration minus the current local time.
		/// </summary>
		private void UpdateTimer()
		{
			if (m_activeBonusMission == null)
			{
				m_timerText.text = String.Empty;
				return;
			}

			TimeSpan timeLeft = m_activeBonusMission.expiration - DateTimeOffset.Now;
			m_timerText.text = timeLeft.ToPrettyString();
		}
		#endregion

		#region Private Unity Methods
		[SerializeField]
		protected Text m_subheaderText;
		[SerializeField]
		private Transform m_missionGiverAnimParent;
		[SerializeField]
		private Text m_missionBlurbText;
		[SerializeField]
		private Text m_timerText;
		[SerializeField]
		private MivilinDatabase m_mivilinDatabase;
		[SerializeField]
		private BonusMissionDatabase m_bonusMissionDatabase;
		[SerializeField]
		private Transform m_playButtonParent;
		[SerializeField]
		private Transform m_progressBarsParent;
		[SerializeField]
		private UIImagerFillMeter m_progressMeter;
		[SerializeField]
		private Text m_progressNumberText;
		[SerializeField]
		private Image m_rewardImage;
		#endregion

		private GameObject m_missionGiverAnim;

		private const string hasATaskLocalizationKey = "has a task!";
		private BonusMissionData m_bonusMissionData;
		private ActiveBonusMission m_activeBonusMission;

		/// <summary>
		/// Destroys any previous giver animation so repeated displays do not stack copies.
		/// </summary>
		private void InstantiateMivilinAnim()
		{
			//Remove the old animation first
			if (m_missionGiverAnim != null)
				UnityEngine.Object.Destroy(m_missionGiverAnim);

			
			Debug.LogError("BonusMissionPopup no longer loads animations correctly. Please use the CollectionNpcAnimationLoader!");
		}

		/// <summary>
		/// The giver animation is deactivated only once the outro has finished, so it stays visible
		/// while the popup animates out.
		/// </summary>
		protected override void OnOutroEnd()
		{
			HideAnimations();
			base.OnOutroEnd();
		}

		private void HideAnimations()
		{
			if (m_missionGiverAnim != null)
				m_missionGiverAnim.gameObject.SetActive(false);
		}

		/// <summary>
		/// Picks a localized format string by mission type and fills its placeholder with the
		/// required quantity. For example, CollectRedBubbles with quantityRequired 30 formats
		/// "BonusMissionBlurb_CollectRedBubbles" with "30".
		/// </summary>
		protected virtual void DisplayBlurb(BonusMissionData bData)
		{
			string blurb = String.Empty;
			switch (bData.missionType)
			{
			case BonusMissionType.CollectAnyColor:
				blurb = String.Format(
					Localization.GetText("BonusMissionBlurb_CollectBubbles"), bData.quantityRequired.ToString());
				break;

			case BonusMissionType.CollectBlueBubbles:
				blurb = String.Format(
					Localization.GetText("BonusMissionBlurb_CollectBlueBubbles"), bData.quantityRequired.ToString());
				break;

			case BonusMissionType.CollectGreenBubbles:
				blurb = String.Format(
					Localization.GetText("BonusMissionBlurb_CollectGreenBubbles"), bData.quantityRequired.ToString());
				break;

			case BonusMissionType.CollectMissionItems:
				blurb = String.Format(
					Localization.GetText("BonusMissionBlurb_CollectItemBubbles"), bData.quantityRequired.ToString());
				break;

			case BonusMissionType.CollectOrangeBubbles:
				blurb = String.Format(
					Localization.GetText("BonusMissionBlurb_CollectOrangeBubbles"), bData.quantityRequired.ToString());
				break;

			case BonusMissionType.CollectPurpleBubbles:
				blurb = String.Format(
					Localization.GetText("BonusMissionBlurb_CollectPurpleBubbles"), bData.quantityRequired.ToString());
				break;

			case BonusMissionType.CollectRedBubbles:
				blurb = String.Format(
					Localization.GetText("BonusMissionBlurb_CollectRedBubbles"), bData.quantityRequired.ToString());
				break;

			case BonusMissionType.CollectYellowBubbles:
				blurb = String.Format(
					Localization.GetText("BonusMissionBlurb_CollectYellowBubbles"), bData.quantityRequired.ToString());
				break;

			case BonusMissionType.UseSuperAbility:
				blurb = String.Format(
					Localization.GetText("BonusMissionBlurb_UseSuperAbility"), bData.quantityRequired.ToString());
				break;

			// An unrecognized type is logged and the blurb text is set to empty.
			default:
				LogIt.Error("BonusMissionPopup", "Received BonusMissionType " + bData.missionType);
				break;
			}

			m_missionBlurbText.text = blurb;
		}
	}
}
