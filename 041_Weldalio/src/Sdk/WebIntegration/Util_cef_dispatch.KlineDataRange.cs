/*
 * Handles a web page request to set the time range of a chart's K-line data. It reads startTime
 * and endTime strings from the request payload, checks them and parses them as Unix seconds. On
 * the UI thread it finds a chart group in the window hosting the browser, converts both timestamps
 * to local DateTime and applies them. Errors and success are reported back through CallError or
 * CallSuccess with the same request object.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using Weldalio.UI.Controls;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Syleren.Identity.Client;

namespace Weldalio.Sdk.WebIntegration
{
    partial class Util_cef_dispatch : base_cef_dispatch
    {
        /// <summary>
        ///设置当前K线数据X轴取值范围
        /// </summary>
        public void SetCurKlineDataRange(dynamic dic = null)
        {
            /*调用格式
            cefWebCenter.get_instance().sdk.send('cefDispatchAPi', {
	            method: "SetCurKlineDataRange",
            data: {
                    "startTime": "1633068900", 
                    "endTime": "1633083300"}});
            */
            var startStr = cefWebCenter.get_instance().getStringProperty(dic, "startTime");
            var endStr = cefWebCenter.get_instance().getStringProperty(dic, "endTime");

            // Both values are required; if either is missing or empty, the method stops before any
            // parsing.
            if (string.IsNullOrEmpty(startStr) || string.IsNullOrEmpty(endStr))
            {
                cefWebCenter.CallError(dic, "param error: startTime or endTime is missing");
                return;
            }

            long startTimestamp = 0;
            long endTimestamp = 0;

            // Values must be whole numbers of seconds, such as "1633068900"; text with decimals or
            // letters makes TryParse fail.
            if (!long.TryParse(startStr, out startTimestamp) || !long.TryParse(endStr, out endTimestamp))
            {
                cefWebCenter.CallError(dic, "param error: invalid timestamp format");
                return;
            }
            // Dispatcher.Invoke runs the delegate synchronously, so exceptions thrown inside it
            // reach this catch and are reported as internal errors.
            try
            {
                //更新当前KlineDataRange
                //需要确保在UI线程执行
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    // Only the first chart group under the nearest WeldalioWindow that hosts this
                    // browser gets the range. The null-conditional operator covers a null search
                    // result.
                    var window = Weldalio.Sdk.Util.VirtualTreeHelpers
                        .FindVisualChildren<IChartGroupDataInterface>(
                            Weldalio.Sdk.Util.WindowHelpers.GetNearestLogicalParentWithType<WeldalioWindow>(
                                m_CefWinformBrowser))
                        ?.FirstOrDefault();
                    // This return leaves only the lambda, and success is then never reported.
                    if (window == null)
                    {
                        cefWebCenter.CallError(dic, "chart group not found");
                        return;
                    }
                    DateTime start = UnixTimeStampToDateTime(startTimestamp);
                    DateTime end = UnixTimeStampToDateTime(endTimestamp);
                    window.SetKlineRange(start, end);

                    // Success is sent only after SetKlineRange returns without throwing.
                    cefWebCenter.CallSuccess(dic, "success");
                });
            }
            catch (Exception e)
            {
                cefWebCenter.CallError(dic, "internal error: " + e.Message);
            }
        }
        /// <summary>
        /// The result uses the machine's local time zone, so the same timestamp gives different
        /// clock times in different zones.
        /// </summary>
        static DateTime UnixTimeStampToDateTime(long unixTimeStamp)
        {
            // Unix timestamp is seconds past epoch
            DateTime dtDateTime = DateTimeOffset.FromUnixTimeSeconds(unixTimeStamp).LocalDateTime;
            return dtDateTime;
        }
    }
}
