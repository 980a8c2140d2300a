/*
 * Starts background music when the game initializer reports level data. The data is stored, then
 * GameMusicAudioClips.GetMusic is asked for a clip. HandleMusicReady plays that clip. If the clip
 * is null, it plays the boss default for boss game modes when one is assigned, and otherwise the
 * default level music.
 */
using UnityEngine;

namespace QuameVio.Lannodex
{
    public class PlayMusicInGameplay : MonoBehaviour
    {
        [SerializeField] private MivilinGameInitializer m_gameInitializer = null;

        [SerializeField] private string m_resourcePathToBossMusic;
        [SerializeField] private string m_resourcePathToDefaultMusic;
        [SerializeField] private string m_resourcePathToSmurfetteMusic;
        [SerializeField] private string m_resourcePathToClumsyMusic;
        [SerializeField] private string m_resourcePathToHeftyMusic;
        [SerializeField] private string m_resourcePathToBrainyMusic;

        
        [SerializeField] private AudioClip m_defaultBossMusic = null;
        [SerializeField] private AudioClip m_defaultLevelMusic = null;
        /// <summary>
        /// Kept so the music callback, which may arrive frames later, can still tell whether the
        /// level is a boss level.
        /// </summary>
        private LannodexLevelData m_lannodexLevelData;

        AudioClip m_loadedAudioClip;

        private void OnEnable()
        {
            m_gameInitializer.LevelDataLoaded += HandleLevelDataLoaded;
        }

        private void OnDisable()
        {
            m_gameInitializer.LevelDataLoaded -= HandleLevelDataLoaded;
        }

		private void HandleLevelDataLoaded(LannodexLevelData lData)
		{
			// Stored before music is requested because the callback can run synchronously and read
			// this field at once.
			m_lannodexLevelData = lData;
			PlaySuperMivilinMusic( lData );
		}

        private void PlaySuperMivilinMusic(LannodexLevelData lData)
        {
            GameMusicAudioClips.GetMusic( lData, HandleMusicReady );
        }

        private void HandleMusicReady(AudioClip clip)
        {
            if( clip != null )
            {
                AudioManager.instance.PlayBackgroundMusic( clip );
            }
            //else use default music
            else if( IsBossLevel( m_lannodexLevelData ) && m_defaultBossMusic != null )
            {
                AudioManager.instance.PlayBackgroundMusic( m_defaultBossMusic );
            }
            else
            {
                // Reached for non-boss levels and for boss levels that have no boss default
                // assigned.
                AudioManager.instance.PlayBackgroundMusic( m_defaultLevelMusic );
            }
        }

        private bool IsBossLevel(LannodexLevelData lData)
		{
			return lData.gameMode == GameMode.BossOnly.ToString() || lData.gameMode == GameMode.BossWithNpc.ToString();
		}
    }
}
