using HutongGames.PlayMaker;

namespace QuameVio.BubbleShooter {

	/// <summary>Sends yesEvent when the shooter's current segment is clear (boss: no freeze ball, no NPC centre left), else noEvent.</summary>
	[ActionCategory("Bubble Shooter")]
	public class SegmentedBubbleShooterIsSegmentClear : SegmentedBubbleShooterAction {

		public FsmEvent yesEvent;
		public FsmEvent noEvent;

		public override void OnEnter() {
			base.OnEnter();
			Fsm.Event(segmentedBubbleShooter.IsSegmentClear() ? yesEvent : noEvent);
		}
	}

	/// <summary>
	/// Drops what is left of the segment and puts the next one on the board; finishes on SegmentLoadedEvent. Sends
	/// noSegmentEvent when the last segment is already on the board.
	/// </summary>
	[ActionCategory("Bubble Shooter")]
	public class SegmentedBubbleShooterLoadNextSegment : SegmentedBubbleShooterAction {

		public FsmEvent noSegmentEvent;

		public override void OnEnter() {
			base.OnEnter();
			segmentedBubbleShooter.SegmentLoadedEvent += OnSegmentLoaded;
			if (!segmentedBubbleShooter.LoadNextSegment()) {
				Fsm.Event(noSegmentEvent);
			}
		}

		void OnSegmentLoaded() {
			Finish();
		}

		public override void OnExit() {
			segmentedBubbleShooter.SegmentLoadedEvent -= OnSegmentLoaded;
			base.OnExit();
		}
	}
}
