/*
 * Gives colored bubbles their matching and random-color behavior. Activation flood-fills
 * same-colored poppable neighbors. When the group has three or more members, it schedules each to
 * pop with a delay that grows with its step count from the activated bubble. A randomizable bubble
 * draws its color from the assigned ColorRandomizer in Randomize, or in Normalize is set to mask 0
 * and labeled with its random type. Load and GetSaveData carry the color and random settings
 * across saves under matching keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	public class ColoredBubbleBase : BaseBubble, IRandomizable
	{
		#region Properties

		public ColorRandomizer colorRandomizer {get; set;}

		public virtual bool isLayer {
			get {return false;}
		}

		public override BubbleColorMask bubbleColorMask
		{
			get {
				return base.bubbleColorMask;
			}
			set {
				// Any color assignment, random or loaded, clears the random-type label.
				base.bubbleColorMask = value;
				if (randomBubbleText) {
				randomBubbleText.text = string.Empty;
				}
			}
		}

		public bool isRandomizable {
			get {return m_isRandomizable;}
			set {m_isRandomizable = value;}
		}
		[SerializeField] private bool m_isRandomizable;

		[SerializeField] private TextMesh randomBubbleText;

		public RandomType randomType {get; set;}

		public bool isRandomComplement  {get; set;}
		public RandomComplementMethod randomComplementMethod  {get; set;}

		#endregion

		public virtual void Randomize()
		{
			if (!isRandomizable) return;

			// Plain random color unless complementary; notOnce uses the complement cached by the
			// randomizer, and the other method draws a fresh one.
			if (!isRandomComplement) {
				bubbleColorMask = colorRandomizer.GetRandomColor();
			} else if (randomComplementMethod == RandomComplementMethod.notOnce) {
				bubbleColorMask = colorRandomizer.GetRandomComplementOnce();
			} else {
				bubbleColorMask = colorRandomizer.GetRandomComplementEach();
			}

			HandleOnScreenEnter();

			randomBubbleText.text = string.Empty;
		}

		public virtual void Normalize()
		{
			if (!isRandomizable) return;

			// Clears the color to mask 0 and shows a label naming the randomizer's type instead.
			bubbleColorMask = (BubbleColorMask)0;
			var debugString = colorRandomizer.randomType.ToString().ToUpper();
			if (isRandomComplement) {
				// For complement bubbles the label's first letter becomes 'O' for notOnce or 'E'
				// otherwise, keeping the rest of the uppercased type name.
				debugString = (randomComplementMethod == RandomComplementMethod.notOnce ? 'O' : 'E') + debugString.Substring(1, debugString.Length - 1);
			}
			if (randomBubbleText == null) {
				Debug.LogError("Cannot find randomBubbleText on " + debugString);
				return;
			}
			randomBubbleText.text = debugString;
		}

		public override void Activate()
		{
			var connectedBubbles = GetConnectedBubblesWithSameColor(this);

			// The count includes the activated bubble at distance 0, so it and two same-colored
			// neighbors are enough. Then distance 1 pops after 0.1 s and distance 2 after 0.2 s.
			if (connectedBubbles.Count >= 3) {
				var delayPerPop = 0.1f;
				var delayBeforePop = 0f;
				foreach (var keyValuePair in connectedBubbles) {
					var bubbleDistance = keyValuePair.bubble;
					bubbleDistance.SchedulePop(delayBeforePop + (delayPerPop * keyValuePair.distance), false);
				}
			}

			base.Activate();
		}

		/// <summary>
		/// Breadth-first search from firstBubble over layer 0, returning each reached bubble with
		/// its step count. The start comes first at distance 0, and the list is empty when the
		/// start has no color or can't be popped.
		/// </summary>
		private List<BubbleDistance> GetConnectedBubblesWithSameColor(IBubble firstBubble)
		{
			var result = new List<BubbleDistance>();
			var visitedBubbles = new HashSet<IBubble>();
			var bubblesToVisit = new List<BubbleDistance>();
			// Mirrors bubblesToVisit as plain bubbles so a queued neighbor can be found without
			// comparing distances.
			var bubblesToVisitAsPure = new List<IBubble>();

			// Bail if we are trying to pop an invisibible bubble.
			if (!firstBubble.bubbleColorMask.HasColor()) {
				return result;
			}

			// Bail if we are trying to pop a mushroom.
			if (!firstBubble.isPoppable) {
				return result;
			}

			bubblesToVisit.Add(new BubbleDistance(firstBubble, 0));
			bubblesToVisitAsPure.Add(firstBubble);

			var neighborIndices = new GridPosition[] {new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition()};

			while (bubblesToVisit.Count > 0) {
				var nextBubble = bubblesToVisit[0];
				result.Add(nextBubble);
				visitedBubbles.Add(nextBubble.bubble);
				bubblesToVisit.RemoveAt(0);
				bubblesToVisitAsPure.RemoveAt(0);

				board.GetNeighborIndices(nextBubble.bubble.col, nextBubble.bubble.row, neighborIndices);
				foreach (var neighbor in neighborIndices) {
					if (!board.IsValidGridPosition(neighbor)) {
						continue;
					}

					// Each neighbor is matched against the color of the bubble it was reached
					// from, not the first bubble's.
					var neighborBubble = board.GetCell(neighbor.col, neighbor.row, 0);

					// Neighbor cell may be empty.
					if (neighborBubble == null) {
						continue;
					}

					// Bail if the neighbor is a type of bubble we can't pop.
					if (!neighborBubble.isPoppable) {
						continue;
					}

					// Ignore if same bubble or already queued for visit.
					if (visitedBubbles.Contains(neighborBubble) || bubblesToVisitAsPure.Contains(neighborBubble)) {
						continue;
					}

					// Neighbor may have already been scheduled to pop by launching into something.
					if (neighborBubble.isScheduledToPop) {
						continue;
					}

					// Check if the neighbor is the same color as the bubble we are popping.
					if (!neighborBubble.bubbleColorMask.IsColor(nextBubble.bubble.bubbleColorMask)) {
						continue;
					}

					// If we haven't handled this bubble yet, then queue it up for handling.
					bubblesToVisit.Add(new BubbleDistance(neighborBubble, nextBubble.distance + 1));
					bubblesToVisitAsPure.Add(neighborBubble);
				}
			}

			return result;
		}

		public override void Load(Dictionary<string, object> saveData)
		{
			base.Load(saveData);
			// Enum fields go through Convert.ToInt32 so any boxed integer type read back from the
			// save converts; the bool fields must come back as real bools for the casts to
			// succeed.
			bubbleColorMask        = (BubbleColorMask)Convert.ToInt32(saveData["colorMask"]);
			isRandomizable         = (bool)           saveData["isRandomizable"];
			randomType             = (RandomType)     Convert.ToInt32(saveData["randomType"]);
			isRandomComplement     = (bool)           saveData["isRandomComplement"];
			randomComplementMethod = (RandomComplementMethod) Convert.ToInt32(saveData["randomComplementMethod"]);
		}

		public override Dictionary<string, object> GetSaveData()
		{
			var result = base.GetSaveData();
			// Keys must match the ones Load reads; enums are stored as their enum values.
			result.Add("colorMask",                bubbleColorMask);
			result.Add("isRandomizable",           isRandomizable);
			result.Add("randomType",               randomType);
			result.Add("isRandomComplement",       isRandomComplement);
			result.Add("randomComplementMethod",   randomComplementMethod);
			return result;
		}

		public override void OnSpawn()
		{
			// Clears the randomizer before base spawning, so a reused bubble must be given one
			// again before Randomize or Normalize, which both read it.
			colorRandomizer = null;
			base.OnSpawn();
		}
	}

	/// <summary>
	/// Pairs a bubble with its breadth-first step count from the activated bubble, which sets its
	/// pop delay.
	/// </summary>
	public struct BubbleDistance
	{
		public BubbleDistance(IBubble bubble, int distance)
		{
			this.bubble   = bubble;
			this.distance = distance;
		}

		public IBubble bubble;
		public int     distance;
	}

}
