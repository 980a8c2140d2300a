/*
 * On Start, runs a coroutine. During a main mission it shows item progress only if items were just
 * collected, then the find-Mivilin popup once all are. Otherwise it shows the new-main-mission
 * popup.
 */
using System.Collections;
using UnityEngine;

public partial class CollectionStarter : MonoBehaviour
{
	public void Start()
	{
		StartCoroutine(CollectionStartRoutine());
	}

	private IEnumerator CollectionStartRoutine()
	{
		if (GetMainMissionIsInProgress())
		{
			if (!GetItemsWereJustCollected())
			{
				yield break;
			}
			yield return StartCoroutine(ShowItemMissionProgress());
			if (GetAllItemsWereJustCollected())
			{
				yield return StartCoroutine(ShowFindMivilinPopup());
			}
		}
		else
		{
			yield return StartCoroutine(ShowNewMainMissionPopup());
		}
	}
}
