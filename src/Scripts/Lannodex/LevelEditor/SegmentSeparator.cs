/*
 * Draws horizontal divider lines across the level board, one above the first occupied row and one
 * every SegmentSize rows after that, but only while isVisible is true. Init must run after board
 * is assigned: it subscribes to board resizes, then waits five frames before the first draw. Every
 * draw destroys the earlier lines first, so lines are never stacked twice. LateUpdate keeps the
 * whole group aligned with the board's bubble container.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor {
    public class SegmentSeparator : MonoBehaviour {

        [SerializeField]
        private GameObject m_linePrefab;

        /// <summary>
        /// Hidden until the editor picks a boss game mode; the default segment is 10 rows.
        /// </summary>
        bool m_isVisible = false;
        int m_segmentSize = 10;
        const float Y_OFFSET = -0.45f;
        const float X_OFFSET = 5.18f;
        const float Y_OFFSET_GHOST_HOUSE = -0.92f;
        const float X_OFFSET_GHOST_HOUSE = 4.5f;

        List<GameObject> m_Instances = new List<GameObject>();

        public Board board { get; set; }

        public bool isVisible { 
            get {
                return m_isVisible;
            }

            // Setting true draws the lines right away; setting false destroys them.
            set {
                m_isVisible = value;
                if(m_isVisible) {
                    Redraw();
                }
                else {
                    Clear();
                }
            }
        }

        private void OnDestroy() {
            if(board) {
                board.BoardSizeChanged -= OnBoardSizeChanged;
            }
        }

        public void Init() {
            // Removing before adding means calling Init twice never subscribes the handler twice.
            board.BoardSizeChanged -= OnBoardSizeChanged;
            board.BoardSizeChanged += OnBoardSizeChanged;
            // Drops references to earlier lines without destroying them.
            m_Instances.Clear();
            StartCoroutine(WaitThenDisplay());
        }

        IEnumerator WaitThenDisplay() {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            // Re-runs the setter after the wait, so the lines are drawn or cleared against the
            // board as it then stands.
            isVisible = isVisible;
        }

        void LateUpdate() {
            // We'll keep this object positioned directly behind the board.
            transform.position = board.bubbleContainer.transform.position;
        }

        // Make the lines match the current size of the board.
        public void Redraw() {
            // Clear runs first, so turning visibility off and redrawing both end with no stale
            // lines.
            Clear();

            if(!isVisible) {
                return;
            }

            // Example with rows 2 to 25 and size 10: row 2 gets a line above it at row 1, the
            // counter reaches 10 at rows 11 and 21, and row 25 is not visited because the loop
            // stops before the last row.
            int groupNumber = 0;
            for(int row = board.firstOccupiedRow; row < board.lastOccupiedRow; row++) {
                groupNumber++;

                int rowToMakeSeparatorOn = row;

                bool redrawNow = false;
                if(groupNumber >= SegmentSize) {
                    groupNumber = 0;
                    redrawNow = true;
                }

                if(row == board.firstOccupiedRow) {
                    redrawNow = true;
                    rowToMakeSeparatorOn -= 1;
                }

                if(redrawNow) {
                    GameObject newLineInstance = Instantiate(m_linePrefab);
                    Vector2 rowPosition = board.GetPositionOnBoard(0, rowToMakeSeparatorOn);

                    newLineInstance.transform.parent = this.transform;
                    newLineInstance.transform.position = rowPosition + (Vector2)board.bubbleContainer.transform.position;
                    // The world position puts the line on the row; the constant local offset then
                    // shifts it right and down from that point.
                    newLineInstance.transform.localPosition = newLineInstance.transform.localPosition + new Vector3(X_OFFSET, Y_OFFSET, 0);
                    m_Instances.Add(newLineInstance);
                }
            }
        }

        // Destory the current instances and clear the list.
        public void Clear() {
            if(m_Instances.Count > 0) {
                foreach(GameObject instance in m_Instances) {
                    Destroy(instance);
                }
            }
            m_Instances.Clear();
        }

        public int SegmentSize {
            get {
                return m_segmentSize;
            }
            set {
                m_segmentSize = value;
                Redraw();
            }
        }

        void OnBoardSizeChanged(int col, int row) {
            Redraw();
        }

    }
}
