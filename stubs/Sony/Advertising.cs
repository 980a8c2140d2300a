// Stand-in for the publisher layer's rewarded-video ads (namespace Sony): a video is ready while
// Advertising.videosAvailable is true (the default); ShowRewardedVideo records the request (location and reward) and
// answers as watched: it calls the watched callback, then the closed one. No ad network, no billing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sony
{
	public enum AdLocation
	{
		NONE,
		SECONDCHANCE,
		OUTOFHEARTS,
		INGAMEBOOSTER,
		PRELEVELBOOSTER
	}

	public static class Advertising
	{
		/// <summary>Whether IsVideoReadyAndAvailable answers yes (a test may set it to false).</summary>
		public static bool videosAvailable = true;
		/// <summary>Every rewarded video shown, in order.</summary>
		public static readonly List<(AdLocation location, string reward)> videoRequests = new List<(AdLocation, string)>();

		public static bool IsVideoReadyAndAvailable(AdLocation location)
		{
			return videosAvailable;
		}

		public static void ShowRewardedVideo(AdLocation location, string reward, Action onVideoWatched, Action onVideoClosed)
		{
			videoRequests.Add((location, reward));
			if (onVideoWatched != null) UnityPlayer.Guard(onVideoWatched);
			if (onVideoClosed != null) UnityPlayer.Guard(onVideoClosed);
		}
	}
}
