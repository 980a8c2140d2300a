/*
 * End-to-end tests that drive the game through scripted command strings (waits, clicks, keys,
 * taps, drags and "screen" dumps) passed to Game.Run, then check the dumps and the save JSON that
 * Game.Save returns. Returning, Write and Record put a save, player prefs, Facebook data or cloud
 * records under game.data; they must be called before the Run that should read them, and EditSave
 * can change the save between runs. Screens splits a run's output at each "== screen" marker, so
 * each test's screens array is indexed in the order its script asks for dumps. Npcs reads the
 * placemat order from the save.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lannodex.Tests
{
	public class MetaTests
	{
		/// <summary>
		/// Facebook data in single-quote form for Write: the player 1000000001 with friends 2001
		/// and 2002, the same facebook ids that Record gives cloud records in the leaderboard test;
		/// the text ends with its only "]}", which the mailbox test replaces to add requests.
		/// </summary>
		const string Facebook = "{'session':{'user':{'id':'1000000001','name':'Test User'}},'friends':[{'id':'2001','name':'Ann Smith'},{'id':'2002','name':'Bob Jones'}]}";

		/// <summary>A player back in the first mission (Hefty's): tutorials done, Papa and Smurfette on the placemat, today's gift taken.</summary>
		static Game Returning(Action<JObject> edit = null)
		{
			// A first run with an empty script produces the data folder and save that EditSave
			// then changes.
			var game = new Game();
			game.Run("Collection", "");
			// Removes any cloud-save folder the first run left, so the next Run has no cloud
			// record beside the edited save.
			if (Directory.Exists(Path.Combine(game.data, "cloudsave"))) Directory.Delete(Path.Combine(game.data, "cloudsave"), true);
			game.EditSave(s =>
			{
				s["completedFtues"] = new JArray("lannodex_intial_ftue", "lannodex_initial_ftue_play_button");
				// Null means no mission mivilin is waiting to be handed out, so no unlock popup
				// opens on arrival.
				s["missionNpcNotYetAwarded"] = null;
				s["currentMissionId"] = "HeftyMission";
				// Awarded now, so no daily gift is offered today; TheSeventhDailyGiftUnlocksLily
				// moves it back a day.
				s["dailyGiftLastTimeAwarded"] = DateTimeOffset.Now;
				// Papa at x -200 and Smurfette at x 200 stand 400 apart, wider than the 225 x 165
				// ellipse each keeps clear, so the placemat has no reason to push them.
				s["placematPositions"] = Json("{'npcs':[{'npcId':'PapaMivilin','matPosition':{'x':-200,'y':0}},{'npcId':'Smurfette','matPosition':{'x':200,'y':0}}]}");
				// Runs after the defaults above, so a test's edit overrides any of them.
				edit?.Invoke(s);
			});
			return game;
		}

		/// <summary>
		/// Turns every single quote into a double quote so JSON can be written inline without
		/// escapes; such text therefore cannot hold an apostrophe of its own.
		/// </summary>
		static JObject Json(string json) => JObject.Parse(json.Replace('\'', '"'));

		static void Write(Game game, string file, string json)
		{
			// Paths are relative to game.data, and missing folders such as "cloudsave/players" are
			// created first.
			string path = Path.Combine(game.data, file);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, json.Replace('\'', '"'));
		}

		/// <summary>
		/// Writes a cloud record for playerId at the given zero-based highestLevelCompletedIndex;
		/// its two coin transactions add to 100 + 50 = 150, the coin total the merge tests expect.
		/// On the leaderboard an index of 4 shows as "Level: 6".
		/// </summary>
		static void Record(Game game, string playerId, string facebookId, int level) => Write(game, "cloudsave/players/" + playerId + ".json",
			"{'time':'1700000000','playerid':'" + playerId + "','facebookId':'" + facebookId + "','playerdata':{'playerId':'" + playerId +
			"','facebookId':'" + facebookId + "','highestLevelCompletedIndex':" + level + ",'coinTransactions':{'e474d574':100,'gift0001':50}}}");

		/// <summary>
		/// Skip(1) drops the text before the first marker, so element 0 is the first dump; each
		/// element runs on to the next marker and also holds any log lines written in between.
		/// </summary>
		static string[] Screens(string output) => output.Split("== screen").Skip(1).ToArray();

		static string[] Npcs(JObject save) => save["placematPositions"]["npcs"].Select(n => (string)n["npcId"]).ToArray();

		[Fact]
		public void TitleAsksTheAgeThenPlayLoadsTheCollection()
		{
			using (var game = new Game())
			{
				// The first dump shows the age gate; Escape after confirming opens the exit popup,
				// and closing it lets Play reach the collection.
				string[] screens = Screens(game.Run("Title", "wait 1;screen;click m_increaseAgeButton;click m_confirmButton;wait 0.5;key Escape;wait 0.5;screen;" +
					"click closeButton;wait 0.5;click PlayButton;wait 4;screen"));
				Assert.Contains("popup AgeGatePopup", screens[0]);
				Assert.Contains("popup ExitPopup", screens[1]);
				Assert.Contains("scene Collection", screens[2]);
			}
		}

		[Fact]
		public void FacebookConnectOnTheTitleSyncsWithTheCloudThenOpensTheCollection()
		{
			using (var game = new Game())
			{
				// An age of 30 in player prefs, so the Facebook button is on the title, which
				// under 13 it is not.
				Write(game, "playerprefs.json", "{'AgeGateKey':30}");
				// A record from another device with the same Facebook id; connecting pulls its
				// level index 1 and 150 coins into the local save.
				Record(game, "other-device", "1000000001", 1);
				string[] screens = Screens(game.Run("Title", "wait 1;screen;click FacebookButton;screen;wait 4;screen"));
				Assert.Contains("FacebookButtonText: Connect", screens[0]);
				Assert.Contains("FacebookButtonText: Logged In", screens[1]);
				Assert.Contains("scene Collection", screens[2]);
				var save = game.Save();
				Assert.Equal("1000000001", (string)save["facebookId"]);
				Assert.Equal(1, (int)save["highestLevelCompletedIndex"]);
				Assert.Equal(150, (int)save["coins"]);
			}
		}

		[Fact]
		public void FirstVisitRunsTheIntroductionThenOffersTheFirstMission()
		{
			using (var game = new Game())
			{
				// A player of 13 or more, who sees the HUD's Facebook button.
				Write(game, "playerprefs.json", "{'AgeGateKey':30}");
				// One tap on Papa (the mission giver, in the middle); the popup's dim takes the release and a click behind it.
				string output = game.Run("Collection", "wait 3;screen;key Space;wait 0.3;key Space;wait 0.3;key Space;wait 2;click m_unlockButton;wait 8;" +
					"tap 360 640;wait 1;screen;click PlayButton;click closeButton;wait 1;screen");
				string[] screens = Screens(output);
				Assert.Contains("Welcome to the village!", screens[0]);
				Assert.Contains("popup NewMissionPopup", screens[1]);
				Assert.DoesNotContain("MissionProgressPopup", output);
				// The click on Play while the new-mission popup is open is refused and logged,
				// which the later tutorial dump depends on.
				Assert.Contains("click: 'PlayButton' is behind an open popup", output);
				Assert.Contains("m_firstItemProgress: 0 / 5", screens[1]);
				Assert.Contains("popup PressPlayFTUE", screens[2]);
				var save = game.Save();
				Assert.Equal(100, (int)save["coins"]);
				Assert.Equal("HeftyMission", (string)save["currentMissionId"]);
				Assert.Equal(new[] { "PapaMivilin", "Smurfette" }, Npcs(save));
				// Both start at the middle; the placemat pushes them out of each other's 225 x 165 ellipse.
				var at = save["placematPositions"]["npcs"].Select(n => n["matPosition"]).ToArray();
				float dx = (float)at[0]["x"] - (float)at[1]["x"], dy = (float)at[0]["y"] - (float)at[1]["y"];
				// The normalised ellipse distance is above 0.9 once they are apart; for example dx
				// 225 and dy 0 give 225²/225² = 1.
				Assert.True(dx * dx / (225 * 225) + dy * dy / (165 * 165) > 0.9f);
				// The first visit also hands out today's daily gift, stamped with today's local
				// date.
				Assert.Equal(DateTimeOffset.Now.Date, ((DateTimeOffset)save["dailyGiftLastTimeAwarded"]).LocalDateTime.Date);
			}
		}

		[Fact]
		public void PlayWithoutHeartsOffersARefillThenStartsTheNextLevel()
		{
			// No hearts and a refill timer just started; buying the refill takes the coins from
			// 100 down to 10.
			using (var game = Returning(s => { s["hearts"] = 0; s["heartReplenishStartTime"] = DateTimeOffset.Now; }))
			{
				string[] screens = Screens(game.Run("Collection", "wait 2;click PlayButton;wait 1;screen;click confirmButton;wait 1;click PlayButton;wait 4;screen"));
				Assert.Contains("popup NoHeartsPopup", screens[0]);
				Assert.Contains("scene LannodexGameplay", screens[1]);
				Assert.Contains("text levelText: 1", screens[1]);
				Assert.Equal(10, (int)game.Save()["coins"]);
			}
		}

		[Fact]
		public void UnlimitedHeartsLetAPlayerWithNoHeartsPlay()
		{
			// Unlimited hearts run two more hours, so Play needs no heart and the count stays at
			// 0.
			using (var game = Returning(s => { s["hearts"] = 0; s["heartReplenishStartTime"] = DateTimeOffset.Now; s["unlimitedHeartEndTime"] = DateTimeOffset.Now.AddHours(2); }))
			{
				string[] screens = Screens(game.Run("Collection", "wait 2;screen;click PlayButton;wait 4;screen"));
				Assert.Contains("HeartCountText: ∞", screens[0]);
				Assert.Contains("scene LannodexGameplay", screens[1]);
				Assert.Equal(0, (int)game.Save()["hearts"]);
			}
		}

		[Fact]
		public void AWonLevelComesBackToTheMissionProgressFromTheTitle()
		{
			using (var game = Returning())
			{
				Write(game, "playerprefs.json", "{'AgeGateKey':30}");
				string screen = Game.LastScreen(game.Run("Title", "wait 1;click PlayButton;wait 4;click PlayButton;wait 4;click playButton;wait 4;" +
					Game.Shot("425 940") + ";wait 12;click closeButton;wait 4;screen"));
				Assert.Contains("scene Collection", screen);
				Assert.Contains("popup MissionProgressPopup", screen);
				Assert.Contains("m_firstItemProgressText: 3/5", screen);
			}
		}

		[Fact]
		public void TheRescuedMivilinIsUnlockedJoinsThePlacematAndTheNextMissionIsOffered()
		{
			// Index 2 means level 3, Hefty's level, is won, with his mivilin waiting to be
			// awarded.
			using (var game = Returning(s => { s["highestLevelCompletedIndex"] = 2; s["lastLevelCompleted"] = 3; s["missionNpcNotYetAwarded"] = "HeftyMivilin"; }))
			{
				string[] screens = Screens(game.Run("Collection", "wait 3;screen;click m_unlockButton;wait 7;key Space;wait 0.3;key Space;wait 1;screen;" +
					"click closeButton;wait 3;click PlacematNpc-HeftyMivilin;wait 1;screen;click closeButton;wait 1;click confirmButton;wait 1"));
				Assert.Contains("m_mivilinBubbleText: Hefty Mivilin", screens[0]);
				Assert.Contains("popup MissionCompletePopup", screens[1]);
				Assert.Contains("Brainy wandered off", screens[2]);
				Assert.Contains("m_firstItemProgress: 0 / 3", screens[2]);
				var save = game.Save();
				Assert.Equal(new[] { "PapaMivilin", "Smurfette", "HeftyMivilin" }, Npcs(save));
				Assert.Equal("BrainyMission", (string)save["currentMissionId"]);
				Assert.Null((string)save["missionNpcNotYetAwarded"]);
				// Past level 5, Brainy's level (the sixth) is won: Brainy is rescued, says his lines and joins the placemat.
				game.EditSave(s => { s["highestLevelCompletedIndex"] = 4; s["lastLevelCompleted"] = 5; });
				screens = Screens(game.Run("Collection", "wait 3;click confirmButton;wait 1;click PlayButton;wait 4;click playButton;wait 8;" + Game.Shot("97 1111") +
					";wait 12;click nextButton;wait 5;click m_unlockButton;wait 8;screen;key Space;wait 0.3;key Space;wait 1;screen;click closeButton;wait 3"));
				Assert.Contains("m_rightCharacterNameText: Brainy Mivilin", screens[0]);
				Assert.Contains("popup MissionCompletePopup", screens[1]);
				Assert.Equal(new[] { "PapaMivilin", "Smurfette", "HeftyMivilin", "BrainyMivilin" }, Npcs(game.Save()));
			}
		}

		[Fact]
		public void ACompletedBonusMissionGivesItsReward()
		{
			// An accepted bonus mission at progress 30 shows its chest on arrival; revealing it
			// finishes the mission and clears the active id.
			using (var game = Returning(s => { s["activeBonusMissionId"] = "RedBerries"; s["bonusMissionAccepted"] = true; s["bonusMissionProgress"] = 30; }))
			{
				Assert.Contains("popup BonusMissionRewardPopup", Game.LastScreen(game.Run("Collection", "wait 2;screen;click m_chestRevealButton;wait 2")));
				var save = game.Save();
				Assert.Equal(new[] { "RedBerries" }, save["completedBonusMissionIds"].Values<string>());
				Assert.Null((string)save["activeBonusMissionId"]);
			}
		}

		[Fact]
		public void ADraggedMivilinKeepsItsNewPlace()
		{
			using (var game = Returning())
			{
				// Dragging from (160, 640) up to (160, 400) moves Papa to a y near -200; Smurfette
				// is not touched, and leaving for the map comes before the save is read.
				game.Run("Collection", "wait 2;press 160 640;move 160 600;move 160 400;release 160 400;wait 2;click MapButton;wait 2");
				var npcs = game.Save()["placematPositions"]["npcs"];
				Assert.InRange((float)npcs[0]["matPosition"]["y"], -220f, -180f);
				Assert.Equal(200f, (float)npcs[1]["matPosition"]["x"]);
			}
		}

		[Fact]
		public void TheSeventhDailyGiftUnlocksLily()
		{
			// Last gift yesterday with a streak of 6, so today's gift is the seventh and raises
			// the streak to 7.
			using (var game = Returning(s => { s["dailyGiftLastTimeAwarded"] = DateTimeOffset.Now.AddDays(-1); s["dailyGiftStreak"] = 6; }))
			{
				string[] screens = Screens(game.Run("Collection", "wait 2;screen;click m_openButton;wait 2;click m_confirmButton;wait 2;screen;click m_unlockButton;wait 8"));
				Assert.Contains("popup DailyGiftAwardPopup", screens[0]);
				Assert.Contains("m_mivilinBubbleText: Mivilin Lily", screens[1]);
				var save = game.Save();
				Assert.Equal(7, (int)save["dailyGiftStreak"]);
				Assert.True((bool)save["mivilinLilyUnlocked"]);
				Assert.Contains("LilyMivilin", Npcs(save));
			}
		}

		[Fact]
		public void TheBillingRefusesACoinPurchase()
		{
			using (var game = Returning())
			{
				// The shop lists its packs; buying the small one fails, so the coins stay at 100.
				string[] screens = Screens(game.Run("Collection", "wait 2;click CoinShopButton;wait 1;screen;click SmallPack;wait 1;screen"));
				Assert.Contains("LargePack/LargePackCoins: x1,200", screens[0]);
				Assert.Contains("popup PurchaseFailPopup", screens[1]);
				Assert.Equal(100, (int)game.Save()["coins"]);
			}
		}

		[Fact]
		public void HeartsCountDownAndARefillIsBoughtWithCoins()
		{
			// Three hearts with a timer just started, so the timer shows 29 minutes and some
			// seconds; the refill to 5 costs 90 coins, 100 to 10.
			using (var game = Returning(s => { s["hearts"] = 3; s["heartReplenishStartTime"] = DateTimeOffset.Now; }))
			{
				string[] screens = Screens(game.Run("Collection", "wait 2;screen;click BuyHeartsButton;wait 1;click confirmButton;wait 1;screen"));
				Assert.Contains("HeartCountText: 3", screens[0]);
				Assert.Contains("HeartTimerText: 29:", screens[0]);
				Assert.Contains("HeartCountText: 5", screens[1]);
				Assert.Equal(10, (int)game.Save()["coins"]);
			}
		}

		[Fact]
		public void TheMailboxListsAFriendsLifeAndAcceptingItAddsAHeart()
		{
			using (var game = Returning(s => { s["hearts"] = 3; s["heartReplenishStartTime"] = DateTimeOffset.Now; }))
			{
				// Replacing the only "]}" adds an "apprequests" array next to "friends": one
				// friend asks for a life and the other sends one.
				Write(game, "facebook.json", Facebook.Replace("]}", "],'apprequests':[{'id':'6_1000000001','from':{'id':'2002','name':'Bob Jones'},'to':{'id':'1000000001'},'message':'A life?','data':'RequestLife'}," +
					"{'id':'5_1000000001','from':{'id':'2001','name':'Ann Smith'},'to':{'id':'1000000001'},'message':'A life','data':'SentLife'}]}"));
				string[] screens = Screens(game.Run("Collection", "wait 2;click MailboxButton;wait 1;screen;click AcceptButton;wait 1;screen"));
				Assert.Contains("Ann Smith gave you a heart!", screens[0]);
				Assert.Contains("Bob Jones asks you for a heart.", screens[0]);
				Assert.Contains("HeartCountText: 4", screens[1]);
				var requests = JObject.Parse(File.ReadAllText(Path.Combine(game.data, "facebook.json")))["apprequests"];
				// Single throws unless exactly one request goes out from the player; after
				// accepting the life it is addressed to 2001, the friend who sent it.
				Assert.Equal("2001", (string)requests.Single(r => (string)r["from"]["id"] == "1000000001")["to"]["id"]);
			}
		}

		[Fact]
		public void SettingsAboutSupportAndExit()
		{
			using (var game = Returning())
			{
				string output = game.Run("Collection", "wait 2;click SettingsButton;wait 1;click m_sfxToggle;click m_aboutButton;wait 1;screen;click m_supportButton;" +
					"click closeButton;wait 1;click closeButton;wait 1;key Escape;wait 1;screen;click confirmButton;wait 1;screen");
				string[] screens = Screens(output);
				Assert.Contains("popup AboutPopup", screens[0]);
				Assert.Contains("popup ExitPopup", screens[1]);
				Assert.Contains("ZendeskUI/HelpCenter", screens[1]);
				// Confirming the exit popup ends the run before its last "screen" command, so only
				// two dumps are made.
				Assert.Equal(2, screens.Length);
			}
		}

		[Fact]
		public void TheLeaderboardRanksFriendsByTheirCloudSave()
		{
			// The save carries the player's Facebook id, so the friends in facebook.json are used.
			using (var game = Returning(s => s["facebookId"] = "1000000001"))
			{
				Write(game, "facebook.json", Facebook);
				Record(game, "ann-device", "2001", 1);
				Record(game, "bob-device", "2002", 4);
				string popup = Game.LastScreen(game.Run("Collection", "wait 2;click LeaderboardButton;wait 2;screen"));
				// The record at index 4 shows as level 6 and ranks first, above the one at index
				// 1.
				Assert.Matches("Rank: 1\\s+.*Name: Bob Jones\\s+.*Level: 6\\s+.*Rank: 2\\s+.*Name: Ann Smith", popup);
				string scene = Game.LastScreen(game.Run("Leaderboard", "wait 2;screen"));
				Assert.Contains("HouseStack(Clone)/Name: Bob", scene);
			}
		}

		[Fact]
		public void TheCloudRecordIsMergedIntoTheSaveAndSavedBack()
		{
			using (var game = Returning())
			{
				// A record under the save's own playerId is this player's, with an empty Facebook
				// id.
				string playerId = (string)game.Save()["playerId"];
				Record(game, playerId, "", 1);
				// Level 2 won on another device: Hefty's mission goes on (his level is the third), no mivilin is won.
				Assert.DoesNotContain("MivilinUnlockPopup", game.Run("Collection", "wait 3;screen"));
				var save = game.Save();
				// The record's index 1 and its 150 coins are taken into the save, and the merged
				// coins are written back to the record.
				Assert.Equal(1, (int)save["highestLevelCompletedIndex"]);
				Assert.Null((string)save["missionNpcNotYetAwarded"]);
				Assert.Equal(150, (int)save["coins"]);
				var record = JObject.Parse(File.ReadAllText(Path.Combine(game.data, "cloudsave/players", playerId + ".json")));
				Assert.Equal(150, (int)record["playerdata"]["coins"]);
			}
		}

		[Fact]
		public void AWorldMapLevelOpensItsLevelInfoAndPlaysWithTheMapZoom()
		{
			using (var game = Returning())
			{
				// Level2 is clicked before Level1, so the level-info popup shows level 1, the
				// later choice.
				string output = game.Run("WorldMap", "wait 1;click Level2;click Level1;wait 1;screen;click playButton;wait 0.5;screen");
				// Play starts the gameplay scene once, through the map zoom.
				Assert.DoesNotContain("You cannot load multiple levels simultaneously", output);
				string[] screens = Screens(output);
				Assert.Contains("popup LevelInfoPopup", screens[0]);
				Assert.Contains("text levelText: 1", screens[0]);
				Assert.Contains("scene LannodexGameplay", screens[1]);
				Assert.Contains("BannerText: Mivilin Village", screens[1]);
			}
		}

		[Fact]
		public void TheLoadingScreenShowsBetweenScenes()
		{
			using (var game = Returning())
			{
				// 0.3 s after each scene change the loading screen is up; 3 s later the target
				// scene is.
				string[] screens = Screens(game.Run("Collection", "wait 2;click MapButton;wait 0.3;screen;wait 3;screen;click VillageButton;wait 0.3;screen;wait 3;screen"));
				Assert.Contains("scene EmptyScene", screens[0]);
				Assert.Contains("LoadingText: Loading...", screens[0]);
				Assert.Contains("scene WorldMap", screens[1]);
				Assert.Contains("scene EmptyScene", screens[2]);
				Assert.Contains("scene Collection", screens[3]);
			}
		}

		// Rules the jobs rest on.

		[Fact]
		public void PlayStopsAtTheLevelCapWithComingSoon()
		{
			// Index 5 means the sixth level is won and no mission is set, so Play opens the
			// coming-soon popup and stays in the village.
			using (var game = Returning(s => { s["highestLevelCompletedIndex"] = 5; s["currentMissionId"] = null; }))
			{
				string screen = Game.LastScreen(game.Run("Collection", "wait 3;click PlayButton;wait 1;screen"));
				Assert.Contains("popup ComingSoonPopup", screen);
				Assert.Contains("scene Collection", screen);
			}
		}

		[Fact]
		public void TheLastLevelIsPlayedFromTheVillageAfterItsBoosterIsShownAndNextAfterItGoesBackThere()
		{
			// Index 4, so the next level is 6, whose booster popup shows first; winning it raises
			// the index to 5, and Next returns to the village.
			using (var game = Returning(s => s["highestLevelCompletedIndex"] = 4))
			{
				string[] screens = Screens(game.Run("Collection", "wait 3;screen;click confirmButton;wait 1;click PlayButton;wait 4;screen;click playButton;wait 5;" +
					Game.Shot("97 1111") + ";wait 12;click nextButton;wait 5;screen"));
				Assert.Contains("text m_boosterText: Queue Extend", screens[0]);
				Assert.Contains("text levelText: 6", screens[1]);
				Assert.Contains("scene Collection", screens[2]);
				Assert.Equal(5, (int)game.Save()["highestLevelCompletedIndex"]);
			}
		}

		[Fact]
		public void UnderThirteenTheTitleHasNoFacebookButton()
		{
			using (var game = new Game())
			{
				// One tap on the increase button gives an age under 13, so the title has no
				// Facebook button and no facebook.json is written.
				string output = game.Run("Title", "wait 1;click m_increaseAgeButton;click m_confirmButton;wait 1;click FacebookButton");
				Assert.Contains("click: no active object named 'FacebookButton'", output);
				Assert.False(File.Exists(Path.Combine(game.data, "facebook.json")));
			}
		}

		[Fact]
		public void ADailyGiftAlreadyTakenTodayIsNotOfferedAgain()
		{
			// Returning stamps today's gift as taken, so nothing is offered and the streak stays
			// at 3.
			using (var game = Returning(s => s["dailyGiftStreak"] = 3))
			{
				Assert.DoesNotContain("DailyGift", Game.LastScreen(game.Run("Collection", "wait 3;screen")));
				Assert.Equal(3, (int)game.Save()["dailyGiftStreak"]);
			}
		}
	}
}
