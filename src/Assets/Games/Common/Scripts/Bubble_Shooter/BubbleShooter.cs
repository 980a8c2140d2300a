/*
 * Runs one bubble-shooter level on top of a Board, a BubbleLauncher and a BubbleQueue. Init must
 * come after `board` is assigned: Initialize builds the launcher from its prefab, takes the queue
 * and firework launcher from that same instance and initializes them all, then Bind subscribes to
 * their events. Load fills the board from level data, and after that the thrown, landed, popped
 * and dropped callbacks drive play. Those callbacks pass each event on to every board bubble that
 * implements the matching handler interface, and they track pending pops and drops in two sets.
 * Turn, win, lose, second-chance and intro flows each run an overridable coroutine and then update
 * state and raise their event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuameVio.Lannodex;

namespace QuameVio.BubbleShooter
{
    public abstract class BubbleShooter : MonoBehaviour 
    {
        #region CachedAllocation
        /// <summary>
        /// The static buffer is shared by every instance and is filled by GetCellsNonAlloc and
        /// GetAllCellsNonAlloc, so no list is allocated per query; only the first entries, up to
        /// the count those calls return, are read.
        /// </summary>
        public const int preAllocationMaxSize = 3000;
        public static IBubble[] preAllocatedBubbleCache = new IBubble[preAllocationMaxSize];
        #endregion

        #region Public & protected

        [SerializeField]
        protected BubbleDatabase bubbleDatabase;
        [SerializeField]
        private BubbleLauncher bubbleLauncherPrefab;

        public event System.Action<bool> GameOverEvent;
        public event System.Action PauseEvent;
        public event System.Action ResumeEvent;
        /// <summary>
        /// This starts as an empty delegate so OnBubbleThrown and OnBubbleSwapped can invoke it
        /// without a null check; because it is a public field, listeners should add with += since
        /// plain assignment replaces every handler.
        /// </summary>
        public System.Action ActionEvent = delegate { };
        public event System.Action FirstActionEvent;
        public event System.Action TurnStartEvent;
        public event System.Action TurnEndEvent;
        public event System.Action SecondChanceEvent;
        public event System.Action<bool> InputEnabledChangeEvent;
        /// <summary>
        /// This also starts as an empty delegate, because the bubbleQueue setter invokes it without
        /// checking for null.
        /// </summary>
        public event System.Action<BubbleQueue> BubbleQueueSetEvent = delegate { };
        public event System.Action IntroEvent;
        public event System.Action WinEventStart;

        public int firstRowIndex { get; protected set; }
        public bool isGameOver { get; protected set; }
		public bool isDroppingEnabled { get; protected set; }
        public int turnCount { get; private set; }

        /// <summary>
        /// This is true while any Jiggle coroutine is running; each one adds to jigglingBubbles on
        /// start and takes one away on every exit path.
        /// </summary>
        public bool isJiggling { get { return jigglingBubbles > 0; } }

        /// <summary>
        /// When true, IsGameWon reports a win whatever is left on the board; Initialize clears it.
        /// </summary>
        private bool m_isWinCheatActivated;

        private bool m_didMakeAMove;
        public bool didMakeAMove
        {
            get { return m_didMakeAMove; }
            protected set
            {
                bool previousValue = m_didMakeAMove;
                m_didMakeAMove = value;

                // FirstActionEvent fires only on a false-to-true change, so later throws and swaps
                // stay silent until Initialize resets the flag to false.
                if (previousValue != m_didMakeAMove && m_didMakeAMove)
                {
                    if (FirstActionEvent != null)
                        FirstActionEvent();
                }
            }
        }

        public Board board { get; set; }

        public BubbleLauncher bubbleLauncher { get; private set; }

        private BubbleQueue m_bubbleQueue;
        public BubbleQueue bubbleQueue
        {
            get
            {
                return m_bubbleQueue;
            }
            private set
            {
                m_bubbleQueue = value;
                // The event is raised on every assignment, even if the same queue is assigned
                // again.
                BubbleQueueSetEvent(value);
            }
        }

        public BubbleFireworkLauncher bubbleFireworkLauncher { get; private set; }

        public bool paused { get; protected set; }

        private bool m_isInputEnabled;

        /// <summary>
        /// Both sets are created in Initialize, so these properties can only be read after Init.
        /// </summary>
        public bool areBubblesPopping { get { return bubblesScheduledToPop.Count > 0; } }
        public bool areBubblesDropping { get { return bubblesDropping.Count > 0; } }

        public virtual bool inputEnabled
        {
            get { return m_isInputEnabled; }
            set
            {
                bool previousValue = m_isInputEnabled;
                m_isInputEnabled = value;
                // The launcher and queue get the value on every set, even an unchanged one, while
                // InputEnabledChangeEvent fires only on a real change; both objects must already
                // exist, so this needs Initialize to have run.
                bubbleLauncher.shootingEnabled = value;
                bubbleQueue.swappingEnabled = value;
                if (previousValue != m_isInputEnabled)
                {
                    if (InputEnabledChangeEvent != null)
                        InputEnabledChangeEvent(m_isInputEnabled);
                }
            }
        }

        #endregion

        public abstract void StartGame();

        public void Init()
        {
            // Initialize must run before Bind, because Bind subscribes to the launcher and queue
            // that Initialize creates.
            Initialize();
            Bind();
        }

        protected virtual void Initialize()
        {
			isDroppingEnabled = true;
			bubblesScheduledToPop = new HashSet<IBubble>();
            bubblesDropping = new HashSet<IBubble>();
            didMakeAMove = false;
            m_isWinCheatActivated = false;

            // The queue and firework launcher are components on the same launcher instance, so
            // GetComponent finds them there rather than creating them.
            bubbleLauncher = Object.Instantiate(bubbleLauncherPrefab);
            bubbleQueue = bubbleLauncher.GetComponent<BubbleQueue>();
            bubbleFireworkLauncher = bubbleLauncher.GetComponent<BubbleFireworkLauncher>();

            // The board is initialized first and the queue second, because the launcher and
            // firework launcher are both handed the board and the queue.
            board.Init();
            bubbleQueue.Init(board);
            bubbleLauncher.Init(board, bubbleQueue);
            bubbleFireworkLauncher.Init(board, bubbleQueue);

            bubbleLauncher.launchMode = BubbleLauncher.LaunchMode.followTrajectory;

            // DropUnanchoredBubbles runs through this command, so it can only be called after
            // Initialize.
            m_dropUnanchoredBubbles = new DropUnanchoredBubblesCommand(this);
        }

        public virtual void Finish()
        {
            // Finish tears down the subsystems but leaves the event subscriptions in place; UnBind
            // removes those from OnDestroy.
            board.Finish();
            bubbleFireworkLauncher.Finish();
            bubbleLauncher.Finish();
            bubbleQueue.Finish();
            Debug.LogWarning("BubbleShooter.Finish() does not Finish colorRandomizers.");
        }

        public virtual void Begin()
        {
            Debug.LogWarning("BubbleShooter.Begin() does not do anything.");
        }

        protected virtual void Bind()
        {
            board.BubbleAddedEvent += OnBubbleAddedOnBoard;
            board.BubbleRemovedEvent += OnBubbleRemovedOnBoard;

            bubbleLauncher.BubbleLandedEvent += OnBubbleLandedOnBoard;
            bubbleLauncher.BubbleThrownEvent += OnBubbleThrown;

            bubbleQueue.BubbleAddedEvent += OnBubbleAddedOnQueue;
            bubbleQueue.BubbleSwapEvent += OnBubbleSwapped;
        }

        protected virtual void UnBind()
        {
            // Unity's object truth test is false for destroyed or unassigned objects, so each
            // unsubscribe is skipped when its target is gone at destroy time.
            if (board)
            {
                board.BubbleAddedEvent -= OnBubbleAddedOnBoard;
                board.BubbleRemovedEvent -= OnBubbleRemovedOnBoard;
            }
            if (bubbleLauncher)
            {
                bubbleLauncher.BubbleThrownEvent -= OnBubbleThrown;
                bubbleLauncher.BubbleLandedEvent -= OnBubbleLandedOnBoard;
            }
            if (bubbleQueue)
            { 
                bubbleQueue.BubbleAddedEvent -= OnBubbleAddedOnQueue;
                bubbleQueue.BubbleSwapEvent -= OnBubbleSwapped;
            }
        }

        private void OnNonLandingBubbleThrown(IBubble bubble)
        {
            // Bubbles that never land are never added to the board, so they don't get
            // OnBubbleAddedOnBoard's subscriptions; these hooks let their activation start an
            // unanchored drop and remove themselves when the bubble pops.
            bubble.ActivateEvent += OnBubbleActivated;
            bubble.PopEvent += OnNonLandingBubblePopped;
        }

        private void OnBubbleActivated(IBubble bubble)
        {
			// Any activation of a board bubble or a non-landing thrown bubble leads to a drop
			// pass, unless dropping has been turned off.
			if (isDroppingEnabled)
			{
                DropUnanchoredBubbles();
			}
        }

        private void OnNonLandingBubblePopped(IBubble bubble)
        {
            bubble.ActivateEvent -= OnBubbleActivated;
            bubble.PopEvent -= OnNonLandingBubblePopped;
        }

        #region Objects
        public virtual void Load(ILevelData levelData, int levelIndex, bool testing = false)
        {       
            bubbleQueue.SetStartingBubbles(levelData.startingBubbles);
            bubbleQueue.SetBubbleWeights(levelData.colorWeights);
            if (ABTesting.Instance == null)
            {
                LogIt.Error("ABTesting", "Missing the ABTesting instance");
            }
            // The level index is passed one higher to the ABTesting query. For example, levelIndex
            // 0 queries 1; if that returns 25 and testing is false, the queue gets 25 bubbles. A
            // null result or testing uses levelData.bubbleCount, and a zero or negative result is
            // logged but still used.
            int? bubbleABTest = ABTesting.Instance?.GetBubbles(levelIndex + 1);
            if (bubbleABTest != null && bubbleABTest <= 0)
            {
                LogIt.Error("BubbleShooter", "Received 0 bubble count");
            }
            bubbleQueue.bubbleCount = bubbleABTest == null || testing ? levelData.bubbleCount : (int) bubbleABTest;

            colorRandomizers = new Dictionary<RandomType, ColorRandomizer>();
            if (levelData.colorRandomizers != null)
            {
                for (var i = 0; i < levelData.colorRandomizers.Length; i++)
                {
                    // The lookup is rebuilt on every Load; Dictionary.Add throws if two
                    // randomizers share a randomType.
                    colorRandomizers.Add(levelData.colorRandomizers[i].randomType, levelData.colorRandomizers[i]);
                }
            }

            board.Clear();

            // Add a buffer of rows at the top so we don't have to resize later
            const int topRowsBuffer = 20;
            // Only the row count grows: a level with 12 rows gets a board of 32 rows, and the
            // column count stays as it was.
            board.Resize(board.colCount, levelData.rowCount + topRowsBuffer);

            if (levelData.bubbles != null)
            {
				foreach (BubbleTypeBubbleDataPair pair in levelData.bubbles)
				{
					int bubbleType = pair.bubbleType;
                    GameObject bubblePrefab = bubbleDatabase.GetBubblePrefab(bubbleType);
                    GameObject gameObject = PoolManager.GetInstance(bubblePrefab);
					IBubble bubble = gameObject.GetComponent<IBubble>();
					// The board and type are set on the pooled bubble before it loads its data,
					// and the cell is set afterwards, using the col, row and layer the bubble
					// holds after Load.
					bubble.board = board;
					bubble.bubbleType = bubbleType;
					bubble.Load(pair.bubbleData);
					ColoredBubble coloredBubble = bubble as ColoredBubble;
					// Only colored bubbles marked randomizable whose randomType has a randomizer
					// in this level get recolored; the rest keep their loaded color.
					if (coloredBubble != null && coloredBubble.isRandomizable && colorRandomizers.ContainsKey(coloredBubble.randomType))
					{
						coloredBubble.colorRandomizer = colorRandomizers[coloredBubble.randomType];
						coloredBubble.Randomize();
					}
					board.SetCell(bubble.col, bubble.row, bubble, bubble.layer);
				}
            }

            // This is read after randomizing, so it holds the colors actually placed on the board.
            board.levelBubbleColors = board.GetBubbleColorsOnBoard();
			
            // The first row index is updated before the ceiling, because UpdateCeilingPosition
            // reads firstRowIndex.
            UpdateFirstRowIndex();
			UpdateCeilingPosition();
        }
        #endregion
        protected virtual void OnBubbleThrown(IBubble thrownBubble)
        {
            // The throw counts as an action and as a move, so the first throw of a level also
            // raises FirstActionEvent.
            ActionEvent();
            didMakeAMove = true;

            IDontLandOnBoard nonLandingBubble = thrownBubble as IDontLandOnBoard;
            if (nonLandingBubble != null)
            {
                // Activate it right away to kick off any and all bubbles handling activation logic.
                thrownBubble.Activate();
            }

            // Handle all the bubbles affected by the bubble that was just thrown.
            foreach (IBubble bubble in board.cells)
            {
                // Cells with no bubble give null under `as`, so empty cells are skipped here too.
                IHandleBubbleThrown handleBubbleThrownBubble = bubble as IHandleBubbleThrown;
                if (handleBubbleThrownBubble != null)
                {
                    handleBubbleThrownBubble.OnBubbleThrown(thrownBubble);
                }
            }

            {
                // Ensure thrown bubbles go in front of other things.
                //If the bubble doesn't already have a SortingOrder, add one so we can set the sortingOrder to ensure it's on top of other bubbles.
                SetSortingLayer set = thrownBubble.bubbleArt.GetComponent<SetSortingLayer>();
                // The component is reused if present and added only once, so throwing a pooled
                // bubble again doesn't stack SetSortingLayer components.
                if (!set)
                {
                    set = thrownBubble.bubbleArt.AddComponent<SetSortingLayer>();
                }
                set.sortingLayer = "Foreground";

                // Handle non landing bubbles differently after they pop.
                if (thrownBubble is IDontLandOnBoard)
                {
                    // This subscription comes after the Activate call above, so that first
                    // activation doesn't reach OnBubbleActivated through these hooks.
                    OnNonLandingBubbleThrown(thrownBubble);
                }
            }
        }

		protected virtual void OnBubbleAddedOnBoard (IBubble bubble)
		{
            // Every board bubble reports drops, scheduled pops, pops and activations back here;
            // OnBubbleRemovedOnBoard must remove the same handlers, or a pooled bubble added again
            // would invoke each handler twice.
            bubble.DropEvent += OnBubbleDropped;
            bubble.PopScheduledEvent += OnBubbleScheduledToPop;
            bubble.PopEvent += OnBubblePopped;

            bubble.ActivateEvent += OnBubbleActivated;

            IHandleZOrderOnBoard handleZ = bubble as IHandleZOrderOnBoard;
            if (handleZ != null)
            {
                // Bubbles that handle their own z-order skip the default row-major ordering below.
                handleZ.HandleZOrderingOnBoard();
            }
            else
            {
                //If the bubble doesn't already have a SortingOrder, add one so we can set the sortingOrder to ensure it's on top of other bubbles.
                SortingOrder order = bubble.bubbleArt.GetComponent<SortingOrder>();
                if (!order)
                {
                    order = bubble.bubbleArt.AddComponent<SortingOrder>();
                }
                // The order is row-major: with 10 columns, col 3 of row 2 gets 23, so higher rows
                // draw over lower ones and, within a row, higher columns draw over lower ones.
                order.sortingOrder = bubble.col + bubble.row * board.colCount;

                //Default to Board layer.
                SetSortingLayer set = bubble.bubbleArt.GetComponent<SetSortingLayer>();
                if (!set)
                {
                    set = bubble.bubbleArt.AddComponent<SetSortingLayer>();
                }
                set.sortingLayer = "Board";
            }
		}

		protected virtual void OnBubbleRemovedOnBoard (IBubble bubble)
		{
            bubble.DropEvent -= OnBubbleDropped;
            bubble.PopScheduledEvent -= OnBubbleScheduledToPop;
            bubble.PopEvent -= OnBubblePopped;

            bubble.ActivateEvent -= OnBubbleActivated;
        }

		/// <summary>
		/// Queued bubbles get the BubbleQueueMiddle layer, reusing any SetSortingLayer already on
		/// their art.
		/// </summary>
		protected virtual void OnBubbleAddedOnQueue (IBubble bubble)
		{
            //Default to top queue.
            SetSortingLayer set = bubble.bubbleArt.GetComponent<SetSortingLayer>();
            if (!set)
            {
                set = bubble.bubbleArt.AddComponent<SetSortingLayer>();
            }
           set.sortingLayer = "BubbleQueueMiddle";
		}

        protected virtual void OnBubbleSwapped()
        {
            ActionEvent();
        }

        protected virtual void OnBubbleScheduledToPop(IBubble bubble)
        {
            // Adding to a HashSet ignores a bubble scheduled twice, so areBubblesPopping stays
            // true until OnBubblePopped or OnBubbleDropped removes it.
            bubblesScheduledToPop.Add(bubble);
        }

        private HashSet<IBubble> bubblesScheduledToPop;
        private HashSet<IBubble> bubblesDropping;

        /// <summary>
        /// Pop handlers run while the popped bubble is still in its cell; only then is it removed
        /// from the board and the pending set, and it goes back to the pool when its pop animation
        /// ends.
        /// </summary>
        protected virtual void OnBubblePopped (IBubble bubble)
		{
            foreach (var currentBubble in board.cells)
            {
                IHandleBubblePop handleBubblePop = currentBubble as IHandleBubblePop;
                if (handleBubblePop != null)
                {
                    handleBubblePop.OnBubblePopped(bubble);
                }
            }

            board.RemoveCell (bubble.col, bubble.row, bubble.layer);
            bubblesScheduledToPop.Remove(bubble);
            bubble.PopEndEvent += OnBubblePopEnded;

            // Only pops on layer 0 start a drop pass; pops on other layers skip it.
            if (bubble.layer == 0)
            {
				DropUnanchoredBubbles ();
            }
        }

        protected virtual void OnBubblePopEnded(IBubble bubble)
        {
            // The handler is removed before pooling so a reused instance doesn't call back into
            // this method.
            bubble.PopEndEvent -= OnBubblePopEnded;

            foreach (var currentBubble in board.cells)
            {
                IHandleBubblePop handleBubblePop = currentBubble as IHandleBubblePop;
                if (handleBubblePop != null)
                {
                    handleBubblePop.OnBubblePopEnded(bubble);
                }
            }

            PoolManager.PoolObject(bubble.gameObject);
        }

        protected virtual void OnBubbleDropped(IBubble bubble)
        {
            // A dropping bubble leaves the board at once and is taken off the pending-pop set, so
            // areBubblesPopping doesn't wait for it; areBubblesDropping stays true until its drop
            // ends.
            board.RemoveCell(bubble.col, bubble.row, bubble.layer);

            if (bubblesScheduledToPop.Contains(bubble))
            {
                bubblesScheduledToPop.Remove(bubble);
            }

            bubblesDropping.Add(bubble);
            bubble.DropEndEvent += OnBubbleDropEnded;
        }

        protected virtual void OnBubbleDropEnded(IBubble bubble)
        {
            bubble.DropEndEvent -= OnBubbleDropEnded;

            // Removing the bubble here is what lets areBubblesDropping turn false once the last
            // drop finishes.
            bubblesDropping.Remove(bubble);
            PoolManager.PoolObject(bubble.gameObject);
        }

        protected virtual void OnBubbleLandedOnBoard(IBubble landedBubble)
        {
            GridPosition landedIndex;
            // The bubble snaps to the nearest free cell near where it stopped; if none is found,
            // the fallback below writes to the cell under the bubble even if that cell is taken.
            bool success = board.GetNearestAvailableIndexFromWorldPoint(landedBubble.gameObject.transform.position, out landedIndex);
            if (success)
            {
                // Overwrite with the new bubble.
                board.SetCell(landedIndex, landedBubble, landedBubble.layer);
            }
            else
            {
                // Force a landed bubble unto the board in case of an error
                landedIndex = board.GetIndexFromWorldPoint(landedBubble.gameObject.transform.position);
                board.SetCell(landedIndex, landedBubble, landedBubble.layer);

                Debug.LogError("Something went wrong. Couldn't find available index on the board.");
            }

            // neighborIndices is a six-entry scratch array filled in place; GetBubblesToJiggle
            // fills it again later, so both neighbor loops here finish before that call.
            board.GetNeighborIndices(landedBubble.col, landedBubble.row, neighborIndices);
            
            // Handle all the bubbles affected by the landed bubble before and triggering its activation.
            foreach (GridPosition potentialNeighborIndex in neighborIndices)
            {
                if (!board.IsValidGridPosition(potentialNeighborIndex))
                    continue;

                // One grid position can hold bubbles on several layers, so every layer's bubble at
                // that cell is visited.
                int cellCount = board.GetCellsNonAlloc(ref preAllocatedBubbleCache, potentialNeighborIndex);
                for (int i = 0; i < cellCount; ++i)
                {
                    var bubble = preAllocatedBubbleCache[i];
                    var handleBubbleTouchBeforeActivation = bubble as IHandleBubbleTouchBeforeActivation;
                    if (handleBubbleTouchBeforeActivation != null)
                    {
                        handleBubbleTouchBeforeActivation.OnBubbleTouchBeforeActivation(landedBubble);
                    }
                }
            }

            // A before-activation handler may already have popped, dropped or scheduled the landed
            // bubble; in that case it isn't activated.
            if (!landedBubble.isPopped && !landedBubble.isDropped && !landedBubble.isScheduledToPop)
            {
                landedBubble.Activate();
            }

            // Handle all the bubbles affected by the landed bubble after triggering its activation.
            foreach (GridPosition potentialNeighborIndex in neighborIndices)
            {
                if (!board.IsValidGridPosition(potentialNeighborIndex))
                    continue;

                int cellCount = board.GetCellsNonAlloc(ref preAllocatedBubbleCache, potentialNeighborIndex);
                for (int i = 0; i < cellCount; ++i)
                {
                    var bubble = preAllocatedBubbleCache[i];
                    var handleBubbleTouchAfterActivation = bubble as IHandleBubbleTouchAfterActivation;
                    if (handleBubbleTouchAfterActivation != null)
                    {
                        handleBubbleTouchAfterActivation.OnBubbleTouchAfterActivation(landedBubble);
                    }
                }
            }

            {
                // Bubbles within two neighbor rings of the landing cell get a jiggle, and then
                // every bubble on the board that handles landing is notified.
                IBubble[] bubblesToJiggle = GetBubblesToJiggle(landedBubble.col, landedBubble.row);
                foreach (var bubble in bubblesToJiggle)
                {
                    StartCoroutine(Jiggle(bubble, landedBubble.gameObject.transform.localPosition));
                }

                // Handle all the bubbles affected by the landing
                for (int i = 0, cellCount = board.GetAllCellsNonAlloc(ref preAllocatedBubbleCache); i < cellCount; ++i)
                {
                    var bubble = preAllocatedBubbleCache[i];
                    var handleBubbleLanded = bubble as IHandleBubbleLanded;
                    if (handleBubbleLanded != null)
                    {
                        handleBubbleLanded.OnBubbleLanded(landedBubble);
                    }
                }
            }
        }

        /// <summary>
        /// The search goes two rings out. It first collects live bubbles in the origin's neighbor
        /// cells along with those cells, then live bubbles in their neighbor cells, skipping the
        /// origin. The HashSet keeps a bubble next to several first-ring cells only once: with 2
        /// live first-ring bubbles that each touch 3 other live bubbles, one of them shared, the
        /// result has 2 + 5 = 7 bubbles.
        /// </summary>
        protected virtual IBubble[] GetBubblesToJiggle(int originCol, int originRow)
        {
            var bubbles = new HashSet<IBubble>();

            board.GetNeighborIndices(originCol, originRow, neighborIndices);
            var firstNeighbors = new HashSet<GridPosition>();

            foreach (GridPosition index in neighborIndices)
            {
                if (!board.IsValidGridPosition(index))
                    continue;

                List<IBubble> bubbleList = board.GetCells(index.col, index.row);
                foreach (var bubble in bubbleList)
                {
                    if (!bubble.isScheduledToPop && !bubble.isPopped && !bubble.isDropped)
                    {
                        bubbles.Add(bubble);
                        // A new GridPosition is built from index because the neighborIndices
                        // entries are overwritten when the second loop fills the array again.
                        firstNeighbors.Add(new GridPosition(index));
                    }
                }
            }

            // We are only going two neighbors deep
            foreach (var index in firstNeighbors)
            {
                // neighborIndices is filled again here; the first loop over it has already
                // finished.
                board.GetNeighborIndices(index.col, index.row, neighborIndices);

                foreach (GridPosition potentialNeighborIndex in neighborIndices)
                {
                    if (!board.IsValidGridPosition(potentialNeighborIndex))
                        continue;

                    // Skip origin
                    if (potentialNeighborIndex.col == originCol && potentialNeighborIndex.row == originRow)
                        continue;

                    var cells = board.GetCells(potentialNeighborIndex.col, potentialNeighborIndex.row);
                    foreach (var bubble in cells)
                    {
                        if (!bubble.isScheduledToPop && !bubble.isPopped && !bubble.isDropped)
                        {
                            bubbles.Add(bubble);
                        }
                    }
                }
            }

            IBubble[] results = new IBubble[bubbles.Count];
            bubbles.CopyTo(results);
            return results;
        }

        /// <summary>
        /// Each path out of this coroutine lowers jigglingBubbles once, matching the raise at the
        /// start, so isJiggling goes false only when every jiggle has ended or been cut short.
        /// </summary>
        private IEnumerator Jiggle(IBubble bubble, Vector3 origin)
        {
            ++jigglingBubbles;

            if (bubble.isDropped || bubble.isPopped || bubble.isScheduledToPop)
            {
                --jigglingBubbles;
                yield break;
            }

            Vector3 impactWorldPoint = origin - bubble.gameObject.transform.localPosition;
            var direction = impactWorldPoint.normalized;
            // The bubble is pushed away from the impact point by 0.3 of a cell radius; with a
            // radius of 0.5 that is 0.15 units. If it sits exactly at the origin, the normalized
            // direction is zero and it doesn't move.
            bubble.gameObject.transform.localPosition -= direction * board.cellRadius * 2.0f * 0.15f;

            {
                float distanceFromTargetSqr = 0.0f;
                // The return target is read once, at the start, from the bubble's grid cell.
                Vector3 target = board.GetPositionOnBoard(bubble.col, bubble.row);
                do
                {
                    yield return null;

                    // A bubble that starts popping or dropping mid-jiggle is left where it is,
                    // with no final snap.
                    if (bubble.isDropped || bubble.isPopped || bubble.isScheduledToPop)
                    {
                        --jigglingBubbles;
                        yield break;
                    }

                    // Each frame closes deltaTime × 5 of the remaining gap, about 8% at 60 fps.
                    // The loop stops once the squared distance is under 0.00001 (a distance of
                    // about 0.003), and the bubble is then snapped onto the target.
                    bubble.gameObject.transform.localPosition = Vector3.Lerp(bubble.gameObject.transform.localPosition, target, Time.deltaTime * 5.0f);
                    distanceFromTargetSqr = (target - bubble.gameObject.transform.localPosition).sqrMagnitude;
                } 
                while (distanceFromTargetSqr >= 0.00001f);

                bubble.gameObject.transform.localPosition = target;
            }

            --jigglingBubbles;
        }

        private DropUnanchoredBubblesCommand m_dropUnanchoredBubbles;
        public void DropUnanchoredBubbles()
        {
            m_dropUnanchoredBubbles.Execute();
        }

        public void DropAllBubbles()
        {
            // Empty cells and bubbles already popping, popped or dropped are skipped, so each
            // bubble is dropped at most once here.
            foreach (var bubble in board.cells)
            {
                if (bubble == null)
                    continue;
                if (bubble.isScheduledToPop || bubble.isDropped || bubble.isPopped)
                    continue;
                bubble.Drop();
            }
        }

        #region Game state

        public virtual bool IsGameWon()
        {
            if (m_isWinCheatActivated)
            {
                return true;
            }
            // Without the cheat flag, the level is won only when board.GetSize() returns 0.
            return board.GetSize() == 0;
        }

        public virtual bool IsGameLost()
        {
            // The level is lost once the queue's bubble count reaches zero or below.
            return bubbleQueue.bubbleCount <= 0;
        }

        public void Intro()
        {
            // Intro, turns, win, lose and second chance all work the same way: a public call
            // starts a private routine that waits for an overridable sequence, then updates state
            // and raises the event, so subclasses add animation by overriding the sequence.
            StartCoroutine(IntroRoutine());
        }

        protected virtual IEnumerator IntroSequence()
        {
            yield break;
        }

        private IEnumerator IntroRoutine()
        {
            yield return StartCoroutine(IntroSequence());

            if (IntroEvent != null)
            {
                IntroEvent();
            }
        }

        public void StartTurn()
        {
            StartCoroutine(StartTurnRoutine());
        }

        protected virtual IEnumerator StartTurnSequence()
        {
            yield break;
        }

        private IEnumerator StartTurnRoutine()
        {
            yield return StartCoroutine(StartTurnSequence());

            // turnCount goes up after the sequence and before the handlers run, so the first
            // StartTurn shows 1 to OnTurnStart handlers and to TurnStartEvent listeners.
            ++turnCount;

            IBubble[] bubbles = board.cells;
            foreach (IBubble bubble in bubbles)
            {
                IHandleTurnStart handleTurnStartBubble = bubble as IHandleTurnStart;
                if (handleTurnStartBubble != null)
                {
                    handleTurnStartBubble.OnTurnStart();
                }
            }

            if (TurnStartEvent != null)
            {
                TurnStartEvent();
            }
        }

        public void EndTurn()
        {
            StartCoroutine(EndTurnRoutine());
        }

        protected virtual IEnumerator EndTurnSequence()
        {
            yield break;
        }

        private IEnumerator EndTurnRoutine()
        {
            yield return StartCoroutine(EndTurnSequence());

            // Update all bubbles
            foreach (IBubble bubble in board.cells)
            {
                IHandleTurnEnd handleTurnEndBubble = bubble as IHandleTurnEnd;
                if (handleTurnEndBubble != null)
                {
                    handleTurnEndBubble.OnTurnEnd();
                }
            }

            if (TurnEndEvent != null)
            {
                TurnEndEvent();
            }
        }

        public void Win()
        {
            // WinEventStart fires at once, before any firework plays; GameOverEvent(true) comes
            // only after WinSequence finishes.
            if (WinEventStart != null)
            {
                WinEventStart();
            }
            StartCoroutine(WinRoutine());
        }
        protected virtual IEnumerator WinSequence()
        {
            bubbleFireworkLauncher.BubbleLaunchedEvent += OnFireworkBubbleLaunched;
            bubbleFireworkLauncher.BubblePopEndedEvent += OnLaunchedBubblePopEnded;
            // One firework is asked for per remaining queue bubble, and each launch takes one from
            // bubbleQueue.bubbleCount through OnFireworkBubbleLaunched.
            bubbleFireworkLauncher.StartBubbleFireworks(bubbleQueue.bubbleCount);

            // The first isPlaying check comes one frame after the start; after that it is polled
            // every frame until the fireworks stop.
            yield return null;

            while (bubbleFireworkLauncher.isPlaying)
            {
                yield return null;
            }

            // Unbind after the routine is finished because the WinRoutine waits for the UI to launch additional bubbles.
            bubbleFireworkLauncher.BubbleLaunchedEvent -= OnFireworkBubbleLaunched;
            bubbleFireworkLauncher.BubblePopEndedEvent -= OnLaunchedBubblePopEnded;
        }

        protected virtual void OnFireworkBubbleLaunched(IBubble launchedBubble)
        {
            --bubbleQueue.bubbleCount;
        }

        protected virtual void OnLaunchedBubblePopEnded(IBubble launchedBubble)
        {
            // Firework bubbles go back to the pool once their pop ends.
            PoolManager.PoolObject(launchedBubble.gameObject);
        }

        private IEnumerator WinRoutine()
        {
            yield return StartCoroutine(WinSequence());

            // isGameOver is set before GameOverEvent, so listeners already read the game as over.
            isGameOver = true;

            // Invoke it this after the routine because the ending UI is dependent on the game over event AND finishing the routine.
            if (GameOverEvent != null)
            {
                GameOverEvent(true);
            }
        }

        public void Lose()
        {
            StartCoroutine(LoseRoutine());
        }

        protected virtual IEnumerator LoseSequence()
        {
            yield break;
        }

        private IEnumerator LoseRoutine()
        {
            yield return StartCoroutine(LoseSequence());

            isGameOver = true;

            // Invoke it this after the routine because the ending UI is dependent on the game over event AND finishing the routine.
            if (GameOverEvent != null)
            {
                GameOverEvent(false);
            }
        }

        public void SecondChance()
        {
            StartCoroutine(SecondChanceRoutine());
        }

        protected virtual IEnumerator SecondChanceSequence()
        {
            int secondChanceBubbles = 0;
            if (GameConstants.TryGetInt("SECOND_CHANCE_BUBBLES_GIVEN", out secondChanceBubbles))
            {
                // The configured constant sets the new bubble count; if it can't be read, the
                // count falls back to 5.
                bubbleQueue.bubbleCount = secondChanceBubbles;
            }
            else
            {
                LogIt.Error("BubbleShooter", "Failed to get SecondChanceBubblesGiven");
                bubbleQueue.bubbleCount = 5;
            }

            // The queue is filled up to whichever is smaller, its size or the bubble count. With
            // size 2, count 5 and an empty queue, 2 bubbles are made; with count 1, only 1 is. A
            // failed generation stops the fill early.
            while (bubbleQueue.bubbles.Length < bubbleQueue.size && bubbleQueue.bubbles.Length < bubbleQueue.bubbleCount)
            {
                bool success = bubbleQueue.GenerateNextBubble(false);
                if (!success)
                {
                    Debug.LogError("There was a problem generating all the bubbles needed for the second chance!");
                    break;
                }
            }
            bubbleQueue.Reposition();

            yield break;
        }

        private IEnumerator SecondChanceRoutine()
        {
            yield return StartCoroutine(SecondChanceSequence());

            // The game reopens only after the queue has been refilled, and then SecondChanceEvent
            // is raised.
            isGameOver = false;

            if (SecondChanceEvent != null)
            {
                SecondChanceEvent();
            }
        }

        #endregion

        #region Pause and Resume

        public virtual void Pause()
        {
            // Pause does nothing when input is already off, for example mid-turn, or when already
            // paused; paused is set before input is disabled, so InputEnabledChangeEvent listeners
            // already see the pause.
            if (!inputEnabled || paused)
                return;

            paused = true;
            inputEnabled = false;

            if (PauseEvent != null)
            {
                PauseEvent();
            }
        }

        public virtual void Resume()
        {
            if (!paused)
                return;
            
            // Input comes back before paused is cleared, so InputEnabledChangeEvent listeners
            // still read paused as true.
            inputEnabled = true;
            paused = false;

            if (ResumeEvent != null)
            {
                ResumeEvent();
            }
        }

        public virtual bool IsCloseToLosing()
        {
            // The base game never reports being close to losing; subclasses override this.
            return false;
        }

        #endregion

        #region MonoBehaviour

        protected virtual void OnDestroy()
        {
            // This removes the subsystem subscriptions that Bind added when the component is
            // destroyed.
            UnBind();
        }

        #endregion

        #region Level

        /// <summary>
        /// Any anchor bubble on the board fixes the first row at 0; otherwise it follows the
        /// board's first occupied row. The scan stops at the first anchor found.
        /// </summary>
        protected virtual void UpdateFirstRowIndex()
        {
            var existAnchors = false;
            for (int i = 0, cellCount = board.GetAllCellsNonAlloc(ref preAllocatedBubbleCache); i < cellCount; ++i)
            {
                var bubble = preAllocatedBubbleCache[i];
                if (bubble.isAnchor)
                {
                    existAnchors = true;
                    break;
                }
            }

            if (existAnchors)
            {
                firstRowIndex = 0;
            }
            else
            {
                firstRowIndex = board.firstOccupiedRow;
            }
        }

		private void UpdateCeilingPosition ()
		{
			// The ceiling moves to the y of the first row; column 0 is used because only y is
			// needed. For example, with no anchors and row 3 the first occupied, the ceiling moves
			// to row 3's height.
			int ceilingRowIndex = firstRowIndex;
            float ceilingY = board.GetPositionOnBoard(0, ceilingRowIndex).y;

            Vector3 position = board.ceiling.localPosition;
            position.y = ceilingY;
            board.ceiling.localPosition = position;
        }

        #endregion

        #region PrivateVars
        /// <summary>
        /// This counts jiggle coroutines still running and is the source of isJiggling.
        /// </summary>
        private int jigglingBubbles;
		protected Dictionary<RandomType, ColorRandomizer> colorRandomizers;
		/// <summary>
		/// This six-entry scratch array is shared by OnBubbleLandedOnBoard and GetBubblesToJiggle
		/// and is filled in place by board.GetNeighborIndices.
		/// </summary>
		private GridPosition[] neighborIndices = new[] { new GridPosition (), new GridPosition (), new GridPosition (), new GridPosition (),
			new GridPosition (), new GridPosition () };
		protected bool snapCeilingToFirstOccupiedRow = true;
        #endregion
    }
}
