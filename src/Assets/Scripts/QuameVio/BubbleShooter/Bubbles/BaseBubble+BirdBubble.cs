/*
 * Pops at once when touched before activation, if it is poppable. When notified of a pop, it
 * checks its six neighbors on layer 0 and, unless one is an unpopped bubble of another type,
 * schedules its own pop 0.7 seconds later. A bird already popped, dropped or scheduled ignores the
 * notification.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	public class BirdBubble : BaseBubble, IHandleBubbleTouchBeforeActivation, IHandleBubblePop
	{
		public virtual void OnBubbleTouchBeforeActivation(IBubble bubble)
		{
			if (!isPoppable) return;
			Pop();
		}

		public virtual void OnBubblePopped(IBubble bubble)
		{
			if (isPopped || isDropped || isScheduledToPop) {
				return;
			}

			bool createBird = false;

			board.GetNeighborIndices(col, row, neighborIndices);
			foreach (var n in neighborIndices)
			{
				var neighborBubble = board.GetCell(n, 0);
				if (neighborBubble != null && !neighborBubble.isPopped && neighborBubble.bubbleType != bubbleType) {
					createBird = true;
					break;
				}
			}
			if (!createBird) {
				SchedulePop(0.7f, false);
			}
		}

		public virtual void OnBubblePopEnded(IBubble bubble)
		{
		}

		public override void OnSpawn()
		{
			SetArt(artPrefab, artPlacement);
			base.OnSpawn();
		}

		[SerializeField] private GameObject artPrefab;

		/// <summary>
		/// Six reusable slots handed to board.GetNeighborIndices on every pop check.
		/// </summary>
		private GridPosition[] neighborIndices = new GridPosition[] {new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition()};

	}

}
