/*
 * Declares three contracts with no behavior of their own: read-only sort and paging settings, a
 * user-center home page, and a sink for logs, custom metrics and business exceptions.
 */
using System;
using Weldalio.Core;

namespace Weldalio.Context
{


    /// <summary>
    /// 获取全局排序参数
    /// </summary>
    public interface ISortArgs
    {
        int Begin { get; }
        int Count { get; }
        SortOrder Order { get; }
        QuoteField QuoteField { get; }
    }

    /// <summary>
    /// 获取全局用户中心参数信息
    /// </summary>
    public interface IUserCenter
    {
        string HomePage { get; }
    }

    /// <summary>
    /// 性能统计接口类
    /// </summary>
    public interface IPerformanceMonitor
    {
        /// <summary>
        /// All seven log values are plain strings, and the interface fixes no format for them.
        /// </summary>
        void PostLog(string module, string logType, string business, string subname, string errorCode, string data, string extData);
        void PostCustomMetric(string module, string metricName, string data);
        /// <summary>
        /// Takes both a message and the exception object, so callers can report text alongside what
        /// was thrown.
        /// </summary>
        void OnBusinessException(string widgetName, string business, string message, Exception ex);
    }
}
