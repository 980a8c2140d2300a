/*
 * Shows each of the three boosters' lock state and inventory count, and turns button taps into
 * request events. Setup stores the save service and refreshes the buttons once. Begin subscribes
 * to the three buttons' clicks and to the inventory's update event, so counts follow the inventory
 * while the level runs. Finish removes those same handlers, so each Begin should be paired with
 * one Finish to avoid duplicate subscriptions. Without a save service the buttons are never
 * refreshed, but taps are still forwarded.
 */
using System;
using UnityEngine;

namespace QuameVio.Lannodex {
    /// <summary>
    /// The boosters the player can use during a level (rainbow bubble, super fill, aim line): their counts from the
    /// inventory, locked until the level that unlocks them; a tap asks for the booster.
    /// </summary>
    public class InGameBoosterHud : MonoBehaviour {
        public event Action RainbowBubbleRequested;
        public event Action SuperFillRequested;
        public event Action AimLineRequested;

        [SerializeField] private BoosterDatabase m_boosterDatabase;
        [SerializeField] private BoosterButton m_rainbowBubbleButton;
        [SerializeField] private BoosterButton m_superFillButton;
        [SerializeField] private BoosterButton m_aimLineButton;

        public LannodexSaveService saveService { get; private set; }

        public void Setup(LannodexSaveService saveService) {
            this.saveService = saveService;
            UpdateInventoryCount();
        }

        public void Begin() {
            m_rainbowBubbleButton.Clicked += HandleRainbowBubbleClicked;
            m_superFillButton.Clicked += HandleSuperFillClicked;
            m_aimLineButton.Clicked += HandleAimLineClicked;
            // Setup may not have run or may have been given null, so the inventory subscription is
            // skipped rather than dereferencing a null service.
            if (saveService != null) {
                saveService.playerData.boosterInventory.onInventoryUpdated += UpdateInventoryCount;
            }
            UpdateInventoryCount();
        }

        public void Finish() {
            m_rainbowBubbleButton.Clicked -= HandleRainbowBubbleClicked;
            m_superFillButton.Clicked -= HandleSuperFillClicked;
            m_aimLineButton.Clicked -= HandleAimLineClicked;
            if (saveService != null) {
                saveService.playerData.boosterInventory.onInventoryUpdated -= UpdateInventoryCount;
            }
        }

        private void UpdateInventoryCount() {
            if (saveService == null) {
                return;
            }
            LannodexPlayerData playerData = saveService.playerData;
            // Locks are judged against the level after the highest completed index: for example, a
            // highest index of 4 tests level 5.
            int level = playerData.highestLevelCompletedIndex + 1;
            Show(m_rainbowBubbleButton, BoosterType.RainbowBubble, playerData, level);
            Show(m_superFillButton, BoosterType.SuperFill, playerData, level);
            Show(m_aimLineButton, BoosterType.Aimline, playerData, level);
        }

        private void Show(BoosterButton button, BoosterType booster, LannodexPlayerData playerData, int level) {
            // The lock state and the quantity are set independently, so a locked booster still
            // gets its count.
            button.isLocked = m_boosterDatabase.BoosterIsLocked(booster, level);
            button.quantity = playerData.boosterInventory.GetQuantity(booster);
        }

        private void HandleRainbowBubbleClicked() {
            // An event with no subscribers is null, and invoking it would throw a
            // NullReferenceException.
            if (RainbowBubbleRequested != null) {
                RainbowBubbleRequested();
            }
        }

        private void HandleSuperFillClicked() {
            if (SuperFillRequested != null) {
                SuperFillRequested();
            }
        }

        private void HandleAimLineClicked() {
            if (AimLineRequested != null) {
                AimLineRequested();
            }
        }
    }
}
