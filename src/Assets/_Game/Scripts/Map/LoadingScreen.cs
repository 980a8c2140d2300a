using System;
using QuameVio.Lannodex;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class LoadingScreen
    {
        #region STATIC PUBLIC VARS
        public static Action PreLoadLevelEvent;
        #endregion

        #region STATIC PRIVATE VARS
        private static LoadingScreenLoader s_loader;
        #endregion

        #region CONST
        private const string path = "Loading/LoadingScreen";
        #endregion

        #region PROPERTY
        private static LoadingScreenLoader loader
        {
            get
            {
                if (s_loader == null)
                {
                    s_loader = UnityEngine.Object.FindObjectOfType<LoadingScreenLoader>();

                    if (s_loader == null)
                    {
                        LoadingScreenLoader loaderSettings = Resources.Load<LoadingScreenLoader>(path);
                        s_loader = UnityEngine.Object.Instantiate(loaderSettings);

                        if (s_loader == null)
                        {
                            Debug.LogError("Cannot find Loader object from the scene. Cannot find Loader from Resources folder: " + path);
                        }
                    }

                    s_loader.PreLoadLevelEvent += OnPreLevelLoad;
                }
                return s_loader;
            }
        }

        public static bool isLoading
        {
            get { return loader.isLoading; }
        }
        #endregion

        #region STATIC PUBLIC FUNC
        public static void LoadLevel(string levelName)
        {
            loader.LoadLevel(levelName);
        }

        public static void LoadLevelWithMapZoom(string levelName, ILevelData levelData)
        {
            loader.LoadLevelWithMapZoom(levelName, levelData);
        }
        #endregion

        #region STATIC PRIVATE FUNC
        static void OnPreLevelLoad()
        {
            if(PreLoadLevelEvent != null)
            {
                PreLoadLevelEvent.Invoke();
            }
        }
        #endregion
    }
}
