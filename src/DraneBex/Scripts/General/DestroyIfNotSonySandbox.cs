/*
 * Removes its game object as soon as Awake runs, in every scene.
 */
using UnityEngine;

public class DestroyIfNotSonySandbox : MonoBehaviour
{
    void Awake()
    {
        Destroy(gameObject);
    }
}
