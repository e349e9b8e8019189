// A small working replacement for the JSONObject plug-in, written from its callers: parsing is
// handed to System.Text.Json, and only the members that the game calls are here.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

public class JSONObject
{
    private Dictionary<string, JSONObject> fields;
    public string str;
    public float n;
    public bool IsNumber;

    public JSONObject()
    {
        fields = new Dictionary<string, JSONObject>();
    }

    public JSONObject(Dictionary<string, string> values) : this()
    {
        foreach (KeyValuePair<string, string> pair in values)
            AddField(pair.Key, pair.Value);
    }

    /// <summary>Parses the first JSON value of the text and ignores what follows, such as the server's '^'.</summary>
    public JSONObject(string text) : this(read(text))
    {
    }

    private JSONObject(JsonElement element)
    {
        if (element.ValueKind == JsonValueKind.Object)
            fields = element.EnumerateObject().ToDictionary(p => p.Name, p => new JSONObject(p.Value));
        else if (IsNumber = element.ValueKind == JsonValueKind.Number)
            n = element.GetSingle();
        else
            str = element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
    }

    private static JsonElement read(string text)
    {
        Utf8JsonReader reader = new Utf8JsonReader(Encoding.UTF8.GetBytes(text), new JsonReaderOptions { AllowMultipleValues = true });
        return JsonElement.ParseValue(ref reader);
    }

    public void AddField(string name, int value)
    {
        fields[name] = new JSONObject { fields = null, IsNumber = true, n = value };
    }

    public void AddField(string name, string value)
    {
        fields[name] = new JSONObject { fields = null, str = value };
    }

    public JSONObject GetField(string name)
    {
        JSONObject value = null;
        if (fields != null) fields.TryGetValue(name, out value);
        return value;
    }

    public bool HasField(string name)
    {
        return GetField(name) != null;
    }

    /// <summary>A string value gives its text in quotes as it is, unescaped.</summary>
    public override string ToString()
    {
        if (fields != null)
            return "{" + string.Join(",", fields.Select(p => "\"" + p.Key + "\":" + p.Value)) + "}";
        return IsNumber ? n.ToString(CultureInfo.InvariantCulture) : "\"" + str + "\"";
    }
}
