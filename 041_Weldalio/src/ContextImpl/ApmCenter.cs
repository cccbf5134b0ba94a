/*
 * Implements IApmCenter as a singleton that forwards each call to another reporter. Widget errors
 * go to StatisticApmCenter, wrapped with the widget details. Custom metrics, function errors and
 * logs pass their arguments unchanged to the static PerformanceMonitor.
 */
using System;
using Weldalio.Context;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.ApmReport;
using Weldalio.Util;

namespace Weldalio.ContextImpl
{
    class ApmCenter : Singleton<ApmCenter>, IApmCenter
    {
        public void GenerateWidgetApmInfo(string WidgetName, string Business, string Message, Exception ex)
        {
            // Bundles the three widget strings into one info object so the statistic center
            // receives them together with the exception.
            var widgetStatisticInfo = new WidgetStatisticInfo(WidgetName, Business, Message);
            StatisticApmCenter.Instance.GenerateWidgetApmInfo(widgetStatisticInfo, ex);
        }

        public void PostCustomMetricToApm(string module, string metricName, string data)
        {
            PerformanceMonitor.PostCustomMetricToApm(module, metricName, data);
        }

        public void PostFunctionErrorToApm(string data)
        {
            PerformanceMonitor.PostFunctionErrorToApm(data);
        }

        public void PostLogToApm(string module, string logType, string business, string subname, string errorCode, string data, string extData)
        {
            PerformanceMonitor.PostLogToApm(module, logType, business, subname, errorCode, data, extData);
        }
    }
}
