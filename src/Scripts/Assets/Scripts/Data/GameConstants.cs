/*
 * Reads one JSON object from the text asset at Resources/GameConstants, parses it on first use and
 * keeps it in s_constants, then answers typed lookups by key. A missing key logs an error and
 * falls back to 0, null, an empty array or a rule set with every flag false. GetCoinQuantityForIap
 * and the two properties read nested values under their own fixed keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The game's tuning constants (prices, limits, coin packs, notification rules), a key -> value table read from
/// the GameConstants data (Resources/GameConstants).
/// </summary>
public static class GameConstants
{
	public class NotificationRuleSet
	{
		public bool allowPassedFriend;
		public bool allowSendHearts;
		public bool allowUnlockedMivilin;
	}

	private const string RESOURCE_PATH = "GameConstants";
	private const string IAP_COIN_QUANTITIES = "IAP_COIN_QUANTITIES";
	private const string NOTIFICATION_RULES = "NOTIFICATION_RULES";
	private const string STORE_BANNER_INFOS = "STORE_BANNER_INFOS";

	private static JObject s_constants;

	private static JObject constants
	{
		get
		{
			// When the asset is missing nothing is cached, so every later access tries the load
			// again and logs again.
			if (s_constants == null)
			{
				TextAsset data = Resources.Load<TextAsset>(RESOURCE_PATH);
				if (data == null)
				{
					LogIt.Error("GameConstants", "Cannot find the constants at Resources/" + RESOURCE_PATH);
					return new JObject();
				}
				s_constants = JObject.Parse(data.text);
			}
			return s_constants;
		}
	}

	public static bool ConstantsLoaded
	{
		// This is also false when the asset was found but holds an empty object.
		get { return constants.Count > 0; }
	}

	public static bool TryGetInt(string key, out int value)
	{
		JToken token;
		// Both number token types pass, so a value such as 4.0 is read as the int 4; strings or
		// booleans make the lookup fail.
		if (constants.TryGetValue(key, out token) && (token.Type == JTokenType.Integer || token.Type == JTokenType.Float))
		{
			value = token.Value<int>();
			return true;
		}
		value = 0;
		return false;
	}

	public static int GetInt(string key)
	{
		int value;
		if (!TryGetInt(key, out value))
		{
			LogIt.Error("GameConstants", "No int constant " + key);
		}
		return value;
	}

	public static string GetString(string key)
	{
		JToken token;
		if (constants.TryGetValue(key, out token))
		{
			// Any token type is accepted: a string comes back without quotes, and an object or
			// array comes back as its JSON text.
			return token.ToString();
		}
		LogIt.Error("GameConstants", "No string constant " + key);
		return null;
	}

	public static int GetCoinQuantityForIap(string productId, bool disableErrorLogging = false)
	{
		JObject packs = constants[IAP_COIN_QUANTITIES] as JObject;
		JToken quantity;
		if (productId != null && packs != null && packs.TryGetValue(productId, out quantity))
		{
			return quantity.Value<int>();
		}
		if (!disableErrorLogging)
		{
			LogIt.Error("GameConstants", "No coin quantity for IAP " + productId);
		}
		return 0;
	}

	public static NotificationRuleSet NotificationRules
	{
		get
		{
			JToken rules = constants[NOTIFICATION_RULES];
			return rules != null ? rules.ToObject<NotificationRuleSet>() : new NotificationRuleSet();
		}
	}

	public static string[] StoreBannerInfos
	{
		get
		{
			JToken banners = constants[STORE_BANNER_INFOS];
			return banners != null ? banners.ToObject<string[]>() : new string[0];
		}
	}
}
