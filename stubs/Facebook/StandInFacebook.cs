// Stand-in for Facebook's servers behind the Facebook Unity SDK: the local store the FB stand-in answers from,
// kept in Application.persistentDataPath/facebook.json (read and written on every call):
//
//   {
//     "session": { "user": { "id": "1000000001", "name": "Test User" }, "permissions": ["public_profile"] },
//     "friends": [ { "id": "2001", "name": "Ann Smith" } ],           friends who play the game
//     "apprequests": [ { "id": "3_2001", "from": {id, name}, "to": {id, name}, "message": "...", "data": "SentLife",
//                        "title": "...", "action_type": "SEND", "object_id": "...", "created_time": "..." } ],
//     "posts": [ ... ],                                                 feed posts (FB.FeedShare)
//     "nextId": 4
//   }
//
// Graph paths answered (a "https://graph.facebook.com[/vX.Y]" prefix is dropped; "fields" is read from the query
// or the form data): GET /me and /{id} (the user or a friend: its id and the fields asked for, by default name;
// first_name and last_name come from the name; other fields when the record has them), /me/friends, /me/permissions, /me/apprequests (the
// requests sent to the user), /{id}/picture (a texture); DELETE /{requestId}. Anything else is a Graph error.
// An app request goes to the ids given; with none given, the friend picker sends it to every friend the filters
// allow ("app_users": the friends, who all play; "app_non_users": nobody the store knows), less excludeIds, up
// to maxRecipients; with nobody to send to, the dialog comes back cancelled. Each recipient gets one request,
// kept in the store. Test hooks: AddFriend, AddIncomingRequest, RequestsTo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.MiniJSON;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity
{
	public static class StandInFacebook
	{
		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "facebook.json"); }
		}

		// ---------------- test hooks ----------------

		/// <summary>Test hook: adds a friend (who plays the game) to the local user's friends.</summary>
		public static void AddFriend(string id, string name)
		{
			var store = Load();
			var friends = List(store, "friends");
			friends.Where(f => (string)f["id"] == id).ToList().ForEach(f => f.Remove());
			friends.Add(new JObject { ["id"] = id, ["name"] = name });
			Save(store);
		}

		/// <summary>Test hook: an app request from a friend to the local user (the signed-in one, else the one the
		/// settings name). Returns the request's id.</summary>
		public static string AddIncomingRequest(string fromId, string message, string data)
		{
			var store = Load();
			var user = SessionUser(store) ?? ConfiguredUser();
			var from = Person(store, fromId);
			var request = NewRequest(store, from, user, message, data, null, null, null);
			Save(store);
			return (string)request["id"];
		}

		/// <summary>Test hook: the app requests kept for a user (as the Graph API gives them).</summary>
		public static List<Dictionary<string, object>> RequestsTo(string userId)
		{
			return List(Load(), "apprequests").Where(r => (string)r["to"]?["id"] == userId)
				.Select(r => (Dictionary<string, object>)Json.Deserialize(r.ToString(Formatting.None))).ToList();
		}

		// ---------------- session ----------------

		static JObject ConfiguredUser()
		{
			var id = Environment.GetEnvironmentVariable("LANNODEX_FB_USER_ID");
			var name = Environment.GetEnvironmentVariable("LANNODEX_FB_USER_NAME");
			return new JObject
			{
				["id"] = string.IsNullOrEmpty(id) ? "1000000001" : id,
				["name"] = string.IsNullOrEmpty(name) ? "Test User" : name,
			};
		}

		static JObject SessionUser(JObject store)
		{
			return store["session"]?["user"] as JObject;
		}

		internal static AccessToken SessionToken()
		{
			var user = SessionUser(Load());
			return user == null ? null : new AccessToken((string)user["id"]);
		}

		/// <summary>Signs in the configured user; the permissions add to those the same user granted before.</summary>
		internal static AccessToken StartSession(IEnumerable<string> permissions)
		{
			var store = Load();
			var user = ConfiguredUser();
			var granted = new List<string>();
			if ((string)SessionUser(store)?["id"] == (string)user["id"])
			{
				granted.AddRange(store["session"]["permissions"]?.Values<string>() ?? Enumerable.Empty<string>());
			}
			foreach (var p in permissions ?? Enumerable.Empty<string>())
			{
				if (!granted.Contains(p))
				{
					granted.Add(p);
				}
			}
			store["session"] = new JObject { ["user"] = user, ["permissions"] = new JArray(granted) };
			Save(store);
			return new AccessToken((string)user["id"]);
		}

		internal static Result LoginResult(AccessToken token)
		{
			var permissions = Load()["session"]?["permissions"] ?? new JArray();
			var raw = new JObject
			{
				["user_id"] = token.UserId,
				["access_token"] = token.TokenString,
				["granted_permissions"] = permissions,
			};
			return Result.Success(raw.ToString(Formatting.None), token);
		}

		internal static void EndSession()
		{
			var store = Load();
			store["session"] = null;
			Save(store);
		}

		// ---------------- Graph ----------------

		internal static Result Graph(string query, HttpMethod method, IDictionary<string, string> formData)
		{
			var store = Load();
			var me = SessionUser(store);
			if (me == null)
			{
				return SessionGone();
			}
			var path = query ?? "";
			var parameters = new Dictionary<string, string>();
			int q = path.IndexOf('?');
			if (q >= 0)
			{
				foreach (var pair in path.Substring(q + 1).Split('&').Where(p => p.Length > 0))
				{
					int eq = pair.IndexOf('=');
					parameters[Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
				}
				path = path.Substring(0, q);
			}
			if (formData != null)
			{
				foreach (var pair in formData)
				{
					parameters[pair.Key] = pair.Value;
				}
			}
			const string host = "https://graph.facebook.com";
			if (path.StartsWith(host, StringComparison.OrdinalIgnoreCase))
			{
				path = path.Substring(host.Length);
			}
			var segments = path.Trim('/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
			if (segments.Count > 0 && segments[0].Length > 1 && segments[0][0] == 'v' && char.IsDigit(segments[0][1]))
			{
				segments.RemoveAt(0);
			}
			parameters.TryGetValue("fields", out var fieldList);
			var fields = string.IsNullOrEmpty(fieldList) ? new[] { "id", "name" } : fieldList.Split(',').Select(f => f.Trim()).ToArray();
			string node = segments.Count > 0 ? (segments[0] == "me" ? (string)me["id"] : segments[0]) : null;
			bool mine = node == (string)me["id"];

			if (method == HttpMethod.GET && segments.Count == 1)
			{
				var person = mine ? me : List(store, "friends").FirstOrDefault(f => (string)f["id"] == node) as JObject;
				if (person != null)
				{
					return Answer(Project(person, fields));
				}
			}
			else if (method == HttpMethod.GET && segments.Count == 2 && mine && segments[1] == "friends")
			{
				return Answer(new JObject { ["data"] = new JArray(List(store, "friends").Select(f => Project((JObject)f, fields))) });
			}
			else if (method == HttpMethod.GET && segments.Count == 2 && mine && segments[1] == "permissions")
			{
				var granted = store["session"]["permissions"]?.Values<string>() ?? Enumerable.Empty<string>();
				return Answer(new JObject { ["data"] = new JArray(granted.Select(p => new JObject { ["permission"] = p, ["status"] = "granted" })) });
			}
			else if (method == HttpMethod.GET && segments.Count == 2 && mine && segments[1] == "apprequests")
			{
				return Answer(new JObject { ["data"] = new JArray(List(store, "apprequests").Where(r => (string)r["to"]?["id"] == node)) });
			}
			else if (method == HttpMethod.GET && segments.Count == 2 && segments[1] == "picture"
				&& (mine || List(store, "friends").Any(f => (string)f["id"] == node)))
			{
				return Result.Success("{}", null, new Texture2D(50, 50) { name = node });
			}
			else if (method == HttpMethod.DELETE && segments.Count == 1)
			{
				var request = List(store, "apprequests").FirstOrDefault(r => (string)r["id"] == segments[0]
					&& ((string)r["to"]?["id"] == (string)me["id"] || (string)r["from"]?["id"] == (string)me["id"]));
				if (request != null)
				{
					request.Remove();
					Save(store);
					return Answer(new JObject { ["success"] = true });
				}
			}
			return Result.Failure("Unsupported " + method + " request: " + query);
		}

		static JObject Project(JObject person, IEnumerable<string> fields)
		{
			var name = (string)person["name"] ?? "";
			int space = name.IndexOf(' ');
			var result = new JObject { ["id"] = person["id"] };
			foreach (var field in fields.Where(f => f != "id"))
			{
				if (field == "first_name")
				{
					result[field] = space < 0 ? name : name.Substring(0, space);
				}
				else if (field == "last_name")
				{
					result[field] = space < 0 ? "" : name.Substring(space + 1);
				}
				else if (person[field] != null)
				{
					result[field] = person[field];
				}
			}
			return result;
		}

		// ---------------- app requests and posts ----------------

		internal static Result Request(string message, OGActionType? actionType, string objectId, IEnumerable<string> to,
			IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title)
		{
			var store = Load();
			var me = SessionUser(store);
			if (me == null)
			{
				return SessionGone();
			}
			List<string> recipients;
			if (to != null)
			{
				recipients = to.Where(id => !string.IsNullOrEmpty(id)).Distinct().ToList();
			}
			else
			{
				var filterNames = (filters ?? Enumerable.Empty<object>()).OfType<string>().ToList();
				var exclude = new HashSet<string>(excludeIds ?? Enumerable.Empty<string>());
				recipients = filterNames.Contains("app_non_users")
					? new List<string>()
					: List(store, "friends").Select(f => (string)f["id"]).Where(id => !exclude.Contains(id)).ToList();
				if (maxRecipients.HasValue && maxRecipients.Value > 0)
				{
					recipients = recipients.Take(maxRecipients.Value).ToList();
				}
			}
			if (recipients.Count == 0)
			{
				return Result.Cancel();
			}
			string requestNumber = null;
			foreach (var id in recipients)
			{
				var request = NewRequest(store, me, Person(store, id), message, data, title, actionType, objectId);
				requestNumber = requestNumber ?? ((string)request["id"]).Split('_')[0];
			}
			Save(store);
			return Answer(new JObject { ["request"] = requestNumber, ["to"] = new JArray(recipients) });
		}

		internal static Result Post(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource)
		{
			var store = Load();
			var me = SessionUser(store);
			if (me == null)
			{
				return SessionGone();
			}
			var id = (string)me["id"] + "_" + NextId(store);
			List(store, "posts").Add(new JObject
			{
				["id"] = id,
				["from"] = me.DeepClone(),
				["to"] = string.IsNullOrEmpty(toId) ? (string)me["id"] : toId,
				["link"] = link?.ToString(),
				["name"] = linkName,
				["caption"] = linkCaption,
				["description"] = linkDescription,
				["picture"] = picture?.ToString(),
				["source"] = mediaSource,
			});
			Save(store);
			return Answer(new JObject { ["id"] = id, ["postId"] = id });
		}

		static JObject NewRequest(JObject store, JObject from, JObject to, string message, string data, string title, OGActionType? actionType, string objectId)
		{
			var request = new JObject
			{
				["id"] = NextId(store) + "_" + (string)to["id"],
				["from"] = new JObject { ["id"] = from["id"], ["name"] = from["name"] },
				["to"] = new JObject { ["id"] = to["id"], ["name"] = to["name"] },
				["message"] = message ?? "",
				["data"] = data ?? "",
				["created_time"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss+0000"),
			};
			if (!string.IsNullOrEmpty(title))
			{
				request["title"] = title;
			}
			if (actionType.HasValue)
			{
				request["action_type"] = actionType.Value.ToString();
				request["object_id"] = objectId ?? "";
			}
			List(store, "apprequests").Add(request);
			return request;
		}

		/// <summary>The user or a friend as {id, name}; someone the store does not know keeps their id as name.</summary>
		static JObject Person(JObject store, string id)
		{
			var me = SessionUser(store);
			if (me != null && (string)me["id"] == id)
			{
				return me;
			}
			var friend = List(store, "friends").FirstOrDefault(f => (string)f["id"] == id) as JObject;
			return friend ?? new JObject { ["id"] = id, ["name"] = id };
		}

		// ---------------- the file ----------------

		/// <summary>The token in memory no longer matches a session in the store (the data folder changed).</summary>
		static Result SessionGone()
		{
			return Result.Failure("Error validating access token: the session has been invalidated.");
		}

		static Result Answer(JObject answer)
		{
			return Result.Success(answer.ToString(Formatting.None));
		}

		static string NextId(JObject store)
		{
			long next = (long?)store["nextId"] ?? 1;
			store["nextId"] = next + 1;
			return next.ToString();
		}

		static JArray List(JObject store, string name)
		{
			if (!(store[name] is JArray list))
			{
				store[name] = list = new JArray();
			}
			return list;
		}

		static JObject Load()
		{
			var file = FilePath;
			if (!File.Exists(file))
			{
				return new JObject();
			}
			using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(file))) { DateParseHandling = DateParseHandling.None })
			{
				return JObject.Load(reader);
			}
		}

		static void Save(JObject store)
		{
			File.WriteAllText(FilePath, store.ToString(Formatting.Indented));
		}
	}
}
