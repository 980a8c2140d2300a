/*
 * The bubble changes color at the start of every turn. It steps through a shuffled copy of the
 * level's colors and skips any color not currently on the board. Two things are kept in static
 * fields shared by all instances: the board's color set, cached per turn count, and one morph
 * sound id, so that morphs do not stack the sound. The color is shown by enabling one of seven
 * child objects found by path under the art placement, so SetArt must run before those children
 * are looked up.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class MorphBubble : BaseBubble, IHandleTurnStart
    {
        [SerializeField]
        private GameObject artPrefab;

        [SerializeField]
        private AudioClip morphSfx;
        /// <summary>
        /// This is the id of the morph sound last started, shared by all instances; a new sound
        /// starts only when that one is no longer playing.
        /// </summary>
        private static int? morphSfxId = null;

        private int currentColorIndex = 0;
        private List<BubbleColorMask> colorSequence;
        private int turnCount = 0;
        /// <summary>
        /// Every spawn resets this to -1, which forces the next turn start to refresh the shared
        /// color cache.
        /// </summary>
        private static int lastUpdated = -1; // real turn number
        private static BubbleColorMask cachedBubbleColorsOnBoard;
        public Transform[] colored_bubbles;

        public override BubbleColorMask bubbleColorMask
        {
            get
            {
                return base.bubbleColorMask;
            }
            set
            {
                BubbleColorMask oldValue = base.bubbleColorMask;
                base.bubbleColorMask = value;

                // Without art there are no child objects to toggle, so the display update and the
                // sound are both skipped.
                if(bubbleArt)
                {
                    // This is an index into colored_bubbles: 0 is colorless, and red, yellow,
                    // green, teal, blue and purple are 1 to 6; any other mask shows the colorless
                    // child.
                    var animInt = 0;
                    if (base.bubbleColorMask == BubbleColorMask.red)
                        animInt = 1;
                    else if (base.bubbleColorMask == BubbleColorMask.yellow)
                        animInt = 2;
                    else if (base.bubbleColorMask == BubbleColorMask.green)
                        animInt = 3;
                    else if (base.bubbleColorMask == BubbleColorMask.teal)
                        animInt = 4;
                    else if (base.bubbleColorMask == BubbleColorMask.blue)
                        animInt = 5;
                    else if (base.bubbleColorMask == BubbleColorMask.purple)
                        animInt = 6;

                    TestSetAnimInt(animInt);

                    // The sound plays only when the mask actually changed.
                    if(base.bubbleColorMask != oldValue && morphSfx != null)
                    {
                        int newMorphSfx;

                        if(morphSfxId.HasValue)
                        {
                            if(!AudioManager.instance.IsSoundEffectPlaying(morphSfxId.Value) && AudioManager.instance.PlaySoundEffect(morphSfx, out newMorphSfx))
                            {
                                morphSfxId = newMorphSfx;
                            }
                        }
                        else
                        {
                            if(AudioManager.instance.PlaySoundEffect(morphSfx, out newMorphSfx))
                            {
                                morphSfxId = newMorphSfx;
                            }
                        }
                    }
                }
            }
        }

        public override void OnSpawn()
        {
            // The art is created first, because TestSetColoredBubbles searches for children
            // beneath the spawned art.
            SetArt(artPrefab, artPlacement);
            // A null sequence makes the first turn start after spawn build a fresh shuffle.
            colorSequence = null;
            TestSetColoredBubbles();
            currentColorIndex = 0;
            turnCount = 0;
            lastUpdated = -1;
            base.OnSpawn();
        }
        
        public void OnTurnStart()
        {
            turnCount++;

            // The first instance to reach a given turn count refreshes the shared cache, and
            // instances with the same count reuse it.
            if(turnCount != lastUpdated)
            {
                cachedBubbleColorsOnBoard = board.GetBubbleColorsOnBoard();
                lastUpdated = turnCount;
            }

            NextColor();
        }

        void SetSequence()
        {
            colorSequence = new List<BubbleColorMask>();

            foreach(var i in board.levelBubbleColors.GetEnumerable())
            {
                colorSequence.Add(i);
            }

            // Shuffles the colorSequence
            for(int i = 0; i < colorSequence.Count; ++i)
            {
                // Each slot swaps with a random index from i to Count - 1 (a Fisher-Yates
                // shuffle), so every order is equally likely.
                BubbleColorMask temp = colorSequence[i];
                int randomIndex = UnityEngine.Random.Range(i, colorSequence.Count);
                colorSequence[i] = colorSequence[randomIndex];
                colorSequence[randomIndex] = temp;
            }

        }

        BubbleColorMask GetNextColor()
        {
            if(cachedBubbleColorsOnBoard.GetLength() == 0)
            {
                // If there are no colors on the board, keep this bubble as it is
                return bubbleColorMask;
            }

            // The index advances at least once and wraps around. For example, with the sequence
            // [red, blue, green] at index 0 and only green on the board, it moves to 1, rejects
            // blue, moves to 2 and returns green.
            do
            {
                currentColorIndex = (currentColorIndex + 1) % colorSequence.Count;
            }
            while(!cachedBubbleColorsOnBoard.IsColor(colorSequence[currentColorIndex]));

            return colorSequence[currentColorIndex];
        }

        void NextColor()
        {
            // The sequence is built on the first turn start after spawn, and the child objects are
            // looked up again at that point.
            if(colorSequence == null)
            {
                SetSequence();
                TestSetColoredBubbles ();
            }

            bubbleColorMask = GetNextColor();
        }

        void TestSetColoredBubbles()
        {
            colored_bubbles = new Transform[7];

            // The paths are relative to artPlacement and depend on the spawned art keeping Unity's
            // "(Clone)" name suffix.
            var path = "MorphBubbleArt(Clone)/BubbleMask/";
            colored_bubbles[0] = artPlacement.FindChild(path + "Colorless");
            colored_bubbles[1] = artPlacement.FindChild(path + "Red");
            colored_bubbles[2] = artPlacement.FindChild(path + "Yellow");
            colored_bubbles[3] = artPlacement.FindChild(path + "Green");
            colored_bubbles[4] = artPlacement.FindChild(path + "Teal");
            colored_bubbles[5] = artPlacement.FindChild(path + "Blue");
            colored_bubbles[6] = artPlacement.FindChild(path + "Purple");
        }

        void TestSetAnimInt(int integer)
        {
            // Only the child whose index matches is active; all the others are hidden.
            for(var i = 0; i < colored_bubbles.Length; i++) 
            {
                colored_bubbles[i].gameObject.SetActive(i == integer);
            }
        }
    }
}
