/*
 * A board whose columns wrap around horizontally, shifted by spinOffsetX so the grid can be spun
 * sideways with the A and D keys. Positions, hit lookups and neighbor columns are all taken modulo
 * the board's width. Changing the offset repositions every bubble.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class SpinningBoard : Board
    {
        private float m_spinOffsetX;
        /// <summary>
        /// The wrap width is the x of the last column in row 0 plus one cell radius. It is computed
        /// on first use and never refreshed.
        /// </summary>
        private float? cachedMaxX;

        private bool inited = false;

        public float spinOffsetX
        {
            get { return m_spinOffsetX; }
            set
            {
                var temp = m_spinOffsetX;
                m_spinOffsetX = value;

                if (temp != m_spinOffsetX)
                {
                    RepositionBubbles();
                }
            }
        }

        public override void Init()
        {
            base.Init();
            inited = true;
        }

        public override bool IsValidGridPosition(int col, int row)
        {
            // Only col has an upper bound; any non-negative row is accepted.
            if (col < 0 || row < 0 || col >= colCount) return false;
            return true;
        }

        public override Vector2 GetPositionOnBoard(int col, int row)
        {
            if (cachedMaxX == null || cachedMaxX == null)
            {
                cachedMaxX = cachedMaxX ?? (base.GetPositionOnBoard(colCount - 1, 0).x + cellRadius);
            }
            Vector2 pos = base.GetPositionOnBoard(col, row);
            // Example: with width 10 and base x 3, offset 8 gives (3+8)%10 = 1. Offset -5 gives
            // -2, which the next step lifts to 8, because C# % keeps the sign of the dividend.
            pos.x = (pos.x + spinOffsetX) % (cachedMaxX.Value);
            if (pos.x < 0)
            {
                pos.x = pos.x + cachedMaxX.Value;
            }
            return pos;
        }

        public override GridPosition GetIndexFromLocalPoint(Vector2 localPosition)
        {
            if (cachedMaxX == null || cachedMaxX == null)
            {
                cachedMaxX = cachedMaxX ?? (base.GetPositionOnBoard(colCount - 1, 0).x + cellRadius);
            }

            // Inverse of GetPositionOnBoard: with width 10 and offset 8, x 1 maps back to (1-8)%10
            // = -7, which becomes 3.
            localPosition.x = (localPosition.x - spinOffsetX) % (cachedMaxX.Value);
            if (localPosition.x < 0)
            {
                localPosition.x = localPosition.x + cachedMaxX.Value;
            }
            return base.GetIndexFromLocalPoint(localPosition);
        }

        public override void GetNeighborIndices(int col, int row, GridPosition[] output)
        {
            base.GetNeighborIndices(col, row, output);

            // GridPosition must be a reference type for this assignment to compile, so the entries
            // in output change in place; for example, col -1 on 8 columns becomes 7.
            foreach (GridPosition gridPosition in output)
            {
                gridPosition.col = gridPosition.col % colCount;
                if (gridPosition.col < 0)
                {
                    gridPosition.col += colCount;
                }
            }
        }

        void Update()
        {
            if (!inited)
            {
                return;
            }

            // Holding a key moves the offset by 3 world units per second. The setter repositions
            // bubbles only when the value actually changes.
            if (Input.GetKey(KeyCode.A))
            {
                spinOffsetX -= Time.deltaTime * 3f;
            }
            if (Input.GetKey(KeyCode.D))
            {
                spinOffsetX += Time.deltaTime * 3f;
            }
        }
    }
}
