/*
 * Loads a sprite from a DelayedAsset reference into either a UI Image or a SpriteRenderer when
 * enabled. The flag picks whether the sprite is unloaded on disable or on destroy. Both unload
 * paths are skipped while the active scene is the level editor scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class DelayedSpriteLoader : MonoBehaviour
{
    [SerializeField, DelayedAssetType(typeof(Sprite))] private DelayedAsset spriteReference;
    [SerializeField] private Image m_imageToLoadSpriteIn;
    [SerializeField] private SpriteRenderer m_spriteRendererToLoadSpriteIn;

    [SerializeField] private bool m_unloadOnDestroy;

    private void OnEnable()
    {
        // The Image wins when both targets are set; with neither set, nothing is loaded.
        if (m_imageToLoadSpriteIn)
        {
            m_imageToLoadSpriteIn.sprite = (Sprite)spriteReference.Load();
        }
        else if (m_spriteRendererToLoadSpriteIn)
        {
            m_spriteRendererToLoadSpriteIn.sprite = (Sprite)spriteReference.Load();
        }
    }

    private void OnDisable()
    {
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == lannodexLevelEditorSceneName)
            return;

        if (!m_unloadOnDestroy)
        {
            spriteReference.Unload();
        }
    }

    private void OnDestroy()
    {
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == lannodexLevelEditorSceneName)
            return;

        if (m_unloadOnDestroy)
        {
            spriteReference.Unload();
        }
    }

    private const string lannodexLevelEditorSceneName = "LannodexLevelEditor";
}
