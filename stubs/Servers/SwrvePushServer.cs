// Stand-in for Swrve's push API (https://service.swrve.com/push) that src/Assets/Scripts/store/SwrveTransactionalPush.cs
// posts to: a form POST with push_key, user (the Swrve user id) and message. Each push is kept, in memory and in order,
// in SwrvePushServer.pushes and answered 200 {}; a request without the three fields is answered 400. Nothing is delivered.
using System.Collections.Generic;
using System.Net;
using UnityEngine;

namespace Lannodex.Servers
{
	public static class SwrvePushServer
	{
		/// <summary>The host the game's address names.</summary>
		public const string Host = "service.swrve.com";

		/// <summary>Every push received since the start, in order.</summary>
		public static readonly List<(string pushKey, string user, string message)> pushes = new List<(string, string, string)>();

		/// <summary>Starts the server on 127.0.0.1, points service.swrve.com at it (WWW.hostOverrides) and returns its base URL.</summary>
		public static string Start()
		{
			return StandInHttpServer.Start(Host, Answer);
		}

		static StandInAnswer Answer(HttpListenerRequest request, string body)
		{
			if (request.HttpMethod != "POST" || !request.Url.AbsolutePath.TrimEnd('/').EndsWith("/push")) return StandInAnswer.NotFound(request.Url.AbsolutePath);
			var form = new Dictionary<string, string>();
			foreach (var pair in body.Split('&'))
			{
				var eq = pair.IndexOf('=');
				if (eq > 0) form[WWW.UnEscapeURL(pair.Substring(0, eq))] = WWW.UnEscapeURL(pair.Substring(eq + 1));
			}
			if (!form.TryGetValue("push_key", out var key) || !form.TryGetValue("user", out var user) || !form.TryGetValue("message", out var message)
				|| key.Length == 0 || user.Length == 0 || message.Length == 0)
				return StandInAnswer.Json("{\"error\":\"push_key, user and message are needed\"}", 400);
			lock (pushes) pushes.Add((key, user, message));
			return StandInAnswer.Json("{}");
		}
	}
}
