/*
 * Reads locally stored draw-line records from an XML file and returns them as a JSON array
 * together with a ReadError code. ListLocalDrawLines checks market, code and period, builds the
 * file path from them and an optional indicator key, then hands off to ListLocalDrawLinesByPath.
 * That method loads the document, walks the line nodes under the root and passes each one to
 * ParseLineNode. ParseLineNode keeps cloud_id and line_type, and for the horizontal type adds
 * key_points from ParseHorizontalKeyPoints. Nodes with an unreadable type or id are skipped rather
 * than failing the whole read.
 */
using System;
using System.IO;
using System.Xml;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.DrawLineLib.Util;
using Weldalio.Sdk;
using Newtonsoft.Json.Linq;

namespace Product.Voyager
{
    #region DrawLineLocalReader

    /// <summary>
    /// 本地画线数据读取器
    /// 从 XML 文件读取画线数据并解析为 JSON 格式
    /// </summary>
    internal static class DrawLineLocalReader
    {
        /// <summary>
        /// 水平线
        /// </summary>
        private const int HorizonLineType = 54;

        /// <summary>
        /// 列出所有本地画线数据（JSON格式简要数据）
        /// </summary>
        /// <param name="market">市场代码</param>
        /// <param name="code">证券代码</param>
        /// <param name="period">周期</param>
        /// <param name="indicatorKey">指标键名（指标画线时必传，如 "MA"、"RSI14"）</param>
        /// <returns>(画线数据数组, 读取错误码)</returns>
        public static (JArray data, ReadError error) ListLocalDrawLines(string market, string code, string period, string indicatorKey = null)
        {
            // The indicator key may be empty because it only adds a suffix to the file name, but
            // the other three values form the folder and file name and must all be present.
            if (string.IsNullOrEmpty(market) || string.IsNullOrEmpty(code) || string.IsNullOrEmpty(period))
            {
                LoggerAi.Error($"ListLocalDrawLines 参数无效: market={market}, code={code}, period={period}");
                return (new JArray(), ReadError.ParseError);
            }

            // For example, market "SH", code "600000", period "day" and key "MA" give
            // {DrawLineFolder}/SH_600000/day_MA.xml. A null result from path building reaches the
            // empty-path check below and comes back as ParseError.
            var filePath = BuildXmlPath(market, code, period, indicatorKey);
            return ListLocalDrawLinesByPath(filePath);
        }

        /// <summary>
        /// 从指定文件路径直接读取本地画线数据
        /// </summary>
        /// <param name="filePath">XML 数据文件完整路径</param>
        /// <returns>(画线数据数组, 读取错误码)</returns>
        public static (JArray data, ReadError error) ListLocalDrawLinesByPath(string filePath)
        {
            var data = new JArray();

            if (string.IsNullOrEmpty(filePath))
            {
                return (data, ReadError.ParseError);
            }

            // A missing file gets its own code, FileNotFound, so callers can tell "no lines saved
            // yet" apart from a broken file.
            if (!File.Exists(filePath))
            {
                return (data, ReadError.FileNotFound);
            }

            try
            {
                var xmlDoc = new XmlDocument();
                xmlDoc.Load(filePath);

                // A document with no root node, or no line nodes under it, counts as Success with
                // an empty array, not as an error.
                var drawDataNode = xmlDoc.SelectSingleNode(DrawlineCloudStorageManager.DrawlineDataRoot);
                if (drawDataNode == null)
                {
                    return (data, ReadError.Success);
                }

                var nodes = drawDataNode.SelectNodes(DrawlineConfigNames.DrawLine);
                if (nodes == null)
                {
                    return (data, ReadError.Success);
                }

                // Nodes whose line type attribute is missing or not an integer are silently left
                // out.
                foreach (XmlNode node in nodes)
                {
                    // 解析画线类型
                    if (int.TryParse(node.Attributes?[DrawlineConfigNames.LineType]?.Value, out var lineType))
                    {
                        var item = ParseLineNode(node, lineType);
                        if (item != null)
                        {
                            data.Add(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The array is returned even here, so it may hold the items added before the
                // exception.
                LoggerAi.Error($"ListLocalDrawLinesByPath 异常: {filePath}, {ex.Message}");
                return (data, ReadError.ParseError);
            }

            return (data, ReadError.Success);
        }

        /// <summary>
        /// 解析单个画线节点为 JSON 对象
        /// </summary>
        /// <param name="node">XML 节点</param>
        /// <param name="lineType">画线类型</param>
        /// <returns>JSON 对象，解析失败返回 null</returns>
        private static JObject ParseLineNode(XmlNode node, int lineType)
        {
            try
            {
                // 必填字段：cloud_id
                var cloudIdAttr = node.Attributes?[DrawlineConfigNames.CloudId]?.Value;
                // Any id that is missing, not a long, zero or negative drops the whole node.
                if (!long.TryParse(cloudIdAttr, out var cloudId) || cloudId <= 0)
                {
                    return null;
                }
                // The id is rebuilt from the parsed number, so "007" is stored as the string "7".
                var idStr = cloudId.ToString();

                var obj = new JObject
                {
                    ["cloud_id"] = idStr,
                    ["line_type"] = lineType,
                };

                // 水平线特有字段：key_points（价格和时间信息）
                if (lineType == HorizonLineType)
                {
                    // Only the horizontal type carries key_points; every other type yields just
                    // the id and type.
                    var keyPoints = ParseHorizontalKeyPoints(node);
                    obj["key_points"] = keyPoints;
                }

                return obj;
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"ParseLineNode 异常: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// 解析水平线的 key_points（价格和时间信息）
        /// </summary>
        /// <param name="node">水平线 XML 节点</param>
        /// <returns>key_points 数组</returns>
        private static JArray ParseHorizontalKeyPoints(XmlNode node)
        {
            var keyPoints = new JArray();
            var keyPointNodes = node.SelectNodes(DrawlineConfigNames.KeyPoint);
            if (keyPointNodes == null)
            {
                return keyPoints;
            }

            foreach (XmlNode kp in keyPointNodes)
            {
                var yData = kp.Attributes?[DrawlineConfigNames.YData]?.Value;
                var xTime = kp.Attributes?[DrawlineConfigNames.XTime]?.Value;

                double priceValue = 0.0;
                // When parsing fails, TryParse sets priceValue to 0, so an unreadable price
                // appears as 0 and not as a missing point. The overload without a format provider
                // uses the current culture's decimal separator.
                double.TryParse(yData, out priceValue);

                var kpObj = new JObject
                {
                    ["price"] = priceValue,
                };
                // x_time is copied as the raw attribute text and left out when it is missing or
                // empty.
                if (!string.IsNullOrEmpty(xTime))
                {
                    kpObj["x_time"] = xTime;
                }
                // Each key point node adds one entry, so the array keeps the node count and order.
                keyPoints.Add(kpObj);
            }

            return keyPoints;
        }

        /// <summary>
        /// 构建画线 XML 文件路径
        /// 路径格式：{DrawLineFolder}/{market}_{code}/{period}[_{indicatorKey}].xml
        /// </summary>
        /// <param name="market">市场</param>
        /// <param name="code">证券代码</param>
        /// <param name="period">周期</param>
        /// <param name="indicatorKey">指标键名</param>
        /// <returns>文件完整路径，构建失败返回 null</returns>
        private static string BuildXmlPath(string market, string code, string period, string indicatorKey)
        {
            try
            {
                // 使用 DrawLineCommon.DrawLineFolder 作为基础路径
                // 子目录 = {market}_{code}
                var drawLineFolder = Path.Combine(DrawLineCommon.DrawLineFolder, market + "_" + code);
                
                // 文件名 = {period} 或 {period}_{indicatorKey}
                var fileName = string.IsNullOrEmpty(indicatorKey)
                    ? period + ".xml"
                    : period + "_" + indicatorKey + ".xml";
                
                // If any step here throws, the catch logs the error and returns null.
                return Path.Combine(drawLineFolder, fileName);
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"BuildXmlPath 异常: {ex.Message}");
                return null;
            }
        }

    }

    #endregion
}
