// Runs the program as the start does, for the tests: the start's own executable, a fresh data folder, the scene
// asked for with its options, and the start's commands; what it prints (the game's log and `screen`) is returned.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Lannodex.Tests
{
	public sealed class Game : IDisposable
	{
		public readonly string data = Path.Combine(Path.GetTempPath(), "lannodex-test-" + Guid.NewGuid().ToString("N"));
		static readonly string program = Path.Combine(AppContext.BaseDirectory, "Host.dll");

		public Game() { Directory.CreateDirectory(data); }

		/// <summary>Starts the scene, runs the commands (one a line) and returns everything the start printed.</summary>
		public string Run(string scene, string commands, params string[] options)
		{
			string script = Path.Combine(data, "script.txt");
			// Commands are split on every ';', so no single command may contain one. The added
			// quit makes the program exit after the script instead of waiting for input.
			File.WriteAllText(script, commands.Replace(";", "\n") + "\nquit\n");
			var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
			foreach (var a in new[] { program, scene }.Concat(options).Concat(new[] { "--script", script })) start.ArgumentList.Add(a);
			start.Environment["LANNODEX_DATA"] = data;
			using (var p = Process.Start(start))
			{
				// Stderr is read in the background while stdout is read to its end; reading both
				// pipes one after the other could block once the unread pipe fills.
				var err = p.StandardError.ReadToEndAsync();
				string output = p.StandardOutput.ReadToEnd();
				// A run that has not exited within 120 s is killed and reported by its scene name.
				if (!p.WaitForExit(120000)) { p.Kill(); throw new TimeoutException(scene); }
				// Stderr is appended after all of stdout, so the order between the two streams is
				// lost.
				return output + err.Result;
			}
		}

		/// <summary>What the last `screen` of a run printed.</summary>
		public static string LastScreen(string output) => output.Substring(output.LastIndexOf("== screen", StringComparison.Ordinal));

		/// <summary>The screen point (pixels) of a board cell, from the geometry `screen` prints.</summary>
		public static string Cell(string screen, int col, int row)
		{
			var m = Regex.Match(screen, @"cell \(0,0\) on screen at ([-\d.]+) ([-\d.]+); a column is ([-\d.]+) px, two rows are ([-\d.]+) px");
			float F(int i) => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture);
			// Odd rows sit half a column to the right, and the printed step covers two rows. With
			// the editor's board, cell (1,1) is x = 31.8 + 65.6 × 1.5 = 130.2 → "130" and y =
			// 1168.4 − 113.7 / 2 = 1111.55 → "1112". If the geometry line is absent, the empty
			// group makes float.Parse throw.
			float x = F(1) + F(3) * (col + (row % 2) * 0.5f), y = F(2) + F(4) * row / 2f;
			return x.ToString("F0", CultureInfo.InvariantCulture) + " " + y.ToString("F0", CultureInfo.InvariantCulture);
		}

		/// <summary>The commands of a shot at a screen point: touch, aim, lift, then time for the bubble to land.</summary>
		public static string Shot(string point) => "press " + point + ";move " + point + ";release " + point + ";wait 3";

		/// <summary>The row of the board as `screen` shows it ("r r b . ...").</summary>
		public static string Row(string screen, int row)
		{
			var m = Regex.Match(screen, @"  row " + row + @":(.*)");
			// A row that `screen` did not print gives "", which E2 relies on for the two inserted
			// rows.
			return m.Success ? m.Groups[1].Value.Trim() : "";
		}

		/// <summary>
		/// Puts a level of the test's own into the program's level folder (Lannodex/Resources/LevelData/Test/NAME), to be played
		/// with the options "--testing", "Test/NAME" (the test game, as the level editor's Test does).
		/// </summary>
		public static void PutTestLevel(string name, string json)
		{
			// The folder is the build output shared by every test and never cleaned, so each test
			// level needs a name of its own.
			string folder = Path.Combine(AppContext.BaseDirectory, "Lannodex", "Resources", "LevelData", "Test");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, name + ".json"), json);
		}

		/// <summary>The player's save after the run.</summary>
		public JObject Save() => JObject.Parse(File.ReadAllText(Path.Combine(data, "save_local.json")));

		/// <summary>Changes the player's save before a run.</summary>
		public void EditSave(Action<JObject> edit)
		{
			// Save reads save_local.json, so an earlier run must have written it; Player runs
			// level 4 once for this.
			var save = Save();
			edit(save);
			File.WriteAllText(Path.Combine(data, "save_local.json"), save.ToString());
		}

		public void Dispose()
		{
			// Files still held open leave the folder behind rather than failing the test.
			try { Directory.Delete(data, true); } catch (IOException) { }
		}
	}
}
