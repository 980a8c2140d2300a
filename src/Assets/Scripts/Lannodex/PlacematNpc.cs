/*
 * A Unity UI component that lets a character on a placemat be dragged with the pointer, loads and
 * shows its animation, and opens a mission popup when a mission giver is clicked. Setting npcId
 * starts a coroutine that loads the animation controller and parents it under the animation
 * parent. The drag handlers do nothing until that controller's click target has a canvas.
 * OnBeginDrag records the gap between the pointer and the character in viewport space, and OnDrag
 * reapplies that gap each frame. OnPointerUp shrinks the character back and announces the drop
 * when the shrink ends, and the grow and shrink coroutines share three handles so that starting
 * one stops the other.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Sprites;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using DG.Tweening;


namespace QuameVio.Lannodex
{
	/// <summary>
	/// Class for the NPC on the Placemat.
	/// Needs to be below a canvas than can 
	/// respond to the pointerDown interface.
	/// </summary>
	public class PlacematNpc : MonoBehaviour, IBeginDragHandler, IDragHandler, IComparable<PlacematNpc>,
		IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
	{
		/// <summary>
		/// Announces moving to another tile or being placed in a zone.
		/// </summary>
		public event Action<PlacematNpc> PositionChanged;

		/// <summary>
		/// Bare anounce of an NPC being dropped.
		/// </summary>
		public event Action<string> NpcDroppedOntoPlacemat; 
		
		/// <summary>
		/// Bare announce of an NPC being picked up.
		/// </summary>
		public event Action<string> NpcPickedUp;

		/// <summary>
		/// Bare announce of an NPC starting being dropped.
		/// </summary>
		public event Action<string> NpcDropStarted;
		
		/// <summary>
		/// Assigned in Awake. Drag code moves it through anchoredPosition, and CompareTo sorts by
		/// it.
		/// </summary>
		public RectTransform rectTransform { get; private set; }

		/// <summary>
		/// Is the Npc currently being dragged
		/// </summary>
		public bool isDragging { get; private set; }

		/// <summary>
		/// Whether or not this mivilin is a Mission Giver. When true, a thought bubble appears over its head.
		/// </summary>
		/// <value><c>true</c> if is mission giver; otherwise, <c>false</c>.</value>
		public bool isMissionGiver {
			get {
				return m_isMissionGiver;
			}
			// Showing or hiding the thought bubble goes with the flag, so
			// m_missionGiverThoughtBubble must be assigned before this is set.
			set {
				m_isMissionGiver = value;
				m_missionGiverThoughtBubble.isOn = value;
			}
		}

		[SerializeField]
		private MivilinDatabase m_mivilinDatabase;
		
		/// <summary>
		/// The rectTransform that the drag 
		/// is parented under.
		/// </summary>
		public RectTransform scalerParent
		{
			get;
			set;
		}

		/// <summary>
		/// The animation controller loads asynchronously, so the layer is applied by a coroutine
		/// that waits until the controller exists. A later npcId change calls StopAllCoroutines,
		/// which also drops a pending layer change.
		/// </summary>
		public void SetSortingLayer (string layerName)
		{
			StartCoroutine (SetSortingLayerRoutine (layerName));
		}

		IEnumerator SetSortingLayerRoutine (string layerName)
		{
			while (m_animController == null) {
				yield return null;
			}
			m_animController.SetSortingLayer (layerName);
			m_missionGiverThoughtBubble.SetSortingLayer (layerName);
		}

		/// <summary>
		/// Replaces any earlier callback. OnPointerDown calls it only while pickUpEnabled is false.
		/// </summary>
		public void RunOnNextMissionGiverClick (Action finish)
		{
			runOnMissionGiverClick = finish;
		}

		[SerializeField]
		private RectTransform m_animParent;

		[SerializeField]
		private RectTransform m_blobShadow;

		[SerializeField]
		private Transform m_giftPlacement;

		[SerializeField]
		private ImageOnOff m_missionGiverThoughtBubble;
		private bool m_isMissionGiver;

		public Transform GiftPlacement { get { return m_giftPlacement; } }

		public bool pickUpEnabled;
		Action runOnMissionGiverClick;
		MissionProgressPopup m_missionProgressPopup;

		private Vector2 m_viewportOffset;
		private CollectNpcAnimController m_animController;

		private Vector3 m_originalAnimScale;
		private Vector3 m_originalBlobScale;

		/// <summary>
		/// The original scales are stored here so ShrinkRoutine can return to the resting size
		/// after GrowRoutine enlarges the character.
		/// </summary>
		void Awake()
		{
			rectTransform = GetComponent <RectTransform>();
			m_originalAnimScale = m_animParent.localScale;
			m_originalBlobScale = m_blobShadow.localScale;
			animLoader = new CollectionNpcAnimationLoader (this);
		}

		private string m_npcId;
		public string npcId
		{
			get{ return m_npcId;}
			set
			{
				// Only a changed id does anything. A null or empty id is stored but starts no
				// load, so the current animation stays.
				if(m_npcId!=value)
				{
					m_npcId = value;
					if(!string.IsNullOrEmpty(npcId))
					{
						name = "PlacematNpc-" + npcId;
						// Stopping all coroutines cancels a load that is still running, so two
						// loads cannot race. It also stops any resize or sorting-layer coroutine.
						StopAllCoroutines ();
						StartCoroutine(LoadNpcAnimRoutine(m_npcId));
					}
				}
			}
		}

		private IEnumerator LoadNpcAnimRoutine (string npcId)
		{
			// The previous character's animation is destroyed before the new one loads, so only
			// one controller sits under m_animParent.
			if(m_animController != null)
			{
				Destroy(m_animController.gameObject);
				m_animController = null;
			}

			if(string.IsNullOrEmpty(npcId))
			{
				LogIt.Error("PlacematNpc", "LoadNpcAnim received a null or empty npcId");
				yield break;
			}

			AnimationResourceRequest animResourceLoader = animLoader.GetAnimInstanceAsync (npcId);
			yield return animResourceLoader;
			m_animController = animResourceLoader.anim;

			if(m_animController==null)
			{
				LogIt.Error("PlacematNpc", "Failed to load anim for " + npcId);
				yield break;
			}

			m_animController.transform.SetParent(m_animParent);
			m_animController.transform.localPosition = Vector3.zero;
			var sortingLayer = m_animController.GetComponent<SortingLayer>();

			if (sortingLayer != null)
			{
				sortingLayer.sortingLayerName = "BubbleQueueMiddle";
			}

			// The character starts almost invisible and tweens to full size over 0.33 seconds with
			// an overshooting ease.
			m_animController.transform.localScale = 0.00001f * Vector3.one;

			m_animController.transform.DOScale (1f, 0.33f).SetEase (Ease.OutBack);
		}

		CollectionNpcAnimationLoader animLoader;

		/// <summary>
		/// Frame on which a drag was released. OnPointerClick compares against it so that releasing
		/// a drag in the same frame does not count as a click.
		/// </summary>
		int m_frameReleasedDrag;

		Coroutine m_resizeRoutine;
		Coroutine m_blobResizeRoutine;
		Coroutine m_animResizeRoutine;

		private void StopResizeRoutines()
		{
			foreach (Coroutine routine in new[] { m_resizeRoutine, m_blobResizeRoutine, m_animResizeRoutine })
			{
				if (routine != null) { StopCoroutine(routine); }
			}
		}

		#region Interfaces
		public void OnDrag (PointerEventData eventData)
		{
			if(!pickUpEnabled)
			{
				return;
			}
			
			// A camera and canvas are needed to convert the screen pointer into canvas space, so
			// dragging waits until the animation has loaded.
			if(m_animController==null || m_animController.clickTarget == null || m_animController.clickTarget.canvas == null)
			{
				return;
			}
			// The first drag event of a gesture starts the grow effect. Later events only move the
			// character.
			if (!isDragging)
			{
				isDragging = true;
				StopResizeRoutines();
				m_resizeRoutine = StartCoroutine(GrowRoutine());
			}
			Canvas parentCanvas = m_animController.clickTarget.canvas;
			// Example: pointer at viewport (0.5, 0.5) with a stored offset of (0.1, -0.2) gives
			// (0.6, 0.3).
			Vector2 viewportPosition = (Vector2)parentCanvas.worldCamera.ScreenToViewportPoint(eventData.position) + m_viewportOffset;
			viewportPosition = ClampViewportPosition(viewportPosition);
			// With a 1000×800 canvas, (0.6, 0.3) maps to (600−500, 240−400) = (100, −160).
			Vector2 canvasPosition = ViewportToCanvas(viewportPosition, parentCanvas);
			//We do the correction here in conjunction with the use of a local scaler and parent as
			//a robust way for us to get around any setup scaling issue with building the popup
			Vector3 localScale = scalerParent.localScale;
			//Use a local scale if we can but if not, fall back
			if(localScale.x != 0)
			{
				// Dividing by the scaler parent's scale undoes its scaling: with scale 2, (100,
				// −160) becomes (50, −80). OnBeginDrag multiplies by the same scale.
				rectTransform.anchoredPosition = canvasPosition / scalerParent.localScale.x;
			}
			else
			{
				rectTransform.anchoredPosition = canvasPosition;
			}
			// Raised on every drag event, not only when the drag ends.
			AnnouncePositionChanged();
		}

		void AnnouncePositionChanged()
		{
			if (PositionChanged != null) {
				PositionChanged(this);
			}
		}
		void AnnounceDropped()
		{
			if(NpcDroppedOntoPlacemat!=null)
			{
				NpcDroppedOntoPlacemat(npcId);
			}
		}

		/// <summary>
		/// Maps viewport 0..1 onto canvas units centred on the canvas middle, so (0, 0) becomes
		/// (−w/2, −h/2) and (0.5, 0.5) becomes the origin.
		/// </summary>
		static Vector2 ViewportToCanvas(Vector2 viewportPosition, Canvas parentCanvas)
		{
			RectTransform parentRect = parentCanvas.GetComponent <RectTransform>();
			Vector2 canvasPosition = new Vector2(viewportPosition.x * parentRect.sizeDelta.x - parentRect.sizeDelta.x*0.5f,
			                                     viewportPosition.y * parentRect.sizeDelta.y - parentRect.sizeDelta.y*0.5f);
			return canvasPosition;
		}
		/// <summary>
		/// The inverse of ViewportToCanvas. A null canvas returns the input unchanged.
		/// </summary>
		static Vector2 CanvasToViewport(Vector2 canvasPosition, Canvas parentCanvas)
		{
			if(parentCanvas==null)	{return canvasPosition;}
			RectTransform parentRect = parentCanvas.GetComponent <RectTransform>();
			Vector2 viewportPosition = new Vector2((canvasPosition.x / parentRect.sizeDelta.x)+0.5f,
			                                       (canvasPosition.y / parentRect.sizeDelta.y)+0.5f);
			return viewportPosition;
		}
		
		/// <summary>
		/// While pickup is disabled, a press runs the stored callback. While it is enabled, a press
		/// does nothing, because movement goes through the drag handlers.
		/// </summary>
		public void OnPointerDown (PointerEventData eventData)
		{
			if(!pickUpEnabled)
			{
				if(runOnMissionGiverClick != null)
				{
					runOnMissionGiverClick();
				}
				return;
			}
		}

		/// <summary>
		/// The shrink starts even after a plain tap with no drag, so NpcDropStarted and the drop
		/// announcements fire then too.
		/// </summary>
		public void OnPointerUp (PointerEventData eventData)
		{
			if(!pickUpEnabled)
			{
				return;
			}

			// The frame is recorded only when a drag actually ended.
			if (isDragging) {
				m_frameReleasedDrag = Time.frameCount;
			}
			isDragging = false;
			StopResizeRoutines();
			m_resizeRoutine = StartCoroutine(ShrinkRoutine());
		}
		public void OnBeginDrag (PointerEventData eventData)
		{
			if(!pickUpEnabled)
			{
				return;
			}
			if(m_animController==null || m_animController.clickTarget == null || m_animController.clickTarget.canvas == null)
			{
				return;
			}
			// Converts the character's current position into viewport space by multiplying by the
			// scaler scale, the reverse of OnDrag's division.
			Vector2 startPointerPosition = CanvasToViewport(scalerParent.localScale.x * rectTransform.anchoredPosition, m_animController.clickTarget.canvas);
			Vector2 viewportPoint = m_animController.clickTarget.canvas.worldCamera.ScreenToViewportPoint(eventData.position);
			
			viewportPoint = ClampViewportPosition(viewportPoint);
			// Keeping this offset stops the character from jumping to the pointer. Example:
			// character at (0.6, 0.3) and pointer at (0.5, 0.5) give (0.1, −0.2).
			m_viewportOffset = startPointerPosition-viewportPoint;
		}
		#endregion

		/// <summary>
		/// Eases from the current scale to the target over totalTime seconds. After one more frame,
		/// the final line snaps to the exact target in case the last eased step stopped short.
		/// </summary>
		private IEnumerator ScaleRoutine(Transform toScale, Vector3 targetScale, float totalTime)
		{
			Vector3 startScale = toScale.localScale;
			float elapsedTime = 0f;
			while(elapsedTime<totalTime)
			{
				elapsedTime += Time.deltaTime;
				float lerpValue = Interpolate.EaseOutQuad(0f, 1f, elapsedTime, totalTime);
				toScale.localScale = Vector3.Lerp(startScale, targetScale, lerpValue);
				yield return null;
			}
			yield return null;
			toScale.localScale = targetScale;
		}
		/// <summary>
		/// Announces the pickup, then over 0.33 seconds enlarges the animation to 1.5 times its
		/// original scale and shrinks the shadow to zero. The blob and animation handles are stored
		/// so StopResizeRoutines can stop them.
		/// </summary>
		private IEnumerator GrowRoutine()
		{
			if (NpcPickedUp != null) {
				NpcPickedUp (npcId);
			}

			Vector3 targetScale = 1.5f*m_originalAnimScale;
			Vector3 blobTargetScale = Vector3.zero;

			m_blobResizeRoutine = StartCoroutine(ScaleRoutine(m_blobShadow, blobTargetScale, 0.33f));
			m_animResizeRoutine = StartCoroutine(ScaleRoutine(m_animParent, targetScale, 0.33f));
			yield return m_animResizeRoutine;
		}

		/// <summary>
		/// Restores both original scales over 0.25 seconds. After the animation scale finishes, it
		/// announces the position and then the drop, so listeners see the final spot. If a new grow
		/// stops this routine first, neither announcement is made.
		/// </summary>
		private IEnumerator ShrinkRoutine()
		{
			if (NpcDropStarted != null) {
				NpcDropStarted (npcId);
			}

			Vector3 targetScale = m_originalAnimScale;
			Vector3 blobTargetScale = m_originalBlobScale;
			
			m_blobResizeRoutine = StartCoroutine(ScaleRoutine(m_blobShadow, blobTargetScale, 0.25f));
			m_animResizeRoutine = StartCoroutine(ScaleRoutine(m_animParent, targetScale, 0.25f));
			yield return m_animResizeRoutine;
			AnnouncePositionChanged();
			AnnounceDropped();
		}

		/// <summary>
		/// Orders characters by anchored y, so a higher y sorts later. Example: this y = 100 and
		/// other y = 50 returns 1. A null other, or one without a RectTransform, also returns 1.
		/// </summary>
		public int CompareTo (PlacematNpc other)
		{
			if(other==null || other.rectTransform == null)	
			{
				return 1;
			}
			
			Vector2 otherPosition = other.rectTransform.anchoredPosition;
			if(otherPosition.y == rectTransform.anchoredPosition.y)
			{
				return 0;
			}
			Vector2 otherPos = other.rectTransform.anchoredPosition;
			if(otherPos.y<rectTransform.anchoredPosition.y)
			{
				return 1;
			}
			return -1;
		}
		
		/// <summary>
		/// Returns the position unchanged. The callers' Vector2 values convert to Vector3 with z =
		/// 0 and back.
		/// </summary>
		public Vector3 ClampViewportPosition(Vector3 viewportPosition)
		{
			return viewportPosition;
		}

		public void OnPointerClick (PointerEventData eventData)
		{
			// Opens the popup only for a mission giver that is not being dragged, and only on a
			// frame after any drag release.
			if(isMissionGiver && !isDragging && m_frameReleasedDrag < Time.frameCount )
			{
				OpenMissionProgressPopup();
			}
		}
		
		void OpenMissionProgressPopup() 
		{
			// The HUD is found by searching the scene on each click.
			MainMissionHud mainMissionHud = GameObject.FindObjectOfType <MainMissionHud>();
			mainMissionHud.OpenMissionProgressPopup();
		}
	}
}
