// Stand-in for the Adjust purchase SDK (namespace com.adjust.sdk.purchase): VerifyPurchaseAndroid records each
// request in AdjustPurchase.verifications and answers at once through its callback. The state is decided plainly:
// ADJPVerificationStatePassed when the sku is not empty and the purchase token is well formed (one or more of
// A-Z a-z 0-9 . _ -, as Google Play tokens are), ADJPVerificationStateFailed otherwise. No server is asked.
// ADJPVerificationState itself is declared in src/ (src/csharp/ADJPVerificationState.cs), which this assembly cannot
// see, so VerificationState is typed dynamic and holds that enum's value, found by name at run time.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace com.adjust.sdk.purchase
{
	public class AdjustPurchase
	{
		const string StateType = "com.adjust.sdk.purchase.ADJPVerificationState";

		/// <summary>Every verification asked for, in order, with the state it was answered with.</summary>
		public static readonly List<(string sku, string token, string developerPayload, string sceneName, string state)> verifications =
			new List<(string, string, string, string, string)>();

		public static void VerifyPurchaseAndroid(string itemSku, string itemToken, string developerPayload, Action<ADJPVerificationInfo> verificationInfoCallback, string sceneName)
		{
			bool wellFormed = !string.IsNullOrEmpty(itemSku) && itemToken != null && Regex.IsMatch(itemToken, "^[A-Za-z0-9._-]+$");
			string state = wellFormed ? "ADJPVerificationStatePassed" : "ADJPVerificationStateFailed";
			verifications.Add((itemSku, itemToken, developerPayload, sceneName, state));

			Type type = Resources.FindType(StateType);
			var info = new ADJPVerificationInfo(type == null ? null : Enum.Parse(type, state));
			if (verificationInfoCallback != null) UnityPlayer.Guard(() => verificationInfoCallback(info));
		}
	}

	public class ADJPVerificationInfo
	{
		internal ADJPVerificationInfo(object state)
		{
			VerificationState = state;
		}

		/// <summary>An ADJPVerificationState value (the enum declared in src/), or null if that enum is not loaded.</summary>
		public dynamic VerificationState { get; }
	}
}
