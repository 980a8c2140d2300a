// The level configuration that a scene before LannodexGameplay would have left (BaseGameInitializer keeps it
// between scenes), given on the start's command line: --level N (1-based), --testing FILE (a level of
// Resources/LevelData played as a test), --endless N. Pre-level boosters come only from the level-info popup, which
// takes them from the inventory or sells them.
using QuameVio.BubbleShooter;

namespace Lannodex.Host
{
	public static class LevelConfiguration
	{
		public static void Set(string option, string value)
		{
			switch (option)
			{
				case "level":
					BaseGameInitializer.SetLevelConfiguration(BaseGameInitializer.levelIndexKey, int.Parse(value) - 1);
					break;
				case "testing":
					BaseGameInitializer.SetLevelConfiguration(BaseGameInitializer.isTestingKey, true);
					BaseGameInitializer.SetLevelConfiguration(BaseGameInitializer.levelFileNameKey, value);
					break;
				case "endless":
					BaseGameInitializer.SetLevelConfiguration(BaseGameInitializer.isEndlessKey, true);
					BaseGameInitializer.SetLevelConfiguration(BaseGameInitializer.levelIndexKey, int.Parse(value));
					break;
			}
		}
	}
}
