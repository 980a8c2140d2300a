/*
 * A PlayMaker action that grants the NEW_USER_COINS amount once. The grant is recorded under a
 * fixed transaction key, the game is saved and a coin-count change is announced, and the action
 * always finishes.
 */
using HutongGames.PlayMaker;
// ReSharper disable InconsistentNaming

namespace QuameVio.Lannodex
{
	[ActionCategory( "Collection" )]
	public class AddNewPlayerCoinsMaybeAction : CollectionAction
    {
		//##########################################################
		public override void OnEnter()
        {
			base.OnEnter();
            // The key in coinTransactions marks the grant as done, so running the action again
            // adds nothing.
            if (saveService != null && saveService.playerData != null &&
                !saveService.playerData.coinTransactions.ContainsKey("e474d574"))
            {
                int newCoins = GameConstants.GetInt("NEW_USER_COINS");
                // Only logs when the balance is already above zero; the coins are still added.
                if(saveService.playerData.coins > 0)
                {
                    LogIt.Error("AddNewPlayerCoinsMaybeAction", "Double granting coins");
                }
                saveService.playerData.coins += newCoins;
                saveService.playerData.coinTransactions.Add("e474d574", newCoins);
                saveService.Save(null);
                coinInventory.DispatchCoinCountChangedEvent();
            }
			Finish();
		}
	}
}
