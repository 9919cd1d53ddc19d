// Stand-in for the SimpleJSON library: JSON text parsed (by System.Text.Json) into a tree of nodes
// read by key or index; a missing key or index answers a blank node that equals null.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using (JsonDocument doc = JsonDocument.Parse(text, options))
            {
                return JSONNode.From(doc.RootElement);
            }
        }
    }

    /// <summary>A node. A plain JSONNode is blank: what a missing key or index gives; it equals null.</summary>
    public class JSONNode
    {
        private bool IsBlank => GetType() == typeof(JSONNode);

        public virtual JSONNode this[string key] => new JSONNode();
        public virtual JSONNode this[int index] => new JSONNode();
        public virtual string Value => "";
        public virtual int Count => 0;

        /// <summary>This node as an array; a blank node gives a new empty array, another kind null.</summary>
        public JSONArray AsArray => IsBlank ? new JSONArray() : this as JSONArray;

        public static implicit operator string(JSONNode d) => d is null || d.IsBlank ? null : d.Value;

        public static bool operator ==(JSONNode a, object b)
        {
            if (b is null)
            {
                return a is null || a.IsBlank;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object o) => this == o;
        public override int GetHashCode() => base.GetHashCode();

        internal static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        obj.Add(p.Name, From(p.Value));
                    }
                    return obj;
                case JsonValueKind.Array:
                    var arr = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        arr.Items.Add(From(item));
                    }
                    return arr;
                case JsonValueKind.String:
                    return new JSONData(e.GetString());
                default:
                    return new JSONData(e.GetRawText());
            }
        }
    }

    /// <summary>A string, number, true, false or null; numbers keep their text.</summary>
    public class JSONData : JSONNode
    {
        private readonly string value;

        public JSONData(string value)
        {
            this.value = value;
        }

        public override string Value => value;
    }

    public class JSONArray : JSONNode, IEnumerable
    {
        internal readonly List<JSONNode> Items = new List<JSONNode>();

        public override JSONNode this[int index] => index >= 0 && index < Items.Count ? Items[index] : new JSONNode();
        public override int Count => Items.Count;

        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    /// <summary>An object: members by key, or by index in the text's order.</summary>
    public class JSONClass : JSONNode
    {
        private readonly List<string> keys = new List<string>();
        private readonly Dictionary<string, JSONNode> members = new Dictionary<string, JSONNode>();

        internal void Add(string key, JSONNode node)
        {
            if (!members.ContainsKey(key))
            {
                keys.Add(key);
            }
            members[key] = node;
        }

        public override JSONNode this[string key] => key != null && members.TryGetValue(key, out JSONNode n) ? n : new JSONNode();
        public override JSONNode this[int index] => index >= 0 && index < keys.Count ? members[keys[index]] : new JSONNode();
        public override int Count => keys.Count;
    }
}
