/*
 * Tests of the game's outside services, mostly driven through Game.Run with extra command-line
 * arguments such as "--deeplink" and "--level", checked through the log, screen dumps, the save
 * and files under game.data. Files that the services read (CDN content, Facebook data, cloud
 * records, support tickets, player prefs) are written there before the run. Returning here plays a
 * second of the collection and marks only the intro tutorial done, and WithFriends adds a Facebook
 * session with two friends' cloud records. One test creates the save and analytics components
 * directly instead of running a scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using com.adjust.sdk;
using Newtonsoft.Json.Linq;
using QuameVio.Lannodex;
using UnityEngine;
using Xunit;

namespace Lannodex.Tests
{
	// Outside services: deep links, analytics, friend pushes, content download, support, coin mine. The start runs the
	// stand-in servers of the cloud save (data/cloudsave), the CDN (data/cdn) and Swrve's push API.
	public class ServicesTests
	{
		/// <summary>
		/// Opens support through settings and the about popup; tests append their own clicks after
		/// it.
		/// </summary>
		const string Support = "wait 3;click SettingsButton;wait 0.5;click m_aboutButton;wait 0.5;click m_supportButton;wait 1";

		/// <summary>A player back in the village after the first visit, with these changes to the save.</summary>
		static Game Returning(Action<JObject> edit = null)
		{
			var game = new Game();
			game.Run("Collection", "wait 1");
			// Adds to the tutorial list the first run saved; the cast needs "completedFtues" to
			// already be a JSON array.
			game.EditSave(s => { ((JArray)s["completedFtues"]).Add("lannodex_intial_ftue"); edit?.Invoke(s); });
			return game;
		}

		/// <summary>
		/// Returns the written path so a caller can change the file's timestamp later.
		/// </summary>
		static string Cdn(Game game, string file, string text)
		{
			string path = Path.Combine(game.data, "cdn", file);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
			return path;
		}

		/// <summary>Level 1 as shipped, with a change, encrypted as the CDN serves levels.</summary>
		static string Level1(string from, string to) =>
			StringEncryption.Encrypt(StringEncryption.Decrypt(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Lannodex", "Resources", "LevelData", "level_1.txt"))).Replace(from, to));

		[Fact]
		public void DeeplinkGrantsItsCoinsOnce()
		{
			using (var game = Returning())
			{
				// Back from the level-info popup of level 1, the collection flow runs again.
				string[] screens = game.Run("Collection", "wait 3;screen;click closeButton;wait 1;click PlayButton;wait 6;click closeButton;wait 6;screen",
					"--deeplink", "grantCoins-50").Split("== screen");
				// Split without Skip keeps the text before the first marker as element 0, so
				// element 1 is the first dump.
				Assert.Contains("popup PurchaseSuccessPopup", screens[1]);
				Assert.Contains("m_coinQuantityText: x50", screens[1]);
				Assert.Contains("scene Collection", screens[2]);
				Assert.DoesNotContain("PurchaseSuccessPopup", screens[2]);
				// The 50 coins from the link are granted once: 100 + 50 = 150, and the second pass
				// of the collection flow shows no purchase popup.
				Assert.Contains("CoinCountText: 150", screens[2]);
				Assert.Equal(150, (int)game.Save()["coins"]);
			}
		}

		/// <summary>
		/// Each link ends with its own log line, after which the collection flow goes on to its
		/// bonus-mission check without granting coins.
		/// </summary>
		[Theory]
		[InlineData("showSettings", "click closeButton;wait 1", "PopupManager is closing SettingsPopup")]
		[InlineData("iap-starterpack-500", "", "Reason: PaymentDeclined")]
		[InlineData("emailSupport", "", "OpenURL: mailto:gamesupport@support.example?subject=Lannodex&body=")]
		public void DeeplinkDoneTheCollectionFlowGoesOnWithoutCoins(string link, string commands, string done)
		{
			using (var game = Returning())
			{
				string output = game.Run("Collection", "wait 3;" + commands, "--deeplink", link);
				// IndexOf returns -1 when the line is missing, which makes Substring throw and the
				// test fail.
				Assert.Contains("IsBonusMissionInProgressAction", output.Substring(output.IndexOf(done, StringComparison.Ordinal)));
				Assert.Equal(100, (int)game.Save()["coins"]);
			}
		}

		[Fact]
		public void AnalyticsEventsCarryThePlayersFields()
		{
			// A new player's userStats event carries 5 lives, 0 coins and level 1.
			using (var game = new Game())
				Assert.Matches(@"Schema: userStats\s+clientVersion : 1\.0\.0\s+userLives : 5\s+userCoins : 0\s+levelNumber : 1", game.Run("Collection", "wait 1"));
		}

		[Fact]
		public void IapVerificationAnswersThroughAdjust()
		{
			// A call of the game: the stand-in store's receipts have no order id (test purchases), so no purchase from the
			// start is sent for verification.
			using (var game = new Game())
			{
				// Points LANNODEX_DATA at this test's data folder before the components below are
				// created.
				Environment.SetEnvironmentVariable("LANNODEX_DATA", game.data);
				new GameObject("Services").AddComponent<LannodexSaveService>();
				new GameObject("Analytics").AddComponent<Sony.Analytics>();
				var verdicts = new List<PurchaseVerificationState>();
				Sony.Analytics.onVerificationCompleted = verdicts.Add;
				// Both calls differ only in the purchase token, so the first passes verification
				// and the second fails, recorded in that order.
				Sony.Analytics.DDNA_Iap_Event("com.telbetra.smurfslostvillage.combo1", "199", "USD", "coins", 550, "{\"purchaseToken\":\"tok.1\"}", "sig");
				Sony.Analytics.DDNA_Iap_Event("com.telbetra.smurfslostvillage.combo1", "199", "USD", "coins", 550, "{\"purchaseToken\":\"forged token\"}", "sig");
				Assert.Equal(new[] { PurchaseVerificationState.PASSED, PurchaseVerificationState.FAILED }, verdicts);
				// The price "199" is expected back as 1.99 in USD on the tracked event.
				Assert.Contains(("cmidbw", (double?)1.99f, "USD"), Adjust.trackedEvents);
				Assert.Contains(Adjust.trackedEvents, e => e.token == "lmzik4");
				// The last recorded event is the sale, whose parameters carry the product id and 5
				// lives.
				var sale = (Dictionary<string, object>)DeltaDNA.DDNA.recordedEvents.Last().AsDictionary()["eventParams"];
				Assert.Equal("com.telbetra.smurfslostvillage.combo1", sale["productID"]);
				Assert.Equal(5, sale["userLives"]);
			}
		}

		/// <summary>
		/// Signed in to Facebook from the collection on (the game starts FbService before any level), with Ann and Bob as
		/// friends, whose cloud records are at these levels.
		/// </summary>
		static Game WithFriends(int annLevel, int bobLevel)
		{
			var game = Returning();
			File.WriteAllText(Path.Combine(game.data, "facebook.json"), "{\"session\": {\"user\": {\"id\": \"1000000001\", \"name\": \"Test User\"}}, " +
				"\"friends\": [{\"id\": \"2001\", \"name\": \"Ann Smith\"}, {\"id\": \"2002\", \"name\": \"Bob Jones\"}]}");
			// Returns the folder's full path, creating the "cloudsave/players" folders when they
			// are missing.
			string players = Directory.CreateDirectory(Path.Combine(game.data, "cloudsave", "players")).FullName;
			// Each friend's Swrve id is "android:<id>-phone", which the push log reports as
			// ann-phone or bob-phone.
			foreach (var (id, fb, level) in new[] { ("ann", "2001", annLevel), ("bob", "2002", bobLevel) })
				File.WriteAllText(Path.Combine(players, id + ".json"), "{\"time\": \"1700000000\", \"playerid\": \"" + id + "\", \"facebookId\": \"" + fb +
					"\", \"playerdata\": {\"highestLevelCompletedIndex\": " + level + ", \"swrveIds\": [\"android:" + id + "-phone\"]}}");
			return game;
		}

		[Fact]
		public void WinningPushesToTheFriendsJustPassed()
		{
			// Ann is at level 1 and Bob at level 5 when the player wins level 1.
			using (var game = WithFriends(-1, 3))
			{
				// Ann's index of -1 means no level won, so winning level 1 passes her; Bob at
				// index 3 is ahead and gets nothing.
				string output = game.Run("Collection", "wait 3;click PlayButton;wait 6;click playButton;wait 4;" + Game.Shot("425 940") + ";wait 12");
				Assert.Contains("Push sent to ann-phone: Test just passed you on level 1! Can you catch up?", output);
				Assert.DoesNotContain("bob-phone", output);
			}
		}

		[Fact]
		public void AMivilinUnlockedIsPushedToFriendsByName()
		{
			using (var game = WithFriends(1, 1))
			{
				// Level 3 won with Hefty's mivilin waiting, so the unlock popup sends the push on
				// arrival.
				game.EditSave(s => { s["highestLevelCompletedIndex"] = 2; s["lastLevelCompleted"] = 3; s["missionNpcNotYetAwarded"] = "HeftyMivilin"; s["currentMissionId"] = "HeftyMission"; });
				Assert.Contains("Push sent to ann-phone: Test just found Hefty Mivilin!", game.Run("Collection", "wait 3;click m_unlockButton;wait 8"));
			}
		}

		[Fact]
		public void LivesSentToTheFriendsChosenGoAsRequestsAndPushes()
		{
			using (var game = WithFriends(1, 1))
			{
				// Send all opens the friend chooser, the toggle picks both friends, and each gets
				// a push and a "SentLife" request, to 2001 then 2002.
				string output = game.Run("Collection", "wait 2;click MailboxButton;wait 1;click SendAllButton;wait 1;screen;click SelectAllToggle;click SendLivesButton;wait 3");
				Assert.Contains("SendLivesItem(Clone)/PlayerName: Bob", Game.LastScreen(output));
				Assert.Contains("Push sent to ann-phone: Test sent you a heart!", output);
				Assert.Contains("Push sent to bob-phone: Test sent you a heart!", output);
				var requests = JObject.Parse(File.ReadAllText(Path.Combine(game.data, "facebook.json")))["apprequests"];
				Assert.Equal(new[] { "2001", "2002" }, requests.Where(r => (string)r["data"] == "SentLife").Select(r => (string)r["to"]["id"]));
			}
		}

		[Fact]
		public void DownloadedContentIsCachedAndUsedByTheNextPlay()
		{
			using (var game = new Game())
			{
				// The level's colorMask 2 becomes 8, and the other two files carry only short
				// placeholder text.
				Cdn(game, "level_1.txt", Level1("\"colorMask\":2", "\"colorMask\":8"));
				Cdn(game, "Hefty.mp3", "ID3");
				Cdn(game, "MivilinVillage.png", "PNG");
				Assert.Contains("Finished downloading level_1.txt", game.Run("EmptyScene", "wait 3"));
				// After downloading, the timestamp list in the cache is not empty.
				Assert.NotEqual(0, new FileInfo(Path.Combine(game.data, "cache", "CachedTimestamps.txt")).Length);
				string screen = Game.LastScreen(game.Run("LannodexGameplay", "wait 1;click playButton;wait 4;screen", "--level", "1"));
				// The first row of the board follows the downloaded level, not the built-in one.
				Assert.Equal("y y y b b b g g g y y", Game.Row(screen, 0));
				Assert.Contains("music: Hefty", screen);
				Assert.Contains("background: downloadedTexture", screen);
			}
		}

		[Fact]
		public void OnlyAFileChangedOnTheCdnIsDownloadedAgain()
		{
			using (var game = new Game())
			{
				Cdn(game, "Hefty.mp3", "ID3");
				Cdn(game, "level_1.txt", Level1("\"colorMask\":2", "\"colorMask\":8"));
				game.Run("EmptyScene", "wait 3");
				// A second edit of the shipped level gives level_1.txt new content, and its write
				// time an hour ahead marks it newer than the cached copy.
				string changed = Cdn(game, "level_1.txt", Level1("\"colorMask\":4", "\"colorMask\":8"));
				File.SetLastWriteTimeUtc(changed, DateTime.UtcNow.AddHours(1));
				string output = game.Run("EmptyScene", "wait 3");
				Assert.Contains("Finished downloading level_1.txt", output);
				Assert.DoesNotContain("Finished downloading Hefty.mp3", output);
				// The cache now holds the new content, and Hefty.mp3, unchanged, was not fetched
				// again.
				Assert.Equal(File.ReadAllText(changed), File.ReadAllText(Path.Combine(game.data, "cache", "level_1.txt")));
			}
		}

		[Fact]
		public void SupportShowsTheHelpCentreArticlesAndTickets()
		{
			using (var game = Returning())
			{
				// Ticket comments by author 7, the user, and by author 1; the last comment shows
				// "Support" as its author.
				File.WriteAllText(Path.Combine(game.data, "zendesk.json"), "{\"userId\": 7, \"tickets\": [{\"id\": \"1\", \"subject\": \"Mobile App Ticket\", " +
					"\"dateUpdated\": \"2020-01-01T00:00:00\", \"comments\": [{\"body\": \"My boosters are gone\", \"author_id\": 7}, {\"body\": \"They are back\", \"author_id\": 1}]}]}");
				string screen = Game.LastScreen(game.Run("Collection", Support + ";click Btn - How do I contact support?;wait 1;click Btn - My boosters are gone;wait 1;screen"));
				Assert.Contains("Articles/Btn - General/Lbl: General", screen);
				Assert.Contains("ArticleContent/ArticleText(Clone): Open the Tickets tab and send us a message. / We answer within two working days.", screen);
				Assert.Contains("Ticket Message 1/Lbl - Author: Support", screen);
				Assert.Contains("Ticket Message 1/Lbl - Comment: They are back", screen);
			}
		}

		[Fact]
		public void TextsDownloadedFromTheCdnReplaceTheBuiltInOnes()
		{
			using (var game = new Game())
			{
				// The downloaded English text changes "Level" to "Stage" on the play button.
				Cdn(game, "Localization_English.json", "{\"Level\": \"Stage\"}");
				string screen = Game.LastScreen(game.Run("Title", "wait 2;click m_increaseAgeButton;click m_confirmButton;wait 1;click PlayButton;wait 4;screen"));
				Assert.Contains("PlayButtonText: Stage 1", screen);
			}
		}

		[Fact]
		public void CoinMineMinesWhileAwayAndNotificationsAreScheduled()
		{
			// Past every mission and the play button's tutorial, so the collection flow reaches the coin mine; last mined
			// 9 hours ago (two coins a mivilin); two hearts short.
			using (var game = Returning(s => { s["highestLevelCompletedIndex"] = 5; s["missionNpcNotYetAwarded"] = null; s["hearts"] = 3; s["heartReplenishStartTime"] = DateTimeOffset.UtcNow;
				((JArray)s["completedFtues"]).Add("lannodex_initial_ftue_play_button"); }))
			{
				Directory.Delete(Path.Combine(game.data, "cloudsave", "players"), true);
				string prefs = Path.Combine(game.data, "playerprefs.json");
				var p = JObject.Parse(File.ReadAllText(prefs));
				// The mine's last run is stored in player prefs as UTC ticks, nine hours back.
				p["CoinMine.lastMinedTime"] = DateTimeOffset.UtcNow.AddHours(-9).UtcTicks.ToString();
				File.WriteAllText(prefs, p.ToString());
				string output = game.Run("Collection", "wait 3;click m_collectAllButton;wait 1;screen");
				Assert.Contains("CoinMineController mined 8 coins.", output);
				int coins = (int)game.Save()["coins"];
				// At least 100 + 8 coins; the range allows up to 8 more.
				Assert.InRange(coins, 108, 116);
				Assert.Contains("CoinCountText: " + coins, Game.LastScreen(output));
				// Three hearts of five, so a hearts-full notification is in the stored schedule.
				Assert.Contains("heartsFull|", (string)JObject.Parse(File.ReadAllText(prefs))["LocalNotifications.schedule"]);
			}
		}
	}
}
