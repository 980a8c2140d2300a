/*
 * Sends yesEvent when a mission NPC is saved as earned but not yet awarded
 * (missionNpcNotYetAwarded is non-empty), otherwise noEvent; the sent event, not Finish, moves the
 * FSM on.
 */
using HutongGames.PlayMaker;

namespace QuameVio.Lannodex
{
    [ActionCategory("Collection")]
    public class WasMivilinCollectedAction : CollectionAction
    {
        public FsmEvent yesEvent;
        public FsmEvent noEvent;

        public override void OnEnter()
        {
            base.OnEnter();

            bool wasMivilinCollected = !string.IsNullOrEmpty(saveService.playerData.missionNpcNotYetAwarded);

            if (wasMivilinCollected)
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
