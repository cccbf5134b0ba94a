/*
 * Maps indicator keys to indicator IDs using a JSON file that the static constructor reads once,
 * on first use of the class. Each child of the "IndicatorKeyHelper" node adds its Name and Value
 * to a shared dictionary, which GetInditorID searches with an upper-cased key. A missing or
 * unreadable file is logged and leaves the map empty or partly filled, so lookups then return an
 * empty string.
 */
using Weldalio.Core.Protocols;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;

namespace Weldalio.DataVisualization.Component.UniversalComponent.Util
{
    /// <summary>
    /// 指标key值到指标ID的映射管理类
    /// </summary>
    public static class IndicatorKeyHelper
    {
        /// <summary>
        /// 分时图使用的指标
        /// </summary>
        public const string TREND = "109C8";
        /// <summary>
        /// K线使用的指标ID
        /// </summary>
        public const string KLINE = "C09C8";
        /// <summary>
        /// 指标字典
        /// </summary>
        static IndicatorKeyHelper()
        {
            // Static field initializers run before this body, so _indicatorKeys and ROOT_NODE are
            // ready here.
            try
            {
                if (File.Exists(FileName))
                {
                    string json = File.ReadAllText(FileName);

                    JObject jo = JObject.Parse(json);

                    var jsonItems = jo[ROOT_NODE];
                    if (jsonItems != null)
                    {
                        foreach (var jsonItem in jsonItems.Children())
                        {
                            string name = (string)jsonItem["Name"];
                            if (string.IsNullOrEmpty(name))
                            {
                                // Entries without a Name are skipped; a repeated Name overwrites
                                // the earlier Value.
                                continue;
                            }

                            _indicatorKeys[name] = (string)jsonItem["Value"];
                        }

                        Logger.Info("IndicatorKeyHelper read json setting succeed!");
                    }
                }
                else
                {
                    Logger.Error("IndicatorKeyHelper read json setting: file is not found!");
                }
            }
            catch (System.Exception exp)
            {
                Logger.Error("IndicatorKeyHelper read json setting failed!" + exp.Message);
            }
        }

        private static string _fileName;

        private static string FileName
        {
            get
            {
                if (string.IsNullOrEmpty(_fileName))
                {
                    // Resolved against the application base directory, not the current working
                    // directory.
                    _fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"data\public\IndicatorKeyHelper.json");
                }

                return _fileName;
            }
        }

        private static readonly string ROOT_NODE = "IndicatorKeyHelper";

        private static Dictionary<string, string> _indicatorKeys = new Dictionary<string, string>();

        /// <summary>
        /// Returns the live dictionary, so callers can change the shared map.
        /// </summary>
        public static Dictionary<string, string> IndicatorKeys { get { return _indicatorKeys; } }

        /// <summary>
        /// 获取指标ID
        /// </summary>
        /// <param name="isCandle">是否为金融K线图</param>
        /// <param name="indicatorKey">指标Key</param>
        public static string GetInditorID(bool isCandle, string indicatorKey)
        {
            if (!string.IsNullOrEmpty(indicatorKey))
            {
                // The dictionary compares keys exactly, so "macd" finds only an entry whose Name
                // is "MACD".
                string upperKey = indicatorKey.ToUpper();
                if (IndicatorKeys.ContainsKey(upperKey))
                {
                    return IndicatorKeys[upperKey];
                }
                else
                {
                    return "";
                }
            }
            else
            {
                // An empty key falls back to the KLINE or TREND default ID, while an unknown key
                // yields "".
                if (isCandle)
                {
                    return KLINE;
                }
                else
                {
                    return TREND;
                }
            }
        }
    }
}
