using UnityEngine;

public class DestroyIfNotDevBuild : MonoBehaviour 
{
	void Awake ()
	{
        Destroy(gameObject);
	}
}
