// Stand-in for the identity SDK's JSON reader: parsing is handed on to System.Text.Json.
using System.Text.Json;

public static class JSonParser
{
	public static JsonObject Parse(string json)
	{
		return new JsonObject(JsonSerializer.Deserialize<JsonElement>(json));
	}
}

// Any JSON node; a missing key (or a key asked of a non-object) gives null.
public class JsonValue
{
	private readonly JsonElement element;

	internal JsonValue(JsonElement element)
	{
		this.element = element;
	}

	public JsonValue this[string key]
	{
		get
		{
			JsonElement child;
			if (element.ValueKind != JsonValueKind.Object || !element.TryGetProperty(key, out child))
				return null;
			return child.ValueKind == JsonValueKind.Object ? new JsonObject(child) : new JsonValue(child);
		}
	}

	// A string comes back bare (without quotes), anything else as its JSON text.
	public string GetRaw()
	{
		return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
	}

	public bool GetAsBool(out bool value)
	{
		value = element.ValueKind == JsonValueKind.True;
		return value || element.ValueKind == JsonValueKind.False;
	}
}

public class JsonObject : JsonValue
{
	internal JsonObject(JsonElement element) : base(element) { }
}
