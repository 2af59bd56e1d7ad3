// Reads one JSON object (text or an already decoded Hashtable) through MiniJSON: typed getters by key,
// nested objects and arrays come back as their JSON text from GetString.
using System;
using System.Collections;
using System.Globalization;

public class JsonObjectHelper
{
	private Hashtable m_Data;

	public JsonObjectHelper(string json)
	{
		if (!string.IsNullOrEmpty(json))
		{
			// Text that does not decode to an object, such as a top-level array, leaves m_Data
			// null, and every getter then gives its empty result (0, null or false).
			m_Data = MiniJSON.JsonDecode(json) as Hashtable;
		}
	}

	public JsonObjectHelper(object json)
	{
		if (json is string)
		{
			m_Data = MiniJSON.JsonDecode((string)json) as Hashtable;
		}
		else
		{
			// A value that is neither text nor a Hashtable also leaves m_Data null.
			m_Data = json as Hashtable;
		}
	}

	public bool IsInitialized()
	{
		return m_Data != null;
	}

	protected object Get(string key)
	{
		return (m_Data != null && m_Data.ContainsKey(key)) ? m_Data[key] : null;
	}

	public bool IsNull(string key)
	{
		return Get(key) == null;
	}

	public int GetInt(string key)
	{
		object value = Get(key);
		if (value == null)
		{
			return 0;
		}
		if (value is string)
		{
			double dValue;
			// Numeric text is parsed as a double and cut toward zero, so "3.9" gives 3 and "abc"
			// gives 0.
			return double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue) ? (int)dValue : 0;
		}
		if (value is bool)
		{
			return (bool)value ? 1 : 0;
		}
		// Numbers go through double and are cut the same way: a decoded 7.5 gives 7.
		return (int)Convert.ToDouble(value, CultureInfo.InvariantCulture);
	}

	public string GetString(string key)
	{
		object value = Get(key);
		if (value == null || value is string)
		{
			return (string)value;
		}
		if (value is Hashtable || value is ArrayList)
		{
			return MiniJSON.JsonEncode(value);
		}
		if (value is bool)
		{
			return (bool)value ? "true" : "false";
		}
		return Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	public bool GetBool(string key)
	{
		object value = Get(key);
		if (value is bool)
		{
			return (bool)value;
		}
		if (value is string)
		{
			// Text counts as true only for "true" in any case or exactly "1", so "yes" and "2"
			// give false.
			return ((string)value).ToLower() == "true" || (string)value == "1";
		}
		return value != null && Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
	}

	public ArrayList ToArray(string key)
	{
		object value = Get(key);
		if (value is string)
		{
			// An array sent as JSON text is decoded here, so both [1,2] and "[1,2]" give a list.
			value = MiniJSON.JsonDecode((string)value);
		}
		return value as ArrayList;
	}

	public Hashtable ToHashtable()
	{
		return m_Data;
	}
}
