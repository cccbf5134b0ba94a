/*
 * Declares a monitoring contract that posts structured log records and custom metrics as strings
 * and reports business exceptions with their widget and message.
 */
using System;

namespace Weldalio.Measurablity
{
    public interface IPerformanceMonitor
    {
        void PostLog(string module, string logType, string business, string subname, string errorCode, string data, string extData);
        void PostCustomMetric(string module, string metricName, string data);

        void OnBusinessException(string widgetName, string business, string message, Exception ex);
    }
}
