/*
 * Clears a whole cell in the level editor. On click it takes the bubbles the board holds at that
 * cell, drops them from the board and destroys their game objects. Hovering does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor
{
    /// <summary>
    /// Removes every bubble of the clicked cell, on all its layers.
    /// </summary>
    public class RemoveBubblePaintable : BasePaintable
    {
        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition)
        {
            List<IBubble> cells = levelEditor.board.GetCells(gridPosition);
            // A cell the board returns null or an empty list for is left alone.
            if (cells == null || cells.Count == 0)
            {
                return;
            }

            levelEditor.board.RemoveCells(gridPosition);
            foreach (IBubble existing in cells)
            {
                Destroy(existing.gameObject);
            }
        }

        public override void OnHoverStay(LevelEditor levelEditor, GridPosition gridPosition)
        {
        }
    }
}
