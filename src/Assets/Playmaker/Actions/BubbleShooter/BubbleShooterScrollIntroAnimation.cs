/*
 * Puts the bubble container's y at the screen's bottom edge, then scrolls it up by the board's
 * scroll amount for maxRowsOnScreen rows, instantly or over updates. Every cell's 2D collider is
 * switched off on entry and back on in OnExit, so bubbles cannot collide while the board moves.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter {
	[HutongGames.PlayMaker.ActionCategory("Bubble Shooter")]
	public class BubbleShooterScrollIntroAnimation : BubbleShooterAction {
		
		public bool instant = false;
		public float speed = 10f;
		public int maxRowsOnScreen = 10;
		
		Vector3 targetPosition;
		Vector3 direction;

		public override void OnEnter() {
			base.OnEnter();
			
			// position board correctly
			var screenToWorldPos = Camera.main.ScreenToWorldPoint(Vector3.zero);
			var bubbleContainerPosition = bubbleShooter.board.bubbleContainer.position;
			var bubbleContainerCameraScreenToWorldPositionY = screenToWorldPos.y;
			bubbleContainerPosition.y = bubbleContainerCameraScreenToWorldPositionY;
			bubbleShooter.board.bubbleContainer.position = bubbleContainerPosition;
			
			var scrollAmount = bubbleShooter.board.GetScrollAmount(maxRowsOnScreen, true);
			targetPosition = bubbleShooter.board.bubbleContainer.position + (scrollAmount * Vector3.up);
			// Direction is a unit vector, so the step length comes from speed alone.
			direction = ( targetPosition - bubbleShooter.board.bubbleContainer.position ).normalized;
			
			// Disabled before the instant check, so OnExit re-enables the colliders however the
			// action ends.
			DisableColliders();

			if (instant) {
				bubbleShooter.board.bubbleContainer.position = targetPosition;
				Finish();
			}
		}

		public override void OnExit() {
			EnableColliders();
			base.OnExit();
		}

		void DisableColliders() {
			foreach (var bubble in bubbleShooter.board.cells) {
				if (bubble != null) {
					bubble.collider2d.enabled = false;
				}
			}
		}

		/// <summary>
		/// Checks gameObject and collider2d for null as well, which DisableColliders does not.
		/// </summary>
		void EnableColliders() {
			foreach (var bubble in bubbleShooter.board.cells) {
				if (bubble != null) {
					if (bubble.gameObject != null) {
						if (bubble.collider2d != null) {
							bubble.collider2d.enabled = true;
						}
					}
				}
			}
		}

		public override void OnUpdate() {
			base.OnUpdate();
			
			// get distance
			var dist = speed;
			
			// Holding the primary mouse button doubles the pace, e.g. 10 to 20 units per second.
			if (Input.GetMouseButton(0)) {
				dist *= 2f;
			}
			
			float distanceLeftToScroll = ( targetPosition - bubbleShooter.board.bubbleContainer.position ).magnitude;
			// move a step
			Vector3 motion = direction * dist * Time.deltaTime;

			// A zero step, as when the target equals the start and direction is zero, finishes
			// instead of looping.
			if (motion.magnitude <= float.Epsilon) {
				Finish();
				return;
			}

			// The final step is clamped, e.g. a 0.5 step with 0.3 left moves 0.3 and finishes.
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
