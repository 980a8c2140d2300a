// Stand-in for PlayMaker (HutongGames.PlayMaker): the values an action's fields hold (FsmEvent, FsmBool,
// FsmString), the [ActionCategory] attribute, and how a graph file's plain values become them. An event is known
// by its name; a field left out of the graph keeps its initializer, or is a blank FsmBool (false) / FsmString ("")
// as the PlayMaker editor would have saved it, while an FsmEvent left out stays null (PlayMaker's "None").
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HutongGames.PlayMaker
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActionCategoryAttribute : Attribute
	{
		public ActionCategoryAttribute(string category)
		{
		}
	}

	[Serializable]
	public class FsmEvent
	{
		internal readonly string name;
		internal const string Finished = "FINISHED";

		internal FsmEvent(string name)
		{
			this.name = name;
		}
	}

	[Serializable]
	public class FsmBool
	{
		bool value;
		public bool Value { get => value; set => this.value = value; }

		public static implicit operator FsmBool(bool value) => new FsmBool { value = value };
	}

	[Serializable]
	public class FsmString
	{
		string value = "";
		public string Value { get => value; set => this.value = value ?? ""; }
	}

	/// <summary>Reads a graph's plain values into Fsm fields: "Name" for an FsmEvent, true for an FsmBool, "text" for an FsmString.</summary>
	internal sealed class FsmValueConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType) => objectType == typeof(FsmEvent) || objectType == typeof(FsmBool) || objectType == typeof(FsmString);

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var token = JToken.Load(reader);
			if (objectType == typeof(FsmEvent))
			{
				var name = token.Type == JTokenType.Null ? null : (string)token;
				return string.IsNullOrEmpty(name) ? null : new FsmEvent(name);
			}
			if (objectType == typeof(FsmBool)) return new FsmBool { Value = token.Type != JTokenType.Null && (bool)token };
			return new FsmString { Value = token.Type == JTokenType.Null ? "" : (string)token };
		}

		public override bool CanWrite => false;
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
	}
}
