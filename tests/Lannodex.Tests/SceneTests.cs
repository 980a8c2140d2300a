/*
 * Runs the EmptyScene scene for a second and checks its screen dump names it.
 */
using Xunit;

namespace Lannodex.Tests
{
	public class SceneTests
	{
		[Fact]
		public void EmptySceneRunsFramesAndShowsTheScene()
		{
			using (var game = new Game())
				Assert.Contains("scene EmptyScene", Game.LastScreen(game.Run("EmptyScene", "wait 1;screen")));
		}
	}
}
