/*
 * Level editor brush that places a cover bubble only on a cell already holding a ColoredBubble.
 * OnClick checks the cell's default contents and builds the bubble through GetBubble. SetCell then
 * replaces whatever sits on the new bubble's own layer and destroys the replaced GameObject, so
 * the colored bubble underneath stays.
 */
using QuameVio.Lannodex;
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor
{
    public class CoverBubblePaintable : BubblePaintable
    {
        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition)
        {
            Debug.Log("CoverBubblePaintable.OnClick(" + levelEditor + ", " + gridPosition + ") is running.");

            // The layerless GetCell decides the target. An empty cell or any other bubble type
            // ends the click with only a log message.
            IBubble existingBubble = levelEditor.board.GetCell(gridPosition);
            var coloredBubble = existingBubble as ColoredBubble;
            if(coloredBubble == null)
            {
                Debug.Log(System.DateTimeOffset.Now.ToString("T") + " CoverBubblePaintable could not find a regular colored bubble to cover.");
                return;
            }

            IBubble bubble = GetBubble(levelEditor);
            if (bubble == null)
            {
                Debug.LogError("Unable to get bubble type " + bubbleType);
                return;
            }
            SetCell(levelEditor.board, gridPosition, bubble);
        }

        protected override void SetCell(Board board, GridPosition gridPosition, IBubble bubble)
        {
            Debug.Log("CoverBubblePaintable is going to try to paint on the level editor. Checking for bubble at layer " + bubble.layer);
            var existingBubble = board.GetCell(gridPosition, bubble.layer);
            Debug.Log("CoverBubblePaintable found existing bubble " + existingBubble + " at " + gridPosition);
            if (existingBubble != null)
            {
                UnityEngine.Debug.Log("Removing existing from layer " + bubble.layer);
                // The cell is removed from the board before its GameObject is destroyed, so the
                // board keeps no entry for the destroyed object.
                board.RemoveCell(gridPosition, bubble.layer);
                Debug.Log("Destroying the old bubble art.");
                Component.Destroy(existingBubble.gameObject);
            }
            Debug.Log("Setting " + bubble.GetType() + " to layer " + bubble.layer);
            board.SetCell(gridPosition, bubble, bubble.layer);
        }
    }
}
