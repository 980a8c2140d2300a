/*
 * Declares a grid of cells of type T, addressed by column and row plus a layer number that
 * defaults to 0 on the single-cell calls. It supports access and removal by position or by layer,
 * row insertion and removal, resizing and clearing.
 */
using System.Collections.Generic;

public interface IGrid<T> where T : IGridCell
{

    // Members:
    T[] cells { get; }
    int rowCount { get; }
    int colCount { get; }
    int firstOccupiedRow { get; }
    int lastOccupiedRow { get; }

    // Methods:
    void SetCell(int col, int row, T cell, int layer = 0);
    void SetCell(GridPosition gridPosition, T cell, int layer = 0);
    T GetCell(int col, int row, int layer = 0);
    T GetCell(GridPosition gridPosition, int layer = 0);
    List<T> GetCells(int col, int row);
    List<T> GetCells(GridPosition gridPosition);
    List<T> GetCells(int layer = 0);
    void RemoveCell(int col, int row, int layer = 0);
    void RemoveCell(GridPosition gridPosition, int layer = 0);
    void RemoveCells(int col, int row);
    void RemoveCells(GridPosition gridPosition);
    /// <summary>
    /// Resize takes the column count first, matching the column-then-row argument order of SetCell
    /// and GetCell.
    /// </summary>
    void Resize(int newColCount, int newRowCount);
    void InsertRows(int rowIndex, int noOfRowsToAdd);
    void RemoveRows(int rowIndex, int noOfRowsToRemove);
    void Clear();
    int GetSize();
}
