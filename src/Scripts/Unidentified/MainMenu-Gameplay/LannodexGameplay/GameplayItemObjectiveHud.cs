/*
 * Shows up to two collection goals of the level and keeps their counts current during play. Setup
 * reads goals only from a shooter that is a collection level, and it hides the whole HUD when
 * there are none. Each goal gets one slot; a third or later goal is not shown. UpdateProgress and
 * GetItemTransform find a slot by id among the slots Setup left active, so they depend on Setup
 * having run first.
 */
using UnityEngine;

namespace QuameVio.Lannodex {
    /// <summary>The collection goals of the level (items or the mivilin to rescue), up to two, with their progress.</summary>
    public class GameplayItemObjectiveHud : MonoBehaviour {
        [SerializeField] private SingleItemObjectiveHud m_firstObjective;
        [SerializeField] private SingleItemObjectiveHud m_secondObjective;

        public RectTransform firstIconTransform {
            get { return m_firstObjective.iconTransform; }
        }

        public RectTransform secondIconTransform {
            get { return m_secondObjective.iconTransform; }
        }

        public void Setup(BubbleShooter.BubbleShooter bubbleShooter) {
            ICollectionBubbleShooter collectionShooter = bubbleShooter as ICollectionBubbleShooter;
            // A shooter that is not an ICollectionBubbleShooter, or is not a collection level,
            // gets an empty array, so both slots and the HUD itself are deactivated.
            ItemGoal[] goals = collectionShooter != null && collectionShooter.isCollectionLevel ? collectionShooter.collectionGoals : new ItemGoal[0];

            gameObject.SetActive(goals.Length > 0);
            SetupObjective(m_firstObjective, goals, 0);
            SetupObjective(m_secondObjective, goals, 1);
        }

        private void SetupObjective(SingleItemObjectiveHud objective, ItemGoal[] goals, int index) {
            // With one goal, index 1 is unused: the second slot is hidden and keeps whatever id it
            // had, which GetObjective then ignores because the slot is inactive.
            bool used = index < goals.Length;
            objective.gameObject.SetActive(used);
            if (used) {
                objective.itemId = goals[index].itemName;
                objective.requiredQuantity = goals[index].totalQuantity;
                objective.completedQuantity = goals[index].currentQuantity;
            }
        }

        public void UpdateProgress(ItemProgress itemProgress) {
            SingleItemObjectiveHud objective = GetObjective(itemProgress.stringId);
            if (objective == null) {
                LogIt.Error("GameplayItemObjectiveHud", "No objective for " + itemProgress.stringId);
                return;
            }
            // Sets the absolute count after the collection rather than adding to the shown count.
            objective.completedQuantity = itemProgress.afterQuantity;
        }

        /// <summary>Where a collected item or mivilin flies to, or null when it is not a goal.</summary>
        public Transform GetItemTransform(string itemOrNpcId) {
            SingleItemObjectiveHud objective = GetObjective(itemOrNpcId);
            return objective != null ? objective.iconTransform : null;
        }

        private SingleItemObjectiveHud GetObjective(string itemId) {
            // Only active slots match, so a hidden slot's stale id is never found; if both goals
            // share an id, the first slot wins.
            foreach (SingleItemObjectiveHud objective in new[] { m_firstObjective, m_secondObjective }) {
                if (objective.gameObject.activeSelf && objective.itemId == itemId) {
                    return objective;
                }
            }
            return null;
        }
    }
}
