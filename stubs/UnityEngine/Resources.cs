// Stand-in for UnityEngine.Resources and UnityEngine.SceneManagement. Resources are read from the game's Resources
// folder, Lannodex/Resources under Application.dataPath (src/Resources, copied there at build): TextAsset from .json/.txt/.bytes; a ScriptableObject
// or a component filled from <path>.json; a prefab GameObject from a JSON prefab ({"components": [...],
// "children": [...]}); art and sound are blank named placeholders. Scenes are registered by name by the start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
		/// <summary>The folder the resources are read from: Assets/Lannodex/Resources in the Unity project.</summary>
		public static string root = Path.Combine(Application.dataPath, "Lannodex", "Resources");

		static string FindFile(string path, params string[] extensions)
		{
			foreach (var ext in extensions)
			{
				var f = Path.Combine(root, path + ext);
				if (File.Exists(f)) return f;
			}
			return null;
		}

		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path) => Load(path, typeof(Object));
		public static Object Load(string path, Type type)
		{
			if (path == null) return null;
			if (cache.TryGetValue((path, type), out var hit) && hit) return hit;
			var made = Create(path, type);
			if (made != null) cache[(path, type)] = made;
			return made;
		}

		static Object Create(string path, Type type)
		{
			string name = Path.GetFileName(path);
			if (type == typeof(Object))
			{
				// Untyped, a data file is a TextAsset, as in Unity; a prefab description is a GameObject.
				var file = FindFile(path, ".json", ".txt", ".bytes");
				bool prefab = file != null && file.EndsWith(".json") && JToken.Parse(File.ReadAllText(file)) is JObject o && (o["components"] != null || o["children"] != null);
				if (file == null || prefab) return Create(path, typeof(GameObject));
				type = typeof(TextAsset);
			}
			if (type == typeof(TextAsset))
			{
				var file = FindFile(path, ".json", ".txt", ".bytes");
				if (file == null) return null;
				return new TextAsset(File.ReadAllBytes(file)) { name = name };
			}
			var json = FindFile(path, ".json");
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				if (type.IsAbstract) return null;
				var so = (ScriptableObject)Activator.CreateInstance(type, true);
				so.name = name;
				if (json != null) Serializer.Populate(so, JObject.Parse(File.ReadAllText(json)));
				Serializer.FillPlaceholders(so);
				Messages.Send(so, "OnEnable", null);
				return so;
			}
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var data = json != null ? JObject.Parse(File.ReadAllText(json)) : new JObject();
				// A prefab (components and children) is built once; asking for one of its components gives that component.
				if (type != typeof(GameObject) && (data["components"] != null || data["children"] != null))
					return Load<GameObject>(path)?.GetComponent(type);
				if (type.IsAbstract || type.IsInterface) return null;
				return FromJson(data, type, name);
			}
			if (type == typeof(Sprite))
				return Sprite.Create(new Texture2D(64, 64) { name = name }, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
			if (type == typeof(Texture2D) || type == typeof(Texture))
				return new Texture2D(64, 64) { name = name };
			if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
			var asset = (Object)Activator.CreateInstance(type);
			asset.name = name;
			return asset;
		}

		/// <summary>Builds a prefab (an asset GameObject) from its JSON and returns it or its component of the type asked for.</summary>
		internal static Object FromJson(JObject data, Type type, string name)
		{
			GameObject go = null;
			UnityPlayer.CreateAsset(() => { UnityPlayer.Load(() => go = BuildPrefab(data, name, type)); return go; });
			return type == typeof(GameObject) ? go : (Object)go.GetComponent(type);
		}

		[ThreadStatic] static GameObject prefabRoot;
		[ThreadStatic] static List<GameObject> sceneRoots;

		/// <summary>
		/// A reference inside the prefab being read ("#" is its root, "#A/B" the child at that path), or inside the
		/// scene being built ("#A/B" is the child B of the root object A).
		/// </summary>
		internal static Object FindInPrefab(string path, Type type)
		{
			Transform t;
			if (sceneRoots != null)
			{
				var parts = path.Split(new[] { '/' }, 2);
				t = sceneRoots.Find(g => g.name == parts[0])?.transform;
				if (t != null && parts.Length > 1) t = t.Find(parts[1]);
			}
			else t = path == "" ? prefabRoot?.transform : prefabRoot?.transform.Find(path);
			if (t == null) { Debug.LogError("Resources: no object '#" + path + "' in " + (prefabRoot?.name ?? "the scene")); return null; }
			if (type == typeof(GameObject)) return t.gameObject;
			return t.gameObject.GetComponent(type);
		}

		static GameObject BuildPrefab(JObject data, string name, Type type)
		{
			var fields = new List<(Component, JObject)>();
			var go = BuildObject(data, name, type, fields);
			var outer = prefabRoot;
			var outerScene = sceneRoots;
			prefabRoot = go;
			sceneRoots = null;
			try { foreach (var (c, f) in fields) Serializer.Populate(c, f); }
			finally { prefabRoot = outer; sceneRoots = outerScene; }
			foreach (var c in go.GetComponentsInChildren<Component>(true)) Serializer.FillPlaceholders(c);
			return go;
		}

		/// <summary>
		/// Builds scene objects from a scene description ({"objects": [ ...objects as in a prefab... ]}): the objects
		/// are made, their fields set ("#Root/Child" references point at them), placeholders given, then they wake.
		/// </summary>
		public static void BuildScene(JObject scene)
		{
			UnityPlayer.Load(() =>
			{
				var fields = new List<(Component, JObject)>();
				var roots = new List<GameObject>();
				foreach (JObject o in (JArray)scene["objects"])
				{
					roots.Add(o["prefab"] != null ? PrefabInstance(o) : BuildObject(o, "object", typeof(GameObject), fields));
				}
				sceneRoots = roots;
				try { foreach (var (c, f) in fields) Serializer.Populate(c, f); }
				finally { sceneRoots = null; }
			});
		}

		static GameObject BuildObject(JObject data, string name, Type type, List<(Component, JObject)> fields)
		{
			var go = new GameObject((string)data["name"] ?? name);
			if (data["layer"] != null) go.layer = (int)data["layer"];
			if (data["tag"] != null) go.tag = (string)data["tag"];
			if (data["active"] != null) go.activeFlag = (bool)data["active"];
			if (data["position"] is JArray p) go.transform.localPosition = new Vector3((float)p[0], (float)p[1], p.Count > 2 ? (float)p[2] : 0f);
			if (data["scale"] is JArray s) go.transform.localScale = new Vector3((float)s[0], (float)s[1], s.Count > 2 ? (float)s[2] : 1f);
			if (data["size"] is JArray size) ((RectTransform)go.transform).sizeDelta = new Vector2((float)size[0], (float)size[1]);
			if (data["components"] is JArray comps)
			{
				foreach (JObject c in comps)
				{
					var ct = FindType((string)c["type"]);
					if (ct == null) { Debug.LogError("Resources: unknown component type " + c["type"] + " in " + name); continue; }
					var comp = go.AddComponent(ct);
					if (c["fields"] is JObject f) fields.Add((comp, f));
				}
			}
			else if (type != typeof(GameObject))
			{
				fields.Add((go.AddComponent(type), data));
			}
			if (data["children"] is JArray children)
				foreach (JObject child in children)
					(child["prefab"] != null ? PrefabInstance(child) : BuildObject(child, "child", typeof(GameObject), fields)).transform.SetParent(go.transform, false);
			return go;
		}

		/// <summary>An instance of a prefab placed in a scene ({"name", "prefab": "Resources/path"}), at the root or as a child.</summary>
		static GameObject PrefabInstance(JObject o)
		{
			var prefab = Load<GameObject>((string)o["prefab"]);
			var copy = Object.Instantiate(prefab);
			copy.name = (string)o["name"] ?? prefab.name;
			return copy;
		}

		public static Type FindType(string name)
		{
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
			{
				var t = a.GetType(name);
				if (t != null) return t;
			}
			return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
				.FirstOrDefault(t => t.Name == name);
		}

		/// <summary>The asset of that type stored under the type's own name (one file anywhere in Resources), or null.</summary>
		internal static Object FindNamedAfter(Type type)
		{
			if (!Directory.Exists(root)) return null;
			var files = Directory.GetFiles(root, type.Name + ".json", SearchOption.AllDirectories);
			if (files.Length != 1) return null;
			var path = Path.GetRelativePath(root, files[0]);
			return Load(path.Substring(0, path.Length - 5).Replace('\\', '/'), type);
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
		public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
		public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest { asset = Load(path, type) };
		public static T[] LoadAll<T>(string path) where T : Object
		{
			var dir = Path.Combine(root, path);
			if (!Directory.Exists(dir)) return new T[0];
			return Directory.GetFiles(dir).Select(f => Path.GetFileNameWithoutExtension(f)).Distinct()
				.Select(f => Load<T>(path + "/" + f)).Where(x => x != null).ToArray();
		}
		/// <summary>Forgets the asset, so that the next Load reads its file again.</summary>
		public static void UnloadAsset(Object asset)
		{
			foreach (var key in cache.Where(kv => ReferenceEquals(kv.Value, asset)).Select(kv => kv.Key).ToArray()) cache.Remove(key);
		}
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
	}

}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal static readonly Scene dontDestroyOnLoad = new Scene { name = "DontDestroyOnLoad", buildIndex = -1 };
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
		public bool isLoaded => name != null;
		public bool IsValid() => name != null;
		public string path => "Assets/Scenes/" + name + ".unity";
		public static bool operator ==(Scene a, Scene b) => a.name == b.name;
		public static bool operator !=(Scene a, Scene b) => a.name != b.name;
		public override bool Equals(object o) => o is Scene s && s == this;
		public override int GetHashCode() => name?.GetHashCode() ?? 0;
	}

	/// <summary>Scenes are builders registered by name (the start does it); loading one destroys the old scene's objects.</summary>
	public static class SceneManager
	{
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly List<string> order = new List<string>();
		static readonly List<(string name, AsyncOperation op)> pending = new List<(string, AsyncOperation)>();
		internal static Scene activeScene = new Scene { name = "", buildIndex = -1 };
		public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;
		public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;

		public static void Register(string name, Action build)
		{
			if (!builders.ContainsKey(name)) order.Add(name);
			builders[name] = build;
		}
		public static IEnumerable<string> registeredScenes => order;
		public static int sceneCount => 1;
		public static int sceneCountInBuildSettings => order.Count;
		public static Scene GetActiveScene() => activeScene;
		public static Scene GetSceneByName(string name) => name == activeScene.name ? activeScene : default;

		public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
		public static void LoadScene(int index) => LoadScene(order[index]);
		public static void LoadScene(string name, LoadSceneMode mode) => pending.Add((name, null));
		public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(name, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(int index) => LoadSceneAsync(order[index]);
		public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			bool loaded = false;
			op.doneWhen = () => loaded;
			op.onActivate = () => loaded = true;
			pending.Add((name, op));
			return op;
		}

		/// <summary>Loads the scene now (the start's first scene).</summary>
		public static void LoadSceneNow(string name)
		{
			if (!builders.TryGetValue(name, out var build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			var old = activeScene;
			UnityPlayer.UnloadScene();
			if (old.name != "") sceneUnloaded?.Invoke(old);
			activeScene = new Scene { name = name, buildIndex = order.IndexOf(name) };
			Time.levelLoadTime = Time.time;
			UnityPlayer.Load(build);
			activeSceneChanged?.Invoke(old, activeScene);
			sceneLoaded?.Invoke(activeScene, LoadSceneMode.Single);
		}

		internal static void ProcessPendingLoads()
		{
			foreach (var p in pending.ToArray())
			{
				if (p.op != null && !p.op.allowSceneActivation) continue;
				pending.Remove(p);
				LoadSceneNow(p.name);
				p.op?.onActivate();
				p.op?.RaiseCompleted();
			}
		}
	}
}
