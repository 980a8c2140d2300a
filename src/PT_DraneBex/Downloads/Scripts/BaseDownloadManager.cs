/*
 * Keeps a local cache of content files in step with a server table of contents. At startup a
 * persistent instance fetches a JSON list of URLs and timestamps, creates a file record per name
 * and queues each for normal download; callers can add high-priority requests with callbacks. Each
 * download waits until its record is no longer busy and judges the local copy by size, timestamp
 * and checksum. It then writes the bytes in chunks and starts the next item. Cached timestamps
 * persist in a binary file, and downloaded names persist in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

using UnityEngine;
using Facebook.MiniJSON;

namespace QuameVio.ServerService
{
    public class BaseDownloadManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned by CreateInstance before the first scene loads.
        /// </summary>
        public static BaseDownloadManager Instance;
        /// <summary>
        /// Binary file mapping each file name to the server timestamp of the copy now cached;
        /// rewritten whenever both queues are empty.
        /// </summary>
        public const string cachedTimestampsName = "CachedTimestamps.txt";

        public static string cachedTimestampsPath { get { return Application.temporaryCachePath + "/" + cachedTimestampsName; } }

        /// <summary>
        /// Server timestamps from the latest table of contents, keyed by file name; replaced
        /// wholesale when the TOC arrives.
        /// </summary>
        static Dictionary<string, int> newTimestamps = new Dictionary<string, int>();
        /// <summary>
        /// Timestamps of files cached locally; read from disk when the TOC arrives and updated by
        /// MarkTimestampCached after each confirmed file.
        /// </summary>
        static Dictionary<string, int> cachedTimestamps = new Dictionary<string, int>();
        static Stream cachedTimestampsStream;
        /// <summary>
        /// A counter rather than a flag, because several high-priority downloads can run at once,
        /// each adding one while active.
        /// </summary>
        int m_isHighPriorityDownloadActive = 0;
        /// <summary>
        /// True while a normal-priority download runs, including a 0.5 s tail after it finishes.
        /// </summary>
        bool m_isNormalDownloadActive;

        /// <summary>
        /// PlayerPrefs key holding a comma-separated list of file names that were downloaded or
        /// confirmed current.
        /// </summary>
        const string DOWNLOADING_PLAYER_PREF = "DownloadingPlayerPref";

        /// <summary>
        /// One pending request: the file name with extension, an optional callback taking success
        /// and local path, and whether to ignore an up-to-date local copy.
        /// </summary>
        public struct QueuedDownloadInfo
        {
            public string m_fileName;
            public System.Action<bool, string> m_callback;
            public bool m_forceRedownload;

            public QueuedDownloadInfo(string filenameWithExt, System.Action<bool, string> callback, bool forceRedownload)
            {
                // Assigning a default to this first meets the struct rule that every field is
                // definitely assigned before the constructor uses this.
                this = new QueuedDownloadInfo();
                this.m_fileName = filenameWithExt;
                this.m_callback = callback;
                this.m_forceRedownload = forceRedownload;
            }

            /// <summary>
            /// Gets the instance.
            /// </summary>
            /// <returns>The instance.</returns>
            /// <param name="fileName">File name.</param>
            static public QueuedDownloadInfo GetInstance(string fileName, Action<bool, string> callback, bool forceRedownload)
            {
                QueuedDownloadInfo queuedDownloadInfo = new QueuedDownloadInfo
                {
                    m_fileName = fileName,
                    m_callback = callback,
                    m_forceRedownload = forceRedownload
                };
                return queuedDownloadInfo;
            }
        }

        /// <summary>
        /// One mutable record per file name, shared by every request for that name, so concurrent
        /// requests coordinate through its FileState.
        /// </summary>
        protected Dictionary<string, IFileInfo> m_fileInfoDictionary = new Dictionary<string, IFileInfo>();
        /// <summary>
        /// Filled from the TOC and by failed normal downloads that are appended again; consumed
        /// front first.
        /// </summary>
        protected List<QueuedDownloadInfo> m_downloadQueue = new List<QueuedDownloadInfo>();
        /// <summary>
        /// Filled by QueueHighPriorityDownload; always served before the normal queue.
        /// </summary>
        protected List<QueuedDownloadInfo> m_downloadHighQueue = new List<QueuedDownloadInfo>();
        /// <summary>
        /// In-memory copy of the PlayerPrefs list; LoadPref reloads it before each change.
        /// </summary>
        List<string> m_downloadDirectoryPref = new List<string>();
        /// <summary>
        /// Expected checksum per file name; when an entry exists it replaces the size and timestamp
        /// verdict for an existing local file.
        /// </summary>
        Dictionary<string, string> m_serverSideChecksum = new Dictionary<string, string>();

        /// <summary>
        /// Raises the load event.
        /// </summary>
        public void Awake()
        {
            // Records for previously downloaded names are made before the TOC request, so cached
            // files start as UNVERIFIED_LOCAL.
            ReLoadPreviousDownloadedDirectoryPref();

            // Lets OnTOCDownloaded open the timestamps file in Open mode; an empty file reads back
            // as an empty map.
            if (!File.Exists(cachedTimestampsPath))
            {
                System.IO.File.Create(cachedTimestampsPath).Dispose();
            }

            // Success and failure both end in OnTOCDownloaded, which processes the queue either
            // way.
            StartCoroutine(GetUrlsFromCDNCoroutine(OnTOCDownloaded));
        }

        string serverURL = "https://content.example/games/lannodex/en-us/content/prod/";
        Dictionary<string, string> fileUrls;
        bool isDoneFetchingUrlsAndTimestamps = false;

        /// <summary>
        /// Fetches TOC.json from the server base URL and reports either true with parallel arrays
        /// of URLs and timestamps, or false with nulls on a network error, an empty body or a
        /// missing or non-list TOC entry. Expected shape: an object whose "TOC" list holds objects
        /// with "CDNURL" and "lastModifiedOn".
        /// </summary>
        IEnumerator GetUrlsFromCDNCoroutine(Action<bool, string[], int[]> callback)
        {
            var contentURL = serverURL + "TOC.json";
            var request = new WWW(contentURL);
            // Yielding a WWW suspends the coroutine until the request completes.
            yield return request;

            // Check there are any response errors available.
            if (!string.IsNullOrEmpty(request.error))
            {
                if (callback != null)
                    callback(false, null, null);
                request.Dispose();
                yield break;
            }

            // Check there is any data in the response, so it can be parsed. 
            if (string.IsNullOrEmpty(request.text))
            {
                if (callback != null)
                {
                    Debug.LogError("ToC response error: response text is either empty or null.");
                    callback(false, null, null);
                }
                request.Dispose();
                yield break;
            }

            // Parse response.
            var response = Json.Deserialize(request.text) as Dictionary<string, object>;
            // MiniJSON produces nested Dictionary<string, object> and List<object>; a top-level
            // value that is not an object becomes null through the as cast.
            if (null != response && response.ContainsKey("TOC"))
            {
                // Get the list of Urls
                var TOC = response["TOC"] as List<object>;
                if (null == TOC)
                {
                    if (callback != null)
                    {
                        Debug.LogError("ToC content error.");
                        callback(false, null, null);
                    }
                    request.Dispose();
                    yield break;
                }
                // The arrays are parallel: index i of urls pairs with index i of timestamps.
                string[] urls = new string[TOC.Count];
                int[] timestamps = new int[TOC.Count];
                int currentIndex = 0;

                // Populate list with urls
                foreach (var tocContent in TOC)
                {
                    // An entry that is not an object, or lacks CDNURL or lastModifiedOn, throws
                    // here and ends the coroutine without calling back.
                    var TOCcontent = tocContent as Dictionary<string, object>;
                    string urlValue = TOCcontent["CDNURL"] as string;
                    // Convert.ToInt32 accepts the long or double MiniJSON produces for numbers; a
                    // value outside Int32 range throws.
                    int lastModified = Convert.ToInt32(TOCcontent["lastModifiedOn"]);

                    urls[currentIndex] = urlValue;
                    timestamps[currentIndex] = lastModified;
                    ++currentIndex;
                }

                if (callback != null)
                    callback(true, urls, timestamps);

                request.Dispose();
                yield break;
            }
            else
            {
                if (callback != null)
                {
                    Debug.LogError("ToC response does not contain TOC key.");
                    request.Dispose();
                    callback(false, null, null);
                }
                else
                    Debug.LogError("Callback not registered.");
            }

        }

        /// <summary>
        /// On success reloads cached timestamps from disk, rebuilds the URL and server-timestamp
        /// maps, and appends every TOC file to the normal queue without a callback.
        /// QueueHighPriorityDownload starts processing only once the flag set here is true.
        /// </summary>
        void OnTOCDownloaded(bool success, string[] urls, int[] timestamps)
        {
            if (success)
            {
                cachedTimestampsStream = File.Open(cachedTimestampsPath, FileMode.Open);
                cachedTimestamps = DeserializeTimestamps(cachedTimestampsStream);
                cachedTimestampsStream.Dispose();

                newTimestamps = new Dictionary<string, int>();
                fileUrls = new Dictionary<string, string>();

                for (int i = 0; i < urls.Length; ++i)
                {
                    string currentURL = urls[i];
                    // The key for every map is the last URL segment, so a URL ending in
                    // "/audio/theme.ogg" gives "theme.ogg".
                    string fileNameWithExtension = Path.GetFileName(urls[i]);
                    CreateFileInfo(fileNameWithExtension);
                    m_downloadQueue.Add(QueuedDownloadInfo.GetInstance(fileNameWithExtension, null, false));
                    // Dictionary.Add throws on a repeated name, so the TOC must list each file
                    // name once.
                    fileUrls.Add(fileNameWithExtension, currentURL);
                    newTimestamps.Add(fileNameWithExtension, timestamps[i]);
                }

                isDoneFetchingUrlsAndTimestamps = true;
            }

            // Starts one item; each finished download calls this again, chaining through the
            // queues.
            ProcessDownloadQueue();
        }
        /// <summary>
        /// Queues the download.
        /// </summary>
        /// <param name="fileNameWithExt">File name with ext.</param>
        public void QueueHighPriorityDownload(string fileNameWithExt, System.Action<bool, string> callback, bool forceReDownload)
        {
            // The record exists from now on, but before the TOC arrives processing is left to
            // OnTOCDownloaded.
            CreateFileInfo(fileNameWithExt);

            m_downloadHighQueue.Add(QueuedDownloadInfo.GetInstance(fileNameWithExt, callback, forceReDownload));

            if (isDoneFetchingUrlsAndTimestamps)
                ProcessDownloadQueue();
        }

        /// <summary>
        /// Determines whether this instance is downloaded the specified fileNameWithExt.
        /// </summary>
        /// <returns><c>true</c> if this instance is downloaded the specified fileNameWithExt; otherwise, <c>false</c>.</returns>
        /// <param name="fileNameWithExt">File name with ext.</param>
        public bool IsDownloaded(string fileNameWithExt)
        {
            // A name with no record counts as not downloaded.
            if (HasFileInfo(fileNameWithExt) && m_fileInfoDictionary[fileNameWithExt].FileState == FileStateEnum.READY)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether this instance has file info.
        /// </summary>
        /// <returns><c>true</c> if this instance has file info; otherwise, <c>false</c>.</returns>
        /// <param name="fileNameWithExt">File name with ext.</param>
        public bool HasFileInfo(string fileNameWithExt)
        {
            if (m_fileInfoDictionary.ContainsKey(fileNameWithExt))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the file info.
        /// </summary>
        /// <returns>The file info.</returns>
        /// <param name="fileNameWithExt">File name with ext.</param>
        public IFileInfo GetFileInfo(string fileNameWithExt)
        {
            if (HasFileInfo(fileNameWithExt))
            {
                return m_fileInfoDictionary[fileNameWithExt];
            }

            // An unknown name yields a fresh, unregistered record in NOT_QUEUED state rather than
            // null; changes to it are not kept.
            return new BaseFileInfo();
        }

        /// <summary>
        /// Determines whether this instance is downloading.
        /// </summary>
        /// <returns><c>true</c> if this instance is downloading; otherwise, <c>false</c>.</returns>
        public bool IsDownloading
        {
            get
            {
                // Any running download counts, including the 0.5 s tail a normal download waits
                // before clearing its flag.
                return m_isNormalDownloadActive || IsHighPriorityDownloadActive > 0;
            }
        }

        /// <summary>
        /// Gets the local stroage path.
        /// </summary>
        /// <returns>The local stroage path.</returns>
        public string GetLocalStroagePath()
        {
            // Every cached file sits directly in the temporary cache folder under its own file
            // name.
            return Application.temporaryCachePath + "/";
        }

        /// <summary>
        /// Called to create a new instance of IFileInfo implementation.
        /// </summary>
        /// <returns>The new file info.</returns>
        protected virtual IFileInfo CreateNewFileInfo()
        {
            // Derived managers override this to supply their own record type.
            return new BaseFileInfo();
        }

        /// <summary>
        /// Gets the server side info.
        /// </summary>
        /// <param name="fileNameWithExt">File name with ext.</param>
        protected virtual IEnumerator GetServerSideInfo(string fileNameWithExt)
        {
            // Copies the TOC URL and server timestamp into the record. If the name is absent or
            // the TOC is not in yet, it logs an error and the URL stays as it was. With no TOC at
            // all nothing is logged, and an empty URL later fails the download.
            if (fileUrls != null)
            {
                if (fileUrls.ContainsKey(fileNameWithExt) && isDoneFetchingUrlsAndTimestamps)
                {
                    m_fileInfoDictionary[fileNameWithExt].DownloadURL = fileUrls[fileNameWithExt];
                    m_fileInfoDictionary[fileNameWithExt].LastModifiedOnServer = newTimestamps[fileNameWithExt];
                }
                else
                {
                    LogIt.Error("BaseDownloadManager", "You are trying to download " + fileNameWithExt + " before TOC has been downloaded from server.");
                }
            }
            yield break;
        }

        /// <summary>
        /// Starts the download.
        /// </summary>
        void ProcessDownloadQueue()
        {
            // High-priority items start even while others run; a normal item starts only when
            // nothing is downloading. Each call removes at most one item.
            if (m_downloadHighQueue.Count > 0)
            {
                StartCoroutine(DoDownload(m_downloadHighQueue[0].m_fileName, true, m_downloadHighQueue[0].m_callback, m_downloadHighQueue[0].m_forceRedownload));
                m_downloadHighQueue.RemoveAt(0);
            }
            else if (!IsDownloading && m_downloadQueue.Count > 0)
            {
                StartCoroutine(DoDownload(m_downloadQueue[0].m_fileName, false, m_downloadQueue[0].m_callback, m_downloadQueue[0].m_forceRedownload));
                m_downloadQueue.RemoveAt(0);
            }
        }

        /// <summary>
        /// Downloads the WWW.
        /// </summary>
        /// <returns>The WWW.</returns>
        /// <param name="fileNameWithExt">File name with ext.</param>
        IEnumerator DoDownload(string fileNameWithExt, bool isHighPriority, System.Action<bool, string> callback,
            bool forceRedownload)
        {
            // Drives one request. An unknown name, or a record left QUEUED, is dropped after 0.5 s
            // and the next item is processed instead. Every path ends by processing the queue
            // again; the callback, when given, receives success and the local path.
            if (!m_fileInfoDictionary.ContainsKey(fileNameWithExt))
            {
                yield return new WaitForSeconds(0.5f);
                ProcessDownloadQueue();
                yield break;
            }

            // Busy records are polled every 0.5 s, so a second request for a file continues only
            // after the first releases it.
            while (m_fileInfoDictionary[fileNameWithExt].FileState == FileStateEnum.PROCESSING ||
                   m_fileInfoDictionary[fileNameWithExt].FileState == FileStateEnum.DOWNLOADING ||
                   m_fileInfoDictionary[fileNameWithExt].FileState == FileStateEnum.SAVING_LOCALLY)
            {
                yield return new WaitForSeconds(0.5f);
            }

            if (m_fileInfoDictionary[fileNameWithExt].FileState == FileStateEnum.QUEUED)
            {
                yield return new WaitForSeconds(0.5f);
                ProcessDownloadQueue();
                yield break;
            }

            // Claiming the record makes other requests for the same file wait in the loop above.
            m_fileInfoDictionary[fileNameWithExt].FileState = FileStateEnum.PROCESSING;

            if (isHighPriority)
            {
                // Balanced by the decrement near the end; while above zero it keeps IsDownloading
                // true and holds back normal items.
                IsHighPriorityDownloadActive += 1;
            }
            else
            {
                m_isNormalDownloadActive = true;
            }

            yield return GetServerSideInfo(fileNameWithExt);

            // Refreshes the local path, size and cached timestamp that the checks below read.
            GetLocalFileInfo(fileNameWithExt);

            // An existing local file is fetched again if empty or if the server timestamp is
            // newer, e.g. server 120 against client 100; a known checksum overrides that verdict.
            // A fresh record keeps client timestamp 0 when none is cached, so any positive server
            // value triggers a download. A missing file is always fetched, and forceRedownload
            // overrides all.
            bool shouldDownload = true;

            if (File.Exists(m_fileInfoDictionary[fileNameWithExt].LocalPath))
            {
                shouldDownload = false;

                if (m_fileInfoDictionary[fileNameWithExt].FileSizeOnClient == 0)
                {
                    shouldDownload = true;
                }
                if (m_fileInfoDictionary[fileNameWithExt].LastModifiedOnServer > m_fileInfoDictionary[fileNameWithExt].LastModifiedOnClient)
                {
                    shouldDownload = true;
                }

                if (m_serverSideChecksum.ContainsKey(fileNameWithExt))
                {
                    string localfileChecksum = MD5CheckSumGenerator.CreateFromFile(m_fileInfoDictionary[fileNameWithExt].LocalPath);
                    if (localfileChecksum != m_serverSideChecksum[fileNameWithExt])
                    {
                        shouldDownload = true;
                        LogIt.Log(GetType() + " - Shoulld delete and re-download. Checksums do not match.");
                    }
                    else
                    {
                        shouldDownload = false;
                        LogIt.Log(GetType() + " - Checksums match.  Do not download.");
                    }
                }
            }

            if (forceRedownload)
            {
                shouldDownload = true;
            }

            if (shouldDownload)
            {
                // The name is saved before the transfer, so it is restored at next startup even if
                // this attempt fails.
                AddToDownloadDirectoryPref(fileNameWithExt);

                WWW wwwRef = null;

                bool wwwError = false;
                string errorText = string.Empty;

                // Without a URL the attempt goes straight to the failure path with no request.
                if (string.IsNullOrEmpty(m_fileInfoDictionary[fileNameWithExt].DownloadURL))
                {
                    wwwError = true;
                    errorText = "Invalid Download URL.";
                }
                else
                {
                    m_fileInfoDictionary[fileNameWithExt].FileState = FileStateEnum.DOWNLOADING;

                    wwwRef = new WWW(m_fileInfoDictionary[fileNameWithExt].DownloadURL);

                    if (isHighPriority)
                    {
                        wwwRef.threadPriority = ThreadPriority.High;
                    }
                    else
                    {
                        wwwRef.threadPriority = ThreadPriority.Low;
                    }

                    yield return wwwRef;

                    wwwError = !string.IsNullOrEmpty(wwwRef.error);
                    if (wwwError)
                    {
                        errorText = wwwRef.error;
                    }
                }

                if (!wwwError)
                {
                    // Removing the old copy first matters because FileMode.OpenOrCreate below
                    // would otherwise keep trailing bytes of a longer previous file.
                    File.Delete(m_fileInfoDictionary[fileNameWithExt].LocalPath);

                    yield return new WaitForEndOfFrame();

                    // 32 KB per frame spreads disk work; 100000 bytes take four frames writing
                    // 32768, 32768, 32768, then 1696. A zero-byte body still makes one pass that
                    // writes nothing.
                    const int bytesPerFrame = 32768;

                    m_fileInfoDictionary[fileNameWithExt].FileState = FileStateEnum.SAVING_LOCALLY;

                    using (FileStream fileStream = new FileStream(m_fileInfoDictionary[fileNameWithExt].LocalPath, FileMode.OpenOrCreate))
                    {
                        int numberOfBytes = wwwRef.bytes.Length;
                        {
                            int currentBytes = 0;

                            do
                            {
                                int bytesToWrite = bytesPerFrame;

                                // Clamps the final chunk to the bytes that remain.
                                if (currentBytes + bytesToWrite > numberOfBytes)
                                {
                                    bytesToWrite = numberOfBytes - currentBytes;
                                }

                                fileStream.Write(wwwRef.bytes, currentBytes, bytesToWrite);

                                // Adding the full chunk size can overshoot on the last pass, which
                                // simply ends the loop.
                                currentBytes += bytesPerFrame;
                                yield return new WaitForEndOfFrame();

                            } while (currentBytes < numberOfBytes);
                        }

                        fileStream.Close();
                        fileStream.Dispose();
                    }

                    // Only after the write finishes is the record READY and its server timestamp
                    // adopted as the cached one.
                    m_fileInfoDictionary[fileNameWithExt].FileState = FileStateEnum.READY;
                    MarkTimestampCached(fileNameWithExt);

                    Debug.Log("Finished downloading " + fileNameWithExt);

                    if (callback != null)
                    {
                        callback(true, m_fileInfoDictionary[fileNameWithExt].LocalPath);
                    }
                }
                else
                {
                    // A failed high-priority request is not queued again; its record returns to
                    // NOT_QUEUED. A failed normal request goes back to the end of the normal
                    // queue, its record UNVERIFIED_LOCAL if a local copy still exists. Either way
                    // the callback reports false.
                    if (isHighPriority)
                    {
                        yield return new WaitForSeconds(0.5f);

                        m_fileInfoDictionary[fileNameWithExt].FileState = FileStateEnum.NOT_QUEUED;

                        if (!File.Exists(m_fileInfoDictionary[fileNameWithExt].LocalPath))
                        {
                            // Clears the path so the failure callback receives an empty string
                            // rather than a path to a missing file.
                            m_fileInfoDictionary[fileNameWithExt].LocalPath = string.Empty;
                        }
                    }
                    else
                    {
                        yield return new WaitForSeconds(0.5f);

                        if (File.Exists(m_fileInfoDictionary[fileNameWithExt].LocalPath))
                        {
                            m_fileInfoDictionary[fileNameWithExt].FileState = FileStateEnum.UNVERIFIED_LOCAL;
                        }
                        else
                        {
                            m_fileInfoDictionary[fileNameWithExt].FileState = FileStateEnum.NOT_QUEUED;
                        }

                        m_downloadQueue.Add(new QueuedDownloadInfo(fileNameWithExt, callback, forceRedownload));
                    }

                    if (callback != null)
                    {
                        callback(false, m_fileInfoDictionary[fileNameWithExt].LocalPath);
                    }
                }

                if (wwwRef != null)
                {
                    wwwRef.Dispose();
                }
            }
            else
            {
                // The local copy is judged current: marked READY, its timestamp adopted and its
                // name saved, with no network access.
                m_fileInfoDictionary[fileNameWithExt].FileState = FileStateEnum.READY;
                MarkTimestampCached(fileNameWithExt);

                AddToDownloadDirectoryPref(fileNameWithExt);

                if (callback != null)
                {
                    callback(true, m_fileInfoDictionary[fileNameWithExt].LocalPath);
                }
            }

            // One frame passes before the active flags are released.
            yield return new WaitForEndOfFrame();

            if (isHighPriority)
            {
                IsHighPriorityDownloadActive -= 1;
            }
            else
            {
                // Normal downloads hold their flag 0.5 s longer, delaying the next normal start.
                yield return new WaitForSeconds(0.5f);
                m_isNormalDownloadActive = false;
            }

            // Timestamps reach disk only when both queues are empty; FileMode.Create truncates the
            // old file before the full map is written.
            if (m_downloadQueue.Count == 0 && m_downloadHighQueue.Count == 0)
            {
                cachedTimestampsStream = File.Open(cachedTimestampsPath, FileMode.Create);
                SerializeTimestamps(cachedTimestamps, cachedTimestampsStream);
                cachedTimestampsStream.Dispose();
            }

            // Chains to the next queued item.
            ProcessDownloadQueue();
        }


        /// <summary>
        /// Adopts the TOC timestamp for a file; with no TOC entry the cached value is left
        /// unchanged.
        /// </summary>
        private static void MarkTimestampCached(string fileNameWithExt)
        {
            if (newTimestamps.ContainsKey(fileNameWithExt))
            {
                cachedTimestamps[fileNameWithExt] = newTimestamps[fileNameWithExt];
            }
        }

        /// <summary>
        /// Layout: an Int32 count, then for each entry a length-prefixed string key and an Int32
        /// value. The caller disposes the stream.
        /// </summary>
        private static void SerializeTimestamps(Dictionary<string, int> dictionary, Stream stream)
        {
            BinaryWriter bw = new BinaryWriter(stream);
            bw.Write(dictionary.Count);//number of pairs
            
            foreach (var pair in dictionary)
            {
                bw.Write(pair.Key);
                bw.Write(pair.Value);
            }
            bw.Flush();
        }

        /// <summary>
        /// Reads the layout SerializeTimestamps writes; an empty stream, as Awake creates, gives an
        /// empty map, and a truncated file makes the reader throw.
        /// </summary>
        private static Dictionary<string, int> DeserializeTimestamps(Stream stream)
        {
            BinaryReader br = new BinaryReader(stream);

            if (stream.Length == 0)
            {
                return new Dictionary<string, int>();
            }

            int count = br.ReadInt32();
            var dictionary = new Dictionary<string, int>(count);
            for (int n = 0; n < count; n++)
            {
                var key = br.ReadString();
                var value = br.ReadInt32();
                dictionary.Add(key, value);
            }
            return dictionary;
        }

        /// <summary>
        /// Creates the file info.
        /// </summary>
        /// <param name="fileNameWithExt">File name with ext.</param>
        void CreateFileInfo(string fileNameWithExt)
        {
            // An existing record is kept as is, so repeated calls for a name change nothing. A new
            // record starts NOT_QUEUED, or UNVERIFIED_LOCAL if a cached file is present.
            if (!HasFileInfo(fileNameWithExt))
            {
                IFileInfo fileInfo = CreateNewFileInfo();
                fileInfo.FileName = fileNameWithExt;
                fileInfo.FileState = FileStateEnum.NOT_QUEUED;

                m_fileInfoDictionary.Add(fileNameWithExt, fileInfo);

                // Update local properties
                GetLocalFileInfo(fileNameWithExt, true);
            }
        }

        /// <summary>
        /// Gets the local file info.
        /// </summary>
        /// <param name="fileNameWithExt">File name with ext.</param>
        void GetLocalFileInfo(string fileNameWithExt, bool isCreate = false)
        {
            // Always sets the local path; size and cached timestamp are set only when the file
            // exists, and otherwise keep their earlier values. isCreate marks an existing file
            // UNVERIFIED_LOCAL.
            string localPath = GetLocalStroagePath() + fileNameWithExt;
            m_fileInfoDictionary[fileNameWithExt].LocalPath = localPath;

            if (File.Exists(localPath))
            {
                FileInfo fileInfo = new FileInfo(localPath);
                m_fileInfoDictionary[fileNameWithExt].FileSizeOnClient = fileInfo.Length;

                

                if (cachedTimestamps.ContainsKey(fileNameWithExt))
                {
                    m_fileInfoDictionary[fileNameWithExt].LastModifiedOnClient = cachedTimestamps[fileNameWithExt];
                }

                if (isCreate)
                {
                    m_fileInfoDictionary[fileNameWithExt].FileState = FileStateEnum.UNVERIFIED_LOCAL;
                }
            }
        }

        int IsHighPriorityDownloadActive
        {
            get { return m_isHighPriorityDownloadActive; }
            set { m_isHighPriorityDownloadActive = value; }
        }

        // Downloading state save
        void ReLoadPreviousDownloadedDirectoryPref()
        {
            // Makes a record for every saved name before the TOC is known.
            LoadPref();

            if (m_downloadDirectoryPref.Count > 0)
            {
                foreach (string fileNameWithExt in m_downloadDirectoryPref)
                {
                    CreateFileInfo(fileNameWithExt);
                }
            }
        }

        /// <summary>
        /// Add fileNameWithExt to the downloading directory pref.
        /// </summary>
        /// <param name="fileNameWithExt">File name with ext.</param>
        void AddToDownloadDirectoryPref(string fileNameWithExt)
        {
            // Reloads from PlayerPrefs first so the saved list is the base for the change; a name
            // already present is not added twice.
            LoadPref();

            if (!m_downloadDirectoryPref.Contains(fileNameWithExt))
            {
                m_downloadDirectoryPref.Add(fileNameWithExt);
            }

            SavePref();
        }

        /// <summary>
        /// Loads the pref.
        /// </summary>
        void LoadPref()
        {
            // Rebuilds the in-memory list from the comma-separated pref; a missing or empty value
            // leaves it empty.
            m_downloadDirectoryPref.Clear();

            var contentList = PlayerPrefs.GetString(DOWNLOADING_PLAYER_PREF, string.Empty);

            if (!string.IsNullOrEmpty(contentList))
            {
                string[] splitStrings = contentList.Split(',');

                foreach (string str in splitStrings)
                {
                    m_downloadDirectoryPref.Add(str);
                }
            }
        }

        /// <summary>
        /// Saves the pref.
        /// </summary>
        void SavePref()
        {
            // Joins names with commas, so "a.ogg" and "b.png" become "a.ogg,b.png".
            bool first = true;
            string contentList = string.Empty;

            if (m_downloadDirectoryPref.Count > 0)
            {
                foreach (string str in m_downloadDirectoryPref)
                {
                    if (first)
                        contentList += str;
                    else
                        contentList += "," + str;
                    first = false;
                }
            }

            // SetString stores the value in PlayerPrefs, which writes to disk on its own schedule.
            PlayerPrefs.SetString(DOWNLOADING_PLAYER_PREF, contentList);
        }

        /// <summary>
        /// BeforeSceneLoad sets Instance before any scene script runs; AddComponent runs Awake at
        /// once, which starts the TOC request.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void CreateInstance()
        {
            GameObject gameObject = new GameObject("BaseDownloadManager");
            BaseDownloadManager.Instance = gameObject.AddComponent<BaseDownloadManager>();
            DontDestroyOnLoad(gameObject);
        }
    }
}
