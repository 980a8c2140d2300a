/*
 * Removes its GameObject on Awake unless Debug.isDebugBuild is true.
 */
using UnityEngine;

public class DestroyIfNotDevBuild : MonoBehaviour 
{
	void Awake ()
	{
        if (!Debug.isDebugBuild)
            Destroy(gameObject);
	}
}
