/*
 * Browser-side calls reach the WPF client through the `SecuredMethod` entry points below, which
 * cover indicator creation, the indicator square windows, notifications and warning records. Each
 * method reads named values from the dynamic argument with `cefWebCenter.instance.getProperty`. It
 * then queues the real work on the WPF dispatcher with `InvokeAsync` and returns without waiting
 * for it. Several calls use `Send` priority so their window work runs ahead of other queued
 * dispatcher work.
 */
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk.Monitor;
using Weldalio.Sdk.Warn;
using Weldalio.UI;
using Weldalio.Util;
using Weldalio.DataModel.Business;
using System;
using System.ComponentModel;
using System.Security;

namespace Weldalio.CompositeControl.WebIntegration
{
    public partial class Util_cef_dispatch : base_cef_dispatch
    {
        [SecuredMethod("createNewIndicator", "新建公式", EnableNotes = true, Description = "新创建一个公式")]
        public void createNewIndicator(dynamic dic)
        {
            // The lambda is async so it can await the window call on the UI thread. Exceptions are
            // caught inside it because the caller has already returned by the time it runs.
            System.Windows.Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                try
                {
                    string fileContent = cefWebCenter.instance.getProperty<string>(dic, "sourceCode");
                    string typeName = cefWebCenter.instance.getProperty<string>(dic, "paramJson");
                    // Both values are required; if either is missing or empty, nothing is shown
                    // and nothing is logged.
                    if (string.IsNullOrEmpty(fileContent) || string.IsNullOrEmpty(typeName)) return;
                    // `sourceCode` arrives as a JSON-encoded string and is unwrapped to raw text
                    // here. `paramJson` is passed on unchanged as the type name.
                    fileContent = JsonHelper.DeserializeObjectByString<string>(fileContent);
                    // The new indicator window always opens against this fixed `Security`,
                    // whatever the caller sends.
                    Security security = new Security(Markets.ShangHaiFutures, "au9999");
                    await IndicatorWindowManager.Instance.ShowNewIndicatorWinAsync(fileContent, security, typeName);
                }
                catch (Exception ex)
                {
                    APMLogger.AddQuoteExceptionAndLocal(ex, "createNewIndicator");
                }

            });
       }

        [SecuredMethod("showIndicatorPublishSquareWindow", "关闭创建公式模块窗口", EnableNotes = true, Description = "关闭创建公式模块窗口")]
        public void showIndicatorPublishSquareWindow(dynamic dic)
        {
            // `DispatcherPriority.Send` is the highest dispatcher priority, so this window call is
            // processed before normal-priority items already queued.
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                string indicatorId = cefWebCenter.instance.getProperty<string>(dic, "indicatorId");
                string type = cefWebCenter.instance.getProperty<string>(dic, "type");
                var titleName = cefWebCenter.instance.getProperty<string>(dic, "titleName");

                // The values are read as id, type and title but passed to `ShowWindow` in the
                // order type, id, title.
                IndicatorSquarePublishWindowManager.Instance.ShowWindow(type, indicatorId, titleName);
            },
            System.Windows.Threading.DispatcherPriority.Send);
        }

        /// <summary>
        /// 关闭指标广场上架窗口(复用上架窗口)
        /// </summary>
        /// <param name="dic"></param>
        [SecuredMethod("closeIndicatorPublishSquareWindow", "关闭上架窗口", EnableNotes = true, Description = "关闭上架窗口")]
        public void closeIndicatorPublishSquareWindow(dynamic dic)
        {
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                string indicatorId = cefWebCenter.instance.getProperty<string>(dic, "indicatorId");
                // The indicator's reviewing status is updated before the shared publish window is
                // closed.
                IndicatorWindowManager.Instance.UpdateReviewingIndicatorStatus(indicatorId);
                IndicatorSquarePublishWindowManager.Instance.CloseWindow();
            },
            System.Windows.Threading.DispatcherPriority.Send);
        }

        /// <summary>
        /// 打开指标广场窗口
        /// </summary>
        /// <param name="dic"></param>
        [SecuredMethod("openIndicatorSquareWindow", "打开指标广场窗口", EnableNotes = true, Description = "打开指标广场窗口")]
        public void openIndicatorSquareWindow(dynamic dic)
        {
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // `Application.MainWindow` is read inside the dispatcher callback, on the UI
                // thread that owns the application object.
                var mainWindow = System.Windows.Application.Current.MainWindow;
                IndicatorSquareWindowManager.Instance.ShowWindow(mainWindow);
            },
            System.Windows.Threading.DispatcherPriority.Send);
        }

        /// <summary>
        /// 显示通知
        /// </summary>
        /// <param name="dic"></param>
        [SecuredMethod("showNotification", "显示通知", EnableNotes = true, Description = "显示通知")]
        public void showNotification(dynamic dic = null)
        {
            // Unlike the other methods, the input is read and checked on the calling thread, so an
            // empty message is logged and dropped before anything is queued.
            string message = cefWebCenter.instance.getProperty<string>(dic, "message");
            string type = cefWebCenter.instance.getProperty<string>(dic, "type");
            if(string.IsNullOrEmpty(message))
            {
                LogHelper.Quote.LogError("js showNotification, message is empty.");
                return;
            }    
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // Only the exact value "failed" selects the fail icon; any other type, including
                // null, shows the success icon.
                var icon = type == "failed" ? TipIconKeys.Fail : TipIconKeys.Success;
                MessageTipWindowShow.GlobalTipShow(message, icon, null, 3);
            }
            ); ;
        }

        [SecuredMethod("deleteWarn", "删除预警", EnableNotes = true, Description = "删除预警")]
        public void deleteWarn(dynamic dic = null)
        {
            string id = cefWebCenter.instance.getProperty<string>(dic, "id");
            LogHelper.Quote.LogInfo("deleteIndicator,id:" + id);
            // `Split` without options keeps empty entries, so "a,,b" yields three ids, the middle
            // one empty. A single id with no commas yields a one-element array.
            string[] warnIdList = id.Split(',');
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                WarnManager.NotifyDeleteWarnDataByFront(warnIdList);
            }); ;
        }

        [SecuredMethod("triggerRecordRead", "预警历史已读", EnableNotes = true, Description = "预警历史已读")]
        public void triggerRecordRead(dynamic dic = null)
        {
            string type = cefWebCenter.instance.getProperty<string>(dic, "type");
            LogHelper.Quote.LogInfo("triggerRecordRead,type:" + type);
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // The type string is forwarded unchanged to `WarnManager`, which decides which
                // trigger records count as read.
                WarnManager.NotifyWarnTriggerReadedByFront(type);
            }); ;

        }

    }
}
