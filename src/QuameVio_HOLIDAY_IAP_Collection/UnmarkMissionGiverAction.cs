/*
 * Clears the mission-giver marks on the placemat, then finishes at once.
 */
using HutongGames.PlayMaker;

namespace QuameVio.Lannodex
{
    [ActionCategory("Collection")]
    public class UnmarkMissionGiverAction : CollectionAction
    {
        public override void OnEnter()
        {
            base.OnEnter();

            placematPresenter.UnmarkMissionGivers();
            Finish();
        }
    }
}
