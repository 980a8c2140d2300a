using System;
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using QuameVio.Frameworks.Localization;
using UnityEngine;

namespace QuameVio.Lannodex
{
	[Serializable]
	public class BoosterDatabase : ScriptableObject
	{
		public BoosterData[] boosters;

		Dictionary<BoosterType, BoosterData> m_boosterDictionary;
		Dictionary<int, BoosterType> m_boostersByUnlock;

		/// <summary>
		/// The price comes from GameConstants under the upper-cased enum name, e.g.
		/// BoosterType.Aimline reads "BOOSTERPRICE_AIMLINE". A missing key returns int.MaxValue
		/// rather than 0, so a missing price never reads as free.
		/// </summary>
		public int GetCoinCost(BoosterType boost)
		{
			Init();

			string key = "BOOSTERPRICE_" + boost.ToString().ToUpper();
			int value = 0;
			if (GameConstants.TryGetInt(key, out value))
			{
				return value;
			}
			else
			{
				LogIt.Error("BoosterDatabase", "Cannot GetCoinCost for " + boost);
				return int.MaxValue;
			}
		}

		/// <summary>
		/// Gets the display name for the given booster.
		/// </summary>
		/// <remarks>BoosterType.None returns string.Empty.</remarks>
		public string GetLocalizedName(BoosterType boost)
		{
			Init();
			
			BoosterData bData;
			if (m_boosterDictionary.TryGetValue(boost, out bData))
			{
				return Localization.GetText(bData.nameLocalizationId);
			}
			else
			{
				LogIt.Error("BoosterDatabase", "Cannot find bData for " +boost);
				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the a number, where if you equal it, you've unlocked this boost
		/// </summary>
		/// <param name="boost">Boost.</param>
		public int GetRequiredLevelToComplete(BoosterType boost)
		{
			Init();

			BoosterData bData;
			if (m_boosterDictionary.TryGetValue(boost, out bData))
			{
				return bData.levelNumberCompletedToUnlock;
			}
			else
			{
				LogIt.Error("BoosterDatabase", "Unable to find bData for " +boost);
				return -1;
			}
		}

		/// <summary>
		/// Builds both lookups once; later calls return straight away. Entries of BoosterType.None
		/// are skipped. When two entries share a type or an unlock level, the later entry
		/// overwrites the earlier one.
		/// </summary>
		void Init()
		{
			if (boosters == null)
			{
				return;
			}

			if (m_boosterDictionary != null)
			{
				return;
			}

			m_boosterDictionary = new Dictionary<BoosterType, BoosterData>();
			m_boostersByUnlock = new Dictionary<int, BoosterType>();

			if (boosters == null || boosters.Length <= 0)
			{
				LogIt.Error("BoosterDatabase", "Received null or empty boosters");
			}

			for (int i = 0; i < boosters.Length; i++)
			{
				BoosterData bData = boosters[i];

				if (bData.boosterType == BoosterType.None)
				{
					LogIt.Error("BoosterDatabase", "Encountered BoosterType.None");
					continue;
				}

				m_boosterDictionary[bData.boosterType] = bData;
				m_boostersByUnlock[bData.levelNumberCompletedToUnlock] = bData.boosterType;
			}
		}
		
		/// <summary>
		/// Gets the description for the given boost.
		/// </summary>
		/// <returns>description of the given boost, or string.Empty for BoosterType.None</returns>
		/// <param name="boost">Boost.</param>
		public string GetLocalizedDescription(BoosterType boost)
		{
			Init();

			BoosterData bData;
			if (m_boosterDictionary.TryGetValue(boost, out bData))
			{
				return Localization.GetText(bData.descriptionLocalizationId);
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// False for BoosterType.None, since Init never stores it.
		/// </summary>
		public bool HasBoosterData(BoosterType booster)
		{
			Init();

			if (m_boosterDictionary.ContainsKey(booster))
			{
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// Locked while the highest completed level is below the unlock level. For example, with an
		/// unlock level of 10, a value of 9 is locked and 10 is unlocked. A booster with no entry
		/// always reports locked.
		/// </summary>
		public bool BoosterIsLocked(BoosterType booster, int highestLevelNumberCompleted)
		{
			Init();

			BoosterData bData = new BoosterData();
			if (m_boosterDictionary.TryGetValue(booster, out bData))
			{
				return highestLevelNumberCompleted < bData.levelNumberCompletedToUnlock;
			}
			else
			{
				LogIt.Error("BoosterDatabase", "Cannot find bData for " + booster);
				return true;
			}
		}
		
		/// <summary>
		/// Gets the BoosterType unlocked at the given unlock level.
		/// Important note: This method doesn't work for multiple boosters that unlock
		/// at the same level.
		/// </summary>
		/// <returns>BoosterType.None if there is no booster unlocked on the given level.
		/// Otherwise, the type of booster that unlocks on the given level.</returns>
		/// <param name="unlockLevel">The unlock level you are probing.</param>
		public BoosterType GetBoosterTypeByUnlockLevel(int unlockLevel)
		{
			Init();

			BoosterType type;
			if (!m_boostersByUnlock.TryGetValue(unlockLevel, out type))
			{
				type = BoosterType.None;
			}

			return type;
		}
	}
}
