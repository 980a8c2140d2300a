// Stand-in for the publisher layer's SonyGames (namespace Sony; the project's own Sony.Analytics, Deeplinks and
// DeeplinkPurchasing live in src/): records the in-app message triggers (Swrve), push-permission requests and the
// user age it is given; the Swrve user id is the device id. Nothing is sent anywhere.
using System.Collections.Generic;
using UnityEngine;

namespace Sony
{
	public static class SonyGames
	{
		public const string DDNA_ENV_KEY = "stand-in-ddna-environment-key";

		/// <summary>Every in-app message trigger fired, in order, with a copy of its payload (null when none).</summary>
		public static readonly List<(string trigger, Dictionary<string, string> payload)> firedTriggers = new List<(string, Dictionary<string, string>)>();
		/// <summary>How many times the game asked for the push-notification permission.</summary>
		public static int pushPermissionRequests;
		/// <summary>The last age given to SetUserAge (null until given).</summary>
		public static int? userAge;

		public static void FireInAppMessageTrigger(string trigger, Dictionary<string, string> payload = null)
		{
			firedTriggers.Add((trigger, payload == null ? null : new Dictionary<string, string>(payload)));
		}

		public static void RegisterForPushNotificationsIos()
		{
			pushPermissionRequests++;
		}

		public static string GetSwrveID()
		{
			return SystemInfo.deviceUniqueIdentifier;
		}

		public static void SetUserAge(int age)
		{
			userAge = age;
		}
	}
}
