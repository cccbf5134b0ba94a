/*
 * Loads a JSON settings file into a Newtonsoft JObject and grafts optional colon-separated
 * key/value pairs into it. The indexer answers lookups by turning the colon key into a JSONPath
 * query. Strings, integers and floats come back as text; any other token type, or no match, gives
 * an empty string, never null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;

namespace Domain.Shared.Const
{
    public class Configuration : IConfiguration
    {
        public readonly JObject Objs;

        public string this[string key] => GetVal(key);

        /// <summary>
        /// 配置加载
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <param name="valuePairs">在内存中添加配置</param>
        public Configuration(string path, Dictionary<string, string> valuePairs = null)
        {
            using (StreamReader file = File.OpenText(path))
            using (JsonTextReader reader = new JsonTextReader(file))
            {
                // The cast requires the file's root to be a JSON object; an array or scalar root
                // throws InvalidCastException.
                Objs = (JObject)JToken.ReadFrom(reader);
                if (valuePairs != null)
                {
                    foreach (var item in valuePairs)
                    {
                        // JObject.Add throws if a key already exists at its level, so extra pairs
                        // cannot override file values.
                        var parts = item.Key.Split(':');
                        JObject target = Objs;
                        // Walks every segment but the last and creates empty objects as needed:
                        // for "A:B:C" it ensures A and A.B exist, then adds C.
                        for (int i = 0; i < parts.Length - 1; i++)
                        {
                            // If an existing entry is not an object, the cast yields null, and the
                            // following Add meets the occupied key.
                            var child = target[parts[i]] as JObject;
                            if (child == null)
                            {
                                child = new JObject();
                                target.Add(parts[i], child);
                            }
                            target = child;
                        }
                        target.Add(parts[parts.Length - 1], item.Value);
                    }
                }
            }
        }

        private string GetVal(string key)
        {
            var result = string.Empty;
            string evaluationKey = ParseRoutePath(key);
            // Because of the leading "$..", the first segment matches at any depth, not only at
            // the root.
            var token = Objs.SelectToken("$.." + evaluationKey);
            if (token != null)
            {
                if (token.Type == JTokenType.Integer || token.Type == JTokenType.String || token.Type == JTokenType.Float)
                {
                    result = token.Value<object>().ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// Quotes each colon segment in bracket notation: "Warn:AppName" becomes
        /// "['Warn'].['AppName']" once the trailing dot is trimmed.
        /// </summary>
        public string ParseRoutePath(string key)
        {
            var parseKey = string.Empty;
            foreach (var item in key.Split(':'))
            {
                parseKey += $"['{item}'].";
            }
            return parseKey.TrimEnd('.');
        }
    }
}
