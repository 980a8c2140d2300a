using System.Linq;
using Xunit;

namespace Lannodex.Tests
{
	public class AudioTests
	{
		[Fact]
		public void GameplaySoundsAndMusicReachTheAudioManagerAndTheWinStingPausesTheMusic()
		{
			using (var game = new Game())
			{
				// Level 1 won with one shot; the win popup opens about 10 s later and its victory sting stops the level music for its length (1 s).
				string output = game.Run("LannodexGameplay", "wait 1;click playButton;wait 4;screen;" + Game.Shot("425 940") + ";wait 6"
					+ string.Concat(Enumerable.Repeat(";wait 0.5;screen", 12)), "--level", "1");
				// AudioManager logs each clip it plays the first time without a configuration of its own.
				foreach (var clip in new[] { "m_genericPopupOpenSFX", "bubbleFireSfx", "popSfx", "m_victorySFX", "BombMivilinWin" })
					Assert.Contains("Couldn't find configuration for " + clip + " AudioClip", output);
				// Skip(1) drops the log printed before the first screen, so screens[0] is the
				// board before the shot.
				string[] screens = output.Split("== screen").Skip(1).ToArray();
				Assert.Contains("music: LevelMusic", screens[0]);
				// Some screen while the win popup is open must show no music line, and the last
				// screen, taken 6 s later, must show it back.
				Assert.Contains(screens, s => s.Contains("popup WinProgressPopup") && !s.Contains("music:"));
				Assert.Contains("music: LevelMusic", screens.Last());
			}
		}
	}
}
