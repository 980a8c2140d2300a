using UnityEngine;

namespace QuameVio.ServerService
{
    /// <summary>
    /// Base file info. Base implementation of IFileInfo.
    /// </summary>
    public class BaseFileInfo : IFileInfo
    {
        /// <summary>
        /// Strings default to empty rather than null. BaseDownloadManager tests DownloadURL with
        /// IsNullOrEmpty, so an empty URL counts as "no URL".
        /// </summary>
        private string m_fileName = string.Empty;

        private string m_downloadURL = string.Empty;

        private string m_localPath = string.Empty;

        /// <summary>
        /// New entries start NOT_QUEUED, the same state CreateFileInfo sets explicitly.
        /// </summary>
        private FileStateEnum m_fileState = FileStateEnum.NOT_QUEUED;

        /// <summary>
        /// Same unit as the TOC's lastModifiedOn. BaseDownloadManager downloads again when this is
        /// greater than LastModifiedOnClient.
        /// </summary>
        private int m_lastModifiedOnServer;

        /// <summary>
        /// Stays 0 when no cached timestamp exists, so any positive server timestamp compares as
        /// newer.
        /// </summary>
        private int m_lastModifiedOnClient;

        private long m_fileSizeOnServer;

        /// <summary>
        /// Filled from FileInfo.Length. A value of 0 on an existing file makes BaseDownloadManager
        /// download it again.
        /// </summary>
        private long m_fileSizeOnClient;


    #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="QuameVio.ServerService.BaseFileInfo"/> class.
        /// </summary>
        public BaseFileInfo()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QuameVio.ServerService.BaseFileInfo"/> class.
        /// </summary>
        /// <param name="fileName">File name.</param>
        public BaseFileInfo(string fileName)
        {
            // Only the name is set; every other field keeps its default.
            FileName = fileName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QuameVio.ServerService.BaseFileInfo"/> class.
        /// </summary>
        /// <param name="myClone">My clone instance.</param>
        public BaseFileInfo(IFileInfo myClone) : this (myClone.FileName, myClone.DownloadURL, myClone.LocalPath,
                                                       myClone.FileState,
                                                       myClone.LastModifiedOnServer, myClone.LastModifiedOnClient,
                                                       myClone.FileSizeOnServer, myClone.FileSizeOnClient)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QuameVio.ServerService.BaseFileInfo"/> class.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <param name="downloadURL">Download UR.</param>
        /// <param name="localPath">Local path.</param>
        /// <param name="fileState">File state.</param>
        /// <param name="lastModifiedOnServer">Last modified server.</param>
        /// <param name="lastModifiedOnClient">Last modified on client.</param>
        /// <param name="fileSizeOnServer">File size on server.</param>
        /// <param name="fileSizeOnClient">File size on client.</param>
        public BaseFileInfo(string fileName, string downloadURL, string localPath, FileStateEnum fileState,
                            int lastModifiedOnServer, int lastModifiedOnClient,
                            long fileSizeOnServer, long fileSizeOnClient)
        {
            // All eight values pass through the property setters. The copy constructor forwards
            // the source's values here, making a field-by-field copy; the strings are shared
            // because they are immutable.
            FileName = fileName;
            DownloadURL = downloadURL;
            LocalPath = localPath;
            FileState = fileState;
            LastModifiedOnServer = lastModifiedOnServer;
            LastModifiedOnClient = lastModifiedOnClient;
            FileSizeOnServer = fileSizeOnServer;
            FileSizeOnClient = fileSizeOnClient;
        }

    #endregion

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
        public string FileName
        {
            get
            {
                return m_fileName;
            }
            set
            {
                m_fileName = value;
            }
        }

        /// <summary>
        /// Gets or sets the download URL.
        /// </summary>
        /// <value>The download URL.</value>
        public string DownloadURL
        {
            get
            {
                return m_downloadURL;
            }
            set
            {
                m_downloadURL = value;
            }
        }

        /// <summary>
        /// Gets or sets the local path.
        /// </summary>
        /// <value>The local path.</value>
        public string LocalPath
        {
            get
            {
                return m_localPath;
            }
            set
            {
                m_localPath = value;
            }
        }

        /// <summary>
        /// Gets or sets the state of the file.
        /// </summary>
        /// <value>The state of the file.</value>
        public FileStateEnum FileState
        {
            get
            {
                return m_fileState;
            }
            set
            {
                m_fileState = value;
            }
        }

        /// <summary>
        /// Gets or sets the last modified server.
        /// </summary>
        /// <value>The last modified server.</value>
        public int LastModifiedOnServer
        {
            get
            {
                return m_lastModifiedOnServer;
            }
            set
            {
                m_lastModifiedOnServer = value;
            }
        }

        /// <summary>
        /// Gets or sets the last modified on client.
        /// </summary>
        /// <value>The last modified on client.</value>
        public int LastModifiedOnClient
        {
            get
            {
                return m_lastModifiedOnClient;
            }
            set
            {
                m_lastModifiedOnClient = value;
            }
        }

        /// <summary>
        /// Gets or sets the file size on server.
        /// </summary>
        /// <value>The file size on server.</value>
        public long FileSizeOnServer
        {
            get
            {
                return m_fileSizeOnServer;
            }
            set
            {
                m_fileSizeOnServer = value;
            }
        }

        /// <summary>
        /// Gets or sets the file size on client.
        /// </summary>
        /// <value>The file size on client.</value>
        public long FileSizeOnClient
        {
            get
            {
                return m_fileSizeOnClient;
            }
            set
            {
                m_fileSizeOnClient = value;
            }
        }

        /// <summary>
        /// Ies to string.
        /// </summary>
        /// <returns>The to string.</returns>
        public override string ToString()
        {
            // Lists every field, including the download URL and local path, for logging.
            return string.Format("[BaseFileInfo: FileName={0}, DownloadURL={1}, LocalPath={2}, FileState={3}, LastModifiedOnServer={4}, LastModifiedOnClient={5}, FileSizeOnServer={6}, FileSizeOnClient={7}]", FileName, DownloadURL, LocalPath, FileState, LastModifiedOnServer, LastModifiedOnClient, FileSizeOnServer, FileSizeOnClient);
        }

    }

}
