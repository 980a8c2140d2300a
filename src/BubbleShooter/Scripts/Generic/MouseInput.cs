using UnityEngine;

namespace QuameVio.BubbleShooter
{
	/// <summary>
	/// If you have phone that supports multitouches, you have to track touchCount.
	/// For this purpose there is second method for it: GetMouse(out Vector3 mouseInWorldSpace, out bool mouseUp, out bool mouseDown, out int touchCount);
	/// </summary>
	public static class MouseInput
	{
		public static void GetMouse(out Vector3 mouseInWorldSpace, out bool mouseUp, out bool mouseDown, out int touchCount)
		{
			GetMouse(out mouseInWorldSpace, out mouseUp, out mouseDown);
			touchCount = Input.touchCount;
		}

		public static void GetMouse(out Vector3 mouseInWorldSpace, out bool mouseUp, out bool mouseDown)
		{
			// These defaults, zero and false, are what callers get when there is no main camera or
			// no input.
			mouseInWorldSpace = Vector3.zero;
			mouseUp = mouseDown = false;

			if (!Camera.main)
				return;

			// A detected mouse takes priority. Touches are read only when no mouse is present.
			if (Input.mousePresent)
			{
				mouseInWorldSpace = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				// mouseDown stays true on every frame the button is held, not just the press
				// frame.
				mouseDown = Input.GetMouseButton(0);
				mouseUp = Input.GetMouseButtonUp(0);
			}
			else if (Input.touchCount > 0)
			{
				// Only the first touch is used. Other fingers show up only through touchCount.
				Touch t = Input.GetTouch(0);
				mouseInWorldSpace = Camera.main.ScreenToWorldPoint(t.position);
				mouseDown = Input.touchCount > 0 && t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled;
				mouseUp = Input.touchCount > 0 && (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			}
		}

		public static bool GetMouseDown()
		{
			Vector3 mouseInWorldSpace;
			bool mouseUp, mouseDown;

			GetMouse(out mouseInWorldSpace, out mouseUp, out mouseDown);

			return mouseDown;
		}

		public static bool GetMouseUp()
		{
			Vector3 mouseInWorldSpace;
			bool mouseUp, mouseDown;

			GetMouse(out mouseInWorldSpace, out mouseUp, out mouseDown);

			return mouseUp;
		}
	}
}
