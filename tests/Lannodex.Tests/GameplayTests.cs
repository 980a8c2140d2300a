using Xunit;

namespace Lannodex.Tests
{
	public class GameplayTests
	{
		const string Play = "wait 1;click playButton;wait 4;screen";

		[Fact]
		public void LevelStartsFromTheLevelInfoPopup()
		{
			using (var game = new Game())
			{
				string output = game.Run("LannodexGameplay", "wait 1;screen;" + Play, "--level", "1");
				string info = output.Substring(output.IndexOf("== screen"), output.LastIndexOf("== screen") - output.IndexOf("== screen"));
				Assert.Contains("popup LevelInfoPopup", info);
				Assert.Contains("text levelText: 1", info);
				string screen = Game.LastScreen(output);
				Assert.DoesNotContain("LevelInfoPopup", screen);
				Assert.Equal("r r r b b b g g g y y", Game.Row(screen, 0));
				Assert.Contains("bubbles left 30", screen);
			}
		}

		[Fact]
		public void MatchingBubblesPopAndTheQueueMovesOn()
		{
			using (var game = new Game())
			{
				string screen = Game.LastScreen(game.Run("LannodexGameplay", Play, "--level", "1"));
				Assert.StartsWith("queue: b", screen.Substring(screen.IndexOf("queue:")));
				string after = Game.LastScreen(game.Run("LannodexGameplay", Play + ";" + Game.Shot(Game.Cell(screen, 4, 1)) + ";screen", "--level", "1"));
				Assert.Equal("r r r . . . g g g y y", Game.Row(after, 0));
				Assert.Contains("bubbles left 29", after);
			}
		}
	}
}
