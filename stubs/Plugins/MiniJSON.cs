// Stand-in for Prime31's MiniJSON: JSON text <-> Hashtable / ArrayList / string / double / bool / null.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class MiniJSON
{
	// objects become Hashtable, arrays ArrayList, numbers double; null when the text is not JSON
	public static object JsonDecode(string json)
	{
		if (json == null)
		{
			return null;
		}
		try
		{
			using (JsonDocument pDoc = JsonDocument.Parse(json))
			{
				return Convert(pDoc.RootElement);
			}
		}
		catch (JsonException)
		{
			return null;
		}
	}

	static object Convert(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable pTable = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject())
				{
					pTable[p.Name] = Convert(p.Value);
				}
				return pTable;
			case JsonValueKind.Array:
				ArrayList pList = new ArrayList();
				foreach (JsonElement item in e.EnumerateArray())
				{
					pList.Add(Convert(item));
				}
				return pList;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}

	public static string JsonEncode(object json)
	{
		StringBuilder sb = new StringBuilder();
		Encode(json, sb);
		return sb.ToString();
	}

	static void Encode(object value, StringBuilder sb)
	{
		if (value == null)
		{
			sb.Append("null");
		}
		else if (value is string || value is char || value is Enum)
		{
			EncodeString(value.ToString(), sb);
		}
		else if (value is bool)
		{
			sb.Append((bool)value ? "true" : "false");
		}
		else if (value is IDictionary)
		{
			IDictionary pDict = (IDictionary)value;
			sb.Append('{');
			bool bFirst = true;
			foreach (DictionaryEntry entry in pDict)
			{
				sb.Append(bFirst ? "" : ",");
				bFirst = false;
				EncodeString(entry.Key.ToString(), sb);
				sb.Append(':');
				Encode(entry.Value, sb);
			}
			sb.Append('}');
		}
		else if (value is IEnumerable)
		{
			sb.Append('[');
			bool bFirst = true;
			foreach (object item in (IEnumerable)value)
			{
				sb.Append(bFirst ? "" : ",");
				bFirst = false;
				Encode(item, sb);
			}
			sb.Append(']');
		}
		else if (value is float)
		{
			sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
		}
		else if (value is IConvertible)
		{
			sb.Append(System.Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
		}
		else
		{
			EncodeString(value.ToString(), sb);
		}
	}

	static void EncodeString(string s, StringBuilder sb)
	{
		sb.Append('"');
		foreach (char c in s)
		{
			switch (c)
			{
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				default:
					if (c < ' ' || c > '~')
					{
						sb.Append("\\u").Append(((int)c).ToString("x4"));
					}
					else
					{
						sb.Append(c);
					}
					break;
			}
		}
		sb.Append('"');
	}
}
