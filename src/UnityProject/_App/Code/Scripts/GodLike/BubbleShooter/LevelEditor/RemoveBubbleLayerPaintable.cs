using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor
{
    /// <summary>
    /// Removes only the top layer of the clicked cell (a cover, a freeze ball ...), leaving the bubbles under it.
    /// </summary>
    public class RemoveBubbleLayerPaintable : BasePaintable
    {
        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition)
        {
            List<IBubble> cells = levelEditor.board.GetCells(gridPosition);
            if (cells == null || cells.Count == 0)
            {
                return;
            }

            IBubble topBubble = cells[0];
            foreach (IBubble existing in cells)
            {
                if (existing.layer > topBubble.layer)
                {
                    topBubble = existing;
                }
            }

            levelEditor.board.RemoveCell(gridPosition, topBubble.layer);
            Destroy(topBubble.gameObject);
        }

        public override void OnHoverStay(LevelEditor levelEditor, GridPosition gridPosition)
        {
        }
    }
}
