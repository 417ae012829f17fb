/*
 * JSON object node that wraps a string-keyed dictionary of child nodes and serialises it to
 * compact JSON text. The collection members pass straight through to the dictionary, so its rules
 * apply: Add throws on a duplicate key and the indexer getter throws on a missing one, while the
 * setter adds or replaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace NiceJson
{
    [Serializable]
    public class JsonObject : JsonNode, IEnumerable
    {
        public Dictionary<string, JsonNode>.KeyCollection Keys => m_dictionary.Keys;

        public Dictionary<string, JsonNode>.ValueCollection Values => m_dictionary.Values;

        public JsonNode this[string key]
        {
            get
            {
                return m_dictionary[key];
            }

            set
            {
                m_dictionary[key] = value;
            }
        }

        public void Add(string key, JsonNode value)
        {
            m_dictionary.Add(key, value);
        }

        public bool Remove(string key)
        {
            return m_dictionary.Remove(key);
        }

        public bool ContainsKey(string key)
        {
            return m_dictionary.ContainsKey(key);
        }

        public bool ContainsValue(JsonNode value)
        {
            return m_dictionary.ContainsValue(value);
        }

        public void Clear()
        {
            m_dictionary.Clear();
        }

        public int Count
        {
            get
            {
                return m_dictionary.Count;
            }
        }

        /// <summary>
        /// Yields boxed KeyValuePair&lt;string, JsonNode&gt; items in the dictionary's enumeration
        /// order.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            foreach (KeyValuePair<string, JsonNode> kv in m_dictionary)
            {
                yield return kv;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override String ToJsonString()
        {
            if (m_dictionary == null)
            {
                return STRING_LITERAL_NULL;
            }

            StringBuilder result = new StringBuilder();

            result.Append('{');
            // Key order follows dictionary enumeration. Each value is serialised recursively, and
            // null children are written as the null literal.
            foreach (string key in m_dictionary.Keys)
            {
                result.Append('"');
                result.Append(NiceJson.JsonNode.EscapeString(key));
                result.Append('"');
                result.Append(':');

                if (m_dictionary[key] != null)
                {
                    result.Append(m_dictionary[key].ToJsonString());
                }
                else
                {
                    result.Append(JsonNode.STRING_LITERAL_NULL);
                }

                result.Append(',');
            }

            // Strips the comma after the last pair. For an empty object the last character is '{',
            // so the result is "{}"; key a with a child that writes 1 gives {"a":1}.
            if (result[result.Length - 1] == ',')
            {
                result.Remove(result.Length - 1, 1);
            }

            result.Append('}');

            return result.ToString();
        }

        // Members
        Dictionary<string, JsonNode> m_dictionary = new Dictionary<string, JsonNode>();
    }
}
