// Stand-in for the Facebook SDK's Facebook.MiniJSON.Json: JSON text read into Dictionary<string, object>/List<object>, through Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try {
				// Date-like text stays a string, as MiniJSON has no date type; Newtonsoft would
				// otherwise read it as a DateTime.
				var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
				return ToPlain(JToken.ReadFrom(reader));
			} catch (JsonException) {
				return null;
			}
		}

		private static object ToPlain(JToken token)
		{
			switch (token.Type) {
			case JTokenType.Object:
				var dict = new Dictionary<string, object>();
				foreach (var prop in (JObject)token) {
					dict[prop.Key] = ToPlain(prop.Value);
				}
				return dict;
			case JTokenType.Array:
				var list = new List<object>();
				foreach (var item in (JArray)token) {
					list.Add(ToPlain(item));
				}
				return list;
			case JTokenType.Integer:
				return token.Value<long>();
			case JTokenType.Float:
				return token.Value<double>();
			case JTokenType.Null:
				return null;
			default:
				return ((JValue)token).Value is string ? token.Value<string>() : ((JValue)token).Value;
			}
		}
	}
}
