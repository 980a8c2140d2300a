// Stand-in for UnityEngine.UI and UnityEngine.EventSystems: the widgets keep their state (text, sprite, isOn,
// value) and raise their events; a click reaches the pointer handlers of an object as the EventSystem would.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
		public bool used { get; private set; }
		public void Use() => used = true;
		public GameObject selectedObject { get; set; }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public InputButton button { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public int pointerId { get; set; } = -1;
		public int clickCount { get; set; } = 1;
		public bool eligibleForClick { get; set; } = true;
		public bool dragging { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject pointerEnter { get; set; }
		public GameObject pointerDrag { get; set; }
	}

	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public class EventSystem : UIBehaviour
	{
		static EventSystem currentSystem;
		public static EventSystem current { get => currentSystem ? currentSystem : currentSystem = FindObjectOfType<EventSystem>(); set => currentSystem = value; }
		public GameObject currentSelectedGameObject { get; private set; }
		public bool sendNavigationEvents = true;
		public int pixelDragThreshold = 10;
		public void SetSelectedGameObject(GameObject go) => currentSelectedGameObject = go;
		/// <summary>No UI raycaster runs: the pointer is over the world unless a test or the start says otherwise.</summary>
		public static bool pointerOverUI;
		public bool IsPointerOverGameObject() => pointerOverUI;
		public bool IsPointerOverGameObject(int pointerId) => pointerOverUI;

		/// <summary>A click on an object: pointer down, up and click reach its handlers, as the input module sends them.</summary>
		public static bool Click(GameObject go)
		{
			if (UI.InputField.focused && UI.InputField.focused.gameObject != go) UI.InputField.focused.DeactivateInputField();
			var data = new PointerEventData(current) { position = Input.mousePosition, pointerPress = go };
			bool handled = false;
			foreach (var h in go.GetComponents<IPointerDownHandler>()) { handled = true; UnityPlayer.Guard(() => h.OnPointerDown(data)); }
			foreach (var h in go.GetComponents<IPointerUpHandler>()) { handled = true; UnityPlayer.Guard(() => h.OnPointerUp(data)); }
			foreach (var h in go.GetComponents<IPointerClickHandler>()) { handled = true; UnityPlayer.Guard(() => h.OnPointerClick(data)); }
			return handled;
		}
	}

	public abstract class BaseInputModule : UIBehaviour { }
	/// <summary>
	/// As Unity's, for the touch screen over the UI of a Canvas: a press on a Graphic (the one drawn in front) reaches
	/// the pointer-down handler of that object or its nearest parent with one; moving past the drag threshold begins
	/// and goes on with a drag on the nearest drag handler; the release sends pointer-up (and end-drag), and a click
	/// when it is over the object pressed and no drag began. Objects outside a Canvas get no pointer events (the game
	/// reads Input for them); `click` (EventSystem.Click) reaches an object by name.
	/// </summary>
	public class StandaloneInputModule : BaseInputModule
	{
		PointerEventData pointer;

		/// <summary>
		/// Sends no pointer enter or exit, initialize-potential-drag or scroll events, which
		/// Unity's module also sends.
		/// </summary>
		void Update()
		{
			Vector2 position = Input.mousePosition;
			if (Input.GetMouseButtonDown(0))
			{
				var over = Raycast(position);
				if (over == null) return;
				pointer = new PointerEventData(EventSystem.current) { position = position, pressPosition = position, pointerEnter = over };
				var down = Handler<IPointerDownHandler>(over);
				if (down != null) Execute<IPointerDownHandler>(down, h => h.OnPointerDown(pointer));
				pointer.pointerPress = down ?? Handler<IPointerClickHandler>(over);
				pointer.pointerDrag = Handler<IDragHandler>(over);
				return;
			}
			if (pointer == null) return;
			pointer.delta = position - pointer.position;
			pointer.position = position;
			if (Input.GetMouseButtonUp(0))
			{
				var data = pointer;
				pointer = null;
				if (data.pointerPress != null) Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
				if (data.eligibleForClick && data.pointerPress != null && Handler<IPointerClickHandler>(Raycast(position)) == data.pointerPress)
					Execute<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
				// No drop event goes to the object under the release, as Unity's module sends.
				if (data.dragging && data.pointerDrag != null) Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
				return;
			}
			if (pointer.pointerDrag == null || !Input.GetMouseButton(0)) return;
			if (!pointer.dragging && (position - pointer.pressPosition).magnitude >= EventSystem.current.pixelDragThreshold)
			{
				pointer.dragging = true;
				pointer.eligibleForClick = false;
				Execute<IBeginDragHandler>(pointer.pointerDrag, h => h.OnBeginDrag(pointer));
			}
			if (pointer.dragging && pointer.delta != Vector2.zero) Execute<IDragHandler>(pointer.pointerDrag, h => h.OnDrag(pointer));
		}

		static void Execute<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
		{
			foreach (var h in go.GetComponents<T>()) UnityPlayer.Guard(() => call(h));
		}

		/// <summary>The object itself or its nearest parent with a handler of that kind.</summary>
		static GameObject Handler<T>(GameObject go) where T : class, IEventSystemHandler
		{
			for (var t = go ? go.transform : null; t != null; t = t.parent)
				if (t.GetComponent<T>() != null) return t.gameObject;
			return null;
		}

		/// <summary>The Graphic of a Canvas under the screen point that is drawn in front (higher sorting order, then later in the hierarchy).</summary>
		static GameObject Raycast(Vector2 screenPoint)
		{
			GameObject best = null;
			(int, List<int>) bestKey = default;
			foreach (var g in UnityEngine.Object.FindObjectsOfType<UI.Graphic>())
			{
				var canvas = g.canvas;
				// A Canvas counts here without a GraphicRaycaster, which Unity needs for its
				// graphics to be hit, and Mask or RectMask2D don't clip hits.
				if (!g.raycastTarget || !g.isActiveAndEnabled || canvas == null || !Reachable(g.transform)) continue;
				var cam = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
				// A canvas drawn over the screen lies, as Unity lays it out, centred on the screen, one unit a pixel.
				Vector2 point = cam != null ? screenPoint : (Vector2)canvas.transform.TransformPoint(screenPoint - new Vector2(Screen.width, Screen.height) / 2f);
				if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, point, cam)) continue;
				var key = (canvas.sortingOrder, Order(g.transform));
				if (best == null || Compare(key, bestKey) > 0) { best = g.gameObject; bestKey = key; }
			}
			return best;
		}

		static bool Reachable(Transform t)
		{
			for (; t != null; t = t.parent)
			{
				var group = t.GetComponent<CanvasGroup>();
				if (group != null && !group.blocksRaycasts) return false;
				if (group != null && group.ignoreParentGroups) return true;
			}
			return true;
		}

		static List<int> Order(Transform t)
		{
			var path = new List<int>();
			for (; t != null; t = t.parent) path.Insert(0, t.GetSiblingIndex());
			return path;
		}

		static int Compare((int, List<int>) a, (int, List<int>) b)
		{
			if (a.Item1 != b.Item1) return a.Item1.CompareTo(b.Item1);
			for (int i = 0; i < Math.Min(a.Item2.Count, b.Item2.Count); i++)
				if (a.Item2[i] != b.Item2[i]) return a.Item2[i].CompareTo(b.Item2[i]);
			return a.Item2.Count.CompareTo(b.Item2.Count);
		}
	}
	public abstract class BaseRaycaster : UIBehaviour { }
	public class PhysicsRaycaster : BaseRaycaster { }

	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }

	/// <summary>
	/// Only click, down and up entries ever run in this stub; Unity's EventTrigger handles each
	/// EventTriggerType.
	/// </summary>
	public class EventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
	{
		[Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
		[Serializable] public class Entry { public EventTriggerType eventID = EventTriggerType.PointerClick; public TriggerEvent callback = new TriggerEvent(); }
		public List<Entry> triggers = new List<Entry>();
		void Execute(EventTriggerType id, BaseEventData data) { foreach (var e in triggers) if (e.eventID == id) e.callback.Invoke(data); }
		public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
		public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
		public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
		public Material material;
		public Canvas canvas => GetComponentInParent<Canvas>();
		public RectTransform rectTransform => (RectTransform)transform;
		public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();
		/// <summary>
		/// Empty, and Image doesn't override it here; Unity's Image sizes the rect to its sprite,
		/// and SetAllDirty marks it for redraw.
		/// </summary>
		public virtual void SetNativeSize() { }
		public virtual void SetAllDirty() { }
		/// <summary>
		/// Both jump at once and write color; Unity's tween the CanvasRenderer's color over the
		/// duration and leave color as it is, and useAlpha is ignored here.
		/// </summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => color.a = alpha;
		public void CrossFadeColor(Color target, float duration, bool ignoreTimeScale, bool useAlpha) => color = target;
	}

	public abstract class MaskableGraphic : Graphic { public bool maskable = true; }

	public class Text : MaskableGraphic
	{
		public string text = "";
		public int fontSize = 14;
		public Font font;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool supportRichText = true, resizeTextForBestFit;
		public float lineSpacing = 1f;
		/// <summary>
		/// A rough estimate of half the font size per character on one line; Unity measures the
		/// laid-out text. For 10 characters at size 14 it gives 70.
		/// </summary>
		public float preferredWidth => text.Length * fontSize * 0.5f;
		public float preferredHeight => fontSize;
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
		public Sprite sprite, overrideSprite;
		public Type type;
		public FillMethod fillMethod;
		public float fillAmount = 1f;
		public bool preserveAspect, fillClockwise = true;
		public int fillOrigin;
		/// <summary>
		/// Ignores overrideSprite, which Unity's Image shows first, and gives null with no sprite.
		/// </summary>
		public Texture mainTexture => sprite?.texture;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
		public Rect uvRect = new Rect(0, 0, 1, 1);
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }
		[SerializeField] bool m_Interactable = true;
		public Graphic targetGraphic;
		public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
		public Transition transition = Transition.ColorTint;
		public bool interactable { get => m_Interactable; set => m_Interactable = value; }
		public virtual bool IsInteractable()
		{
			for (var t = transform; t != null; t = t.parent)
				foreach (var g in t.GetComponents<CanvasGroup>()) { if (!g.interactable) return false; if (g.ignoreParentGroups) return m_Interactable; }
			return m_Interactable;
		}
		/// <summary>
		/// Press, release and select do nothing here, so no transition is applied to targetGraphic
		/// as Unity's Selectable would.
		/// </summary>
		public virtual void OnPointerDown(PointerEventData eventData) { }
		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void Select() { }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// Any button raises onClick here; Unity's Button reacts to the left one only.
			if (IsActive() && IsInteractable()) onClick.Invoke();
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff;
		readonly List<Toggle> toggles = new List<Toggle>();
		internal void Register(Toggle t) { if (!toggles.Contains(t)) toggles.Add(t); }
		internal void NotifyToggleOn(Toggle t) { foreach (var o in toggles) if (o != t && o.isOn) o.isOn = false; }
		public bool AnyTogglesOn() => toggles.Any(t => t.isOn);
		public IEnumerable<Toggle> ActiveToggles() => toggles.Where(t => t.isOn);
		public void SetAllTogglesOff() { foreach (var t in toggles) t.isOn = false; }
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		public Graphic graphic;
		[SerializeField] ToggleGroup m_Group;
		[SerializeField] bool m_IsOn;
		/// <summary>
		/// Setting a new group leaves the toggle registered with the old one; Unity's takes it out
		/// of that group first.
		/// </summary>
		public ToggleGroup group { get => m_Group; set { m_Group = value; value?.Register(this); } }
		public bool isOn
		{
			get => m_IsOn;
			set
			{
				if (m_IsOn == value) return;
				m_IsOn = value;
				if (value) m_Group?.NotifyToggleOn(this);
				onValueChanged.Invoke(value);
			}
		}
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable()) return;
			if (m_IsOn && m_Group != null && !m_Group.allowSwitchOff) return;
			isOn = !isOn;
		}
	}

	public class InputField : Selectable, IPointerClickHandler
	{
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public ContentType contentType;
		public int characterLimit;
		public Text textComponent, placeholder;
		[SerializeField] string m_Text = "";
		public string text
		{
			get => m_Text;
			set { value = value ?? ""; if (m_Text == value) return; m_Text = value; if (textComponent) textComponent.text = value; onValueChanged.Invoke(value); }
		}
		public bool isFocused { get; private set; }
		/// <summary>The field that has the keyboard (one at a time); its whole text is selected when it gets it.</summary>
		internal static InputField focused;
		bool allSelected;
		public void ActivateInputField()
		{
			if (focused && focused != this) focused.DeactivateInputField();
			focused = this; isFocused = allSelected = true;
		}
		/// <summary>
		/// Raises onEndEdit even on a field that isn't being edited; Unity's returns at once then.
		/// </summary>
		public void DeactivateInputField() { isFocused = false; if (focused == this) focused = null; onEndEdit.Invoke(m_Text); }
		public virtual void OnPointerClick(PointerEventData eventData) => ActivateInputField();
		/// <summary>While focused, typed characters replace the selection or go at the end; return or a press elsewhere ends the edit.</summary>
		void LateUpdate()
		{
			if (!isFocused) return;
			if (Input.GetMouseButtonDown(0)) { DeactivateInputField(); return; }
			foreach (char c in Input.inputString)
			{
				if (c == '\n') { DeactivateInputField(); return; }
				string kept = allSelected ? "" : m_Text;
				allSelected = false;
				// characterLimit and contentType aren't applied to typed text here, as Unity's
				// field applies them.
				text = c == '\b' ? kept.Substring(0, Math.Max(0, kept.Length - 1)) : kept + c;
			}
		}
		/// <summary>What typing a line and pressing return does.</summary>
		public void Type(string value) { text = value; DeactivateInputField(); }
	}

	public class Dropdown : Selectable, IPointerClickHandler
	{
		[Serializable] public class OptionData { public string text; public Sprite image; public OptionData() { } public OptionData(string text) { this.text = text; } public OptionData(Sprite image) { this.image = image; } public OptionData(string text, Sprite image) { this.text = text; this.image = image; } }
		[Serializable] public class OptionDataList { public List<OptionData> options = new List<OptionData>(); }
		[Serializable] public class DropdownEvent : UnityEvent<int> { }
		public DropdownEvent onValueChanged = new DropdownEvent();
		public Text captionText, itemText;
		public Image captionImage;
		[SerializeField] OptionDataList m_Options = new OptionDataList();
		[SerializeField] int m_Value;
		public List<OptionData> options { get => m_Options.options; set => m_Options.options = value; }
		public int value
		{
			get => m_Value;
			set
			{
				value = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1));
				if (m_Value == value) return;
				m_Value = value; RefreshShownValue(); onValueChanged.Invoke(value);
			}
		}
		/// <summary>
		/// captionImage is never set here; Unity's also shows the option's image in it.
		/// </summary>
		public void RefreshShownValue() { if (captionText && m_Value < options.Count) captionText.text = options[m_Value].text; }
		public void ClearOptions() { options.Clear(); m_Value = 0; }
		public void AddOptions(List<OptionData> o) { options.AddRange(o); RefreshShownValue(); }
		public void AddOptions(List<string> o) { options.AddRange(o.Select(s => new OptionData(s))); RefreshShownValue(); }
		public void AddOptions(List<Sprite> o) { options.AddRange(o.Select(s => new OptionData(s))); RefreshShownValue(); }
		GameObject list;
		/// <summary>Opens the list of options: a toggle for each, named "Item i: text" as Unity names them; a click on one picks it.</summary>
		public void Show()
		{
			if (list) return;
			list = new GameObject("Dropdown List");
			list.transform.SetParent(transform, false);
			for (int i = 0; i < options.Count; i++)
			{
				var item = new GameObject("Item " + i + ": " + options[i].text);
				item.transform.SetParent(list.transform, false);
				var label = new GameObject("Item Label");
				label.transform.SetParent(item.transform, false);
				label.AddComponent<Text>().text = options[i].text;
				int index = i;
				item.AddComponent<Toggle>().onValueChanged.AddListener(on => { value = index; Hide(); });
			}
		}
		public void Hide() { if (list) Destroy(list); list = null; }
		public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) Show(); }
	}

	/// <summary>
	/// No drag handler here, so dragging a slider never changes it, and fillRect and handleRect
	/// don't move with the value as in Unity.
	/// </summary>
	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue, maxValue = 1f;
		public bool wholeNumbers;
		public RectTransform fillRect, handleRect;
		[SerializeField] float m_Value;
		public float value
		{
			get => m_Value;
			set { value = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, minValue, maxValue); if (m_Value == value) return; m_Value = value; onValueChanged.Invoke(value); }
		}
		public float normalizedValue { get => Mathf.InverseLerp(minValue, maxValue, value); set => this.value = Mathf.Lerp(minValue, maxValue, value); }
	}

	/// <summary>
	/// Plain fields: value isn't clamped to 0..1 and no event fires, unlike Unity's Scrollbar.
	/// </summary>
	public class Scrollbar : Selectable { public float value, size; }

	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
		public enum MovementType { Unrestricted, Elastic, Clamped }
		public MovementType movementType = MovementType.Elastic;
		public RectTransform content, viewport;
		public bool horizontal = true, vertical = true, inertia = true;
		public float decelerationRate = 0.135f, scrollSensitivity = 1f;
		public Vector2 velocity;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		public Vector2 normalizedPosition;
		public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(0, value); }
		public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(1, value); }

		// As Unity's: with a content larger than the viewport (its parent), the position is where the content's hidden
		// part is scrolled to (0 its left/bottom edge, 1 its right/top edge), and setting it moves the content.
		bool Hidden(int axis, out float hidden, out float viewMin, out float contentMin)
		{
			var view = viewport ? viewport : (RectTransform)transform;
			hidden = viewMin = contentMin = 0f;
			if (!content || content.parent != view) return false;
			float scale = content.localScale[axis];
			contentMin = content.localPosition[axis] + content.rect.min[axis] * scale;
			viewMin = view.rect.min[axis];
			hidden = content.rect.size[axis] * scale - view.rect.size[axis];
			return hidden > 0f;
		}
		float GetNormalized(int axis) => Hidden(axis, out var hidden, out var viewMin, out var contentMin) ? (viewMin - contentMin) / hidden : normalizedPosition[axis];
		void SetNormalized(int axis, float value)
		{
			if (Hidden(axis, out var hidden, out var viewMin, out var contentMin))
			{
				var p = content.localPosition;
				p[axis] += viewMin - value * hidden - contentMin;
				content.localPosition = p;
			}
			normalizedPosition[axis] = value;
			onValueChanged.Invoke(normalizedPosition);
		}
		public void StopMovement() => velocity = Vector2.zero;
		/// <summary>
		/// Dragging doesn't move content here, and velocity, inertia and movementType take no
		/// effect, as they do in Unity.
		/// </summary>
		public virtual void OnBeginDrag(PointerEventData eventData) { }
		public virtual void OnDrag(PointerEventData eventData) { }
		public virtual void OnEndDrag(PointerEventData eventData) { }
	}

	public class Mask : UIBehaviour { public bool showMaskGraphic = true; }
	public class RectMask2D : UIBehaviour { }

	/// <summary>
	/// Layout groups, fitters, CanvasScaler and LayoutRebuilder hold settings but never size or
	/// place anything here, as Unity's would.
	/// </summary>
	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding = new RectOffset();
		public TextAnchor childAlignment;
	}
	public class RectOffset { public int left, right, top, bottom; }
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { public float spacing; public bool childForceExpandWidth = true, childForceExpandHeight = true; }
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class GridLayoutGroup : LayoutGroup
	{
		public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
		public Vector2 cellSize = new Vector2(100, 100), spacing;
		public Constraint constraint;
		public int constraintCount = 2;
	}
	public class LayoutElement : UIBehaviour { public float minWidth = -1, minHeight = -1, preferredWidth = -1, preferredHeight = -1, flexibleWidth = -1, flexibleHeight = -1; public bool ignoreLayout; }
	public class ContentSizeFitter : UIBehaviour { public enum FitMode { Unconstrained, MinSize, PreferredSize } public FitMode horizontalFit, verticalFit; }
	public class AspectRatioFitter : UIBehaviour { public float aspectRatio = 1f; }
	public class CanvasScaler : UIBehaviour { public Vector2 referenceResolution = new Vector2(800, 600); public float matchWidthOrHeight; }
	public class GraphicRaycaster : BaseRaycaster { }
	public class Shadow : UIBehaviour { public Color effectColor; public Vector2 effectDistance; }
	public class Outline : Shadow { }
	public static class LayoutRebuilder { public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { } public static void MarkLayoutForRebuild(RectTransform rect) { } }
}

namespace UnityEngine
{
	public static class RectTransformUtility
	{
		/// <summary>Whether a screen point falls inside the rectangle as the camera sees it.</summary>
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam = null)
		{
			var corners = new Vector3[4];
			rect.GetWorldCorners(corners);
			Vector2 lo = corners[0], hi = corners[2];
			if (cam != null) { lo = cam.WorldToScreenPoint(corners[0]); hi = cam.WorldToScreenPoint(corners[2]); }
			return screenPoint.x >= Math.Min(lo.x, hi.x) && screenPoint.x <= Math.Max(lo.x, hi.x) && screenPoint.y >= Math.Min(lo.y, hi.y) && screenPoint.y <= Math.Max(lo.y, hi.y);
		}
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			// Always returns true, where Unity returns false when the screen ray misses the
			// rectangle's plane; with a camera the point lies on the camera's own plane, not the
			// rectangle's.
			Vector3 world = cam != null ? cam.ScreenToWorldPoint(screenPoint) : (Vector3)screenPoint;
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam != null ? (Vector2)cam.WorldToScreenPoint(worldPoint) : (Vector2)worldPoint;
	}
}
