// Stand-ins for small plug-ins: NPBinding's network check (connected unless a test says not),
// ShareBunch's native share sheet (logged), and SimpleJSON's parser and array (handed on to System.Text.Json).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public static class NPBinding
{
    public static readonly NetworkConnectivityState NetworkConnectivity = new NetworkConnectivityState();
}

public class NetworkConnectivityState
{
    /// <summary>The game's server is on this machine, so it is reachable; a test may clear it to play a phone offline.</summary>
    public bool IsConnected = true;
}

public class ShareBunch
{
    static readonly ShareBunch instance = new ShareBunch();
    public static ShareBunch GetInstance() => instance;
    public void ShareText(string text) => UnityEngine.Debug.Log("Share: " + text);
}

namespace SimpleJSON
{
    public class JSONNode
    {
        public string Value;
        public JSONNode(string value = null) { Value = value; }
        public static implicit operator JSONNode(string value) => new JSONNode(value);
        public override string ToString() => JsonSerializer.Serialize(Value);

        public static JSONNode Parse(string json)
        {
            using JsonDocument doc = JsonDocument.Parse(json);
            return From(doc.RootElement);
        }

        static JSONNode From(JsonElement e)
        {
            if (e.ValueKind == JsonValueKind.Array)
            {
                var array = new JSONArray();
                foreach (JsonElement item in e.EnumerateArray()) array.Add(From(item));
                return array;
            }
            if (e.ValueKind == JsonValueKind.Object)
            {
                var obj = new JSONObject();
                foreach (JsonProperty p in e.EnumerateObject()) obj.items[p.Name] = From(p.Value);
                return obj;
            }
            return new JSONNode(e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText());
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> items = new List<JSONNode>();
        /// <summary>An array keeps no keys: the item is appended, as in SimpleJSON.</summary>
        public void Add(string key, JSONNode item) => items.Add(item);
        public void Add(JSONNode item) => items.Add(item);
        public override string ToString() => "[" + string.Join(",", items.Select(i => i.ToString())) + "]";
    }

    public class JSONObject : JSONNode
    {
        internal readonly Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();
        public override string ToString() => "{" + string.Join(",", items.Select(p => JsonSerializer.Serialize(p.Key) + ":" + p.Value)) + "}";
    }
}
