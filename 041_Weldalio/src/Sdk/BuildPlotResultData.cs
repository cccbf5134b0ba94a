/*
 * Turns a list of series, each holding (time string, number) points and axis ranges, into a JSON
 * array of chart series objects, keeping the input order. Each series becomes one object carrying
 * its data points, Title, Tag and an "Axis_Info" block. That block describes a datetime X axis,
 * with its start/end taken from XRange and a fixed timezone, and a decimal Y axis whose min/max
 * come from YRange. NaN values become JSON null so the array stays valid JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 构建图表数据的辅助类
    /// </summary>
    public class BuildPlotResultData
    {
        /// <summary>
        /// 使用通用数据格式构建完整的图表数据
        /// </summary>
        public static JArray BuildResultFromUnifiedData(List<UnifiedSeriesData> seriesList,  string moduleName = "kline")
        {
            // One element is added per input series; an empty list gives an empty array.
            var resultArray = new JArray();

            foreach (var series in seriesList)
            {
                // 构建数据点
                var dataArray = new JArray();
                // Item1 and Item2 are the X and Y members of the named (X, Y) tuple.
                foreach (var point in series.DataPoints)
                {
                    var xValue = point.Item1; 
                    var yValue = point.Item2; 

                    // ✅ 分离处理：X必须是时间字符串，Y可以是NaN
                    JToken yToken;
                    // NaN has no JSON number form, so it is written as null; for example ("10:01",
                    // NaN) becomes {"X":"10:01","Y":null} while ("10:02", 3.5) becomes
                    // {"X":"10:02","Y":3.5}.
                    if (double.IsNaN(yValue))
                    {
                        yToken = JValue.CreateNull();  // ✅ Y值为NaN时输出null
                    }
                    else
                    {
                        yToken = yValue;  // Y值是数字，直接输出
                    }

                    // The point keys are upper-case "X"/"Y", unlike the snake_case axis keys, and
                    // readers of this array depend on these exact names.
                    var dataPoint = new JObject
                    {
                        ["X"] = xValue,  // ✅ 始终是字符串（时间）
                        ["Y"] = yToken    // ✅ 可能是数字或null
                    };
                    dataArray.Add(dataPoint);
                }
                //构建x轴Y轴数据 type
                var seriesInfo = new JObject
                {
                    ["x_axis"] = new JObject
                    {
                        ["name"] = "时间轴",
                        ["type"] = "datetime",
                        ["time_range"] = new JObject
                        {
                            ["start"] = series.XRange.Item1,
                            ["end"] = series.XRange.Item2,
                            ["timezone"] = "Asia/Shanghai"
                        }
                    },
                    ["y_axis"] = new JObject
                    {
                        ["type"] = "decimal",
                        ["range"] = new JObject
                        {
                            ["min"] = series.YRange.Item1,
                            ["max"] = series.YRange.Item2
                        }
                    }
                };

                // 构建 Series
                var seriesObj = new JObject
                {
                    ["data"] = dataArray, 
                    ["Title"] = series.Title,
                    ["Tag"] = series.Tag,
                    ["Axis_Info"] = seriesInfo
                };

                // The axis block is rebuilt for every series, so different series can carry
                // different time and value ranges.
                resultArray.Add(seriesObj);
            }

            return resultArray;
        }
    }

    /// <summary>
    /// 统一的序列数据格式(内部使用)
    /// </summary>
    public class UnifiedSeriesData
    {
        public string Title { get; set; }
        public string Tag { get; set; }
        /// <summary>
        /// DataPoints starts empty, so a series with no points still appears in the output with
        /// "data": [].
        /// </summary>
        public List<(string X, double Y)> DataPoints { get; set; } = new();

        /// <summary>
        /// Unless the caller sets them, every series reports the X range 09:30–15:00 and the Y
        /// range -15.0 to 20.0.
        /// </summary>
        public (string Start, string End) XRange { get; set; } = ("09:30", "15:00");
        public (double Min, double Max) YRange { get; set; } = (-15.0, 20.0);
    }
}
