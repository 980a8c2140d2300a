/*
 * Brush that places an NPC as a group of NpcBubbles sharing npcId: a center flagged isCenter, plus
 * one bubble on each of the six positions returned by GetNeighbors. A click first deletes any NPC
 * group whose center is the clicked cell, a neighbor, or a neighbor of a non-center NPC neighbor.
 * It then clears every layer of the clicked cell and its neighbors, and only then builds the new
 * group. SetNpcId and the editor's OnValidate refresh the icon key, object name, name label and
 * animation from the MivilinDatabase. The animation arrives through a callback that replaces
 * whatever animation already sits under m_animParent.
 */
using QuameVio.BubbleShooter;
using QuameVio.BubbleShooter.LevelEditor;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace QuameVio.Lannodex.LevelEditor
{
    public class NpcBubblePaintable : BubblePaintable
    {
        [SerializeField]
        private MivilinDatabase m_mivilinDatabase;

        [SerializeField]
        [FormerlySerializedAs("m_mivilinIdText")]
        private Text m_mivilinNameText;

        [SerializeField]
        private RectTransform m_animParent;
        CollectionNpcAnimationLoader npcAnimLoader;

        private string npcId { get; set; }
        public override string iconKey { get { return npcId; } }

        /// <summary>
        /// Setting the id also refreshes the display through OnValidate.
        /// </summary>
        public void SetNpcId(string newNpcId)
        {
            npcId = newNpcId;
            OnValidate();
        }

        public override void OnClick(QuameVio.BubbleShooter.LevelEditor.LevelEditor levelEditor, GridPosition gridPosition)
        {
            // Old groups that overlap the new one are removed whole first, not just the cells the
            // new group will cover.
            DeleteNpcBubblesAround(levelEditor, gridPosition);
            DeleteBubbleAndNeighbors(levelEditor, gridPosition);

            Debug.Log("NpcBubblePaintable is running on Click.");
            CreateNpcBubbleAt(levelEditor, gridPosition);
        }

        private void CreateNpcBubbleAt(QuameVio.BubbleShooter.LevelEditor.LevelEditor levelEditor, GridPosition gridPosition)
        {
            var cells = levelEditor.board.GetCells(gridPosition);
            // The cell should be empty after the two deletions; a leftover is only logged, and the
            // new bubble is still set.
            if (cells != null && cells.Count > 0)
            {
                Debug.LogError("There was a problem clearing the board for the NpcBubble center.");
            }

            NpcBubble newBubble = GetBubble(levelEditor) as NpcBubble;
            newBubble.npcId = npcId;
            newBubble.isCenter = true;
            Debug.Log("Setting " + newBubble.GetType() + " at position " + gridPosition);
            SetCell(levelEditor.board, gridPosition, newBubble);

            // Each neighbor gets a non-center NpcBubble with the same npcId, which ties it to this
            // center.
            GridPosition[] neighbors = GetNeighbors(levelEditor, gridPosition);
            for (int i = 0; i < neighbors.Length; i++)
            {
                var neighborCells = levelEditor.board.GetCells(neighbors[i]);
                if (neighborCells != null && neighborCells.Count > 0)
                {
                    Debug.LogError("There was a problem clearing the board for the NpcBubble neighbors.");
                }

                NpcBubble neighborBubble = GetBubble(levelEditor) as NpcBubble;
                neighborBubble.isCenter = false;
                neighborBubble.npcId = npcId;
                SetCell(levelEditor.board, neighbors[i], neighborBubble);
            }
        }

        private void DeleteNpcBubblesAround(QuameVio.BubbleShooter.LevelEditor.LevelEditor levelEditor, GridPosition gridPosition)
        {
            IBubble clickedBubble = levelEditor.board.GetCell(gridPosition, 0);
            NpcBubble clickedNpc;
            // Clicking a center removes its whole group at once and skips the neighbor search.
            if (clickedBubble is NpcBubble)
            {
                clickedNpc = clickedBubble as NpcBubble;
                if (clickedNpc.isCenter)
                {
                    Debug.Log("Found NpcBubble center.");
                    DeleteBubbleAndNeighbors(levelEditor, gridPosition);
                    return;
                }
                else
                {
                    Debug.Log("Did not find NpcBubble center.");
                }
            }

            Debug.Log("We didn't click on a center bubble. Checking neighbors.");

            GridPosition[] neighbors = GetNeighbors(levelEditor, gridPosition);
            for (int i = 0; i < neighbors.Length; i++)
            {
                FindCenterNpcAndDelete(levelEditor, neighbors[i]);
            }
        }

        /// <summary>
        /// At a neighbor position, a center is deleted with its group, and a non-center NPC has its
        /// own neighbors searched for a center. Anything else is ignored. Clicking just outside a
        /// group thus reaches the group's edge bubble here, whose neighbor is the center.
        /// </summary>
        private void FindCenterNpcAndDelete(QuameVio.BubbleShooter.LevelEditor.LevelEditor levelEditor, GridPosition gridPosition)
        {
            IBubble currentBubble = levelEditor.board.GetCell(gridPosition, 0);
            NpcBubble currentNpc = currentBubble as NpcBubble;
            if (currentNpc == null)
            {
                return;
            }

            if (currentNpc.isCenter)
            {
                Debug.Log("Found NpcBubble center.");
                DeleteBubbleAndNeighbors(levelEditor, gridPosition);
                return;
            }

            GridPosition[] neighbors = GetNeighbors(levelEditor, gridPosition);
            for (int i = 0; i < neighbors.Length; i++)
            {
                // Only layer 0 is examined when looking for NPC bubbles.
                NpcBubble neighborBubble = levelEditor.board.GetCell(neighbors[i], 0) as NpcBubble;
                if (neighborBubble != null && neighborBubble.isCenter)
                {
                    Debug.Log("Found NpcBubble center.");
                    DeleteBubbleAndNeighbors(levelEditor, neighbors[i]);
                }
            }
        }

        /// <summary>
        /// Clears every layer at the position and at each neighbor. Each position's bubble list is
        /// read before RemoveCells, then its game objects are destroyed back to front.
        /// </summary>
        private void DeleteBubbleAndNeighbors(QuameVio.BubbleShooter.LevelEditor.LevelEditor levelEditor, GridPosition gridPosition)
        {
            GridPosition[] neighbors = GetNeighbors(levelEditor, gridPosition);

            var cells = levelEditor.board.GetCells(gridPosition);
            levelEditor.board.RemoveCells(gridPosition);
            for (int i = cells.Count - 1; i >= 0; i--)
            {
                Destroy(cells[i].gameObject);
            }

            for (int i = 0; i < neighbors.Length; i++)
            {
                var neighborCells = levelEditor.board.GetCells(neighbors[i]);
                levelEditor.board.RemoveCells(neighbors[i]);
                for (int j = neighborCells.Count - 1; j >= 0; j--)
                {
                    Destroy(neighborCells[j].gameObject);
                }
            }
        }

        /// <summary>
        /// Six GridPosition slots are allocated up front and filled by board.GetNeighborIndices.
        /// </summary>
        private GridPosition[] GetNeighbors(QuameVio.BubbleShooter.LevelEditor.LevelEditor levelEditor, GridPosition gridPosition)
        {
            GridPosition[] neighbors = new GridPosition[6];
            for (int i = 0; i < neighbors.Length; i++)
            {
                neighbors[i] = new GridPosition();
            }
            levelEditor.board.GetNeighborIndices(gridPosition, neighbors);
            return neighbors;
        }

        /// <summary>
        /// Runs in the editor when inspector values change, and also from SetNpcId. It does nothing
        /// while npcId is empty. An unknown id only renames the object with an UNKNOWN prefix and
        /// leaves the label and animation unchanged.
        /// </summary>
        private void OnValidate()
        {
            if( !string.IsNullOrEmpty(npcId) )
            {
                m_iconKey = npcId;

                MivilinData mivilinData = new MivilinData();
                if( m_mivilinDatabase.TryGetData(npcId, out mivilinData) )
                {
                    gameObject.name = "NpcBubblePaintable-" + npcId;
                    SetPaintableAnim(npcId);
                    m_mivilinNameText.text = m_mivilinDatabase.GetName(npcId);
                } else {
                    Debug.LogError("Cannot find npcId " + npcId);
                    gameObject.name = "UNKNOWN-NpcBubblePaintable-" + npcId;
                }
            }
        }

        void SetPaintableAnim(string npcId)
        {
            // The loader is created once and reused for later id changes.
            if (npcAnimLoader == null)
                npcAnimLoader = new CollectionNpcAnimationLoader(this);

            // The loaded animation is handed to HandleNpcAnimLoaded, which finishes placing it.
            npcAnimLoader.GetAnimInstance(npcId, HandleNpcAnimLoaded, null);
        }

        void HandleNpcAnimLoaded(CollectNpcAnimController instantiatedNpcAnim)
        {
            CollectNpcAnimController currentAnimRoot = m_animParent.GetComponentInChildren<CollectNpcAnimController>();
            if (currentAnimRoot != null)
            {
                // Destroy is used in play mode and DestroyImmediate in edit mode, where Unity does
                // not allow Destroy.
                if (Application.isPlaying)
                    Object.Destroy(currentAnimRoot.gameObject);
                else
                    Object.DestroyImmediate(currentAnimRoot.gameObject);
            }

            // The new animation is parented under m_animParent and reset to unit scale at its
            // local origin.
            instantiatedNpcAnim.transform.SetParent(m_animParent);
            instantiatedNpcAnim.transform.localScale = Vector3.one;
            instantiatedNpcAnim.transform.localPosition = Vector3.zero;
        }

    }
}
