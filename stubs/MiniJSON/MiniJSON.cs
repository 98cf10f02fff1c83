// Replacement for the MiniJSON class, outside code that no package registry serves: System.Text.Json
// reads the text, and this gives its values in the types that the project's callers expect.
using System.Collections;
using System.Text.Json;

/// <summary>
/// Objects decode to Hashtable, arrays to ArrayList, whole numbers that fit to int, other numbers to
/// double, and strings, bools and null as they are. Text that is not JSON gives null.
/// </summary>
public class MiniJSON
{
    public static object JsonDecode(string json)
    {
        if (json == null)
            return null;
        try
        {
            using (var doc = JsonDocument.Parse(json))
                return ToObject(doc.RootElement);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static object ToObject(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                var table = new Hashtable();
                foreach (var p in e.EnumerateObject())
                    table[p.Name] = ToObject(p.Value);
                return table;
            case JsonValueKind.Array:
                var list = new ArrayList();
                foreach (var item in e.EnumerateArray())
                    list.Add(ToObject(item));
                return list;
            case JsonValueKind.String:
                return e.GetString();
            case JsonValueKind.Number:
                int whole;
                return e.TryGetInt32(out whole) ? whole : (object)e.GetDouble();
            case JsonValueKind.True:
            case JsonValueKind.False:
                return e.GetBoolean();
            default:
                return null;
        }
    }
}
