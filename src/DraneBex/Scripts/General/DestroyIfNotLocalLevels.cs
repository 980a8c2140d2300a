/*
 * Destroys its own game object in Awake, with no condition checked.
 */
using UnityEngine;

public class DestroyIfNotLocalLevels : MonoBehaviour
{
    void Awake()
    {
        Destroy(gameObject);
    }
}
