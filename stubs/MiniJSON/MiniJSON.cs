// Stand-in for MiniJSON, the Prime31-style global class (Hashtable based): jsonDecode hands on to Newtonsoft.Json
// and gives objects as Hashtable, arrays as ArrayList, every number as double, strings, bools and null (null too
// when the text is empty or not JSON); jsonEncode writes a Hashtable/IDictionary, ArrayList/IEnumerable, string,
// bool, number or null as JSON text (whole numbers as they are, others in the shortest invariant form, 5.0 as 5;
// an enum or anything else as its ToString() string).
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

public class MiniJSON
{
	public static object jsonDecode(string json)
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

	public static string jsonEncode(object json)
	{
		using (var text = new StringWriter(CultureInfo.InvariantCulture))
		{
			using (var writer = new JsonTextWriter(text))
			{
				WriteValue(writer, json);
			}
			return text.ToString();
		}
	}

	static object ReadValue(JsonReader reader)
	{
		switch (reader.TokenType)
		{
			case JsonToken.StartObject:
				var table = new Hashtable();
				while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
				{
					var key = (string)reader.Value;
					reader.Read();
					table[key] = ReadValue(reader);
				}
				return table;
			case JsonToken.StartArray:
				var list = new ArrayList();
				while (reader.Read() && reader.TokenType != JsonToken.EndArray)
				{
					list.Add(ReadValue(reader));
				}
				return list;
			case JsonToken.Integer:
			case JsonToken.Float:
				return Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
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

	static void WriteValue(JsonWriter writer, object value)
	{
		switch (value)
		{
			case null:
				writer.WriteNull();
				break;
			case string s:
				writer.WriteValue(s);
				break;
			case bool b:
				writer.WriteValue(b);
				break;
			case char c:
				writer.WriteValue(c.ToString());
				break;
			case IDictionary dictionary:
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in dictionary)
				{
					writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
					WriteValue(writer, entry.Value);
				}
				writer.WriteEndObject();
				break;
			case IEnumerable items:
				writer.WriteStartArray();
				foreach (var item in items)
				{
					WriteValue(writer, item);
				}
				writer.WriteEndArray();
				break;
			case Enum e:
				writer.WriteValue(e.ToString());
				break;
			case float f:
				writer.WriteRawValue(f.ToString("R", CultureInfo.InvariantCulture));
				break;
			case double d:
				writer.WriteRawValue(d.ToString("R", CultureInfo.InvariantCulture));
				break;
			case decimal m:
				writer.WriteRawValue(m.ToString(CultureInfo.InvariantCulture));
				break;
			case IConvertible number when IsInteger(number):
				writer.WriteRawValue(Convert.ToString(number, CultureInfo.InvariantCulture));
				break;
			default:
				writer.WriteValue(value.ToString());
				break;
		}
	}

	static bool IsInteger(IConvertible value)
	{
		switch (value.GetTypeCode())
		{
			case TypeCode.SByte:
			case TypeCode.Byte:
			case TypeCode.Int16:
			case TypeCode.UInt16:
			case TypeCode.Int32:
			case TypeCode.UInt32:
			case TypeCode.Int64:
			case TypeCode.UInt64:
				return true;
			default:
				return false;
		}
	}
}
