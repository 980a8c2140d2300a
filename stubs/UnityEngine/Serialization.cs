// Stand-in for Unity's serializer: which fields are serialized, Instantiate's deep copy (references inside
// the copy point at the copy), the blank placeholders that stand for what scenes and prefabs would have set,
// and filling objects from JSON (Resources).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class Serializer
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly engine = typeof(Object).Assembly;

		/// <summary>The fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
		public static FieldInfo[] SerializedFields(Type type)
		{
			if (fieldCache.TryGetValue(type, out var f)) return f;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
				foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!fi.IsInitOnly && !fi.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(fi.FieldType) &&
						(fi.IsPublic || fi.IsDefined(typeof(SerializeField), false)) && Serializable(fi.FieldType))
						list.Add(fi);
			return fieldCache[type] = list.ToArray();
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			// Dictionaries are kept too, as Full Inspector (the game's serializer for its behaviours) keeps them.
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return t.GetGenericArguments().All(Serializable);
			return t.IsClass && !t.IsAbstract && t.IsSerializable && !t.IsGenericTypeDefinition && !typeof(IDictionary).IsAssignableFrom(t);
		}

		// ---------------- Instantiate ----------------

		internal static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldPositionStays)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceGo == null)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<object, object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = null;
			UnityPlayer.Load(() =>
			{
				clone = CloneHierarchy(sourceGo, map);
				foreach (var pair in map.ToArray())
					if (pair.Key is Component src && !(src is Transform)) CopyFields(src, pair.Value, map);
				clone.name = sourceGo.name + "(Clone)";
				var t = clone.transform;
				if (parent != null) t.SetParent(parent, false);
				if (position.HasValue) t.position = position.Value;
				if (rotation.HasValue) t.rotation = rotation.Value;
				if (parent != null && worldPositionStays && !position.HasValue)
				{
					t.position = sourceGo.transform.position;
					t.rotation = sourceGo.transform.rotation;
				}
			}, fill: false);
			return original is GameObject ? clone : (Object)map[original];
		}

		static GameObject CloneHierarchy(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, false) { layer = src.layer, tag = src.tag, activeFlag = src.activeFlag };
			map[src] = go;
			var st = (RectTransform)src.transform;
			var dt = (RectTransform)go.transform;
			map[st] = dt;
			dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
			dt.sizeDelta = st.sizeDelta; dt.anchorMin = st.anchorMin; dt.anchorMax = st.anchorMax; dt.pivot = st.pivot;
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.owner = go;
				go.components.Add(copy);
				map[c] = copy;
				UnityPlayer.ComponentAdded(copy);
			}
			foreach (var child in src.transform.children)
			{
				if (child.destroyed) continue;
				var cg = CloneHierarchy(child.gameObject, map);
				cg.transform.parentTransform = dt;
				dt.children.Add(cg.transform);
			}
			return go;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (var f in SerializedFields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, 0));
		}

		static object CopyValue(object value, Type declared, Dictionary<object, object> map, int depth)
		{
			if (value == null) return null;
			if (value is Object uo) return map.TryGetValue(uo, out var mapped) ? mapped : uo;
			var t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string) return value;
			if (t.IsValueType)
			{
				if (t.Namespace == "UnityEngine" || depth > 7) return value;
				object boxed = value;
				foreach (var f in SerializedFields(t)) f.SetValue(boxed, CopyValue(f.GetValue(value), f.FieldType, map, depth + 1));
				return boxed;
			}
			if (depth > 7) return null;
			if (value is Array arr)
			{
				var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), t.GetElementType(), map, depth + 1), i);
				return copy;
			}
			if (value is IDictionary dict && t.IsGenericType)
			{
				var copy = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in dict) copy[CopyValue(e.Key, null, map, depth + 1)] = CopyValue(e.Value, null, map, depth + 1);
				return copy;
			}
			if (value is IList list && t.IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(t);
				foreach (var item in list) copy.Add(CopyValue(item, t.GetGenericArguments()[0], map, depth + 1));
				return copy;
			}
			if (t.IsSerializable)
			{
				var copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				foreach (var f in SerializedFields(t)) f.SetValue(copy, CopyValue(f.GetValue(value), f.FieldType, map, depth + 1));
				return copy;
			}
			return value;
		}

		// ---------------- placeholders ----------------

		/// <summary>
		/// Gives each serialized field that the scene or prefab would have set, and that is still empty, a blank
		/// placeholder, as a scene built in the editor would hold one: a GameObject, Transform or engine component
		/// becomes an active child object named after the field; a game script becomes an inactive child carrying
		/// that script (its own fields filled the same way, to a small depth); an asset is blank; lists and arrays
		/// are empty; serializable objects are new. In a ScriptableObject, objects are blank assets. Only the
		/// game's own scripts are filled. A ScriptableObject field gets the game's asset of that type when Resources
		/// holds exactly one file named after the type (its database), as the scene would have set it.
		/// </summary>
		public static void FillPlaceholders(object target) => Fill(target, 0);

		static void Fill(object target, int depth)
		{
			if (target == null || target.GetType().Assembly == engine) return;
			var owner = (target as Component)?.gameObject;
			foreach (var f in SerializedFields(target.GetType()))
			{
				var v = f.GetValue(target);
				if (v is Object uo && uo) continue;
				if (v != null && !(v is Object))
				{
					// A value the code or the data already gave stays; a serializable object gets its own empty fields filled.
					if (depth <= 4 && !(v is string) && !(v is IEnumerable) && !f.FieldType.IsValueType) Fill(v, depth + 1);
					continue;
				}
				var made = Placeholder(f.FieldType, f.Name, owner, depth);
				if (made != null) f.SetValue(target, made);
			}
		}

		static GameObject Child(GameObject owner, string name, bool active)
		{
			var go = owner != null ? new GameObject(name, owner.isAsset) : UnityPlayer.CreateAsset(() => new GameObject(name));
			go.activeFlag = active;
			if (owner != null) go.transform.SetParent(owner.transform, false);
			return go;
		}

		static object Placeholder(Type t, string name, GameObject owner, int depth)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>))) return Activator.CreateInstance(t);
			if (t == typeof(GameObject)) return Child(owner, name, true);
			if (typeof(Transform).IsAssignableFrom(t)) return Child(owner, name, true).transform;
			if (t.IsAbstract || t.IsInterface || t.ContainsGenericParameters) return null;
			if (typeof(Component).IsAssignableFrom(t))
			{
				if (depth >= 4) return null;
				bool engineComponent = t.Assembly == engine;
				var go = Child(owner, name, engineComponent);
				var c = go.AddComponent(t);
				Fill(c, depth + 1);
				return c;
			}
			if (typeof(ScriptableObject).IsAssignableFrom(t))
			{
				// The game's one asset of that type (a database), when Resources holds one named after the type.
				var shared = Resources.FindNamedAfter(t);
				if (shared != null) return shared;
				if (depth >= 4) return null;
				var so = (ScriptableObject)Activator.CreateInstance(t, true);
				so.name = name;
				Fill(so, depth + 1);
				return so;
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (ctor == null) return null;
				var asset = (Object)ctor.Invoke(null);
				asset.name = name;
				return asset;
			}
			if (t.IsClass && t.IsSerializable && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				if (depth > 4) return null;
				var o = Activator.CreateInstance(t, true);
				Fill(o, depth + 1);
				return o;
			}
			return null;
		}

		// ---------------- JSON ----------------

		/// <summary>Reads Unity-style data: serialized fields by name; a string where an object reference goes is a Resources path.</summary>
		public static readonly JsonSerializerSettings Json = new JsonSerializerSettings
		{
			ContractResolver = new UnityContractResolver(),
			Converters = { new ResourceReferenceConverter() },
			ObjectCreationHandling = ObjectCreationHandling.Replace,
		};

		public static void Populate(object target, JObject data)
		{
			using (var reader = data.CreateReader())
				JsonSerializer.Create(Json).Populate(reader, target);
		}

		class UnityContractResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				if (objectType.Namespace?.StartsWith("System") == true)
					return base.GetSerializableMembers(objectType);
				return SerializedFields(objectType).Cast<MemberInfo>().ToList();
			}
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var p = base.CreateProperty(member, memberSerialization);
				p.Readable = p.Writable = true;
				return p;
			}
		}

		class ResourceReferenceConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);
			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null) return null;
				if (reader.TokenType == JsonToken.String)
				{
					var path = (string)reader.Value;
					return path.StartsWith("#") ? Resources.FindInPrefab(path.Substring(1), objectType) : Resources.Load(path, objectType);
				}
				var obj = JObject.Load(reader);
				if (typeof(ScriptableObject).IsAssignableFrom(objectType))
				{
					var so = (ScriptableObject)Activator.CreateInstance(objectType, true);
					Populate(so, obj);
					return so;
				}
				return Resources.FromJson(obj, objectType, "");
			}
			public override bool CanWrite => false;
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
		}
	}
}
