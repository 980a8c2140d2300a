using System;
using System.Collections.Generic;

namespace QuameVio.BubbleShooter
{
	/// <summary>
	/// The colours of a bubble, one bit each; a mask can hold several (a pool of colours, a multi-coloured bubble).
	/// </summary>
	[Flags]
	public enum BubbleColorMask
	{
		none = 0,
		blue = 1,
		red = 2,
		green = 4,
		yellow = 8,
		purple = 16,
		teal = 32,
		ANY_COLOR = blue | red | green | yellow | purple | teal
	}

	public static class BubbleColorMaskExtensions
	{
		private static readonly BubbleColorMask[] s_colors =
		{
			BubbleColorMask.blue, BubbleColorMask.red, BubbleColorMask.green,
			BubbleColorMask.yellow, BubbleColorMask.purple, BubbleColorMask.teal
		};

		/// <summary>Every value a bubble can be given: none (random) and the six colours.</summary>
		public static IEnumerable<BubbleColorMask> GetValues()
		{
			yield return BubbleColorMask.none;
			foreach (BubbleColorMask color in s_colors)
			{
				yield return color;
			}
		}

		public static bool HasColor(this BubbleColorMask mask)
		{
			return (mask & BubbleColorMask.ANY_COLOR) != 0;
		}

		public static bool IsColor(this BubbleColorMask mask, BubbleColorMask color)
		{
			return (mask & color) != 0;
		}

		public static int GetLength(this BubbleColorMask mask)
		{
			int length = 0;
			foreach (BubbleColorMask color in s_colors)
			{
				if (mask.IsColor(color))
				{
					length++;
				}
			}
			return length;
		}

		public static bool HasMultipleColors(this BubbleColorMask mask)
		{
			return mask.GetLength() > 1;
		}

		public static BubbleColorMask RemoveColor(this BubbleColorMask mask, BubbleColorMask color)
		{
			return mask & ~color;
		}

		/// <summary>Each single colour set in the mask.</summary>
		public static IEnumerable<BubbleColorMask> GetEnumerable(this BubbleColorMask mask)
		{
			foreach (BubbleColorMask color in s_colors)
			{
				if (mask.IsColor(color))
				{
					yield return color;
				}
			}
		}
	}
}
