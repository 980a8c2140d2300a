/*
 * Places the board's bubble container above the top of the screen, then scrolls it by the board's
 * scroll amount for maxRowsOnScreen rows, either jumping there when instant is set or moving speed
 * units per second. OnEnter fixes target and direction; OnUpdate steps toward them.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter {
	
	[HutongGames.PlayMaker.ActionCategory("Bubble Shooter")]
	public class BubbleShooterScrollFromOffScreenTop : BubbleShooterAction {
		
		public bool instant = false;
		public float speed = 5f;
		public int maxRowsOnScreen = 10;
		
		Vector3 targetPosition;
		Vector3 direction;

		public override void OnEnter() {
			base.OnEnter();
			
			// position board correctly
			var bubbleContainerPosition = bubbleShooter.board.bubbleContainer.position;
			// World y of the screen's top edge.
			var cameraScreenToWorldScreenHeight = Camera.main.ScreenToWorldPoint(Vector3.up * Screen.height).y;
			// Raised by rowCount times row spacing: 10 rows 0.5 apart put y 5 units above that
			// edge.
			bubbleContainerPosition.y = cameraScreenToWorldScreenHeight + bubbleShooter.board.rowCount * bubbleShooter.board.verticalDistanceBetweenBubbles;
			bubbleShooter.board.bubbleContainer.position = bubbleContainerPosition;
			
			var scrollAmount = bubbleShooter.board.GetScrollAmount(maxRowsOnScreen, true);
			targetPosition = bubbleShooter.board.bubbleContainer.position + (scrollAmount * Vector3.up);
			direction = ( targetPosition - bubbleShooter.board.bubbleContainer.position ).normalized;

			if (instant) {
				bubbleShooter.board.bubbleContainer.position = targetPosition;
				Finish();
			}
		}

		public override void OnUpdate() {
			base.OnUpdate();
			
			// get distance
			float distanceLeftToScroll = ( targetPosition - bubbleShooter.board.bubbleContainer.position ).magnitude;
			// move a step toward it
			Vector3 motion = direction * speed * Time.deltaTime;

			// A zero step, from zero speed, zero delta time or a zero direction when nothing needs
			// scrolling, finishes instead of waiting forever.
			if (motion.magnitude <= float.Epsilon) {
				Finish();
				return;
			}

			// The last step is clamped to the remaining distance so the container stops exactly on
			// target.
			if (motion.magnitude >= distanceLeftToScroll) {
				motion = Vector3.ClampMagnitude(motion, distanceLeftToScroll);
				bubbleShooter.board.bubbleContainer.position += motion;
				Finish();
			} else {
				bubbleShooter.board.bubbleContainer.position += motion;
			}
		}

	}
	
}
