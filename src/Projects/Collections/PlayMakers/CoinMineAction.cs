/*
 * A PlayMaker action that runs the coin mine controller once on entering its state and then
 * finishes at once.
 */
using HutongGames.PlayMaker;

namespace QuameVio.Lannodex
{
	//##########################################################
	[ActionCategory( "Collection" )]
	public class CoinMineAction : CollectionAction
	{
        PlacematModel m_savedModel;
        
		//##########################################################
		public override void OnEnter()
        {
			base.OnEnter();
            coinMineController.Run();
			Finish();
		}
	}
}
