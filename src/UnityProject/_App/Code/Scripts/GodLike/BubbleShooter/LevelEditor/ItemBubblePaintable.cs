/*
 * Brush for item bubbles. OnClick works like the base brush, except a cell counts as unchanged
 * only when its bubble in the same layer is an ItemBubble with the same itemId. In the editor,
 * OnValidate keeps the icon key, the object name and the child Image sprite in step with itemId.
 * The sprite is loaded from Resources under MissionItemSprites.
 */
using QuameVio.Lannodex;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter.LevelEditor
{
    public class ItemBubblePaintable : BubblePaintable
    {
        [SerializeField]
        private string itemId;
        /// <summary>
        /// The icon key comes from itemId rather than from the serialized m_iconKey.
        /// </summary>
        public override string iconKey { get { return itemId; } }

        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition)
        {
            IBubble newBubble = GetBubble(levelEditor);
            ItemBubble itemNewBubble = newBubble as ItemBubble;
            if (itemNewBubble == null)
            {
                Debug.LogError("Missing ItemBubble. We got bubble " + newBubble.GetType());
            }

            itemNewBubble.item = itemId;

            IBubble currBubble = levelEditor.board.GetCell(gridPosition, newBubble.layer);
            ItemBubble itemCurrBubble = currBubble as ItemBubble;

            // A matching id means the click changes nothing, so the spare instance is destroyed.
            if (itemCurrBubble != null && itemCurrBubble.item == itemId)
            {
                Destroy(newBubble.gameObject);
                return;
            }

            SetCell(levelEditor.board, gridPosition, newBubble);
        }

        private void OnValidate()
        {
            // An empty itemId leaves the name, key and sprite as they are.
            if (!string.IsNullOrEmpty(itemId))
            {
                m_iconKey = itemId;

                gameObject.name = "ItemBubblePaintable-" + itemId;
                SetPaintableIcon(itemId);
            }
        }

        private void SetPaintableIcon(string itemId)
        {
            var image = GetComponentInChildren<Image>();
            if (image == null)
            {
                Debug.LogWarning("ItemBubblePaintable could not find a child Image.");
                return;
            }

            // For an itemId of abc, the Resources path is MissionItemSprites/abc.
            image.sprite = Resources.Load<Sprite>("MissionItemSprites/" + itemId);
        }
    }
}
