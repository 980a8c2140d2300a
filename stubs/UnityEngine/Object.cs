// Stand-in for UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour and ScriptableObject:
// the object model of the Unity engine (hierarchy, active state, messages, Instantiate, Destroy, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		static int nextInstanceId;
		readonly int instanceId = ++nextInstanceId;
		internal bool destroyed;
		string objectName = "";
		public HideFlags hideFlags;

		public string name { get => GetName(); set => SetName(value); }
		internal virtual string GetName() => objectName;
		internal virtual void SetName(string value) => objectName = value ?? "";
		public int GetInstanceID() => instanceId;
		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
		public override int GetHashCode() => instanceId;

		public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a, bNull = !b;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);

		public static T Instantiate<T>(T original) where T : Object => (T)Serializer.Instantiate(original, null, null, null, true);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Serializer.Instantiate(original, parent, null, null, false);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Serializer.Instantiate(original, parent, null, null, worldPositionStays);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Serializer.Instantiate(original, null, position, rotation, true);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Serializer.Instantiate(original, parent, position, rotation, true);
		public static Object Instantiate(Object original) => Serializer.Instantiate(original, null, null, null, true);
		public static Object Instantiate(Object original, Transform parent) => Serializer.Instantiate(original, parent, null, null, false);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Serializer.Instantiate(original, null, position, rotation, true);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Serializer.Instantiate(original, parent, position, rotation, true);

		public static void Destroy(Object obj) => UnityPlayer.Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) => UnityPlayer.Destroy(obj, t);
		public static void DestroyImmediate(Object obj) => UnityPlayer.DestroyNow(obj);
		/// <summary>
		/// The flag is ignored here. Unity refuses to destroy an asset, with an error, unless
		/// allowDestroyingAssets is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => UnityPlayer.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go) go.transform.root.gameObject.sceneRef = SceneManagement.Scene.dontDestroyOnLoad;
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => UnityPlayer.FindObjects(type).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => UnityPlayer.FindObjects(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type) => UnityPlayer.FindObjects(type).ToArray();
	}

	public sealed class GameObject : Object
	{
		internal Transform transformComponent;
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true;
		/// <summary>An asset (a prefab, a placeholder) lives outside the scene: it gets no messages and Find does not see it.</summary>
		internal bool isAsset;
		internal SceneManagement.Scene sceneRef;
		public SceneManagement.Scene scene => sceneRef;
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, UnityPlayer.creatingAssets > 0) { }
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (var t in components) AddComponent(t);
		}
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			sceneRef = SceneManagement.SceneManager.activeScene;
			// Every GameObject gets a RectTransform in this stub. In Unity, a GameObject created
			// in code gets a plain Transform.
			transformComponent = new RectTransform();
			transformComponent.owner = this;
			components.Add(transformComponent);
			if (!asset) UnityPlayer.Register(this);
		}

		public GameObject gameObject => this;
		public Transform transform => transformComponent;
		public bool activeSelf => activeFlag;
		public bool activeInHierarchy => !destroyed && !isAsset && activeFlag && (transformComponent.parentTransform == null || transformComponent.parentTransform.gameObject.activeInHierarchy);
		public bool isStatic { get; set; }

		public void SetActive(bool value)
		{
			if (activeFlag == value) return;
			activeFlag = value;
			UnityPlayer.Refresh(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return transformComponent;
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && GetComponent(t) == null && !t.IsAbstract) AddComponent(t);
			var c = (Component)Activator.CreateInstance(type, true);
			c.owner = this;
			components.Add(c);
			UnityPlayer.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		public Component GetComponent(string type) => components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
		public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
		public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)transformComponent.Walk(includeInactive).SelectMany(g => g.components).FirstOrDefault(c => !c.destroyed && c is T);
		public Component GetComponentInChildren(Type type, bool includeInactive = false) => transformComponent.Walk(includeInactive).SelectMany(g => g.components).FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transformComponent.Walk(includeInactive).SelectMany(g => g.components).Where(c => !c.destroyed).OfType<T>().ToArray();
		public T GetComponentInParent<T>()
		{
			for (var t = transformComponent; t != null; t = t.parentTransform)
				if (t.gameObject.GetComponent<T>() is T found && found != null) return found;
			return default;
		}
		/// <summary>
		/// includeInactive is ignored: the loop walks every ancestor. In Unity, false skips
		/// components on inactive GameObjects.
		/// </summary>
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			for (var t = transformComponent; t != null; t = t.parentTransform) list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}
		public bool CompareTag(string t) => tag == t;

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (var b in components.OfType<MonoBehaviour>().ToArray())
				received |= Messages.Send(b, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// The options argument is ignored: every object gets DontRequireReceiver, so nothing
			// is logged when no script receives the message. Unity logs an error for
			// RequireReceiver when the message has no receiver.
			foreach (var go in transformComponent.Walk(false).ToArray()) go.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				var parts = name.Trim('/').Split(new[] { '/' }, 2);
				var root = UnityPlayer.Objects().FirstOrDefault(g => g.activeInHierarchy && g.transform.parent == null && g.name == parts[0]);
				return root?.transform.Find(parts[1])?.gameObject;
			}
			return UnityPlayer.Objects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
		}
		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		public static GameObject FindGameObjectWithTag(string tag) => UnityPlayer.Objects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
		public static GameObject[] FindGameObjectsWithTag(string tag) => UnityPlayer.Objects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
	}

	public class Component : Object
	{
		internal GameObject owner;
		public GameObject gameObject => owner;
		public Transform transform => owner?.transformComponent;
		public string tag { get => owner.tag; set => owner.tag = value; }
		internal override string GetName() => owner != null ? owner.name : base.GetName();
		internal override void SetName(string value) { if (owner != null) owner.name = value; else base.SetName(value); }

		public T GetComponent<T>() => owner.GetComponent<T>();
		public Component GetComponent(Type type) => owner.GetComponent(type);
		public Component GetComponent(string type) => owner.GetComponent(type);
		public bool TryGetComponent<T>(out T component) => owner.TryGetComponent(out component);
		public T[] GetComponents<T>() => owner.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
		public Component GetComponentInChildren(Type type, bool includeInactive = false) => owner.GetComponentInChildren(type, includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
		public T[] GetComponentsInParent<T>(bool includeInactive = false) => owner.GetComponentsInParent<T>(includeInactive);
		public bool CompareTag(string t) => owner.CompareTag(t);
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => owner.SendMessage(methodName, value, options);
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => owner.BroadcastMessage(methodName, value, options);
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool enabled
		{
			get => m_Enabled;
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (owner != null) UnityPlayer.Refresh(owner);
			}
		}
		public bool isActiveAndEnabled => m_Enabled && owner != null && owner.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, enabledCalled, started;
		public bool useGUILayout { get; set; }

		public Coroutine StartCoroutine(IEnumerator routine) => UnityPlayer.StartCoroutine(this, routine);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value) => StartCoroutine((IEnumerator)Messages.Call(this, methodName, value));
		public void StopCoroutine(Coroutine routine) => UnityPlayer.StopCoroutine(this, routine, null, null);
		public void StopCoroutine(IEnumerator routine) => UnityPlayer.StopCoroutine(this, null, routine, null);
		public void StopCoroutine(string methodName) => UnityPlayer.StopCoroutine(this, null, null, methodName);
		public void StopAllCoroutines() => UnityPlayer.StopAllCoroutines(this);

		public void Invoke(string methodName, float time) => UnityPlayer.Invoke(this, methodName, time, -1f);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => UnityPlayer.Invoke(this, methodName, time, repeatRate);
		public void CancelInvoke() => UnityPlayer.CancelInvoke(this, null);
		public void CancelInvoke(string methodName) => UnityPlayer.CancelInvoke(this, methodName);
		public bool IsInvoking(string methodName) => UnityPlayer.IsInvoking(this, methodName);
		public bool IsInvoking() => UnityPlayer.IsInvoking(this, null);

		public static void print(object message) => Debug.Log(message);
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			Messages.Send(so, "Awake", null);
			Messages.Send(so, "OnEnable", null);
			return so;
		}
	}

	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal IEnumerator routine;
		internal object waitFor;
		internal float resumeAt;
		internal bool done;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float until;
		public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting => Time.realtimeSinceStartup < until;
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => !predicate();
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate();
	}

	public class AsyncOperation : YieldInstruction
	{
		internal Func<bool> doneWhen = () => true;
		internal Action onActivate;
		public bool isDone => doneWhen();
		/// <summary>
		/// Progress takes fixed values here: 1 when done, otherwise 0.5 with activation allowed or
		/// 0.9 without. Unity reports actual loading progress, which rises to 0.9 and holds there
		/// until activation is allowed.
		/// </summary>
		public float progress => isDone ? 1f : allowSceneActivation ? 0.5f : 0.9f;
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		/// <summary>
		/// A handler added after the operation finished is never called here. Unity calls such a
		/// handler at once when it is registered.
		/// </summary>
		public event Action<AsyncOperation> completed;
		internal void RaiseCompleted() => completed?.Invoke(this);
	}
}
