using UnityEngine;

namespace QuameVio.BubbleShooter
{
    /// <summary>Puts every renderer of the object and its children on the sorting layer (the art may be pooled, so it re-applies when enabled).</summary>
    public class SetSortingLayer : MonoBehaviour
    {
        #region PRIVATE VARS
        [SerializeField]
        private string m_sortingLayer = "Default";
        #endregion

        #region PROPERTY
        public string sortingLayer
        {
            get { return m_sortingLayer; }
            set
            {
                m_sortingLayer = value;
                Apply();
            }
        }
        #endregion

        #region PRIVATE FUNC
        void OnEnable()
        {
            Apply();
        }

        private void Apply()
        {
            foreach (Renderer childRenderer in GetComponentsInChildren<Renderer>(true))
            {
                childRenderer.sortingLayerName = m_sortingLayer;
            }
        }
        #endregion
    }
}
