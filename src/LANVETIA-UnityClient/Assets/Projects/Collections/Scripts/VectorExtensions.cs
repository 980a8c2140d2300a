using UnityEngine;

namespace QuameVio.Lannodex
{
	public static class VectorExtensions
	{
		/// <summary>True when a component of the vector is not a number.</summary>
		public static bool HasNaN(this Vector2 v)
		{
			return float.IsNaN(v.x) || float.IsNaN(v.y);
		}
	}
}
