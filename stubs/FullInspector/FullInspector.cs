// Stand-in for Full Inspector (namespace FullInspector): the behaviour bases BaseBehavior and
// BaseScriptableObject (plain MonoBehaviour / ScriptableObject: the engine stand-in fills their Unity-serialized
// fields), the serializer helpers, whose JsonNetSerializer hands on to Newtonsoft.Json (public fields and properties,
// [JsonIgnore] honoured, no type names; a collection read from the data replaces the one the constructor made), and InspectedProperty / InspectedMethod,
// the member descriptions src/.../FullInspector2/Attributes/IInspectedMemberFilter.cs names. The other
// FullInspector types the game uses are declared in src/ itself.
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace FullInspector
{
	public class BaseBehavior : MonoBehaviour
	{
		protected virtual void Awake()
		{
		}
	}

	public class BaseScriptableObject : ScriptableObject
	{
	}

	/// <summary>A field or property the inspector shows.</summary>
	public sealed class InspectedProperty
	{
	}

	/// <summary>A method the inspector shows.</summary>
	public sealed class InspectedMethod
	{
	}

	public class JsonNetSerializer
	{
		public string Serialize(Type storageType, object value)
		{
			return JsonConvert.SerializeObject(value, storageType, Formatting.None, null);
		}

		public object Deserialize(Type storageType, string serializedState)
		{
			return JsonConvert.DeserializeObject(serializedState, storageType, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
		}
	}

	public static class SerializationHelpers
	{
		public static string SerializeToContent<T, TSerializer>(T value) where TSerializer : JsonNetSerializer, new()
		{
			return new TSerializer().Serialize(typeof(T), value);
		}

		public static T DeserializeFromContent<T, TSerializer>(string content) where TSerializer : JsonNetSerializer, new()
		{
			var value = new TSerializer().Deserialize(typeof(T), content);
			return value == null ? default(T) : (T)value;
		}
	}
}
