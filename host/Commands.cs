// The commands of the start: wait, press/move/release, tap, key, click, screen, quit.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lannodex.Host
{
	public class Commands
	{
		readonly TextWriter output;

		public Commands(TextWriter output) { this.output = output; }

		/// <summary>Runs one command line; false when the start should stop.</summary>
		public bool Run(string line)
		{
			var parts = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
			switch (parts[0])
			{
				case "wait": UnityPlayer.Run(Number(parts, 1)); break;
				case "press": Pointer(parts, true); break;
				case "move": Pointer(parts, null); break;
				case "release": Pointer(parts, false); break;
				case "tap": Pointer(parts, true); Pointer(parts, false); break;
				case "key":
					if (parts.Length < 2 || !Enum.TryParse(parts[1], true, out KeyCode key)) { output.WriteLine("key: unknown key"); break; }
					Input.FeedKey(key);
					UnityPlayer.Frame();
					break;
				case "click": Click(string.Join(" ", parts.Skip(1))); break;
				case "screen": ScreenReport.Print(output); break;
				case "pause": UnityPlayer.SendApplicationMessage("OnApplicationPause", true); UnityPlayer.Frame(); break;
				case "resume": UnityPlayer.SendApplicationMessage("OnApplicationPause", false); UnityPlayer.Frame(); break;
				case "quit": return false;
				default: output.WriteLine("unknown command: " + parts[0]); break;
			}
			return !Application.quitRequested;
		}

		static float Number(string[] parts, int i) =>
			parts.Length > i && float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f;

		static void Pointer(string[] parts, bool? pressed)
		{
			Input.FeedMouse(new Vector2(Number(parts, 1), Number(parts, 2)), pressed);
			UnityPlayer.Frame();
		}

		/// <summary>
		/// Clicks the active object of that name (or path end, "Popup/Button"), on an open popup first, the last opened
		/// first, as a touch on the screen would reach the object in front: while the popups' dim shows (the PopupService
		/// keeps it first under its attach point, behind the popups), only the popups and canvases drawn over it are reached.
		/// </summary>
		public bool Click(string name)
		{
			var targets = UnityPlayer.Objects().Where(g => g.activeInHierarchy && ScreenReport.Matches(g, name) && ScreenReport.IsShown(g)).Reverse().ToArray();
			var target = targets.OrderByDescending(g => ScreenReport.OpenPopupOf(g) != null)
				.FirstOrDefault(g => g.GetComponent<IPointerClickHandler>() != null || g.GetComponent<IPointerDownHandler>() != null) ?? targets.FirstOrDefault();
			if (target == null)
			{
				output.WriteLine("click: no active object named '" + name + "'");
				return false;
			}
			var popups = UnityEngine.Object.FindObjectOfType<QuameVio.BubbleShooter.PopupService>()?.attachPoint;
			var dim = popups != null && popups.childCount > 0 ? popups.GetChild(0).GetComponent<Canvas>() : null;
			var canvas = target.GetComponentInParent<Canvas>();
			if (dim != null && dim.gameObject.activeInHierarchy && !(canvas != null && canvas.sortingOrder > dim.sortingOrder) && !target.transform.IsChildOf(popups))
			{
				output.WriteLine("click: '" + name + "' is behind an open popup");
				return false;
			}
			EventSystem.Click(target);
			UnityPlayer.Frame();
			return true;
		}
	}
}
