using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace QuameVio.BubbleShooter {
	/// <summary>
	/// Keeps the player's data: it is loaded from the device (the data folder) for the current user the first time it
	/// is asked for, or made new with GetNewSave(); Save writes it back, then to the remote saver when there is one.
	/// </summary>
	public abstract class BaseSaveService<T> : MonoBehaviour, ISaveService<T> where T : class, IPlayerData {
		private const string USER_ID_KEY = "SaveService.userId";
		private const string DEFAULT_USER_ID = "local";

		private static readonly JsonSerializerSettings s_jsonSettings = new JsonSerializerSettings {
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore
		};

		private string m_userId;
		private T m_playerData;

		public string userId {
			get {
				if (string.IsNullOrEmpty(m_userId)) {
					m_userId = PlayerPrefs.GetString(USER_ID_KEY, DEFAULT_USER_ID);
				}
				return m_userId;
			}
		}

		public T playerData {
			get {
				if (m_playerData == null) {
					m_playerData = Load();
				}
				return m_playerData;
			}
		}

		public IRemoteSaver<T> remoteSaver { get; set; }

		public abstract T GetNewSave();

		public void SetUser(string userId) {
			m_userId = userId;
			PlayerPrefs.SetString(USER_ID_KEY, userId);
			m_playerData = null;
		}

		public virtual void Save(Action<bool> callback = null) {
			bool success = true;
			try {
				File.WriteAllText(savePath, JsonConvert.SerializeObject(playerData, Formatting.Indented, s_jsonSettings));
			} catch (Exception e) {
				LogIt.Error("BaseSaveService", "Could not save the player data: " + e.Message);
				success = false;
			}

			if (remoteSaver != null) {
				remoteSaver.Save(userId, playerData, (id, remoteSuccess) => {
					if (callback != null) {
						callback(success && remoteSuccess);
					}
				});
			} else if (callback != null) {
				callback(success);
			}
		}

		private string savePath {
			get { return Path.Combine(Application.persistentDataPath, "save_" + userId + ".json"); }
		}

		private T Load() {
			if (File.Exists(savePath)) {
				try {
					T loaded = JsonConvert.DeserializeObject<T>(File.ReadAllText(savePath), s_jsonSettings);
					if (loaded != null) {
						return loaded;
					}
				} catch (Exception e) {
					LogIt.Error("BaseSaveService", "The saved player data could not be read, starting a new save: " + e.Message);
				}
			}
			return GetNewSave();
		}
	} // BaseSaveService class
} // QuameVio.BubbleShooter namespace
