using UnityEngine;

/// <summary>Debug shapes drawn with Debug.DrawLine (seen in the editor only).</summary>
public static class DebugDraw
{
	public static void X(Vector2 position, Color color, float size = 0.1f)
	{
		Debug.DrawLine(position + new Vector2(-size, -size), position + new Vector2(size, size), color);
		Debug.DrawLine(position + new Vector2(-size, size), position + new Vector2(size, -size), color);
	}
}
