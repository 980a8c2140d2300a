// Stand-in for UnityEngine's WWW (real HTTP, and file://, on a background task; a coroutine that yields it waits until it is
// done) and for the UnityEngine.Networking and UnityEngine.Sprites namespaces that the game imports. WWW.hostOverrides points
// a fixed host of the game's addresses at a stand-in server (from LANNODEX_HOSTS, "host=baseUrl;host=baseUrl", or set by a start).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		/// <summary>Host -> base URL ("http://127.0.0.1:5001") that every request to that host goes to instead.</summary>
		public static readonly Dictionary<string, string> hostOverrides = ReadHostOverrides(Environment.GetEnvironmentVariable("LANNODEX_HOSTS"));
		static readonly List<Task> pending = new List<Task>();
		readonly Task task;
		byte[] body;
		string failure;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			url = Remap(url);
			task = Task.Run(async () =>
			{
				try
				{
					if (url.StartsWith("file://")) { body = File.ReadAllBytes(url.Substring(7)); return; }
					var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
					if (postData != null) request.Content = new ByteArrayContent(postData);
					if (headers != null)
						foreach (var h in headers)
							if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
					using (var response = await client.SendAsync(request))
					{
						body = await response.Content.ReadAsByteArrayAsync();
						if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				catch (Exception e) { failure = e.Message; body = new byte[0]; }
			});
			lock (pending) pending.Add(task);
		}

		public string url { get; }
		public bool isDone => task.IsCompleted;
		public override bool keepWaiting => !isDone;
		public float progress => isDone ? 1f : 0f;
		public ThreadPriority threadPriority { get; set; } = ThreadPriority.Normal;
		public string error => isDone ? failure : null;
		public byte[] bytes => isDone ? body : new byte[0];
		public string text => isDone && body != null ? System.Text.Encoding.UTF8.GetString(body) : "";
		public AudioClip audioClip => isDone && failure == null ? new AudioClip { name = Path.GetFileNameWithoutExtension(url) } : null;
		public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
		public void Dispose() { }

		/// <summary>
		/// The player's frame waits (real time, up to a limit) for the answers in flight, so that an answer arrives in
		/// the frame after its request on the game's clock, however fast the machine runs the frames.
		/// </summary>
		internal static void WaitForAnswers()
		{
			Task[] waiting;
			lock (pending) { waiting = pending.ToArray(); pending.Clear(); }
			if (waiting.Length > 0) Task.WaitAll(waiting, TimeSpan.FromSeconds(35));
		}

		static Dictionary<string, string> ReadHostOverrides(string setting)
		{
			var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (var pair in (setting ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
			{
				var eq = pair.IndexOf('=');
				if (eq > 0) map[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
			}
			return map;
		}

		static string Remap(string url)
		{
			string target;
			if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || uri.IsFile || !hostOverrides.TryGetValue(uri.Host, out target)) return url;
			return target.TrimEnd('/') + uri.PathAndQuery;
		}

		/// <summary>Escapes a string for a URL as Unity does (spaces become '+').</summary>
		public static string EscapeURL(string s) => Uri.EscapeDataString(s).Replace("%20", "+");
		public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s.Replace("+", " "));
	}
}

namespace UnityEngine.Networking
{
	// The game imports this namespace (BaseFacebookService) without using a type of it.
	internal static class NamespaceHolder
	{
	}
}

namespace UnityEngine.Sprites
{
	// The game imports this namespace (PlacematNpc) without using a type of it.
	internal static class NamespaceHolder
	{
	}
}
