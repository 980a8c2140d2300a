/*
 * Per-frame keyboard and mouse-wheel shortcuts for the level editor. Holding left Ctrl or Command
 * swaps the active paint tool to the remove-bubble tool, and holding left Alt swaps it to the
 * remove-layer tool; the previous tool is restored on release. Single presses toggle the grid
 * drawer (R) and the background camera (V), and call Randomize (Q), Redraw (E) and Test (P) on the
 * editor. W, S and the wheel move the board container one row spacing per step, and W and S are
 * limited by a short cooldown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor
{
    public class LevelEditorKeyboardShortcuts : MonoBehaviour
    {
        public LevelEditor levelEditor;

        public SpriteRenderer background;

        /// <summary>
        /// Stays true from the first frame Ctrl or Command is held until the first frame it is not,
        /// so that release frame knows to restore the saved tool.
        /// </summary>
        bool holdingCtrl;
        bool holdingAlt;
        bool canScroll = true;
        /// <summary>
        /// Tools to restore when the matching modifier is released.
        /// </summary>
        IPaintable lastPaintableBeforeCtrl;
        IPaintable lastPaintableBeforeAlt;

		public RemoveBubblePaintable m_removeBubblePaintable;
		public RemoveBubbleLayerPaintable m_removeBubbleLayerPaintable;

		/// <summary>
		/// Falls back to a scene search when nothing is assigned in the inspector, then caches the
		/// result.
		/// </summary>
		public RemoveBubblePaintable removeBubblePaintable
		{
			get
			{
				if (!m_removeBubblePaintable)
				{
					m_removeBubblePaintable = FindObjectOfType<RemoveBubblePaintable>();
				}
				return m_removeBubblePaintable;
			}
		}

		public RemoveBubbleLayerPaintable removeBubbleLayerPaintable
		{
			get
			{
				if (!m_removeBubbleLayerPaintable)
				{
					m_removeBubbleLayerPaintable = FindObjectOfType<RemoveBubbleLayerPaintable>();
				}
				return m_removeBubbleLayerPaintable;
			}
		}

        void Update()
        {
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.LeftCommand))
            {
				// The saved tool is overwritten only when the active tool is not already the
				// remove tool, so later frames of a held key keep the real previous tool.
				if (levelEditor.activePaint1 != removeBubblePaintable)
				{
                	lastPaintableBeforeCtrl = levelEditor.activePaint1;
				}
				levelEditor.activePaint1 = removeBubblePaintable;
                holdingCtrl = true;
            }
            else if (holdingCtrl)
            {
                levelEditor.activePaint1 = lastPaintableBeforeCtrl;
                holdingCtrl = false;
            }

            // Alt is ignored while Ctrl is held, so Ctrl wins when both are down.
            if (!holdingCtrl)
            {
                if (Input.GetKey(KeyCode.LeftAlt))
                {
					if (levelEditor.activePaint1 != removeBubbleLayerPaintable)
					{
                    	lastPaintableBeforeAlt = levelEditor.activePaint1;
					}
					levelEditor.activePaint1 = removeBubbleLayerPaintable;
                    holdingAlt = true;
                }
                else if (holdingAlt)
                {
                    levelEditor.activePaint1 = lastPaintableBeforeAlt;
                    holdingAlt = false;
                }
            }

            if (Input.GetKeyDown(KeyCode.R))
            {
                levelEditor.boardGridDrawer.isVisible = !levelEditor.boardGridDrawer.isVisible;
            }

            if (Input.GetKeyDown(KeyCode.V))
            {
                levelEditor.backgroundCamera.enabled = !levelEditor.backgroundCamera.enabled;
            }

            // W and S honor canScroll, so holding them scrolls once per cooldown; the wheel
            // scrolling below does not check it.
            if (Input.GetKey(KeyCode.W) && canScroll)
            {
                ScrollBoardUp();
            }

            if (Input.GetKey(KeyCode.S) && canScroll)
            {
                ScrollBoardDown();
            }

            if (Input.GetKeyDown(KeyCode.Q))
            {
                levelEditor.Randomize();
            }

            if (Input.GetKeyDown(KeyCode.E))
            {
                levelEditor.Redraw();
            }

            if (Input.GetKeyDown(KeyCode.P))
            {
                levelEditor.Test();
            }

            float wheel = Input.GetAxis("Mouse ScrollWheel");

            // -0.02, -0.1, +0.08, +0.1
            int times = (int)(wheel / 0.1f);
            // Division truncates toward zero before clamping: a wheel value of 0.25 gives 2, 0.08
            // gives 0, and -0.35 gives -3, which clamps to -2.
            times = Mathf.Clamp(times, -2, 2);

            if (times > 0)
            {
                for (int i = 0; i < times; i++)
                {
                    ScrollBoardUp();
                }
            }

            if (times < 0)
            {
                times = Mathf.Abs(times);

                for (int i = 0; i < times; i++)
                {
                    ScrollBoardDown();
                }
            }
        }

        /// <summary>
        /// Moves the container up by one row spacing unless the board has already reached its limit
        /// against the editor area between minY and maxY.
        /// </summary>
        private void ScrollBoardDown()
        {
            float distance = levelEditor.board.verticalDistanceBetweenBubbles;
            float height = levelEditor.board.rowCount * levelEditor.board.verticalDistanceBetweenBubbles;

            float min = levelEditor.board.minY;
            float max = levelEditor.board.maxY;
            float heightOfEditor = max - min;

            float botEdgeAfterMove = levelEditor.board.bubbleContainer.position.y - height;
            float topEdgeAfterMove = levelEditor.board.bubbleContainer.position.y;

            // A board taller than the area stops once its bottom edge, container y minus rowCount
            // times spacing, rises above minY; with spacing 1, 10 rows, container y 3, minY -5 and
            // maxY 4, the bottom edge is -7, so it still moves. A shorter board stops when its top
            // would pass maxY.
            if( height > heightOfEditor)
            {
                if( botEdgeAfterMove > min)
                {
                    return;
                }
            }
            else
            {
                if( topEdgeAfterMove + distance > max )
                {
                    return;
                }
            }

            levelEditor.board.bubbleContainer.position += Vector3.up * distance;
            StopCoroutine(ScrollCooldown());
            StartCoroutine(ScrollCooldown());
        }

        /// <summary>
        /// Moves the container down one row spacing. When its top is below maxY, two rows are first
        /// inserted at index 0, and the container is raised by two spacings to offset them.
        /// </summary>
        void ScrollBoardUp()
        {
            float distance = levelEditor.board.verticalDistanceBetweenBubbles;
            float max = levelEditor.board.maxY;

            float top = levelEditor.board.bubbleContainer.position.y;
            if ( top < max )
            {
                int insertionCount = 2;
                int insertionIndex = 0;

                levelEditor.board.InsertRows(insertionIndex, insertionCount);
                levelEditor.board.bubbleContainer.position += Vector3.up * (insertionCount * levelEditor.board.verticalDistanceBetweenBubbles);
            }

            levelEditor.board.bubbleContainer.position -= Vector3.up * distance;

            StopCoroutine(ScrollCooldown());
            StartCoroutine(ScrollCooldown());
        }

        /// <summary>
        /// Blocks W and S scrolling for 1/12 of a second, about 0.083 s.
        /// </summary>
        IEnumerator ScrollCooldown()
        {
            canScroll = false;
            yield return StartCoroutine(Timer(1.0f / 12f));
            canScroll = true;
        }

        /// <summary>
        /// Adds frame time until the delay is reached, so the wait ends on the first frame at or
        /// past it.
        /// </summary>
        IEnumerator Timer(float delay)
        {
            float elapsedTime = 0f;
            while (elapsedTime < delay)
            {
                elapsedTime += Time.deltaTime;
                yield return null;
            }
        }
    }
}
