/*
 * A level's data: rows, typed bubbles, colour randomizers and weights, bubble count, starting
 * colours and three star scores, with an int event for the bubble count and for each star score.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter {
	public interface ILevelData {
		event Action<int> BubbleCountChangedEvent;
		event Action<int> StarScore1ChangedEvent;
		event Action<int> StarScore2ChangedEvent;
		event Action<int> StarScore3ChangedEvent;

		string version { get; }
		int rowCount { get; set; }
		List<BubbleTypeBubbleDataPair> bubbles { get; set; }
		ColorRandomizer[] colorRandomizers { get; set; }
		int bubbleCount { get; set; }
		/// <summary>
		/// Get-only: callers change this list in place rather than replacing it.
		/// </summary>
		ObservedList<BubbleColorMask> startingBubbles { get; }
		ColorWeightPair[] colorWeights { get; }

		int starScore1 { get; set; }
		int starScore2 { get; set; }
		int starScore3 { get; set; }
	} // ILevelData interface
} // QuameVio.BubbleShooter namespace
