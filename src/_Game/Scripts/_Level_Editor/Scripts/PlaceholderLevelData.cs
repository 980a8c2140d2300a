/*
 * Level data model implementing ILevelData. It keeps the bubble count, starting bubbles and color
 * weights in a nested LevelSettings, and holds three star scores, a row count, bubble entries and
 * fifteen color randomizers directly. Setters raise their change events only when the value
 * actually changes. The bubble-count event is relayed from LevelSettings to the outer object's
 * event, so listeners can subscribe on either one. The pair types that follow describe color
 * weights and serialized bubble entries, including an obsolete form that holds the data as a
 * string.
 */
using FullInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class PlaceholderLevelData : ILevelData
    {
        /// <summary>
        /// Serializable container for settings that the outer class exposes through forwarding
        /// properties.
        /// </summary>
        [Serializable]
        public class LevelSettings
        {
            public event Action<int> BubbleCountChangedEvent;

            private int m_bubbleCount;
            public ObservedList<BubbleColorMask> startingBubbles;
            public List<ColorWeightPair> colorWeights;

            /// <summary>
            /// Each color returned by BubbleColorMaskExtensions.GetValues gets weight 1, so all
            /// colors start equal.
            /// </summary>
            public LevelSettings()
            {
                colorWeights = new List<ColorWeightPair>();
                foreach (BubbleColorMask value in BubbleColorMaskExtensions.GetValues())
                {
                    ColorWeightPair pair = new ColorWeightPair(value, 1);
                    colorWeights.Add(pair);
                }

                startingBubbles = new ObservedList<BubbleColorMask>();
                // Three starting slots, each set to none.
                for (int i = 0; i < 3; i++)
                {
                    startingBubbles.Add (BubbleColorMask.none);
                }
            }

            public int bubbleCount
            {
                get { return m_bubbleCount; }
                set
                {
                    var oldValue = m_bubbleCount;
                    m_bubbleCount = value;
                    // Assigning the same value again raises nothing.
                    if (oldValue != m_bubbleCount)
                    {
                        if (BubbleCountChangedEvent != null)
                        {
                            BubbleCountChangedEvent(m_bubbleCount);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// directoryPath is a file-system folder under a Resources folder, and resourcesLoadPath is
        /// the matching Resources-relative prefix. The prefix keeps its trailing slash because
        /// LocalLevelLoader.LoadFromResources joins it to the file name by concatenation.
        /// </summary>
        public const string directoryPath = "/Lannodex/Resources/ConvertedLevelData/";
        public const string resourcesLoadPath = "ConvertedLevelData/";
        public const string s_version = "0.0.3";

        public LevelSettings levelSettings;

        /// <summary>
        /// Builds default settings and one randomizer for each RandomType from r1 to r15, all with
        /// the same arguments, then hooks up the bubble-count relay.
        /// </summary>
        public PlaceholderLevelData()
        {
            levelSettings = new LevelSettings();

            colorRandomizers = new ColorRandomizer[]
            {
                new ColorRandomizer(RandomType.r1,RandomMethod.each, 1f,1f,1f,1f,0f,0f),
                new ColorRandomizer(RandomType.r2,RandomMethod.each, 1f,1f,1f,1f,0f,0f),
                new ColorRandomizer(RandomType.r3,RandomMethod.each, 1f,1f,1f,1f,0f,0f),
                new ColorRandomizer(RandomType.r4,RandomMethod.each, 1f,1f,1f,1f,0f,0f),
                new ColorRandomizer(RandomType.r5,RandomMethod.each, 1f,1f,1f,1f,0f,0f),
                new ColorRandomizer(RandomType.r6,RandomMethod.each, 1f,1f,1f,1f,0f,0f),
                new ColorRandomizer(RandomType.r7,RandomMethod.each, 1f,1f,1f,1f,0f,0f),
                new ColorRandomizer(RandomType.r8,RandomMethod.each, 1f,1f,1f,1f,0f,0f),
                new ColorRandomizer(RandomType.r9,RandomMethod.each, 1f,1f,1f,1f,0f,0f),
                new ColorRandomizer(RandomType.r10,RandomMethod.each, 1f,1f,1f,1f,0f,0f),
                new ColorRandomizer(RandomType.r11,RandomMethod.each, 1f,1f,1f,1f,0f,0f),
                new ColorRandomizer(RandomType.r12,RandomMethod.each, 1f,1f,1f,1f,0f,0f),
                new ColorRandomizer(RandomType.r13,RandomMethod.each, 1f,1f,1f,1f,0f,0f),
                new ColorRandomizer(RandomType.r14,RandomMethod.each, 1f,1f,1f,1f,0f,0f),
                new ColorRandomizer(RandomType.r15,RandomMethod.each, 1f,1f,1f,1f,0f,0f)
            };

            // Relay from the nested settings: a change made through either bubbleCount property
            // reaches listeners of this object's BubbleCountChangedEvent.
            levelSettings.BubbleCountChangedEvent += OnBubbleCountChanged;
        }

        void OnBubbleCountChanged(int obj)
        {
            if (BubbleCountChangedEvent != null)
            {
                BubbleCountChangedEvent(obj);
            }
        }

        /// <summary>
        /// The finalizer runs only once this object is unreachable, and it removes the relay
        /// subscription from the nested settings.
        /// </summary>
        ~PlaceholderLevelData()
        {
            levelSettings.BubbleCountChangedEvent -= OnBubbleCountChanged;
        }

        #region ILevelData implementation

        public event Action<int> BubbleCountChangedEvent;
        public event Action<int> StarScore1ChangedEvent;
        public event Action<int> StarScore2ChangedEvent;
        public event Action<int> StarScore3ChangedEvent;

        public string version
        {
            get { return s_version; }
        }

        public int rowCount { get; set; }

        public List<BubbleTypeBubbleDataPair> bubbles { get; set; }

        public ColorRandomizer[] colorRandomizers { get; set; }

        /// <summary>
        /// Stored in LevelSettings rather than here; this property only forwards.
        /// </summary>
        public int bubbleCount
        {
            get { return levelSettings.bubbleCount; }
            set { levelSettings.bubbleCount = value; }
        }

        /// <summary>
        /// Left out of the JSON at this level; the list still belongs to levelSettings, which is a
        /// public field.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ObservedList<BubbleColorMask> startingBubbles
        {
            get { return levelSettings.startingBubbles; }
        }

        [Newtonsoft.Json.JsonIgnore]
        public ColorWeightPair[] colorWeights
        {
            // ToArray builds a new array on each call, so replacing its slots leaves the list
            // unchanged, though the pair objects inside are shared.
            get { return levelSettings.colorWeights.ToArray(); }
        }

        private int m_starScore1;
        public int starScore1
        {
            get { return m_starScore1; }
            set
            {
                // All three star scores follow the same pattern: store the value, compare it with
                // the old one, and raise their own event only on a change, so setting 500 twice
                // fires once.
                var oldValue = m_starScore1;
                m_starScore1 = value;
                if (oldValue != m_starScore1)
                {
                    if (StarScore1ChangedEvent != null)
                    {
                        StarScore1ChangedEvent(m_starScore1);
                    }
                }
            }
        }

        private int m_starScore2;
        public int starScore2
        {
            get { return m_starScore2; }
            set
            {
                var oldValue = m_starScore2;
                m_starScore2 = value;
                if (oldValue != m_starScore2)
                {
                    if (StarScore2ChangedEvent != null)
                    {
                        StarScore2ChangedEvent(m_starScore2);
                    }
                }
            }
        }

        private int m_starScore3;
        public int starScore3
        {
            get { return m_starScore3; }
            set
            {
                var oldValue = m_starScore3;
                m_starScore3 = value;
                if (oldValue != m_starScore3)
                {
                    if (StarScore3ChangedEvent != null)
                    {
                        StarScore3ChangedEvent(m_starScore3);
                    }
                }
            }
        }

        #endregion
    }

    [Serializable]
    public class ColorWeightPair
    {
        /// <summary>
        /// The constructor goes through the setters, but no handler can be attached yet, so
        /// construction raises no events.
        /// </summary>
        public ColorWeightPair(BubbleColorMask color, float weight)
        {
            this.color = color;
            this.weight = weight;
        }

        public event Action<BubbleColorMask> ColorChangedEvent;
        public event Action<float> WeightChangedEvent;

        private BubbleColorMask m_color;
        public BubbleColorMask color
        {
            get { return m_color; }
            set
            {
                var oldValue = m_color;
                m_color = value;
                if (oldValue != m_color)
                {
                    if (ColorChangedEvent != null)
                    {
                        ColorChangedEvent(m_color);
                    }
                }
            }
        }

        private float m_weight;
        public float weight
        {
            get { return m_weight; }
            set
            {
                var oldValue = m_weight;
                m_weight = value;
                // Float comparison is exact, so any nonzero difference counts as a change.
                if (oldValue != m_weight)
                {
                    if (WeightChangedEvent != null)
                    {
                        WeightChangedEvent(m_weight);
                    }
                }
            }
        }

    }

    [Serializable]
    public class BubbleTypeBubbleDataPair
    {
        public int bubbleType;
        /// <summary>
        /// String-keyed dictionary of arbitrary values for one bubble entry.
        /// </summary>
        public Dictionary<string,object> bubbleData;
    }

    /// <summary>
    /// Marked obsolete, so any use is flagged with a message pointing to BubbleTypeBubbleDataPair.
    /// </summary>
    [Serializable, Obsolete("This used to be the format, but now obsolete. Use BubbleTypeBubbleDataPair.")]
    public class OldBubbleTypeBubbleDataPair
    {
        public int bubbleType;
        public string bubbleData;
    }
}
