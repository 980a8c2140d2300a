// The renderer's stand-in: prints what the screen shows as text (the scene, then the texts of active objects).
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Lannodex.Host
{
	public static class ScreenReport
	{
		public static void Print(TextWriter output)
		{
			output.WriteLine("== screen: scene " + SceneManager.GetActiveScene().name);
			foreach (var go in UnityPlayer.Objects().Where(g => g.activeInHierarchy))
			{
				string text = go.GetComponent<Text>()?.text ?? go.GetComponent<TextMesh>()?.text;
				if (!string.IsNullOrEmpty(text)) output.WriteLine("  " + Path(go.transform) + ": " + text.Replace("\n", " / "));
			}
		}

		static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
	}
}
