// The start: does what the Unity player would do. It registers the scenes, loads the one asked for, runs the
// frame loop and feeds input from commands read one a line (standard input, or the file given with --script).
using System;
using System.IO;

namespace Lannodex.Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string scene = null, script = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--script" && i + 1 < args.Length) script = args[++i];
				// A deep link the publisher layer would have saved (Swrve in-app message actions) for the collection to process.
				else if (args[i] == "--deeplink" && i + 1 < args.Length) Sony.Deeplinks.savedDeeplink = args[++i];
				else if (args[i].StartsWith("--") && i + 1 < args.Length) LevelConfiguration.Set(args[i].Substring(2), args[++i]);
				else if (scene == null) scene = args[i];
			}
			if (scene == null)
			{
				Console.Error.WriteLine("usage: dotnet run --project host -- <Scene> [--script FILE] [--level N] [--testing FILE] [--endless N] [--deeplink LINK]");
				Console.Error.WriteLine("scenes: " + string.Join(", ", Scenes.Names));
				return 2;
			}
			if (Array.IndexOf(Scenes.Names, scene) < 0)
			{
				Console.Error.WriteLine("unknown scene '" + scene + "'; scenes: " + string.Join(", ", Scenes.Names));
				return 2;
			}
			// The cloud save's stand-in server (LannodexDynamoDB's address points at it), keeping its records in the data folder.
			Lannodex.Servers.CloudSaveServer.Start(Path.Combine(UnityEngine.Application.persistentDataPath, "cloudsave"));
			// The content CDN's (serving the data folder's cdn/) and Swrve's push API's stand-ins.
			Lannodex.Servers.ContentServer.Start(Path.Combine(UnityEngine.Application.persistentDataPath, "cdn"));
			Lannodex.Servers.SwrvePushServer.Start();
			Scenes.Start(scene);
			using (TextReader input = script != null ? new StreamReader(script) : Console.In)
			{
				var commands = new Commands(Console.Out);
				string line;
				while ((line = input.ReadLine()) != null)
					if (!commands.Run(line)) break;
			}
			return 0;
		}
	}
}
