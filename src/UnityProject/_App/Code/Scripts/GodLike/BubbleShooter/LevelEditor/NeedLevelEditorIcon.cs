/*
 * Component that only exposes an icon key, set in the inspector, through INeedLevelEditorIcon.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter.LevelEditor
{
    public class NeedLevelEditorIcon : MonoBehaviour, INeedLevelEditorIcon
    {
        [SerializeField]
        protected string m_iconKey;
        public string iconKey { get { return m_iconKey; } }
    }
}
