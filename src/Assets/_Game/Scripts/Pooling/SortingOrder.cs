using UnityEngine;

namespace QuameVio.BubbleShooter
{
    /// <summary>Gives every renderer of the object and its children the sorting order (re-applied when enabled, for pooled art).</summary>
    public class SortingOrder : MonoBehaviour
    {
        #region PRIVATE VARS
        [SerializeField]
        private int m_sortingOrder;
        #endregion

        #region PROPERTY
        public int sortingOrder
        {
            get { return m_sortingOrder; }
            set
            {
                m_sortingOrder = value;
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
                childRenderer.sortingOrder = m_sortingOrder;
            }
        }
        #endregion
    }
}
