/*
 * Lets the player aim and fire the queue's active bubble. Each LateUpdate reads pointer input,
 * builds a bouncing path with 2D circle casts in GetTrajectory, and draws a trimmed copy of it on
 * the aim line. On a press it dequeues the bubble and hands the untrimmed path to a coroutine that
 * moves the bubble from point to point. The shooting flag is set for the coroutine's whole run,
 * which blocks aiming and a second shot until the bubble arrives. Init must supply the board and
 * queue before LateUpdate runs, since aiming reads the cell radius and the active bubble.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using QuameVio.Lannodex;

namespace QuameVio.BubbleShooter
{

    public class BubbleLauncher : MonoBehaviour
    {
        public LaunchMode launchMode;
        [SerializeField] AimLineMode m_aimLineMode;
        [SerializeField] AudioClip bounceSfx;
        [SerializeField] AimLine aimLine;
        public AudioClip bubbleFireSfx;

        /// <summary>
        /// Setting the mode also sets the aim line's isNormal flag, so assign through this property
        /// rather than the field to keep the two in step.
        /// </summary>
        public AimLineMode aimLineMode {
            get { return m_aimLineMode; }
            set {
                m_aimLineMode = value;
                aimLine.isNormal = m_aimLineMode == AimLineMode.basic;
            }
        }

        public enum AimLineMode
        {
            basic, infinite 
        }
        public enum LaunchMode
        {
            followTrajectory,
            computeOnUpdate
        }

        public event Action<IBubble> BubbleThrownEvent;
        public event Action<IBubble> BubbleLandedEvent;

        /// <summary>
        /// World units that the drawn line's start is pushed forward along the shot direction; it
        /// changes only the display, not the path that is fired.
        /// </summary>
        public float aimLineOffset = 0.8f;
        /// <summary>
        /// Fraction of the cell radius used for the thinner second circle cast in GetTrajectory.
        /// </summary>
        public float smallBubbleRadiusFactor = 0.4f;
        public float shootingSpeed { get { return m_shootingSpeed; } set { m_shootingSpeed = value; } }
        public Board board { get; set; }
        public BubbleQueue bubbleQueue { get; set; }
        public bool shootingEnabled { get; set; }
        public bool shootingLocked { get { return InputLocker.IsLocked(InputLocker.Inputs.SHOOT); } }
        public bool isAiming { get { return trajectory != null && trajectory.Length >= 2; } }
        public IBubble lastBubbleShot { get; private set; }

        /// <summary>
        /// Unsigned angle in degrees from +x to the first segment, so 0 to 180, and 90 (straight
        /// up) when not aiming; a first segment of (-1,1) gives 135.
        /// </summary>
        public float angle {
            get {
                if (trajectory == null || trajectory.Length < 2)
                    return 90;

                var angle = Vector2.Angle(Vector2.right, (trajectory[1] - trajectory[0]).normalized);
                return angle;
            }
        }

        /// <summary>
        /// Reused buffer for the non-allocating casts; only entry 0 is ever read.
        /// </summary>
        RaycastHit2D[] raycastHits = new RaycastHit2D[2];
        float m_shootingSpeed = 30;
        /// <summary>
        /// Untrimmed path: index 0 is the bubble's start and later entries are cast hit points; an
        /// empty array means no valid aim.
        /// </summary>
        Vector2[] trajectory;
        bool shooting;
        protected bool isApplicationFocus = true;

        public void Init(Board board, BubbleQueue bubbleQueue)
        {
            this.board = board;
            this.bubbleQueue = bubbleQueue;
            // An empty array rather than null lets LateUpdate read trajectory.Length on a press
            // before any aiming has happened.
            trajectory = new Vector2[0];
        }

        void OnDisable()
        {
            aimLine.Clear();
        }

        /// <summary>
        /// Unity runs a started coroutine up to its first yield at once, so shooting is already
        /// true when StartCoroutine returns. A call made while a shot is in flight returns false
        /// and does nothing.
        /// </summary>
        bool Shoot(IBubble bubble, Vector2[] waypoints, float speed)
        {
            if (!shooting)
            {
                StartCoroutine(ShootBubbleCoroutine(bubble, waypoints, speed));
                if (bubbleFireSfx)
                {
                    AudioManager.instance.PlaySoundEffect(bubbleFireSfx);
                }
                lastBubbleShot = bubble;
                if (BubbleThrownEvent != null)
                    BubbleThrownEvent(bubble);

                return true;
            }
            else
                return false;
        }
        protected virtual IEnumerator PreBubbleShootingSequence(IBubble bubble)
        {
            yield break;
        }
        IEnumerator ShootBubbleCoroutine(IBubble bubble, Vector2[] waypoints, float speed) 
        {
            shooting = true;
            yield return StartCoroutine(PreBubbleShootingSequence(bubble));
            var bubbleTransform = bubble.gameObject.transform;
            IDontLandOnBoard dontLandOnBoard = bubble as IDontLandOnBoard;

            INotifyWhenShot notifyShot = (bubble as INotifyWhenShot);
            if(null != notifyShot)
            {
                notifyShot.NotifyShot();
            }

            // Waypoint 0 is where the bubble already sits, so movement starts at index 1; the
            // direction is fixed once per waypoint.
            for (var i = 1; i < waypoints.Length; ++i)
            {
                var currentWaypoint = waypoints[i];
                var direction = (currentWaypoint - (Vector2)bubbleTransform.position).normalized;
                var reachedWaypoint = false;
                // An IDontLandOnBoard bubble can stop early through isDone, and every later
                // waypoint's loop then exits at once.
                while (!reachedWaypoint && (dontLandOnBoard == null || !dontLandOnBoard.isDone))
                {
                    var distance = (((Vector2)bubbleTransform.position) - currentWaypoint).magnitude;
                    var moveDelta = direction * speed * Time.deltaTime;
                    // The last step is clamped so the bubble lands exactly on the waypoint: at
                    // speed 30 and deltaTime 0.02 a step is 0.6 units, so with 0.25 units left the
                    // step shrinks to 0.25.
                    if (moveDelta.magnitude > distance)
                    {
                        moveDelta = Vector2.ClampMagnitude(moveDelta, distance);
                        reachedWaypoint = true;
                    }
                    bubbleTransform.position += (Vector3)moveDelta;
                    yield return null;
                }
            }

            // Only ordinary bubbles raise BubbleLandedEvent; IDontLandOnBoard bubbles are told
            // instead that their path is over.
            if (dontLandOnBoard == null)
                OnBubbleLanded(bubble);
            else
                dontLandOnBoard.FinishedTrajectory();

            // Cleared only after the landing callbacks, so LateUpdate keeps aiming disabled while
            // they run.
            shooting = false;
        }

        void OnBubbleHitWall(IBubble bubble, bool hitRightWall)
        {
            if (bounceSfx)
                AudioManager.instance.PlaySoundEffect(bounceSfx);
        }

        void OnBubbleLanded(IBubble bubble)
        {
            if (BubbleLandedEvent != null)
                BubbleLandedEvent(bubble);
        }

        public void Finish()
        {
            aimLine.Clear();
            // Assigning through the property also resets the aim line's isNormal flag.
            aimLineMode = AimLineMode.basic;
        }

        /// <summary>
        /// IsPointerOverGameObject takes -1 for the mouse pointer and a touch id otherwise, so
        /// touch-only devices check touch 0.
        /// </summary>
        public int fingerId { get { return !Input.mousePresent ? 0 : -1; } }
        void OnApplicationFocus(bool pauseState)
        {
            isApplicationFocus = pauseState;
        }

        void LateUpdate()
        {
            // Checked first, so a pointer over UI neither aims nor fires, and any aim in progress
            // is dropped.
            if (EventSystem.current.IsPointerOverGameObject(fingerId))
            {
                trajectory = new Vector2[0];
                aimLine.Clear();
            }
            else if (shooting || bubbleQueue.isAnimating || bubbleQueue.activeBubble == null ||
                !shootingEnabled || shootingLocked || !isApplicationFocus)
            {
                trajectory = new Vector2[0];
                aimLine.Clear();
            }
            else
            {
                Vector3 target;
                bool down, held;
                int inputId;
                MouseInput.GetMouse(out target, out down, out held, out inputId);
    
                // The path is rebuilt every frame while the input is held and its id is below 2.
                if (held && inputId < 2)
                {
                    List<Vector2> trajectoryList;
                    var gotTrajectory = GetTrajectory((Vector2)bubbleQueue.activeBubble.gameObject.transform.position, (Vector2)(target - bubbleQueue.activeBubble.gameObject.transform.position), false, out trajectoryList);
                    // Copied before the display edits below; Vector2 is a struct, so changing the
                    // list afterwards never reaches the array that gets fired.
                    trajectory = trajectoryList.ToArray();
                    aimLine.SetColorMask(bubbleQueue.activeBubble.bubbleColorMask);

                    if (gotTrajectory)
                    {
                        var shootDir = (trajectoryList[1] - trajectoryList[0]).normalized;
                        trajectoryList[0] += shootDir * aimLineOffset;

                        // Stretches the final segment by one cell radius along its own direction
                        // so the line reaches into the cell being hit.
                        trajectoryList[trajectoryList.Count - 1] += (trajectoryList[trajectoryList.Count - 1] - trajectoryList[trajectoryList.Count - 2]).normalized * board.cellRadius;
                        // In basic mode only the start, the first hit and one point past it are
                        // drawn. If that second segment is longer than one unit, it is set to
                        // magLimit units.
                        if (trajectoryList.Count >= 3 && m_aimLineMode == AimLineMode.basic)
                        {
                            if (trajectoryList.Count > 3)
                                trajectoryList.RemoveRange(3, trajectoryList.Count - 3);

                            var magLimit = 1.3f;
                            var dir = trajectoryList[2]-trajectoryList[1];
                            if(dir.magnitude > 1)
                            {
                                trajectoryList[2] = trajectoryList[1] + (trajectoryList[2] - trajectoryList[1]).normalized * magLimit;
                            }
                        }
                        aimLine.SetWorldSpacePoints(trajectoryList.ToArray());
                    }
                    else
                    {
                        trajectory = new Vector2[0];
                        aimLine.Clear();
                    }
                }

                // The press is ignored unless a valid path with at least two points is stored.
                if (down && isApplicationFocus)
                {
                    if (trajectory.Length >= 2)
                    {
                        var bubble = bubbleQueue.Dequeue();
                        bool isDontLandOnBoard = (bubble as IDontLandOnBoard != null);
                        if (!isDontLandOnBoard)
                            Shoot(bubble, trajectory, shootingSpeed);
                        else
                        {
                            List<Vector2> recalculatedTrajectory;
                            // The path is rebuilt with ignoreBubbles true, which drops the wall
                            // layer from the mask and removes the distance cap, so it can differ
                            // from the drawn one.
                            var gotTrajectory = GetTrajectory((Vector2)bubble.gameObject.transform.position, (Vector2)(target - bubble.gameObject.transform.position), isDontLandOnBoard, out recalculatedTrajectory);
                            var recalculatedTrajectoryArray = recalculatedTrajectory.ToArray();
                            Shoot(bubble, recalculatedTrajectoryArray, shootingSpeed);
                        }
                    }

                    // Cleared after every press, fired or not, so each shot needs fresh aim.
                    trajectory = new Vector2[0];
                    aimLine.Clear();
                }
            }
        }

        /// <summary>
        /// Returns false with a partial or empty list when the aim is too flat, a cast hits nothing
        /// or ten segments pass. Otherwise it fills points with the start followed by each hit
        /// point and returns true.
        /// </summary>
        public bool GetTrajectory(Vector2 initialPoint, Vector2 direction, bool ignoreBubbles, out List<Vector2> points)
        {
            points = new List<Vector2>();
            float minAngle = 25; //this is the lowest angle that the shooter will fire through

            float initialAngle = Vector2.Angle(Vector2.right, direction);
            // Rejects downward aim and anything within 25 degrees of horizontal: (1,0.3) is about
            // 16.7 degrees and fails, while (-1,1) is 135, leaving 45 degrees to the left
            // horizontal, and passes.
            if (direction.y < 0 || initialAngle < minAngle || 180 - initialAngle < minAngle)
                return false;

            var nextPoint = initialPoint;
            points.Add(nextPoint);
            direction = direction.normalized;
            var bubbleRadius = board.cellRadius;
            var smallBubbleRadius = bubbleRadius * smallBubbleRadiusFactor;
            var safetyCounter = 0;
            var safetyThreshold = 10;
            int wallLayer = 8;
            int bubbleLayer = 11;
            int blockLayer = 12;

            int layerMask;
            if (ignoreBubbles) layerMask = (1 << bubbleLayer) | (1 << blockLayer); //blocks and bubbles only, walls are ignored
            else layerMask = (1 << bubbleLayer) | (1 << blockLayer) | (1 << wallLayer); //include walls, blocks and bubbles

            bool foundTarget = false;
            // Normal aiming casts at most 16 units per segment; the recalculation for
            // IDontLandOnBoard bubbles has no limit.
            float cachedMaxDistance = !ignoreBubbles ? 16 : Mathf.Infinity;
            while (!foundTarget)
            {
                Vector2 newPoint = Vector3.zero;
                // Starts 0.1 units ahead so the cast does not begin inside the collider the
                // previous segment ended on.
                int hitCount = Physics2D.CircleCastNonAlloc(nextPoint + direction * 0.1f, bubbleRadius, direction, raycastHits, cachedMaxDistance, layerMask); //first to avoid line that overlaps bubble horizontally
                if (hitCount > 0)
                {
                    newPoint = raycastHits[0].centroid;

                    // When the wide cast stops on something other than a bubble, a thinner cast
                    // from the same point tells whether a bubble lies on the line. If it does, a
                    // wide bubble-only cast supplies the point.
                    if (raycastHits[0].collider.gameObject.layer != bubbleLayer)
                    {
                        hitCount = Physics2D.CircleCastNonAlloc(nextPoint, smallBubbleRadius, direction, raycastHits, cachedMaxDistance, layerMask); //second for more accurate impact point - smaller circle
                        if (hitCount > 0)
                        {
                            if (raycastHits[0].collider.gameObject.layer == bubbleLayer)
                            {
                                hitCount = Physics2D.CircleCastNonAlloc(nextPoint + direction * 0.1f, bubbleRadius, direction, raycastHits, cachedMaxDistance, 1 << bubbleLayer);
                                if (hitCount > 0 && raycastHits[0].collider)
                                {
                                    newPoint = raycastHits[0].centroid;
                                }
                            }
                            else
                            {
                                // Moves the hit back along the path by the difference of the
                                // radii: with radius 0.5 and factor 0.4 that is 0.5 minus 0.2, so
                                // 0.3 units. Only this branch ends the search.
                                newPoint = raycastHits[0].centroid + smallBubbleRadius * direction - direction * bubbleRadius;
                                foundTarget = true;
                                if (newPoint.y < nextPoint.y && points.Count <= 0)
                                {
                                    LogIt.Error("BubbleLauncher", "We hit a point lower than our origin");
                                    DebugDraw.X(nextPoint, Color.green);
                                    DebugDraw.X(newPoint, Color.red);
                                    break;
                                }
                            }

                        }
                    }
                }
                else return false;

                points.Add(newPoint);

                // Reflecting about the +x normal flips the x component, so (0.6,0.8) becomes
                // (-0.6,0.8), a bounce as off a vertical wall.
                direction = Vector2.Reflect(direction, Vector2.right);
                nextPoint = points.Last();
                // Ten segments end the search with a failure, so the while loop cannot run
                // forever.
                if (++safetyCounter == safetyThreshold) //if something goes wrong and we get an infinite loop
                {
                    LogIt.Error("BubbleLauncher", "Going On Infinite Loop. Breaking the loop.");
                    return false;
                }
            }

            // A result is used only if it has the start and at least one hit point; otherwise the
            // list is emptied.
            if (points.Count < 2)
            {
                points.Clear();
                LogIt.Error("BubbleLauncher", "Cannot have a trajectory with " + points.Count + " points. Went through " + safetyCounter + " raycasts.");
                return false;
            }

            return true;
        }
    }
}
