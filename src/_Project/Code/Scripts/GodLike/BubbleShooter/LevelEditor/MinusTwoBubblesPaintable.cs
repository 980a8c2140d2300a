/*
 * Tool that removes two rows starting at the clicked row and destroys the bubbles they held. Its
 * hover preview matches the insert tool's but is offset the other way.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace QuameVio.BubbleShooter.LevelEditor
{
    public class MinusTwoBubblesPaintable : BasePaintable
    {
        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition)
        {
            int deletionCount = 2;
            // With rowCount 10, rows 0 to 8 are accepted, and row 8 removes rows 8 and 9; row 9 is
            // rejected. A board of 2 or fewer rows is never shrunk, so at least one row remains.
            if (gridPosition.row > levelEditor.board.rowCount - deletionCount || gridPosition.row < 0
                || levelEditor.board.rowCount <= deletionCount)
            {
                return;
            }

            // The handler is attached only around this call, so this tool destroys just the
            // bubbles removed by its own RemoveRows.
            levelEditor.board.BubbleRemovedEvent += OnBubbleRemoved;
            levelEditor.board.RemoveRows(gridPosition.row, deletionCount);
            levelEditor.board.BubbleRemovedEvent -= OnBubbleRemoved;
        }

        private void OnBubbleRemoved(IBubble bubble)
        {
            Destroy(bubble.gameObject);
        }

        public override void OnHoverStay(LevelEditor levelEditor, GridPosition gridPosition)
        {
            int deletionCount = 2;
            // This repeats the OnClick check, so the preview is hidden exactly where a click would
            // do nothing.
            if (gridPosition.row > levelEditor.board.rowCount - deletionCount || gridPosition.row < 0
                || levelEditor.board.rowCount <= deletionCount)
            {
                preview.SetActive(false);
                return;
            }

            preview.SetActive(true);

            var board = levelEditor.board;

            float x = board.bubbleContainer.position.x + (board.cellRadius * 2f * board.colCount / 2f);
            // Unlike the insert tool, the marker sits half a row spacing below the row's position.
            float y = board.bubbleContainer.position.y + board.GetPositionOnBoard(gridPosition).y - board.verticalDistanceBetweenBubbles / 2f;
            preview.transform.position = new Vector3(x,y,0);
        }

        public override void OnHoverExit(LevelEditor levelEditor)
        {
            base.OnHoverExit(levelEditor);
            preview.SetActive(false);
        }
    }
}
