using System;
using Newtonsoft.Json;

namespace Weldalio.Util
{
    /// <summary>
    /// Shared Newtonsoft.Json reader and writer. The readers give default(T) for text they cannot
    /// read; DeserializeToStr and GetObjectClass log it, DeserializeToObjectWithNoLog does not.
    /// </summary>
    public class JsonParser
    {
        public static JsonParser Instanse { get; } = new JsonParser();

        private static readonly JsonSerializerSettings IgnoreNull = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

        public T DeserializeToStr<T>(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"JsonParser.DeserializeToStr<{typeof(T).Name}> {ex.Message}");
                return default(T);
            }
        }

        public T GetObjectClass<T>(string json) where T : class
        {
            return DeserializeToStr<T>(json);
        }

        public T DeserializeToObjectWithNoLog<T>(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public string SerializeIgnoreNull(object value)
        {
            return JsonConvert.SerializeObject(value, IgnoreNull);
        }
    }
}
