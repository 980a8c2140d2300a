/*
 * Older level data layout: row count, bubble placements, color randomizers and weights, starting
 * bubbles, a bubble count and three star score thresholds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter {
	public interface IOldLevelData {
		/// <summary>
		/// The bubble count and each star score have their own change event carrying an int,
		/// matching the four settable int values below.
		/// </summary>
		event Action<int> BubbleCountChangedEvent;
		event Action<int> StarScore1ChangedEvent;
		event Action<int> StarScore2ChangedEvent;
		event Action<int> StarScore3ChangedEvent;

		string version { get; }
		int rowCount { get; set; }
		List<OldBubbleTypeBubbleDataPair> bubbles { get; set; }
		ColorRandomizer[] colorRandomizers { get; set; }
		int bubbleCount { get; set; }
		ObservedList<BubbleColorMask> startingBubbles { get; }
		ColorWeightPair[] colorWeights { get; }

		int starScore1 { get; set; }
		int starScore2 { get; set; }
		int starScore3 { get; set; }
	} // IOldLevelData interface
} // QuameVio.BubbleShooter namespace
