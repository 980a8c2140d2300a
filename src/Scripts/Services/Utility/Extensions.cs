using System;
using UnityEngine;

public static class TimeSpanExtensions
{
	/// <summary>A timer as the game shows it: "m:ss", or "h:mm:ss" from an hour up.</summary>
	public static string ToPrettyString(this TimeSpan timeSpan)
	{
		if (timeSpan < TimeSpan.Zero)
		{
			timeSpan = TimeSpan.Zero;
		}
		int hours = (int)timeSpan.TotalHours;
		return hours > 0
			? string.Format("{0}:{1:00}:{2:00}", hours, timeSpan.Minutes, timeSpan.Seconds)
			: string.Format("{0}:{1:00}", timeSpan.Minutes, timeSpan.Seconds);
	}
}

public static class GameObjectExtensions
{
	/// <summary>Puts the object and everything under it on the layer.</summary>
	public static void SetLayerForChildren(this GameObject gameObject, int layer)
	{
		gameObject.layer = layer;
		foreach (Transform child in gameObject.transform)
		{
			child.gameObject.SetLayerForChildren(layer);
		}
	}
}
