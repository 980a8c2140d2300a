// Stand-in for the Unity player loop: the registry of scene objects, MonoBehaviour messages in Unity's order
// (Awake, OnEnable, Start, FixedUpdate, Update, coroutines, LateUpdate, end of frame, OnDisable, OnDestroy),
// coroutines, Invoke, delayed Destroy and one fixed frame step. The start (host/) drives it with Frame().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class UnityPlayer
	{
		/// <summary>
		/// Every frame advances game time by exactly this fixed step (1/30 s, so Run(1) makes 30
		/// frames), whatever the wall clock does; in Unity a frame's deltaTime is measured and
		/// varies from frame to frame.
		/// </summary>
		public const float FrameStep = 1f / 30f;
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(MonoBehaviour owner, string method, float at, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
		static readonly List<(Object obj, float at)> pendingDestroys = new List<(Object, float)>();
		static readonly List<(Component component, bool fill)> loadingComponents = new List<(Component, bool)>();
		static int loading;
		static bool filling;
		internal static int creatingAssets;
		/// <summary>Exceptions thrown by game code inside messages and coroutines (logged and counted, as Unity does).</summary>
		public static int exceptionCount;
		/// <summary>Run after each frame's LateUpdate (tween engines hook in here).</summary>
		public static event Action LateFrame;

		internal static void Register(GameObject go) => objects.Add(go);
		public static IEnumerable<GameObject> Objects() => objects.Where(g => !g.destroyed && !g.isAsset).ToArray();
		internal static IEnumerable<Object> FindObjects(Type type) =>
			objects.Where(g => !g.destroyed && !g.isAsset && g.activeInHierarchy).SelectMany(g => g.components)
				.Where(c => !c.destroyed && type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled || !(c is MonoBehaviour)) && (!(c is MonoBehaviour m) || m.enabled)).ToArray();

		/// <summary>Builds objects the way a scene load does: Awake and OnEnable wait until all of them exist.</summary>
		public static void Load(Action build, bool fill = true)
		{
			bool outer = filling;
			loading++;
			filling = fill;
			try { build(); }
			finally { loading--; filling = outer; }
			if (loading == 0) FlushLoaded();
		}

		/// <summary>Builds asset objects (prefabs, placeholders) that live outside the scene.</summary>
		public static T CreateAsset<T>(Func<T> build)
		{
			creatingAssets++;
			try { return build(); }
			finally { creatingAssets--; }
		}

		static void FlushLoaded()
		{
			var added = loadingComponents.ToArray();
			loadingComponents.Clear();
			foreach (var (c, fill) in added) if (fill && !c.destroyed) Serializer.FillPlaceholders(c);
			foreach (var go in added.Select(c => c.component.gameObject).Distinct().ToArray())
				if (!go.destroyed) RefreshOne(go);
		}

		internal static void ComponentAdded(Component c)
		{
			var go = c.gameObject;
			if (c is MonoBehaviour mb && !go.isAsset) behaviours.Add(mb);
			if (go.isAsset) return;
			if (loading > 0) { loadingComponents.Add((c, filling)); return; }
			if (c is MonoBehaviour m) RefreshBehaviour(m);
		}

		/// <summary>Brings Awake/OnEnable/OnDisable up to date for an object and everything below it.</summary>
		internal static void Refresh(GameObject go)
		{
			if (loading > 0 || go.isAsset) return;
			foreach (var g in go.transform.Walk(true).ToArray()) RefreshOne(g);
		}

		static void RefreshOne(GameObject go)
		{
			if (!go.activeInHierarchy) StopCoroutines(go);
			foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray()) RefreshBehaviour(mb);
		}

		static void RefreshBehaviour(MonoBehaviour mb)
		{
			var go = mb.gameObject;
			if (mb.destroyed || go.isAsset) return;
			if (!behaviours.Contains(mb)) behaviours.Add(mb);
			bool active = go.activeInHierarchy;
			if (active && !mb.awoken)
			{
				mb.awoken = true;
				Messages.Send(mb, "Awake", null);
			}
			bool shouldEnable = active && mb.enabled && !mb.destroyed;
			if (shouldEnable && !mb.enabledCalled)
			{
				mb.enabledCalled = true;
				Messages.Send(mb, "OnEnable", null);
			}
			else if (!shouldEnable && mb.enabledCalled)
			{
				mb.enabledCalled = false;
				Messages.Send(mb, "OnDisable", null);
			}
		}

		/// <summary>Starts the player as Unity does: [RuntimeInitializeOnLoadMethod] methods around the first scene's load.</summary>
		public static void Start(string firstScene, params Assembly[] game)
		{
			var methods = game.SelectMany(a => a.GetTypes()).SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				.Select(m => (m, a: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>())).Where(x => x.a != null).ToArray();
			foreach (var (m, a) in methods) if (a.loadType == RuntimeInitializeLoadType.BeforeSceneLoad) Guard(() => m.Invoke(null, null));
			SceneManagement.SceneManager.LoadSceneNow(firstScene);
			foreach (var (m, a) in methods) if (a.loadType == RuntimeInitializeLoadType.AfterSceneLoad) Guard(() => m.Invoke(null, null));
		}

		// ---------------- the frame ----------------

		/// <summary>Runs one frame.</summary>
		public static void Frame()
		{
			Time.Advance(FrameStep);
			WWW.WaitForAnswers();
			SceneManagement.SceneManager.ProcessPendingLoads();
			Input.BeginFrame();
			foreach (var mb in Live())
				if (!mb.started && mb.isActiveAndEnabled)
				{
					mb.started = true;
					if (Messages.Call(mb, "Start", null) is IEnumerator routine) StartCoroutine(mb, routine);
				}
			// FixedUpdate runs exactly once per frame here, right before Update and on the same
			// 1/30 s step; Unity calls it on its own fixed timestep (0.02 s by default), so a
			// Unity frame may hold no FixedUpdate or several.
			foreach (var mb in Live()) if (mb.started && mb.isActiveAndEnabled) Messages.Send(mb, "FixedUpdate", null);
			foreach (var mb in Live()) if (mb.started && mb.isActiveAndEnabled) Messages.Send(mb, "Update", null);
			RunInvokes();
			StepCoroutines(c => !(c.waitFor is WaitForEndOfFrame));
			foreach (var mb in Live()) if (mb.started && mb.isActiveAndEnabled) Messages.Send(mb, "LateUpdate", null);
			Guard(() => LateFrame?.Invoke());
			StepCoroutines(c => c.waitFor is WaitForEndOfFrame);
			ProcessDestroys();
			Input.EndFrame();
			behaviours.RemoveAll(b => b.destroyed);
			objects.RemoveAll(g => g.destroyed);
		}

		/// <summary>Runs frames for the given number of seconds of game time.</summary>
		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / FrameStep));
			for (int i = 0; i < frames; i++) Frame();
		}

		/// <summary>Runs frames until the condition holds or the time runs out; true when it held.</summary>
		public static bool RunUntil(Func<bool> condition, float maxSeconds)
		{
			for (float t = 0; t < maxSeconds; t += FrameStep)
			{
				if (condition()) return true;
				Frame();
			}
			return condition();
		}

		static MonoBehaviour[] Live() => behaviours.Where(b => !b.destroyed).ToArray();

		/// <summary>Sends an application message (OnApplicationPause, OnApplicationFocus, OnApplicationQuit) to every active script.</summary>
		public static void SendApplicationMessage(string message, object value)
		{
			foreach (var mb in Live()) if (mb.isActiveAndEnabled) Messages.Send(mb, message, value);
		}

		internal static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { LogException(e); }
		}

		internal static void LogException(Exception e)
		{
			if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
			exceptionCount++;
			Debug.LogException(e);
		}

		// ---------------- coroutines ----------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner, routine = routine };
			if (routine == null) { c.done = true; return c; }
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				c.done = true;
				return c;
			}
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutine(MonoBehaviour owner, Coroutine c, IEnumerator routine, string method)
		{
			foreach (var co in coroutines.ToArray())
				if (co.owner == owner && (co == c || (routine != null && co.routine == routine) || (method != null && co.routine?.GetType().Name.Contains("<" + method + ">") == true)))
					Finish(co);
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (var co in coroutines.ToArray()) if (co.owner == owner) Finish(co);
		}

		static void StopCoroutines(GameObject go)
		{
			foreach (var co in coroutines.ToArray()) if (co.owner != null && co.owner.gameObject == go) Finish(co);
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			c.stack.Clear();
			coroutines.Remove(c);
		}

		static void StepCoroutines(Func<Coroutine, bool> which)
		{
			foreach (var c in coroutines.ToArray())
			{
				if (c.done || !which(c)) continue;
				if (c.owner.destroyed) { Finish(c); continue; }
				if (Waiting(c)) continue;
				Step(c);
			}
		}

		static bool Waiting(Coroutine c)
		{
			switch (c.waitFor)
			{
				case null: return false;
				case WaitForSeconds _: return Time.time < c.resumeAt - 1e-4f;
				case Coroutine co: return !co.done;
				case AsyncOperation op: return !op.isDone;
				case CustomYieldInstruction cy: return cy.keepWaiting;
				default: return false;
			}
		}

		static void Step(Coroutine c)
		{
			c.waitFor = null;
			while (c.stack.Count > 0)
			{
				var top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { LogException(e); Finish(c); return; }
				if (c.done) return;
				if (!more) { c.stack.Pop(); continue; }
				var y = top.Current;
				switch (y)
				{
					case WaitForSeconds s: c.resumeAt = Time.time + s.seconds; c.waitFor = s; return;
					case CustomYieldInstruction cy: if (!cy.keepWaiting) continue; c.waitFor = cy; return;
					case IEnumerator nested: c.stack.Push(nested); continue;
					case Coroutine co: if (co.done) continue; c.waitFor = co; return;
					default: c.waitFor = y; return;
				}
			}
			Finish(c);
		}

		// ---------------- Invoke ----------------

		internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat) => invokes.Add((owner, method, Time.time + time, repeat));
		internal static void CancelInvoke(MonoBehaviour owner, string method) => invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
		internal static bool IsInvoking(MonoBehaviour owner, string method) => invokes.Any(i => i.owner == owner && (method == null || i.method == method));

		static void RunInvokes()
		{
			foreach (var inv in invokes.ToArray())
			{
				if (inv.at > Time.time + 1e-4f || !invokes.Contains(inv)) continue;
				invokes.Remove(inv);
				if (inv.owner.destroyed) continue;
				// A repeat rate below one frame step, zero included, is raised to one step, so a
				// repeating Invoke fires at most once a frame (repeat 0 due at 1.0 next falls due
				// at about 1.033); Unity instead rejects a repeat rate of zero or near zero with
				// an exception.
				if (inv.repeat >= 0) invokes.Add((inv.owner, inv.method, inv.at + Math.Max(inv.repeat, FrameStep), inv.repeat));
				Messages.Send(inv.owner, inv.method, null);
			}
		}

		// ---------------- Destroy ----------------

		internal static void Destroy(Object obj, float delay)
		{
			if (!obj) return;
			pendingDestroys.Add((obj, Time.time + delay));
		}

		static void ProcessDestroys()
		{
			foreach (var d in pendingDestroys.ToArray())
			{
				if (d.at > Time.time + 1e-4f) continue;
				pendingDestroys.Remove(d);
				DestroyNow(d.obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			switch (obj)
			{
				case GameObject go: DestroyGameObject(go); break;
				case Transform t: DestroyGameObject(t.gameObject); break;
				case Component c:
					DestroyComponent(c);
					c.gameObject.components.Remove(c);
					break;
				default: obj.destroyed = true; break;
			}
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.destroyed) return;
			foreach (var child in go.transform.children.ToArray()) DestroyGameObject(child.gameObject);
			foreach (var c in go.components.ToArray()) DestroyComponent(c);
			go.destroyed = true;
			go.transform.parentTransform?.children.Remove(go.transform);
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb)
			{
				if (mb.enabledCalled) { mb.enabledCalled = false; Messages.Send(mb, "OnDisable", null); }
				StopAllCoroutines(mb);
				CancelInvoke(mb, null);
				if (mb.awoken) Messages.Send(mb, "OnDestroy", null);
			}
			c.destroyed = true;
		}

		/// <summary>Destroys every scene object that is not kept across loads (a scene change).</summary>
		internal static void UnloadScene()
		{
			var roots = objects.Where(go => !go.destroyed && !go.isAsset && go.transform.parent == null && go.sceneRef != SceneManagement.Scene.dontDestroyOnLoad).ToArray();
			// As Unity does, every script of the scene is disabled before any is destroyed.
			foreach (var mb in roots.SelectMany(go => go.GetComponentsInChildren<MonoBehaviour>(true)))
				if (mb.enabledCalled) { mb.enabledCalled = false; Messages.Send(mb, "OnDisable", null); }
			foreach (var go in roots) DestroyGameObject(go);
			pendingDestroys.RemoveAll(d => !d.obj);
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		/// <summary>Clears everything: used by the tests between runs.</summary>
		public static void Reset()
		{
			foreach (var go in objects.ToArray()) if (go.transform.parent == null) DestroyGameObject(go);
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroys.Clear(); loadingComponents.Clear();
			exceptionCount = 0;
			LateFrame = null;
		}
	}

	/// <summary>Calls Unity messages (Awake, Update, OnApplicationPause, ...) on scripts by name, as the engine does.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

		static MethodInfo Find(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out var m)) return m;
			for (var t = type; t != null && t != typeof(object) && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
					.OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			return cache[(type, name)] = m;
		}

		public static bool Send(object target, string name, object arg)
		{
			var m = Find(target.GetType(), name);
			if (m == null) return false;
			UnityPlayer.Guard(() => m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }));
			return true;
		}

		public static object Call(object target, string name, object arg)
		{
			var m = Find(target.GetType(), name);
			if (m == null) return null;
			object result = null;
			UnityPlayer.Guard(() => result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }));
			return result;
		}
	}
}
