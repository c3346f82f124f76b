// Stand-in for the MiniJSON class of the Amazon plugins: JSON text to Hashtable/ArrayList and back, done by
// System.Text.Json.
using System.Collections;
using System.Text.Json;

namespace AmazonCommon
{
	/// <summary>
	/// Turns JSON text into Hashtable, ArrayList, string, double and bool values by walking a
	/// System.Text.Json document; encoding uses JsonSerializer.
	/// </summary>
	public class MiniJSON
	{
		public static object jsonDecode(string json)
		{
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
					return FromElement(document.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string jsonEncode(object json)
		{
			return JsonSerializer.Serialize(json);
		}

		static object FromElement(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					Hashtable table = new Hashtable();
					foreach (JsonProperty property in element.EnumerateObject())
						table[property.Name] = FromElement(property.Value);
					return table;
				case JsonValueKind.Array:
					ArrayList list = new ArrayList();
					foreach (JsonElement item in element.EnumerateArray())
						list.Add(FromElement(item));
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					return element.GetDouble();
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
