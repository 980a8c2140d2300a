// The level configuration that a scene before LannodexGameplay would have left (BaseGameInitializer keeps it
// between scenes), given on the start's command line: --level N (1-based), --testing FILE (a level of
// Resources/LevelData played as a test), --endless N, --boosters Aimline,SuperFill.
using System.Collections.Generic;
using System.Linq;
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
				case "boosters":
					BaseGameInitializer.SetLevelConfiguration(QuameVio.Lannodex.MivilinGameInitializer.startBoostersKey, new HashSet<string>(value.Split(',').Select(b => b.Trim())));
					break;
			}
		}
	}
}
