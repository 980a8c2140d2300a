using Xunit;

namespace Lannodex.Tests
{
	public class StartTests
	{
		[Fact]
		public void EmptySceneRunsFramesAndShowsTheScene()
		{
			using (var game = new Game("EmptyScene"))
			{
				int frame = UnityEngine.Time.frameCount;
				game.Do("wait 1");
				Assert.Equal(frame + 30, UnityEngine.Time.frameCount);
				Assert.Contains("scene EmptyScene", game.Screen());
			}
		}
	}
}
