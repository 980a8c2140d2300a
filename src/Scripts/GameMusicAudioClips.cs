/*
 * Resolves background music for a level or for the collection scene and hands the clip to a
 * callback. GetMusic first maps level data to a file name. Both public methods then ask the shared
 * download manager for that file's state. Only a READY or UNVERIFIED_LOCAL file is loaded through
 * ContentDownloadManager; any other case invokes the callback with null immediately. A null clip
 * is how callers learn to fall back to their own music.
 */
using UnityEngine;
using QuameVio.ServerService;

namespace QuameVio.Lannodex
{
	/// <summary>
	/// This is the game's library of hot hits!
	/// </summary>
	public static class GameMusicAudioClips
	{

		private const string BossMusicFileName = "Boss.mp3";
		private const string BrainyMusicFileName = "Brainy.mp3";
		private const string ClumsyMusicFileName = "Clumsy.mp3";
		private const string SmurfetteMusicFileName = "Smurfette.mp3";
		private const string HeftyMusicFileName = "Hefty.mp3";
		private const string CollectionMusicFileName = "CollectionMusic.mp3";

		/// <summary>
		/// Gets the music.
		/// </summary>
		/// <param name="lData">Level data used to pick the music.</param>
		/// <param name="musicReadyCallback">Callback used after the music is ready.</param>
		public static void GetMusic(LannodexLevelData lData, System.Action<AudioClip> musicReadyCallback)
		{
			string fileName = GetMusicClipFileName( lData );
			// An unknown file and a file in any other state both give a synchronous null callback,
			// so callers must handle both timings.
			if( downloadManager.HasFileInfo( fileName ) )
			{
				IFileInfo fi = downloadManager.GetFileInfo( fileName );
				if( fi.FileState == FileStateEnum.READY || fi.FileState == FileStateEnum.UNVERIFIED_LOCAL )
				{
					//do not expect the callback to happen the same frame
					ContentDownloadManager.GetAudioClip( fileName, musicReadyCallback );
				}
				else
				{
					musicReadyCallback( null );
				}
			}
			else
			{
				musicReadyCallback( null );
			}
		}

		public static void GetMusicForCollectionScene(System.Action<AudioClip> musicReadyCallback)
		{
			if( downloadManager.HasFileInfo( CollectionMusicFileName ) )
			{
				IFileInfo fi = downloadManager.GetFileInfo( CollectionMusicFileName );
				if( fi.FileState == FileStateEnum.READY || fi.FileState == FileStateEnum.UNVERIFIED_LOCAL )
				{
					//do not expect the callback to happen the same frame
					ContentDownloadManager.GetAudioClip( CollectionMusicFileName, musicReadyCallback );
				}
				else
				{
					musicReadyCallback( null );
				}
			}
			else
			{
				musicReadyCallback( null );
			}
		}

		/// <summary>
		/// Loads a clip from a downloaded local path, or reports null when the download failed; on
		/// failure the callback is null-checked before it is called.
		/// </summary>
		private static void HandleMusicDownloaded(bool success, string localPath, System.Action<AudioClip> announceCallback)
		{
			if (success)
			{
				ContentDownloadManager.GetAudioClipFromPath(localPath, announceCallback);
			}
			else
			{
				LogIt.Error("GameMusicAudioClips", "Unable to download music");
				if (announceCallback != null)
					announceCallback(null);
				return;
			}
		}


		/// <summary>
		/// Boss game modes take priority over superType. Each recognized superType maps to one
		/// file. Null level data, an empty superType, "None", "North" or an unknown value all fall
		/// back to the Smurfette file. For example, superType "Bomb" in a non-boss mode returns
		/// Hefty.mp3.
		/// </summary>
		private static string GetMusicClipFileName(LannodexLevelData lData)
		{
			if (lData == null)
			{
				LogIt.Error("GameMusicAudioClips", "Null lData");
				return SmurfetteMusicFileName;
			}

			// The game mode is stored as a string, so it is compared against the enum names.
			if (lData.gameMode == GameMode.BossOnly.ToString() || lData.gameMode == GameMode.BossWithNpc.ToString())
				return BossMusicFileName;

			if (string.IsNullOrEmpty(lData.superType) || lData.superType == "None")
			{
				return SmurfetteMusicFileName;
			}
			else if (lData.superType == "North")
			{
				return SmurfetteMusicFileName;
			}
			else if (lData.superType == "Bomb")
			{
				return HeftyMusicFileName;
			}
			else if (lData.superType == "Bounce")
			{
				return ClumsyMusicFileName;
			}
			else if (lData.superType == "V Split")
			{
				return BrainyMusicFileName;
			}

			LogIt.Error("GameMusicAudioClips", "superType " + lData.superType + " not recognized");
			return SmurfetteMusicFileName;
		}



		/// <summary>
		/// Read on every access, so each call uses the current singleton instance.
		/// </summary>
		private static BaseDownloadManager downloadManager
		{
			get
			{
				return BaseDownloadManager.Instance;
			}
		}

	}
}
