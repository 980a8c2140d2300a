/*
 * Plays the game's own levels, mostly level 4, and test levels through Game. It checks board rows,
 * the queue, popups, HUD texts, the player's save and the analytics log. Play opens a level from
 * its info popup and prints a first screen, and Run adds the level option. Player prepares a save
 * past level 5, with chosen coins and boosters, before the run under test. Each Game has its own
 * data folder, so hearts, coins and tutorial state carry over only between runs of the same Game.
 */
using System.Linq;
using Xunit;

namespace Lannodex.Tests
{
	public class GameplayTests
	{
		const string Play = "wait 1;click playButton;wait 4;screen";
		// Level 4: four bubbles (blue, green, red, green) under "y y r r b b . r r g g" with a teal hanging below the blues,
		// two flowers below the teal and one below the reds (three to collect).
		static string Miss => Game.Shot("100 900");
		// Level 4's four bubbles all missed, then time for the second-chance popup.
		static string OutOfBubbles => string.Join(";", Enumerable.Repeat(Miss, 4)) + ";wait 6";

		static string Run(Game game, int level, string commands) => game.Run("LannodexGameplay", Play + ";" + commands, "--level", level.ToString());

		[Fact]
		public void LevelStartsFromTheLevelInfoPopup()
		{
			using (var game = new Game())
			{
				string output = game.Run("LannodexGameplay", "wait 1;screen;" + Play, "--level", "1");
				// This is the text from the first `screen` up to the last one, the screen taken
				// while the info popup is still open.
				string info = output.Substring(output.IndexOf("== screen"), output.LastIndexOf("== screen") - output.IndexOf("== screen"));
				Assert.Contains("popup LevelInfoPopup", info);
				Assert.Contains("text levelText: 1", info);
				string screen = Game.LastScreen(output);
				Assert.DoesNotContain("LevelInfoPopup", screen);
				Assert.Equal("r r r b b b g g g y y", Game.Row(screen, 0));
				Assert.Contains("text m_itemObjectiveHud/m_firstObjective/m_objectiveText: 0 / 3", screen);
				Assert.Contains("queue: b b | bubbles left 30", screen);
			}
		}

		[Fact]
		public void ShotBouncesOffTheWallAndSnapsNextToABubble()
		{
			using (var game = new Game())
			{
				// Aimed far left and low: the bubble bounces off the left wall and lands on the right half of the board;
				// the next bubble, shot the same way from the launcher, lands under it.
				string output = Run(game, 4, Game.Shot("20 500") + ";screen;" + Game.Shot("20 500") + ";screen");
				// [^2] is the second-last piece of the split, the screen after the first shot.
				string screen = output.Split("== screen")[^2];
				Assert.Equal("y y r r b b . r r g g", Game.Row(screen, 0));
				// The first bubble, blue, landed at (9, 1) under a green, on the far side from
				// where it was aimed, and bubbles left went from 4 to 3.
				Assert.Equal(". . . . t . . -[2] . b .", Game.Row(screen, 1));
				Assert.Contains("bubbles left 3", screen);
				// The second bubble, green, sits at (9, 2) below the first.
				Assert.Equal(". . . . -[2] -[2] . . . g .", Game.Row(Game.LastScreen(output), 2));
				Assert.Contains("the first on screen at 360 181; the launcher at 360 181", Game.LastScreen(output));
			}
		}

		[Fact]
		public void MatchPopsThreeDropsWhatHangsCollectsItsItemsAndFillsTheSuperMeter()
		{
			using (var game = new Game())
			{
				// "425 1168" is cell (6, 0), since 31.8 + 65.6 × 6 = 425.4. The blue joins the
				// blues at columns 4 and 5, three pop, and the teal below falls with its two
				// flowers.
				string screen = Game.LastScreen(Run(game, 4, Game.Shot("425 1168") + ";screen"));
				Assert.Equal("y y r r . . . r r g g", Game.Row(screen, 0));
				Assert.Equal(". . . . . . . -[2] . . .", Game.Row(screen, 1));
				Assert.Contains("m_objectiveText: 2 / 3", screen);
				Assert.Contains("meter SuperMeter/Meter: 100%", screen);
				Assert.Contains("queue: g r", screen);
			}
		}

		[Fact]
		public void FullSuperMeterPutsTheSuperBubbleInTheQueueAndItBlasts()
		{
			using (var game = new Game())
			{
				string output = Run(game, 4, Game.Shot("425 1168") + ";click SuperButton;wait 1;screen;" + Game.Shot("100 1168") + ";screen");
				string[] screens = output.Split("== screen");
				// The super bubble -[42] goes in front of green and red.
				Assert.Contains("queue: -[42] g r | bubbles left 4", screens[screens.Length - 2]);
				// The bomb lands by the yellows and clears two rings around it.
				Assert.Equal(". . . . . . . r r g g", Game.Row(Game.LastScreen(output), 0));
				Assert.Matches("mivilin animations: .*Super Idle", Game.LastScreen(output));
			}
		}

		[Fact]
		public void WinningShowsTheWinPopupSavesProgressAndTellsAnalytics()
		{
			using (var game = new Game())
			{
				string output = Run(game, 1, Game.Shot("425 940") + ";wait 12;screen"), screen = Game.LastScreen(output);
				// The analytics log shows 29 of 30 bubbles left, 1 used, and the outcome WON.
				Assert.Matches(@"Schema: levelComplete\s+bubblesRemaining : 29\s+bubblesUsed : 1(.|\n)*levelOutcome : WON", output);
				Assert.Contains("m_objectiveText: 3 / 3", screen);
				Assert.Contains("popup WinProgressPopup", screen);
				Assert.Contains("text levelNumber: Level 1", screen);
				Assert.Contains("text MissionBars/MainBarOne/MissionBar(Clone)/ProgressText: 3/5", screen);
				Assert.Contains("meter MissionBars/MainBarOne/MissionBar(Clone)/Meter: 60%", screen);
				var save = game.Save();
				// highestLevelCompletedIndex counts from 0 while lastLevelCompleted holds the
				// level number, so winning level 1 gives 0 and 1.
				Assert.Equal(0, (int)save["highestLevelCompletedIndex"]);
				Assert.Equal(1, (int)save["lastLevelCompleted"]);
			}
		}

		[Fact]
		public void EndlessPlaylistLevelIsClearedWithoutTutorialAndNextGoesBack()
		{
			using (var game = new Game())
			{
				// Endless level 1: "b b . . . . . . . r r", a blue then a red in the queue.
				string output = game.Run("LannodexGameplay", "wait 1;screen;" + Play + ";" + Game.Shot("163 1168") + ";" + Game.Shot("557 1168") + ";wait 12;screen;click nextButton;wait 5;screen", "--endless", "1");
				string[] screens = output.Split("== screen");
				// screens[0] is the log before any screen, so screens[1] is the info popup's
				// screen.
				Assert.Contains("text m_gameModeTitleText: Clear the Bubbles", screens[1]);
				Assert.Equal("b b . . . . . . . r r", Game.Row(screens[2], 0));
				Assert.Contains("popup WinProgressPopup", screens[3]);
				// After an endless level, nextButton leads to the Collection scene.
				Assert.Contains("scene Collection", screens[4]);
				Assert.DoesNotContain("FtueOnePanelPopup", output);
				output = game.Run("LannodexGameplay", "wait 1;screen", "--endless", "99");
				Assert.Contains("not available in endless levels playlist", output);
				Assert.DoesNotContain("LevelInfoPopup", Game.LastScreen(output));
			}
		}

		[Fact]
		public void OutOfBubblesOffersASecondChanceThenLosingCostsAHeart()
		{
			using (var game = new Game())
			{
				// The first closeButton turns down the second chance and LosePopup follows.
				// Closing that leaves 4 hearts, one fewer than the resumed run in
				// PausingTheAppMidLevelTakesAHeartAndResumingGivesItBack keeps.
				string output = Run(game, 4, OutOfBubbles + ";screen;click closeButton;wait 1;screen;click closeButton;wait 2");
				string[] screens = output.Split("== screen");
				Assert.Contains("popup SecondChancePopup", screens[screens.Length - 2]);
				Assert.Contains("text m_buySecondLifeCoinsText: 50", screens[screens.Length - 2]);
				Assert.Contains("popup LosePopup", screens[screens.Length - 1]);
				Assert.Equal(4, (int)game.Save()["hearts"]);
			}
		}

		[Fact]
		public void LevelHasItsMusicAndLocationBackground()
		{
			using (var game = new Game())
			{
				string screen = Game.LastScreen(Run(game, 4, "screen"));
				Assert.Contains("music: LevelMusic", screen);
				Assert.Contains("background: ForbiddenFlowerPatch", screen);
			}
		}

		[Fact]
		public void QuittingFromThePauseMenuAfterAShotWarnsThenCostsAHeart()
		{
			using (var game = new Game())
			{
				// Turning music off in the pause menu is stored in playerprefs.json as bgmVolume
				// 0.0. Quitting after a shot first shows LoseHeartWarningPopup, and confirmButton
				// there costs the heart.
				string output = Run(game, 4, Miss + ";key Escape;wait 1;click bgmToggle;screen;click quitButton;wait 1;screen;click confirmButton;wait 2");
				string[] screens = output.Split("== screen");
				Assert.Contains("popup PausePopup", screens[screens.Length - 2]);
				Assert.Contains("toggle bgmToggle: off", screens[screens.Length - 2]);
				Assert.Contains("\"bgmVolume\": 0.0", System.IO.File.ReadAllText(System.IO.Path.Combine(game.data, "playerprefs.json")));
				Assert.Contains("popup LoseHeartWarningPopup", screens[screens.Length - 1]);
				Assert.Equal(4, (int)game.Save()["hearts"]);
			}
		}

		[Fact]
		public void PausingTheAppMidLevelTakesAHeartAndResumingGivesItBack()
		{
			using (var paused = new Game())
			using (var resumed = new Game())
			{
				// Two separate Games each start with their own hearts: pause alone keeps the heart
				// taken, while pause then resume gives it back.
				Run(paused, 4, Miss + ";pause");
				Run(resumed, 4, Miss + ";pause;resume");
				Assert.Equal(4, (int)paused.Save()["hearts"]);
				Assert.Equal(5, (int)resumed.Save()["hearts"]);
			}
		}

		/// <summary>A player past level 5 (every booster unlocked) with these coins and boosters.</summary>
		static Game Player(int coins, string boosters)
		{
			var game = new Game();
			// One short run makes the game write save_local.json, which EditSave must read before
			// it can change it.
			game.Run("LannodexGameplay", "wait 1", "--level", "4");
			game.EditSave(save =>
			{
				save["highestLevelCompletedIndex"] = 5;
				save["coins"] = coins;
				save["boosterInventory"]["items"] = Newtonsoft.Json.Linq.JObject.Parse(boosters);
			});
			// The caller owns the returned Game and disposes of it.
			return game;
		}

		[Fact]
		public void PreLevelBoosterBoughtWithCoinsIsUsedWhenTheLevelStarts()
		{
			using (var game = Player(100, "{}"))
			{
				// With no SuperFill in stock, the first click on its button shows a 70-coin price.
				// confirmButton buys it, and a second click after closeButton selects it for the
				// level Play starts.
				string output = game.Run("LannodexGameplay", "wait 1;click m_superFillButton/m_button;wait 1;screen;click confirmButton;wait 1;click closeButton;wait 1;click m_superFillButton/m_button;" + Play, "--level", "4");
				string[] screens = output.Split("== screen");
				Assert.Contains("text m_boosterCoinCostText: 70", screens[screens.Length - 2]);
				Assert.Contains("meter SuperMeter/Meter: 100%", screens[screens.Length - 1]);
				var save = game.Save();
				Assert.Equal(30, (int)save["coins"]);
				// SuperFill was used at level start, so 100 − 70 leaves 30 coins and the inventory
				// entry is gone.
				Assert.Null(save["boosterInventory"]["items"]["SuperFill"]);
			}
		}

		[Fact]
		public void InGameRainbowBoosterComesFromTheInventory()
		{
			using (var game = Player(0, "{\"RainbowBubble\": 1}"))
			{
				string screen = Game.LastScreen(Run(game, 4, "click m_rainbowBubbleButton/m_button;wait 1;screen"));
				// The one RainbowBubble from the inventory goes first in the queue as -[6], and
				// its quantity text is no longer shown.
				Assert.Contains("queue: -[6] g", screen);
				Assert.DoesNotContain("m_rainbowBubbleButton/m_quantityText", screen);
			}
		}

		[Fact]
		public void TutorialOpensOnItsTurnLetsOnlyTheShotThroughAndIsNotShownAgainOnceWon()
		{
			using (var game = new Game())
			{
				// Escape and the pauseButton click come while level 1's tutorial popup is open and
				// open no pause menu. The shot still goes through, and the popup is gone after it.
				string output = Run(game, 1, "key Escape;click pauseButton;wait 1;screen;" + Game.Shot("425 940") + ";screen;wait 12");
				string[] screens = output.Split("== screen");
				Assert.Contains("popup FtueOnePanelPopup", screens[screens.Length - 2]);
				Assert.Contains("text Text: Drag to aim", screens[screens.Length - 2]);
				Assert.DoesNotContain("PausePopup", screens[screens.Length - 2]);
				Assert.Contains("click: 'pauseButton' is behind an open popup", output);
				Assert.DoesNotContain("FtueOnePanelPopup", screens[screens.Length - 1]);
				// A second run on the same Game, after the win, starts without the tutorial.
				Assert.DoesNotContain("FtueOnePanelPopup", Game.LastScreen(Run(game, 1, "")));
			}
		}

		[Fact]
		public void SpaceSwapsTheQueueAndTheSwappedBubbleSticksInTheTopRow()
		{
			using (var game = new Game())
			{
				// Space swaps blue and green, so the green goes to cell (6, 0) and stays between
				// the blues and the reds without a match.
				string output = Run(game, 4, "key Space;wait 1;screen;" + Game.Shot("425 1168") + ";screen");
				Assert.Contains("queue: g b |", output.Split("== screen")[^2]);
				Assert.Equal("y y r r b b g r r g g", Game.Row(Game.LastScreen(output), 0));
			}
		}

		[Theory]
		[InlineData("Bounce", "-[43]", "y . . r . . . r r g g")]
		[InlineData("North", "-[44]", "y . . r . . . r r g g")]
		[InlineData("V Split", "-[45]", ". . . . . . . r r g g")]
		public void EachSuperTypeGoesIntoTheQueueAndBlasts(string super, string bubble, string row0)
		{
			// Level 4's board with the super type asked for.
			string Cell(int col, int row, int colour) => "{\"bubbleType\":1,\"bubbleData\":{\"col\":" + col + ",\"row\":" + row + ",\"colorMask\":" + colour + ",\"isRandomizable\":false,\"randomType\":0,\"isRandomComplement\":false,\"randomComplementMethod\":0}}";
			// Each case gets its own file named after the super type's first letter, B, N or V.
			// Colours 8, 8, 2, 2, 1, 1, 2, 2, 4, 4 give "y y r r b b . r r g g" through "brgyp",
			// column 6 is left out, and one more bubble goes at (4, 1).
			Game.PutTestLevel("Super" + super[0], "{\"gameMode\":\"PopBubbles\",\"superType\":\"" + super + "\",\"superColor\":\"blue\",\"superBubblesRequired\":3,\"rowCount\":6," +
				"\"levelSettings\":{\"bubbleCount\":10,\"startingBubbles\":[1,4,2,4]},\"bubbles\":[" + string.Join(",", new[] { 8, 8, 2, 2, 1, 1, 0, 2, 2, 4, 4 }
				.Select((colour, col) => Cell(col, 0, colour)).Where((c, col) => col != 6)) + "," + Cell(4, 1, 32) + "]}");
			using (var game = new Game())
			{
				// The same shot and SuperButton as in
				// FullSuperMeterPutsTheSuperBubbleInTheQueueAndItBlasts follow a 4 s wait instead
				// of Play.
				string output = game.Run("LannodexGameplay", "wait 4;" + Game.Shot("425 1168") + ";click SuperButton;wait 1;screen;" + Game.Shot("100 1168") + ";screen", "--testing", "Test/Super" + super[0]);
				string[] screens = output.Split("== screen");
				Assert.Contains("queue: " + bubble + " g r", screens[screens.Length - 2]);
				Assert.Equal(row0, Game.Row(Game.LastScreen(output), 0));
			}
		}

		[Fact]
		public void ReplayingWithNoHeartsLeftOffersARefillForCoins()
		{
			using (var game = Player(500, "{}"))
			{
				// One heart, with the replenish starting now, so losing this level leaves none.
				game.EditSave(save => { save["hearts"] = 1; save["heartReplenishStartTime"] = System.DateTimeOffset.Now; });
				// After the loss, confirmButton leads to NoHeartsPopup, and confirming there buys
				// the refill and reopens the level's info popup.
				string output = Run(game, 4, OutOfBubbles + ";click closeButton;wait 1;click confirmButton;wait 2;screen;click confirmButton;wait 2;screen");
				string[] screens = output.Split("== screen");
				Assert.Contains("popup NoHeartsPopup", screens[screens.Length - 2]);
				Assert.Contains("popup LevelInfoPopup", screens[screens.Length - 1]);
				var save = game.Save();
				Assert.Equal(5, (int)save["hearts"]);
				// The refill to 5 hearts cost 500 − 410 = 90 coins.
				Assert.Equal(410, (int)save["coins"]);
			}
		}

		[Theory]
		[InlineData("confirmButton", 450)]
		[InlineData("attachPoint/RewardedVideo/btnWatch", 500)]
		public void SecondChanceForCoinsOrAVideoGivesFiveMoreBubbles(string button, int coinsLeft)
		{
			using (var game = Player(500, "{}"))
			{
				// Both choices give five more bubbles and close the popup; only the coin button
				// costs anything, 500 − 450 = 50, the price SecondChancePopup shows.
				string output = Run(game, 4, OutOfBubbles + ";click " + button + ";wait 2;screen");
				Assert.Contains("bubbles left 5", Game.LastScreen(output));
				Assert.DoesNotContain("SecondChancePopup", Game.LastScreen(output));
				Assert.Equal(coinsLeft, (int)game.Save()["coins"]);
			}
		}
	}
}
