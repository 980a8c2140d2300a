/*
 * Holds a global set of permitted inputs as bit flags. The static constructor and Reset allow
 * every defined input. IsLocked reports an input as locked when none of its bits are allowed.
 */
using System;

namespace QuameVio.BubbleShooter
{
	public static class InputLocker
	{
		[Flags]
		public enum Inputs
		{
			NONE	= 0, 
			BOOST	= 1 << 0,   
			PAUSE	= 1 << 1,
			SHOOT	= 1 << 2, 
			SUPER	= 1 << 3,
			SWAP	= 1 << 4, 
			PLAY_LEVEL	= 1 << 5,
			OTHER	= 1 << 6, 
			BOOST1 = 1 << 7, 
			BOOST2 = 1 << 8, 
			BOOST3 = 1 << 9,
		}

		public static Inputs allowedInputs;

		static InputLocker()
		{
			Reset();
		}

		public static void Reset()
		{
			allowedInputs = Inputs.BOOST | Inputs.PAUSE | Inputs.SHOOT | Inputs.SUPER | Inputs.SWAP | Inputs.PLAY_LEVEL | Inputs.OTHER | Inputs.BOOST1 | Inputs.BOOST2 | Inputs.BOOST3;
		}

		public static bool IsLocked(Inputs input)
		{
			// For combined flags such as PAUSE|SHOOT, the result is locked only when both bits are
			// disallowed.
			return (allowedInputs & input) == Inputs.NONE;
		}
	}
}
