/*
 * Sets the level background sprite once the game initializer reports loaded level data; it
 * subscribes in OnEnable and unsubscribes in OnDisable. If BackgroundTextureDatabase has a sprite
 * for the level's location, that sprite is used and scaled by its texture height. Otherwise a boss
 * or non-boss default is loaded from Resources, using a path from LocationDatabase.
 */
using UnityEngine;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// Controls the background sprite renderer.
    /// </summary>
    public class LocationBackgroundSetter : MonoBehaviour
    {
		[SerializeField] private SpriteRenderer m_backgroundSpriteRenderer;

        [SerializeField]
        private MivilinGameInitializer m_gameInitializer = null;

        private void OnEnable()
        {
			m_gameInitializer.LevelDataLoaded += HandleLevelDataLoaded;
        }

        private void OnDisable()
        {
			m_gameInitializer.LevelDataLoaded -= HandleLevelDataLoaded;
        }

		private void HandleLevelDataLoaded(LannodexLevelData loadedLevelData)
		{
			// This only logs; the database lookup below still runs with the empty location.
			if(string.IsNullOrEmpty(loadedLevelData.location))
			{
				Debug.LogError("Location is not set for this level. Using default background.");
			}

			var location = loadedLevelData.location;
			var backgroundSprite = BackgroundTextureDatabase.GetSpriteForLocation( location );
			if( backgroundSprite != null && backgroundSprite.name != string.Empty )
			{
				m_backgroundSpriteRenderer.sprite = backgroundSprite;
				// Scale the background according to the height of the texture, relative to a reference height of 2048.
				float scale = 2048f / backgroundSprite.texture.height;
				Debug.Log( "Got a backgroundScale of "+scale );
				// For example, a 1024-pixel-tall texture gives a scale of 2.
				m_backgroundSpriteRenderer.transform.localScale = Vector3.one * scale;
			}
			else //use the usual default depending on the type of level
			{
				string path = string.Empty;
				if(loadedLevelData.isBossLevel)
                {
					path = LocationDatabase.instance.GetResourcesPath("Gargamel's Castle");
                }       
				else
                {
					path = LocationDatabase.instance.GetResourcesPath("Mivilin Village");
				}
				// The default sprite keeps the renderer's current scale, and an empty path leaves
				// the sprite unchanged.
				if (!string.IsNullOrEmpty(path))
				{     
					m_backgroundSpriteRenderer.sprite = Resources.Load<Sprite>(path);

                }
            }
		}
    }
}
