// The renderer's stand-in: prints what the screen shows as text: the scene, the open popups with their texts and
// buttons, the board (each cell: bubble colour and type), the queue, and the other texts on screen (the HUD).
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Lannodex.Host
{
	/// <summary>
	/// Print and the helpers below it share one idea of visibility with the host's click command:
	/// IsShown hides anything under a closed AnimatorPopup, OpenPopupOf ties an object to its
	/// nearest open popup, and Matches and Path name objects by their place in the hierarchy.
	/// </summary>
	public static class ScreenReport
	{
		/// <summary>
		/// Output comes in a fixed order: the scene, each open popup with the objects that belong
		/// to it, the board and queue, then music, background, boss and mivilin lines, and last
		/// every other shown object (the HUD).
		/// </summary>
		public static void Print(TextWriter output)
		{
			output.WriteLine("== screen: scene " + SceneManager.GetActiveScene().name);
			// Taken once, in UnityPlayer.Objects order, so the popup sections and the closing HUD
			// section list objects in the same order.
			var shown = UnityPlayer.Objects().Where(g => g.activeInHierarchy && IsShown(g)).ToArray();
			foreach (var popup in shown.Select(g => g.GetComponent<AnimatorPopup>()).Where(p => p != null && p.isOn && IsShownPopup(p)))
			{
				output.WriteLine("popup " + popup.name + " (" + popup.GetType().Name + ")");
				// The nearest open popup decides where an object is listed, so an object inside a
				// nested open popup goes under that inner popup, never under both.
				foreach (var g in shown.Where(g => OpenPopupOf(g) == popup))
					Describe(g, output, "  ", popup.transform);
			}
			PrintBoard(output);
			var audio = Object.FindObjectOfType<AudioManager>();
			if (audio != null && audio.GetActiveBackgroundMusic() != null) output.WriteLine("music: " + audio.GetActiveBackgroundMusic().name);
			var background = Object.FindObjectOfType<QuameVio.Lannodex.LocationBackgroundSetter>()?.GetComponent<SpriteRenderer>();
			if (background != null && background.sprite != null) output.WriteLine("background: " + background.sprite.name);
			var boss = Object.FindObjectOfType<BossAnimationController>()?.GetComponentInChildren<Animator>(true);
			// GetComponentInChildren with true also finds an inactive Animator, so a hidden boss
			// is still reported, with "; hidden".
			if (boss != null) output.WriteLine("boss animations: " + string.Join(" ", boss.triggers) + (boss.gameObject.activeSelf ? "; shown" : "; hidden") + "; WhichIdle " + boss.GetInteger("WhichIdle"));
			var mivilin = Object.FindObjectOfType<QuameVio.Lannodex.MivilinBoard>()?.mivilinAnim;
			if (mivilin != null) output.WriteLine("mivilin animations: " + string.Join(" ", mivilin.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.played));
			// With a null root, paths run from the top of the hierarchy, and Describe leaves out
			// buttons and toggles, so this section lists only texts and meters.
			foreach (var g in shown.Where(g => OpenPopupOf(g) == null))
				Describe(g, output, "", null);
		}

		static void Describe(GameObject g, TextWriter output, string indent, Transform root)
		{
			// Text comes first and TextMesh only when there is no Text; newlines become " / " so
			// that "Level\n5" prints as "Level / 5" on one line.
			string text = g.GetComponent<Text>()?.text ?? g.GetComponent<TextMesh>()?.text;
			if (!string.IsNullOrEmpty(text)) output.WriteLine(indent + "text " + Path(g.transform, root) + ": " + text.Replace("\n", " / "));
			var button = g.GetComponent<Button>();
			if (button != null && root != null) output.WriteLine(indent + "button " + Path(g.transform, root) + (button.interactable ? "" : " (disabled)"));
			var meter = g.GetComponent<UIImagerFillMeter>();
			// fillAmount runs from 0 to 1, so 0.456 prints as 46%.
			if (meter != null) output.WriteLine(indent + "meter " + Path(g.transform, root) + ": " + Mathf.RoundToInt(meter.fillAmount * 100) + "%");
			var toggle = g.GetComponent<Toggle>();
			if (toggle != null && root != null) output.WriteLine(indent + "toggle " + Path(g.transform, root) + ": " + (toggle.isOn ? "on" : "off"));
		}

		static void PrintBoard(TextWriter output)
		{
			var shooter = Object.FindObjectOfType<BubbleShooter>();
			// The shooter's own board is used first; a Board found in the scene is the fallback
			// when there is no shooter.
			var board = shooter != null ? shooter.board : Object.FindObjectOfType<Board>();
			if (board == null) return;
			output.WriteLine("board (" + board.colCount + " columns; colour letter, [type] when not a plain bubble):");
			if (Camera.main != null)
			{
				// Maps a cell through the bubble container's transform and the main camera into
				// screen pixels.
				Vector2 Cell(int c, int r) => Camera.main.WorldToScreenPoint(board.bubbleContainer.TransformPoint(board.GetPositionOnBoard(c, r)));
				// The row step is measured over two rows because odd rows are shifted half a
				// column; for example, cells (0,0) at 100 800 and (1,0) at 160 800 give a 60 px
				// column.
				Vector2 origin = Cell(0, 0), right = Cell(1, 0) - origin, down = Cell(0, 2) - origin;
				output.WriteLine(string.Format(CultureInfo.InvariantCulture, "  cell (0,0) on screen at {0:F1} {1:F1}; a column is {2:F1} px, two rows are {3:F1} px (odd rows are half a column right)",
					origin.x, origin.y, right.x, down.y));
			}
			// A row with no bubble at all is left out; an empty cell inside a printed row shows as
			// ".".
			for (int row = 0; row < board.rowCount; row++)
			{
				var line = new StringBuilder();
				bool any = false;
				for (int col = 0; col < board.colCount; col++)
				{
					var cells = board.GetCells(col, row);
					// When a cell holds several bubbles, only the last one in its list is shown.
					var bubble = cells != null && cells.Count > 0 ? cells[cells.Count - 1] : null;
					any |= bubble != null;
					line.Append(bubble == null ? " ." : " " + Code(bubble));
				}
				if (any) output.WriteLine("  row " + row + ":" + line);
			}
			var queue = shooter?.bubbleQueue;
			if (queue != null)
			{
				output.WriteLine("queue: " + string.Join(" ", queue.bubbles.Select(Code)) + " | bubbles left " + queue.bubbleCount);
				if (queue.activeBubble != null && Camera.main != null)
				{
					// Both positions go through the same camera mapping as the cells and are
					// printed rounded to whole pixels.
					Vector2 first = Camera.main.WorldToScreenPoint(queue.activeBubble.gameObject.transform.position), launcher = Camera.main.WorldToScreenPoint(queue.transform.position);
					output.WriteLine(string.Format(CultureInfo.InvariantCulture, "  the first on screen at {0:F0} {1:F0}; the launcher at {2:F0} {3:F0}", first.x, first.y, launcher.x, launcher.y));
				}
			}
		}

		/// <summary>A bubble as the screen shows it: its colour's letter, and its type id when it is not a plain bubble.</summary>
		public static string Code(IBubble bubble)
		{
			var mask = bubble.bubbleColorMask;
			// A zero mask prints "-", a mask with several colours prints "*", and otherwise the
			// first letter of the mask's name is used, so "Red" gives "R".
			string colour = mask == 0 ? "-" : mask.HasMultipleColors() ? "*" : mask.ToString().Substring(0, 1);
			// Type 1 is the plain bubble and prints the letter alone; the same colour with type 3
			// prints "R[3]".
			return bubble.bubbleType == 1 ? colour : colour + "[" + bubble.bubbleType + "]";
		}

		/// <summary>The popup an object belongs to, when that popup is open.</summary>
		public static AnimatorPopup OpenPopupOf(GameObject g)
		{
			// GetComponentInParent also checks g itself, so a popup object counts as belonging to
			// itself.
			var popup = g.GetComponentInParent<AnimatorPopup>();
			return popup != null && popup.isOn ? popup : null;
		}

		/// <summary>False for what sits in a popup that is closed (it is not on the screen).</summary>
		public static bool IsShown(GameObject g)
		{
			// Walks from g to the root, and any closed popup on the way hides g, even when a
			// nearer popup is open.
			for (var t = g.transform; t != null; t = t.parent)
			{
				var popup = t.GetComponent<AnimatorPopup>();
				if (popup != null && !popup.isOn) return false;
			}
			return true;
		}

		/// <summary>
		/// A popup at the top of the hierarchy counts as shown; any other popup is shown only when
		/// nothing above it is a closed popup.
		/// </summary>
		static bool IsShownPopup(AnimatorPopup popup) => popup.transform.parent == null || IsShown(popup.transform.parent.gameObject);

		public static bool Matches(GameObject g, string name) => name.Contains("/") ? Path(g.transform, null).EndsWith(name) : g.name == name;

		/// <summary>
		/// The path stops below root and leaves root's name out, so Canvas/Popup/Button with root
		/// Canvas gives "Popup/Button".
		/// </summary>
		static string Path(Transform t, Transform root) => t.parent == null || t.parent == root ? t.name : Path(t.parent, root) + "/" + t.name;
	}
}
