/*
 * Passes widget exceptions and custom metrics or logs through to the APM reporting SDK without
 * keeping any state. OnBusinessException packs its three strings into a WidgetStatisticInfo and
 * hands it, with the exception, to StatisticApmCenter.Instance.
 */
using System;
using Weldalio.Context;
using Weldalio.Sdk.ApmReport;
using Weldalio.Sdk.Apm;

namespace Product.Voyager
{
    class PerformanceMonitor : IPerformanceMonitor, Weldalio.Measurablity.IPerformanceMonitor
    {
        public void OnBusinessException(string widgetName, string business, string message, Exception ex)
        {
            StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
            {
                WidgetName = widgetName,
                Business = business,
                Message = message
            }, ex);
        }

        /// <summary>
        /// Both post methods pass their arguments unchanged, in the same order, to the SDK's static
        /// PerformanceMonitor.
        /// </summary>
        public void PostCustomMetric(string module, string metricName, string data)
        {
            Weldalio.Sdk.ApmReport.PerformanceMonitor.PostCustomMetricToApm(module, metricName, data);
        }

        public void PostLog(string module, string logType, string business, string subname, string errorCode, string data, string extData)
        {
            Weldalio.Sdk.ApmReport.PerformanceMonitor.PostLogToApm(module, logType, business, subname, errorCode, data, extData);
        }
    }
}
