/*
 * Mutable column and row pair used as a hex grid coordinate; the parameterless constructor gives
 * (-1, -1). Equals compares both fields, and the hash XORs them, so (1, 2) and (2, 1) share a
 * hash.
 */
using System;

public class GridPosition : IEquatable<GridPosition> {
	public const int numHexNeighbors = 6;

	public int col, row;

	public GridPosition() {
		col = -1;
		row = -1;
	}

	public GridPosition(GridPosition other) {
		col = other.col;
		row = other.row;
	}
	
	public GridPosition(int col, int row) {
		this.col = col;
		this.row = row;
	}

	public bool Equals(GridPosition otherPosition) {
		if(otherPosition == null) {
			return false;
		}
		return otherPosition.col == this.col && otherPosition.row == this.row;
	}

	public override int GetHashCode() {
		return col.GetHashCode() ^ row.GetHashCode();
	}

	public override string ToString() {
		return string.Format("Col: " + col + " Row: " + row);
	}
}
