/*
 * Tool that inserts two rows into the board at the clicked row. While hovering over a valid row,
 * it shows a preview marker at the insertion line.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace QuameVio.BubbleShooter.LevelEditor
{
    public class PlusTwoBubblesPaintable : BasePaintable
    {
        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition)
        {
            // Rows at or beyond rowCount are ignored, so insertion only happens inside the board.
            if (gridPosition.row >= levelEditor.board.rowCount)
            {
                return;
            }

            int insertionCount = 2;
            levelEditor.board.InsertRows(gridPosition.row, insertionCount);
        }

        public override void OnHoverStay(LevelEditor levelEditor, GridPosition gridPosition)
        {
            if (gridPosition.row >= levelEditor.board.rowCount)
            {
                preview.SetActive(false);
                return;
            }

            preview.SetActive(true);

            var board = levelEditor.board;

            // This is the horizontal center of the board, cellRadius times 2 times colCount
            // divided by 2; a radius of 0.5 and 10 columns give container x plus 5.
            float x = board.bubbleContainer.position.x + (board.cellRadius * 2f * board.colCount / 2f);
            // The marker sits half a row spacing above the hovered row's position on the board.
            float y = board.bubbleContainer.position.y + board.GetPositionOnBoard(gridPosition).y + board.verticalDistanceBetweenBubbles / 2f;
            preview.transform.position = new Vector3(x, y, 0);
        }

        public override void OnHoverExit(LevelEditor levelEditor)
        {
            base.OnHoverExit(levelEditor);
            preview.SetActive(false);
        }
    }
}
