/*
 * Loads audio clips from local files asynchronously and hands each one to the caller's callback. A
 * hidden instance is created automatically at runtime start, persists across scenes and runs one
 * coroutine per request; the static entry points route every call through it. One entry point
 * resolves a bare file name against the temporary cache folder, the other takes a full path. Both
 * give the callback null when loading reports an error or when no instance exists.
 */
using System.Collections;
using UnityEngine;

namespace QuameVio.Lannodex
{
    public class ContentDownloadManager : MonoBehaviour
    {
        private static ContentDownloadManager instance;
        /// <summary>
        /// With no live instance, for example before startup creation has run, the callback gets
        /// null at once instead of waiting.
        /// </summary>
        public static void GetAudioClip(string filename, System.Action<AudioClip> callback)
        {
            if(instance)
                instance.StartCoroutine(instance.GetAudioClipCoroutine(filename, callback));
            else if(callback != null)
                callback(null);
        }

        private IEnumerator GetAudioClipCoroutine(string filename, System.Action<AudioClip> callback)
        {
            var www = new WWW("file://" + Application.temporaryCachePath + "/" + filename);
            // Polls once per frame until the load finishes, then checks the error text.
            while (!www.isDone)
            {
                yield return null;
            }

            // response back the audioClip.
            if (string.IsNullOrEmpty(www.error))
            {
                if (callback != null)
                {
                    callback(www.audioClip);
                }
                yield break;
            }
            else
            {
                if (callback != null)
                {
                    callback(null);
                }
            }

            www.Dispose();
        }

        /// <summary>
        /// same as getaudioclip method but requires the destination folder paht as well.
        /// This method for loading previously saved audio clips thru FS API.
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="callback"></param>
        public static void GetAudioClipFromPath(string filePath, System.Action<AudioClip> callback)
        {
            if (instance)
                instance.StartCoroutine(instance.GetAudioClipPathCoroutine(filePath, callback));
            else if (callback != null)
                callback(null);
        }

        private IEnumerator GetAudioClipPathCoroutine(string filePath, System.Action<AudioClip> callback)
        {
            var www = new WWW("file://" + filePath);
            while (!www.isDone)
            {
                yield return null;
            }

            // response back the audioClip.
            if (string.IsNullOrEmpty(www.error))
            {
                if (callback != null)
                {
                    callback(www.audioClip);
                }
                yield break;
            }
            else
            {
                if (callback != null)
                {
                    callback(null);
                }
            }
            www.Dispose();
        }

        /// <summary>
        /// Uses the default load type, which runs after the first scene loads, so GetAudioClip
        /// calls made before that find no instance and receive null.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        static void CreateInstance()
        {
            GameObject gameObject = new GameObject("ContentDownloadManager");
            instance = gameObject.AddComponent<ContentDownloadManager>();
            // Keeps the coroutine host alive across scene changes so pending loads are not stopped
            // by a scene switch.
            DontDestroyOnLoad(gameObject);
        }
    }
}
