/*
 * Builds the game for the current level configuration. GetLevelData loads a named file from the
 * LevelData/ resources folder when the testing flag is set, and otherwise asks the level database.
 * InitializeGame or InitalizeTestGame then instantiates the matching prefab and injects the
 * serialized services and the HUD.
 */
using OneSky;
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.ExampleProject
{
	public class GameInitializer : BaseGameInitializer
	{
		[SerializeField] private ActualGame gamePrefab;
		[SerializeField] private TestGame testPrefab;
		[SerializeField] private PopupService popupService;
		[SerializeField] private QuameVio.Lannodex.LannodexSaveService saveService;
		[SerializeField] HeartService m_monoHeartService;

		protected override void InitializeGame(ILevelData lData)
		{
			ActualGame game = Instantiate(gamePrefab);

			// The index is passed to ActualGame still zero-based; only the database lookup below
			// adds one.
			int levelIndex = GetLevelConfiguration<int>(levelIndexKey);
			game.Init(levelIndex, lData, saveService, m_monoHeartService, popupService, hud);
		}

		protected override ILevelData GetLevelData()
		{
			if (GetLevelConfiguration<bool>(isTestingKey))
			{
				// In testing, the level comes from a resource file named by the configuration, not
				// from the level database.
				return LocalLevelLoader.LoadFromResources<QuameVio.Lannodex.LannodexLevelData>(GetLevelConfiguration<string>(levelFileNameKey), "LevelData/");
			}
			// Levels are 1-based but the configuration index is zero based
			return QuameVio.Lannodex.LevelDatabase.GetLevelData(GetLevelConfiguration<int>(levelIndexKey) + 1);
		}

		protected override void InitalizeTestGame(ILevelData lData)
		{
			TestGame game = Instantiate(testPrefab);

			string fileName = GetLevelConfiguration<string>(levelFileNameKey);
			game.Init(fileName, lData, popupService, hud);
		}
	}
}
