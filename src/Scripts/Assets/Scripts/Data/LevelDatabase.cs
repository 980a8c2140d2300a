/*
 * Serves level data from an in-memory cache, falling back to downloaded files and then to bundled
 * Resources. GetLevelData checks m_loadedLevels, then TryGetFromDisk, which reads files the
 * download manager reports as READY or UNVERIFIED_LOCAL and decodes them as encrypted strings,
 * then TryGetFromResources, and caches whatever it finds. SyncLevelsFromServer walks level_1.txt
 * up to a configured maximum and reloads each downloaded file it knows into the same cache,
 * replacing earlier entries. Endless levels come only from the EndlessPlaylist Resources folder
 * and are stored in a separate dictionary.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using QuameVio.BubbleShooter;
using QuameVio.ServerService;


namespace QuameVio.Lannodex {

    public static class LevelDatabase {

        /// <summary>
        /// Counts the TextAsset files in the EndlessPlaylist Resources folder on first read and
        /// keeps the number; since zero means not yet counted, an empty folder is recounted on
        /// every read.
        /// </summary>
        public static int endlessLevelsCount {
            get {
                if (m_endlessLevelsCount == 0) {

                    m_endlessLevelsCount = Resources.LoadAll<TextAsset>("LevelData/EndlessPlaylist")
                        .Length;
                }
                return m_endlessLevelsCount;
            }
        }

        private static int m_endlessLevelsCount = 0;



        #region Local Members
        /// <summary>
        /// Normal levels keyed by level number; filled by GetLevelData and
        /// UpdateLevelDataFromServer and never cleared here.
        /// </summary>
        private static Dictionary<int, LannodexLevelData> m_loadedLevels = new Dictionary<int, LannodexLevelData>() ;
        /// <summary>
        /// Endless levels are kept apart from m_loadedLevels because both sets load assets named
        /// level_N, so their keys would collide.
        /// </summary>
        private static Dictionary<int, LannodexLevelData> m_loadedEndlessLevel = new Dictionary<int, LannodexLevelData>();
        #endregion

        #region Methods
        /// <summary>
        /// Returns null and logs an error when no source has the level. A cached entry wins, and a
        /// downloaded file takes precedence over the bundled Resources copy, so a server copy of a
        /// level replaces the shipped one.
        /// </summary>
        public static LannodexLevelData GetLevelData(int levelNumber) {
            LannodexLevelData result = null;

            if (m_loadedLevels.TryGetValue(levelNumber, out result)) {
                Debug.Log("Got level " + levelNumber + " from dictionary");
                return result;
            }

            if (TryGetFromDisk(levelNumber, out result)) {
                Debug.Log("Got level " + levelNumber + " from disk");
                m_loadedLevels[levelNumber] = result ;
                return result ;
            }

            if (TryGetFromResources(levelNumber, out result)) {
                Debug.Log("Got level " + levelNumber + " from resources");
                m_loadedLevels[levelNumber] = result ;
                return result ;
            }
            

            LogIt.Error("LevelDatabase", "Unable to find level for levelNumber " + levelNumber);
            return null;
        }

        public static LannodexLevelData GetEndlessLevelData(int levelNumber) {
            // Only the upper bound is checked: with 40 playlist files, level 41 is rejected while
            // level 40 goes on to the Resources load.
            if(levelNumber > endlessLevelsCount) {
                LogIt.Error("LevelDatabase", "You are trying to load level which is not available in endless levels playlist.");
                return null;
            }

            LannodexLevelData result = null;

            if (TryGetEndlessLevelFromResources(levelNumber, out result)) {
                m_loadedEndlessLevel[levelNumber] = result;
                return result;
            }
            // Still null here when the Resources load found nothing.
            return result;
        }

        /// <summary>
        /// Only files the download manager already has entries for are read; nothing is downloaded
        /// by this loop.
        /// </summary>
        public static void SyncLevelsFromServer() {
            Debug.LogWarning("Need to update sync from server if it happens after a level has been loaded. Also stop spamming the http servers.");
            // Falls back to 100 levels when the GameConstants lookup fails, because the out
            // parameter is overwritten by the failed call.
            int maxLevels = 100;
            if (!GameConstants.TryGetInt("MAX_LEVELS_ALLOWED_TO_PLAY", out maxLevels)) {
                LogIt.Error("LevelDatabase", "Unable to get MaxLevelsAllowedToPlay");
                maxLevels = 100;
            }
            for (int i = 1; i <= maxLevels; i++) {
                string fileName = "level_" + i + ".txt";
                if (downloadManager.HasFileInfo(fileName)) {
                    UpdateLevelDataFromServer(downloadManager.GetFileInfo(fileName).LocalPath);
                }
            }
        }


        /// <summary>
        /// Derives the level number from the file name, then reloads by number through
        /// TryGetFromDisk rather than from path. Example: a path ending in level_12.txt gives
        /// fileName level_12, levelNumberString 12 and level 12.
        /// </summary>
        private static void UpdateLevelDataFromServer(string path) {
            if (!File.Exists(path)) {
                LogIt.Warn("LevelDatabase", "Level data does not exist in path :" + path);
                return;
            }
            if (string.IsNullOrEmpty(path)) {
                LogIt.Error("LevelDatabase", "null path received");
                return;
            }
            var fileName = string.Empty;
            try {
                fileName = Path.GetFileNameWithoutExtension(path);
            } catch (System.Exception e) {
                LogIt.Error("LevelDatabase", "Got " + e + ": " + e.Message);
                return;
            }
            // Names without the level_ prefix are rejected before any number is parsed.
            if (fileName.StartsWith("level_") == false) {
                LogIt.Error("LevelDatabase", "filename is " + fileName);
                return;
            }
            string levelNumberString = fileName.Replace("level_", string.Empty);
            int levelNumber = 0;
            if (int.TryParse(levelNumberString, out levelNumber)) {
                LannodexLevelData newLevel = null;
                if (TryGetFromDisk(levelNumber, out newLevel)) {
                    if (newLevel == null) {
                        LogIt.Error("LevelDatabase", "got null newLevel");
                        return;
                    }
                    // Overwrites any cached copy so the next GetLevelData call returns the new
                    // data.
                    m_loadedLevels[levelNumber] = newLevel;
                }
            }
        }

       
        #region Loaders
        /// <summary>
        /// Loads the asset named level_N from LannodexLevelData.resourcesLoadPath; success means
        /// the loader returned non-null.
        /// </summary>
        private static bool TryGetFromResources(int levelNumber, out LannodexLevelData lData) {
            lData = LocalLevelLoader.LoadFromResources<LannodexLevelData>("level_" + levelNumber, LannodexLevelData.resourcesLoadPath);
            return !(lData == null);
        }

        private static bool TryGetEndlessLevelFromResources(int levelNumber, out LannodexLevelData lData) {
            // The folder string is the same value as LannodexLevelData.endlessPlaylistPath.
            lData = LocalLevelLoader.LoadFromResources<LannodexLevelData>("level_" + levelNumber, "LevelData/EndlessPlaylist/");
            return !(lData == null);
        }

        private static bool TryGetFromDisk(int levelNumber, out LannodexLevelData lData) {
            var fileName = "level_" + levelNumber + ".txt";
            if (downloadManager.HasFileInfo(fileName)) {
                var fileInfo = downloadManager.GetFileInfo(fileName);
                // Files in any other state fall through to return false, so GetLevelData moves on
                // to Resources.
                if (fileInfo.FileState == FileStateEnum.READY || fileInfo.FileState == FileStateEnum.UNVERIFIED_LOCAL) {
                    if (File.Exists(fileInfo.LocalPath) == false) {
                        LogIt.Error("LevelDatabase", "File should be ready but it does not exist");
                        lData = null;
                        return false;
                    }
                    var data = File.ReadAllText(fileInfo.LocalPath);
                    // The file text is passed to LocalLevelLoader as an encrypted string, and that
                    // call's success becomes this method's result.
                    return LocalLevelLoader.TryLoadFromEncryptedString<LannodexLevelData>(data, out lData);
                }
            }
            lData = null;
            return false;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Looked up on every access, so BaseDownloadManager.Instance must exist before any disk
        /// lookup or sync.
        /// </summary>
        private static BaseDownloadManager downloadManager {
            get {
                return BaseDownloadManager.Instance;
            }
        }
        #endregion
        #endregion

    }
}
