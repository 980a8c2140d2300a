using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Lannodex.Tests
{
	public class PlaygroundTests
	{
		/// <summary>
		/// Each press yields exactly one screen, so labels line up with presses.
		/// </summary>
		static string Keys(string key, int times) => string.Concat(Enumerable.Repeat(";key " + key + ";wait 1;screen", times));

		[Fact]
		public void PopupPlaygroundOpensEveryPopupKeyInTurn()
		{
			using (var game = new Game())
			{
				// Space opens the first key and the toggle button closes it; left wraps round to the last keys, right walks
				// from the first key to MivilinUnlockPopup (which, opened bare, throws at its intro end and stops the walk).
				string[] screens = game.Run("PopupPlayground", "wait 1;key Space;wait 1;screen;click ToggleButton;wait 1;screen" + Keys("LeftArrow", 3) + Keys("RightArrow", 33))
					.Split("== screen").Skip(1).ToArray();
				Assert.Contains("popup LevelInfoPopup(Clone)", screens[0]);
				Assert.DoesNotContain("popup ", screens[1]);
				// The first two dumps are the Space and toggle checks. One label is taken from
				// each press after them.
				string[] labels = screens.Skip(2).Select(s => Regex.Match(s, "ActivePopupLabel: (\\w+)").Groups[1].Value).ToArray();
				Assert.Equal(new[] { "SettingsPopup", "SendLivesPopup", "NewMissionPopup" }, labels.Take(3));
				// Counts distinct keys, so dumps repeated after the walk stops do not raise the
				// count.
				Assert.Equal(34, labels.Distinct().Count());
				// Each label must match the popup that was actually spawned.
				foreach (var (label, screen) in labels.Zip(screens.Skip(2)))
					Assert.Contains("popup " + label + "(Clone)", screen);
			}
		}

		[Fact]
		public void PopupPlaygroundButtonsStepThroughTheKeysAndLGoesToTheTitle()
		{
			using (var game = new Game())
			{
				string output = game.Run("PopupPlayground", "wait 1;click RightButton;wait 1;click RightButton;wait 1;click LeftButton;wait 1;screen;key L;wait 4;screen");
				Assert.Contains("text Canvas/ActivePopupLabel: PausePopup", output);
				Assert.Contains("popup PausePopup(Clone)", output);
				Assert.Contains("scene Title", Game.LastScreen(output));
			}
		}

		[Fact]
		public void BossAnimationTestPlaysEveryBossAnimation()
		{
			using (var game = new Game())
			{
				// A random animation every 2 s (the stand-in's Random has a fixed seed): by 37 s each of the six has played.
				string output = game.Run("BossAnimationTest", "wait 37;screen");
				string screen = Game.LastScreen(output);
				foreach (var trigger in new[] { "CastState", "DeathState", "GetHitState", "RaiseBubblesState" })
					Assert.Contains(" " + trigger, screen.Substring(screen.IndexOf("boss animations:")));
				Assert.Contains("; shown; WhichIdle 1", screen);
				Assert.Contains("BossAnimationController.Intro() is running", output);
				Assert.Contains("Couldn't find configuration for BossRaiseBubbles AudioClip", output);
			}
		}
	}
}
