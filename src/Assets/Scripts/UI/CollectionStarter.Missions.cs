using System.Collections;
using QuameVio.BubbleShooter;
using QuameVio.Frameworks.Localization;
using QuameVio.Lannodex;
using UnityEngine;

/// <summary>
/// The main-mission steps of the collection screen's start, as CollectionStarter runs them: the questions asked of
/// the MissionService, and the mission popups, each shown until the player closes it.
/// </summary>
public partial class CollectionStarter
{
	private const string NEW_MISSION_POPUP_KEY = "NewMissionPopup";

	[SerializeField]
	private MissionService m_missionService;
	[SerializeField]
	private PopupService m_popupService;
	[SerializeField]
	private CollectionHudManager m_hud;

	private bool GetMainMissionIsInProgress()
	{
		return m_missionService.missionIsInProgress;
	}

	private bool GetItemsWereJustCollected()
	{
		return m_missionService.GetItemsWereJustCollected();
	}

	private bool GetAllItemsWereJustCollected()
	{
		return m_missionService.GetAllItemsAreCollected();
	}

	/// <summary>The mission's progress popup (items collected so far), until it is closed.</summary>
	private IEnumerator ShowItemMissionProgress()
	{
		yield return StartCoroutine(ShowMainMissionHudPopup());
	}

	/// <summary>The popup asking to find the mivilin the collected items lead to, until it is closed.</summary>
	private IEnumerator ShowFindMivilinPopup()
	{
		yield return StartCoroutine(ShowMainMissionHudPopup());
	}

	/// <summary>
	/// The main mission HUD opens the progress popup, or the find-mivilin popup once every item is collected;
	/// both end with the HUD's MissionPopupClosed.
	/// </summary>
	private IEnumerator ShowMainMissionHudPopup()
	{
		MainMissionHud missionHud = m_hud.mainMissionHud;
		bool closed = false;
		System.Action handleClosed = () => closed = true;

		missionHud.MissionPopupClosed += handleClosed;
		missionHud.ShowMission(m_missionService.GetCurrentMissionInfo());
		missionHud.HandleMissionHudClicked();
		while (!closed)
		{
			yield return null;
		}
		missionHud.MissionPopupClosed -= handleClosed;
	}

	/// <summary>The new mission popup; closing it accepts the mission, Play also starts the next level.</summary>
	private IEnumerator ShowNewMainMissionPopup()
	{
		MissionInfo missionInfo = m_missionService.GetCurrentMissionInfo();
		if (missionInfo == null)
		{
			LogIt.Error("CollectionStarter", "There is no mission to offer.");
			yield break;
		}

		NewMissionPopup popup = m_popupService.GetPopup<NewMissionPopup>(NEW_MISSION_POPUP_KEY);
		bool closed = false;
		bool playRequested = false;
		System.Action handleClose = () => closed = true;
		System.Action handlePlay = () => { playRequested = true; closed = true; };
		popup.CloseEvent += handleClose;
		popup.PlayEvent += handlePlay;

		MissionPopupData popupData = new MissionPopupData();
		popupData.itemGoals = m_missionService.GetItemGoals(missionInfo.missionId);
		popupData.localizedBlurb = Localization.GetText(missionInfo.missionStartBlurb);
		popupData.missionId = missionInfo.missionId;
		popup.PopulateMissionData(popupData);
		m_popupService.OpenPopup(popup);

		while (!closed)
		{
			yield return null;
		}

		popup.CloseEvent -= handleClose;
		popup.PlayEvent -= handlePlay;
		m_missionService.AcceptMission(missionInfo.missionId);
		m_popupService.ClosePopup(popup);

		if (playRequested)
		{
			InputLocker.Reset();
			m_hud.HandleGameplayRequested();
		}
	}
}
