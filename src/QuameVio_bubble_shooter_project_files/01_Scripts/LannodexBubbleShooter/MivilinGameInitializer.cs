/*
 * Picks level data from one of three sources, builds either the real game or a test game from a
 * prefab, and wires each bubble shooter that game creates with a new board and, for boss shooters,
 * the boss animation loader. GetLevelData runs first and raises LevelDataLoaded. InitializeGame or
 * InitalizeTestGame then receives that data, subscribes to the game's BubbleShooterInstantiated
 * and calls Init. OnDestroy removes that subscription from whichever game was stored.
 */
using System;
using QuameVio.ExampleProject;
using UnityEngine;
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex
{
	public class MivilinGameInitializer : BubbleShooter.BaseGameInitializer, IInstaniateBubbleShooter
	{
		public event Action<LannodexLevelData> LevelDataLoaded;
		public event Action<BubbleShooter.BubbleShooter> BubbleShooterInstantiated;
		/// <summary>
		/// Starts as an empty delegate, so it can be invoked without a null check even when nothing
		/// has subscribed.
		/// </summary>
		private Action<ActualGame> m_actualGameInstantiatedEvent = (ActualGame a) => {};
		public event Action<ActualGame> ActualGameInstantiated
		{
			add{ m_actualGameInstantiatedEvent += value; }
			remove{ m_actualGameInstantiatedEvent -= value; }
		}

		[SerializeField] LannodexActualGame gamePrefab;
		[SerializeField] TestGame testPrefab;
		[SerializeField] PopupService popupService;
		[SerializeField] LannodexSaveService saveService;
		[SerializeField] HeartService m_monoHeartService;
		[SerializeField] MissionService m_missionService;
		[SerializeField] Board m_boardPrefab;
		[SerializeField] BossAnimationLoader m_bossAnimationLoader;

		public const string startBoostersKey = "startBoosters";

		protected override void InitializeGame(ILevelData lData)
		{
			LannodexActualGame game = Instantiate(gamePrefab) as LannodexActualGame;
			m_game = game;
			// Listeners hear about the game before it is configured or initialized; the test path
			// never raises this event.
			m_actualGameInstantiatedEvent(game);
			game.BubbleShooterInstantiated += HandleBubbleShooterInstantiated;
			
			game.isEndlessPlaylistLevel = isEndlessGame;
			// Passed to Init as the raw zero-based configuration value, unlike GetRealLevelData,
			// which adds one.
			int index = BaseGameInitializer.GetLevelConfiguration(BaseGameInitializer.levelIndexKey, 0);

			game.UpdateMissionData(m_missionService);
			game.Init(index, lData, saveService, m_monoHeartService, popupService, hud);
		}
		
		protected override void InitalizeTestGame(ILevelData lData)
		{
			QuameVio.ExampleProject.TestGame game = Instantiate(testPrefab) as TestGame;
			m_game = game;
			game.BubbleShooterInstantiated += HandleBubbleShooterInstantiated;

			string file = GetLevelConfiguration(levelFileNameKey, (string)null);
			game.Init(file, lData, popupService, hud);
		}

		ExampleProject.Game m_game;
		public ExampleProject.Game game
		{
			get{ return m_game; }
		}

		void HandleBubbleShooterInstantiated(BubbleShooter.BubbleShooter newBubbleShooter)
		{
			// The board and boss loader are assigned before subscribers are notified, so
			// subscribers receive a fully wired shooter.
			newBubbleShooter.board = Instantiate(m_boardPrefab) as Board;
			AssignBossAnimationLoaderIfBossLevel(newBubbleShooter);
			if( BubbleShooterInstantiated != null )
			{
				BubbleShooterInstantiated(newBubbleShooter);
			}
		}

		void AssignBossAnimationLoaderIfBossLevel(BubbleShooter.BubbleShooter bShooter)
		{
			BossBubbleShooter boss = bShooter as BossBubbleShooter;
			if( boss != null )
			{
				boss.bossAnimationLoader = m_bossAnimationLoader;
			}
		}

		void OnDestroy()
		{
			if( m_game != null )
			{
				m_game.BubbleShooterInstantiated -= HandleBubbleShooterInstantiated;
			}
		}

		protected override ILevelData GetLevelData ()
		{
			LannodexLevelData data;

			// Test mode is checked first, so it wins when both the test and endless flags are set.
			if( isTestGame )
			{
				data = GetTestData();
			}
			else if( isEndlessGame )
			{
				data = GetEndlessData();
			}
			else
			{
				data = GetRealLevelData();
			}
			// Null data is returned without raising LevelDataLoaded.
			if( data != null && LevelDataLoaded != null )
			{
				LevelDataLoaded(data);
			}
			return data;
		}

		LannodexLevelData GetTestData()
		{
			// Loading a test level
			string file = GetLevelConfiguration(levelFileNameKey, (string)null);
			LannodexLevelData data = LocalLevelLoader.LoadFromResources<LannodexLevelData>(file, "LevelData/");
			return data;
		}

		LannodexLevelData GetEndlessData()
		{
			// Loading an endless level
			int levelNumber = GetLevelConfiguration(levelIndexKey, 0);
			LannodexLevelData data = LevelDatabase.GetEndlessLevelData(levelNumber);
			return data;
		}

		LannodexLevelData GetRealLevelData()
		{
			// Normal levels are 1-based but the configuration index is zero based
			int index = GetLevelConfiguration(levelIndexKey, 0) + 1;
			LannodexLevelData data = LevelDatabase.GetLevelData(index);
			return data;
		}

		bool isTestGame
		{
			get{ return GetLevelConfiguration(isTestingKey, false); }
		}

		bool isEndlessGame
		{
			get{ return GetLevelConfiguration(isEndlessKey, false); }
		}
	}
}
