/*
 * Level-editor painting for freeze balls. A click is accepted only where layer 0 holds a
 * ColoredBubble; the new freeze ball is then set to layer 1. SetCell replaces whatever already
 * sits on that layer, so the freeze ball ends up above the colored bubble.
 */
using QuameVio.BubbleShooter;
using QuameVio.BubbleShooter.LevelEditor;
using UnityEngine;

namespace QuameVio.Lannodex {
    public class FreezeBallPaintable : BubblePaintable {
        public override void OnClick(QuameVio.BubbleShooter.LevelEditor.LevelEditor levelEditor, GridPosition gridPosition) {
            Debug.Log("FreezeBallPaintable.OnClick(" + levelEditor + ", " + gridPosition + ") is running.");

            // Layer 0 of the clicked cell must hold a ColoredBubble; an empty cell or any other
            // kind stops the paint with a log message.
            var coveredBubble = levelEditor.board.GetCell(gridPosition, 0);
            var colorBubble = coveredBubble as ColoredBubble;
            if (colorBubble == null) {
                Debug.Log(System.DateTimeOffset.Now.ToString("T") + " CoverBubblePaintable could not find a regular colored bubble to cover.");
                return;
            }

            IBubble bubble = GetBubble(levelEditor);
            if (bubble == null) {
                Debug.LogError("Unable to get bubble type " + bubbleType);
                return;
            }

            FreezeBallBubble freezeBubble = bubble as FreezeBallBubble;
            freezeBubble.SetToFrontLayerForLevelEditor();
            SetCell(levelEditor.board, gridPosition, bubble);
        }

        protected override void SetCell(Board board, GridPosition gridPosition, IBubble bubble) {
            Debug.Log("CoverBubblePaintable is going to try to paint on the level editor. Checking for bubble at layer " + bubble.layer);
            // Only the new bubble's layer is checked and cleared, so the covered bubble on layer 0
            // stays. An existing bubble on that layer is removed from the board and its game
            // object destroyed before the new one is set.
            var existingBubble = board.GetCell(gridPosition, layer: bubble.layer);
            Debug.Log("CoverBubblePaintable found existing bubble " + existingBubble + " at " + gridPosition);
            if (existingBubble != null) {
                Debug.Log("Removing existing from layer " + bubble.layer);
                board.RemoveCell(gridPosition, layer: bubble.layer);

                Debug.Log("Destroying the old bubble art.");
                Destroy(existingBubble.gameObject);
            }

            Debug.Log("Setting " + bubble.GetType() + " to layer " + bubble.layer);
            board.SetCell(gridPosition, bubble, bubble.layer);
        }
    }
}
