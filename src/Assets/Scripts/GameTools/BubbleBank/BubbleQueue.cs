namespace QuameVio.BubbleShooter
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.EventSystems;

	/// <summary>
	/// Holds the upcoming bubbles for the shooter. bubbleQueue[0] is the active bubble, size is how
	/// many are shown, and bubbleCount is the level's remaining bubbles. New bubbles are generated
	/// only while bubbleCount is above the number already queued, unless isBubbleInfinite is set.
	/// </summary>
	public class BubbleQueue : MonoBehaviour
	{
		// ====================================================================
		// Variable Declarations
		// --------------------------------------------------------------------

		// First declare our event handlers
		private Action<IBubble> m_bubbleAddedEvent;
		private Action<int> m_bubbleCountChangeEvent;
		private Action m_bubbleSwapEvent;

		// Public variables


		/// <summary>
		/// Reference to bubble database, which holds all of the possible bubbles and their prefabs
		/// </summary>
		public BubbleDatabase bubbleDatabase;

		public Board board
		{
			get; set;
		}

		public bool isAnimating
		{
			get; private set;
		}

		public bool isBubbleInfinite
		{
			get; set;
		}

		public bool swappingLocked
		{
			get { return InputLocker.IsLocked(InputLocker.Inputs.SWAP); }
		}

		public bool swappingEnabled
		{
			get; set;
		}

		/// <summary>
		/// Created on first use and not reset by Init, so the counts carry over between Init calls.
		/// </summary>
		private Dictionary<BubbleColorMask, int> unpickedBubbleTracker
		{
			get
			{
				if (m_unpickedBubbleTracker == null)
				{
					m_unpickedBubbleTracker = new Dictionary<BubbleColorMask, int>();
				}
				return m_unpickedBubbleTracker;
			}
		}

		/// <summary>
		/// ToArray returns a copy, so changing this array does not change the queue.
		/// </summary>
		public IBubble[] bubbles
		{
			get
			{
				return bubbleQueue.ToArray();
			}
		}

		public int bubbleCount
		{
			get { return m_bubbleCount; }
			// Listeners hear only real changes; assigning the current value again raises nothing.
			set
			{
				int last = m_bubbleCount;
				m_bubbleCount = value;
				if (last != m_bubbleCount && m_bubbleCountChangeEvent != null)
				{
					m_bubbleCountChangeEvent(m_bubbleCount);
				}
			}
		}

		public int bubblesGenerated
		{
			get; private set;
		}

		/// <summary>
		/// Active bubble is the first bubble in the queue.
		/// </summary>
		public IBubble activeBubble
		{
			get { return (bubbleQueue.Count > 0 ? bubbleQueue[0] : null); }
		}

		/// When the queue goes empty (if bubbles need to be generated)
		/// we will go back to this size.
		public int size { get; private set; }

		public event Action<IBubble> BubbleAddedEvent
		{
			add { m_bubbleAddedEvent += value; }
			remove { m_bubbleAddedEvent -= value; }
		}

		public event Action<int> BubbleCountChangeEvent
		{
			add { m_bubbleCountChangeEvent += value; }
			remove { m_bubbleCountChangeEvent -= value; }
		}

		public event Action BubbleSwapEvent
		{
			add { m_bubbleSwapEvent += value; }
			remove { m_bubbleSwapEvent -= value; }
		}

		// ====================================================================
		// Methods
		// --------------------------------------------------------------------

		/// <summary>
		/// Initialize this instance.
		/// </summary>
		/// <param name="board">Board.</param>
		public void Init(Board board)
		{
			size = 2;
			this.board = board;
			bubbleQueue = new List<IBubble>();
			collider2d = GetComponent<BoxCollider2D>();
			bubblesGenerated = 0;
			swappingEnabled = true;
			m_recentColors = new List<BubbleColorMask>();

			// Falls back to this transform so SwapSequence always has a parent to restore bubbles
			// to.
			if (bubbleQueueRootTransform == null)
			{
				bubbleQueueRootTransform = transform;
			}
		}

		/// <summary>
		/// Space swaps at once. A pointer swap needs both the press and the release over the swap
		/// collider. Mouse input takes precedence, and touches are read only when no mouse is
		/// present.
		/// </summary>
		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Space))
			{
				Swap();
				return;
			}
			// Every pointer path below raycasts through Camera.main.
			if (Camera.main == null)
			{
				return;
			}
			if (Input.mousePresent)
			{
				if (Input.GetMouseButtonDown(0))
				{
					// Begin a click on the swap collider
					didTouchSwapColliderOnTouchStart = false;
					// Create a ray cast from mouse
					Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
					// RaycastAll is used so other colliders along the ray do not hide the swap
					// collider.
					RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, ray.direction);
					foreach (RaycastHit2D hit in hits)
					{
						if (hit.collider == collider2d)
						{
							didTouchSwapColliderOnTouchStart = true;
							return;
						}
					}
					return;
				}
				// Re-checked every held frame, so dragging off the collider clears the flag and a
				// later release elsewhere does not swap.
				if (didTouchSwapColliderOnTouchStart && Input.GetMouseButton(0))
				{
					didTouchSwapColliderOnTouchStart = false;
					Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
					RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, ray.direction);
					foreach (RaycastHit2D hit in hits)
					{
						if (hit.collider == collider2d)
						{
							didTouchSwapColliderOnTouchStart = true;
							return;
						}
					}
					return;
				}
				if (didTouchSwapColliderOnTouchStart && Input.GetMouseButtonUp(0))
				{
					// We are lifting up from the swap collider, trigger a swap
					Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
					RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, ray.direction);
					foreach (RaycastHit2D hit in hits)
					{
						if (hit.collider == collider2d)
						{
							Swap();
							didTouchSwapColliderOnTouchStart = false;
							return;
						}
					}
					return;
				}

				return;
			}

			// Check for touch input, if no mouse is present.
			for (int i = 0; i < Input.touchCount; ++i)
			{
				Touch t = Input.GetTouch(i);
				if (t.phase == TouchPhase.Began)
				{
					// Begin a click on the swap collider
					didTouchSwapColliderOnTouchStart = false;
					// Create a ray cast from touch
					Ray ray = Camera.main.ScreenPointToRay(t.position);
					RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, ray.direction);
					foreach (RaycastHit2D hit in hits)
					{
						if (hit.collider == collider2d)
						{
							didTouchSwapColliderOnTouchStart = true;
							return;
						}
					}
					// A touch that missed the collider moves on to the next touch; the first hit
					// ends the frame.
					continue;
				}
				if (didTouchSwapColliderOnTouchStart && t.phase == TouchPhase.Moved)
				{
					didTouchSwapColliderOnTouchStart = false;
					Ray ray = Camera.main.ScreenPointToRay(t.position);
					RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, ray.direction);
					foreach (RaycastHit2D hit in hits)
					{
						if (hit.collider == collider2d)
						{
							didTouchSwapColliderOnTouchStart = true;
							return;
						}
					}
					continue;
				}
				if (didTouchSwapColliderOnTouchStart && t.phase == TouchPhase.Ended)
				{
					// We are lifting up from the swap collider, trigger a swap
					Ray ray = Camera.main.ScreenPointToRay(t.position);
					RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, ray.direction);
					foreach (RaycastHit2D hit in hits)
					{
						if (hit.collider == collider2d)
						{
							Swap();
							didTouchSwapColliderOnTouchStart = false;
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Start over.
		/// </summary>
		internal void Finish()
		{
			// Finish expects every level bubble to be used up, but it only logs when that is not
			// so.
			if (bubbleCount != 0)
			{
				LogIt.Error("BubbleQueue", "bubbleCount was not zero on Finish.");
			}

			size = INITIAL_QUEUE_SIZE;
		}

		/// <summary>
		/// Expands the size of the queue.
		/// </summary>
		public void Extend()
		{
			Debug.Log("Bubble Queue is extending from " + size + " to " + EXTENDED_QUEUE_SIZE);
			size = EXTENDED_QUEUE_SIZE;
			// Example: going from 2 to 4 with 2 bubbles queued generates 2 more. If nothing needs
			// adding, the loop is skipped. Failures happen when bubbleCount runs out; they are
			// logged and the loop goes on.
			var amountToAdd = size - bubbleQueue.Count;

			for (int i = 0; i < amountToAdd; i++)
			{
				var success = GenerateNextBubble(false);
				if (!success)
				{
					Debug.LogError("Why isn't this working?");
				}
			}

			Reposition();
		}

		/// <summary>
		/// Set initial bubbles
		/// </summary>
		public void SetStartingBubbles(BubbleColorMask[] colors)
		{
			startingBubbles = colors;
		}

		public void SetStartingBubbles(List<BubbleColorMask> colors)
		{
			SetStartingBubbles(colors.ToArray());
		}

		/// <summary>
		/// Sets the bubble weights.
		/// </summary>
		/// <param name="colorWeightPairs">Color weight pairs.</param>
		public void SetBubbleWeights(ColorWeightPair[] colorWeightPairs)
		{
			// Replaces any earlier weights. Dictionary.Add throws if the same color appears twice.
			bubbleWeights = new Dictionary<BubbleColorMask, float>();
			foreach (ColorWeightPair colorWeightPair in colorWeightPairs)
			{
				bubbleWeights.Add(colorWeightPair.color, colorWeightPair.weight);
			}
		}

		/// <summary>
		/// Resets the position based on how many bubbles we have.
		/// </summary>
		public void Reposition()
		{
			// Example: with size 2 and 4 queued bubbles, bubbles 0 and 1 are placed and shown, and
			// bubbles 2 and 3 are hidden.
			Transform[] resttorSpawnPoints = GetSpawnPoints();
			for (int i = 0; i < bubbleQueue.Count && i < resttorSpawnPoints.Length; i++)
			{
				IBubble bubble = bubbleQueue[i];
				MatchPosRotScale(bubble, resttorSpawnPoints[i]);
				bubble.gameObject.SetActive(true);
			}

			// For any queue bubbles not part of the current size... deactivate them
			for (int i = resttorSpawnPoints.Length; i < bubbleQueue.Count; i++)
			{
				IBubble bubble = bubbleQueue[i];
				bubble.gameObject.SetActive(false);
			}
		}

		private void MatchPosRotScale(IBubble bubble, Transform transform)
		{
			bubble.gameObject.transform.position = transform.position;
			bubble.gameObject.transform.rotation = transform.rotation;
			Transform originalParent = bubble.gameObject.transform.parent;
			// Scale is set while the bubble sits under the spawn point's parent, so the local
			// scale matches in that space. Reparenting back through the parent property keeps the
			// resulting world scale.
			bubble.gameObject.transform.parent = transform.parent;
			bubble.gameObject.transform.localScale = transform.localScale;
			bubble.gameObject.transform.parent = originalParent;
		}

		/// <summary>
		/// Gets the spawn points that we wish to use.
		/// </summary>
		/// <returns>The spawn points.</returns>
		private Transform[] GetSpawnPoints()
		{
			int numberOfPoints = Mathf.Min(size, m_queueBubbleSpawnPoints.Length);
			Transform[] spawns = new Transform[numberOfPoints];
			for (int i = 0; i < numberOfPoints; i++)
			{
				spawns[i] = m_queueBubbleSpawnPoints[i];
			}
			return spawns;
		}

		public void RemoveBubble(IBubble bubble)
		{
			// Pooled only when it is in the queue. bubbleCount is left unchanged.
			if (bubbleQueue.Contains(bubble))
			{
				bubbleQueue.Remove(bubble);
				PoolManager.PoolObject(bubble.gameObject);
			}
		}

		/// <summary>
		/// Swaps a bubble in the queue if it's color no longer corresponds
		/// with any of the colors on the game board.
		/// </summary>
		public void ReplaceInvalidBubblesOnQueue()
		{
			BubbleColorMask colorsOnBoardMask = board.GetBubbleColorsOnBoard();
			for (int i = 0; i < bubbleQueue.Count; i++)
			{
				IBubble bubble = bubbleQueue[i];
				// Only colored bubbles are checked. A mismatched bubble is recolored in place
				// rather than pooled.
				if (BubbleColorMaskExtensions.HasColor(bubble.bubbleColorMask))
				{
					// If the colors on board do not contain this color, replace with an updated color on board
					if (!BubbleColorMaskExtensions.IsColor(colorsOnBoardMask, bubble.bubbleColorMask))
					{
						// GetNextColor also advances bubblesGenerated and the color history, so a
						// recolor counts as a generated color.
						bubbleQueue[i].bubbleColorMask = GetNextColor(colorsOnBoardMask);

						Renderer[] renderers = bubbleQueue[i].gameObject.GetComponentsInChildren<Renderer>();
						for (int j = 0; j < renderers.Length; j++)
						{
							renderers[j].sortingLayerName = "BubbleQueueMiddle";
						}
					}
				}
			}
		}


		public void ReplaceActiveBubble(IBubble bubble)
		{
			ReplaceBubbleInQueue(bubble, 0);
		}

		public IBubble ReplaceActiveBubble(int bubbleType)
		{
			IBubble bubble = GetBubble(bubbleType);
			Renderer[] renderers = bubble.gameObject.GetComponentsInChildren<Renderer>();
			for (int i = 0; i < renderers.Length; i++)
			{
				renderers[i].sortingLayerName = "BubbleQueueMiddle";
			}
			ReplaceBubbleInQueue(bubble, 0);
			return bubble;
		}

		/// <summary>
		/// Replaces a bubble in the queue with an incoming bubble,
		/// putting the old bubble back in the pool.
		/// </summary>
		public void ReplaceBubbleInQueue(IBubble bubble, int index)
		{
			// Update position and parent of incoming bubble
			bubble.gameObject.transform.SetParent(bubbleQueue[index].gameObject.transform.parent);
			// The incoming bubble copies the old one's parent and local transform. All values are
			// read before the old bubble is pooled, and index must be within the queue.
			bubble.gameObject.transform.localPosition = bubbleQueue[index].gameObject.transform.localPosition;
			bubble.gameObject.transform.localRotation = bubbleQueue[index].gameObject.transform.localRotation;
			bubble.gameObject.transform.localScale = bubbleQueue[index].gameObject.transform.localScale;
			bubble.gameObject.layer = bubbleQueue[index].gameObject.layer;

			// Pool out the bubble in the queue. Replace with incoming bubble
			PoolManager.PoolObject(bubbleQueue[index].gameObject);
			// No added event is raised and bubbleCount is unchanged.
			bubbleQueue[index] = bubble;
		}

		/// <summary>
		/// Inserts an incoming bubble at the front of the bubble queue.
		/// </summary>
		public void InsertBubbleInQueue(IBubble bubble)
		{
			// The new front bubble becomes the active bubble. It is not repositioned here.
			bubbleQueue.Insert(0, bubble);
			if (m_bubbleAddedEvent != null)
			{
				m_bubbleAddedEvent(bubble);
			}
		}

		public IBubble InsertBubbleInQueue(int bubbleType)
		{
			IBubble bubble = GetBubble(bubbleType);
			// Layer 9 matches the layer given to generated queue bubbles.
			bubble.gameObject.layer = 9;
			InsertBubbleInQueue(bubble);
			return bubble;
		}

		public bool GenerateNextBubble(bool playNextBubbleSequence)
		{
			bool success = false;
			// Example: with bubbleCount 5 and 5 already queued, nothing is generated unless
			// bubbles are infinite.
			if ((bubbleCount - bubbleQueue.Count > 0) || isBubbleInfinite)
			{
				// Keep a reference to whatever bubble we use 
				IBubble bubble = null;
				BubbleColorMask colorsOnBoardMask = board.GetBubbleColorsOnBoard();

				// Generate all the new bubble in the queue
				// We generate the next bubble in the queue if there is sufficient
				// space in the queue.
				bool generateNewBubbles = false;
				if (bubbleQueue.Count < size)
				{
					// An empty board gives a zero mask, so the level's colors are used instead.
					if (colorsOnBoardMask == 0)
					{
						// IF the board is empty, we still want to know what are colors make sense for this level
						generateNewBubbles = GenerateNewBubble(board.levelBubbleColors, out bubble);
					}
					else
					{
						generateNewBubbles = GenerateNewBubble(colorsOnBoardMask, out bubble);
					}

					if (generateNewBubbles)
					{
						bubbleQueue.Add(bubble);
						if (m_bubbleAddedEvent != null)
						{
							m_bubbleAddedEvent(bubble);
						}
					}
				}
				else
				{
					// Use an existing bubble in the queue
					for (int i = 0; i < bubbleQueue.Count && i < size; i++)
					{
						bubble = bubbleQueue[i];
						bubble.gameObject.SetActive(true);
					}
				}

				// We position the bubble on the bubble spawner
				if (bubble != null)
				{
					// Needs m_queueBubbleSpawnPoints to hold at least size entries.
					bubble.gameObject.transform.parent = m_queueBubbleSpawnPoints[size - 1];
					bubble.gameObject.transform.localPosition = Vector3.zero;
					bubble.gameObject.transform.localScale = Vector3.one;
					bubble.gameObject.transform.localRotation = Quaternion.identity;
				}

				success = generateNewBubbles;
			}
			else
			{
				Debug.LogWarning("BubbleQueue.GenerateNextBubble failed because there are not enough bubbles in the level to add to the queue.");
			}

			// Deactivate and active bubbles as needed.
			for (int i = 0; i < size; i++)
			{
				if ((bubbleQueue.Count - 1) >= i)
				{
					bubbleQueue[i].gameObject.SetActive(true);
				}
			}

			// Play the animation to have existing bubbles move up by one position.
			if (playNextBubbleSequence)
			{
				PlayNextBubbleSequence();
			}

			return success;
		}

		/// <summary>
		/// Plays the next bubble sequence if not already playing.
		/// </summary>
		/// <returns><c>true</c>, if next bubble sequence was played, <c>false</c> otherwise.</returns>
		public bool PlayNextBubbleSequence()
		{
			// Returns false while a swap or next-bubble animation is running.
			if (!isAnimating)
			{
				StartCoroutine(NextBubbleSequence());
				return true;
			}
			return false;
		}

		IEnumerator NextBubbleSequence()
		{
			isAnimating = true;
			// Move all bubbles to their next parent transform
			for (int i = 0; i < size; i++)
			{
				if (bubbleQueue.Count > i && bubbleQueue[i] != null)
				{
					bool isLast = i == size - 1;
					// Each bubble is parented one spot ahead, and the last shown one goes under
					// newBubbleSpawnPoint.
					Transform parent = (isLast ? newBubbleSpawnPoint : m_queueBubbleSpawnPoints[i + 1]);
					Transform bubbleTransform = bubbleQueue[i].gameObject.transform;
					bubbleTransform.parent = parent;
					bubbleTransform.localPosition = Vector3.zero;
					bubbleTransform.localScale = Vector3.one;
				}
			}

			// Play the animation to have existing bubbles move up by one position.
			string animationName = newBubbleParameter + size;
			bubbleQueueAnimator.SetTrigger(animationName);
			// Forces the animator to act on the trigger now, so the state read below is the new
			// one and not a finished earlier state.
			bubbleQueueAnimator.Update(0f);

			// wait for animation to finish
			AnimatorStateInfo state = bubbleQueueAnimator.GetCurrentAnimatorStateInfo(0); // start looping immediately

			while (state.normalizedTime < 1f)
			{
				state = bubbleQueueAnimator.GetCurrentAnimatorStateInfo(0);
				yield return null;
			}

			// Reset bubble to be under bubblequeue
			for (int i = 0; i < size; i++)
			{
				if (bubbleQueue.Count > i && bubbleQueue[i] != null)
				{
					bubbleQueue[i].gameObject.transform.parent = transform;
				}
			}

			isAnimating = false;

			// Play Idle animation
			bubbleQueueAnimator.SetTrigger(idleParameter);
		}

		public bool GenerateNewBubble(BubbleColorMask colorPool, out IBubble bubble)
		{
			// An empty pool yields false and a null bubble.
			if (colorPool == 0)
			{
				bubble = null;
				return false;
			}

			// Generate Color
			BubbleColorMask color = GetNextColor(colorPool);
			// Only logs; the color is kept either way.
			ValidateColor(color);

			// Generate Bubble Object
			IBubble nextBubble = GetBubble(normalBubbleType);

			// Set Color on next bubble
			nextBubble.bubbleColorMask = color;
			nextBubble.gameObject.layer = 9; // This will be reset to zero when launching the bubble.

			bubble = nextBubble;
			return true;
		}

		/// <summary>
		/// Validates the color. Logs an error if the same color is selected
		/// three consecutive times.
		/// </summary>
		/// <param name="bubbleColor">Bubble color.</param>
		private void ValidateColor(BubbleColorMask bubbleColor)
		{
			// Track last three colors
			m_recentColors.Add(bubbleColor);

			if (m_recentColors.Count > TURNS_CONSECUTIVE_COLOR_NOT_ALLOWED)
			{
				m_recentColors.RemoveAt(0);
			}

			// Logs when the last three colors are the same, unless the board is empty or holds
			// only that color.
			if (m_recentColors.Count >= TURNS_CONSECUTIVE_COLOR_NOT_ALLOWED)
			{
				// Check for three identical color
				BubbleColorMask last = m_recentColors[0];
				for (int i = 1; i < m_recentColors.Count; i++)
				{
					if (m_recentColors[i] != last)
					{
						// The loop is broken, there are different colors in the history, we are OK
						return;
					}
				}

				// They are all the same color, which could be concerning.
				BubbleColorMask boardColor = board.GetBubbleColorsOnBoard();
				if (boardColor == 0 || boardColor == last)
				{
					// The board is empty or holds only this color, this is legit
					return;
				}

				LogIt.Error("BubbleQueue",
					"We experienced the same color " + bubbleColor + " " + TURNS_CONSECUTIVE_COLOR_NOT_ALLOWED + " times which should not be allowed! " +
				"previousColorGenerated: " + previousColorGenerated + ", previousPreviousColorGenerated: " + previousPreviousColorGenerated + ", colorsOnBoard: " + boardColor
				);
			}
		}

		/// <summary>
		/// Determines the color of the next bubble. Starting bubbles are used first,
		/// then a color not picked in a while is forced, otherwise a weighted random color is picked.
		/// </summary>
		/// <returns>The next color.</returns>
		/// <param name="colorPool">Color pool.</param>
		private BubbleColorMask GetNextColor(BubbleColorMask colorPool)
		{
			BubbleColorMask colorSelected;


			// Attempt to match starting colors in order
			BubbleColorMask firstColors = colorPool;
			// Starting colors are used in order, indexed by bubblesGenerated. An entry that is
			// zero or not in the pool is skipped, and its slot is still used up, because
			// bubblesGenerated increments below.
			if (startingBubbles != null &&
				startingBubbles.Length > bubblesGenerated &&
				firstColors.IsColor(startingBubbles[bubblesGenerated]) &&
				startingBubbles[bubblesGenerated] != 0)
			{
				colorSelected = startingBubbles[bubblesGenerated];
			}
			else
			{
				// the next two bubbles are always different
				if (colorPool.GetLength() > 1 &&
					previousColorGenerated == previousPreviousColorGenerated)
				{
					colorPool = colorPool.RemoveColor(previousColorGenerated);
				}

				// look for colors that have not been picked in a while.
				BubbleColorMask weighted = 0;
				// Starved colors are taken from the full pool, so a color skipped 7 or more times
				// can still be picked right after two in a row.
				foreach (BubbleColorMask color in firstColors.GetEnumerable())
				{
					if (unpickedBubbleTracker.ContainsKey(color))
					{
						if (unpickedBubbleTracker[color] >= 7)
						{
							weighted |= color;
						}
					}
				}

				if (weighted.GetLength() > 0)
				{
					colorSelected = GetRandomColor(weighted);
					Debug.Log(Time.frameCount + " bubbleQueue picked " + colorSelected + " because it has not been picked in a while.");
					unpickedBubbleTracker[colorSelected] = 0;
				}
				else
				{
					colorSelected = GetRandomColor(colorPool);
				}
			}

			// GetRandomColor returns zero when no weighted color is in the pool.
			if (colorSelected == 0)
			{
				Debug.LogWarning("New color is zero so picking from starting colors.");
				colorSelected = GetRandomColor(board.levelBubbleColors);
			}

			// Colors removed from the pool above are not counted as skipped this turn.
			foreach (BubbleColorMask color in colorPool.GetEnumerable())
			{
				if (color == colorSelected)
				{
					continue;
				}

				if (!unpickedBubbleTracker.ContainsKey(color))
				{
					unpickedBubbleTracker.Add(color, 0);
				}

				unpickedBubbleTracker[color] = unpickedBubbleTracker[color] + 1;
			}

			previousPreviousColorGenerated = previousColorGenerated;
			previousColorGenerated = colorSelected;
			bubblesGenerated++;
			return colorSelected;
		}

		/// <summary>
		/// Weighted pick over colors that are both in the pool and in bubbleWeights. Example: red 1
		/// and blue 3 give a total of 4. A roll of 2.5 passes red (2.5 ≥ 1, leaving 1.5) and lands
		/// on blue.
		/// </summary>
		private BubbleColorMask GetRandomColor(BubbleColorMask colorPool)
		{
			BubbleColorMask bubbleColor = 0;
			List<ColorWeight> colorWeights = new List<ColorWeight>();

			foreach (KeyValuePair<BubbleColorMask, float> colorWeightPair in bubbleWeights)
			{
				BubbleColorMask color = colorWeightPair.Key;
				float weight = colorWeightPair.Value;
				if (colorPool.IsColor(color))
				{
					colorWeights.Add(new ColorWeight(color, weight));
				}
			}

			// Build a randomness tree
			float totalWeight = 0f;

			for (int i = 0; i < colorWeights.Count; i++)
			{
				totalWeight += colorWeights[i].weight;
			}

			float randomnessNumber = UnityEngine.Random.Range(0f, totalWeight);

			for (int i = 0; i < colorWeights.Count; i++)
			{
				if (randomnessNumber < colorWeights[i].weight)
				{
					bubbleColor = colorWeights[i].color;
					break;
				}

				randomnessNumber -= colorWeights[i].weight;
			}

			return bubbleColor;
		}

		/// <summary>
		/// Attempts to swap the active bubble with the next bubble in the queue.
		/// </summary>
		/// <returns><c>true</c>, if fair swap is possible, <c>false</c> otherwise.</returns>
		private bool Swap()
		{
			// Taps over UI do not swap.
			if (EventSystem.current.IsPointerOverGameObject())
			{
				return false;
			}
			if (swappingLocked || !swappingEnabled)
			{
				return false;
			}

			// At least size bubbles must be queued.
			if (bubbleQueue.Count <= (size - 1))
			{
				return false;
			}

			//check that the active bubble is normalbubble. We won't swap a dynamite 
			if (activeBubble.bubbleType != normalBubbleType)
			{
				return false;
			}

			// A swap never starts while another animation runs.
			if (isAnimating)
			{
				return false;
			}

			if (swapSfx)
			{
				AudioManager.instance.PlaySoundEffect(swapSfx);
			}
			StartCoroutine(SwapSequence());
			// Raised when the animation starts, before the queue is reordered.
			if (m_bubbleSwapEvent != null)
			{
				m_bubbleSwapEvent();
			}

			return true;
		}

		IEnumerator SwapSequence()
		{
			isAnimating = true;
			// Move all bubbles to swap spawner
			int bubbleCount = Mathf.Min(bubbleQueue.Count, size);
			if (bubbleCount < size)
			{
				Debug.LogError("BubbleQueue sees we are trying to swap " + bubbleCount + " bubbles. At least 2 are needed to swap!");
				isAnimating = false;
				yield break;
			}
			for (int i = 0; i < bubbleCount; i++)
			{
				Transform queueTransform = bubbleQueue[i].gameObject.transform;
				queueTransform.parent = m_queueBubbleSpawnPoints[i];
				queueTransform.localPosition = Vector3.zero;
				queueTransform.localScale = Vector3.one;
			}


			// Play the animation
			bubbleQueueAnimator.SetTrigger(swapParameter + bubbleCount);

			// Wait for animator
			AnimatorStateInfo state;
			// Yields before the first read so the trigger has taken effect.
			do
			{
				yield return null;
				state = bubbleQueueAnimator.GetCurrentAnimatorStateInfo(0);
			}
			while (state.normalizedTime < 1f);


			// Reset bubbles to point to root queue
			for (int i = 0; i < bubbleCount; i++)
			{
				Transform queueTransform = bubbleQueue[i].gameObject.transform;
				queueTransform.parent = bubbleQueueRootTransform;
			}


			// Shuffle the bubbles
			IBubble temp = bubbleQueue[0];
			for (int i = 0; i < bubbleCount; i++)
			{
				if (i < (bubbleCount - 1))
				{
					bubbleQueue[i] = bubbleQueue[i + 1];
				}
				else
				{
					bubbleQueue[i] = temp;
				}
			}

			isAnimating = false;

			// Play Idle animation
			bubbleQueueAnimator.SetTrigger(idleParameter);
		}

		public IBubble Dequeue()
		{
			// Throws when the queue is empty. The caller takes the bubble; it is not pooled here.
			IBubble bubble = bubbleQueue[0];
			bubbleQueue.RemoveAt(0);
			// Raises BubbleCountChangeEvent.
			bubbleCount--;

			return bubble;
		}

		public void ClearQueue()
		{
			// Pools every queued bubble. bubbleCount is unchanged.
			foreach (IBubble bubble in bubbleQueue)
			{
				PoolManager.PoolObject(bubble.gameObject);
			}
			bubbleQueue.Clear();
		}

		/// <summary>
		/// Gets a bubble from the pool and configures it to
		/// the type you requested.
		/// </summary>
		/// <returns>The bubble.</returns>
		/// <param name="bubbleType">Bubble type.</param>
		private IBubble GetBubble(int bubbleType)
		{
			// Sets the board and type on the pooled bubble; the color is left to the caller.
			GameObject prefab = bubbleDatabase.GetBubblePrefab(bubbleType);
			GameObject bubbleObject = PoolManager.GetInstance(prefab);
			IBubble bubble = bubbleObject.GetComponent<IBubble>();
			bubble.board = board;
			bubble.bubbleType = bubbleType;
			return bubble;
		}

		// BubbleQueue is a queue internally, but supports operations
		// on arbitrary elements.
		private List<IBubble> bubbleQueue;

		/// <summary>
		/// The bubble spawn points
		/// </summary>
		[SerializeField]
		private Transform[] m_queueBubbleSpawnPoints;

		public Transform newBubbleSpawnPoint;
		public Transform bubbleFireworkSpawnPoint;

		public Animator bubbleQueueAnimator;
		[SerializeField]
		private int m_bubbleCount;

		public int normalBubbleType = 1;
		public string swapParameter = "swap";
		public string newBubbleParameter = "newBubble";
		public string idleParameter = "idle";

		/// Starting bubbles for the next bubbles we generate.
		/// Will test in order exhaust this before making it our own.
		private BubbleColorMask[] startingBubbles;
		private Collider2D collider2d;
		private BubbleColorMask previousColorGenerated;
		private BubbleColorMask previousPreviousColorGenerated;
		public AudioClip swapSfx;

		[SerializeField]
		private Transform bubbleQueueRootTransform;

		// Tracks bubbles that have not been picked in awhile.
		private Dictionary<BubbleColorMask, int> m_unpickedBubbleTracker;

		private List<BubbleColorMask> m_recentColors;
		/// <summary>
		/// Length of the color history checked by ValidateColor.
		/// </summary>
		private const int TURNS_CONSECUTIVE_COLOR_NOT_ALLOWED = 3;
		private const int EXTENDED_QUEUE_SIZE = 4;
		private const int INITIAL_QUEUE_SIZE = 2;
		private bool didTouchSwapColliderOnTouchStart;
		private Dictionary<BubbleColorMask, float> bubbleWeights;
	}
}
