/*
 * Brush that places a bubble of bubbleType on a board cell. GetBubble instantiates the prefab from
 * the editor's bubble database and tags it with board and type. OnClick compares the new bubble
 * with whatever already sits in that bubble's layer. SetCell then decides how much of the cell to
 * clear before storing it. Subclasses reuse GetBubble and SetCell with their own click rules.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace QuameVio.BubbleShooter.LevelEditor
{
    [SelectionBase]
    public class BubblePaintable : BasePaintable
    {
        public int bubbleType;

        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition)
        {
            // The new bubble is built first because its layer is needed to find the bubble it
            // would replace.
            IBubble newBubble = GetBubble(levelEditor);
            IBubble currBubble = levelEditor.board.GetCell(gridPosition, newBubble.layer);

            // Clicking with the same type again is a no-op: the fresh instance is destroyed and
            // the board is left untouched.
            if(currBubble != null && currBubble.bubbleType == newBubble.bubbleType)
            {
                Destroy(newBubble.gameObject);
                return;
            }

            SetCell(levelEditor.board, gridPosition, newBubble);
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

        protected virtual void SetCell(Board board, GridPosition gridPosition, IBubble bubble)
        {
            // Type 1 replaces only the bubble in its own layer and leaves other layers at this
            // position; any other type clears every layer at the position and destroys those
            // bubbles before storing the new one.
            if (bubble.bubbleType == 1)
            {
                IBubble currBubble = board.GetCell(gridPosition, bubble.layer);
                if (currBubble != null)
                {
                    board.RemoveCell(gridPosition, bubble.layer);
                    Destroy(currBubble.gameObject);
                }
                board.SetCell(gridPosition, bubble, bubble.layer);
            } else {

                List<IBubble> cells = board.GetCells(gridPosition);

                board.RemoveCells(gridPosition);
                foreach (IBubble existing in cells)
                {
                    Destroy(existing.gameObject);
                }

                board.SetCell(gridPosition, bubble, bubble.layer);
            }
        }

        protected virtual IBubble GetBubble(LevelEditor levelEditor)
        {
            // The prefab is chosen by this brush's bubbleType, and the instance gets the same type
            // and the editor's board before it is returned unplaced.
            var prefab = levelEditor.bubbleDatabase.GetBubblePrefab(bubbleType);
            IBubble currBubble = Instantiate(prefab).GetComponent<IBubble>();

            currBubble.board = levelEditor.board;
            currBubble.bubbleType = bubbleType;

            return currBubble;
        }
    }
}
