/*
 * Tracks how close the player is to earning a super bubble and puts that bubble into the queue
 * when asked. SuperFillContainer holds the raw count and threshold and reports the fill as a 0 to
 * 1 value through SuperFillChanged. SuperManager creates one container in Awake and exposes its
 * event as SuperValueUpdated. LoadSuperStuff must run first each level to set the super type,
 * color, board and threshold. After that, cleared bubbles of the super color feed
 * IncrementSuperIfNeeded, Fill forces the meter full and ActivateSuper spends a full meter.
 */
using UnityEngine;
using QuameVio.BubbleShooter;
using System;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// Counts qualifying bubbles toward bubblesNeededForSuper. While the threshold is negative,
    /// fillValue is -1 and no change events are raised.
    /// </summary>
    public class SuperFillContainer
    {
        public event Action<float> SuperFillChanged;

        /// <summary>
        /// Example: 3 of 12 gives 0.25. A threshold of 0 always reads as full, and a negative
        /// threshold returns -1.
        /// </summary>
        public float fillValue
        {
            get
            {
                if (bubblesNeededForSuper < 0)
                {
                    return -1.0f;
                }
                else if (bubblesNeededForSuper == 0)
                {
                    return 1.0f;
                }
                else
                {
                    return Mathf.Clamp((float)m_bubblesSoFar / bubblesNeededForSuper, 0.0f, 1.0f);
                }
            }
        }
        /// <summary>
        /// Assigning the current value again raises no event.
        /// </summary>
        public int bubblesNeededForSuper
        {
            get
            {
                return m_bubblesNeededForSuper;
            }
            set
            {
                if (m_bubblesNeededForSuper != value)
                {
                    m_bubblesNeededForSuper = value;
                    DispatchChangedEvent();
                }
            }
        }
        /// <summary>
        /// Clamped to the threshold, so the count never passes it: with 10 needed, a count already
        /// at 10 stays 10. The event is still raised even when the count did not change.
        /// </summary>
        internal void Increment()
        {
            if (m_bubblesSoFar == int.MaxValue)
            {
                Debug.LogError("Holy moly we have a lot of bubbles in our fill container.");
            }
            else
            {
                m_bubblesSoFar = Mathf.Clamp(m_bubblesSoFar + 1, 0, bubblesNeededForSuper);
            }
            DispatchChangedEvent();
        }

        internal void Reset()
        {
            m_bubblesSoFar = 0;
            DispatchChangedEvent();
        }

        /// <summary>
        /// Sends nothing while the threshold is negative. A zero threshold sends 1.0, and any other
        /// threshold sends the current fillValue.
        /// </summary>
        private void DispatchChangedEvent()
        {
            if (bubblesNeededForSuper < 0)
            {
                return;
            }

            if (SuperFillChanged != null)
            {
                if (bubblesNeededForSuper == 0)
                {
                    SuperFillChanged(1.0f);
                }
                else
                {
                    float asPercentOfOneHundred = fillValue;
                    SuperFillChanged(asPercentOfOneHundred);
                }
            }
        }

        /// <summary>
        /// Jumps straight to the threshold and raises the event only if the count changes.
        /// </summary>
        internal void Fill()
        {
            if (m_bubblesSoFar != bubblesNeededForSuper)
            {
                m_bubblesSoFar = bubblesNeededForSuper;
                DispatchChangedEvent();
            }
        }

        private int m_bubblesNeededForSuper;
        private int m_bubblesSoFar;
    }

    public class SuperManager : MonoBehaviour
    {
        [SerializeField]
        private AudioClip m_superSfx;
       
        /// <summary>
        /// Forwards handlers to the container's event, so subscribing needs Awake to have created
        /// m_superContainer.
        /// </summary>
        public event Action<float> SuperValueUpdated
        {
            add
            {
                m_superContainer.SuperFillChanged += value;
            }
            remove
            {
                m_superContainer.SuperFillChanged -= value;
            }
        }

        /// <summary>
        /// Raised by ActivateSuper after the super bubble is queued.
        /// </summary>
        public event Action SuperActivatedEvent;
        /// <summary>
        /// Raised when the meter crosses from below full to full, through either
        /// IncrementSuperIfNeeded or Fill.
        /// </summary>
        public event Action SuperCompletelyFilled;

        private SuperFillContainer m_superContainer;
        private MivilinBoard m_mivilinBoard;

        /// <summary>
        /// False when the level's superType is empty or "None". In that case IncrementSuperIfNeeded
        /// never advances the meter.
        /// </summary>
        public bool supersAreEnabled { get; private set; }

        /// <summary>
        /// Color whose cleared bubbles advance the meter. It is left unchanged when the level's
        /// color string is not a BubbleColorMask name.
        /// </summary>
        public BubbleColorMask superColor { get; private set; }

        public float fillValue
        {
            get
            {
                return m_superContainer.fillValue;
            }
        }

        public string superType { get; private set; }

        /// <summary>
        /// Plays the board's super animation if the board has one. It needs LoadSuperStuff to have
        /// set the board first.
        /// </summary>
        public void PlaySuperAnim(IBubble poppedSuperBubble)
        {
            if (m_mivilinBoard.mivilinAnim != null)
            {
                m_mivilinBoard.mivilinAnim.Super();
            }
        }

        private void PlaySuperMeterFilledSfx()
        {
            if (m_superSfx == null)
            {
                LogIt.Error("SuperManager", "Missing m_superSfx");
            }
            else
            {
                AudioManager.instance.PlaySoundEffect(m_superSfx);

            }
        }

        /// <summary>
        /// Creates the container that fillValue, the events and every meter method read, so none of
        /// them work before Awake.
        /// </summary>
        void Awake()
        {
            m_superContainer = new SuperFillContainer();
        }

        #region Activate Super
        /// <summary>
        /// Does nothing until the meter is full. Otherwise it inserts the bubble type for superType
        /// into the queue, repositions the queue and raises bubbleCount by one for the added
        /// bubble. It then empties the meter, counts the use in UserLevelStats, raises
        /// SuperActivatedEvent and plays the board's super sound if one is set.
        /// </summary>
        public void ActivateSuper(BubbleQueue bubbleQueue)
        {
            if (m_superContainer.fillValue < 1.0f)
            {
                return;
            }

            Debug.Log("Attempting to add super bubble to queue.");
            int bubbleType = GetSuperBubbleType(superType);
            bubbleQueue.InsertBubbleInQueue(bubbleType);
            bubbleQueue.Reposition();
            bubbleQueue.bubbleCount += 1;
            m_superContainer.Reset();
            UserLevelStats.superUsedAmount++;

            if (SuperActivatedEvent != null)
            {
                SuperActivatedEvent();
            }

            if (m_mivilinBoard != null && m_mivilinBoard.mivilinSfxSuper != null)
            {
                AudioManager.instance.PlaySoundEffect(m_mivilinBoard.mivilinSfxSuper);
            }
        }

        /// <summary>
        /// Maps the level's superType string to a bubble type. Any other string, including "None",
        /// is logged and returns -1.
        /// </summary>
        public static int GetSuperBubbleType(string superType)
        {
            switch (superType)
            {
                case "Bomb":
                    return (int)ObjectTypes.BombBubble;
                case "Bounce":
                    return (int)ObjectTypes.BounceBubble;
                case "North":
                    return (int)ObjectTypes.ExplodeBubble;
                case "V Split":
                    return (int)ObjectTypes.VerticalSplitBubble;
            }
            Debug.LogError("SuperManager does not recognize superType " + superType);

            return -1;
        }
        #endregion

        #region Increment Super
        /// <summary>
        /// Does nothing when there is no launcher or last shot, or when the last shot was a Bomb,
        /// Explode, VerticalSplit or Bounce bubble, so bubbles cleared by a super never refill the
        /// meter. Otherwise, while supers are enabled, it adds one for each bubble of the super
        /// color. The filled sound and event fire only on the crossing: with 5 needed and 4
        /// counted, the fill goes from 0.8 to 1.0 and fires, while a further bubble stays at 1.0
        /// and does not fire again.
        /// </summary>
        public void IncrementSuperIfNeeded(IBubble droppedOrPoppedBubble, BubbleLauncher bubbleLauncher)
        {
            bool thisIsFromASuperPower = bubbleLauncher == null || bubbleLauncher.lastBubbleShot == null ||
                                    bubbleLauncher.lastBubbleShot.bubbleType == (int)ObjectTypes.BombBubble ||
                                    bubbleLauncher.lastBubbleShot.bubbleType == (int)ObjectTypes.ExplodeBubble ||
                                    bubbleLauncher.lastBubbleShot.bubbleType == (int)ObjectTypes.VerticalSplitBubble ||
                                    bubbleLauncher.lastBubbleShot.bubbleType == (int)ObjectTypes.BounceBubble;
            if (thisIsFromASuperPower)
            {
                return;
            }

            float beforeFillAmount = m_superContainer.fillValue;

            bool thisColorIsWorthIncrementingFor = superColor != BubbleColorMask.none && droppedOrPoppedBubble.bubbleColorMask == superColor;
            if (supersAreEnabled)
            {
                if (thisColorIsWorthIncrementingFor)
                {
                    m_superContainer.Increment();
                }
            }

            if (beforeFillAmount < 1.0f && m_superContainer.fillValue >= 1.0f)
            {
                PlaySuperMeterFilledSfx();
                if (SuperCompletelyFilled != null)
                {
                    SuperCompletelyFilled();
                }
            }
        }
        #endregion

        /// <summary>
        /// sBoard is used at once to show the super animation, so it must not be null. The
        /// threshold is set before Reset, so the change events report the new level's fill starting
        /// from an empty count.
        /// </summary>
        public void LoadSuperStuff(LannodexLevelData lannodexLevelData, MivilinBoard sBoard)
        {
            superType = lannodexLevelData.superType;

            this.m_mivilinBoard = sBoard;

            m_mivilinBoard.ShowSuperMivilinAnim(superType);

            supersAreEnabled = !String.IsNullOrEmpty(superType) && superType != "None";
            int bubblesRequired = lannodexLevelData.superBubblesRequired;
            if (supersAreEnabled)
            {
                string strSuperColor = lannodexLevelData.superColor;
                if (!String.IsNullOrEmpty(strSuperColor) && Enum.IsDefined(typeof(BubbleColorMask), strSuperColor))
                {
                    superColor = (BubbleColorMask)Enum.Parse(typeof(BubbleColorMask), strSuperColor);
                }
                else
                {
                    Debug.LogWarning("How are supers enabled but we have no super color? Old level?");
                }
            }
            m_superContainer.bubblesNeededForSuper = bubblesRequired;
            m_superContainer.Reset();
        }

        /// <summary>
        /// Follows the same crossing rule as IncrementSuperIfNeeded: the sound and
        /// SuperCompletelyFilled fire only if the meter was below full before the call.
        /// </summary>
        public void Fill()
        {
            float beforeFillAmount = m_superContainer.fillValue;
            m_superContainer.Fill();
            if (beforeFillAmount < 1.0f && m_superContainer.fillValue >= 1.0f)
            {
                PlaySuperMeterFilledSfx();
                if (SuperCompletelyFilled != null)
                {
                    SuperCompletelyFilled();
                }
            }
        }
    }
}
