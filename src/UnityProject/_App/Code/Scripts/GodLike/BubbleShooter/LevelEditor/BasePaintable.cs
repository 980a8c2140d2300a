/*
 * Base for level-editor brush tools. Unity pointer clicks on the tool itself are routed by button
 * into LeftClickEvent or RightClickEvent. The abstract OnClick and the hover methods are what a
 * caller invokes when the tool is applied to a board cell. A preview object is built lazily from
 * previewPrefab and hidden in Awake, so subclasses can show and move it while hovering. isHovering
 * is set by OnHoverEnter and cleared by OnHoverExit, so overrides must call the base versions to
 * keep it accurate.
 */
using FullInspector;
using UnityEngine;
using UnityEngine.EventSystems;

namespace QuameVio.BubbleShooter.LevelEditor
{
    [RequireComponent(typeof(EventTrigger))]
    [SelectionBase]
    public abstract class BasePaintable : MonoBehaviour, IPaintable, IPointerClickHandler, INeedLevelEditorIcon
    {
        /// <summary>
        /// Raised with this tool as argument when it is left-clicked; having no subscriber is
        /// logged as an error.
        /// </summary>
        public event System.Action<BasePaintable> LeftClickEvent;
        /// <summary>
        /// Raised on right-click; unlike the left event, having no subscriber passes silently.
        /// </summary>
        public event System.Action<BasePaintable> RightClickEvent;

        [SerializeField]
        protected GameObject previewPrefab;

        [SerializeField]
        protected string m_iconKey;
        public virtual string iconKey { get { return m_iconKey; } }

        [SerializeField]
        protected bool m_clickOnly = false;
        public bool clickOnly { get { return m_clickOnly; } }

        GameObject m_preview = null;
        /// <summary>
        /// Instantiated on first access only when previewPrefab is set; with no prefab it stays
        /// null, so subclasses that call SetActive on it need a prefab assigned.
        /// </summary>
        protected GameObject preview
        {
            get
            {
                if (m_preview == null && previewPrefab != null)
                {
                    m_preview = Instantiate(previewPrefab);
                }
                return m_preview;
            }
        }

		protected virtual void Awake()
		{
			// Reading preview here is what instantiates it, so the copy exists from Awake on but
			// starts hidden.
			if (preview)
			{
				preview.SetActive(false);
			}
		}

        protected virtual void OnRightClick(PointerEventData eventData)
        {
            Debug.Log("OnRightClick");
            if (RightClickEvent != null)
            {
                RightClickEvent(this);
            }
        }

        protected virtual void OnLeftClick(PointerEventData eventData)
        {
            Debug.Log("OnLeftClick");
            if (LeftClickEvent != null)
            {
                LeftClickEvent(this);
            } else {
                Debug.LogError("No one is listening to OnLeftClick");
            }
        }

        /// <summary>
        /// Only the left and right buttons are handled; middle clicks do nothing.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                OnLeftClick(eventData);
            }
            else if(eventData.button == PointerEventData.InputButton.Right)
            {
                OnRightClick(eventData);
            }
        }

        public abstract void OnClick(LevelEditor levelEditor, GridPosition gridPosition);

        public bool isHovering { get; protected set; }

        public virtual void OnHoverEnter(LevelEditor levelEditor, GridPosition gridPosition)
        {
            isHovering = true;
        }

        public abstract void OnHoverStay(LevelEditor levelEditor, GridPosition gridPosition);

        public virtual void OnHoverExit(LevelEditor levelEditor)
        {
            isHovering = false;
        }
    }
}
