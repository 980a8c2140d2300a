/*
 * Runs a level change as a coroutine behind a transition popup. It shows the popup and waits for
 * its intro, raises PreLoadLevelEvent, loads an empty scene, unloads unused assets, loads the
 * target scene, then hides the popup and waits for its outro. The locked flag is the handshake
 * between the coroutine and the popup callbacks; each callback unsubscribes itself and clears the
 * flag. The map-zoom variant swaps in a second popup for the whole load and, instead of hiding it
 * directly, tweens a map toward the level's location and hides the popup when the tween ends.
 */
using System;
using System.Collections;
using System.Diagnostics;
using DG.Tweening;
using QuameVio.Lannodex;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QuameVio.BubbleShooter
{
    public class LoadingScreenLoader : MonoBehaviour
    {
        #region STATIC PRIVATE VARS
        /// <summary>
        /// Set by the first Awake; later copies destroy themselves, so a single loader survives
        /// scene changes.
        /// </summary>
        private static LoadingScreenLoader instance;
        #endregion

        #region PUBLIC VARS
        public Action PreLoadLevelEvent;
        #endregion

        #region PRIVATE VARS
        private bool m_isLoading;
        /// <summary>
        /// Static, so it holds the data of the most recent map-zoom load; TriggerMapAnimation reads
        /// it after the new scene is in.
        /// </summary>
        private static ILevelData levelData;
        private bool isMapZoom;
        private Stopwatch timer;
        /// <summary>
        /// Cleared by OnTransitionInEnded or OnTransitionOutEnded; the coroutine waits a frame at a
        /// time while it is true.
        /// </summary>
        private bool locked;
        #endregion

        #region PSEUDO PRIVATE VARS
        [SerializeField]
        private AnimatorPopup popup;
        [SerializeField]
        private AnimatorPopup m_mapZoomPopup;
        [SerializeField]
        private CanvasGroup uiBlocker;
        #endregion

        #region PROPERTY
        /// <summary>
        /// Setting this also toggles uiBlocker raycast blocking, so input is blocked from the start
        /// of a load until the new scene is in, but not during the outro.
        /// </summary>
        public bool isLoading
        {
            get { return m_isLoading; }
            private set
            {
                m_isLoading = value;
                uiBlocker.blocksRaycasts = m_isLoading;
            }
        }
        #endregion

        #region PROTECTED FUNC
        void Awake()
        {
            // A loader carried over from an earlier scene wins and the new scene's duplicate is
            // destroyed.
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }

            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        #endregion

        #region PUBLIC FUNC
        public void LoadLevelWithMapZoom(string levelName, ILevelData levelData)
        {
            // Rejects a second load while one is in flight. isLoading becomes true synchronously,
            // because StartCoroutine runs LoadLevelCoroutine up to its first yield before
            // returning.
            if (isLoading)
            {
                UnityEngine.Debug.LogWarning("You cannot load multiple levels simultaneously. YOU ARE DOING IT WRONG.");
                return;
            }

            isMapZoom = true;
            StartCoroutine(LoadLevelWithMapCoroutine(levelName, levelData));
        }

        private IEnumerator LoadLevelWithMapCoroutine(string levelName, ILevelData lannodexLevelData)
        {
            // The zoom popup replaces popup for the whole load, so LoadLevelCoroutine and the
            // callbacks all target it; the original popup is restored after the inner coroutine
            // finishes.
            AnimatorPopup tempPopup = popup;
            popup = m_mapZoomPopup;

            MivilinMapLocations mivilinMapLocations = popup.GetComponent<MivilinMapLocations>();
            if(mivilinMapLocations != null)
            {
                mivilinMapLocations.ResetMap();
            }
            
            // Shown here because LoadLevelCoroutine skips popup.isOn = true when isMapZoom is set.
            popup.isOn = true;
            levelData = lannodexLevelData;
            yield return StartCoroutine(LoadLevelCoroutine(levelName));
            popup = tempPopup;
        }

        public void LoadLevel(string levelName)
        {
            if (isLoading)
            {
                UnityEngine.Debug.LogWarning("You cannot load multiple levels simultaneously. YOU ARE DOING IT WRONG.");
                return;
            }

            isMapZoom = false;
            StartCoroutine(LoadLevelCoroutine(levelName));
        }
        #endregion

        #region PRIVATE FUNC - COROUTINE
        IEnumerator LoadLevelCoroutine(string levelName)
        {
            // The timer only feeds the log line at the end.
            timer = new Stopwatch();
            timer.Start();
            isLoading = true;
            locked = true;
            // Subscribed before the popup is turned on, so the handler is already in place when
            // the intro runs.
            popup.IntroEndEvent += OnTransitionInEnded;
            if(!isMapZoom)
            {
                popup.isOn = true;
            }
            while(locked)
            {
                yield return new WaitForEndOfFrame();
            }

            // wait until next frame just in case transition anim is big
            yield return new WaitForEndOfFrame();
            
            if(PreLoadLevelEvent != null)
            {
                PreLoadLevelEvent.Invoke();
            }

            // Going through EmptyScene first lets the old level be released before
            // UnloadUnusedAssets runs, so its assets can be freed before the target scene loads.
            AsyncOperation loadEmptySceneOperation = SceneManager.LoadSceneAsync("EmptyScene");
            // Waits until the operation reports done or full progress.
            while(!loadEmptySceneOperation.isDone && loadEmptySceneOperation.progress < 1)
            {
                yield return null;
            }

            AsyncOperation unloadUnusedAssetOperation = Resources.UnloadUnusedAssets();
            while(!unloadUnusedAssetOperation.isDone && unloadUnusedAssetOperation.progress < 1)
            {
                yield return null;
            }
            
            AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(levelName);
            while (!asyncOperation.isDone && asyncOperation.progress < 1)
            {
                yield return null;
            }

            // Cleared before the outro, so input is unblocked and new loads are accepted while the
            // popup is still animating out.
            isLoading = false;
            // Re-armed for the second wait, which OnTransitionOutEnded releases.
            locked = true;
            popup.OutroEndEvent += OnTransitionOutEnded;
            if (!isMapZoom)
            {
                popup.isOn = false;
            }
            else
            {
                // On the zoom path the popup is hidden by AnimationComplete after the two-second
                // tweens, and that hide is what leads to the outro callback.
                TriggerMapAnimation();
            }

            while (locked)
            {
                yield return new WaitForEndOfFrame();
            }

            // wait until next frame just in case transition anim is big
            yield return new WaitForEndOfFrame();

            timer.Stop();
            UnityEngine.Debug.Log("Scene Loading Time in ms (milliseconds) : " + timer.ElapsedMilliseconds);
        }
        #endregion

        void TriggerMapAnimation()
        {
            MivilinMapLocations mivilinMapLocations = popup.GetComponent<MivilinMapLocations>();
            if(mivilinMapLocations != null)
            {
                // Requires the level data passed to LoadLevelWithMapZoom to be a LannodexLevelData
                // so its location can be read. The popup's map is then moved to that location's
                // anchored position and scaled 2x over 2 seconds, with a 0.5 second fade-in.
                RectTransform locationPos = mivilinMapLocations.GetLocationTransform((levelData as LannodexLevelData).location);
                RectTransform mivilinMap = mivilinMapLocations.mivilinMap;
                mivilinMap.DOAnchorPos(locationPos.anchoredPosition, 2f);
                // Only the scale tween's completion hides the popup; both tweens last 2 seconds,
                // so they end together.
                mivilinMap.DOScale(new Vector3(2, 2, 2), 2.0f).OnComplete(AnimationComplete);
                mivilinMapLocations.DoFadeIn(0.5f);
            }
        }

        void AnimationComplete()
        {
            popup.isOn = false;
        }

        #region PRIVATE FUNC
        /// <summary>
        /// Each handler unsubscribes itself, so a later load's intro or outro cannot release a wait
        /// that belongs to another load.
        /// </summary>
        void OnTransitionInEnded(IPopup obj)
        {
            popup.IntroEndEvent -= OnTransitionInEnded;
            locked = false;
        }

        void OnTransitionOutEnded(IPopup obj)
        {
            popup.OutroEndEvent -= OnTransitionOutEnded;
            locked = false;
            
        }
        #endregion
    }
}
