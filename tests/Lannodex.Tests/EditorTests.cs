using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lannodex.Tests
{
	public class EditorTests
	{
		// The editor's board as `screen` shows it (the board is not scrolled).
		const string Board = "cell (0,0) on screen at 31.8 1168.4; a column is 65.6 px, two rows are -113.7 px";
		static readonly string levels = Path.Combine(AppContext.BaseDirectory, "Lannodex", "Resources", "LevelData");

		static string Run(Game game, string commands) => game.Run("LannodexLevelEditor", "wait 0.5;" + commands + ";screen");
		static string Tap(int col, int row) => "tap " + Game.Cell(Board, col, row);
		/// <summary>Picks a paintable of the palette and paints those cells.</summary>
		static string Paint(string paintable, params (int col, int row)[] cells) => "click " + paintable + string.Concat(cells.Select(c => ";" + Tap(c.col, c.row)));
		/// <summary>Clicks an input field, types digits, lower-case letters or underscores and presses return.</summary>
		static string Type(string field, string text) => "click " + field + string.Concat(text.Select(c => ";key " + (char.IsDigit(c) ? "Alpha" + c : c == '_' ? "Underscore" : c.ToString()))) + ";key Return";
		/// <summary>A level file the editor saved (encrypted), as JSON.</summary>
		static JObject Saved(string name) => JObject.Parse(StringEncryption.Decrypt(File.ReadAllText(Path.Combine(levels, name + ".json"))));

		[Fact]
		public void E1_PaintsEachKindAndRemovesABubbleAndALayer()
		{
			using (var game = new Game())
			{
				string drag = "click RedBubble;press " + Game.Cell(Board, 0, 0) + string.Concat(Enumerable.Range(1, 10).Select(c => ";move " + Game.Cell(Board, c, 0))) + ";release " + Game.Cell(Board, 10, 0);
				string screen = Game.LastScreen(Run(game, drag + ";" + Paint("BlueBubble", (0, 1)) + ";" + Paint("GreenBubble", (1, 1)) + ";" + Paint("YellowBubble", (2, 1))
					+ ";" + Paint("PurpleBubble", (3, 1)) + ";" + Paint("TealBubble", (4, 1)) + ";" + Paint("CoverBubble", (0, 0), (9, 0)) + ";" + Paint("FreezeBall", (1, 0))
					+ ";" + Paint("PrimeExplodePrimed", (2, 0)) + ";" + Paint("MovingSteelLeft", (3, 0)) + ";" + Paint("ThreeWayBlast", (4, 0))
					+ ";" + Paint("ItemBubblePaintable-Mushroom", (5, 0)) + ";" + Paint("RainbowBubble", (6, 0)) + ";" + Paint("IngredientBubblePaintable-item1", (7, 0))
					+ ";" + Paint("NpcBubblePaintable-Smurfette", (5, 3)) + ";" + Paint("RemoveLayer", (9, 0)) + ";" + Paint("RemoveBubble", (10, 0))));
				Assert.Equal("-[12] -[88] -[11] -[25] -[19] -[2] -[6] r[29] r r .", Game.Row(screen, 0));
				Assert.Equal("b g y p t . . . . . .", Game.Row(screen, 1));
				Assert.Equal(new[] { ". . . . . -[33] -[33] . . . .", ". . . . -[33] -[33] -[33] . . . .", ". . . . . -[33] -[33] . . . ." }, new[] { 2, 3, 4 }.Select(r => Game.Row(screen, r)));
				Assert.Contains("NpcBubble(Clone)/m_levelEditorText: Smurfette", screen);
				Assert.Contains("text UI/ActivePaint: RemoveBubble | none", screen);
			}
		}

		[Fact]
		public void E2_InsertsAndRemovesTwoRowsAndScrollsRandomizesAndRedraws()
		{
			File.WriteAllText(Path.Combine(levels, "2001.json"), "{\"levelSettings\": {\"bubbleCount\": 5}, \"rowCount\": 2, \"bubbles\": ["
				+ "{\"bubbleType\": 1, \"bubbleData\": {\"col\": 0, \"row\": 0, \"colorMask\": 2, \"isRandomizable\": false, \"randomType\": 0, \"isRandomComplement\": false, \"randomComplementMethod\": 0}},"
				+ "{\"bubbleType\": 1, \"bubbleData\": {\"col\": 0, \"row\": 1, \"colorMask\": 0, \"isRandomizable\": true, \"randomType\": 0, \"isRandomComplement\": false, \"randomComplementMethod\": 0}}]}");
			using (var game = new Game())
			{
				string[] screens = Run(game, Type("FileName", "2001") + ";click LoadButton;" + Paint("PlusTwoRows", (3, 1)) + ";screen;" + Paint("MinusTwoRows", (3, 1))
					+ ";screen;key W;wait 0.2;screen;key S;wait 0.2;key Q;screen;key E;key R;key V").Split("== screen").Skip(1).ToArray();
				Assert.Equal(new[] { "r . . . . . . . . . .", "", "", "- . . . . . . . . . ." }, new[] { 0, 1, 2, 3 }.Select(r => Game.Row(screens[0], r)));
				Assert.Equal("- . . . . . . . . . .", Game.Row(screens[1], 1));
				Assert.Contains("cell (0,0) on screen at 31.8 1111.6", screens[2]);
				Assert.Contains("cell (0,0) on screen at 31.8 1168.4", screens[3]);
				Assert.Matches("^[brgypt] ", Game.Row(screens[3], 1));
				Assert.DoesNotContain("randomBubbleText", screens[3]);
				Assert.Equal("- . . . . . . . . . .", Game.Row(screens[4], 1));
				Assert.Contains("randomBubbleText: R1", screens[4]);
			}
		}

		[Fact]
		public void E3_SetsGameModeSuperCountersLocationAndStartingBubbles()
		{
			using (var game = new Game())
			{
				string screen = Game.LastScreen(Run(game, "click GameMode;click Item 2: BossOnly;click SuperType;click Item 1: Bomb;" + Type("Quantity", "20")
					+ ";click SuperColor;click Location;click Item 1: Gargamel's Castle;click StartingBubble1;click BossTab;" + Type("FreezeBalls", "3")
					+ ";click CounterAttack0/Enabled;" + Type("CounterAttack0/HealthPercent", "75") + ";" + Type("CounterAttack0/NumberOfAttacks", "2")
					+ ";" + Type("FileName", "3001") + ";click SaveButton"));
				Assert.Contains("text UI/GameMode/Caption: BossOnly", screen);
				Assert.Contains("text UI/SuperColor/Teal: super teal", screen);
				Assert.Contains("text UI/BossPanel/CounterAttack0/HealthPercent/Text: 75", screen);
				var level = Saved("3001");
				Assert.Equal(("BossOnly", "Bomb", "teal", 20, 3, "Gargamel's Castle"), ((string)level["gameMode"], (string)level["superType"], (string)level["superColor"],
					(int)level["superBubblesRequired"], (int)level["freezeBallsRequired"], (string)level["location"]));
				Assert.Equal("[2,1,1]", level["levelSettings"]["startingBubbles"].ToString(Newtonsoft.Json.Formatting.None));
				var attack = level["bossCounterAttacks"][0];
				Assert.Equal((true, 75, 2), ((bool)attack["enabled"], (int)attack["healthPercent"], (int)attack["numberOfAttacks"]));
				Assert.False((bool)level["bossCounterAttacks"][1]["enabled"]);
				// Loaded in a new editor with its boss panel open (the toggle off) and saved again: the counter-attack keeps its values.
				Run(game, "click BossTab;" + Type("FileName", "3001") + ";click LoadButton;" + Type("FileName", "3003") + ";click SaveButton");
				attack = Saved("3003")["bossCounterAttacks"][0];
				Assert.Equal((true, 75, 2), ((bool)attack["enabled"], (int)attack["healthPercent"], (int)attack["numberOfAttacks"]));
			}
		}

		[Fact]
		public void E4_SavesALevelEncryptedAndLoadsItBack()
		{
			using (var game = new Game())
			{
				Run(game, Paint("RedBubble", (0, 0), (1, 0)) + ";" + Paint("CoverBubble", (0, 0)) + ";" + Type("BubbleCount", "12") + ";" + Type("FileName", "level_3002") + ";click SaveButton");
				Assert.DoesNotContain("{", File.ReadAllText(Path.Combine(levels, "level_3002.json")));
				Assert.Equal(3, Saved("level_3002")["bubbles"].Count());
				string screen = Game.LastScreen(Run(game, Type("FileName", "level_3002") + ";click LoadButton"));
				Assert.Equal("-[12] r . . . . . . . . .", Game.Row(screen, 0));
				Assert.Contains("text UI/BubbleCount/Text: 12", screen);
			}
		}

		[Fact]
		public void G14_TestPlaysTheEditedLevelAndComesBackToTheEditor()
		{
			using (var game = new Game())
			{
				string[] screens = Run(game, Paint("RedBubble", (0, 0), (1, 0), (2, 0)) + ";" + Type("BubbleCount", "5") + ";key P;wait 3;screen;"
					+ Game.Shot(Game.Cell(Board, 1, 1)) + ";wait 5;screen;click nextButton;wait 3").Split("== screen").Skip(1).ToArray();
				Assert.Contains("scene LannodexGameplay", screens[0]);
				Assert.Equal("r r r . . . . . . . .", Game.Row(screens[0], 0));
				Assert.Contains("queue: r r | bubbles left 5", screens[0]);
				Assert.Contains("popup WinProgressPopup", screens[1]);
				Assert.Contains("scene LannodexLevelEditor", screens[2]);
				Assert.Equal("r r r . . . . . . . .", Game.Row(screens[2], 0));
				Assert.Contains("text UI/FileName/Text: LevelEditorTest", screens[2]);
			}
		}

		[Fact]
		public void LevelFilesAreSavedPlainOrEncryptedAndBothLoad()
		{
			string dir = Path.Combine(Path.GetTempPath(), "lannodex-levels-" + Guid.NewGuid().ToString("N"));
			var level = new QuameVio.Lannodex.LannodexLevelData { gameMode = "BossOnly", bubbleCount = 9 };
			QuameVio.BubbleShooter.LocalLevelLoader.Save("plain.json", level, dir, false);
			QuameVio.BubbleShooter.LocalLevelLoader.Save("secret.json", level, dir);
			Assert.StartsWith("{", File.ReadAllText(Path.Combine(dir, "plain.json")));
			Assert.DoesNotContain("BossOnly", File.ReadAllText(Path.Combine(dir, "secret.json")));
			foreach (var file in new[] { "plain.json", "secret.json" })
				Assert.Equal(9, QuameVio.BubbleShooter.LocalLevelLoader.LoadFromFile<QuameVio.Lannodex.LannodexLevelData>(Path.Combine(dir, file)).bubbleCount);
			Directory.Delete(dir, true);
		}

		[Fact]
		public void PaintRulesCoverOnlyColouredBubblesAndReplaceSpecials()
		{
			using (var game = new Game())
			{
				// A cover or moving steel needs a coloured bubble under it; a colour replaces a special bubble; the same kind twice is one bubble.
				string screen = Game.LastScreen(Run(game, Paint("CoverBubble", (0, 0)) + ";" + Paint("MovingSteelRight", (1, 0)) + ";" + Paint("RainbowBubble", (2, 0), (2, 0), (3, 0))
					+ ";" + Paint("GreenBubble", (3, 0)) + ";" + Paint("RemoveLayer", (2, 0))));
				Assert.Equal(". . . g . . . . . . .", Game.Row(screen, 0));
			}
		}

		[Fact]
		public void MissingFilesAndBadNumbersAreRefused()
		{
			using (var game = new Game())
			{
				string output = Run(game, Paint("RedBubble", (0, 0)) + ";" + Type("BubbleCount", "7") + ";" + Type("BubbleCount", "xy") + ";" + Type("FileName", "9999") + ";click LoadButton");
				Assert.Contains("LevelEditor could not load LevelData/9999", output);
				string screen = Game.LastScreen(output);
				Assert.Equal("r . . . . . . . . . .", Game.Row(screen, 0));
				Assert.Contains("text UI/BubbleCount/Text: 7", screen);
			}
		}
	}
}
