// Stand-in for the cloud save server behind src/Assets/Scripts/LannodexDynamoDB.cs (https://playerdata.example/prod/...,
// AWS Lambda over DynamoDB). Every request is a JSON POST signed with the shared secret, and every answer is signed
// the way the client checks it (md5 as lower-case hex; "time" is Unix seconds as text):
//   setplayerdata               {"signature": md5(playerid+secret+time), "playerData": {"time", "playerid"[, "facebookId"], "playerdata"}}
//                               -> keeps "playerData" as the player's record and answers {} (anything else means failure)
//   getplayerdata               {"signature": md5(playerid+secret+time), "playerData": {"time", "playerid"}}
//   getplayerdatabyfacebookid   {"signature": md5(facebookId+secret+time), "playerData": {"time", "facebookId"}}
//                               -> {"playerData": <record>, "time", "signature": md5(id+secret+time)}, the newest record for a
//                                  Facebook id; {"errorMessage": "404 ..."} when there is none
//   givegifttoplayer            {"signature": md5(secret+time+units+quantity+playerid), "playerid", "units", "quantity", "game", "time"}
//                               -> keeps the gift for the player, answers {}
//   getgiftsforplayer           {"signature": md5(playerid+secret+time), "playerid", "game", "time"}
//                               -> hands over the player's gifts once: {"gifts": [{"gift": {"unit", "quantity"}}, ...], "time",
//                                  "signature2": md5(id+total quantity+secret+time)}, id being the Facebook id on the player's
//                                  record, else the player id
// A bad signature is answered {"errorMessage": "403 ..."}. Records: <folder>/players/<playerid>.json; gifts waiting:
// <folder>/gifts/<playerid>.json (ids escaped as in a URL).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lannodex.Servers
{
	public static class CloudSaveServer
	{
		/// <summary>The host the game's addresses name.</summary>
		public const string Host = "playerdata.example";
		/// <summary>The secret LannodexDynamoDB signs with.</summary>
		const string secret = "YOUR_SECURITY_SIGNATURE";

		static string folder;

		/// <summary>Starts the server on 127.0.0.1, keeping its records in dataFolder, points playerdata.example at it
		/// (WWW.hostOverrides) and returns its base URL.</summary>
		public static string Start(string dataFolder)
		{
			folder = dataFolder;
			Directory.CreateDirectory(Path.Combine(folder, "players"));
			Directory.CreateDirectory(Path.Combine(folder, "gifts"));
			return StandInHttpServer.Start(Host, Answer);
		}

		/// <summary>The record kept for a player id (the "playerData" object last saved), or null.</summary>
		public static JObject GetRecord(string playerId)
		{
			var path = PlayerPath(playerId);
			return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : null;
		}

		static StandInAnswer Answer(HttpListenerRequest request, string body)
		{
			JObject json;
			try
			{
				json = JObject.Parse(body);
			}
			catch (JsonException)
			{
				return Error("400 the body is not a JSON object");
			}
			switch (request.Url.AbsolutePath.TrimEnd('/').Split('/').Last())
			{
				case "setplayerdata": return SetPlayerData(json);
				case "getplayerdata": return GetPlayerData(json, false);
				case "getplayerdatabyfacebookid": return GetPlayerData(json, true);
				case "givegifttoplayer": return GiveGift(json);
				case "getgiftsforplayer": return GetGifts(json);
				default: return StandInAnswer.NotFound(request.Url.AbsolutePath);
			}
		}

		static StandInAnswer SetPlayerData(JObject json)
		{
			var record = json["playerData"] as JObject;
			var playerId = (string)record?["playerid"];
			if (string.IsNullOrEmpty(playerId) || !(record["playerdata"] is JObject)) return Error("400 playerData needs playerid and playerdata");
			if (!SignedBy(json, playerId, (string)record["time"])) return Error("403 invalid signature");
			File.WriteAllText(PlayerPath(playerId), record.ToString(Formatting.None));
			return StandInAnswer.Json("{}");
		}

		static StandInAnswer GetPlayerData(JObject json, bool byFacebookId)
		{
			var query = json["playerData"] as JObject;
			var id = (string)query?[byFacebookId ? "facebookId" : "playerid"];
			if (string.IsNullOrEmpty(id)) return Error("400 no id to look for");
			if (!SignedBy(json, id, (string)query["time"])) return Error("403 invalid signature");

			JObject record = byFacebookId
				? Records().Where(r => (string)r["facebookId"] == id).OrderByDescending(r => ToLong(r["time"])).FirstOrDefault()
				: GetRecord(id);
			if (record == null) return Error("404 no player record for " + id);

			var now = Now();
			return Reply(new JObject { ["playerData"] = record, ["time"] = now, ["signature"] = Sign(id + secret + now) });
		}

		static StandInAnswer GiveGift(JObject json)
		{
			var playerId = (string)json["playerid"];
			var units = (string)json["units"];
			var quantity = (string)json["quantity"];
			if (string.IsNullOrEmpty(playerId) || string.IsNullOrEmpty(units) || !int.TryParse(quantity, out var amount)) return Error("400 playerid, units and quantity are needed");
			if ((string)json["signature"] != Sign(secret + (string)json["time"] + units + quantity + playerId)) return Error("403 invalid signature");

			var gifts = ReadGifts(playerId);
			var gift = new JObject { ["gift"] = new JObject { ["unit"] = units, ["quantity"] = amount } };
			if (json["description"] != null) gift["description"] = json["description"];
			if (json["analyticsCode"] != null) gift["analyticsCode"] = json["analyticsCode"];
			gifts.Add(gift);
			File.WriteAllText(GiftsPath(playerId), gifts.ToString(Formatting.None));
			return StandInAnswer.Json("{}");
		}

		static StandInAnswer GetGifts(JObject json)
		{
			var playerId = (string)json["playerid"];
			if (string.IsNullOrEmpty(playerId)) return Error("400 no playerid");
			if (!SignedBy(json, playerId, (string)json["time"])) return Error("403 invalid signature");

			var gifts = ReadGifts(playerId);
			File.Delete(GiftsPath(playerId));
			var total = gifts.Sum(g => (int)g["gift"]["quantity"]);
			var facebookId = (string)GetRecord(playerId)?["facebookId"];
			var signedId = string.IsNullOrEmpty(facebookId) ? playerId : facebookId;
			var now = Now();
			return Reply(new JObject { ["gifts"] = gifts, ["time"] = now, ["signature2"] = Sign(signedId + total + secret + now) });
		}

		static bool SignedBy(JObject json, string id, string time) => !string.IsNullOrEmpty(time) && (string)json["signature"] == Sign(id + secret + time);

		static string Sign(string text)
		{
			using (var md5 = MD5.Create())
				return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", string.Empty).ToLowerInvariant();
		}

		static string Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();

		static long ToLong(JToken token) => long.TryParse((string)token, out var value) ? value : 0;

		static StandInAnswer Reply(JObject json) => StandInAnswer.Json(json.ToString(Formatting.None));

		// The Lambda reports errors in a 200 answer; the client reads "errorMessage" (and "404" in it: no record).
		static StandInAnswer Error(string message) => Reply(new JObject { ["errorMessage"] = message });

		static System.Collections.Generic.IEnumerable<JObject> Records() =>
			Directory.GetFiles(Path.Combine(folder, "players"), "*.json").Select(f => JObject.Parse(File.ReadAllText(f)));

		static JArray ReadGifts(string playerId)
		{
			var path = GiftsPath(playerId);
			return File.Exists(path) ? JArray.Parse(File.ReadAllText(path)) : new JArray();
		}

		static string PlayerPath(string playerId) => Path.Combine(folder, "players", Uri.EscapeDataString(playerId) + ".json");

		static string GiftsPath(string playerId) => Path.Combine(folder, "gifts", Uri.EscapeDataString(playerId) + ".json");
	}
}
