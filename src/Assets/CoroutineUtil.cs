using System.Collections;
using UnityEngine;

/// <summary>Coroutine helpers.</summary>
public static class CoroutineUtil
{
	/// <summary>Waits the seconds of real time, whatever the time scale.</summary>
	public static IEnumerator WaitForRealSeconds(float seconds)
	{
		float end = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < end)
		{
			yield return null;
		}
	}
}
