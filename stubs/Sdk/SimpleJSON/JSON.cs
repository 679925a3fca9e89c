// Stand-in for the SimpleJSON library (JSON, JSONNode), handed on to Newtonsoft.Json's JToken.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class JSON
{
    public static JSONNode Parse(string aJSON) { return new JSONNode(JToken.Parse(aJSON)); }
}

public class JSONNode
{
    readonly JToken token;

    public JSONNode(JToken token) { this.token = token; }

    // A missing key or index gives an empty node (as SimpleJSON's lazy creator does): Value "" and Count 0.
    public JSONNode this[string aKey]
    {
        get { JObject o = token as JObject; JToken t; return new JSONNode(o != null && o.TryGetValue(aKey, out t) ? t : null); }
    }

    public JSONNode this[int aIndex]
    {
        get
        {
            if (token is JArray a) return new JSONNode(aIndex >= 0 && aIndex < a.Count ? a[aIndex] : null);
            if (token is JObject o) { int i = 0; foreach (KeyValuePair<string, JToken> p in o) if (i++ == aIndex) return new JSONNode(p.Value); }
            return new JSONNode(null);
        }
    }

    public int Count { get { return token is JContainer c ? c.Count : 0; } }

    public string Value
    {
        get
        {
            if (token == null || token.Type == JTokenType.Null) return "";
            if (token.Type == JTokenType.Boolean) return (bool)token ? "true" : "false";
            return token is JValue v ? System.Convert.ToString(v.Value, System.Globalization.CultureInfo.InvariantCulture) : token.ToString(Formatting.None);
        }
    }

    // SimpleJSON's ToString gives the node as JSON text.
    public override string ToString() { return token == null ? "" : token.ToString(Formatting.None); }

    public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }
}
