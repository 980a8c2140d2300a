/*
 * Branches the FSM on missionService.GetAllItemsAreCollected, sending yesEvent when true and
 * noEvent when false, without calling Finish.
 */
using HutongGames.PlayMaker;

namespace QuameVio.Lannodex
{
    [ActionCategory("Collection")]
    public class WereAllItemsCollectedAction : CollectionAction
    {
        public FsmEvent yesEvent;
        public FsmEvent noEvent;

        public override void OnEnter()
        {
            base.OnEnter();

            if (missionService.GetAllItemsAreCollected())
            {
                Fsm.Event(yesEvent);
            }
            else
            {
                Fsm.Event(noEvent);
            }
        }
    }
}
