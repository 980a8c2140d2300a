/*
 * Reads and writes level data as JSON through FullInspector's Json.NET serializer, optionally
 * passed through StringEncryption. Save serializes, encrypts by default, creates the directory and
 * writes the file. Both loaders, from Resources or from a file path, first try to decrypt and
 * deserialize. Failing that, they read the text as plain JSON and log an error when that works.
 * Text that neither attempt can parse gives null.
 */
using System;
using System.IO;
using UnityEngine;
using FullInspector;

namespace QuameVio.BubbleShooter
{
    public class LocalLevelLoader
    {
        public static void Save<T>(string fileNameWithExt, T levelData, string saveDirectoryPath, bool encrypted = true)
        {
            // Nothing is written when either name is null or empty; the call only logs.
            if (string.IsNullOrEmpty(fileNameWithExt) || string.IsNullOrEmpty(saveDirectoryPath))
            {
                LogIt.Error("LocalLevelLoader", "Save needs a file name and a directory");
                return;
            }

            string json = SerializationHelpers.SerializeToContent<T, JsonNetSerializer>(levelData);
            string content = encrypted ? StringEncryption.Encrypt(json) : json;

            // CreateDirectory does nothing if the directory already exists and creates any missing
            // parent folders.
            Directory.CreateDirectory(saveDirectoryPath);
            string fullPathWithFileName = Path.Combine(saveDirectoryPath, fileNameWithExt);
            // WriteAllText replaces any existing file with that name.
            File.WriteAllText(fullPathWithFileName, content);
            LogIt.Log("LocalLevelLoader", string.Format("Saved {0} level data to {1}", encrypted ? "encrypted" : "plain", fullPathWithFileName));
        }

        public static T LoadFromResources<T>(string fileNameNoExt, string resourcesLoadPath) where T : class
        {
            // The path is built by plain concatenation, so resourcesLoadPath needs a trailing
            // slash: ConvertedLevelData/ plus Level1 gives ConvertedLevelData/Level1.
            var asset = Resources.Load<TextAsset>(resourcesLoadPath + fileNameNoExt);
            if (asset == null)
            {
                return null;
            }

            var json = asset.text;
            // The text is copied out first, so the asset can be unloaded right away.
            Resources.UnloadAsset(asset);
            asset = null;

            T levelData  = null;
            // The encrypted form is tried first; plain JSON is accepted as a fallback but logged
            // as an error.
            if (TryLoadFromEncryptedString(json, out levelData))
            {
                return levelData;
            }
            else if (TryLoadFromDecryptedString(json, out levelData))
            {
                LogIt.Error("LocalLevelLoader", string.Format("Got unencrypted level data for {0}", fileNameNoExt));
                return levelData;
            }
            else
            {
                LogIt.Error("LocalLevelLoader", string.Format("Unable to process level data for {0}", fileNameNoExt));
                return null;
            }
        }

        public static bool TryLoadFromDecryptedString<T>(string json, out T levelData)
        {
            // Any exception from deserialization is logged and turned into false, with levelData
            // left at default.
            try
            {
                levelData = SerializationHelpers.DeserializeFromContent<T, JsonNetSerializer>(json);
                return true;
            }
            catch (Exception e)
            {
                LogIt.Error("LocalLevelLoader", "Received " + e + ": " + e.Message);
                levelData = default(T);
                return false;
            }
        }

        public static bool TryLoadFromEncryptedString<T>(string encryptedJson, out T levelData)
        {
            // Set up front so every early return leaves the out value at default.
            levelData = default(T);
            if (string.IsNullOrEmpty(encryptedJson))
            {
                return false;
            }

            string decryptedJson = null;
            try
            {
                // A decryption failure is logged and returns false, which lets callers fall back
                // to the plain-text attempt.
                decryptedJson = StringEncryption.Decrypt(encryptedJson );
            }
            catch (Exception e)
            {
                LogIt.Error("LocalLevelLoader", "decryption attempt received " + e + ": " + e.Message);
                return false;
            }

            // Decrypted text that still fails to parse also returns false.
            return TryLoadFromDecryptedString(decryptedJson, out levelData);
        }

        public static T LoadFromFile<T>(string fullPathWithFileName) where T : class
        {
            if (string.IsNullOrEmpty(fullPathWithFileName))
            {
                return null;
            }

            // ReadAllText throws if the file is missing; only a null or empty path or empty
            // content turn into null here.
            string json = File.ReadAllText(fullPathWithFileName);
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            T levelData = null;
            if (TryLoadFromEncryptedString(json, out levelData))
            {
                return levelData;
            }
            else if (TryLoadFromDecryptedString(json, out levelData))
            {
                LogIt.Error("LocalLevelLoader", string.Format("Got unencrypted level data for {0}", fullPathWithFileName));
                return levelData;
            }

            LogIt.Error("LocalLevelLoader", string.Format("Unable to process level data for {0}", fullPathWithFileName));
            return null;
        }
    }
}
