/*
 * Marked Obsolete, so the compiler warns wherever this enum is still referenced. Values are set
 * explicitly from 0 to 17, so a stored number keeps mapping to the same name.
 */
using System;

namespace QuameVio.BubbleShooter.Obsolete {
	[Obsolete]
	public enum BubbleType {
		undefined				= 0,
		normal					= 1,
		food					= 2,
		steel					= 3,
		wildcard				= 4,
		anchor					= 5,
		rainbow					= 6,
		catNip					= 7,
		kittyLitter				= 8,
		yarnBall				= 9,
		catScratch				= 10,
		retractableSpike		= 11,
		morph					= 12,
		racoon					= 13,
		fireball				= 14,
		movingSteel				= 15,
		vanishing				= 16,
		ingredient				= 17
	}
} // QuameVio.BubbleShooter.Obsolete namespace
