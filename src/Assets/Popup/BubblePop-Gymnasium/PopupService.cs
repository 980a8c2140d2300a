/*
 * Loads popup prefabs by string key from a serialized config list, keeps the instances in static
 * key tables, and parents them under this scene's attach point. Showing and closing is handed to a
 * single persistent PopupManager that is created on the first Awake. The service listens to that
 * manager's events to switch a shared dim backdrop, play the generic open and close sounds, and
 * destroy popups marked destroyOnHide, then raises the same events to its own listeners. Before a
 * level loads, cached popups are moved under the manager's persistent object and turned off, so a
 * later service can reuse them.
 */
using System;
using System.Collections.Generic;
using FullInspector;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// Has no members of its own; the RequireComponent below makes Unity add it wherever a
    /// PopupService is added.
    /// </summary>
    public class PopupServiceAutomator : BaseBehavior
    {
    }

    [RequireComponent(typeof(PopupServiceAutomator))]
    public class PopupService : MonoBehaviour
    {
        /// <summary>
        /// Static and created once, so every PopupService and every scene share one popup stack;
        /// the public state properties read from it and need Awake to have run.
        /// </summary>
        private static PopupManager s_popupManager;


        /// <summary>
        /// Static like the manager, so instances cached in one scene stay keyed here for the next,
        /// and CachePopups skips them; CreatePopup and DestroyPopup keep it in step with
        /// s_popupKeyTable.
        /// </summary>
        private static Dictionary<string, IPopup> s_keyPopupTable;
        private Dictionary<string, IPopup> keyPopupTable
        {
            get
            {
                if(s_keyPopupTable == null)
                {
                    s_keyPopupTable = new Dictionary<string, IPopup>();
                }

                return s_keyPopupTable;
            }
        }

        /// <summary>
        /// Reverse lookup that the event handlers use to get a popup's key, and through the key its
        /// config.
        /// </summary>
        private static Dictionary<IPopup, string> s_popupKeyTable;
        private Dictionary<IPopup, string> popupKeyTable
        {
            get
            {
                if(s_popupKeyTable == null)
                {
                    s_popupKeyTable = new Dictionary<IPopup, string>();
                }

                return s_popupKeyTable;
            }
        }

        /// <summary>
        /// One dim backdrop shared by all services; its isOn follows the hideDim setting of the
        /// popup being shown.
        /// </summary>
        private static IPopup s_dimPopup;

        public Transform attachPoint;

        [SerializeField]
        private GameObject dimPopupPrefab;
        [SerializeField]
        private AudioClip m_genericPopupOpenSFX;
        [SerializeField]
        private AudioClip m_genericPopupCloseSFX;
        [SerializeField]
        private List<PopupConfig> popupConfigList;
        /// <summary>
        /// Built once per service on first use; entries with a null or empty key are skipped, and
        /// two entries with the same key make Dictionary.Add throw.
        /// </summary>
        private Dictionary<string, PopupConfig> popupConfigTable
        {
            get
            {
                if(m_popupConfigTable == null)
                {
                    m_popupConfigTable = new Dictionary<string, PopupConfig>();

                    foreach(var config in popupConfigList)
                    {
                        if(!String.IsNullOrEmpty(config.key))
                        {
                            m_popupConfigTable.Add(config.key, config);
                        }
                    }
                }

                return m_popupConfigTable;
            }
        }
        private Dictionary<string, PopupConfig> m_popupConfigTable;

        public event Action<IPopup> PopupIntroEndEvent;
        public event Action<IPopup> PopupOutroEndEvent;
        public event Action<IPopup> PopupIntroStartEvent;
        public event Action<IPopup> PopupOutroStartEvent;

        public IPopup activePopup
        {
            get {
                return s_popupManager.activePopup;
            }
        }

        public bool isTransitioningIn
        {
            get
            {
                return s_popupManager.isTransitioningIn;
            }
        }

        public bool isTransitioningOut
        {
            get
            {
                return s_popupManager.isTransitioningOut;
            }
        }

        public bool isTransitioning
        {
            get
            {
                return s_popupManager.isTransitioning;
            }
        }

        /// <summary>
        /// Order matters: the manager must exist before Bind subscribes to it, and popups must be
        /// created before they are reparented.
        /// </summary>
        void Awake()
        {
            if(s_popupManager == null)
            {
                InitPopupManager();
            }

            CachePopups();
            AttachPopupsToAttachPoint();
            Bind();
        }

        private void InitPopupManager()
        {
            var popupManager = new GameObject("PopupContainer");
            s_popupManager = popupManager.AddComponent<PopupManager>();
            // Keeps the manager and its stack alive across scene loads, which is why it is created
            // only while the static field is null.
            DontDestroyOnLoad(popupManager);
        }

        void OnDestroy()
        {
            Unbind();
        }

        /// <summary>
        /// Reset empties the stack without animating; each cached popup and the dim are reparented
        /// under the persistent manager so they survive the scene unload, and are then turned off.
        /// </summary>
        void OnPreLevelLoad()
        {
            s_popupManager.Reset();

            if(s_dimPopup != null)
            {
                (s_dimPopup as MonoBehaviour).transform.SetParent(s_popupManager.gameObject.transform);
                s_dimPopup.isOn = false;
            }

            // Keys are collected first because DestroyPopup removes entries from keyPopupTable,
            // which cannot change while it is being enumerated.
            var destroyKeyQueue = new List<string>();
            foreach(var keyValue in keyPopupTable)
            {
                var key = keyValue.Key;
                var popup = keyValue.Value;

                // Uses this service's config table, so every cached key needs an entry here or the
                // indexer throws.
                var config = this.popupConfigTable[key];
                if(config.destroyOnHide)
                {
                    destroyKeyQueue.Add(key);
                }

                (popup as MonoBehaviour).transform.SetParent(s_popupManager.gameObject.transform);
                popup.isOn = false;
            }

            foreach(var key in destroyKeyQueue)
            {
                DestroyPopup(key);
            }
        }

        private void Bind()
        {
            s_popupManager.PopupIntroStartEvent += OnPopupIntroStarted;
            s_popupManager.PopupIntroEndEvent += OnPopupIntroEnded;
            s_popupManager.PopupOutroStartEvent += OnPopupOutroStarted;
            s_popupManager.PopupOutroEndEvent += OnPopupOutroEnded;

            LoadingScreen.PreLoadLevelEvent += OnPreLevelLoad;
        }

        /// <summary>
        /// Called from OnDestroy so that the persistent manager and the static LoadingScreen event
        /// stop calling a destroyed service.
        /// </summary>
        private void Unbind()
        {
            if(s_popupManager != null)
            {
                s_popupManager.PopupIntroStartEvent -= OnPopupIntroStarted;
                s_popupManager.PopupIntroEndEvent -= OnPopupIntroEnded;
                s_popupManager.PopupOutroStartEvent -= OnPopupOutroStarted;
                s_popupManager.PopupOutroEndEvent -= OnPopupOutroEnded;
            }

            LoadingScreen.PreLoadLevelEvent -= OnPreLevelLoad;
        }

		private void OnPopupIntroStarted(IPopup popup)
		{
            if(s_dimPopup != null)
            {
                // Shows the dim unless this popup's config sets hideDim; the config is reached
                // through popupKeyTable, so the popup must have been created by CreatePopup.
                s_dimPopup.isOn = !popupConfigTable[popupKeyTable[popup]].hideDim;
            }

			if(m_genericPopupOpenSFX != null && !popupConfigTable[popupKeyTable[popup]].muteGenericOpenSFX)
			{
				AudioManager.instance.PlaySoundEffect(m_genericPopupOpenSFX);
			}

			if(PopupIntroStartEvent != null)
			{
				PopupIntroStartEvent(popup);
			}
		}

		private void OnPopupIntroEnded(IPopup popup)
		{
			if(PopupIntroEndEvent != null)
			{
				PopupIntroEndEvent(popup);
			}
		}

		private void OnPopupOutroStarted(IPopup popup)
		{
            // The manager removes a closing popup from its stack before the outro starts, so a
            // null activePopup means nothing remains open and the dim goes off; otherwise the dim
            // goes off only when the closing popup's config hides it.
            if(s_dimPopup != null && s_popupManager.activePopup == null)
            {
                s_dimPopup.isOn = false;
            }
            else if(s_dimPopup != null && popupConfigTable[popupKeyTable[popup]].hideDim)
            {
                s_dimPopup.isOn = false;
            }

            if(m_genericPopupCloseSFX != null && !popupConfigTable[popupKeyTable[popup]].muteGenericCloseSFX)
			{
				AudioManager.instance.PlaySoundEffect(m_genericPopupCloseSFX);
			}

			if(PopupOutroStartEvent != null)
			{
				PopupOutroStartEvent(popup);
			}
		}

		private void OnPopupOutroEnded(IPopup popup)
		{
			// Popups this service did not create are ignored here, and their outro end is not
			// raised again.
			if(!popupKeyTable.ContainsKey(popup))
			{
				return;
			}

			if(PopupOutroEndEvent != null)
			{
				PopupOutroEndEvent(popup);
			}

            var key = popupKeyTable[popup];

            var config = popupConfigTable[key];
            // Destroying only after the outro ends lets the closing animation finish; the next
            // GetPopup for this key loads the prefab again.
            if(config.destroyOnHide)
            {
                DestroyPopup(key);
            }
		}

        /// <summary>
        /// Creates popups whose config has cache set and whose cacheOnScenes list is empty or names
        /// the active scene, and skips keys already in the static table. Example: with
        /// cacheOnScenes ["Game"], the popup is created when the active scene is "Game", and a
        /// later scene reuses that instance unless the config is destroyOnHide.
        /// </summary>
        public virtual void CachePopups()
        {
            foreach(var keyValuePair in popupConfigTable)
            {
                var key = keyValuePair.Key;
                var config = keyValuePair.Value;

                if(keyPopupTable.ContainsKey(key))
                {
                    continue;
                }

                if(!config.cache)
                {
                    continue;
                }

                if(config.cacheOnScenes.Count > 0)
                {
                    if(!config.cacheOnScenes.Contains(SceneManager.GetActiveScene().name))
                    {
                        continue;
                    }    
                }

                CreatePopup(key);
            }

            // The dim is made once and reused; sibling index 0 puts it first under the attach
            // point, so Unity UI draws it behind the popups.
            if(s_dimPopup == null && dimPopupPrefab)
            {
                var dimPopupGO = Instantiate(dimPopupPrefab) as GameObject;
                s_dimPopup = dimPopupGO.GetComponent<IPopup>();

                dimPopupGO.transform.SetParent(attachPoint);
                dimPopupGO.transform.localPosition = Vector3.zero;

                dimPopupGO.transform.SetSiblingIndex(0);
            }
        }

        /// <summary>
        /// Runs after CachePopups in Awake to pull popups that OnPreLevelLoad left under the
        /// persistent manager back under this scene's attach point, resetting their position and
        /// scale.
        /// </summary>
        protected virtual void AttachPopupsToAttachPoint()
        {
            foreach(var keyValuePair in keyPopupTable)
            {
                var key = keyValuePair.Key;
                var popup = keyValuePair.Value;
                var popupMono = popup as MonoBehaviour;

				if(popupMono != null)
                {
                    popupMono.transform.SetParent(attachPoint);
                    popupMono.transform.localPosition = Vector3.zero;
                    popupMono.transform.localScale = Vector3.one;
                }
            }

            if (s_dimPopup != null)
            {
                (s_dimPopup as MonoBehaviour).transform.SetParent(attachPoint);
                (s_dimPopup as MonoBehaviour).transform.localPosition = Vector3.zero;

                var rt = (s_dimPopup as MonoBehaviour).GetComponent<RectTransform>();
                if(rt)
                {
                    rt.anchoredPosition = Vector2.zero;
                }
                (s_dimPopup as MonoBehaviour).transform.SetSiblingIndex(0);
            }
        }

        private void CreatePopup(string key)
        {
            // Any exception, for example Instantiate failing because Resources.Load found nothing
            // at the path, is caught and logged with the key, so callers must check the table
            // afterwards, as GetPopup does.
            try
            {
                var config = popupConfigTable[key];

                var popupPrefab = Resources.Load<GameObject>(config.resourcePath);

                var popupGO = Instantiate(popupPrefab, new Vector3(0, 1960, 0), Quaternion.identity) as GameObject;
                var popup = popupGO.GetComponent<IPopup>();
                if(popup == null)
                {
                    Debug.LogError(popupGO.name + " is not an IPopup.");
                }

                // Both tables are filled together so that key and popup can each be found from the
                // other.
                keyPopupTable.Add(key, popup);
                popupKeyTable.Add(popup, key);

                popupGO.transform.SetParent(attachPoint);
                popupGO.transform.localPosition = Vector3.zero;
                popupGO.transform.localScale = Vector3.one;
            }
            catch(Exception e)
            {
                LogIt.Error("PopupService", key + " " + e.Message);
            }
        }

        /// <summary>
        /// Removes the popup from both tables before destroying its GameObject; an unknown key
        /// makes the indexer throw.
        /// </summary>
        private void DestroyPopup(string key)
        {
            var popup = keyPopupTable[key];

            keyPopupTable.Remove(key);
            popupKeyTable.Remove(popup);

            Destroy((popup as MonoBehaviour).gameObject);
        }

		/// <summary>
		/// Closes all popups, no matter which ones are open.
		/// This does not animate.
		/// </summary>
		public void Reset()
		{
			s_popupManager.Reset();
		}

        /// <summary>
		/// Gets a popup using the popup key.
		/// 
		/// ex.
		/// 
		/// GetPopup<GameSuccessPopup>(key);
		/// 
		/// If the popup is not in the cache, this will create the prefab and add it to cache.
		/// </summary>
		/// <returns>The popup instance or null if does not exist.</returns>
		/// <param name="key">Key.</param>
		/// <typeparam name="T">Type of popup.</typeparam>
		public T GetPopup<T>(string key) where T : class, IPopup
		{
			// Returns null when the cached popup is not a T, because the cast uses as.
			if(keyPopupTable.ContainsKey(key))
			{
                return keyPopupTable[key] as T;
			}
			else
			{
				if(!popupConfigTable.ContainsKey(key))
				{
                    Debug.LogError("key " + key + " cannot be found.");
                    return null;
				}

				CreatePopup(key);

                // Checked again because CreatePopup logs its exceptions instead of rethrowing
                // them.
                if(!keyPopupTable.ContainsKey(key))
                {
                    Debug.LogError("key " + key + " was not created successfully.");
                    return null;
                }
                else
                {
                    return keyPopupTable[key] as T;
                }
			}
		}

		public void OpenPopup(IPopup popup)
		{
			s_popupManager.OpenPopup(popup);
		}

        public void QueuePopup(IPopup popup)
        {
            s_popupManager.QueuePopup(popup);
        }

		public void ClosePopup(IPopup popup)
		{
			s_popupManager.ClosePopup(popup);
		}

        public void OpenAndGoToFrontOfQueue(IPopup popup)
        {
            s_popupManager.OpenAndGoToFrontOfQueue(popup);
        }

        public string[] GetKeys()
        {
            // Reads the serialized list directly, so unlike popupConfigTable it keeps empty and
            // repeated keys: for the keys "A", "" and "A" it returns all three, and GetCount
            // returns 3.
            var keys = new string[this.popupConfigList.Count];
            for (int i = 0; i < this.popupConfigList.Count; i++)
                keys[i] = this.popupConfigList[i].key;
            return keys;
        }

        public int GetCount()
        {
            return this.popupConfigList.Count;
        }
	}

    [Serializable]
    public class PopupConfig
    {
        public string key;
        public string resourcePath;
        /// <summary>
        /// An empty list puts no limit on the scenes where caching happens.
        /// </summary>
        public List<string> cacheOnScenes;
        public bool destroyOnHide;
        public bool hideDim;
        public bool muteGenericOpenSFX;
        public bool muteGenericCloseSFX;
        /// <summary>
        /// Defaults to true, so CachePopups precaches a config unless this is cleared.
        /// </summary>
        public bool cache = true;
    }
}
