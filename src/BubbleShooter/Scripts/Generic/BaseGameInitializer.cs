/*
 * On Start, the initializer reads the testing flag from a static configuration dictionary and gets
 * level data from the subclass. It then runs either the test setup or the normal setup. The
 * dictionary is static, so values written with SetLevelConfiguration before a scene loads are
 * still there when that scene's initializer reads them. Scene changes go through LoadingScreen.
 */
using System.Collections.Generic;
using QuameVio.Lannodex;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	public abstract class BaseGameInitializer : MonoBehaviour
	{
		public const string levelIndexKey = "levelIndex";

		public const string levelFileNameKey = "levelFileName";

		public const string isTestingKey = "isTesting";
		public const string isEndlessKey = "isEndless";

		[SerializeField]
		private LannodexGameplayHud m_hud = null;
		public LannodexGameplayHud hud
		{
			get
			{ return m_hud; }
		}

		private static Dictionary<string, object> s_levelConfiguration;
		private static Dictionary<string, object> levelConfiguration
		{
			get
			{
				if(s_levelConfiguration == null)
				{
					s_levelConfiguration = new Dictionary<string, object>();
				}
				return s_levelConfiguration;
			}
		}

		private void Start()
		{
			// If the key is missing or does not hold a bool, this is false and the normal game
			// path runs.
			bool isTestGame = GetLevelConfiguration<bool>(isTestingKey);
			ILevelData levelData = GetLevelData();
			if(isTestGame)
			{
				InitalizeTestGame(levelData);
			}
			else
			{
				InitializeGame(levelData);
			}
		}

		protected abstract void InitializeGame(ILevelData loadedLevel);
		protected abstract void InitalizeTestGame(ILevelData loadedLevel);

		protected abstract ILevelData GetLevelData();

		public static void PlayLevel(string sceneName, bool useMapZoom = false)
		{
			// With useMapZoom true, the method only logs an error and loads nothing. Callers must
			// use PlayLevelWithMapZoom instead.
			if(useMapZoom)
			{
				LogIt.Error("BaseGameInitializer", "You are using the wrong method to load map with zoom. Use PlayLevelWithMapZoom() instead.");
			}
			else
			{
				LoadingScreen.LoadLevel(sceneName);
			}
		}

		public static void PlayLevelWithMapZoom(string sceneName, ILevelData levelData)
		{
			LoadingScreen.LoadLevelWithMapZoom(sceneName, levelData);
		}

		#region GameConfiguration

		public static void SetLevelConfiguration(string key, object value)
		{
			// Adding the key and then assigning to it works as an upsert: an existing value is
			// overwritten and a new key is created.
			if(!levelConfiguration.ContainsKey(key))
			{
				levelConfiguration.Add(key, null);
			}
			levelConfiguration[key] = value;
		}

		public static T GetLevelConfiguration<T>(string key, T defaultValue = default(T))
		{
			if(levelConfiguration.ContainsKey(key))
			{
				// The type test returns defaultValue instead of throwing for a stored null or a
				// value of another type. For example, an int 3 stored under isTestingKey and read
				// as bool gives false.
				if(levelConfiguration[key] is T)
				{
					return (T)levelConfiguration[key];
				}
				else
				{
					return defaultValue;
				}
			}
			else
			{
				return defaultValue;
			}
		}

		#endregion
	}
}
