using System;

namespace QuameVio.BubbleShooter {
	/// <summary>The hearts (lives) kept in the player's data.</summary>
	public interface IHeart {
		int hearts { get; set; }
		int extraHearts { get; set; }
		DateTimeOffset heartReplenishStartTime { get; set; }
		DateTimeOffset unlimitedHeartEndTime { get; set; }
	} // IHeart interface
} // QuameVio.BubbleShooter namespace
