// Stands in for MiniJSON (Json.Deserialize): parses with System.Text.Json into
// Dictionary<string,object> / List<object> / string / long / double / bool / null;
// null when the text is not valid JSON.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize (string json)
		{
			try {
				// A null string throws ArgumentNullException from JsonDocument.Parse, which the
				// catch below does not take, unlike MiniJSON, which returns null for null.
				using (var document = JsonDocument.Parse (json)) {
					return ToObject (document.RootElement);
				}
			} catch (JsonException) {
				return null;
			}
		}

		static object ToObject (JsonElement element)
		{
			switch (element.ValueKind) {
			case JsonValueKind.Object:
				var table = new Dictionary<string, object> ();
				foreach (var property in element.EnumerateObject ()) {
					table[property.Name] = ToObject (property.Value);
				}
				return table;
			case JsonValueKind.Array:
				var list = new List<object> ();
				foreach (var item in element.EnumerateArray ()) {
					list.Add (ToObject (item));
				}
				return list;
			case JsonValueKind.String:
				return element.GetString ();
			case JsonValueKind.Number:
				long integer;
				if (element.TryGetInt64 (out integer)) {
					return integer;
				}
				return element.GetDouble ();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}
	}
}
