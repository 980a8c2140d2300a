/*
 * Places one cell marker on each valid grid position of the assigned board, parented to this
 * object at the board's local cell positions. Every frame it also follows the board's bubble
 * container. Assigning a board moves the size-changed subscription from the old board to the new
 * one and rebuilds the markers, as does any resize. When hidden, or without a board or prefab, no
 * markers exist. OnDestroy drops the subscription.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor
{
    /// <summary>
    /// Shows the cells of the level editor's board: one cell marker on every valid grid position, kept behind
    /// the board as it scrolls and rebuilt when the board changes size.
    /// </summary>
    public class BoardGridDrawer : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_cellPrefab;

        [SerializeField]
        private bool m_isVisible = true;

        private Board m_board;
        private readonly List<GameObject> m_cells = new List<GameObject>();

        public Board board
        {
            get { return m_board; }
            set
            {
                // Unsubscribes from the previous board first, so its resizes stop rebuilding this
                // grid. Assigning the same board again unsubscribes and resubscribes, which leaves
                // a single handler.
                if (m_board != null)
                {
                    m_board.BoardSizeChanged -= HandleBoardSizeChanged;
                }

                m_board = value;

                if (m_board != null)
                {
                    m_board.BoardSizeChanged += HandleBoardSizeChanged;
                }
                Redraw();
            }
        }

        public bool isVisible
        {
            get { return m_isVisible; }
            set
            {
                m_isVisible = value;
                Redraw();
            }
        }

        public int cellCount
        {
            get { return m_cells.Count; }
        }

        private void LateUpdate()
        {
            // Keep the grid directly behind the board.
            if (m_board != null && m_board.bubbleContainer != null)
            {
                transform.position = m_board.bubbleContainer.position;
            }
        }

        private void OnDestroy()
        {
            if (m_board != null)
            {
                m_board.BoardSizeChanged -= HandleBoardSizeChanged;
            }
        }

        public void Redraw()
        {
            // Clear runs before every early return, so hiding the grid or removing the board
            // destroys the existing markers.
            Clear();

            if (!m_isVisible || m_board == null || m_cellPrefab == null)
            {
                return;
            }

            if (m_board.bubbleContainer != null)
            {
                // Aligns this object with the container before placing cells, so the local
                // positions below match the bubbles on the first frame.
                transform.position = m_board.bubbleContainer.position;
            }

            for (int row = 0; row < m_board.rowCount; row++)
            {
                for (int col = 0; col < m_board.colCount; col++)
                {
                    if (!m_board.IsValidGridPosition(col, row))
                    {
                        continue;
                    }

                    GameObject cell = Instantiate(m_cellPrefab, transform);
                    cell.name = "Cell " + col + "," + row;
                    cell.transform.localPosition = m_board.GetPositionOnBoard(col, row);
                    // Activated explicitly, so the prefab may be stored inactive and still produce
                    // visible markers.
                    cell.SetActive(true);
                    m_cells.Add(cell);
                }
            }
        }

        private void Clear()
        {
            foreach (GameObject cell in m_cells)
            {
                if (cell != null)
                {
                    // Destroy is deferred to the end of the frame, but the list is emptied at
                    // once, so cellCount drops to zero immediately.
                    Destroy(cell);
                }
            }
            m_cells.Clear();
        }

        private void HandleBoardSizeChanged(int colCount, int rowCount)
        {
            // The new sizes are ignored because Redraw reads rowCount and colCount from the board
            // itself.
            Redraw();
        }
    }
}
