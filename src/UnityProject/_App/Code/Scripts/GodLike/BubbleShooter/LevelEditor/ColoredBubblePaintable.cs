/*
 * Brush that paints a color onto a cell. An empty cell gets a new colored bubble. Each existing
 * bubble is either recolored in place, when it is a ColoredBubble flagged isLayer, or replaced
 * through SetCell by a new colored bubble. Painted bubbles are marked not randomizable.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor
{
    public class ColoredBubblePaintable : BubblePaintable
    {
        public BubbleColorMask color;

        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition)
        {
            List<IBubble> cells = levelEditor.board.GetCells(gridPosition);

            // A null or empty list both count as an empty cell.
            if (cells == null || cells.Count == 0)
            {
                IBubble newBubble = GetBubble(levelEditor);
                newBubble.bubbleColorMask = color;
                SetCell(levelEditor.board, gridPosition, newBubble);
                return;
            }

            foreach (IBubble existing in cells)
            {
                bool toSet = false;
                ColoredBubble coloredBubble = existing as ColoredBubble;

                if (coloredBubble == null || !coloredBubble.isLayer)
                {
                    toSet = true;
                    // The cast relies on the database prefab for bubbleType carrying a
                    // ColoredBubble component.
                    coloredBubble = GetBubble(levelEditor) as ColoredBubble;
                }

                coloredBubble.bubbleColorMask = color;
                coloredBubble.isRandomizable = false;

                // Only newly created bubbles need storing; a recolored isLayer bubble is already
                // on the board.
                if (toSet)
                {
                    SetCell(levelEditor.board, gridPosition, coloredBubble);
                }
            }
        }

        public override void OnHoverEnter(LevelEditor levelEditor, GridPosition gridPosition)
        {
            base.OnHoverEnter(levelEditor, gridPosition);
        }

        public override void OnHoverStay(LevelEditor levelEditor, GridPosition gridPosition)
        {
        }

        public override void OnHoverExit(LevelEditor levelEditor)
        {
            base.OnHoverExit(levelEditor);
        }
    }
}
