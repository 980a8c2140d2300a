/*
 * Holds a lazily found reference to the scene's LevelEditor and has no other behavior.
 */
using FullInspector;
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor
{
    public class LevelEditorAutomator : BaseBehavior
    {
        private LevelEditor m_levelEditor;

        /// <summary>
        /// Finds the first LevelEditor in the scene on first use and caches it; if the cached
        /// reference becomes null, the next access searches again.
        /// </summary>
        private LevelEditor levelEditor
        {
            get
            {
                if (m_levelEditor == null)
                {
                    m_levelEditor = GameObject.FindObjectOfType<LevelEditor>();
                }
                return m_levelEditor;
            }
        }


    }
}
