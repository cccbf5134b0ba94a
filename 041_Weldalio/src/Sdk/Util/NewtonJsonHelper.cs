/*
 * Wraps Newtonsoft.Json for parsing strings, deserialising and serialising objects, and saving and
 * loading JSON files. Each method catches its own exceptions and turns them into a fallback value,
 * a log entry or an APM report through StatisticApmCenter. None of them lets a JSON or I/O error
 * reach the caller.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Weldalio.Sdk.Apm;
using Weldalio.Core.Protocols;
using System.IO;

namespace Weldalio.Sdk.Util
{
    /// <summary>
    /// NewtonJson帮助类
    /// </summary>
    public static class NewtonJsonHelper
    {
        /// <summary>
        /// 根据一个字符串返回一个JObj对象
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static JObject GetJObjectByString(string json)
        {
            try
            {
                // Null, empty or unparsable input all yield an empty JObject. This includes valid
                // JSON whose top level is an array or a scalar, since JObject.Parse rejects those.
                // Callers therefore cannot tell invalid text from an empty object.
                if (string.IsNullOrEmpty(json))
                    return new JObject();
                else
                    return JObject.Parse(json);
            }
            catch
            {
                return new JObject();
            }
        }

        /// <summary>
        /// 根据json返回一个T对象，返回是否成功
        /// </summary>
        /// <param name="strJson"></param>
        /// <param name="obj"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public static bool DeserializeObject<T>(string strJson, ref T obj, WidgetStatisticInfo info = null, JsonSerializerSettings settings = null)
        {
            bool res = false;
            try
            {
                if (!string.IsNullOrEmpty(strJson))
                {
                    // Success means the result differs from default(T). For a value type, JSON "0"
                    // or "false" still sets obj but returns false. On null or empty input, or when
                    // deserialisation throws, obj keeps its previous value.
                    obj = JsonConvert.DeserializeObject<T>(strJson, settings);
                    // 判断 obj 不为 default，代替 null 判断失败
                    return (!object.Equals(obj, default(T)));
                }
            }
            catch (Exception e)
            {
                // Exceptions are reported only when a statistics info object is supplied;
                // otherwise they are dropped silently.
                if (info != null)
                {
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(info, e);
                }
            }
            return res;
        }

        /// <summary>
        /// 根据一个传入对象的返回Json
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static string SerializeObjectByModel(object t)
        {
            try
            {
                return JsonConvert.SerializeObject(t);
            }
            catch
            {
                // Returns null on failure. The type name is logged to show which model could not
                // be serialised.
                Logger.Error($"对象转json字符串转换失败 类名：{t.GetType().Name}", true);
                return null;
            }
        }

        /// <summary>
        /// 保存文件为json文件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <param name="filePath"></param>
        public static void SaveJsonFile<T>(T obj, string filePath, JsonSerializerSettings settings = null, Encoding encoding = null)
            where T : class
        {
            // With Encoding.UTF8, File.WriteAllText also writes a byte order mark.
            if (encoding == null) {
                encoding = Encoding.UTF8;
            }
            
            try
            {
                // For a bare file name GetDirectoryName returns an empty string, and
                // no directory is created; the file is written relative to the current
                // working directory.
                String dirname = System.IO.Path.GetDirectoryName(filePath);
                if (!string.IsNullOrEmpty(dirname) && !System.IO.Directory.Exists(dirname)) {
                    System.IO.Directory.CreateDirectory(dirname);
                }
                var jsonStr = JsonConvert.SerializeObject(obj,settings);
                System.IO.File.WriteAllText(filePath, jsonStr, encoding);
            }
            catch (Exception ex)
            {
                // Failures are logged and reported but not rethrown, so the caller gets no signal
                // that the file was not written.
                Logger.Error(string.Format("存储json文件 at {0}  发生错误，错误exception是: {1}", filePath, ex), true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = "JsonHelper",
                    Business = "SaveJsonFile",
                    Message = $"{filePath}json文件保存异常"
                }, ex);
            }
        }

        /// <summary>
        /// 读取json文件内容并序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path"></param>
        /// <returns></returns>
        public static T ReadJsonFileData<T>(string path, out bool isSuccess, bool createInstanceOnFail = false) where T : class, new()
        {
            T result = null;
            isSuccess = false;
            try
            {
                if (File.Exists(path))
                {
                    result = JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
                    isSuccess = result != null;
                }

                // isSuccess stays false for a missing file or for a file whose JSON is null. With
                // createInstanceOnFail a fresh T is returned in those cases, while isSuccess still
                // reports the failure.
                if (!isSuccess & createInstanceOnFail)
                {
                    result = new T();
                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = "JsonHelper",
                    Business = "ReadJsonFileData",
                    Message = $"{path} json文件加载异常"
                }, ex);

                if (createInstanceOnFail)
                    result = new T();
            }

            return result;
        }
    }
}
