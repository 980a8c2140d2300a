// Stand-in for MiniJSON, the Prime31-style global class (Hashtable based): jsonDecode reads as the Facebook stand-in's Json
// and gives objects as Hashtable, arrays as ArrayList, every number as double, strings, bools and null (null too
// when the text is empty or not JSON); jsonEncode writes a Hashtable/IDictionary, ArrayList/IEnumerable, string,
// bool, number or null as JSON text (whole numbers as they are, others in the shortest invariant form, 5.0 as 5;
// an enum or anything else as its ToString() string).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

public class MiniJSON
{
	public static object jsonDecode(string json)
	{
		return ToHashtables(Facebook.MiniJSON.Json.Deserialize(json));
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

	/// <summary>The Facebook stand-in's reading (dictionaries, lists, long or double) as this class gives it.</summary>
	static object ToHashtables(object value)
	{
		switch (value)
		{
			case Dictionary<string, object> obj:
				var table = new Hashtable();
				foreach (var entry in obj)
				{
					table[entry.Key] = ToHashtables(entry.Value);
				}
				return table;
			case List<object> items:
				var list = new ArrayList();
				foreach (var item in items)
				{
					list.Add(ToHashtables(item));
				}
				return list;
			case long number:
				return (double)number;
			default:
				return value;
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
