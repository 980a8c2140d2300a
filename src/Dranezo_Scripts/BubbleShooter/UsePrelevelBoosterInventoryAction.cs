/*
 * PlayMaker action that, on entering its state, takes one of each pre-level booster listed in the
 * level configuration under "startBoosters" out of the player's saved booster inventory. It saves
 * only if something was removed, then finishes at once. The save service is looked up in the scene
 * on the first entry and kept in a field for later entries. LevelConfigHasStartingBooster reads
 * the configured set again for each of the four booster types checked.
 */
using System.Collections.Generic;
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex
{
    [HutongGames.PlayMaker.ActionCategory("Bubble Shooter")]
    public class UsePrelevelBoosterInventoryAction : BubbleShooterAction
    {
        private QuameVio.Lannodex.LannodexSaveService saveService;

        public override void OnEnter()
        {
            base.OnEnter();

            //Bubble shooter is singleton but save service is not
            if (this.saveService == null)
            {
                saveService = UnityEngine.Object.FindObjectOfType<QuameVio.Lannodex.LannodexSaveService>();
            }

            // Set by any removal so that the save below runs only when the inventory changed. For
            // example, a level listing only Aimline removes one Aimline and saves once.
            bool anyRemoved = false;
            if (LevelConfigHasStartingBooster(BoosterType.Aimline))
            {
                saveService.playerData.boosterInventory.Remove(BoosterType.Aimline, 1);
                anyRemoved = true;
            }
            if (LevelConfigHasStartingBooster(BoosterType.MoreBubbles))
            {
                saveService.playerData.boosterInventory.Remove(BoosterType.MoreBubbles, 1);
                anyRemoved = true;
            }
            if (LevelConfigHasStartingBooster(BoosterType.QueueExtend))
            {
                saveService.playerData.boosterInventory.Remove(BoosterType.QueueExtend, 1);
                anyRemoved = true;
            }
            if (LevelConfigHasStartingBooster(BoosterType.SuperFill))
            {
                saveService.playerData.boosterInventory.Remove(BoosterType.SuperFill, 1);
                anyRemoved = true;
            }

            if (anyRemoved)
            {
                saveService.Save();
            }

            Finish();
        }

        private bool LevelConfigHasStartingBooster(BoosterType boosterType)
        {
            string key = "startBoosters";
            var ids = BaseGameInitializer.GetLevelConfiguration<System.Collections.Generic.HashSet<string>>(key);
            if (ids == null)
            {
                return false;
            }
            else
            {
                // Matches on the enum member's name, so the config set must hold strings spelled
                // exactly like the BoosterType member, such as "Aimline". A null set (no such key)
                // means no starting boosters.
                return ids.Contains(boosterType.ToString());
            }
        }
    }
}
