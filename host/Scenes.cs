// The scenes the start knows. Each is a description in host/Scenes/<Scene>.json of what its Unity scene held: the
// GameObjects with the components of src/ (or a prefab of src/Resources), and only the references and values the
// jobs need; the rest comes from the placeholders.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Lannodex.Host
{
	public static class Scenes
	{
		static readonly string folder = Path.Combine(AppContext.BaseDirectory, "Scenes");

		public static string[] Names => Directory.GetFiles(folder, "*.json").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToArray();

		/// <summary>Registers the scenes and starts the player on the first one.</summary>
		public static void Start(string scene)
		{
			foreach (var name in Names)
			{
				string file = Path.Combine(folder, name + ".json");
				SceneManager.Register(name, () => Resources.BuildScene(JObject.Parse(File.ReadAllText(file))));
			}
			UnityPlayer.Start(scene, typeof(LogIt).Assembly);
			UnityPlayer.Frame();
		}
	}
}
