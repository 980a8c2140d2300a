/*
 * Drops bubbles no longer connected to support. Execute indexes each board cell by a
 * one-dimensional grid index, seeds a queue with anchor and first-row bubbles not scheduled to
 * pop, then walks neighbors breadth-first, marking every bubble it reaches as anchored. Any
 * unreached bubble not scheduled to pop gets Drop. The queue, index map and neighbor buffer are
 * reused between runs.
 */
using UnityEngine;
using System.Collections.Generic;

namespace QuameVio.BubbleShooter {
	public class DropUnanchoredBubblesCommand {

		class BubbleAnchor {

			public IBubble bubble;
			public bool isAnchored;
			public bool isVisited;
			public bool isAddedToQueue;

			public BubbleAnchor(IBubble bubble, bool isAnchored = false, bool isVisited = false, bool isAddedToQueue = false) {
				this.bubble = bubble;
				this.isAnchored = isAnchored;
				this.isVisited = isVisited;
				this.isAddedToQueue = isAddedToQueue;
			}

			/// <summary>
			/// A neighbor joins the queue once only, and never when dropped, popped or scheduled to
			/// pop, so such bubbles pass no support on.
			/// </summary>
			public bool ShouldAddToQueue() {
				return isAddedToQueue == false &&
					isVisited == false &&
					bubble.isDropped == false &&
					bubble.isPopped == false &&
					bubble.isScheduledToPop == false;
			}
			
		}

		/// <summary>
		/// Set while Execute runs; a nested call returns at once and does nothing.
		/// </summary>
		bool m_currentlyRunning;
		List<IBubble> m_queue;
		GridPosition[] m_neighborIndices;

		Dictionary<int, BubbleAnchor> m_bubbleMatrix;

		Board m_board;
		BubbleShooter m_bubbleShooter;

		public DropUnanchoredBubblesCommand(BubbleShooter bubbleShooter) {
			m_currentlyRunning = false;
			m_bubbleShooter = bubbleShooter;
			m_board = bubbleShooter.board;
			
			var initialQueueSize = 15;
			m_queue  = new List<IBubble>(initialQueueSize);

			var initialBubbleMatrixSize = 1300;
			m_bubbleMatrix = new Dictionary<int, BubbleAnchor>(initialBubbleMatrixSize);
			
			// Six slots, refilled by GetNeighborIndices for each bubble taken from the queue.
			m_neighborIndices = new GridPosition[] {
				new GridPosition(), new GridPosition(), new GridPosition(),
				new GridPosition(), new GridPosition(), new GridPosition(),
			};					
		}

		public void Execute() {
			if (m_currentlyRunning) {
				return;
			}
			m_currentlyRunning = true;

			m_queue.Clear();
			m_bubbleMatrix.Clear();

			var colCount = m_board.colCount;
			var rowCount = m_board.rowCount;
			
			// Cells are read into the shared preallocated cache; only the first bubbleCount
			// entries belong to this run.
			var bubbleCount = m_board.GetCellsNonAlloc(ref BubbleShooter.preAllocatedBubbleCache, 0);
			for (int i = 0; i < bubbleCount; i++) {
				var bubble = BubbleShooter.preAllocatedBubbleCache[i];
				if (bubble != null) {

					// The index combines col, row and layer, so layers of one cell get separate
					// entries; Add throws on a duplicate index.
					var index = BaseGrid<IBubble>.GetOneDimensionalIndex(bubble.col, bubble.row, bubble.layer, colCount, rowCount);
					m_bubbleMatrix.Add(index, new BubbleAnchor(bubble));

					// determine anchors and queue
					if (bubble.isAnchor || bubble.row == m_bubbleShooter.firstRowIndex) {
						if (bubble.isScheduledToPop == false) {
							m_queue.Add(bubble);
							m_bubbleMatrix[index].isAddedToQueue = true;
						}
					}

				}
			}

			while (m_queue.Count > 0) {
				var bubble = m_queue[0];
				// Taking from the front gives breadth-first order.
				m_queue.RemoveAt(0);
				
				var index = BaseGrid<IBubble>.GetOneDimensionalIndex(bubble.col, bubble.row, bubble.layer, colCount, rowCount);
				var bubbleAnchor = m_bubbleMatrix[index];
				bubbleAnchor.isAnchored = true;
				bubbleAnchor.isVisited = true;
				
				m_board.GetNeighborIndices(bubble.col, bubble.row, m_neighborIndices);
				for (int i = 0; i < m_neighborIndices.Length; i++) {
					var index2d = m_neighborIndices[i];
					if (m_board.IsValidGridPosition(index2d)) {
						
						// Neighbors are looked up on layer 0 only, so bubbles on other layers
						// receive no support from neighbors and pass none on.
						int index1d = BaseGrid<IBubble>.GetOneDimensionalIndex(index2d.col, index2d.row, 0,
							colCount, rowCount);
						
						BubbleAnchor neighbor;
						if (m_bubbleMatrix.TryGetValue(index1d, out neighbor)) {
							if (neighbor.ShouldAddToQueue()) {
								m_queue.Add(neighbor.bubble);
								neighbor.isAddedToQueue = true;
							}
						}

					}
				}
								
			}

			// everything that isn't anchored should drop
			foreach (var kvp in m_bubbleMatrix) {
				var bubbleAnchor = kvp.Value;
				if (bubbleAnchor.isAnchored == false) {
					// Bubbles scheduled to pop are left alone even when unanchored.
					if (bubbleAnchor.bubble.isScheduledToPop == false) {
						bubbleAnchor.bubble.Drop();
					}
				}
			}
			
			m_currentlyRunning = false;
		}


	}

}
