/*
 * Plain data models for charting and parsing results. A series holds display settings, with
 * defaults of style "line", colour "#000000" and width 1, plus a list of timestamped points whose
 * values may be null. A generic wrapper carries a status code, a message, optional parsed data and
 * the raw JSON text. String defaults keep properties non-null, and the point list starts empty.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.Indicator
{
    public class AiIndexDataPoint
    {
        public DateTime Timestamp
        {
            get; set;
        }
        public double? Value
        {
            get; set;
        }
    }

    public class AiIndexSeries
    {
        public string Title { get; set; } = "";
        public string Style { get; set; } = "line";
        public string Color { get; set; } = "#000000";
        public int LineWidth { get; set; } = 1;
        /// <summary>
        /// Starts as an empty list, so points can be added without first checking for null.
        /// </summary>
        public List<AiIndexDataPoint> Points { get; set; } = new List<AiIndexDataPoint>();
    }
    /// <summary>
    /// 备用解析结果类，用于处理解析失败或原始JSON数据保存
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ParseResult<T>
    {
        /// <summary>
        /// 状态码
        /// </summary>
        public int StatusCode { get; set; }

        /// <summary>
        /// 响应消息
        /// </summary>
        public string Message { get; set; } = "";

        /// <summary>
        /// 解析后的数据
        /// </summary>
        public T? Data { get; set; }

        /// <summary>
        /// 原始JSON格式返回数据
        /// </summary>
        public string RawJsonResponse { get; set; } = "";
    }
}
