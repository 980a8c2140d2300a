/*
 * Brush that turns the colored bubble in layer 0 of a cell into an ingredient bubble of
 * ingredientType, keeping its color and randomization settings. Cells without a ColoredBubble in
 * layer 0 are left alone.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor
{
    public class IngredientBubblePaintable : BubblePaintable
    {
        public IngredientType ingredientType;

        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition)
        {
            IBubble currBubble = levelEditor.board.GetCell(gridPosition, 0);

            ColoredBubble currColoredBubble = currBubble as ColoredBubble;
            if (currColoredBubble == null)
            {
                return;
            }

            // Proceeds only when the current bubble is type 1 or already this brush's bubbleType;
            // with bubbleType 5, for example, a type-1 or type-5 bubble is accepted and a type-3
            // one is ignored.
            if (currColoredBubble.bubbleType != 1 && currColoredBubble.bubbleType != bubbleType)
            {
                return;
            }

            bool toSet = false;
            IngredientBubble ingredient = currColoredBubble as IngredientBubble;
            // An existing ingredient bubble is updated in place and needs no SetCell; otherwise a
            // new one is created here and stored through SetCell at the end.
            if (ingredient == null)
            {
                toSet = !toSet;
                ingredient = GetBubble(levelEditor) as IngredientBubble;
            }

            ingredient.bubbleColorMask = currColoredBubble.bubbleColorMask;
            ingredient.isRandomizable = currColoredBubble.isRandomizable;

            ingredient.ingredientType = ingredientType;

            // Randomization settings are copied only for randomizable bubbles, and Normalize is
            // then called on the result.
            if (ingredient.isRandomizable)
            {
                ingredient.randomType = currColoredBubble.randomType;
                ingredient.colorRandomizer = currColoredBubble.colorRandomizer;
                ingredient.isRandomComplement = currColoredBubble.isRandomComplement;
                ingredient.randomComplementMethod = currColoredBubble.randomComplementMethod;

                ingredient.Normalize();
            }

            if (toSet)
            {
                SetCell(levelEditor.board, gridPosition, ingredient);
            }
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
    }
}
