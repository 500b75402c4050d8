/*
 * Parses JSON text with System.Text.Json and rebuilds the tree as plain objects: Deserialize reads
 * the whole text, parses it once and hands the root to Convert, which recurses through objects and
 * arrays. Empty or malformed input yields null instead of an exception.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>Reads JSON text (master files) into Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long, double, bool or null.</summary>
public static class Json
{
	public static object Deserialize(TextReader reader)
	{
		return Deserialize(reader.ReadToEnd());
	}

	public static object Deserialize(string json)
	{
		if (string.IsNullOrEmpty(json)) return null;
		try
		{
			// The document is disposed once Convert returns, so each value is copied into new
			// dictionaries, lists and strings before that.
			using (var doc = System.Text.Json.JsonDocument.Parse(json))
				return Convert(doc.RootElement);
		}
		catch (System.Text.Json.JsonException)
		{
			return null;
		}
	}

	static object Convert(System.Text.Json.JsonElement e)
	{
		switch (e.ValueKind)
		{
			case System.Text.Json.JsonValueKind.Object:
				var map = new Dictionary<string, object>();
				// A repeated key keeps its last value, e.g. {"a":1,"a":2} gives a = 2.
				foreach (var p in e.EnumerateObject()) map[p.Name] = Convert(p.Value);
				return map;
			case System.Text.Json.JsonValueKind.Array:
				var list = new List<object>();
				foreach (var i in e.EnumerateArray()) list.Add(Convert(i));
				return list;
			case System.Text.Json.JsonValueKind.String: return e.GetString();
			// Whole numbers that fit a long stay exact (3 becomes 3L); values such as 1.5 or 1e30
			// become double.
			case System.Text.Json.JsonValueKind.Number: long l; return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
			case System.Text.Json.JsonValueKind.True: return true;
			case System.Text.Json.JsonValueKind.False: return false;
			default: return null;
		}
	}
}
