// Stand-in for NiceJson's JsonNode (NiceJson): the base of every JSON node, which writes itself
// as JSON text, with the null literal and string escaping that JsonObject uses.
using System;
using System.Text;

namespace NiceJson
{
    [Serializable]
    public abstract class JsonNode
    {
        public const string STRING_LITERAL_NULL = "null";

        public abstract string ToJsonString();

        public override string ToString() => ToJsonString();

        /// <summary>Escapes quotes, backslashes and control characters for a JSON string.</summary>
        public static string EscapeString(string s)
        {
            var result = new StringBuilder();
            foreach (var c in s)
            {
                switch (c)
                {
                    case '"': result.Append("\\\""); break;
                    case '\\': result.Append("\\\\"); break;
                    case '\b': result.Append("\\b"); break;
                    case '\f': result.Append("\\f"); break;
                    case '\n': result.Append("\\n"); break;
                    case '\r': result.Append("\\r"); break;
                    case '\t': result.Append("\\t"); break;
                    default:
                        if (c < ' ') result.Append("\\u").Append(((int)c).ToString("x4"));
                        else result.Append(c);
                        break;
                }
            }
            return result.ToString();
        }
    }
}
