/*
 * Maps string ids to sprites from a serialized array, building a dictionary on the first GetIcon
 * call. GetIcon checks the dictionary, then falls back to a sprite under
 * Resources/MissionItemSprites and caches any hit. TryGetIcon instead scans the array directly,
 * with no cache and no fallback. The booster overload looks up the enum value's name.
 */
using System;
using System.Collections.Generic;
using QuameVio.Lannodex;
using UnityEngine;

namespace QuameVio.Lannodex
{
	[Serializable]
	public class IconDatabase : ScriptableObject
	{
		[SerializeField]
		private IconData[] icons;

		Dictionary<string, Sprite> m_iconDictionary;

		public Sprite GetIcon(string iconId)
		{
			Init();

			if (string.IsNullOrEmpty(iconId))
			{
				LogIt.Error("IconDatabase", "Cannot GetIcon of a null or empty iconId");
				return null;
			}

			Sprite foundIcon;
			if (m_iconDictionary.TryGetValue(iconId, out foundIcon))
			{
				return foundIcon;
			}
			else
			{
				foundIcon = Resources.Load<Sprite>("MissionItemSprites/" + iconId);
				if ( foundIcon != null)
				{
					Debug.LogWarning("Getting icon " + iconId + " from resources!");
					// Thanks to this cache, the Resources load happens at most once per found id,
					// while misses are retried on every call.
					m_iconDictionary[iconId] = foundIcon;
					return foundIcon;
				}

				LogIt.Warn("Could not GetIcon(" + iconId + ")");
				return null;
			}
		}

		public bool TryGetIcon(string key, out Sprite foundIcon)
		{
			foundIcon = null;

			if (string.IsNullOrEmpty(key) || icons == null)
			{
				return false;
			}

			for (int i = 0; i < icons.Length; i++)
			{
				if (key == icons[i].id)
				{
					foundIcon = icons[i].icon;
					return true;
				}
			}
			return false;
		}

		public Sprite GetIcon(BoosterType booster)
		{
			return GetIcon(booster.ToString());
		}


		void Init()
		{
			if (m_iconDictionary != null)
			{
				return;
			}

			m_iconDictionary = new Dictionary<string, Sprite>();

			if (icons == null || icons.Length <= 0)
			{
				LogIt.Error("IconDatabase", "Received a null or empty icons");
			}

			for (int i = 0; i < icons.Length; i++)
			{
				if (string.IsNullOrEmpty(icons[i].id))
				{
					LogIt.Error("IconDatabase", "Encountered a null or empty id.");
					continue;
				}
				
				// Entries with empty ids are skipped. When ids repeat, the later entry wins here,
				// while TryGetIcon returns the first.
				m_iconDictionary[icons[i].id] = icons[i].icon;
			}
		}
	}
}
