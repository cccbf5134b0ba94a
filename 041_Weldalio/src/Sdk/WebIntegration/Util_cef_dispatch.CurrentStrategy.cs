/*
 * Two browser-callable handlers that run on the WPF UI thread and answer through cefWebCenter
 * success or error callbacks tied to the same dic argument. One checks that a script ID resolves
 * to a script, and the other reports the data range of the first chart found in the hosting
 * window.
 */
using Weldalio.Context;
using Syleren.Identity.Client;
using System;
using System.Linq;
using Weldalio.ContextImpl;
using Weldalio.Util;
using System.Windows;
using Weldalio.Core.Data;
using Newtonsoft.Json;

namespace Weldalio.Sdk.WebIntegration
{
    partial class Util_cef_dispatch:base_cef_dispatch
    {
        public void SetCurStratety(object dic=null)//设置当前策略
        {
            // BeginInvoke only queues the work, so the method returns before the check runs and
            // the reply arrives later via callback.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                var scriptId = cefWebCenter.instance.getStringProperty(dic, "scriptId");
                if (!string.IsNullOrEmpty((string)scriptId))
                {
                    IPineScript script = Singleton<PineScriptManagerImpl>.GetInstance().GetScriptByID(scriptId);//根据id拿摸版
                    if (script == null)
                    {
                        cefWebCenter.CallError(dic, "script not exist");
                        return;
                    }
                    cefWebCenter.CallSuccess(dic, "success");
                    return;
                }
                cefWebCenter.CallError(dic, "scriptId is empty");
            }));
        }

        public void GetCurKlineDataRange(object dic = null)//获取当前k线图数据范围
        {
            // Invoke blocks the calling thread until the chart has been read and the reply sent.
            Application.Current.Dispatcher.Invoke(() => {
                // The search covers the visual tree under the nearest WeldalioWindow ancestor of
                // the browser control.
                var results = Weldalio.Sdk.Util.VirtualTreeHelpers.FindVisualChildren<IChartGroupDataInterface>(Weldalio.Sdk.Util.WindowHelpers.GetNearestLogicalParentWithType<Weldalio.UI.Controls.WeldalioWindow>(m_CefWinformBrowser));
                if (results == null|| results.Count()==0)
                {
                    cefWebCenter.CallError(dic, "cannot get KLine");
                    return;
                }
                // If several charts match, only the first is reported.
                var range = results.First().GetKlineRange();
                int dataCount = range.DataCount;
                // A missing start or end time is sent as null rather than zero.
                var start = range.StartTime.HasValue ? new DateTimeOffset(range.StartTime.Value).ToUnixTimeSeconds() : (long?)null;
                var end = range.EndTime.HasValue? new DateTimeOffset(range.EndTime.Value).ToUnixTimeSeconds():(long?)null;

                cefWebCenter.CallSuccess(dic, new { dataCount=dataCount, start_time=start, end_time= end });
            });
        }

    }
}
