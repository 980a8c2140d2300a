/*
 * Asset that resolves icon keys to sprites for the level editor. It checks its own dictionary
 * first, then the shared icon database, and finally maps known NPC ids to the mivilinBubble entry.
 */
using FullInspector;
using System.Collections.Generic;
using QuameVio.Lannodex;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter.LevelEditor
{
    public class LevelEditorIconDatabase : BaseScriptableObject
    {
        [SerializeField]
        private Sprite m_defaultIcon;
        [SerializeField]
        private MivilinDatabase m_mivilinDatabase;
        [SerializeField]
        private IconDatabase m_iconDatabase;
        [SerializeField]
        private Dictionary<string, Sprite> m_icons;

        public Sprite GetIcon(string key)
        {
            // Null or empty keys return null without logging.
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            Sprite icon = null;
            if (m_icons.TryGetValue(key, out icon))
            {
                return icon;
            }

            if(m_iconDatabase.TryGetIcon(key, out icon))
            {
                return icon;
            }

            // An NPC id recurses with the mivilinBubble key, so that key needs an entry in one of
            // the two lookups above.
            if (m_mivilinDatabase.NpcExists(key)) {
                return GetIcon("mivilinBubble");
            } 

            Debug.LogError("Could not find icon for " + key);
            return null;
        }

        public Sprite GetDefaultIcon()
        {
            return m_defaultIcon;
        }
    }
}
