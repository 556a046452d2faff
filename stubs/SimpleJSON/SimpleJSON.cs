// Small working replacement for the SimpleJSON library, with the members the game calls; the parsing
// is handed on to System.Text.Json. As in the library, a missing key or index gives a node that reads
// as null text and as 0.
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            return JSONNode.From(JsonDocument.Parse(aJSON, options).RootElement);
        }
    }

    public class JSONNode
    {
        private readonly JsonElement? element;

        internal JSONNode(JsonElement? element)
        {
            this.element = element;
        }

        internal static JSONNode From(JsonElement? element)
        {
            return element?.ValueKind == JsonValueKind.Array ? new JSONArray(element) : new JSONNode(element);
        }

        public JSONNode this[string aKey]
        {
            get
            {
                JsonElement child = default(JsonElement);
                bool found = element?.ValueKind == JsonValueKind.Object && element.Value.TryGetProperty(aKey, out child);
                return From(found ? child : (JsonElement?)null);
            }
        }

        public JSONNode this[int aIndex]
        {
            get
            {
                bool found = element?.ValueKind == JsonValueKind.Array && aIndex >= 0 && aIndex < element.Value.GetArrayLength();
                return From(found ? element.Value[aIndex] : (JsonElement?)null);
            }
        }

        public int Count
        {
            get
            {
                switch (element?.ValueKind)
                {
                    case JsonValueKind.Array: return element.Value.GetArrayLength();
                    case JsonValueKind.Object: return element.Value.EnumerateObject().Count();
                    default: return 0;
                }
            }
        }

        /// <summary>A string's text, a number's or literal's JSON text; null when the node is missing.</summary>
        public string Value
        {
            get
            {
                switch (element?.ValueKind)
                {
                    case null: case JsonValueKind.Null: return null;
                    case JsonValueKind.String: return element.Value.GetString();
                    default: return element.Value.GetRawText();
                }
            }
        }

        public double AsDouble
        {
            get
            {
                double number;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : 0;
            }
        }

        public int AsInt { get { return (int)AsDouble; } }
        public float AsFloat { get { return (float)AsDouble; } }

        public static implicit operator string(JSONNode d)
        {
            return d == null ? null : d.Value;
        }

        public static implicit operator int(JSONNode d)
        {
            return d == null ? 0 : d.AsInt;
        }
    }

    public class JSONArray : JSONNode
    {
        internal JSONArray(JsonElement? element) : base(element)
        {
        }
    }
}
