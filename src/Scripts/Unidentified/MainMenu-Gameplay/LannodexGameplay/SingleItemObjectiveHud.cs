/*
 * Shows one item objective as an icon plus a "completed / required" counter. Assigning either
 * count rewrites the label from both current values, so 3 completed and 10 required read "3 / 10".
 * Assigning itemId picks the icon, and iconTransform exposes the image's rect so other code can
 * find where the icon sits on screen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex {
    public class SingleItemObjectiveHud : MonoBehaviour {
        [SerializeField] private Image m_objectiveImage;
        [SerializeField] private Text m_objectiveText;
        [SerializeField] private IconDatabase m_iconDatabase;
        [SerializeField] private MivilinDatabase m_mivilinDatabase;

        private int m_completedQuantity;
        private int m_requiredQuantity;

        private string m_itemId;

        public RectTransform iconTransform {
            get { return m_objectiveImage.rectTransform; }
        }

        public int completedQuantity {
            get { return m_completedQuantity; }
            set {
                m_completedQuantity = value;
                UpdateObjectiveText();
            }
        }

        public int requiredQuantity {
            get { return m_requiredQuantity; }
            set {
                m_requiredQuantity = value;
                UpdateObjectiveText();
            }
        }

        /// <summary>
        /// Icon lookup order: a Mivilin NPC id gets the shared "mivilinBubble" icon; any other id
        /// tries the icon database, then a Sprite loaded from Resources at
        /// MissionItemSprites/&lt;id&gt;, then "mivilinBubble". With no Mivilin database nothing is
        /// looked up, and a null result only logs an error, leaving the previous sprite on the
        /// image.
        /// </summary>
        public string itemId {
            get { return m_itemId; }
            set {
                m_itemId = value;
                Sprite itemSprite = null;
                if(m_mivilinDatabase == null) {
                    Debug.LogWarning("Missing MivilinDatabase on the SingleItemObjectiveHud " + name);
                } else if(m_mivilinDatabase.NpcExists(m_itemId)) {
                    itemSprite = m_iconDatabase.GetIcon("mivilinBubble");
                } else {
                    itemSprite = m_iconDatabase.GetIcon(m_itemId);
                    if(itemSprite == null) {
                        itemSprite = Resources.Load<Sprite>(("MissionItemSprites/" + m_itemId));
                        if (itemSprite == null) {
                            itemSprite = m_iconDatabase.GetIcon("mivilinBubble");
                        }
                    }
                }
                if(itemSprite == null) {
                    LogIt.Error("SingleItemObjectiveHud", "Unable to find an icon for " + m_itemId);
                } else {
                    m_objectiveImage.sprite = itemSprite;
                }
            }
        }

        void UpdateObjectiveText() {
            m_objectiveText.text = completedQuantity + " / " + requiredQuantity;
        }
    }
}
