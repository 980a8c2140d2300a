/*
 * Level data for this game, adding to PlaceholderLevelData the game mode, super settings, freeze
 * count, location and boss counter attacks. isBossLevel and superMivilinId are derived from the
 * stored strings. GetLevelCollectObjectives counts item and NPC bubbles in the layout to build the
 * collect goals.
 */
using System.Collections.Generic;
using UnityEngine;
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex {
    public class LannodexLevelData : PlaceholderLevelData {

        public string gameMode { get; set; }
        public string superType { get; set; }
        public string superColor { get; set; }
        public int superBubblesRequired { get; set; }
        public int freezeBallsRequired { get; set; }
        public string location { get; set; }

        public const string resourcesLoadPath = "LevelData/";
        public const string endlessPlaylistPath = "LevelData/EndlessPlaylist/";

        public bool isBossLevel {
            get {
                // gameMode is stored as a string and compared with the GameMode enum names.
                return (gameMode == GameMode.BossOnly.ToString() || gameMode == GameMode.BossWithNpc.ToString());
            }
        }

        /// <summary>
        /// Null until set; CounterAttackPresenter creates a six-slot array when it needs one.
        /// </summary>
        public CounterAttackSetting[] bossCounterAttacks { get; set; }

        public string superMivilinId {
            get {
                // Maps the four known super type strings to IDs; any other value, including null
                // or "None", logs an error and returns null.
                switch (superType) {
                    case "North":
                        return "Smurfette";
                    case "Bounce":
                        return "ClumsyMivilin";
                    case "Bomb":
                        return "HeftyMivilin";
                    case "V Split":
                        return "BrainyMivilin";
                }
                LogIt.Error("LannodexLevelData", "Unable to find superMivilinId for superType " + superType);
                return null;
            }
        }

        /// <summary>
        /// Returns null for BossOnly and PopBubbles. Otherwise each item or NPC bubble adds one to
        /// its ID's count, and bubbles with no ID are skipped. Example: three bubbles of one item
        /// and one NPC bubble give two entries with totalQuantity 3 and 1.
        /// </summary>
        public ItemProgress[] GetLevelCollectObjectives() {
            if (gameMode == GameMode.BossOnly.ToString() ||
                gameMode == GameMode.PopBubbles.ToString()) {
                return null;
            }
            Dictionary<string, int> collectItemMap = new Dictionary<string, int>();
            for (int i = 0; i < this.bubbles.Count; ++i) {
                string stringId = null;
                if (this.bubbles[i].bubbleType == BubbleType.ItemBubble) {
                    stringId = ItemBubble.GetItemId(bubbles[i].bubbleData);
                } else if (this.bubbles[i].bubbleType == BubbleType.NpcBubble) {
                    stringId = NpcBubble.GetNpcId(this.bubbles[i].bubbleData);
                }
                if (string.IsNullOrEmpty(stringId)) {
                    continue;
                }
                if (!collectItemMap.ContainsKey(stringId)) {
                    collectItemMap.Add(stringId,1);
                } else {
                    collectItemMap[stringId] += 1;
                }
            }
            // Entries follow the dictionary's enumeration order, and before and after quantities
            // start at zero.
            ItemProgress[] result = new ItemProgress[collectItemMap.Count];
            int count = 0;
            foreach (var kvp in collectItemMap) {
                result[count].stringId = kvp.Key;
                result[count].beforeQuantity = 0;
                result[count].afterQuantity = 0;
                result[count].totalQuantity = kvp.Value;
                count++;
            }
            return result;
        }
    }
}
