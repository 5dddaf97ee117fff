// Stand-in for MiniJSON (the Hashtable/ArrayList JSON helper), handing on to Newtonsoft.Json.
using System;
using System.Collections;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class MiniJSON
{
	// Hashtable, ArrayList, strings, bools, numbers; null when it cannot be written.
	public static string jsonEncode(object json)
	{
		try { return JsonConvert.SerializeObject(json); }
		catch (Exception) { return null; }
	}

	// Hashtable, ArrayList, double, string, bool or null; null when the text is not JSON.
	public static object jsonDecode(string json)
	{
		if (json == null) return null;
		try
		{
			var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double };
			var token = JToken.ReadFrom(reader);
			return reader.Read() ? null : Convert(token);
		}
		catch (JsonException) { return null; }
	}

	static object Convert(JToken token)
	{
		switch (token.Type)
		{
			case JTokenType.Object:
				var table = new Hashtable();
				foreach (var property in (JObject)token) table[property.Key] = Convert(property.Value);
				return table;
			case JTokenType.Array:
				var list = new ArrayList();
				foreach (var item in token) list.Add(Convert(item));
				return list;
			case JTokenType.Integer:
			case JTokenType.Float: return (double)token;
			case JTokenType.Boolean: return (bool)token;
			case JTokenType.Null: return null;
			default: return (string)token;
		}
	}
}
