// Stand-in for the Facebook Unity SDK's Facebook.MiniJSON.Json: Deserialize hands on to Newtonsoft.Json and gives
// objects as Dictionary<string, object>, arrays as List<object>, whole numbers as long, other numbers as double,
// strings, bools and null; null when the text is empty or not JSON.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}
			try
			{
				using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
				{
					if (!reader.Read())
					{
						return null;
					}
					var value = ReadValue(reader);
					return reader.Read() ? null : value;
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object ReadValue(JsonReader reader)
		{
			switch (reader.TokenType)
			{
				case JsonToken.StartObject:
					var obj = new Dictionary<string, object>();
					while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
					{
						var key = (string)reader.Value;
						reader.Read();
						obj[key] = ReadValue(reader);
					}
					return obj;
				case JsonToken.StartArray:
					var list = new List<object>();
					while (reader.Read() && reader.TokenType != JsonToken.EndArray)
					{
						list.Add(ReadValue(reader));
					}
					return list;
				case JsonToken.Integer:
					return reader.Value is long l ? l : (object)System.Convert.ToDouble(reader.Value);
				case JsonToken.Float:
					return System.Convert.ToDouble(reader.Value);
				case JsonToken.String:
				case JsonToken.Boolean:
					return reader.Value;
				case JsonToken.Null:
				case JsonToken.Undefined:
					return null;
				default:
					throw new JsonReaderException("Unexpected token " + reader.TokenType);
			}
		}
	}
}
