/*
 * A singleton that gathers two JSON back ends behind IJsonHelper. Most members forward to the
 * static Weldalio.Util.JsonHelper, while the last four go to the JsonParser.Instanse object. The
 * class holds no state, so each result depends only on the arguments and on those helpers.
 */
using Weldalio.Util;
using System.Runtime.Serialization.Json;
using System.Text.Json;
using System.Windows;

namespace Weldalio.Context.Tools
{
    /// <summary>
    /// 将功能还原到系统sdk中
    /// </summary>
    class JsonHelper : Singleton<JsonHelper>, IJsonHelper
    {        
        /// <summary>
        /// options may be null; it is passed through to Weldalio.Util.JsonHelper.
        /// </summary>
        public T DeserializeObjectByString<T>(string json, JsonSerializerOptions options = null)
        {
            return Weldalio.Util.JsonHelper.DeserializeObjectByString<T>(json, options);
        }

        public bool DeserializeObject<T>(string strJson, ref T obj, string widgetName = "", string business = "", string message = "", JsonSerializerOptions options = null)
        {
            // obj is passed by ref, so the helper can fill or replace the caller's variable.
            // widgetName, business and message default to empty strings and are passed along with
            // it.
            return Weldalio.Util.JsonHelper.DeserializeObject(strJson, ref obj, widgetName, business, message, options);
        }

        public string SerializeObjectByModel(object t)
        {
            return Weldalio.Util.JsonHelper.SerializeObjectByModel(t);
        }

        public string SerializeUnescaped(object value)
        {
            return Weldalio.Util.JsonHelper.SerializeUnescaped(value);
        }

        /// <summary>
        /// T must have a public parameterless constructor.
        /// </summary>
        public void SaveJsonFile<T>(T obj, string filePath) where T : new()
        {
            Weldalio.Util.JsonHelper.SaveJsonFile<T>(obj, filePath);
        }

        /// <summary>
        /// isSuccess is an out value that the helper must set. createInstanceOnFail defaults to
        /// false and is passed through.
        /// </summary>
        public T ReadJsonFileData<T>(string path, out bool isSuccess, bool createInstanceOnFail = false) where T : class, new()
        {
            return Weldalio.Util.JsonHelper.ReadJsonFileData<T>(path, out isSuccess, createInstanceOnFail);
        }

        /// <summary>
        /// Takes a System.Text.Json JsonProperty, the name and value pair met when enumerating a
        /// JsonElement object, and returns the helper's string for it.
        /// </summary>
        public string CovertJsonToString(JsonProperty item)
        {
            return Weldalio.Util.JsonHelper.CovertJsonToString(item);
        }

        /// <summary>
        /// These four go to JsonParser.Instanse instead of Weldalio.Util.JsonHelper, so their
        /// settings can differ from the members above.
        /// </summary>
        public T GetObjectClass<T>(string json) where T : class
        {
            return JsonParser.Instanse.GetObjectClass<T>(json);
        }

        public T DeserializeToStr<T>(string json) where T:class
        {
            return JsonParser.Instanse.DeserializeToStr<T>(json);
        }

        public string Serialize(object value)
        {
            return JsonParser.Instanse.Serialize(value);
        }

        public string SerializeIgnoreNull(object value)
        {
            return JsonParser.Instanse.SerializeIgnoreNull(value);
        }
    }
}
