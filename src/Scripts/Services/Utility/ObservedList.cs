using System.Collections.Generic;

namespace QuameVio.BubbleShooter
{
	/// <summary>A list the level editor edits in place (the level's starting bubbles).</summary>
	public class ObservedList<T> : List<T>
	{
	}
}
