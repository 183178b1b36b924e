// Stands in for the JSON encoder shipped with UnityHTTP (global class JSON): encodes dictionaries, lists, arrays,
// strings, numbers, booleans and null. JsonDecode is not called, so it is left out.
using System;
using System.Collections;
using System.Globalization;
using System.Text;

public class JSON
{
	public static string JsonEncode(object json)
	{
		var builder = new StringBuilder();
		SerializeValue(json, builder);
		return builder.ToString();
	}

	static void SerializeValue(object value, StringBuilder builder)
	{
		if (value == null)
			builder.Append("null");
		else if (value is string || value is char)
			SerializeString(value.ToString(), builder);
		else if (value is bool)
			builder.Append((bool)value ? "true" : "false");
		else if (value is IDictionary)
		{
			builder.Append('{');
			bool first = true;
			foreach (DictionaryEntry e in (IDictionary)value)
			{
				if (!first)
					builder.Append(',');
				SerializeString(e.Key.ToString(), builder);
				builder.Append(':');
				SerializeValue(e.Value, builder);
				first = false;
			}
			builder.Append('}');
		}
		else if (value is IList)
		{
			builder.Append('[');
			bool first = true;
			foreach (object item in (IList)value)
			{
				if (!first)
					builder.Append(',');
				SerializeValue(item, builder);
				first = false;
			}
			builder.Append(']');
		}
		else if (value.GetType().IsPrimitive || value is decimal)
			builder.Append(((IConvertible)value).ToString(CultureInfo.InvariantCulture));
		else
			SerializeString(value.ToString(), builder);
	}

	// Printable ASCII stays as is; everything else is escaped, non-ASCII as \uXXXX.
	static void SerializeString(string s, StringBuilder builder)
	{
		builder.Append('"');
		foreach (char c in s)
		{
			switch (c)
			{
				case '"': builder.Append("\\\""); break;
				case '\\': builder.Append("\\\\"); break;
				case '\b': builder.Append("\\b"); break;
				case '\f': builder.Append("\\f"); break;
				case '\n': builder.Append("\\n"); break;
				case '\r': builder.Append("\\r"); break;
				case '\t': builder.Append("\\t"); break;
				default:
					if (c >= 32 && c <= 126)
						builder.Append(c);
					else
						builder.Append("\\u").Append(((int)c).ToString("x4"));
					break;
			}
		}
		builder.Append('"');
	}
}
