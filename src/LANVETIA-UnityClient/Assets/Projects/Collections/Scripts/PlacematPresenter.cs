/*
 * Keeps draggable NPC objects on a scrollable placemat in step with a PlacematModel of ids and
 * positions. Assigning the model creates, moves, reorders and destroys NPC objects to match it.
 * When an NPC is dropped or reports a move, its position goes back into the model, clamped to the
 * placemat. Update then pushes neighbours inside an ellipse around that NPC a little further out
 * each frame and resyncs the views after every pass. The model is written to the save service when
 * the component is disabled. Other entry points pan the scroll view onto one NPC, or lift one NPC
 * above a scrim as a mission giver until it is returned.
 */
using QuameVio.BubbleShooter;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace QuameVio.Lannodex
{


    public class PlacematPresenter : MonoBehaviour
    {

        [SerializeField]
        private PlacematView m_view;

        [SerializeField]
        private LannodexSaveService m_saveService;

        /// <summary>
        /// Set by PanTo and cleared once CenterRoutine reaches its target or the mission giver is
        /// returned; CenterRoutine loops only while it is true.
        /// </summary>
        private bool panning;

        [SerializeField]
        private RectTransform m_rightBoundary;

        [SerializeField]
        private RectTransform m_leftBoundary;

        [SerializeField]
        private RectTransform m_topBoundary;

        [SerializeField]
        private RectTransform m_bottomBoundary;

        [SerializeField]
        private float lerpConstant = 3.0f;

        /// <summary>
        /// Semi-axes of the ellipse around an NPC inside which other NPCs are pushed away;
        /// EllipseParameter repeats the same two numbers as literals.
        /// </summary>
        private const float PLACEMAT_WIDTH = 225;
        private const float PLACEMAT_HEIGHT = 165;

        /// <summary>
        /// Live NPC objects keyed by npcId; RepositionNpcs adds and removes entries so the keys
        /// match the ids in the model.
        /// </summary>
        private Dictionary<string, PlacematNpc> m_placematNpcs;

        private PlacematModel m_model;
        /// <summary>
        /// Id of the NPC most recently dropped or moved; Update keeps this one still while it
        /// spaces the others, and it is drawn in front while m_mivilinPickedUp is set.
        /// </summary>
        private string m_lastMovedNpcId;

        [SerializeField]
        private AudioClip m_sfxNpcPickedUp;

        [SerializeField]
        private AudioClip m_sfxNpcDropped;


        private PlacematView view
        {
            get { return m_view; }
        }
        /// <summary>
        /// True from a pickup until the matching drop; while set, the last moved NPC gets z = -5
        /// and the last sibling index so it draws over the rest.
        /// </summary>
        private bool m_mivilinPickedUp;

        /// <summary>
        /// Clears the mission-giver mark on every NPC currently on the mat; NPCs created later
        /// start unmarked anyway.
        /// </summary>
        public void UnmarkMissionGivers()
        {
            foreach (PlacematNpc child in m_placematNpcs.Values)
            {
                child.isMissionGiver = false;
            }
        }

        [SerializeField]
        private AudioClip m_thoughtBubbleSfx;

        private void Awake()
        {
            // Created here so model assignments and events arriving after Awake always find the
            // dictionary.
            m_placematNpcs = new Dictionary<string, PlacematNpc>();

        }

        private void OnEnable()
        {
            view.PinchToZoom.Zooming += HandlePinchToZoomChange;
        }

        /// <summary>
        /// Apps can be shut down
        /// while the player is in a collection dialog but not in the overworld
        /// so we want to save our placemat position if we aren't, like, saved naturally by leaving the screen
        /// </summary>
        private void OnDisable()
        {
            // Unsubscribes first so a disabled presenter never reacts to zoom changes.
            view.PinchToZoom.Zooming -= HandlePinchToZoomChange;
            if (m_saveService != null)
            {
                // Stores the live model object as the saved placemat positions before saving.
                m_saveService.playerData.placematPositions = model;
                m_saveService.Save(null);
            }
        }

        private void HandlePinchToZoomChange(bool zooming)
        {
            // zoom on
            if (zooming)
            {
                // While a pinch is in progress, scroll dragging is turned off so the two gestures
                // do not both move the view.
                DisableScrollRectDragging();
            }
            else
            {
                AllowScrollRectDragging();
            }
        }


        public void AllowScrollRectDragging()
        {
            // Re-enables the input module as well, in case something else turned it off.
            view.inputModule.enabled = true;
            view.scrollRect.enabled = true;
        }

        public void DisableScrollRectDragging()
        {
            // ending drags with active scrollrects leaves them in a bad state -- they're perpetually dragging
            if (view.scrollRect.enabled)
            {
                // A synthetic pointer event, marked as not dragging and not clickable, is enough
                // to make the ScrollRect run its end-of-drag handling before it is disabled.
                PointerEventData pev = new PointerEventData(view.inputModule.GetComponent<EventSystem>());
                pev.dragging = false;
                pev.eligibleForClick = false;
                view.scrollRect.OnEndDrag(pev);
            }

            view.scrollRect.enabled = false;
        }

        public void MarkAsHasGivenMission(string npcId)
        {
            PlacematNpc child;
            if (m_placematNpcs.TryGetValue(npcId, out child))
            {
                child.isMissionGiver = true;
            }
        }

        private PlacematNpc m_missionGiverNpc;


        internal void DisplayAsMissionGiver(string npcId, System.Action finish)
        {

            // On a miss TryGetValue sets m_missionGiverNpc to null, so a later
            // ReturnMissionGiverToPlacemat returns at once.
            if (m_placematNpcs.TryGetValue(npcId, out m_missionGiverNpc))
            {
                m_missionGiverNpc.isMissionGiver = true;
                if (m_thoughtBubbleSfx != null)
                {
                    AudioManager.instance.PlaySoundEffect(m_thoughtBubbleSfx); 
                }
                // The NPC cannot be dragged while shown as mission giver; it is moved under the
                // separate missionGiverParent and a foreground sorting layer so it sits above the
                // scrim.
                m_missionGiverNpc.pickUpEnabled = false;
                m_missionGiverNpc.transform.SetParent(m_view.missionGiverParent);
                m_missionGiverNpc.SetSortingLayer("Foreground");
                m_missionGiverNpc.RunOnNextMissionGiverClick(finish);

                view.missionGiverScrim.SetBool("PopOn", true);

                // Scrolling is turned off and zoom forced to 2 until ReturnMissionGiverToPlacemat
                // enables scrolling and unforces the zoom.
                view.scrollRect.enabled = false;
                view.PinchToZoom.ForceZoom(2f);
            }
            else
            {
                LogIt.Error("PlacematPresenter", "Cannot find missionGiver for " + npcId);
            }
        }

        /// <summary>
        /// Undoes DisplayAsMissionGiver: dragging back on, returned under npcsParent on the default
        /// layer, click callback cleared, scrim off, scrolling on and zoom released. The NPC stays
        /// marked as a mission giver.
        /// </summary>
        internal void ReturnMissionGiverToPlacemat(string m_npcId)
        {
            if (m_missionGiverNpc == null ||
                m_missionGiverNpc.transform == null ||
                view == null)
            {
                return;
            }

            m_missionGiverNpc.isMissionGiver = true;
            m_missionGiverNpc.pickUpEnabled = true;
            m_missionGiverNpc.transform.SetParent(m_view.npcsParent);
            m_missionGiverNpc.SetSortingLayer("Default");
            m_missionGiverNpc.RunOnNextMissionGiverClick(null);

            view.missionGiverScrim.SetBool("PopOn", false);

            view.scrollRect.enabled = true;

            // Clearing panning also ends any CenterRoutine still running; its callback is then not
            // called.
            panning = false;
            view.PinchToZoom.UnforceZoom();
        }

        public void PanTo(string npcId, System.Action finish)
        {
            if (string.IsNullOrEmpty(npcId))
            {
                LogIt.Error("PlacematPresenter", "null or empty npcId");
                return;
            }
            PlacematNpc placematNpc = null;
            if(m_placematNpcs.TryGetValue(npcId, out placematNpc))
            {
                // Input is locked to NONE before panning starts; this method does not unlock it.
                panning = true;
                BubbleShooter.InputLocker.allowedInputs = InputLocker.Inputs.NONE;
                StartCoroutine(CenterRoutine(placematNpc, finish));
            }else
            {
                LogIt.Error("PlacematPresenter", "Unable to find placematNpc for " + npcId);
                return;
            }
        }

        /// <summary>
        /// Pans the scroll view a little each frame until the NPC sits at viewport x 0.5 (within
        /// 0.005) and y 0.43 (within 0.03), then calls the callback once and stops. Lerp(p, p + d,
        /// t) equals p + d·t, so each frame moves by the remaining offset times 2.5·deltaTime. For
        /// example, d = 0.2 and deltaTime = 0.02 give a step of 0.01.
        /// </summary>
        private IEnumerator CenterRoutine(PlacematNpc placematNpc, System.Action finishedCallback)
        {
            Vector3 npcViewportPosition = Camera.main.WorldToViewportPoint(placematNpc.transform.position);
            bool centeredHorizontally = Mathf.Abs(npcViewportPosition.x - 0.5f) < 0.005f;
            bool centeredVertically = Mathf.Abs(npcViewportPosition.y - 0.43f) < 0.030f; // nudge up
                                                                                        // keep checking until he's within tolerance
            while(panning)
            {
                npcViewportPosition = Camera.main.WorldToViewportPoint(placematNpc.transform.position);
                float delta = npcViewportPosition.x - 0.5f;
                view.scrollRect.horizontalNormalizedPosition = Mathf.Lerp(view.scrollRect.horizontalNormalizedPosition, view.scrollRect.horizontalNormalizedPosition + delta, 2.5f * Time.deltaTime);
                delta = npcViewportPosition.y - 0.43f; // nudge up
                view.scrollRect.verticalNormalizedPosition = Mathf.Lerp(view.scrollRect.verticalNormalizedPosition, view.scrollRect.verticalNormalizedPosition + delta, 2.5f * Time.deltaTime);
                centeredHorizontally = Mathf.Abs(npcViewportPosition.x - 0.5f) < 0.005f;
                centeredVertically = Mathf.Abs(npcViewportPosition.y - 0.43f) < 0.030f; // nudge up
                yield return null;
                // The flags tested here come from the position read before the yield, so the frame
                // that reaches tolerance has already applied one more small step.
                if(centeredHorizontally && centeredVertically)
                {
                    panning = false;
                    if(finishedCallback != null)
                    {
                        finishedCallback();
                    }
                }
            }
        }

        /// <summary>
        /// Starts a spacing pass from outside, for example after the model or layout has changed.
        /// </summary>
        public void Touch()
        {
            m_repositioning = true;
        }

        /// <summary>
        /// Runs spacing passes while m_repositioning is set. After a drop it pushes every NPC away
        /// from the moved one, then spaces each other NPC's neighbours while keeping the moved one
        /// still. With no last moved NPC it spaces around every NPC. Each pass ends with a view
        /// resync. A pickup clears the flag.
        /// </summary>
        private void Update()
        {
            if (m_repositioning)
            {
                PlacematNpc m_lastMovedNpc = null; 
                if (!string.IsNullOrEmpty(m_lastMovedNpcId) && m_placematNpcs.TryGetValue(m_lastMovedNpcId, out m_lastMovedNpc))
                {
                    MakeSpaceAroundNpcInData(m_lastMovedNpcId);

                    foreach (PlacematNpc placematNpc in m_placematNpcs.Values)
                    {
                        if (placematNpc.npcId == m_lastMovedNpcId)
                        {
                            continue;
                        }
                        MakeSpaceAroundNpcInData(placematNpc.npcId, m_lastMovedNpcId);
                    }
                    RepositionNpcs();
                }
                else
                if(m_repositioning)
                {
                    foreach (var npcId in m_placematNpcs.Keys)
                    {
                        MakeSpaceAroundNpcInData(npcId);
                    }
                    RepositionNpcs();
                }
                else
                {
                    m_repositioning = false;
                }
            }

        }

        /// <summary>
        /// The setter checks the ids in the new model and at once rebuilds the NPC objects from it.
        /// </summary>
        public PlacematModel model
        {
            get { return m_model; }
            set {
                m_model = value;
                ValidateModel(m_model);
                RepositionNpcs(m_model); }
        }

        /// <summary>
        /// Only logs entries with a null or empty id; they stay in the model, and RepositionNpc
        /// skips them.
        /// </summary>
        private void ValidateModel(PlacematModel m_model)
        {
            if (m_model.npcs != null)
            {
                for (int i = 0; i < m_model.npcs.Length; i++)
                {
                    if (string.IsNullOrEmpty(m_model.npcs[i].npcId))
                    {
                        LogIt.Error("PlacematPresenter", "Recieved null or empty npcId in the model");
                    }
                }
            }    
        }



        /// <summary>
        /// An empty or null list removes every NPC. Otherwise each entry is moved or created, other
        /// repositionable children get their depth, NPCs whose ids are not in the model are
        /// destroyed, and draw order is rebuilt.
        /// </summary>
        private void RepositionNpcs(PlacematModel model)
        {

            if(model.npcs == null || model.npcs.Length <= 0)
            {
                RemoveAllNpcs();
                return;
            }
            for (int i = 0; i < model.npcs.Length; i++)
            {
                RepositionNpc(model.npcs[i]);
            }
            RepositionNonNPCs();
            RemoveUnlistedNpcs(model);
            ReorderTransforms();
        }

        /// <summary>
        /// Sorts the NPCs with PlacematNpc's own comparison and gives the first one in that order
        /// the highest sibling index, which draws on top. With 5 NPCs, i = 0 gets index 4 and i = 4
        /// gets index 0. A picked-up NPC is then moved to the very end.
        /// </summary>
        private void ReorderTransforms()
        {
            List<PlacematNpc> m_sortedNpcs = new List<PlacematNpc>(m_placematNpcs.Values);
            m_sortedNpcs.Sort();
            for (int i = 0; i < m_sortedNpcs.Count; i++)
            {
                // we iterate through the children and move them up the heirarchy when they appear on top
                // so  child #5 should be min(siblings) and then move up to the max(siblingIndex)
                m_sortedNpcs[i].rectTransform.SetSiblingIndex((m_sortedNpcs.Count) - (i + 1));
            }
            if (m_mivilinPickedUp)
            {
                for (int i = 0; i < m_sortedNpcs.Count; i++)
                {
                    if (m_sortedNpcs[i].npcId == m_lastMovedNpcId)
                    {
                        m_sortedNpcs[i].rectTransform.SetAsLastSibling();
                        return;
                    }
                }
                LogIt.Error("PlacematPresenter", "Could not find " + m_lastMovedNpcId + " to put as the last sibling");
            }
        }

        private void RemoveUnlistedNpcs(PlacematModel model)
        {
            // Ids are collected first and removed afterwards, because removing from a Dictionary
            // while enumerating its keys throws.
            List<string> npcsToRemove = new List<string>();
            HashSet<string> modelAnimationIds = new HashSet<string>();

            for (int i = 0; i < model.npcs.Length; i++)
            {
                modelAnimationIds.Add(model.npcs[i].npcId);
            }

            foreach (string npcId in m_placematNpcs.Keys)
            {
                if(!modelAnimationIds.Contains(npcId))
                {
                    npcsToRemove.Add(npcId);
                }
            }

            for (int i = 0; i < npcsToRemove.Count; i++)
            {
                RemoveNpc(npcsToRemove[i]);
            }
            
        }

        private void RemoveNpc(string npcId)
        {
            PlacematNpc placematNpc;
            if (m_placematNpcs.TryGetValue(npcId, out placematNpc))
            {
                // Handlers are detached before Destroy so the destroyed object holds no references
                // back to this presenter.
                placematNpc.PositionChanged -= HandleNpcPositionChanged;
                placematNpc.NpcDroppedOntoPlacemat -= HandleNpcDropped;
                placematNpc.NpcDropStarted -= HandleNpcDropStart;
                placematNpc.NpcPickedUp -= HandleNpcPickedUp;
                Destroy(placematNpc.gameObject);
                m_placematNpcs.Remove(npcId);
            }
            else
            {
                LogIt.Error("PlacematPresenter", "Unable to remove npcId " + npcId);
            }
        }

        private void RemoveAllNpcs()
        {
            // Works on a copy of the values, then clears the dictionary once after every object
            // has been unhooked and destroyed.
            List<PlacematNpc> npcsToRemove = new List<PlacematNpc>(m_placematNpcs.Values);
            for(int i = npcsToRemove.Count - 1; i >= 0; i--)
            {
                npcsToRemove[i].PositionChanged -= HandleNpcPositionChanged;
                npcsToRemove[i].NpcDroppedOntoPlacemat -= HandleNpcDropped;
                npcsToRemove[i].NpcDropStarted -= HandleNpcDropStart;
                npcsToRemove[i].NpcPickedUp -= HandleNpcPickedUp;
                Destroy(npcsToRemove[i].gameObject);
            }
            m_placematNpcs.Clear();
        }



        private void RepositionNpc(NpcPlacematData npcPlacematData)
        {
            string npcId = npcPlacematData.npcId;
            if(string.IsNullOrEmpty(npcId))
            {
                LogIt.Error("PlacematPresenter", "Cannot reposition a null or empty npcId");
                return;
            }

            PlacematNpc placematNpc;
			if (m_placematNpcs.TryGetValue(npcId, out placematNpc))
			{
				Vector3 matPosition = npcPlacematData.matPosition;
	            // Depth follows mat height, z = y / 500, so y = 250 gives z = 0.5. The NPC being
	            // dragged gets z = -5 to stay in front.
	            if(m_mivilinPickedUp && npcId == m_lastMovedNpcId)
	            {
					matPosition.z = -5f;
	            }else
	            {
					matPosition.z = matPosition.y / 500;
	            }
				placematNpc.transform.localPosition = matPosition;
            }
			else
			{
	            // An id in the model with no NPC object yet gets a new one here.
	            CreateNewNpc(npcPlacematData);
	        }
        }

        private void RepositionNonNPCs()
        {
            // Other placemat children that implement IPlacematRepositionable get the same z = y /
            // 500 depth rule, so they layer consistently with the NPCs.
            IPlacematRepositionable[] repositionablesAfterNPCReposition = transform.GetComponentsInChildren<IPlacematRepositionable>();
            for(int i = 0; i < repositionablesAfterNPCReposition.Length; i++)
            {
                Vector3 localPos = repositionablesAfterNPCReposition[i].transform.localPosition;
                localPos.z = localPos.y / 500;
                repositionablesAfterNPCReposition[i].transform.localPosition = localPos;
            }
        }

        private PlacematNpc CreateNewNpc(NpcPlacematData npcPlacematData)
        {
			// Spawns under npcsParent, hooks all four NPC events and registers the NPC by id.
			// Dictionary.Add throws if the id is already present, but callers only reach this
			// after a failed lookup.
			PlacematNpc newInstance = Instantiate(view.placematNpcPrefab, view.npcsParent);
			newInstance.npcId = npcPlacematData.npcId;
			newInstance.transform.localScale = Vector3.one; // play bug where new lannodex were born huge
			newInstance.transform.localPosition = npcPlacematData.matPosition;
			newInstance.PositionChanged += HandleNpcPositionChanged;
			newInstance.NpcDroppedOntoPlacemat += HandleNpcDropped;
			newInstance.NpcDropStarted += HandleNpcDropStart;
			newInstance.NpcPickedUp += HandleNpcPickedUp;
			newInstance.scalerParent = m_view.scalerParent;
			newInstance.isMissionGiver = false;
			newInstance.pickUpEnabled = true;
			m_placematNpcs.Add(npcPlacematData.npcId, newInstance);
			return newInstance;
			
        }



        private void HandleNpcPickedUp(string obj)
        {
            // The sound plays only if no pickup is already active, so a duplicate pickup event
            // stays silent.
            if (!m_mivilinPickedUp /* i've seen this get sent twice!*/ 
                && m_sfxNpcPickedUp != null)
            {
                AudioManager.instance.PlaySoundEffect(m_sfxNpcPickedUp);
            }
            // Stops spacing while an NPC is held, so neighbours do not move under the finger.
            m_repositioning = false;
            m_mivilinPickedUp = true;
        }

        // from dragging NPCs
        private void HandleNpcDropped(string npcId)
        {
            // Recording the dropped id makes Update space the other NPCs around it on the next
            // frames.
            m_lastMovedNpcId = npcId;
            m_mivilinPickedUp = false;
            m_repositioning = true;
        }

        private void HandleNpcDropStart(string npcId)
        {
            // Plays the drop sound while an NPC is held and the pickup sound otherwise.
            if (m_mivilinPickedUp)
            {
                if (m_sfxNpcDropped != null)
                AudioManager.instance.PlaySoundEffect(m_sfxNpcDropped);
            }else
            {
                if (m_sfxNpcPickedUp != null)
                    AudioManager.instance.PlaySoundEffect(m_sfxNpcPickedUp);
            }
        }

        // from internal repositioning
        private void HandleNpcPositionChanged(PlacematNpc movedNpc)
        {
            // Writes the NPC's current anchored position into the model and resyncs at once, which
            // also snaps the view back to the clamped value.
            m_lastMovedNpcId = movedNpc.npcId;
            SetNpcPositionInData(movedNpc.npcId, movedNpc.rectTransform.anchoredPosition);
			RepositionNpcs();
        }

        /// <summary>
        /// Finds the model entry by id with a linear scan, clamps the position to the boundary
        /// markers and swaps NaN for (0,0) before storing it. An unknown id only logs.
        /// </summary>
        private void SetNpcPositionInData(string npcId, Vector2 anchoredPosition)
        {
            for (int i = 0; i < m_model.npcs.Length; i++)
            {
                if (m_model.npcs[i].npcId == npcId)
                {
                    anchoredPosition = ClampToPlacemat(anchoredPosition);
                    if(VectorExtensions.HasNaN(anchoredPosition))
                    {
                        LogIt.Error("PlacematPresenter", "NaN in anchoredPosition");
                        anchoredPosition = Vector2.zero;
                    }
                    m_model.npcs[i].matPosition = anchoredPosition;
                    return;
                }
            }
            LogIt.Error("PlacematPresenter", "Unable to find npcId " + npcId);
            return;
        }

        /// <summary>
        /// Bounds come from the anchored positions of four marker RectTransforms. With left x =
        /// -400 and right x = 400, an x of 520 becomes 400.
        /// </summary>
        private Vector2 ClampToPlacemat(Vector2 anchoredPosition)
        {
            anchoredPosition.x = Mathf.Clamp(anchoredPosition.x, m_leftBoundary.anchoredPosition.x, m_rightBoundary.anchoredPosition.x);
            anchoredPosition.y = Mathf.Clamp(anchoredPosition.y, m_bottomBoundary.anchoredPosition.y, m_topBoundary.anchoredPosition.y);

            return anchoredPosition;
        }

        /// <summary>
        /// For each NPC other than the root and the optional stationary one that lies inside the
        /// root's ellipse, moves it part of the way toward a point just outside the ellipse along
        /// the line from the root. m_repositioning is set when at least one NPC moved and the flag
        /// was not already set.
        /// </summary>
        private void MakeSpaceAroundNpcInData(string rootNpcId, string stationaryNpcId = null)
        {
            bool hasChanged = false;
            Vector2? rootNpcMatPositionCheck = null;
            for (int i = 0; i < m_model.npcs.Length; i++)
            {
                if (m_model.npcs[i].npcId == rootNpcId)
                {
                    rootNpcMatPositionCheck = m_model.npcs[i].matPosition;
                    break;
                }
            }

            if(rootNpcMatPositionCheck == null)
            {
                LogIt.Error("PlacematPresenter", "Received null rootNpcMatPositionCheck");
                return;
            }
            Vector2 rootNpcMatPosition = (Vector2)rootNpcMatPositionCheck;

            for (int i = 0; i < m_model.npcs.Length; i++)
            {
                if (m_model.npcs[i].npcId == rootNpcId)
                {
                    continue;
                }
                if (!string.IsNullOrEmpty(stationaryNpcId) && 
                    stationaryNpcId == m_model.npcs[i].npcId)
                {
                    continue;
                }
                Vector2 testPoint = m_model.npcs[i].matPosition;
                float ellipseParam = EllipseParameter(testPoint, rootNpcMatPosition);
                if (ellipseParam < 1.0f)
                {
                    // The direction from the root; NPCs at exactly the root's position get a
                    // random direction so they can still be separated.
                    Vector2 normal = (m_model.npcs[i].matPosition - rootNpcMatPosition);
                    if (normal == Vector2.zero)
                    {
                        normal = GetNonZeroVector2();
                    }
                    // Vector2.Angle is unsigned (0–180°), which is enough because only cos² and
                    // sin² are used below.
                    float angleRootToStationary = Vector2.Angle(Vector2.right, normal);
                    float angleRad = angleRootToStationary * Mathf.Deg2Rad;
                    float cosOverAsq = Mathf.Cos(angleRad) / PLACEMAT_WIDTH;
                    cosOverAsq = cosOverAsq * cosOverAsq;

                    float sinOverBsq = Mathf.Sin(angleRad) / PLACEMAT_HEIGHT;
                    sinOverBsq = sinOverBsq * sinOverBsq;
                    float sumparts = cosOverAsq + sinOverBsq;

                    // The ellipse radius along this angle, r = 1/sqrt(cos²/a² + sin²/b²). At 0° r
                    // = 225 and at 90° r = 165.
                    float fx = Mathf.Sqrt(1 / sumparts);
                    //this is our offset to the elliptical boundary

                    Vector2 newRadialPos = rootNpcMatPosition + (1.1f * fx) * normal.normalized;


                    // Example: root (0,0), NPC (100,0). The ellipse value is 0.198, so the NPC is
                    // inside. The target is (247.5,0). With lerpConstant 3 and deltaTime 0.02 the
                    // new x is 100 + 0.06·147.5 = 108.85.
                    Vector2 newMatPosition = Vector2.Lerp(m_model.npcs[i].matPosition, newRadialPos, lerpConstant * Time.deltaTime);

                    newMatPosition = ClampToPlacemat(newMatPosition);

                    float yDif = rootNpcMatPosition.y - newMatPosition.y;
                    // If the NPC ends within 0.1 of the root's height, it is nudged 0.25 further
                    // down or up. An exact tie goes down, so the example above ends at y = -0.25.
                    if (0 <= yDif &&  yDif < 0.1f)
                    {
                        newMatPosition.y = newMatPosition.y - 0.25f;
                    }else if(-0.1f <= yDif && yDif <= 0)
                    {
                        newMatPosition.y = newMatPosition.y + 0.25f;
                    }


                    float delta = (newMatPosition - testPoint).sqrMagnitude;
                    // Only moves whose squared length is above 0.1, about 0.32 units, are stored
                    // and counted as a change.
                    if (delta > 0.1f)
                    {
                        if(VectorExtensions.HasNaN(newMatPosition))
                        {
                            LogIt.Error("PlacematPresenter", "NaN in newMatPosition");
                            newMatPosition = Vector2.zero;
                        }
                        m_model.npcs[i].matPosition = newMatPosition;
                        hasChanged = true;
                    }
                }
            }

            if (!m_repositioning)
            {
                m_repositioning = hasChanged;
            }

        }

        private Vector2 GetNonZeroVector2()
        {
            // Each component is between 0.1 and 1 in size with a random sign, so the result is
            // never zero.
            Vector2 normal = new Vector2(Random.Range(0.1f, 1.0f), Random.Range(0.1f, 1.0f));
            if(Random.value < 0.5)
            {
                normal.x = normal.x * -1;
            }
            if(Random.value < 0.5)
            {
                normal.y = normal.y * -1;
            }
            return normal;
        }

        /// <summary>
        /// Returns (dx/225)² + (dy/165)²; values below 1 mean the test point lies inside the
        /// ellipse around center.
        /// </summary>
        private float EllipseParameter(Vector2 testPoint, Vector2 center)
        {
            float result = ((testPoint.x - center.x) * (testPoint.x - center.x)) / (225f * 225f) +
                           ((testPoint.y - center.y) * (testPoint.y - center.y)) / (165f * 165f);
            return result;
        }

        private void RepositionNpcs()
        {
            RepositionNpcs(m_model);
        }

        private bool m_repositioning;
    }
}
