// Stand-in for the content CDN behind src/PT_DraneBex/Downloads/Scripts/BaseDownloadManager.cs
// (https://content.example/games/lannodex/en-us/content/prod/TOC.json and the files it lists). It serves the files at
// the top of one folder: a GET of ".../TOC.json" (any path) answers the table of contents of the folder,
//   {"TOC": [{"CDNURL": "<the TOC's own address up to its last '/'><file name>", "lastModifiedOn": <Unix seconds of
//             the file's last write>}, ...]}
// and a GET of ".../<file name>" answers that file's bytes (404 when the folder has no such file). The folder is read
// on every request, so files put there later are listed at the next TOC.
using System;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Lannodex.Servers
{
	public static class ContentServer
	{
		/// <summary>The host the game's addresses name.</summary>
		public const string Host = "content.example";
		const string TocName = "TOC.json";

		static string folder;

		/// <summary>Starts the server on 127.0.0.1 serving contentFolder, points content.example at it
		/// (WWW.hostOverrides) and returns its base URL.</summary>
		public static string Start(string contentFolder)
		{
			folder = contentFolder;
			Directory.CreateDirectory(folder);
			return StandInHttpServer.Start(Host, Answer);
		}

		static StandInAnswer Answer(HttpListenerRequest request, string body)
		{
			var path = Uri.UnescapeDataString(request.Url.AbsolutePath);
			var name = path.Substring(path.LastIndexOf('/') + 1);
			if (request.HttpMethod != "GET" || name.Length == 0) return StandInAnswer.NotFound(path);

			if (name == TocName)
			{
				var directory = request.Url.GetLeftPart(UriPartial.Path);
				directory = directory.Substring(0, directory.LastIndexOf('/') + 1);
				var toc = new JArray(Directory.GetFiles(folder).Select(f => new FileInfo(f)).Where(f => f.Name != TocName).OrderBy(f => f.Name, StringComparer.Ordinal)
					.Select(f => new JObject { ["CDNURL"] = directory + f.Name, ["lastModifiedOn"] = new DateTimeOffset(f.LastWriteTimeUtc).ToUnixTimeSeconds() }));
				return StandInAnswer.Json(new JObject { ["TOC"] = toc }.ToString(Newtonsoft.Json.Formatting.None));
			}

			var file = Path.Combine(folder, name);
			return File.Exists(file) ? StandInAnswer.Bytes(File.ReadAllBytes(file), "application/octet-stream") : StandInAnswer.NotFound(path);
		}
	}
}
