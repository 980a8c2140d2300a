/*
 * This is a steel piece on board layer 1 that sits over another cell. At each turn start it locks
 * the bubble beneath it, and it pops itself when that bubble pops. At turn end, the first instance
 * to handle a frame moves every moving steel at once. That instance snapshots the steels by flat
 * cell index in static fields and decides for each whether it steps, turns or bounces. It then
 * removes them all from the board and re-adds each at its new or same cell before starting its
 * animation. The static caches are filled only for the length of that update and are cleared
 * afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class MovingSteelBubble : BaseBubble, IHandleTurnStart, IHandleTurnEnd
    {
        public enum Direction { left, right }

        [SerializeField]
        private GameObject artPrefab;
        [SerializeField]
        private Transform arrow;
        public Animator movingSteelAnimator;

        /// <summary>
        /// This is the bubble currently locked under this steel; it changes only through
        /// affectedBubble, so the lock and the pop subscription stay paired.
        /// </summary>
        IBubble m_affectedBubble;

        Direction m_direction = Direction.right;

        const int LAYER = 1;

        private static int lastUpdated = -1; // frame of the last shared update
        private static Board cachedBoard;
        /// <summary>
        /// This holds the moving steels, keyed by Board.GetOneDimensionalIndex of their cell at the
        /// start of the update.
        /// </summary>
        private static Dictionary<int, MovingSteelBubble> cachedMovingSteelBubbles;

        public override int layer
        {
            get
            {
                return LAYER;
            }
        }

        public override void OnSpawn()
        {
            base.OnSpawn();
            SetArt(artPrefab, artPlacement);
            affectedBubble = null; //this needs to happen here, because it's subscribing to popevents;

            //pulled from the prefab - til we have a proper prefab for this.
            movingSteelAnimator = GetComponentInChildren<Animator>() as Animator;
            // The animator is set to face left and its pending triggers are cleared, so triggers
            // set before a despawn do not fire on a reused instance.
            movingSteelAnimator.SetBool("IsFacingRight", false);
            movingSteelAnimator.ResetTrigger("TurnAround");
            movingSteelAnimator.ResetTrigger("Move");
            movingSteelAnimator.SetTrigger("Reset");
        }

        public override void OnDespawn()
        {
            affectedBubble = null; //this needs to happen here, because it's subscribing to popevents;
            disableAnimatorOnHide = false;
            base.OnDespawn();
        }

        public override void Load(Dictionary<string, object> saveData)
        {
            base.Load(saveData);

            // The direction is saved as the enum and read back through Convert.ToInt32; a missing
            // key throws.
            direction = (Direction) Convert.ToInt32(saveData["direction"]);
        }

        public override Dictionary<string, object> GetSaveData ()
        {
            var saveData = base.GetSaveData();
            saveData.Add("direction", direction);
            return saveData;
        }

        IBubble affectedBubble {
            get {
                return m_affectedBubble;
            }
            set {
                // The previous bubble is unsubscribed and its lock removed before the new one is
                // taken, so each bubble holds at most one lock from this steel.
                if(m_affectedBubble != null)
                {
                    m_affectedBubble.PopEvent -= OnAffectedBubblePopped;
                    m_affectedBubble.RemoveLock();
                }

                m_affectedBubble = value;

                if(m_affectedBubble != null)
                {
                    m_affectedBubble.AddLock();
                    m_affectedBubble.PopEvent += OnAffectedBubblePopped;
                }
            }
        }

        public override void Drop()
        {
            base.Drop();
        }

        /// <summary>
        /// The steel pops together with the bubble it covers; clearing the reference then
        /// unsubscribes and removes the lock on that bubble.
        /// </summary>
        private void OnAffectedBubblePopped(IBubble bubble)
        {
            Pop();
            affectedBubble = null;
        }

        public Direction direction
        {
            get
            {
                return m_direction;
            }
            set
            {
                m_direction = value;
            }
        }

        public void OnTurnStart()
        {
            // Whatever bubble the board reports at this steel's cell gets locked; a null cell
            // simply leaves no lock.
            affectedBubble = board.GetCell(col, row);
        }

        public void OnTurnEnd()
        {
            // Comparing with Time.frameCount lets only the first OnTurnEnd in a frame run the
            // shared update for all steels.
            if(Time.frameCount != lastUpdated)
            {
                MovingSteelBubble.UpdateAllMovingSteelBubble(board);
                lastUpdated = Time.frameCount;
            }
        }

        // Make sure this is called the first time someone calls OnTurnEnd for MovingSteelBubble
        private static void UpdateAllMovingSteelBubble(Board board)
        {
            cachedBoard = board;
            List<IBubble> dynamicBubbles = board.GetCells(LAYER);
            // Add would throw if two steels mapped to the same flat index.
            cachedMovingSteelBubbles = new Dictionary<int, MovingSteelBubble>();

            foreach(IBubble b in dynamicBubbles)
            {
                if(b as MovingSteelBubble != null)
                {
                    cachedMovingSteelBubbles.Add(Board.GetOneDimensionalIndex(b.col, b.row, board.colCount), b as MovingSteelBubble);
                }
            }

            // This marks which steels can move
            Dictionary<MovingSteelBubble, int> states = new Dictionary<MovingSteelBubble, int>();
            // The states are: 0, blocked, so the steel turns around; 1, step right; 2, step left;
            // 3, two steels facing each other across one cell, so both bounce. For example, a
            // steel at col 2 facing right, a normal bubble at col 3 and a steel at col 4 facing
            // left give state 3 to both steels.
            foreach(KeyValuePair<int, MovingSteelBubble>  pair in cachedMovingSteelBubbles)
            {
                MovingSteelBubble chosenBubble = pair.Value;
                if(chosenBubble.direction == (Direction.right))
                {
                    // A step needs the next cell to pass HasEmptySpot, which checks for a live
                    // normal colored bubble with no steel on it.
                    if(HasEmptySpot(chosenBubble.col + 1, chosenBubble.row))
                    { // we know there's either no moving, or moving left here
                        if(HasMovingSteelAtThisGridWithDirection(chosenBubble.col + 2, chosenBubble.row, Direction.left))
                        { // there's a steel id right of space, but that one is moving left
                            states.Add(chosenBubble, 3);
                        }
                        else
                        {// There's either no steel, or there's a steel pointing right here
                            states.Add(chosenBubble, 1);
                        }
                    }
                    else
                    {
                        states.Add(chosenBubble, 0);
                    }
                }
                else
                { // Facing Left
                    if(HasEmptySpot(chosenBubble.col - 1, chosenBubble.row))
                    {
                        if(HasMovingSteelAtThisGridWithDirection(chosenBubble.col - 2, chosenBubble.row, Direction.right))
                        {
                            states.Add(chosenBubble, 3);
                        }
                        else
                        {
                            states.Add(chosenBubble, 2);
                        }
                    }
                    else
                    {
                        states.Add(chosenBubble, 0);
                    }
                }
            }

            // Remove steels first
            foreach(KeyValuePair<int, MovingSteelBubble> pair in cachedMovingSteelBubbles)
            {
                // remove current one from old spot
                MovingSteelBubble b = pair.Value;
                // Every steel leaves the board before any is placed, so each re-placement below
                // writes into a layer cell that no steel holds.
                board.RemoveCell(b.col, b.row, b.layer);
            }
            foreach(KeyValuePair<int, MovingSteelBubble> pair in cachedMovingSteelBubbles)
            {
                // Set moved ones in new spot
                var movingSteelBubble = pair.Value;
                int oneDimensionalIndex = pair.Key; // this is the original col and row
                // This decodes the key: with colCount 10, key 23 gives col 3 and row 2.
                int col = oneDimensionalIndex % board.colCount;
                int row = oneDimensionalIndex / board.colCount;

                bool moveRight = states[movingSteelBubble] == 1;
                bool moveLeft = states[movingSteelBubble] == 2;
                bool doubleLock = states[movingSteelBubble] == 3;

                if(moveRight)
                {
                    movingSteelBubble.direction = Direction.right;
                    // The board cell changes at once, but the object is put back at its old
                    // position and animated across by Move.
                    board.SetCell(movingSteelBubble.col + 1, movingSteelBubble.row, movingSteelBubble, movingSteelBubble.layer);
                    movingSteelBubble.gameObject.transform.localPosition = board.GetPositionOnBoard(col, row);
                    movingSteelBubble.MoveRight();
                }
                else if(moveLeft)
                {
                    movingSteelBubble.direction = Direction.left;
                    board.SetCell(movingSteelBubble.col - 1, movingSteelBubble.row, movingSteelBubble, movingSteelBubble.layer);
                    movingSteelBubble.gameObject.transform.localPosition = board.GetPositionOnBoard(col, row);
                    movingSteelBubble.MoveLeft();
                }
                else
                {
                    // For a blocked steel or a bounce, the direction flips and the steel goes back
                    // into its own cell.
                    movingSteelBubble.direction = movingSteelBubble.direction == Direction.right ? Direction.left : Direction.right;
                    board.SetCell(movingSteelBubble.col, movingSteelBubble.row, movingSteelBubble, movingSteelBubble.layer);

                    if(doubleLock)
                    { // play Bounce
                        movingSteelBubble.Bounce();
                    }
                    else
                    {  // play Turn
                        movingSteelBubble.Turn();
                    }
                }
            }

            // Cleanup
            cachedBoard = null;
            cachedMovingSteelBubbles = null;
        }

        // returns true if there's an empty spot at col and row and doesn't have a moving steel bubble
        static bool HasEmptySpot(int col, int row)
        {
            IBubble bubbleHere = cachedBoard.GetCell(col, row);
            MovingSteelBubble movingSteelHere = null;
            int key = Board.GetOneDimensionalIndex(col, row, cachedBoard.colCount);
            if(cachedMovingSteelBubbles.ContainsKey(key))
            {
                movingSteelHere = cachedMovingSteelBubbles[key];
            }

            // The target counts as open only when it holds a NormalColored bubble that is not
            // dropped, popped or scheduled to pop, and no moving steel is cached there; a null
            // cell returns false.
            return bubbleHere != null  && bubbleHere.bubbleType == QuameVio.Lannodex.BubbleType.NormalColored &&  !bubbleHere.isDropped && !bubbleHere.isPopped && !bubbleHere.isScheduledToPop && movingSteelHere == null;
        }

        static bool HasMovingSteelAtThisGridWithDirection(int col, int row, Direction direction)
        {
            MovingSteelBubble movingSteelBubble = null;
            int key = Board.GetOneDimensionalIndex(col, row, cachedBoard.colCount);
            // ContainsKey is checked first, so a cell without a steel yields false instead of
            // throwing.
            if(cachedMovingSteelBubbles.ContainsKey(key))
            {
                movingSteelBubble = cachedMovingSteelBubbles[key];
            }

            return movingSteelBubble != null && movingSteelBubble.direction == direction;
        }

        public void MoveRight()
        {
            //this is super unsual for a steel bubble but it needs to happen on another layer...
            movingSteelAnimator.SetBool("IsFacingRight", true );
            movingSteelAnimator.SetTrigger("Move");
            StartCoroutine(Move(true));
        }
        public void MoveLeft()
        {
            //this is super unsual for a steel bubble but it needs to happen on another layer...
            movingSteelAnimator.SetBool("IsFacingRight", false );
            movingSteelAnimator.SetTrigger("Move");
            StartCoroutine(Move(false));
        }
        IEnumerator Move(bool moveRight)
        {
            float? speed = null;
            int? stateHash = null;

            AnimatorStateInfo currentState;
            // The loop runs until the animator leaves the state it was in on the first frame after
            // the trigger.
            do
            {
                yield return null;
                currentState = movingSteelAnimator.GetCurrentAnimatorStateInfo(0);

                if(stateHash == null)
                {
                    stateHash = currentState.fullPathHash;
                }


                if(speed == null)
                {
                    // The speed covers one cell width (2 × cellRadius) over the state's length and
                    // is negative for a move left; for example, a radius of 0.5 and a 0.25-second
                    // state give 4 units per second.
                    speed = (board.cellRadius * 2) / currentState.length * (!moveRight ? -1 : 1);
                }

                gameObject.transform.position += (Vector3.right * speed.Value * Time.deltaTime);
            }
            while(currentState.fullPathHash == stateHash.Value);

            // The steel snaps to the new cell's exact board position, which removes any drift from
            // frame timing.
            gameObject.transform.localPosition = board.GetPositionOnBoard(col, row);
        }
        public void Turn()
        {
            //this is super unsual for a steel bubble but it needs to happen on another layer...
            movingSteelAnimator.SetBool("IsFacingRight", direction == Direction.right );
            // Facing is taken from the direction, which was already flipped before this call.
            movingSteelAnimator.SetTrigger("TurnAround");
        }
        public void Bounce()
        {
            //this is super unsual for a steel bubble but it needs to happen on another layer...
            movingSteelAnimator.SetBool("IsFacingRight", direction == Direction.right );
            movingSteelAnimator.SetTrigger("Bounce");
        }
    }
}
