/*
 * JSON helpers over System.Text.Json: deserialize strings into typed objects, serialize objects to
 * strings with or without null values or escaping, and save or read whole JSON files.
 */
using System;
using System.Text.Json;

namespace Weldalio.Context.Tools
{
    public interface IJsonHelper : IWeldalioInterface
    {
        T DeserializeObjectByString<T>(string json, JsonSerializerOptions options = null);

        /// <summary>
        /// Returns whether parsing succeeded and fills obj by ref; the widget, business and message
        /// strings are optional and default to empty.
        /// </summary>
        bool DeserializeObject<T>(string strJson, ref T obj, string widgetName = "", string business = "", string message = "", JsonSerializerOptions options = null);

        /// <summary>
        /// 对象转json
        /// </summary>
        string SerializeObjectByModel(Object t);

        /// <summary>
        /// 序列化资源
        /// 比如 WebApp ，判断资源是否存在
        /// </summary>
        string SerializeUnescaped(object value);

        #region 未知结构Json文件的读写
        void SaveJsonFile<T>(T obj, string filePath) where T : new();
        /// <summary>
        /// isSuccess reports the outcome; createInstanceOnFail defaults to false, and the new()
        /// constraint lets an implementation create a T itself.
        /// </summary>
        T ReadJsonFileData<T>(string path, out bool isSuccess, bool createInstanceOnFail = false) where T : class, new();
        #endregion
        /// <summary>
        /// Turns one JsonProperty of a parsed JSON object into a string.
        /// </summary>
        string CovertJsonToString(JsonProperty item);
        #region 添加泛型类型序列化

        /// <summary>
        /// 将Json对象序列化为指定类型
        /// </summary>
        T GetObjectClass<T>(string json) where T : class;


        /// <summary>
        /// 将Json对象序列化为指定类型
        /// </summary>
        T DeserializeToStr<T>(string json) where T : class;

        /// <summary>
        /// 序列化请求的json字符串
        /// </summary>
        string Serialize(object value);

        /// <summary>
        /// 排除空值并序列化
        /// </summary>
        string SerializeIgnoreNull(object value);
        #endregion
    }
}
