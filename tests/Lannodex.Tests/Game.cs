// Runs the program as the start does, for the tests: a fresh data folder, the scene asked for, and the start's
// commands; what the game logs and what `screen` prints are kept for the assertions.
using System;
using System.IO;
using Lannodex.Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lannodex.Tests
{
	public sealed class Game : IDisposable
	{
		readonly StringWriter log = new StringWriter();
		readonly Commands commands;
		public readonly string dataFolder = Path.Combine(Path.GetTempPath(), "lannodex-test-" + Guid.NewGuid().ToString("N"));

		public Game(string scene)
		{
			UnityPlayer.Reset();
			Directory.CreateDirectory(dataFolder);
			Environment.SetEnvironmentVariable("LANNODEX_DATA", dataFolder);
			Debug.output = log;
			commands = new Commands(log);
			Scenes.Start(scene);
		}

		/// <summary>Runs the start's commands, one a line.</summary>
		public Game Do(string script)
		{
			foreach (var line in script.Split('\n')) commands.Run(line);
			return this;
		}

		/// <summary>What the screen shows now.</summary>
		public string Screen()
		{
			var s = new StringWriter();
			ScreenReport.Print(s);
			return s.ToString();
		}

		public string Log => log.ToString();

		public void Dispose()
		{
			UnityPlayer.Reset();
			Debug.output = Console.Out;
			try { Directory.Delete(dataFolder, true); } catch (IOException) { }
		}
	}
}
