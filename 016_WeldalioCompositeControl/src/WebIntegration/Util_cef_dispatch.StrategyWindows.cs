/*
 * Handlers that take a dynamic argument, read any needed string key from it through cefWebCenter,
 * and pass window work to the strategy, indicator and feedback window helpers. Each one queues
 * that work on the WPF dispatcher with InvokeAsync, so the caller returns first and the window
 * action then runs on the UI thread.
 */
using CefSharp;
using Weldalio.Core;
using System.Collections.Concurrent;
using Thread = System.Threading.Thread;
using System.Windows;

namespace Weldalio.CompositeControl.WebIntegration
{
    public partial class Util_cef_dispatch:base_cef_dispatch
    {
        
        /// <summary>
        /// 关闭普通策略运行窗口
        /// </summary>
        public void closeStrategyRunWindow(dynamic dic = null)
        {
            string uniqueId = cefWebCenter.instance.getProperty<string>(dic, "id");

            // A null or empty "id" ends the call without queuing anything, so no close is
            // attempted.
            if (string.IsNullOrEmpty(uniqueId))
                return;
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                StrategyRunWindowManager.Instance.CloseStrategyRunWindow(uniqueId);
            });
        }

        /// <summary>
        /// 关闭策略详情页窗口
        /// </summary>
        public void closeStrategyDetailWindow(dynamic dic = null)
        {
            // The argument is ignored here, and the detail page window is closed without any key.
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                StrategyRunWindowManager.Instance.CloseStrategyDetailPageWindow();
            });
        }
        
        /// <summary>
        /// 问题反馈
        /// </summary>
        public void openFeedbackWindow(dynamic dic = null)
        {
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // The helper is passed the application's main window.
                CefWindowHelper.ShowCommonFeedbackWindow(System.Windows.Application.Current.MainWindow);
            });
        }

        /// <summary>
        /// web端传的函数数据传递给本地使用
        /// </summary>
        public void registerLocalIndicatorData(dynamic dic = null)
        {
            string indicatorId = cefWebCenter.instance.getProperty<string>(dic, "indicatorId");
            // Same guard as above: if "indicatorId" is missing or empty, nothing is passed on.
            if (string.IsNullOrEmpty(indicatorId))
            {
                return;
            }
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                IndicatorWindowManager.Instance.PassIndicatorValueToFront(indicatorId);
            }); 
        }
    }
}
