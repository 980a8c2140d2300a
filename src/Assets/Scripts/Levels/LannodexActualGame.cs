/*
 * Runs one level of the bubble-shooter game on top of ActualGame. Init stores the level data and
 * opens a level-info popup. Pressing play there builds or reloads the bubble shooter and HUD,
 * applies pre-level boosters from the level configuration and starts the game. On a win it adds
 * bonus-mission progress, fills the win popup, and then either reloads the scene for the next
 * level or sends the player to the collection scene. On a loss, the second-chance and no-hearts
 * popups chain into coin-store, purchase-result and rewarded-video flows; Open methods subscribe
 * popup handlers and Close methods unsubscribe them before closing, while the isRewardingFreeItem
 * flag carries a watched video into the purchase handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using QuameVio.Frameworks;
using QuameVio.Frameworks.Localization;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using QuameVio.BubbleShooter;
using QuameVio.ExampleProject;

namespace QuameVio.Lannodex
{
	/// <summary>
	/// Extends ActualGame and uses its bubbleShooter, popupService, saveService, heartService and
	/// levelIndex members, overriding its game-end, replay and popup steps.
	/// </summary>
	public class LannodexActualGame : ActualGame, IInstaniateBubbleShooter
	{
		#region Member

		[SerializeField]
		private MivilinDatabase m_mivilinDatabase                  = null;
		[SerializeField]
		private MissionDatabase m_missionDatabase              = null;
		/// <summary>
		/// Created in Awake, bound to the level-info popup while that popup is open, and finished
		/// together with the HUD and shooter in FinishEverything.
		/// </summary>
		private BoosterHelper m_boosterHelper                  = null;
		/// <summary>
		/// Instantiated instead of bubbleShooterPrefab when the level's gameMode is BossOnly or
		/// BossWithNpc.
		/// </summary>
		[SerializeField]
		private BossBubbleShooter m_bossBubbleShooterPrefab    = null;
		/// <summary>
		/// Looked up by the active bonus mission id to get the quantity the mission requires.
		/// </summary>
		[SerializeField]
		private BonusMissionDatabase m_bonusMissionDatabase    = null;
		/// <summary>
		/// Supplies the coin icon for purchase-success popups and is handed to the booster helper.
		/// </summary>
		[SerializeField]
		private IconDatabase m_iconDatabase                    = null;
		[SerializeField]
		private BoosterDatabase m_boosterDatabase              = null;
		private bool m_isEndlessPlaylistLevel;
		/// <summary>
		/// Filled lazily by the rewardedVideoAttachment property, so read it through that property
		/// rather than directly.
		/// </summary>
		private RewardedVideoAttachment m_rewardedVideoAttachment;
		/// <summary>
		/// Set by the rewarded-video callbacks just before they call the buy or confirm handler,
		/// which then skip the coin check and the charge and clear the flag again.
		/// </summary>
		private bool isRewardingFreeItem = false;

		/// <summary>
		/// Localization key whose text is formatted with the 1-based level number as its only
		/// argument to build the share message.
		/// </summary>
		private const string FB_WIN_SHARE_TEXT_KEY         = "FB_Win_Share";

		[SerializeField] private string    m_collectionSceneName = "Collection";

		/// <summary>
		/// The empty default lambdas let LevelInfoPopupOpened and LevelInfoPopupClosed be raised
		/// without a null check even when nothing subscribes.
		/// </summary>
		public event System.Action<MivilinLevelInfoPopup> LevelInfoPopupOpened = (MivilinLevelInfoPopup popup) => {    };

		public event System.Action<MivilinLevelInfoPopup> LevelInfoPopupClosed = (MivilinLevelInfoPopup popup) => {    };

		/// <summary>
		/// Read from the game constants on every access, so the refill price always follows the
		/// current HEART_COST value.
		/// </summary>
		private int m_refillHeartCoinPrice{
			get {
				return GameConstants.GetInt("HEART_COST");
			}
		}
		public  bool                isEndlessPlaylistLevel{
			get { return m_isEndlessPlaylistLevel; }
			set { m_isEndlessPlaylistLevel = value; }
		}
		/// <summary>
		/// FindObjectOfType scans the scene only while the cached reference is null; under Unity's
		/// overloaded equality a destroyed attachment also compares as null, so it is looked up
		/// again.
		/// </summary>
		private RewardedVideoAttachment rewardedVideoAttachment{
			get {
				if ( m_rewardedVideoAttachment == null ) {
					m_rewardedVideoAttachment = FindObjectOfType<RewardedVideoAttachment>();
				}

				return m_rewardedVideoAttachment;
			}
		}
		/// <summary>
		/// Replaced by PrepNextLevel when advancing; read by the level-info popup and when the
		/// shooter loads the level.
		/// </summary>
		private LannodexLevelData     m_levelData = null;
		/// <summary>
		/// Must be supplied through UpdateMissionData before a win, because SetUpWinProgressPopup
		/// calls it without a null check.
		/// </summary>
		private MissionService      m_missionService = null;

		#endregion Member

		#region Unity Methods

		void Awake()
		{
			m_boosterHelper = new BoosterHelper();
			// Starts the per-level stats that Win closes with a WON outcome.
			UserLevelStats.BeginTracking();
		}

		#endregion Unity Methods

		#region Public Methods

		/// <summary>
		/// Applies each pre-level booster name by comparing it with BoosterType names. Each one
		/// counts toward the stats, the saved total and the shooter's used-booster tally, which
		/// RefundBoosters reads. A null set does nothing, and a shooter that isn't a
		/// LannodexBubbleShooter is logged and skipped.
		/// </summary>
		internal void Preboost(HashSet<string> boosters){
			if ( boosters == null ) {
				return;
			}
			
			var preBubbleShooter = bubbleShooter as LannodexBubbleShooter;

			if (preBubbleShooter == null) {
				Debug.LogError ("LannodexActualGame was expecting a LannodexBubbleShooter. Cannot Preboost.");
				return;
			}

			foreach (string booster in boosters) {
				// Marks the last rewarded-video booster as used when it is in the set; this check
				// is independent of the type branch below.
				if ( booster == saveService.playerData.rvLastBoosterType.ToString() ) {
				saveService.playerData.rvLastBoosterUsed = true;
				}
				if (booster == BoosterType.SuperFill.ToString ()) {
					preBubbleShooter.FillSuperMeter ();
					UserLevelStats.boostersUsed_superfill++;
					++saveService.playerData.totalBoostersUsed;
					IncrementUsedBooster (BoosterType.SuperFill);
				} else if (booster == BoosterType.QueueExtend.ToString ()) {
					preBubbleShooter.bubbleQueue.Extend ();
					UserLevelStats.boostersUsed_extraSwap = true;
					++saveService.playerData.totalBoostersUsed;
					IncrementUsedBooster (BoosterType.QueueExtend);
				} else if (booster == BoosterType.Aimline.ToString ()) {
					preBubbleShooter.bubbleLauncher.aimLineMode = BubbleShooter.BubbleLauncher.AimLineMode.infinite;
					UserLevelStats.boostersUsed_aimline = true;
					++saveService.playerData.totalBoostersUsed;
					IncrementUsedBooster (BoosterType.Aimline);
				} else if (booster == BoosterType.MoreBubbles.ToString ()) {
					Debug.Log("bubbleQueue has "+preBubbleShooter.bubbleQueue.bubbleCount+" bubbles. LannodexActualGame is adding 8 bubbles on top of that.");
					// Example: a queue holding 20 bubbles holds 25 after this line.
					preBubbleShooter.bubbleQueue.bubbleCount += 5;
					UserLevelStats.boostersUsed_extraBubbles = true;
					++saveService.playerData.totalBoostersUsed;
					IncrementUsedBooster (BoosterType.MoreBubbles);
				} else {
					Debug.LogError ("LannodexActualGame doesn't know how to deal with pre-level booster " + booster);
				}
			}
		}

		public override void Init(ILevelData lData)
		{
			// Anything other than a LannodexLevelData leaves m_levelData null for the popup opened
			// below.
			m_levelData           = lData as LannodexLevelData;
			Debug.Log("LannodexActualGame.Init()");
			Debug.LogWarning("Need to move the AudioListener somewhere else.");

			// Every inventory change stamps boosterInventoryUpdatedOn with the current UTC time in
			// whole Unix-epoch seconds; plain assignment replaces any earlier callback.
			saveService.playerData.boosterInventory.onInventoryUpdated = () => {
				saveService.playerData.boosterInventoryUpdatedOn = (int)(System.DateTime.UtcNow - new System.DateTime(1970,1,1)).TotalSeconds;
			};

			// Gameplay does not start here; it waits for the level-info popup's play event.
			OpenLevelInfoPopup();
		}

		public void UpdateMissionData(MissionService missionService){
			m_missionService = missionService;
		}

		#endregion Public Methods

		#region Game End

		/// <summary>
		/// After the base loss handling, fires a level-fail in-app message, with a separate trigger
		/// name for boss modes. Example: levelIndex 4 with currentLevelAttempts 2 sends levelNumber
		/// "5" and amount "3".
		/// </summary>
		protected override void Lose()
		{
			base.Lose();
			
			if ( m_levelData.gameMode == GameMode.BossWithNpc.ToString() || m_levelData.gameMode == GameMode.BossOnly.ToString() ) {
				Sony.SonyGames.FireInAppMessageTrigger("iam.game.bossLevelFail", new Dictionary<string, string>() { {"levelNumber", (levelIndex + 1).ToString()}, {"amount", (saveService.playerData.currentLevelAttempts + 1).ToString()} });
			}
			else{
				Sony.SonyGames.FireInAppMessageTrigger("iam.game.levelFail", new Dictionary<string, string>() { {"levelNumber", (levelIndex + 1).ToString()}, {"amount", (saveService.playerData.currentLevelAttempts + 1).ToString()} });
			}
		}

		protected override void Win(){
			UserLevelStats.FinishTracking (LevelOutcome.WON, false);

			// Bonus progress is recorded only when a mission is both accepted and has a non-empty
			// id.
			if ( saveService.playerData.bonusMissionAccepted && !String.IsNullOrEmpty(saveService.playerData.activeBonusMissionId) ) {
				var bubbleShooter = this.bubbleShooter as LannodexBubbleShooter;
				if ( bubbleShooter == null ) {
					LogIt.Error( "LannodexActualGame", "Unable to cast bubbleShooter to a LannodexBubbleShooter" );
				}
				else{
					// SetUpWinProgressPopup derives the before value by subtracting this level's
					// progress from this saved total, so the total has to include it by then.
					saveService.playerData.bonusMissionProgress += bubbleShooter.bonusMissionProgressMadeThisLevel;
					Debug.Log("Updated bonus mission progress to "+saveService.playerData.bonusMissionProgress+". We made "+bubbleShooter.bonusMissionProgressMadeThisLevel+" progress this level.");
					BonusMissionData? info = m_bonusMissionDatabase.GetMissionInfo( saveService.playerData.activeBonusMissionId );
					// The nullable result is cast unchecked, so the active mission id must exist
					// in the bonus-mission database here.
					BonusMissionData m = (BonusMissionData)info;
					Sony.Analytics.DDNA_BonusMission_Event( saveService.playerData.activeBonusMissionId, BonusMissionEffector.PROGRESS, saveService.playerData.bonusMissionProgress, m.quantityRequired );
				}
			}
			Sony.SonyGames.FireInAppMessageTrigger("iam.game.levelWin", new Dictionary<string, string>() { {"levelNumber", (levelIndex + 1).ToString()} } );
			// The win message fires before the base win handling, and the PlayerPrefs attempt
			// counter is reset only after it.
			base.Win();
			PlayerPrefs.SetInt("currentLevelAttempts", 0);
		}

		protected override void OpenWinPopup()
		{
			LogIt.Log("LannodexActualGame.OpenWinPopup() is running!");
			WinProgressPopup popup = popupService.GetPopup<WinProgressPopup>("WinProgressPopup");
			SetUpWinProgressPopup( popup );
			popupService.OpenPopup(popup);
		}

		private void SetUpWinProgressPopup( WinProgressPopup popup ){
			// Removing each handler before adding it keeps a single subscription when the same
			// popup instance is reused; Close and Collect both route to OnWinPopupCloseClicked.
			popup.ShareEvent -= OnWinPopupShareClicked;
			popup.ShareEvent += OnWinPopupShareClicked;
			popup.NextEvent -= OnWinPopupNextClicked;
			popup.NextEvent += OnWinPopupNextClicked;
			popup.CloseEvent -= OnWinPopupCloseClicked;
			popup.CloseEvent += OnWinPopupCloseClicked;
			popup.CollectEvent -= OnWinPopupCloseClicked;
			popup.CollectEvent += OnWinPopupCloseClicked;
			popup.SetGameplayHudObject( gameplayHud as LannodexGameplayHud);
			popup.levelIndex = levelIndex;
			popup.EmptyProgressBars();

			// A null daily-gift day shows as 0.
			int? dayNumber = saveService.playerData.GetDailyGiftDay();
			if ( dayNumber != null) {
				popup.DailyGiveActive = dayNumber.Value;
			}
			else{
				popup.DailyGiveActive = 0;
			}

			// Mission progress is requested with the 1-based level number.
			ItemProgress[] itemProgressData = m_missionService.GetItemProgressForLevel(levelIndex+1);

			BonusMissionService bonusMissionService = FindObjectOfType<BonusMissionService>();
			ItemProgress bonusMissionProgress = new ItemProgress();
			bool shouldShowBonusMissionProgress = saveService.playerData.bonusMissionAccepted && !String.IsNullOrEmpty(saveService.playerData.activeBonusMissionId);
			if ( shouldShowBonusMissionProgress ) {
				bonusMissionProgress.stringId      = saveService.playerData.activeBonusMissionId;
				bonusMissionProgress.afterQuantity = saveService.playerData.bonusMissionProgress;
				// Example: a saved total of 12 with 3 made this level gives before 9 and after 12.
				bonusMissionProgress.beforeQuantity= bonusMissionProgress.afterQuantity - (bubbleShooter as LannodexBubbleShooter).bonusMissionProgressMadeThisLevel;

				BonusMissionData? info = m_bonusMissionDatabase.GetMissionInfo( saveService.playerData.activeBonusMissionId );
				// For an unknown mission id, totalQuantity keeps the default from new
				// ItemProgress().
				if( info != null ){
					BonusMissionData m = (BonusMissionData)info;
					bonusMissionProgress.totalQuantity = m.quantityRequired;
				}
			}
			bool     forcePlayerToCollectionScreen = false;
			string   collectedMivilin = null;
			var lannodexBubbleShooter = this.bubbleShooter as LannodexBubbleShooter;
			// On collection levels a non-empty NPC id forces the Collect button, and a completed
			// bonus mission forces it as well.
			if ( lannodexBubbleShooter.isCollectionLevel ) {
				collectedMivilin = lannodexBubbleShooter.npcIdToCollect;
				forcePlayerToCollectionScreen = !String.IsNullOrEmpty(collectedMivilin);
			}
			// The BonusMissionService found in the scene is dereferenced here, so one must exist
			// when a win popup is built.
			forcePlayerToCollectionScreen = forcePlayerToCollectionScreen || bonusMissionService.currentMissionIsComplete;
			LogIt.Log( "LannodexActualGame got forcePlayerToCollectionScreen: "+forcePlayerToCollectionScreen+". collectedMivilin: "+!String.IsNullOrEmpty(collectedMivilin)+", bonusMissionService.currentMissionIsComplete: "+bonusMissionService.currentMissionIsComplete );

			popup.showCollectButton = forcePlayerToCollectionScreen;


			popup.itemProgress = itemProgressData;
			// The bar appears only when the bonus-mission branch above set a string id.
			if ( !String.IsNullOrEmpty(bonusMissionProgress.stringId) ) {
				popup.ShowBonusMissionProgressBar(bonusMissionProgress);
			}
			popup.ShowBottomButtons();
		}

		/// <summary>
		/// Next goes to the collection scene instead of the next level for endless-playlist levels,
		/// for level index 0 while MIVILIN_MOVE_FTUE_KEY is still 0, and when the next index
		/// reaches MAX_LEVELS_ALLOWED_TO_PLAY. Example: a limit of 30 at levelIndex 29 gives 30
		/// &gt;= 30, so the player goes to collection.
		/// </summary>
		protected override void OnWinPopupNextClicked(){
			if ( isEndlessPlaylistLevel ) {
				OnWinPopupCloseClicked();
			}
			else if ( levelIndex == 0 &&  PlayerPrefs.GetInt("MIVILIN_MOVE_FTUE_KEY", 0) == 0 ) {
				OnWinPopupCloseClicked();
			}
			else if ( levelIndex + 1 >= GameConstants.GetInt("MAX_LEVELS_ALLOWED_TO_PLAY") ) {
				
				OnWinPopupCloseClicked();
			}
			else{
				CloseWinPopup();
				GoToNextLevel();
			}
		}

		private void GoToNextLevel()
		{
			// Finishes the current systems and saves the advanced index before the active scene is
			// reloaded.
			FinishEverything();
			PrepNextLevel();

			Debug.LogWarning("Reloading Gameplay scene. TODO: Reuse the current scene.");

			String sceneName = SceneManager.GetActiveScene().name;
			LoadingScreen.LoadLevel(sceneName);
		}

		private void BeginEverything(){
			hud.Begin();
		}

		private void FinishEverything(){
			// Shuts down in order: the HUD, then the shooter, then the booster helper.
			hud.Finish();
			bubbleShooter.Finish();
			m_boosterHelper.Finish();
		}

		private void PrepNextLevel()
		{
			hud.isOn = false;

			// levelIndex is 0-based while LevelDatabase takes the 1-based number: index 3 becomes
			// 4, and the data for level 5 is loaded.
			++levelIndex;

			m_levelData = LevelDatabase.GetLevelData( levelIndex + 1 );
			BaseGameInitializer.SetLevelConfiguration("levelIndex", levelIndex);
			// Saved before the scene reload, so the new index is persisted.
			saveService.Save(null);
		}

		#endregion Game End

		#region Event Handling - Game End

		private void OnWinPopupShareClicked()
		{
			// With no connectivity the win popup is closed and the generic no-internet flow runs;
			// a logged-in user shares a localized message; otherwise a login starts with a
			// one-shot success handler.
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				StartCoroutine (ReportNoInternet ());
			}
			else if( FbService.instance.IsLoggedIn ){
				string message = string.Format(Localization.GetText(FB_WIN_SHARE_TEXT_KEY), (levelIndex + 1).ToString() );
				FbService.instance.ShareScore(message, HandleFacebookShareEvent);
			}
			else{
				FbService.instance.LoginSuccessEvent += HandleFacebookLoginSuccessEvent;
				FbService.instance.Login(new string[] { "public_profile", "email", "user_friends" });
			}
		}

		private void HandleFacebookShareEvent(IShareResult result){
			if (!string.IsNullOrEmpty(result.Error))
			{
				LogIt.Error( "LannodexACtualGame", "Facebook share failed. Error reason:"+result.Error.ToString() );
			}
			else
			{
				Debug.LogWarning("Facebook share success.");
			}
		}

		private void HandleFacebookLoginSuccessEvent(){
			// Removes itself so it runs once per login attempt, then clears the cloud-sync flag.
			FbService.instance.LoginSuccessEvent -= HandleFacebookLoginSuccessEvent;
			LannodexSaveService.cloudSyncSuccessful = false;
		}

		/// <summary>
		/// Closes the win popup, waits 0.2 seconds, resets the popup service, and raises the
		/// no-internet event with OpenWinPopup as its callback, which rebuilds and reopens the
		/// popup.
		/// </summary>
		private IEnumerator ReportNoInternet()
		{
			CloseWinPopup();
			yield return new WaitForSeconds (0.2f);
			popupService.Reset ();
			NetworkServiceErrorHandler.CallGenericNoInternetEvent(OpenWinPopup);
		}

		private void OnWinPopupCloseClicked()
		{
			CloseWinPopup();
			GoToCollectionScene();
			Sony.Analytics.DDNA_Basic_Event( "game_winCollectButton" );
		}

		protected override void CloseWinPopup()
		{
			// Removes the four handlers that SetUpWinProgressPopup attached, including the shared
			// Close and Collect handler, before closing.
			WinProgressPopup popup = popupService.GetPopup<WinProgressPopup>("WinProgressPopup");

			popup.NextEvent -= OnWinPopupNextClicked;
			popup.CloseEvent -= OnWinPopupCloseClicked;
			popup.ShareEvent -= OnWinPopupShareClicked;
			popup.CollectEvent -= OnWinPopupCloseClicked;

			popupService.ClosePopup(popup);
		}

		#endregion Event Handling - Game End

		#region Level Info Popup

		private void OpenLevelInfoPopup()
		{
			MivilinLevelInfoPopup popup = popupService.GetPopup<MivilinLevelInfoPopup>("LevelInfoPopup");
			if ( popup == null ) {
				LogIt.Error( "LannodexActualGame", "Received a null MivilinLevelInfoPopup." );
				return;
			}
			var ds = m_levelData.GetLevelCollectObjectives();
			popup.levelIndex = levelIndex;
			popup.UpdateLevelInfoPopupData( ds, m_levelData);
			// Handlers are added without a prior removal, so every open has to be matched by
			// CloseLevelInfoPopup to avoid duplicate play or cancel callbacks.
			popup.CancelEvent += HandleLevelInfoCancelEvent;
			popup.PlayEvent += HandleLevelInfoPlayEvent;

			m_boosterHelper.BindTo(popup, popupService, saveService, m_boosterDatabase, m_iconDatabase);

			popupService.OpenPopup(popup);

			// Raised only after the popup is open and bound to the booster helper.
			LevelInfoPopupOpened( popup );
		}

		private void HandleLevelInfoCancelEvent(){
			CloseLevelInfoPopup();
			GoToCollectionScene();
		}

		private void CloseLevelInfoPopup(){
			MivilinLevelInfoPopup popup = popupService.GetPopup<MivilinLevelInfoPopup>("LevelInfoPopup");
			if ( popup == null ) {
				LogIt.Error( "LannodexActualGame", "Received a null MivilinLevelInfoPopup." );
				return;
			}
			popup.CancelEvent -= HandleLevelInfoCancelEvent;
			popup.PlayEvent -= HandleLevelInfoPlayEvent;
			m_boosterHelper.UnbindFrom(popup);
			popupService.ClosePopup(popup);

			LevelInfoPopupClosed( popup ); 
		}

		/// <summary>
		/// The int argument is not used. The first play creates the shooter through
		/// InitializeBubbleShooter, and later plays reuse it with Init and Load. The HUD is created
		/// once; then Bind, BeginEverything, the pre-level boosters and StartGame run in that
		/// order, so boosters reach a loaded shooter before the game starts.
		/// </summary>
		private void HandleLevelInfoPlayEvent(int obj)
		{
			CloseLevelInfoPopup();
			
			if ( bubbleShooter == null ) {
				bubbleShooter = InitializeBubbleShooter(m_levelData);
			}
			else{
				bubbleShooter.Init();
				bubbleShooter.Load(m_levelData, levelIndex);
			}

			if( gameplayHud == null ){
				gameplayHud   = InitializeHUD();
			}
			Bind();
			BeginEverything();
			ActivatePreLevelBoosters();
			StartGame();
		}

		#endregion Level Info Popup

		#region Second Chance Popup

		/// <summary>
		/// Charges SECOND_CHANCE_COST coins unless a rewarded video set isRewardingFreeItem; with
		/// too few coins and no reward the coin store opens instead. Example: a cost of 900 with
		/// 500 coins and no video opens the store, while after a watched video the coin count is
		/// not checked.
		/// </summary>
		protected override void OnSecondChancePopupBuyClicked(){
			UnityEngine.Debug.Log("OnSecondChanecPopupBuyClicked");
			CloseSecondChancePopup();
			// The inventory is a component on the popup service's GameObject.
			var inventory = popupService.GetComponent<MivilinInventory>();

			if ( inventory == null ) {
				UnityEngine.Debug.LogError( "LannodexActualGame expected a MivilinInventory to be attached to the PopupService." );
			}
			else if( inventory.coinCount < this.secondChanceCoinCost && (!isRewardingFreeItem) ){
				UnityEngine.Debug.Log("OnSecondChanecPopupBuyClicked is opening the coin store because we do not have enough coins.");
				Sony.SonyGames.FireInAppMessageTrigger("iam.shop.noCoinsPopup");
				OpenCoinStorePopup(inventory);
			}
			else{

				UnityEngine.Debug.Log("OnSecondChanecPopupBuyClicked is awarding a second chance and should not open the coin store.");
				if (!isRewardingFreeItem) inventory.RemoveCoins(this.secondChanceCoinCost, CoinEffector.BUYSECONDCHANCE);
				// Cleared so the next purchase is charged normally.
				isRewardingFreeItem = false;
				saveService.Save(null);

				bubbleShooter.SecondChance();
				UserLevelStats.secondChancesPurchased++;

			}
		}

		/// <summary>
		/// Opens the second-chance coin store, whose close and purchase-result handlers lead back
		/// to the second-chance popup.
		/// </summary>
		public void OpenCoinStoreFromDeeplink () {
			var inventory = popupService.GetComponent<MivilinInventory>();
			OpenCoinStorePopup(inventory);
		}

		/// <summary>
		/// When offline, the no-internet callback ends the level through Lose instead of opening
		/// the store.
		/// </summary>
		private void OpenCoinStorePopup(MivilinInventory inventory){

			NetworkReachability nr = Application.internetReachability;
			bool noInternet = (nr == NetworkReachability.NotReachable);
			Debug.Log(Time.frameCount + " Got noInternet: "+noInternet+". internetReachability: "+nr+". ConstantsLoaded: "+GameConstants.ConstantsLoaded );

			if( noInternet ){
				NetworkServiceErrorHandler.CallGenericNoInternetEvent(HandleNoInternetSecondChanceFailed);
			}
			else{
				CoinStorePopup popup = popupService.GetPopup<CoinStorePopup>("CoinStorePopup");
				popup.inventory = inventory;
				popup.CloseEvent              += HandleCoinStoreCloseEvent;
				popup.PurchaseFailed          += HandleCoinStorePurchaseFailed;
				popup.PurchaseSuccessful      += HandleCoinStorePurchaseSuccessful;
				popupService.OpenPopup(popup);
				Sony.SonyGames.FireInAppMessageTrigger("iam.shop.opened", new Dictionary<string, string>() { {"coins", saveService.playerData.coins.ToString()+""} });
			}
		}

		/// <summary>
		/// Like OpenCoinStorePopup but wired to the no-hearts handlers; when offline it sends the
		/// player to the collection scene.
		/// </summary>
		private void OpenCoinStoreNoHeartsPopup(MivilinInventory inventory){

				NetworkReachability nr = Application.internetReachability;
				bool noInternet = (nr == NetworkReachability.NotReachable);
				Debug.Log(Time.frameCount + " Got noInternet: "+noInternet+". internetReachability: "+nr+". ConstantsLoaded: "+GameConstants.ConstantsLoaded );

				if( noInternet ){
					NetworkServiceErrorHandler.CallGenericNoInternetEvent(HandleNoInternetCloseButton);
				}
				else{
					CoinStorePopup popup = popupService.GetPopup<CoinStorePopup>("CoinStorePopup");
					popup.inventory = inventory;
					popup.CloseEvent              += HandleCoinStoreNoHeartsCloseEvent;
					popup.PurchaseFailed          += HandleCoinStoreNoHeartsPurchaseFailed;
					popup.PurchaseSuccessful      += HandleCoinStoreNoHeartsPurchaseSuccessful;
					popupService.OpenPopup(popup);
					Sony.SonyGames.FireInAppMessageTrigger("iam.shop.opened_noHearts", new Dictionary<string, string>() { {"coins", saveService.playerData.coins.ToString()+""} });
				}
			}
		private void CloseCoinStoreNoHeartsPopup(){
			CoinStorePopup popup = popupService.GetPopup<CoinStorePopup>("CoinStorePopup");
			popup.CloseEvent              -= HandleCoinStoreNoHeartsCloseEvent;
			popup.PurchaseFailed          -= HandleCoinStoreNoHeartsPurchaseFailed;
			popup.PurchaseSuccessful      -= HandleCoinStoreNoHeartsPurchaseSuccessful;
			popupService.ClosePopup(popup);
		}
		
		/// <summary>
		/// The store closes first, then a success popup opens whose close returns to the no-hearts
		/// popup.
		/// </summary>
		private void HandleCoinStoreNoHeartsPurchaseSuccessful(string iapKey) {
			CloseCoinStoreNoHeartsPopup();
			OpenCoinPurchaseNoHeartsSuccessPopup(iapKey);
		}
		private void HandleNoInternetSecondChanceFailed(){
			Lose();
			
		}
		private void HandleNoInternetCloseButton(){
			LoadingScreen.LoadLevel(m_collectionSceneName);
		}


		private void OpenCoinPurchaseNoHeartsSuccessPopup(string iapKey){
			PurchaseSuccessPopup popup = popupService.GetPopup<PurchaseSuccessPopup>("PurchaseSuccessPopup");

			// Removing before adding keeps a single close handler on the reused popup.
			popup.CloseEvent -= HandleCoinPurchaseSuccessNoHeartsCloseEvent;
			popup.CloseEvent += HandleCoinPurchaseSuccessNoHeartsCloseEvent;

			// The coin quantity shown comes from the amount configured for the IAP key.
			popup.quantity = GameConstants.GetCoinQuantityForIap( iapKey );
			popup.productIcon = m_iconDatabase.GetIcon(BoosterType.CoinsSingle);

			popupService.OpenPopup( popup );
		}

		private void HandleCoinPurchaseSuccessNoHeartsCloseEvent(){
			CloseCoinPurchaseSuccessPopup();
			OpenNoHeartsPopup();
		}

		private void HandleCoinStoreNoHeartsPurchaseFailed(string iapId, PurchaseFailureReason failureReason){
			OpenPurchaseNoHeartsFailedPopup();
		}

		private void OpenPurchaseNoHeartsFailedPopup(){
			ExtraClosePopup popup = popupService.GetPopup<ExtraClosePopup>("PurchaseFailPopup");
			popup.CloseEvent += HandleFailPopupNoHeartsCloseEvent;
			popupService.OpenPopup(popup);
		}

		private void HandleFailPopupNoHeartsCloseEvent(){
			ClosePurchaseFailedPopup();
			OpenNoHeartsPopup();
		}

		private void HandleCoinStoreNoHeartsCloseEvent(){
			CloseNoHeartsPopup();
			GoToCollectionScene();
		}

		private void CloseCoinStorePopup(){
			CoinStorePopup popup = popupService.GetPopup<CoinStorePopup>("CoinStorePopup");
			popup.CloseEvent              -= HandleCoinStoreCloseEvent;
			popup.PurchaseFailed          -= HandleCoinStorePurchaseFailed;
			popup.PurchaseSuccessful      -= HandleCoinStorePurchaseSuccessful;
			popupService.ClosePopup(popup);
		}

		/// <summary>
		/// The store closes before the purchase-success popup opens.
		/// </summary>
		private void HandleCoinStorePurchaseSuccessful(string iapKey) {
			CloseCoinStorePopup();
			OpenCoinPurchaseSuccessPopup(iapKey);
		}

		private void OpenCoinPurchaseSuccessPopup(string iapKey){
			PurchaseSuccessPopup popup = popupService.GetPopup<PurchaseSuccessPopup>("PurchaseSuccessPopup");

			popup.CloseEvent              += HandleCoinPurchaseSuccessCloseEvent;
			popup.quantity                = GameConstants.GetCoinQuantityForIap( iapKey );
			popup.productIcon             = m_iconDatabase.GetIcon(BoosterType.CoinsSingle);

			popupService.OpenPopup( popup );
		}

		private void CloseCoinPurchaseSuccessPopup(){
			PurchaseSuccessPopup popup = popupService.GetPopup<PurchaseSuccessPopup>("PurchaseSuccessPopup");

			popup.CloseEvent              -= HandleCoinPurchaseSuccessCloseEvent;

			popupService.ClosePopup( popup );
		}

		/// <summary>
		/// Returns to the second-chance popup so the player can spend the newly bought coins.
		/// </summary>
		private void HandleCoinPurchaseSuccessCloseEvent()
		{
			CloseCoinPurchaseSuccessPopup();
			OpenSecondChancePopup();
		}

		/// <summary>
		/// If a second-chance video is ready, attaches the rewarded-video button to the popup;
		/// watching it flags a free reward and runs the buy handler. CloseSecondChancePopup removes
		/// that handler and detaches the button.
		/// </summary>
		protected override void OpenSecondChancePopup()
		{
			MivilinSecondChancePopup popup = popupService.GetPopup<MivilinSecondChancePopup>("SecondChancePopup");
			popup.ConfirmEvent            += OnSecondChancePopupBuyClicked;
			popup.CancelEvent             += OnSecondChancePopupCloseClicked;
			MivilinInventory inventory  = popupService.GetComponent<MivilinInventory>();
			// The coin count is taken once, at open time.
			popup.playerCoinCount = inventory.coinCount;
			popupService.OpenPopup(popup);

			if( Sony.Advertising.IsVideoReadyAndAvailable(Sony.AdLocation.SECONDCHANCE )){
				rewardedVideoAttachment.onVideoWatched += HandleRewardedVideoWatchedForSecondChance;
				rewardedVideoAttachment.placement = Sony.AdLocation.SECONDCHANCE;
				rewardedVideoAttachment.Attach(popup.attachPoint, "SECONDCHANCE");

			}
		}

		protected override void OpenNoHeartsPopup()
		{
			NoHeartsPopup popup = popupService.GetPopup<NoHeartsPopup>("NoHeartsPopup");
			popup.CancelEvent            += HandleNoHeartsPopupCancelEvent;
			popup.ConfirmEvent           += HandleNoHeartsPopupConfirmEvent;
			// The popup pulls its countdown text through GetPrettyHeartTimerString;
			// CloseNoHeartsPopup clears this again.
			popup.prettyHeartTimerDelegate = GetPrettyHeartTimerString;
			popup.playerCoinCount        = popupService.GetComponent<MivilinInventory>().coinCount;

			popupService.OpenPopup(popup);

			// Same video wiring as the second-chance popup, but under the out-of-hearts placement
			// and routed to the hearts confirm handler.
			if( Sony.Advertising.IsVideoReadyAndAvailable(Sony.AdLocation.OUTOFHEARTS) ){
				rewardedVideoAttachment.onVideoWatched += HandleRewardedVideoWatchedForHearts;
				rewardedVideoAttachment.placement = Sony.AdLocation.OUTOFHEARTS;
				rewardedVideoAttachment.Attach(popup.attachPoint, "HEART");
			}
		}

		private void HandleRewardedVideoWatchedForHearts(){
			// Setting the flag before confirming makes the handler grant one heart instead of
			// charging coins.
			isRewardingFreeItem = true;
			HandleNoHeartsPopupConfirmEvent();
		}

		private void HandleRewardedVideoWatchedForSecondChance(){
			isRewardingFreeItem = true;
			OnSecondChancePopupBuyClicked();
		}

		private void HandleNoHeartsPopupCancelEvent()
		{
			CloseNoHeartsPopup();
			// Declining a refill falls through to the lose popup.
			OpenLosePopup();
		}

		private void CloseNoHeartsPopup()
		{
			NoHeartsPopup popup = popupService.GetPopup<NoHeartsPopup>("NoHeartsPopup");
			popup.CancelEvent           -= HandleNoHeartsPopupCancelEvent;
			popup.ConfirmEvent          -= HandleNoHeartsPopupConfirmEvent;

			popup.prettyHeartTimerDelegate = null;
			rewardedVideoAttachment.onVideoWatched -= HandleRewardedVideoWatchedForHearts;
			rewardedVideoAttachment.Detach();

			popupService.ClosePopup(popup);
		}

		/// <summary>
		/// Closes the popup first. With too few coins and no pending video reward it opens the
		/// no-hearts coin store. A video reward adds one heart; otherwise hearts are filled for
		/// HEART_COST coins. Both grant paths save and replay. Example: a price of 900 with 1200
		/// coins fills the hearts and leaves 300.
		/// </summary>
		private void HandleNoHeartsPopupConfirmEvent()
		{
			CloseNoHeartsPopup();
			MivilinInventory inventory = popupService.GetComponent<MivilinInventory>();
			if( inventory.coinCount < m_refillHeartCoinPrice && (!isRewardingFreeItem) ) {
				OpenCoinStoreNoHeartsPopup(inventory);
			}
			else{
				if( isRewardingFreeItem ){
					heartService.AddHeart();
					Sony.Analytics.DDNA_Lives_Event(LifeEffector.VIDEO);
					isRewardingFreeItem = false;
				}
				else{
					heartService.FillHearts();
					Sony.Analytics.DDNA_Lives_Event(LifeEffector.PURCHASED);
					inventory.RemoveCoins(m_refillHeartCoinPrice, CoinEffector.BUYHEARTS);
				}
				saveService.Save(null);
				Replay();
			}
		}

		private string GetPrettyHeartTimerString()
		{
			// Returns "MAX" when the heart service reports no pending timer.
			TimeSpan? timer = heartService.timeUntilNextHeart;
			if (timer != null)
			{
				return heartService.timeUntilNextHeart.Value.ToPrettyString();
			}
			return "MAX";
		}

		protected override void CloseSecondChancePopup(){
			MivilinSecondChancePopup popup = popupService.GetPopup<MivilinSecondChancePopup>("SecondChancePopup");
			popup.ConfirmEvent            -= OnSecondChancePopupBuyClicked;
			popup.CancelEvent             -= OnSecondChancePopupCloseClicked;
			// Detaching the video also drops the pending second-chance reward callback.
			rewardedVideoAttachment.onVideoWatched -= HandleRewardedVideoWatchedForSecondChance;
			rewardedVideoAttachment.Detach();
			popupService.ClosePopup( popup );
		}

		/// <summary>
		/// A failure closes the store and shows a fail popup whose close returns to the
		/// second-chance popup.
		/// </summary>
		private void HandleCoinStorePurchaseFailed(string iapId, PurchaseFailureReason failureReason){
			CloseCoinStorePopup();
			OpenPurchaseFailedPopup();
		}

		private void OpenPurchaseFailedPopup(){
			ExtraClosePopup popup = popupService.GetPopup<ExtraClosePopup>("PurchaseFailPopup");
			popup.CloseEvent += HandleFailPopupCloseEvent;
			popupService.OpenPopup(popup);
		}

		private void ClosePurchaseFailedPopup(){
			ExtraClosePopup popup = popupService.GetPopup<ExtraClosePopup>("PurchaseFailPopup");
			popup.CloseEvent -= HandleFailPopupCloseEvent;
			popupService.ClosePopup(popup);
		}

		private void HandleFailPopupCloseEvent(){
			ClosePurchaseFailedPopup();
			OpenSecondChancePopup();
		}

		private void HandleCoinStoreCloseEvent(){
			CloseCoinStorePopup();
			OpenSecondChancePopup();
		}

		#endregion Second Chance Popup

		/// <summary>
		/// If SECOND_CHANCE_COST can't be read, the error is logged and whatever TryGetInt wrote to
		/// cost is returned.
		/// </summary>
		private int secondChanceCoinCost{
			get{
				int cost = 0;
				if( !GameConstants.TryGetInt( "SECOND_CHANCE_COST", out cost ) ){
					LogIt.Error("LannodexActualGame", "Unable to get secondChanceCoinCost");
				}
				return cost;
			}
		}

		private void ActivatePreLevelBoosters()
		{
			// Reads the startBoosters set chosen before the level; when the entry is missing the
			// null default is passed, which Preboost ignores.
			var        preBoosters     = BaseGameInitializer.GetLevelConfiguration<HashSet<string>>("startBoosters", null);
			Preboost(preBoosters);
		}

		private void GoToCollectionScene()
		{
			// Resets the retry count before leaving the level.
			UserLevelStats.retryAmount = 0;
			LoadingScreen.LoadLevel(m_collectionSceneName);
		}

		protected override void GoToWorldMap()
		{
			GoToCollectionScene();
		}

		/// <summary>
		/// Boss modes pick the boss prefab. The new shooter is announced before Init and Load, and
		/// the queue's starting bubble count is recorded in the stats. Example: gameMode "BossOnly"
		/// instantiates m_bossBubbleShooterPrefab.
		/// </summary>
		protected override BubbleShooter.BubbleShooter InitializeBubbleShooter( ILevelData lData )
		{
			LannodexLevelData currentLevelData = lData as LannodexLevelData;

			Debug.Log("currentLevelData.gameMode: "+currentLevelData.gameMode);
			bool becomeBossBubbleShooter = currentLevelData.gameMode == GameMode.BossOnly.ToString() || currentLevelData.gameMode == GameMode.BossWithNpc.ToString();
			if ( becomeBossBubbleShooter ) {
				bubbleShooter = Instantiate(m_bossBubbleShooterPrefab);
			}
			else{
				bubbleShooter = Instantiate(bubbleShooterPrefab);
			}
			AnnounceBubbleShooterInstantiated(bubbleShooter);

			bubbleShooter.Init();
			bubbleShooter.Load(currentLevelData, levelIndex);
			UserLevelStats.bubblesRemaining = bubbleShooter.bubbleQueue.bubbleCount;

			return bubbleShooter;
		}
		protected override void Replay()
		{
			Debug.Log("Want to make this not reload the scene.");
			base.Replay();
		}

		private void IncrementUsedBooster(BoosterType type){
			LannodexBubbleShooter bs  = bubbleShooter as LannodexBubbleShooter;
			// Does nothing when the shooter isn't a LannodexBubbleShooter.
			if( bs != null ){
				bs.IncrementUsedBooster( type );
			}
		}


		/// <summary>
		/// Adds every booster counted in the shooter's UsedBoosters back to the saved inventory and
		/// saves once if anything was returned. Example: {Aimline: 1, SuperFill: 2} adds 1 and 2
		/// and saves a single time.
		/// </summary>
		protected override void RefundBoosters()
		{
			base.RefundBoosters();

			LannodexBubbleShooter bs  = bubbleShooter as LannodexBubbleShooter;
			if( bs == null ){
				return;
			}

			bool shouldSave = false;
			foreach (KeyValuePair<BoosterType, int> pair in bs.UsedBoosters) {
				shouldSave = true;
				saveService.playerData.boosterInventory.Add( pair.Key, pair.Value );
			}
			if( shouldSave ){
				saveService.Save(null);
			}
		}

		protected override void Update(){
			base.Update();

			//Handle back button pausing
			if( Input.GetKeyUp (KeyCode.Escape) ){
				Pause();
			}
		}
	}
}
