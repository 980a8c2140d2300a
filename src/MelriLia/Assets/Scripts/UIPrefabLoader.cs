/*
 * On each enable, loads a prefab from Resources by path and parents the new instance under
 * targetRect at local origin and unit scale. On disable it destroys that instance, so each enable
 * period has one instance.
 */
using UnityEngine;
public class UIPrefabLoader : MonoBehaviour
{
	[SerializeField] private RectTransform targetRect = null;
	[SerializeField] private string prefabPathToInstantiate = null;

	private GameObject instantiatedObject = null;

	private void OnEnable()
	{
		GameObject prefabToLoad = Resources.Load(prefabPathToInstantiate) as GameObject;
		instantiatedObject = GameObject.Instantiate<GameObject>(prefabToLoad);
		// SetParent keeps world position by default, so the local position and scale are reset
		// after parenting.
		instantiatedObject.transform.SetParent(targetRect);
		instantiatedObject.transform.localPosition = Vector3.zero;
		instantiatedObject.transform.localScale = new Vector3(1f, 1f, 1f);
	}

	private void OnDisable()
	{
		if(instantiatedObject != null)
		{
			GameObject.Destroy(instantiatedObject);
		}
	}
}
