/*
 * Stores grid cells in one sorted list per layer, keyed by the row-major index col + row *
 * colCount, so every layer enumerates its cells row by row and then column by column. Every read,
 * write and removal turns (col, row) into that index first. Resize, InsertRows and RemoveRows
 * rebuild the keys from each cell's own col and row. The row-moving methods also rewrite those
 * fields, so cell.col and cell.row must stay in step with the key. Removals run through the
 * virtual RemoveCell, so a subclass sees every cell leaving the grid. m_grids is created only in
 * Awake.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter {
	public class BaseGrid<T> : MonoBehaviour, IGrid<T> where T : class, IGridCell {
		/// <summary>
		/// Layer number maps to that layer's cells, keyed by one-dimensional index. A layer's list
		/// stays in the dictionary after its last cell is removed.
		/// </summary>
		protected Dictionary<int, SortedList<int, T>> m_grids;

		[SerializeField]
		int m_rowCount = 10;
		[SerializeField]
		int m_colCount = 11;

		/// <summary>
		/// Builds a new array on each call: layers in dictionary order, each in ascending index
		/// order. For example, 3 cells in layer 0 and 2 in layer 1 fill slots 0-2 and then 3-4.
		/// </summary>
		public T[] cells {
			get {
				if(m_grids == null) {
					Debug.LogError("Missing m_grids!");
					return new T[] { };
				}
				int cellCount = 0;
				foreach(var kv in m_grids) {
					cellCount += kv.Value.Count;
				}

				T[] cells = new T[cellCount];
				int indexOffset = 0;
				foreach(var kv in m_grids) {
					kv.Value.Values.CopyTo(cells, indexOffset);
					indexOffset += kv.Value.Values.Count;
				}
				return cells;
			}
		}

		public int rowCount {
			get {
				return m_rowCount;
			}

			protected set {
				m_rowCount = value;
			}
		}

		public int colCount {
			get {
				return m_colCount;
			}

			protected set {
				m_colCount = value;
			}
		}

		/// <summary>
		/// Returns -1 when the grid is empty. The first entry of each sorted layer has the smallest
		/// index and so the smallest row, so only that entry is read per layer.
		/// </summary>
		public int firstOccupiedRow  {
			get {
				if(GetSize() == 0) {
					return -1;
				}

				int lowestRow = int.MaxValue;
				foreach(var kv in m_grids) {
					var grid = kv.Value;
					IGridCell cell = null;
					foreach(var gridKv in grid) {
						cell = gridKv.Value as IGridCell;
						if(cell != null) {
							break;
						}
					}

					if(cell != null && cell.row < lowestRow) {
						lowestRow = cell.row;
					}
				}
				
				if(lowestRow == int.MaxValue) {
					Debug.LogError("Unable to find lowestRow.");
				}
				return lowestRow;
			}
		}

		/// <summary>
		/// Walks each layer to its last entry, which holds the largest index and so the largest
		/// row, and keeps the maximum across layers.
		/// </summary>
		public int lastOccupiedRow {
			get {
				if(GetSize() == 0) {
					return -1;
				}

				int highestRow = int.MinValue;
				foreach(var kv in m_grids) {
					IGridCell cell = null;
					var grid = kv.Value;
					foreach(var gridKv in grid) {
						cell = gridKv.Value as IGridCell;
					}

					if(cell != null && cell.row > highestRow) {
						highestRow = cell.row;
					}
				}
				
				if(highestRow == int.MinValue) {
					Debug.LogError("Unable to find highestRow!");
				}
				return highestRow;
			}
		}

		/// <summary>
		/// A position past the current bounds grows the grid to fit it first. For example, with 11
		/// columns and 10 rows, SetCell(4, 12) calls Resize(11, 13). The old occupant goes through
		/// the virtual RemoveCell, so overrides see the replacement as a removal.
		/// </summary>
		public virtual void SetCell(int col, int row, T cell, int layer = 0) {
			if(col >= colCount || row >= rowCount) {
				int q = col < colCount ? colCount : col + 1 ;
				int r = row < rowCount ? rowCount : row + 1;
				
				Resize(q, r);
			}

			var existingCell = GetCell(col, row, layer);
			if(existingCell != null) {
				RemoveCell(col, row, layer);
			}

			int index = GetOneDimensionalIndex(col, row);
			if(!m_grids.ContainsKey(layer)) {
				m_grids.Add(layer, new SortedList<int, T>());
			}

			if(m_grids[layer].ContainsKey(index)) {
				m_grids[layer][index] = cell;
			} else {
				m_grids[layer].Add(index, cell);
			}
			
			// The cell's own col and row are what Resize and the row shifts use to rebuild keys,
			// so they must match the key it was stored under.
			cell.col = col;
			cell.row = row;
		}

		public void SetCell(GridPosition gridPosition, T cell, int layer = 0) {
			SetCell(gridPosition.col, gridPosition.row, cell, layer);
		}

		/// <summary>
		/// Returns null for negative or out-of-bounds positions, for a missing layer, and for an
		/// empty slot.
		/// </summary>
		public virtual T GetCell(int col, int row, int layer = 0) {
			if(col < 0 || row < 0) {
				return null;
			}

			if(col >= colCount || row >= rowCount) {
				return null;
			}

			int index = GetOneDimensionalIndex(col, row);

			SortedList<int, T> grid;
			T cell;
			if(m_grids.TryGetValue(layer, out grid) && grid.TryGetValue(index, out cell)) {
				return cell;
			}
			return null;
		}
		
		public virtual T GetCell(GridPosition gridPosition, int layer = 0) {
			return GetCell(gridPosition.col, gridPosition.row, layer);
		}

		/// <summary>
		/// Returns one entry per layer that has a cell at this index, in dictionary order, or null
		/// for negative input.
		/// </summary>
		public virtual List<T> GetCells(int col, int row) {
			if(row < 0 || col < 0) {
				return null;
			}

			List<T> arr = new List<T>();
			foreach(var kv in m_grids) {
				var m_grid = kv.Value;
				
				int index = GetOneDimensionalIndex(col, row);
				if(m_grid.ContainsKey(index)) {
					arr.Add(m_grid[index]);
				}
			}
			return arr;
		}
		
		/// <summary>
		/// Counts matches in a first pass so the array can be grown before the second pass fills
		/// it. Slots past the returned count keep their earlier contents.
		/// </summary>
		public virtual int GetCellsNonAlloc(ref T[] preAllocatedArray, int col, int row) {
			if(row < 0 || col < 0) {
				return 0;
			}

			int gridCountAtColRow = 0;
			foreach(var kv in m_grids) {
				var m_grid = kv.Value;
				
				int index = GetOneDimensionalIndex(col, row);
				if(m_grid.ContainsKey(index)) {
					gridCountAtColRow++;
				}
			}

			if(preAllocatedArray.Length < gridCountAtColRow) {
				preAllocatedArray = new T[gridCountAtColRow];
				Debug.LogWarning("To prevent resizing, make sure the preallocated size is big enough.");
			}

			int i = 0;
			foreach(var kv in m_grids) {
				var m_grid = kv.Value;
				
				int index = GetOneDimensionalIndex(col, row);
				if(m_grid.ContainsKey(index)) {
					preAllocatedArray[i] = m_grid[index];
					i++;
				}
			}

			return gridCountAtColRow;
		}

		public virtual List<T> GetCells(GridPosition gridPosition) {
			return GetCells(gridPosition.col, gridPosition.row);
		}
		
		public virtual int GetCellsNonAlloc(ref T[] preAllocatedArray, GridPosition gridPosition) {
			return GetCellsNonAlloc(ref preAllocatedArray, gridPosition.col, gridPosition.row);
		}

		/// <summary>
		/// Always returns a new list. It is empty when the layer is missing or has no cells.
		/// </summary>
		public virtual List<T> GetCells(int layer = 0) {
			var count = m_grids.ContainsKey(layer) ? m_grids[layer].Count : 0;

			var list = new List<T>();
			if(count != 0) {
				list = new List<T>(m_grids[layer].Values);
			}
			return list;
		}
		
		public virtual int GetCellsNonAlloc(ref T[] preAllocatedArray, int layer = 0) {
			var count = m_grids.ContainsKey(layer) ? m_grids[layer].Count : 0;

			if(count == 0) {
				return count;
			}

			if(preAllocatedArray.Length < m_grids[layer].Values.Count) {
				preAllocatedArray = new T[m_grids[layer].Values.Count];
				Debug.LogWarning("To prevent resizing, make sure the preallocated size is big enough.");
			}

			m_grids[layer].Values.CopyTo(preAllocatedArray, 0);
			
			return count;
		}
		
		/// <summary>
		/// Unlike the per-position overloads, this one also accepts a null array and allocates it.
		/// </summary>
		public virtual int GetAllCellsNonAlloc(ref T[] preAllocatedArray) {
			int cellCount = 0;
			foreach(var kv in m_grids) {
				cellCount += kv.Value.Values.Count;
			}
			
			if(preAllocatedArray == null || preAllocatedArray.Length < cellCount) {
				preAllocatedArray = new T[cellCount];
				Debug.LogWarning("To prevent resizing, make sure the preallocated size is big enough.");
			}

			int indexOffset = 0;
			foreach(var kv in m_grids) {
				kv.Value.Values.CopyTo(preAllocatedArray, indexOffset);
				indexOffset += kv.Value.Values.Count;
			}

			return cellCount;
		}

		public virtual void RemoveCell(int col, int row, int layer = 0) {
			int index = GetOneDimensionalIndex(col, row);
			SortedList<int, T> grid;
			if(m_grids.TryGetValue(layer, out grid)) {
				grid.Remove(index);
			}
		}

		public virtual void RemoveCell(GridPosition gridPosition, int layer = 0) {
			RemoveCell(gridPosition.col, gridPosition.row, layer);
		}
		
		/// <summary>
		/// Removes this position on every layer through RemoveCell, iterating a snapshot of the
		/// layer keys.
		/// </summary>
		public virtual void RemoveCells(int col, int row) {
			var keys = new List<int>(m_grids.Keys);
			foreach(var key in keys) {
				int index = GetOneDimensionalIndex(col, row);
				if(m_grids[key].ContainsKey(index)) {
					RemoveCell(col, row, key);
				}
			}
		}

		public virtual void RemoveCells(GridPosition gridPosition) {
			RemoveCells(gridPosition.col, gridPosition.row);
		}

		/// <summary>
		/// Drops cells outside the new bounds first. Then it re-keys every remaining cell with the
		/// new column count, because an index such as col 3, row 2 is 25 with 11 columns but 27
		/// with 12.
		/// </summary>
		public virtual void Resize(int newColCount, int newRowCount) {
			if(newRowCount == rowCount && newColCount == colCount) {
				return;
			}

			// remove rows and columns that fall out of new bounds
			for(int col=colCount-1; col>=newColCount; col--) {
				for(int row=0; row<rowCount; row++) {
					RemoveCells(col, row);
				}
			}
			
			for(int row=rowCount-1; row>=newRowCount; row--) {
				for(int col=0; col<colCount; col++) {
					RemoveCells(col, row);
				}
			}

			// fixup data
			foreach(var kv in m_grids) {
				var layer = kv.Key;
				var grid = kv.Value;

				// Keys are rebuilt in a separate list and copied back into the same list object. A
				// SortedList cannot be changed while it is enumerated, and the dictionary entry is
				// left untouched while m_grids is being looped.
				SortedList<int, T> replacementData = new SortedList<int, T>();
				foreach(var gridKv in grid) {
					var gridData = gridKv.Value;
					var newIndex = GetOneDimensionalIndex(gridData.col, gridData.row, newColCount);
					replacementData.Add(newIndex, gridData);
				}

				grid.Clear();
				foreach(var replacementDataKv in replacementData) {
					grid.Add(replacementDataKv.Key, replacementDataKv.Value);
				}
			}

			colCount = newColCount;
			rowCount = newRowCount;
		}

		/// <summary>
		/// Cells at or below rowIndex move down. For example, inserting 2 rows at row 3 moves a
		/// cell on row 5 to row 7. Keys are then rebuilt with the unchanged column count.
		/// </summary>
		public virtual void InsertRows(int rowIndex, int noOfRowsToAdd) {
			if(rowIndex < 0) {
				throw new System.IndexOutOfRangeException("Index of out range.");
			}

			int newColCount = colCount;
			int newRowCount = rowCount + noOfRowsToAdd;

			foreach(var gridKv in m_grids) {
				int layerNo = gridKv.Key;
				var layer = gridKv.Value;
				SortedList<int, T> replacementData = new SortedList<int, T>();

				foreach(var v in layer) {
					var cell = v.Value as IGridCell;
					if(cell.row >= rowIndex) {
						cell.row = cell.row + noOfRowsToAdd;
					}

					int newIndex = GetOneDimensionalIndex(cell.col, cell.row, newColCount);
					replacementData.Add(newIndex, cell as T);
				}
				
				layer.Clear();
				foreach(var kv in replacementData) {
					layer.Add(kv.Key, kv.Value);
				}
			}

			rowCount = newRowCount;
			Resize(colCount, rowCount);
		}

		/// <summary>
		/// The removed band must lie inside rowCount or an exception is thrown. Cells in [rowIndex,
		/// rowIndex + count) are removed and later rows move up. For example, removing 2 rows at
		/// row 3 drops rows 3 and 4, and row 6 becomes row 4.
		/// </summary>
		public virtual void RemoveRows(int rowIndex, int noOfRowsToRemove) {
			if(rowIndex < 0) {
				throw new System.IndexOutOfRangeException("Index of out range.");
			}
			
			if(rowIndex + noOfRowsToRemove > rowCount) {
				throw new System.IndexOutOfRangeException("Index of out range. rowIndex: " + rowIndex + " noOfRowsToRemove: " + noOfRowsToRemove  + " rowCount: " + rowCount);
			}

			foreach(var gridKv in m_grids) {
				int layerNo = gridKv.Key;
				var layer = gridKv.Value;

				var cellsToRemove = new List<IGridCell>();
				foreach(var v in layer) {
					var cell = v.Value as IGridCell;
					if(cell.row >= rowIndex && cell.row < rowIndex + noOfRowsToRemove) {
						cellsToRemove.Add(cell);
					}
				}

				foreach(var cell in cellsToRemove) {
					RemoveCell(cell.col, cell.row, layerNo);
				}

				var newColCount = colCount;

				SortedList<int, T> replacementData = new SortedList<int, T>();
				foreach(var v in layer) {
					var cell = v.Value as IGridCell;
					if(cell.row >= rowIndex + noOfRowsToRemove) {
						cell.row = cell.row - noOfRowsToRemove;
					}

					int newIndex = GetOneDimensionalIndex(cell.col, cell.row, newColCount);
					replacementData.Add(newIndex, (T)cell);
				}
				
				layer.Clear();
				foreach(var kv in replacementData) {
					layer.Add(kv.Key, kv.Value);
				}
			}

			rowCount -= noOfRowsToRemove;
			Resize(colCount, rowCount);
		}

		/// <summary>
		/// Removes position by position through RemoveCells, so subclass removal handling runs for
		/// each cell, rather than clearing the lists directly.
		/// </summary>
		public virtual void Clear() {
			for(int col=0; col<colCount; col++) {
				for(int row=0; row<rowCount; row++) {
					RemoveCells(col, row);
				}
			}
		}

		/// <summary>
		/// Total cell count over all layers.
		/// </summary>
		public virtual int GetSize() {
			int size = 0;
			foreach(var kv in m_grids) {
				size += kv.Value.Count;
			}
			return size;
		}

		protected virtual void Awake() {
			m_grids = new Dictionary<int, SortedList<int, T>>();
		}
		
		private int GetOneDimensionalIndex(int col, int row) {
			return col + (row * colCount);
		}

		public static int GetOneDimensionalIndex(int col, int row, int colCount) {
			return col + (row * colCount);
		}
		
		/// <summary>
		/// Packs column, row and layer into one number with per-axis weights. For example, with 11
		/// columns and 10 rows, the row weight is 12 and the layer weight is 132.
		/// </summary>
		public static int GetOneDimensionalIndex(int col, int row, int layer, int colCount, int rowCount) {
			int colWeight = 1;
			int rowWeight = colCount + 1;
			int depthWeight = (colCount + 1) * (rowCount + 1);
			int offset = 0;
			return colWeight*col + rowWeight*row + depthWeight*layer + offset;
		}
	}
}
