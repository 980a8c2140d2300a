/*
 * Plays boss levels through Game and checks the boss HUD's life meter, board rows and counted
 * cells on each `screen`. Shot turns a board cell into a screen point using the fixed board
 * geometry of a boss level. Level and Counter build level JSON that Game.PutTestLevel writes for
 * the "--testing" option. Count tallies cell codes in the board part of a screen.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Lannodex.Tests
{
	public class BossTests
	{
		const string Play = "wait 1;click playButton;wait 5";

		// A shot at a cell (the board of a boss level stays where the intro put it), and time for the freeze balls to hit the boss.
		static string Shot(int col, int row) => ";" + Game.Shot((31.8 + 65.6 * (col + row % 2 * 0.5)).ToString("F0") + " " + (1168.4 - 56.85 * row).ToString("F0")) + ";wait 2";

		static string[] Screens(string output) => output.Split("== screen").Skip(1).ToArray();

		/// <summary>
		/// Only the text before "queue:" is searched, so queued bubbles are not counted. The
		/// lookahead needs a space or line end after the code, so " -[8]" does not match inside "
		/// -[88]" and " r" does not match " r[29]".
		/// </summary>
		static int Count(string screen, string code) => Regex.Matches(screen.Substring(0, screen.IndexOf("queue:")), Regex.Escape(" " + code) + "(?= |\\n|\\r)").Count;

		// A boss level of the test's own: rows of colour letters, F a freeze ball cast onto a purple, N an NPC cell (C its centre).
		static string Level(string mode, int required, string counters, params string[] rows)
		{
			// Letters map to colour bits through "brgyp": b = 1, r = 2, g = 4, y = 8, p = 16. F
			// writes two entries in one cell, a purple bubble and a type-88 entry on layer 1. N
			// and C write an NPC entry whose npcCenter is true only for C.
			string Bubble(int c, int r, char ch) => ch == 'F' ? $"{{\"bubbleType\":1,\"bubbleData\":{{\"col\":{c},\"row\":{r},\"colorMask\":16,\"isRandomizable\":false,\"randomType\":0,\"isRandomComplement\":false,\"randomComplementMethod\":0}}}},{{\"bubbleType\":88,\"bubbleData\":{{\"col\":{c},\"row\":{r},\"layer\":1}}}}"
				: ch == 'N' || ch == 'C' ? $"{{\"bubbleType\":33,\"bubbleData\":{{\"col\":{c},\"row\":{r},\"npcId\":\"HeftyMivilin\",\"npcCenter\":{(ch == 'C' ? "true" : "false")}}}}}"
				: $"{{\"bubbleType\":1,\"bubbleData\":{{\"col\":{c},\"row\":{r},\"colorMask\":{1 << "brgyp".IndexOf(ch)},\"isRandomizable\":false,\"randomType\":0,\"isRandomComplement\":false,\"randomComplementMethod\":0}}}}";
			// Row r is the r-th string and column c the character's index in it; '.' leaves the
			// cell empty.
			var bubbles = rows.SelectMany((line, r) => line.Select((ch, c) => ch == '.' ? null : Bubble(c, r, ch))).Where(b => b != null);
			return $"{{\"gameMode\":\"{mode}\",\"superType\":\"Bomb\",\"superColor\":\"blue\",\"superBubblesRequired\":15,\"freezeBallsRequired\":{required},\"levelSettings\":{{\"bubbleCount\":20,\"startingBubbles\":[1,2]}},\"rowCount\":{rows.Length},\"bossCounterAttacks\":[{counters}],\"bubbles\":[{string.Join(",", bubbles)}]}}";
		}

		static string Counter(int health, int attacks, bool enabled = true) =>
			$"{{\"enabled\":{(enabled ? "true" : "false")},\"healthPercent\":{health},\"numberOfAttacks\":{attacks},\"stoneWeight\":1}}";

		[Fact]
		public void FreezeBallsDroppedHitTheBossWhichCountersAtItsThreshold()
		{
			using (var game = new Game())
			{
				// screens[0] is before any shot, screens[1] after the shot at (4, 1) and
				// screens[2] after the one at (6, 1).
				var screens = Screens(game.Run("LannodexGameplay", Play + ";screen" + Shot(4, 1) + ";screen" + Shot(6, 1) + ";screen", "--level", "5"));
				Assert.Contains("meter BossHud/BossLifeMeter: 100%", screens[0]);
				Assert.Equal(". . . -[88] . . . -[88] . -[88] .", Game.Row(screens[0], 1));
				Assert.Contains("meter BossHud/BossLifeMeter: 80%", screens[1]);
				Assert.Contains("boss animations: CastState GetHitState", screens[1]);
				Assert.Equal(". . . . . . . -[88] . -[88] .", Game.Row(screens[1], 1));
				Assert.Contains("meter BossHud/BossLifeMeter: 60%", screens[2]);
				// The third screen shows four more red bubbles above the queue than the second,
				// which the test takes as the counter-attack run on reaching 60%.
				Assert.Equal(Count(screens[1], "r") + 4, Count(screens[2], "r"));
			}
		}

		[Fact]
		public void CountersRunOnceForEachThresholdCrossedInAnyOrder()
		{
			// Four F cells make each freeze ball worth 25%. The counters sit at 50% with 3
			// attacks, 75% with 2, and a disabled 25% with 4.
			Game.PutTestLevel("BossThresholds", Level("BossOnly", 4, Counter(50, 3) + "," + Counter(75, 2) + "," + Counter(25, 4, false),
				"rrrbbbbbbgg", "...F...F.F", "....F"));
			using (var game = new Game())
			{
				var screens = Screens(game.Run("LannodexGameplay", Play + Shot(5, 1) + ";screen" + Shot(9, 1) + ";screen", "--testing", "Test/BossThresholds"));
				Assert.Contains("meter BossHud/BossLifeMeter: 25%", screens[0]);
				// Five -[8] cells are the 2 + 3 attacks of the two enabled counters crossed on the
				// way down to 25%; the disabled 25% counter adds none.
				Assert.Equal(5, Count(screens[0], "-[8]"));
				Assert.Contains("meter BossHud/BossLifeMeter: 25%", screens[1]);
				Assert.Contains("bubbles left 18", screens[1]);
				// The meter and the five cells stay the same while bubbles left goes from 20 to
				// 18, so no counter runs a second time.
				Assert.Equal(5, Count(screens[1], "-[8]"));
			}
		}

		[Fact]
		public void BossWithNpcIsWonByTheNpcNotByTheBossHealth()
		{
			// One freeze ball at (1, 1), and seven NPC cells in rows 1 to 3 around the C centre at
			// (8, 2).
			Game.PutTestLevel("BossNpcHealth", Level("BossWithNpc", 1, "", "bbbgggrrryy", ".F.....NN.", ".......NCN", ".......NN."));
			using (var game = new Game())
			{
				string screen = Game.LastScreen(game.Run("LannodexGameplay", Play + Shot(0, 1) + ";screen", "--testing", "Test/BossNpcHealth"));
				Assert.Contains("meter BossHud/BossLifeMeter: 0%", screen);
				// Emptying the boss's life leaves all seven NPC cells and opens no win popup.
				Assert.Equal(7, Count(screen, "-[33]"));
				Assert.DoesNotContain("WinProgressPopup", screen);
				// Level 6 of the game's own levels is played in the same Game; a shot at (1, 1)
				// wins it with its one objective.
				string won = Game.LastScreen(game.Run("LannodexGameplay", Play + Shot(1, 1) + ";wait 12;screen", "--level", "6"));
				Assert.Contains("popup WinProgressPopup", won);
				Assert.Contains("m_objectiveText: 1 / 1", won);
			}
		}
	}
}
