/*
 * Reports to the APM service: widget exceptions, log entries, custom metrics and function errors.
 * Apart from the widget exception, every payload is passed as plain strings.
 */
using System;

namespace Weldalio.Context
{
    public interface IApmCenter : IWeldalioInterface
    {
        void GenerateWidgetApmInfo(string WidgetName, string Business, string Message, Exception ex);
        void PostLogToApm(string module, string logType, string business, string subname, string errorCode, string data, string extData);
        void PostCustomMetricToApm(string module, string metricName, string data);
        void PostFunctionErrorToApm(string data);
    }
}
