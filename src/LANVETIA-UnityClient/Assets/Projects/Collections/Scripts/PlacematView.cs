/*
 * Holds the scene references the placemat presenter uses and exposes them as read-only properties:
 * the NPC prefab and its parents, the ScrollRect and input module, the mission-giver parent and
 * scrim animator, and the pinch-to-zoom component.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace QuameVio.Lannodex
{

    public class PlacematView : MonoBehaviour
    {

        [SerializeField]
        private PlacematNpc m_placematNpcPrefab;
        [SerializeField]
        private RectTransform m_npcsParent;

        [SerializeField]
        private RectTransform m_scalerParent;

        [SerializeField]
        private ScrollRect m_scrollRect;

        [SerializeField]
        private BaseInputModule m_inputModule;

        [SerializeField]
        private RectTransform m_missionGiverParent;

        /// <summary>
        /// The presenter sets this animator's "PopOn" bool to show or hide the scrim behind a
        /// mission giver.
        /// </summary>
        [SerializeField]
        private Animator m_missionGiverScrim;

        [SerializeField]
        private PinchToZoom m_pinchToZoom;

        public PlacematNpc placematNpcPrefab
        {
            get { return m_placematNpcPrefab; }
        }
        public RectTransform npcsParent
        {
            get {  return m_npcsParent; }
        }
        public RectTransform scalerParent
        {
            get { return m_scalerParent; }
        }
        public ScrollRect scrollRect
        {
            get { return m_scrollRect; }
        }
        public BaseInputModule inputModule
        {
            get { return m_inputModule; }
        }
        public RectTransform missionGiverParent
        {
            get { return m_missionGiverParent;  }
        }
        public Animator missionGiverScrim
        {
            get { return m_missionGiverScrim; }
        }

        public PinchToZoom PinchToZoom
        {
            get { return m_pinchToZoom; }
        }
    }
}
