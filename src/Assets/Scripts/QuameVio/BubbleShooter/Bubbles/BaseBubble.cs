/*
 * Models one bubble on the board: its grid cell, type, colour mask, lock count, and its pop and
 * drop state. SchedulePop starts a coroutine that waits, optionally calls Activate, then calls
 * Pop. Pop and Drop each set their flag, raise their event and start a coroutine that plays the
 * pooled pop effect, hides the art and collider, and raises the matching end event. OnSpawn resets
 * this state on each reuse, called either by the pool or by Awake for plain instantiation.
 * OnDespawn stops coroutines and drops every subscriber, so a reused instance starts with no
 * listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace QuameVio.BubbleShooter
{
	/// <summary>
	/// The base of every bubble: its cell, state and locks, the Activate / SchedulePop / Pop / Drop sequence with
	/// its events, the pooled art, and the level data every bubble saves (its cell).
	/// </summary>
	public class BaseBubble : MonoBehaviour, IBubble, IPoolable, IHandleOnOffScreen
	{
		#region Events

		/// <summary>
		/// Each event is raised with this bubble as its argument; OnDespawn sets all six to null.
		/// </summary>
		public event Action<IBubble> ActivateEvent;
		public event Action<IBubble> PopScheduledEvent;
		public event Action<IBubble> PopEvent;
		public event Action<IBubble> PopEndEvent;
		public event Action<IBubble> DropEvent;
		public event Action<IBubble> DropEndEvent;

		#endregion

		#region Serialized

		[SerializeField] protected Transform artPlacement;
		[SerializeField] protected GameObject popEffectPrefab;
		[SerializeField] protected AudioClip popSfx;
		[SerializeField] protected bool disableAnimatorOnHide;
		/// <summary>
		/// The serialized value becomes the default layer on the first OnSpawn, and every later
		/// spawn restores it.
		/// </summary>
		[SerializeField] private bool m_isAnchor;
		[SerializeField] private int m_layer;
		[SerializeField] private bool m_shouldPersistInPool;

		#endregion

		#region Properties

		public int col { get; set; }
		public int row { get; set; }

		public virtual int layer
		{
			get { return m_layer; }
			protected set { m_layer = value; }
		}

		public Board board { get; set; }
		public int bubbleType { get; set; }

		protected BubbleColorMask m_bubbleColorMask;
		public virtual BubbleColorMask bubbleColorMask
		{
			get { return m_bubbleColorMask; }
			set { m_bubbleColorMask = value; }
		}

		public GameObject bubbleArt { get; private set; }

		private Collider2D m_collider2d;
		public Collider2D collider2d
		{
			get
			{
				if (!m_collider2d)
				{
					m_collider2d = GetComponent<Collider2D>();
				}
				return m_collider2d;
			}
		}

		public bool isAnchor { get { return m_isAnchor; } }

		/// <summary>
		/// Counts AddLock calls not yet matched by RemoveLock; isPoppable is true only at zero, but
		/// SchedulePop and Pop do not check it themselves.
		/// </summary>
		protected int m_lockCount;
		public virtual bool isPoppable { get { return m_lockCount <= 0; } }

		public bool isScheduledToPop { get; private set; }
		public bool isPopped { get; private set; }
		public bool isDropped { get; private set; }

		public bool shouldPersistInPool
		{
			get { return m_shouldPersistInPool; }
			set { m_shouldPersistInPool = value; }
		}

		public GameObject prefab { get; set; }

		#endregion

		private int? m_defaultLayer;
		/// <summary>
		/// Set by OnSpawn so that Awake does not spawn a second time.
		/// </summary>
		private bool m_spawned;

		protected virtual void Awake()
		{
			// Bubbles made with a plain Instantiate (the level editor) spawn here; the pool spawns its own.
			if (!PoolManager.isSpawning && !m_spawned)
			{
				OnSpawn();
			}
		}

		#region Pooling

		public virtual void OnSpawn()
		{
			m_spawned = true;
			isScheduledToPop = false;
			isPopped = false;
			isDropped = false;
			m_lockCount = 0;
			// Minus one marks "no cell"; PopAnimationSequence then leaves the effect parented to
			// the bubble.
			col = -1;
			row = -1;
			// For example, serialized layer 2, changed to 5 during play: the next OnSpawn sets it
			// back to 2.
			if (!m_defaultLayer.HasValue)
			{
				m_defaultLayer = m_layer;
			}
			m_layer = m_defaultLayer.Value;
			if (collider2d)
			{
				collider2d.enabled = true;
			}
			if (bubbleArt)
			{
				bubbleArt.SetActive(true);
			}
		}

		public virtual void OnDespawn()
		{
			StopAllCoroutines();
			// Without this, handlers from the last use would still fire once the pool hands the
			// instance out again.
			ActivateEvent = null;
			PopScheduledEvent = null;
			PopEvent = null;
			PopEndEvent = null;
			DropEvent = null;
			DropEndEvent = null;
			board = null;
		}

		/// <summary>Replaces the art with a pooled instance of the prefab under the placement (or the bubble).</summary>
		protected virtual void SetArt(GameObject artPrefab, Transform artPlacement)
		{
			if (bubbleArt)
			{
				// The old art goes back to the pool before the new art is taken; a null prefab
				// leaves the bubble with no art.
				PoolManager.PoolObject(bubbleArt);
			}
			bubbleArt = null;

			if (artPrefab == null)
			{
				return;
			}

			bubbleArt = PoolManager.GetInstance(artPrefab);
			// Passing false keeps the art's local values, which the next lines reset to the
			// placement's origin, no rotation and unit scale.
			bubbleArt.transform.SetParent(artPlacement != null ? artPlacement : transform, false);
			bubbleArt.transform.localPosition = Vector3.zero;
			bubbleArt.transform.localRotation = Quaternion.identity;
			bubbleArt.transform.localScale = Vector3.one;
		}

		#endregion

		#region Locks

		public void AddLock()
		{
			++m_lockCount;
		}

		public void RemoveLock()
		{
			// Clamped at zero: an extra RemoveLock on an unlocked bubble does nothing, so one
			// later AddLock still locks it.
			m_lockCount = Mathf.Max(0, m_lockCount - 1);
		}

		#endregion

		#region Activate, pop and drop

		public virtual void Activate()
		{
			RaiseActivateEvent();
		}

		protected void RaiseActivateEvent()
		{
			if (ActivateEvent != null)
			{
				ActivateEvent(this);
			}
		}

		/// <summary>Pops the bubble after the delay; when asked, it also activates (does its rule) as it pops.</summary>
		public void SchedulePop(float delay = 0f, bool activate = false)
		{
			// This guard means PopScheduledEvent is raised at most once until the next OnSpawn.
			if (isScheduledToPop || isPopped || isDropped)
			{
				return;
			}

			isScheduledToPop = true;
			if (PopScheduledEvent != null)
			{
				PopScheduledEvent(this);
			}
			StartCoroutine(SchedulePopRoutine(delay, activate));
		}

		private IEnumerator SchedulePopRoutine(float delay, bool activate)
		{
			// A zero delay still waits a frame, so that a bubble popped by another's rule pops after that rule is done.
			yield return new WaitForSeconds(delay);

			// The bubble may have been popped directly or dropped during the wait; then neither
			// Activate nor Pop runs.
			if (isPopped || isDropped)
			{
				yield break;
			}

			if (activate)
			{
				Activate();
			}
			Pop();
		}

		public virtual void Pop()
		{
			if (isPopped)
			{
				return;
			}

			// The flag is set before the event, so a PopEvent handler that calls Pop again returns
			// at once.
			isPopped = true;
			// A bubble that was dropped pops without a sound.
			if (popSfx != null && !isDropped)
			{
				AudioManager.instance.PlaySoundEffect(popSfx);
			}

			if (PopEvent != null)
			{
				PopEvent(this);
			}
			StartCoroutine(PopRoutine());
		}

		private IEnumerator PopRoutine()
		{
			yield return StartCoroutine(PopAnimationSequence());

			if (PopEndEvent != null)
			{
				PopEndEvent(this);
			}
		}

		protected virtual IEnumerator PopAnimationSequence()
		{
			GameObject popEffect = null;
			ParticleSystem particles = null;
			if (popEffectPrefab != null)
			{
				popEffect = PoolManager.GetInstance(popEffectPrefab);
				popEffect.transform.SetParent(transform, false);
				popEffect.transform.localPosition = Vector3.zero;
				// The effect moves to the board's container with its world position kept, so it
				// stays where the bubble was popped.
				if (row != -1 && col != -1 && !isDropped && board != null)
				{
					popEffect.transform.SetParent(board.bubbleContainer, true);
				}
				particles = popEffect.GetComponentInChildren<ParticleSystem>();
				if (particles != null)
				{
					particles.Play(true);
				}
			}

			if (collider2d)
			{
				collider2d.enabled = false;
			}
			if (bubbleArt)
			{
				bubbleArt.SetActive(false);
			}

			// With no effect or no particle system, this loop is skipped and the sequence ends in
			// the same frame.
			while (particles != null && particles.isPlaying)
			{
				yield return null;
			}

			if (popEffect != null)
			{
				PoolManager.PoolObject(popEffect);
			}
		}

		public virtual void Drop()
		{
			if (isDropped || isPopped)
			{
				return;
			}

			isDropped = true;
			if (DropEvent != null)
			{
				DropEvent(this);
			}
			StartCoroutine(DropSequenceRoutine());
		}

		/// <summary>Falls with a push and a spin, then pops out of sight.</summary>
		protected virtual IEnumerator DropSequenceRoutine()
		{
			gameObject.layer = (int)LayerName.BubbleInPlay;

			// The body is added only for the fall; after 0.5 to 1 second it is destroyed and the
			// rotation is reset before the pop effect plays.
			Rigidbody2D rigidbody2d = gameObject.AddComponent<Rigidbody2D>();
			rigidbody2d.isKinematic = false;
			rigidbody2d.gravityScale = 1f;
			rigidbody2d.AddForce(Vector2.right * Random.Range(-100f, 100f) + Vector2.up * Random.Range(-50f, 50f));
			rigidbody2d.AddTorque(Random.Range(-50f, 50f));

			yield return new WaitForSeconds(Random.Range(0.5f, 1f));

			Destroy(rigidbody2d);
			transform.localRotation = Quaternion.identity;

			// This plays the effect directly rather than calling Pop, so isPopped stays false and
			// neither PopEvent nor PopEndEvent is raised.
			yield return StartCoroutine(PopAnimationSequence());

			DispatchDropEndEvent();
		}

		protected void DispatchDropEndEvent()
		{
			if (DropEndEvent != null)
			{
				DropEndEvent(this);
			}
		}

		#endregion

		#region On and off screen

		public virtual void HandleOnScreenEnter()
		{
			SetArtAnimatorsEnabled(true);
		}

		public virtual void HandleOnScreenExit()
		{
			SetArtAnimatorsEnabled(false);
		}

		private void SetArtAnimatorsEnabled(bool enabled)
		{
			// The animators are switched only when disableAnimatorOnHide is set and the bubble has
			// art.
			if (!disableAnimatorOnHide || !bubbleArt)
			{
				return;
			}
			foreach (Animator animator in bubbleArt.GetComponentsInChildren<Animator>(true))
			{
				animator.enabled = enabled;
			}
		}

		#endregion

		#region Save data

		public virtual Dictionary<string, object> GetSaveData()
		{
			var saveData = new Dictionary<string, object>();
			saveData.Add("col", col);
			saveData.Add("row", row);
			return saveData;
		}

		public virtual void Load(Dictionary<string, object> saveData)
		{
			// Convert accepts whatever numeric type the values were read back as; a missing key
			// throws KeyNotFoundException.
			col = Convert.ToInt32(saveData["col"]);
			row = Convert.ToInt32(saveData["row"]);
		}

		#endregion
	}
}
