/*
 * Splits a level's rows into segments of ten and plays them one at a time on a board resized to
 * ten rows. Load builds each bubble from pooled prefabs, hides it and files it under a segment,
 * then shows the first; LoadNextSegment runs NextSegmentSequence as a coroutine before showing the
 * next. The game is won when the board is empty on the last segment and lost when no bubbles
 * remain in the queue.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using QuameVio.Lannodex;

namespace QuameVio.BubbleShooter {
	public class SegmentedBubbleShooter : LannodexBubbleShooter, ICollectionBubbleShooter, ISuperBubbleShooter {

		public event Action SegmentLoadedEvent;

		public const int segmentRowCount = 10;

		int currentSegmentIndex;
		int segmentCount;

		Dictionary<int, List<IBubble>> segments;

		#region BubbleShooter

		protected override void Initialize() {
			base.Initialize();
			// -1 means no segment is shown yet; the first NextSegment call moves it to 0.
			currentSegmentIndex = -1;
		}

		public override void Load(ILevelData levelData, int levelIndex, bool testing) {
			bubbleQueue.SetStartingBubbles(levelData.startingBubbles);
			bubbleQueue.SetBubbleWeights(levelData.colorWeights);

			// A/B bubble count for level index plus one, or null without an ABTesting instance.
			var abBubbleCount = Lannodex.ABTesting.Instance == null ? default(int?) : Lannodex.ABTesting.Instance.GetBubbles(levelIndex + 1);
			// The level data's count is used when testing or when no A/B value exists.
			bubbleQueue.bubbleCount = (!abBubbleCount.HasValue || testing) ? levelData.bubbleCount : abBubbleCount.Value;

			colorRandomizers = new Dictionary<RandomType, ColorRandomizer>();
			if (levelData.colorRandomizers != null) {
				for (int i = 0; i < levelData.colorRandomizers.Length; i++) {
					// Add throws if two randomizers share a randomType.
					colorRandomizers.Add(levelData.colorRandomizers[i].randomType, levelData.colorRandomizers[i]);
				}
			}

			// change 1 set of bubbles into different sets of segmented grids

			// ex. 100 bubbles, 30 rows, 10 columns
			segmentCount = Mathf.CeilToInt((float)levelData.rowCount / (float)segmentRowCount); // ex. 30 rows / 10 = 3 segments
			segments = new Dictionary<int, List<IBubble>>();

			// setup segments
			for (int i = 0; i < segmentCount; i++) {
				segments.Add(i, new List<IBubble>());
			}
			
			board.Clear();
			// The board holds one segment's rows at a time.
			board.Resize(board.colCount, segmentRowCount);

			// create prefabs and bin into segments			
			if (levelData.bubbles != null) {
				foreach (BubbleTypeBubbleDataPair instancedBubble in levelData.bubbles) {

					var bubbleType = instancedBubble.bubbleType;
					var bubblePrefab = bubbleDatabase.GetBubblePrefab(bubbleType);
					var bubbleObject = PoolManager.GetInstance(bubblePrefab);
					var bubble = bubbleObject.GetComponent<IBubble>();
					bubble.board = board;
					bubble.bubbleType = bubbleType;
					bubble.Load(instancedBubble.bubbleData);
					bubble.gameObject.SetActive(false);
					
					var coloredBubble = bubble as ColoredBubble;
					if (coloredBubble != null && coloredBubble.isRandomizable && colorRandomizers.ContainsKey(coloredBubble.randomType)) {
						coloredBubble.colorRandomizer = colorRandomizers[coloredBubble.randomType];
						coloredBubble.Randomize();
					}

					// put bubbles into right segment
					var segmentIndex = ( segmentCount - 1 ) - ( bubble.row / segmentRowCount );
					var segment = segments[segmentIndex];
					bubble.row = bubble.row % segmentRowCount;
					segment.Add(bubble);

				}
			}

			// set up first segment
			NextSegment();

			// Read after the first segment is placed, so only its colors count.
			board.levelBubbleColors = board.GetBubbleColorsOnBoard();
			firstRowIndex = 0;

			var superLevelData = levelData as LannodexLevelData;
			var superBoard = board as MivilinBoard;

			super.LoadSuperStuff(superLevelData, superBoard);
			LoadCollectionStuff(superLevelData);

		}

		#endregion

		#region ICollectionBubbleShooter

		// only clear the segment
		public virtual bool IsSegmentClear() {
			return board.GetSize() <= 0;
		}

		#endregion

		public bool LoadNextSegment() {
			// On the last segment nothing starts and false is returned.
			if (segments.ContainsKey(currentSegmentIndex + 1) == false) {
				return false;
			}

			StartCoroutine(NextSegmentRoutine());

			return true;
		}

		IEnumerator NextSegmentRoutine() {
			// The next segment appears only after the sequence coroutine completes.
			yield return StartCoroutine(NextSegmentSequence());
			NextSegment();
		}

		void NextSegment() {
			currentSegmentIndex++;

			// Past the last segment the lookup throws; LoadNextSegment checks before this runs.
			var segment = segments[currentSegmentIndex];
			foreach (var bubble in segment) {
				bubble.gameObject.SetActive(true);
				board.SetCell(bubble.col, bubble.row, bubble, bubble.layer);
			}

			// Rows were reduced modulo ten in Load, so each segment starts at row 0.
			firstRowIndex = 0;

			if (SegmentLoadedEvent != null) {
				SegmentLoadedEvent();
			}
		}


		#region Segment Logic

		protected virtual IEnumerator NextSegmentSequence() {
			// Drops the board's bubbles and waits one frame; subclasses can override it.
			DropAllBubbles();
			yield return null;
		}


		#endregion
		
		#region game win/lose
		
		public override bool IsGameWon() {
			//if segment is clear and it was last one
			if (IsSegmentClear() && currentSegmentIndex == segmentCount - 1) {
				return true;
			}
			
			return false;
		}

		public override bool IsGameLost() {
			return bubbleQueue.bubbleCount == 0;
		}
		#endregion

	}

	public class SegmentedBubbleShooterAction : BubbleShooterAction {

		/// <summary>
		/// Null when the owner's shooter is not a SegmentedBubbleShooter.
		/// </summary>
		protected SegmentedBubbleShooter segmentedBubbleShooter {
			get {
				return bubbleShooter as SegmentedBubbleShooter;
			}
		}

	}

}
