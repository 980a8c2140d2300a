using UnityEngine;

public class DestroyIfLevelEditor : MonoBehaviour
{
    // provide a string to check for in the scene name that denotes it's one of the level editors
    [SerializeField] private string m_levelEditorNameSearchString = "LevelEditor";

    void Awake()
    {
        bool shouldDestroy = false;
        // Case-insensitive substring match on the active scene's name. Any scene whose name
        // contains the search string loses this object in Awake.
        shouldDestroy = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower().Contains(m_levelEditorNameSearchString.ToLower());

        if (shouldDestroy)
        {
            Destroy(gameObject);
        }
    }
}
