/*
 * Loads a map from indicator names to IDs out of a JSON file under the application directory and
 * answers ID lookups from it. The static constructor reads the file once, on first use of the
 * class. A missing file is logged and leaves the map empty. A parse failure is logged and keeps
 * whatever entries were read before it. GetInditorID falls back to the fixed TREND and KLINE IDs
 * only when no key is given.
 */
using ToolSet = Weldalio.Measurablity.ToolSet;
using System;
using System.Collections.Generic;
using System.IO;
using Weldalio.Util;
using Newtonsoft.Json.Linq;

namespace Weldalio.DataVisualization.Component.UniversalComponent.Util
{
    public static class IndicatorKeyHelper
    {
        // 技术指标ID
        public const string TREND = "109C8";
        public const string KLINE = "C09C8";

        private static string _fileName;

        /// <summary>
        /// Resolved on first read to BaseDirectory\data\public\IndicatorKeyHelper.json and then
        /// cached.
        /// </summary>
        private static string FileName
        {
            get
            {
                if (string.IsNullOrEmpty(_fileName) == true)
                {
                    _fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"data\public\IndicatorKeyHelper.json");
                }

                return _fileName;
            }
        }


        private static readonly string ROOT_NODE = "IndicatorKeyHelper";
        public static Dictionary<string, string> IndicatorKeys { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Reads each child of the "IndicatorKeyHelper" root node as a Name/Value pair. Entries
        /// with an empty Name are skipped, and a repeated Name keeps the last Value.
        /// </summary>
        static IndicatorKeyHelper()
        {
            try
            {
                if (File.Exists(FileName) == true)
                {

                    JToken node = JObject.Parse(File.ReadAllText(FileName))[ROOT_NODE];
                    if (node != null)
                    {
                        foreach (var child in node.Children())
                        {
                            var key = (string)child["Name"];
                            if (string.IsNullOrEmpty(key) == false)
                            {
                                IndicatorKeys[key] = (string)child["Value"];
                            }
                        }
                        ToolSet.Current.Logger?.Info("IndicatorKeyHelper read json setting succeed!");
                    }
                }
                else
                {
                    ToolSet.Current.Logger?.Error("IndicatorKeyHelper read json setting: file is not found!");
                }

            }
            catch (Exception e)
            {
                ToolSet.Current.Logger?.Error("IndicatorKeyHelper read json setting failed!" + e.Message);
            }
        }

        /// <summary>
        /// A non-empty key is upper-cased before lookup while stored keys keep the file's casing,
        /// so only uppercase Names can match, and an unknown key returns an empty string. With no
        /// key, a true isCandle gives KLINE and a false one gives TREND.
        /// </summary>
        public static string GetInditorID(bool isCandle, string indicatorKey)
        {
            if (string.IsNullOrEmpty(indicatorKey) == false)
            {
                var key = indicatorKey.ToUpper();
                if (IndicatorKeys.ContainsKey(key) == false)
                {
                    return "";
                }

                return IndicatorKeys[key];
            }

            if (isCandle == false)
            {
                return TREND;
            }

            return KLINE;
        }
    }
}
