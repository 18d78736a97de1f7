// Stand-in for SimpleJSON (SimpleJSON.JSON.Parse → JSONNode): hands the text on to System.Text.Json. A node is
// indexed by key; a missing key, a non-object or invalid JSON gives an empty node, whose AsFloat is 0.
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly JsonElement element;
        readonly bool present;

        JSONNode(JsonElement element, bool present)
        {
            this.element = element;
            this.present = present;
        }

        internal static JSONNode Of(JsonElement element) => new JSONNode(element, true);

        internal static readonly JSONNode Empty = new JSONNode(default(JsonElement), false);

        public JSONNode this[string key] =>
            present && element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out var value) ? Of(value) : Empty;

        /// <summary>The number, or a string holding a number; 0 for anything else.</summary>
        public float AsFloat
        {
            get
            {
                if (!present) return 0;
                if (element.ValueKind == JsonValueKind.Number) return element.GetSingle();
                if (element.ValueKind == JsonValueKind.String &&
                    float.TryParse(element.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var f))
                    return f;
                return 0;
            }
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            if (aJSON == null) return JSONNode.Empty;
            try
            {
                using (var document = JsonDocument.Parse(aJSON))
                    return JSONNode.Of(document.RootElement.Clone());
            }
            catch (JsonException)
            {
                return JSONNode.Empty;
            }
        }
    }
}
