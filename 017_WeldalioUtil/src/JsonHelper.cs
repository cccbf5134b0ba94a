using System;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Weldalio.Util
{
    /// <summary>
    /// JSON reading and writing for settings files and replies: System.Text.Json for typed
    /// objects, Newtonsoft for the loose JObject / JArray trees. Text that does not parse is
    /// logged and gives null (or false), never an exception.
    /// </summary>
    public static class JsonHelper
    {
        public static T DeserializeObjectByString<T>(string json, JsonSerializerOptions options = null)
        {
            T result = default(T);
            DeserializeObject(json, ref result, options: options);
            return result;
        }

        /// <summary>
        /// As above; with logError false, text that does not parse gives default(T) without a log line.
        /// </summary>
        public static T DeserializeObjectByString<T>(string json, bool logError)
        {
            if (logError || string.IsNullOrWhiteSpace(json))
            {
                return DeserializeObjectByString<T>(json);
            }
            try
            {
                return System.Text.Json.JsonSerializer.Deserialize<T>(json);
            }
            catch (Exception ex) when (ex is System.Text.Json.JsonException || ex is NotSupportedException)
            {
                return default(T);
            }
        }

        /// <summary>
        /// Fills obj and returns true; on failure obj is left as it was, and the widget, business
        /// and message given name the failure in the log.
        /// </summary>
        public static bool DeserializeObject<T>(string strJson, ref T obj, string widgetName = "", string business = "", string message = "", JsonSerializerOptions options = null)
        {
            if (string.IsNullOrWhiteSpace(strJson))
            {
                return false;
            }
            try
            {
                obj = System.Text.Json.JsonSerializer.Deserialize<T>(strJson, options);
                return true;
            }
            catch (Exception ex) when (ex is System.Text.Json.JsonException || ex is NotSupportedException)
            {
                LogHelper.Quote.LogError($"JsonHelper.DeserializeObject<{typeof(T).Name}> {widgetName} {business} {message}: {ex.Message}");
                return false;
            }
        }

        public static string SerializeObjectByModel(object t)
        {
            return System.Text.Json.JsonSerializer.Serialize(t);
        }

        /// <summary>
        /// Like SerializeObjectByModel, but leaves non-ASCII text and HTML characters as they are.
        /// </summary>
        public static string SerializeUnescaped(object value)
        {
            return System.Text.Json.JsonSerializer.Serialize(value, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        }

        public static void SaveJsonFile<T>(T obj, string filePath) where T : new()
        {
            string folder = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(filePath, System.Text.Json.JsonSerializer.Serialize(obj, new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        }

        /// <summary>
        /// Reads a file that SaveJsonFile wrote. A missing or unreadable file sets isSuccess false
        /// and gives null, or a new T when createInstanceOnFail is set.
        /// </summary>
        public static T ReadJsonFileData<T>(string path, out bool isSuccess, bool createInstanceOnFail = false) where T : class, new()
        {
            T result = null;
            isSuccess = File.Exists(path) && DeserializeObject(File.ReadAllText(path), ref result, business: path) && result != null;
            if (!isSuccess)
            {
                result = createInstanceOnFail ? new T() : null;
            }
            return result;
        }

        /// <summary>
        /// The property's value as text: a string as it is, anything else as its JSON.
        /// </summary>
        public static string CovertJsonToString(JsonProperty item)
        {
            return item.Value.ValueKind == JsonValueKind.String ? item.Value.GetString() : item.Value.GetRawText();
        }

        public static JObject GetJObjectByString(string json)
        {
            return ParseToken(json) as JObject;
        }

        public static JArray GetJArrayByString(string json)
        {
            return ParseToken(json) as JArray;
        }

        private static JToken ParseToken(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }
            try
            {
                return JToken.Parse(json);
            }
            catch (JsonReaderException ex)
            {
                LogHelper.Quote.LogError($"JsonHelper.ParseToken: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Typed reading through Newtonsoft, for classes that carry its attributes.
        /// </summary>
        public static T NewDeserializeObjectByString<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return default(T);
            }
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Newtonsoft.Json.JsonException ex)
            {
                LogHelper.Quote.LogError($"JsonHelper.NewDeserializeObjectByString<{typeof(T).Name}>: {ex.Message}");
                return default(T);
            }
        }
    }
}
