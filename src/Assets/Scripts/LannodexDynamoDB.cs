/*
 * Saves and loads player records, fetches pending gifts and grants gifts through a remote service
 * using HTTP POST. Each public method starts a coroutine that builds a JSON body by string
 * concatenation. The body carries the current Unix time in seconds and an MD5 hex signature of an
 * ID, a constant secret and that time. The coroutine posts the body with a WWW request and reports
 * the outcome through a callback. For loads and gift fetches, the reply's signature is recomputed
 * from the reply's time field, and the data is rejected if the two differ. The component must be
 * on an active GameObject for its coroutines to run.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using FullInspector;
using Facebook.Unity;

public class LannodexDynamoDB : MonoBehaviour {
	private const string gamecode = "Lannodex";

	private const string getPlayerDataURL = "https://playerdata.example/prod/getplayerdata";
	private const string getPlayerDataFacebookURL = "https://playerdata.example/prod/getplayerdatabyfacebookid";
	private const string savePlayerDataURL = "https://playerdata.example/prod/setplayerdata";
	private const string getPlayerGiftsURL = "https://playerdata.example/prod/getgiftsforplayer";
	private const string givePlayerGiftsURL = "https://playerdata.example/prod/givegifttoplayer";
	private const string securitySig = "YOUR_SECURITY_SIGNATURE";
	
	/// <summary>
	/// Wraps player data under a "playerdata" key. On save, the serializer's output is unwrapped
	/// again to get only the inner object. On load, the server's playerData object is deserialized
	/// into this type, so that object must itself hold a "playerdata" field.
	/// </summary>
	public class PlayerDataContainer {
		public QuameVio.Lannodex.LannodexPlayerData playerdata;
	}
		
	void Awake() {
		LogIt.Log ("PRODUCTION: LannodexDynamoDB is using the LannodexPlayers table");
	}

	/// <summary>
	/// Returns without starting a request or calling the callback when playerData is null. An empty
	/// playerId is replaced in place with PlayerIdHelper's ID before the save begins.
	/// </summary>
	public void SavePlayer(Action<bool> callback, QuameVio.Lannodex.LannodexPlayerData playerData)
	{
		if (playerData == null)
		{
			LogIt.Error("LannodexDynamoDB", "null playerData");
			return ;
		}

		if (string.IsNullOrEmpty(playerData.playerId))
		{
			LogIt.Error("LannodexDynamoDB", "null or empty playerId");
			playerData.playerId = PlayerIdHelper.GetPlayerId();
		}

		StartCoroutine(SavePlayerCoroutine(callback, playerData));
	}

	private IEnumerator SavePlayerCoroutine(Action<bool> callback, QuameVio.Lannodex.LannodexPlayerData playerData)
	{
		// Serialize the data to json.
		PlayerDataContainer playerDataContainer = new PlayerDataContainer();
		playerDataContainer.playerdata = playerData;
		string playerDataContainerJsonString = SerializationHelpers.SerializeToContent<PlayerDataContainer, JsonNetSerializer>(playerDataContainer);
		if (string.IsNullOrEmpty(playerDataContainerJsonString))
		{
			LogIt.Error("LannodexDynamoDB", "null or empty playerDataContainerJsonString");
			yield break;
		}

		// Decodes the serializer output and re-encodes only its "playerdata" entry, which drops
		// the container wrapper. Each failed step ends the coroutine without calling the callback.
		var decodedObject = MiniJSON.jsonDecode(playerDataContainerJsonString);
		if (decodedObject == null)
		{
			LogIt.Error("LannodexDynamoDB", "null decodedObject");
			yield break;
		}
		var decodedHashtable = decodedObject as Hashtable;
		if (decodedHashtable == null)
		{
			LogIt.Error("LannodexDynamoDB", "null decodedHashtable");
			yield break;
		}
		var element = decodedHashtable["playerdata"];
		if (element == null)
		{
			LogIt.Error("LannodexDynamoDB", "null element");
			yield break;
		}
		playerDataContainerJsonString = MiniJSON.jsonEncode(element);
		if (string.IsNullOrEmpty(playerDataContainerJsonString))
		{
			LogIt.Error("LannodexDynamoDB", "null or empty encoded playerDataContainerJsonString");
			yield break;
		}

		//epoch start
		DateTime epochStart =  new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		string playerId = playerData.playerId;
		// Whole seconds since the Unix epoch, truncated to int and sent as text; the same string
		// goes into both the body and the signature.
		string cur_time = ((int)(DateTime.UtcNow - epochStart).TotalSeconds).ToString ();
		string playerdata;
		
		// The facebookId field is written only when the player has one; otherwise the record is
		// keyed by playerid alone.
		if(!string.IsNullOrEmpty(playerData.facebookId)) {
			// The Replace call removes every space from the encoded JSON, including spaces inside
			// string values such as names.
			playerdata = "{\"time\":\"" + cur_time + "\",\"playerid\":\"" + playerId + "\",\"facebookId\":\"" + playerData.facebookId + "\",\"playerdata\":" + playerDataContainerJsonString.Replace(" ", string.Empty) + "}";
		} else {
			playerdata = "{\"time\":\"" + cur_time + "\",\"playerid\":\"" + playerId + "\",\"playerdata\":" + playerDataContainerJsonString.Replace(" ", string.Empty) + "}";
		}			
		
		// The signature covers only the player ID and the time, not the player data.
		string body = "{\"signature\":\"" + GenerateSignature (playerId, cur_time) + "\",\"playerData\":" + playerdata + "}";
		// Encoding.ASCII turns every non-ASCII character into '?' before sending.
		byte[] encodedBody = Encoding.ASCII.GetBytes (body);
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Content-Type", "application/json");
		WWW request = new WWW(savePlayerDataURL, encodedBody, headers);
		yield return request;

		if (!string.IsNullOrEmpty(request.error))
		{
			LogIt.Error("LannodexDynamoDB", "AWS: Save error...\n" + request.error);
			callback(false);
			request.Dispose();
			yield break;
		}

		// A save succeeds only when the reply body is exactly "{}". Any other text counts as a
		// failure and is logged.
		if(request.text == "{}") {
			request.Dispose();
			callback(true);
			yield break;	
		}
			
		LogIt.Error ("LannodexDyanmoDB", "AWS: Save Unsuccessful\n" + request.text);
		request.Dispose();
		callback(false);
		yield break;
	}


    /// <summary>
    /// Callback cases as the code sets them: an empty ID gives (false, true, true, null); a
    /// transport error gives (false, false, false, null); a server errorMessage gives (false, true,
    /// false, null); a parse or signature failure gives (false, false, true, null); success gives
    /// (true, false, false, data).
    /// </summary>
    public void LoadPlayerById(Action<bool,bool,bool, QuameVio.Lannodex.LannodexPlayerData> callback, string idToLoad, bool isFacebookId)
    {
    	if (string.IsNullOrEmpty(idToLoad))
    	{
			LogIt.Error("LannodexDynamoDB", "null or empty idToLoad");
            if (callback != null)
            {
                callback(false, true, true, null);
            }
            return;
    	}
    			
        LogIt.Log ("Loading player data by " + (isFacebookId ? "FacebookID" : "PlayerID" ) + "\nYour ID is: " + idToLoad);
        StartCoroutine(LoadPlayerByPlayerIdCoroutine(callback, idToLoad, isFacebookId));
    }

	private IEnumerator LoadPlayerByPlayerIdCoroutine(Action<bool, bool, bool, QuameVio.Lannodex.LannodexPlayerData> callback, string idToLoad, bool isFacebookId) {
        // Get the item using the playerId key.
        //eopch start		
		DateTime epochStart =  new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		string cur_time = ((int)(DateTime.UtcNow - epochStart).TotalSeconds).ToString ();
		string playerdata; 
		// The body names the ID either facebookId or playerid, but the signature is built from
		// idToLoad in both cases.
		if(isFacebookId) {
			playerdata = "{\"time\":\"" + cur_time + "\",\"facebookId\":\"" + idToLoad + "\"}";
		} else {	
			playerdata = "{\"time\":\"" + cur_time + "\",\"playerid\":\"" + idToLoad + "\"}";
		}
		
		string body = "{\"signature\":\"" + GenerateSignature (idToLoad, cur_time) + "\",\"playerData\":" + playerdata + "}";
		byte[] encodedBody = Encoding.ASCII.GetBytes (body);
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Content-Type", "application/json");
		WWW request = new WWW(isFacebookId ? getPlayerDataFacebookURL : getPlayerDataURL, encodedBody, headers);
		
        yield return request;
        
        if (!string.IsNullOrEmpty (request.error)) {
            LogIt.Warn("AWS: WWW error... " + request.error);
            callback(false, false, false, null);
            request.Dispose();
            yield break;
        }
        var response = MiniJSON.jsonDecode(request.text) as Hashtable;
        
        QuameVio.Lannodex.LannodexPlayerData loadedPlayerData = null;
        if(response.ContainsKey("playerData")) {
        	// Re-encodes the reply's playerData object and deserializes it through
        	// PlayerDataContainer to get a typed record.
        	PlayerDataContainer container = SerializationHelpers.DeserializeFromContent<PlayerDataContainer, JsonNetSerializer>(MiniJSON.jsonEncode(response["playerData"]));
        	if(container != null) {
        		loadedPlayerData = container.playerdata;
        	} else {
        		LogIt.Warn("AWS: Cannot parse...\n" + response["playerData"]);
        	}
		} else if (response.ContainsKey("errorMessage"))
		{
			LogIt.Log(Time.frameCount + " Got error message: " + response["errorMessage"].ToString() + " for ID: " + idToLoad);

			// do we want to test against specific strings?  404 is simplest, if fragile...
			if (response["errorMessage"].ToString().Contains("404"))
			{
				Debug.LogWarning ("AWS: No player record found for ID: " + idToLoad + ".\nThe record is likely on another environment, or has been deleted.");
			}

			// A reply carrying errorMessage ends the load with no data, whether or not the message
			// contains "404".
			callback(false, true, false, null);
			request.Dispose();
        	yield break;
		}
        
		if(loadedPlayerData != null) { 		
			// Verification hashes the requested ID with the reply's own time field, so a
			// Facebook-ID load is checked against the Facebook ID.
			if (!VerifySignature(response["time"].ToString(),  idToLoad, response["signature"].ToString())) {
				LogIt.Warn("Invalid signature, will not load player data."); 					
				request.Dispose();
				callback(false, false, true, null);
			} else {
				// The loaded record is stamped with the Facebook ID it was found by.
				if (isFacebookId) loadedPlayerData.facebookId = idToLoad;
				callback(true, false, false, loadedPlayerData);
				request.Dispose();
				yield break;
			}
        } else {
			LogIt.Warn ("AWS: Cannot parse JSON for ID " + idToLoad + "\n" + request.text);
        	callback(false, false, true, null);
            request.Dispose();
            yield break;
        }
        // Reached only after the invalid-signature branch, which does not end the coroutine
        // itself.
        LogIt.Log(Time.frameCount + " reached end of coroutine.");
	}

	/// <summary>
	/// In debug mode, the callback runs at once with a single 10-coin gift and no request is made.
	/// </summary>
	public void GetGiftsForPlayer(string playerId, Action<bool, PlayerGift[]> callback, bool debug = false) {
		if (debug) {
			callback(true, new PlayerGift[] { new PlayerGift{amount = 10, type = PlayerGiftType.COINS, description = "debug data", code = "debug" } } );
		}
		else {
			StartCoroutine (GetGiftsForPlayerCoroutine (playerId, callback));
		}
	}
	
	private IEnumerator GetGiftsForPlayerCoroutine(string playerId, Action<bool, PlayerGift[]> callback) {

		// get UTC time
		DateTime epochStart =  new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		string cur_time = ((int)(DateTime.UtcNow - epochStart).TotalSeconds).ToString ();

		// Unlike save and load, this body puts playerid at the top level and sends time as a bare
		// number instead of a quoted string.
		string body = "{\"signature\":\"" + GenerateSignature (playerId, cur_time) + "\",\"playerid\":\"" + playerId + "\",\"game\":\"Lannodex\",\"time\":" + cur_time + "}";
		byte[] encodedBody = Encoding.ASCII.GetBytes (body);
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Content-Type", "application/json");
		
		WWW request = new WWW (getPlayerGiftsURL, encodedBody, headers);
		yield return request;

		if (!string.IsNullOrEmpty (request.error)) {
			LogIt.Warn("AWS: WWW error... " + request.error);
			callback(false, null);
			request.Dispose ();
			yield break;
		}

		Hashtable response = MiniJSON.jsonDecode (request.text) as Hashtable;

		bool receivedGift = false;

		if (response.ContainsKey ("gifts")) {

			ArrayList gifts = response["gifts"] as ArrayList;

			// An empty gifts array reports failure with no gifts.
			if (gifts.Count == 0) {
				callback(false, null);
				yield break;
			}

			PlayerGift[] playerGifts = new PlayerGift[gifts.Count];

			int totalGift = 0;

			for (int i=0; i<gifts.Count; i++) {

				receivedGift = true;

				playerGifts[i] = new PlayerGift ();

				Hashtable item = gifts[i] as Hashtable;

				if (item.ContainsKey ("description"))
					playerGifts[i].description = item["description"].ToString();

				if (item.ContainsKey ("analyticsCode"))
					playerGifts[i].code = item["analyticsCode"].ToString();

				Hashtable giftHashTable = item ["gift"] as Hashtable;
				
				// The unit string is upper-cased and parsed by name, so "coins" becomes COINS. An
				// unknown unit makes Enum.Parse throw.
				playerGifts[i].type = (PlayerGiftType) Enum.Parse (typeof(PlayerGiftType), giftHashTable["unit"].ToString().ToUpper());
				playerGifts[i].amount = Convert.ToInt32(giftHashTable["quantity"]);
				// The quantities are summed for the signature check. For example, gifts of 10 and
				// 25 give 35, so the expected signature is computed over ID + "35".
				totalGift += playerGifts[i].amount;

			}

			
			// When logged into Facebook, gifts are verified against the Facebook user ID;
			// otherwise they are verified against the player ID the request was made with.
			string facebookId = FB.IsLoggedIn ? AccessToken.CurrentAccessToken.UserId : playerId;
				
			// signature verification
			if (!VerifySignature2(response["time"].ToString(), facebookId, response["signature2"].ToString(), totalGift)) {
				LogIt.Warn("Invalid signature, will not process gifts.");
				callback(false, null);
			} else {
				// receivedGift is true here, because an empty array has already returned.
				callback(receivedGift, playerGifts);
			}
		} else {
			callback(false, null);
		}
		request.Dispose ();
	}

	
	public void GiveGiftsToPlayer(string playerId, PlayerGift gift, Action<bool> callback) {
		StartCoroutine (GiveGiftsToPlayerCoroutine (playerId, gift, callback));
	}
	
	private IEnumerator GiveGiftsToPlayerCoroutine(string playerId, PlayerGift gift, Action<bool> callback) {

		// get UTC time
		DateTime epochStart =  new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		string cur_time = ((int)(DateTime.UtcNow - epochStart).TotalSeconds).ToString ();
		
		// Signs the secret, time, lower-cased unit, quantity and player ID in that order. The same
		// lower-cased unit is sent as "units".
		string body = "{\"signature\":\"" + GenerateSignature2 (playerId, cur_time, gift.type.ToString().ToLower(), gift.amount.ToString()) + "\",\"playerid\":\"" + playerId + "\",\"units\":\"" + gift.type.ToString().ToLower() + "\",\"quantity\":" + gift.amount + ",\"game\":\"Lannodex\",\"time\":" + cur_time + "}";
		byte[] encodedBody = Encoding.ASCII.GetBytes (body);
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Content-Type", "application/json");
				
		WWW request = new WWW (givePlayerGiftsURL, encodedBody, headers);
		yield return request;

		LogIt.Log (request.text);

		// Success depends only on the absence of a transport error. The reply text is logged but
		// not checked.
		bool success = string.IsNullOrEmpty (request.error);
		request.Dispose ();
		if (callback != null) {
			callback (success);
		}
	}


	// Verification method
	private bool VerifySignature(string time, string playerId, string receivedSignature)
	{
		// Times shorter than five characters are rejected before any hashing.
		if (time.Length < 5) {
			return false;
		}

		string sig = GenerateSignature(playerId, time);
		
		return sig == receivedSignature;
	}
	
	// Verification method 2
	private bool VerifySignature2(string time, string playerId, string receivedSignature, int totalGift)
	{
		if (time.Length < 5) {
			return false;
		}
		
		// Appends the gift total to the ID before hashing. For example, "abc" with 35 is hashed as
		// "abc35" with the secret and time.
		string sig = GenerateSignature(playerId + totalGift.ToString(), time);

		return sig == receivedSignature;
	}
	
	private string GenerateSignature(string playerid, string time) {
		
		// Hashes the UTF-8 bytes of the ID, secret and time, joined in that order.
		byte[] data = Encoding.UTF8.GetBytes(playerid + securitySig + time);
		byte[] hash = new MD5CryptoServiceProvider().ComputeHash(data);
		
		// BitConverter gives dash-separated uppercase pairs. Removing the dashes and lower-casing
		// yields 32 hex characters.
		return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
	}
	
	// Generate signature 2 for gift verification
	private string GenerateSignature2(string playerid, string time, string units, string quantity) {

		byte[] data = Encoding.UTF8.GetBytes(securitySig + time + units + quantity + playerid);

		byte[] hash = new MD5CryptoServiceProvider().ComputeHash(data);
		
		return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
	}
	
	/// <summary>
	/// Returns the characters of s in reverse order: "abc" becomes "cba".
	/// </summary>
	public static string Reverse( string s )
	{
		char[] charArray = s.ToCharArray();
		Array.Reverse( charArray );
		return new string( charArray );
	}
}
