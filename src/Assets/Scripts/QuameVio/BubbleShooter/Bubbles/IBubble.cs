using System;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	/// <summary>
	/// A bubble on the hex board, in the queue or in flight. It can be activated (its match or special rule),
	/// scheduled to pop, popped or dropped; its events let the shooter keep the board and the pool up to date.
	/// </summary>
	public interface IBubble : IGridCell, ISaveable
	{
		GameObject gameObject { get; }
		GameObject bubbleArt { get; }
		Collider2D collider2d { get; }

		Board board { get; set; }
		int bubbleType { get; set; }
		BubbleColorMask bubbleColorMask { get; set; }

		bool isAnchor { get; }
		bool isPoppable { get; }
		bool isScheduledToPop { get; }
		bool isPopped { get; }
		bool isDropped { get; }

		event Action<IBubble> ActivateEvent;
		event Action<IBubble> PopScheduledEvent;
		event Action<IBubble> PopEvent;
		event Action<IBubble> PopEndEvent;
		event Action<IBubble> DropEvent;
		event Action<IBubble> DropEndEvent;

		void Activate();
		void SchedulePop(float delay = 0f, bool activate = false);
		void Pop();
		void Drop();
		void AddLock();
		void RemoveLock();
	}
}
