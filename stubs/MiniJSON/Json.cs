// Stand-in for MiniJSON as shipped in Unity Ads (UnityEngine.Advertisements.MiniJSON.Json): hands the text on to
// System.Text.Json and gives MiniJSON's CLR shapes: objects → Dictionary<string, object>, arrays → List<object>,
// integers → long, other numbers → double, strings, bools, null. Invalid JSON gives null.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Advertisements.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (var document = JsonDocument.Parse(json))
                    return Convert(document.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (var p in e.EnumerateObject())
                        dict[p.Name] = Convert(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    return e.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    return e.TryGetInt64(out var l) ? (object)l : e.GetDouble();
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
