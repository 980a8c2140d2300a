/*
 * Brush that adds a moving steel bubble with the chosen direction on top of a plain ColoredBubble
 * in layer 0. If a steel bubble is already there, it only changes that bubble's direction.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor
{
    public class MovingSteelBubblePaintable : BubblePaintable
    {
        public MovingSteelBubble.Direction direction;

        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition)
        {
            IBubble currBubble = levelEditor.board.GetCell(gridPosition, 0);
            // The exact type comparison rejects types derived from ColoredBubble, so those cells
            // are skipped.
            if (currBubble == null || currBubble.GetType() != typeof(ColoredBubble))
            {
                return;
            }

            MovingSteelBubble newBubble = GetBubble(levelEditor) as MovingSteelBubble;
            IBubble allreadyExists = levelEditor.board.GetCell(gridPosition, newBubble.layer);
            // An existing steel bubble only gets its direction changed, and the new instance is
            // discarded.
            if (allreadyExists is MovingSteelBubble)
            {
                MovingSteelBubble steel = allreadyExists as MovingSteelBubble;
                steel.direction = direction;
                Destroy(newBubble.gameObject);
                return;
            }

            newBubble.direction = direction;
            SetCell(levelEditor.board, gridPosition, newBubble);
        }

        public override void OnHoverEnter(LevelEditor levelEditor, GridPosition gridPosition)
        {
            base.OnHoverEnter(levelEditor, gridPosition);
        }

        public override void OnHoverStay(LevelEditor levelEditor, GridPosition gridPosition)
        {
        }

        public override void OnHoverExit(LevelEditor levelEditor)
        {
            base.OnHoverExit(levelEditor);
        }

        /// <summary>
        /// Unlike the base brush, this stores the bubble in its own layer without clearing other
        /// layers at the position.
        /// </summary>
        protected override void SetCell(Board board, GridPosition gridPosition, IBubble bubble)
        {
            board.SetCell(gridPosition, bubble, bubble.layer);
        }
    }
}
