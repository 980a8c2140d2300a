/*
 * Lays bubbles out on a hex board on top of the layered grid. Odd rows are shifted right by one
 * radius and hold one column fewer. The board converts between grid positions and local positions
 * under bubbleContainer in both directions. It parents and places bubbles as they are set, and
 * raises events when bubbles are added or removed and when the board is resized. Scroll and
 * screen-limit values come from Camera.main and the screen height. Init should run before bubbles
 * are set, so that the container falls back to this transform.
 */
using System;

using UnityEngine;

namespace QuameVio.BubbleShooter {
	public class Board : BaseGrid<IBubble> {
		[SerializeField]
		float m_cellRadius = 0.5f;
		public int maxRowsOnScreen = 10;
		public float topOfScreenOffset = -1.2f;
		
		public Transform bubbleContainer;
		
		public event System.Action<IBubble> BubbleAddedEvent;
		public event System.Action<IBubble> BubbleRemovedEvent;
		public event System.Action<int, int> BoardSizeChanged;

		public Transform ceiling;
		
		public BubbleColorMask levelBubbleColors { get; set; }

		public float cellRadius {
			set { m_cellRadius = value; }
			get { return m_cellRadius; }
		}

		/// <summary>
		/// Row spacing for packed circles is sqrt(3) * radius. For example, a radius of 0.5 gives
		/// about 0.866.
		/// </summary>
		public float verticalDistanceBetweenBubbles {
			get {
				return Mathf.Sqrt(3 * (cellRadius * cellRadius));
			}
		}
		
		/// <summary>
		/// World y at the top edge of the screen, moved by topOfScreenOffset.
		/// </summary>
		public float maxY {
			get {
				var convertedPoint = Camera.main.ScreenToWorldPoint(Vector3.up * Screen.height).y;
				return convertedPoint + topOfScreenOffset;
			} 
		}
		
		/// <summary>
		/// For example, with 10 rows on screen and a 0.5 radius, this is about 8.66 below maxY.
		/// </summary>
		public float minY {
			get {
				return maxY - maxRowsOnScreen * verticalDistanceBetweenBubbles;
			} 
		}

		public virtual void Init() {
			if(!bubbleContainer) {
				bubbleContainer = transform;
			}
		}
		
		/// <summary>
		/// Rejects positions that IsValidGridPosition refuses. A row past rowCount is still
		/// accepted and makes the base grow the board, which goes through the Resize override
		/// below.
		/// </summary>
		public override void SetCell(int col, int row, IBubble bubble, int layer = 0) {
			if(!IsValidGridPosition(col, row)) {
				Debug.LogWarning("Col: " + col + " Row: " + row + " is not a valid grid position");
				return;
			}
			
			base.SetCell(col, row, bubble, layer);

			bubble.gameObject.transform.parent = bubbleContainer;
			
			bubble.gameObject.transform.localPosition = GetPositionOnBoard(col, row);
			bubble.gameObject.transform.localRotation = Quaternion.identity;
			bubble.gameObject.layer = 8; // setup layer so we can raycast counter measure
			if(BubbleAddedEvent != null) {
				BubbleAddedEvent(bubble);
			}
		}

		/// <summary>
		/// Logs and returns when the slot is empty. Otherwise the bubble is unparented and
		/// BubbleRemovedEvent is raised. Base removals such as Resize, RemoveRows and Clear all
		/// pass through here.
		/// </summary>
		public override void RemoveCell(int col, int row, int layer = 0) {
			var cell = GetCell(col, row, layer);
			if(cell == null) {
				LogIt.Error("Board", "RemoveCell was asked to remove a bubble at col " + col + ", row " + row + " that does not exist on layer " + layer);
				return;
			}
			
			base.RemoveCell(col, row, layer);
			cell.gameObject.transform.parent = null;
			if(BubbleRemovedEvent != null) {
				BubbleRemovedEvent(cell);
			}
		}

		/// <summary>
		/// Every bubble is re-placed after the base rebuilds its keys, and listeners get the new
		/// column and row counts.
		/// </summary>
		public override void Resize(int newColCount, int newRowCount) {
			base.Resize(newColCount, newRowCount);

			RepositionBubbles();
			
			if(BoardSizeChanged != null) {
				BoardSizeChanged(newColCount, newRowCount);
			}
		}

		/// <summary>
		/// c works out to sqrt(3) * radius, the row spacing, so the row is -y divided by the
		/// spacing and truncated toward zero. Odd rows remove their one-radius x shift before
		/// dividing by the cell width. For example, with radius 0.5, point (1.3, -1.0) gives row 1
		/// and then col (1.3 - 0.5) / 1 = 0.
		/// </summary>
		public virtual GridPosition GetIndexFromLocalPoint(Vector2 localPosition) {
			float cis = Mathf.Sqrt(3 * (cellRadius * cellRadius));
			float a = 2 * cellRadius - cis;
			float b = 2 * cellRadius;
			float c = 2 * cellRadius - a;

			int col;
			int row = (int)(-localPosition.y / c);

			if(row % 2 == 0) {
				col = (int)(localPosition.x / b);
			} else {
				col = (int)((localPosition.x - cellRadius) / b);
			}

			return new GridPosition(col, row);
		}

		public GridPosition GetIndexFromWorldPoint(Vector2 worldPosition) {
			return GetIndexFromLocalPoint(worldPosition - (Vector2)bubbleContainer.position);
		}
		
		/// <summary>
		/// Takes the slot under the point when it is valid and empty. Otherwise it tries the six
		/// neighbours of that slot, skipping any above the first occupied row, any that are invalid
		/// and any that are occupied. It picks the one with the smallest squared distance, and on a
		/// tie the first one found wins. It returns false when none qualify, leaving gridPosition
		/// as the slot under the point.
		/// </summary>
		public bool GetNearestAvailableIndexFromLocalPoint(Vector2 localPosition, out GridPosition gridPosition) {
			gridPosition = GetIndexFromLocalPoint(localPosition);
			if(IsValidGridPosition(gridPosition) && GetCell(gridPosition) == null) {
				return true;
			}
			
			// neighbors
			GridPosition[] indices = new GridPosition[] { new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition() };
			GetNeighborIndices(gridPosition, indices);
			
			GridPosition targetGridPosition = new GridPosition();
			float? nearestDistance = null;
			foreach(var neighborGridPosition in indices) {
				if(neighborGridPosition.row < firstOccupiedRow) {
					continue;
				}
				
				if(!IsValidGridPosition(neighborGridPosition)) {
					continue;
				}
	
				IBubble bubble = GetCell(neighborGridPosition);
				if(bubble != null) {
					continue;
				}
					
				// Both points get the same container offset added, so the offset cancels out of
				// the distance.
				Vector2 localHitPoint = (Vector2)bubbleContainer.position + localPosition;
				Vector2 localNeighborPos = (Vector2)bubbleContainer.position + GetPositionOnBoard(neighborGridPosition);
					
				var distance = (localNeighborPos - localHitPoint).sqrMagnitude;
				if(nearestDistance == null) {
					nearestDistance = distance;
					targetGridPosition = neighborGridPosition;
				} else {
					targetGridPosition = distance < nearestDistance ? neighborGridPosition : targetGridPosition;
					nearestDistance = distance < nearestDistance ? distance : nearestDistance;
				}
			}

			if(nearestDistance != null) {
				gridPosition = targetGridPosition;
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Empties the storage directly, so no removal events fire and bubbles stay parented.
		/// </summary>
		internal void Finish() {
			m_grids.Clear();
		}

		public bool GetNearestAvailableIndexFromWorldPoint(Vector2 worldPosition, out GridPosition gridPosition) {
			return GetNearestAvailableIndexFromLocalPoint(worldPosition - (Vector2)bubbleContainer.position, out gridPosition);
		}

		/// <summary>
		/// Even rows start at x = radius and odd rows at 2 * radius, with each column 2 * radius
		/// wide. For example, with radius 0.5, cell (2, 1) sits at x = 3.0 and y = -0.5 - 0.866 =
		/// about -1.366.
		/// </summary>
		public virtual Vector2 GetPositionOnBoard(int col, int row) {
			float verticalOffsetFromCellRadius = cellRadius;
			float xOffsetRow = 0;
			if(row % 2 == 0) {
				xOffsetRow = cellRadius;
			} else {
				xOffsetRow = 2 * cellRadius;
			}
			
			var xPos = xOffsetRow + 2 * col * cellRadius;
			
			// vertical distance between two bubbles
			var distance = Mathf.Sqrt(3 * (cellRadius * cellRadius));
			var yPos = -verticalOffsetFromCellRadius - row * distance;

			return new Vector2(xPos, yPos);
		}

		public Vector2 GetPositionOnBoard(GridPosition gridPosition) {
			return GetPositionOnBoard(gridPosition.col, gridPosition.row);
		}
		
		public bool IsValidGridPosition(GridPosition gridPosition) {
			return IsValidGridPosition(gridPosition.col, gridPosition.row);
		}

		/// <summary>
		/// There is no upper row limit, which lets SetCell grow the board downward. Odd rows lose
		/// their last column: with 11 columns, col 10 is invalid on row 1.
		/// </summary>
		public virtual bool IsValidGridPosition(int col, int row) {
			if(col < 0 || row < 0 || col >= colCount) {
				return false;
			}

			if(row % 2 != 0 && col >= colCount -1) {
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// ORs together the color masks of bubbles still in play, leaving out popped, dropped and
		/// scheduled bubbles and MorphBubble.
		/// </summary>
		public BubbleColorMask GetBubbleColorsOnBoard() {
			BubbleColorMask colors = (BubbleColorMask)0;
			foreach(var kv in m_grids) {
				var grid = kv.Value;
				
				foreach(var cellKv in grid) {
					var bubble = cellKv.Value;
					if(bubble == null) {
						continue;
					}
					
					if(bubble.isPopped || bubble.isDropped || bubble.isScheduledToPop || bubble is MorphBubble) {
						continue;
					}
					colors |= bubble.bubbleColorMask;
				}
			}
			return colors;
		}

		public void GetNeighborIndices(GridPosition gridPosition, GridPosition[] output) {
			GetNeighborIndices(gridPosition.col, gridPosition.row, output);
		}
		
		/// <summary>
		/// Fills output in the order top-left, top-right, right, bottom-right, bottom-left, left.
		/// The diagonal columns depend on row parity. There is no bounds check, so results can be
		/// negative or off the board.
		/// </summary>
		public virtual void GetNeighborIndices(int col, int row, GridPosition[] output) {
			if(row % 2 == 0) {
				output[0].col = col - 1;
				output[0].row = row - 1;
				
				output[1].col = col;
				output[1].row = row - 1;
				
				output[2].col = col + 1;
				output[2].row = row;
				
				output[3].col = col;
				output[3].row = row + 1;
				
				output[4].col = col - 1;
				output[4].row = row + 1;
				
				output[5].col = col - 1;
				output[5].row = row;
			} else {
				output[0].col = col;
				output[0].row = row - 1;
				
				output[1].col = col + 1;
				output[1].row = row - 1;
				
				output[2].col = col + 1;
				output[2].row = row;
				
				output[3].col = col + 1;
				output[3].row = row + 1;
				
				output[4].col = col;
				output[4].row = row + 1;
				
				output[5].col = col - 1;
				output[5].row = row;
			}
		}
		
		public static GridPosition GetNeighborIndex(int col, int row, HexDirection direction, int distance = 1) {
			return GetNeighborIndex(new GridPosition(col, row), direction, distance);
		}
		
		/// <summary>
		/// Takes one step per call and recurses until distance reaches 0. Any direction not tested
		/// below steps to the upper-right neighbour. For example, (2, 0) with bottomRight and
		/// distance 2 goes to (2, 1) and then, on the odd row, to (3, 2).
		/// </summary>
		public static GridPosition GetNeighborIndex(GridPosition gridPosition, HexDirection direction, int distance = 1) {
			if(distance <= 0) {
				return gridPosition;
			}
			
			GridPosition neighbor;
			if(direction == HexDirection.left) {
				neighbor = new GridPosition(gridPosition.col - 1, gridPosition.row);
			} else if(direction == HexDirection.right) {
				neighbor = new GridPosition(gridPosition.col + 1, gridPosition.row);
			} else if(direction == HexDirection.bottomRight) {
				if(gridPosition.row % 2 == 0) {
					neighbor = new GridPosition(gridPosition.col, gridPosition.row + 1);
				} else {
					neighbor = new GridPosition(gridPosition.col + 1, gridPosition.row + 1);
				}
			} else if(direction == HexDirection.topLeft) {
				if(gridPosition.row % 2 == 0) {
					neighbor = new GridPosition(gridPosition.col - 1, gridPosition.row - 1);
				} else {
					neighbor = new GridPosition(gridPosition.col, gridPosition.row - 1);
				}
			} else if(direction == HexDirection.bottomLeft) {
				if(gridPosition.row % 2 == 0) {
					neighbor = new GridPosition(gridPosition.col - 1, gridPosition.row + 1);
				} else {
					neighbor = new GridPosition(gridPosition.col, gridPosition.row + 1);
				}
			} else {
				if(gridPosition.row % 2 == 0) {
					neighbor = new GridPosition(gridPosition.col, gridPosition.row - 1);
				} else {
					neighbor = new GridPosition(gridPosition.col + 1, gridPosition.row - 1);
				}
			}

			return GetNeighborIndex(neighbor, direction, distance - 1);
		}
		
		/// <summary>
		/// Measures rows from the first occupied row to the last occupied row, or to the last board
		/// row. When those rows fit on screen, the result only lines startRow up with maxY.
		/// Otherwise it also adds the overflow. For example, rows 2-15 with 10 on screen add 4 *
		/// 0.866 = about 3.46.
		/// </summary>
		public float GetScrollAmount(int maxRowsOnScreen, bool useLastOccupiedRow = true) {
			int startRow = firstOccupiedRow;
			int endRow = !useLastOccupiedRow ? rowCount - 1 : lastOccupiedRow;
			int noOfRows = endRow - startRow + 1;
			if(noOfRows < maxRowsOnScreen) {
				return maxY - bubbleContainer.position.y + (startRow * verticalDistanceBetweenBubbles);
			}
			return (maxY + ((noOfRows - maxRowsOnScreen) * verticalDistanceBetweenBubbles)) - bubbleContainer.position.y + (startRow * verticalDistanceBetweenBubbles);
		}

		/// <summary>
		/// Re-parents every stored bubble and places it from its own col and row.
		/// </summary>
		public void RepositionBubbles() {
			foreach(var kv in m_grids) {
				var grid = kv.Value;
				foreach(var gridKv in grid) {
					var bubble = gridKv.Value;
					bubble.gameObject.transform.parent = bubbleContainer;
					bubble.gameObject.transform.localPosition = GetPositionOnBoard(bubble.col, bubble.row);
				}
			}
		}
	}
}
