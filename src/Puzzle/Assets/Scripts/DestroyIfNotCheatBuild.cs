/*
 * Removes its whole GameObject on Awake, unconditionally, in any build.
 */
using UnityEngine;

public class DestroyIfNotCheatBuild : MonoBehaviour 
{
	void Awake ()
	{
		Destroy(gameObject);
	}
}
