/*
 * Handlers the embedded browser page calls by name, each reading its arguments from the passed
 * object through cefWebCenter and answering through an optional "success" JavaScript callback. The
 * version string is cached in _version after the first successful read, and the share-success
 * popup is built once and then reused.
 */
using CefSharp;
using CefSharp.Wpf;
using Weldalio.Sdk.DrawLineTool;
using Weldalio.Sdk;
using Weldalio.Util;
using System;
using System.Windows;

namespace Weldalio.CompositeControl.WebIntegration
{
    public partial class Util_cef_dispatch : base_cef_dispatch
    {
        /// <summary>
        /// Created lazily on the UI thread and reused, so repeated notifications reopen the same
        /// popup.
        /// </summary>
        private DrwaLineShareSuccessPopup _drwaLineShareSuccessPopup;

        public async void getInnerVersion(Object o = null)
        {
            if (string.IsNullOrEmpty(_version))
            {
                _version = ApplicationHelper.GetExeVersion();
                // A second read is made only if the first came back empty; if both are empty, the
                // page gets an empty innerVersion and the next call tries again.
                if (string.IsNullOrEmpty(_version))
                {
                    _version = ApplicationHelper.GetExeVersion();

                }
            }
            IJavascriptCallback callback = cefWebCenter.instance.GetCallbackProperty(o, "success");
            // 异步回调
            if (callback != null && !callback.IsDisposed)
            {
                // The JSON is built by concatenation, so version 1.2.3 is sent as
                // {"innerVersion":"1.2.3"}.
                await callback.ExecuteAsync("{\"innerVersion\":\"" + _version + "\"}");
            }

        }

        public async void getDrawLineData(Object dic = null)
        {
            IJavascriptCallback callback = cefWebCenter.instance.GetCallbackProperty(dic, "success");
            // 异步回调
            if (callback != null && !callback.IsDisposed)
            {
                await callback.ExecuteAsync(DrawLineShareHelper.DrawLineSharedData);
            }
        }

        public void drawLineShareSuccessNotify(Object dic = null)
        {
            // The popup is a WPF element, so it must be touched on the UI thread; Invoke blocks
            // the caller until that work finishes.
            Application.Current.Dispatcher.Invoke(() =>
            {

                if (_drwaLineShareSuccessPopup == null)
                {
                    _drwaLineShareSuccessPopup = new DrwaLineShareSuccessPopup("发布成功，", "去看看");
                }

                _drwaLineShareSuccessPopup.PlacementTarget = LayoutWindowManager.PrimaryWindow;
                _drwaLineShareSuccessPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
                // This lifts the popup by a quarter of the main window's height, so an
                // 800-pixel-high window gives an offset of -200.
                _drwaLineShareSuccessPopup.VerticalOffset = -1 * LayoutWindowManager.PrimaryWindow.ActualHeight / 4;
                _drwaLineShareSuccessPopup.IsOpen = true;

            });
        }
        public async void updateShareDrawLineData(Object dic = null)
        {
            bool result = false;
            if (dic != null)
            {
                string marketId = cefWebCenter.instance.getProperty<string>(dic, "marketId");
                string stockCode = cefWebCenter.instance.getProperty<string>(dic, "stockCode");
                string period = cefWebCenter.instance.getProperty<string>(dic, "period");
                string oldShareId = cefWebCenter.instance.getProperty<string>(dic, "oldShareId");
                string newShareId = cefWebCenter.instance.getProperty<string>(dic, "newShareId");
                // Both ids must parse as long; otherwise the helper is skipped and result stays
                // false.
                if (long.TryParse(oldShareId, out var oldId) && long.TryParse(newShareId, out var newId))
                {
                    result = DrawLineShareHelper.UpdateSubscribedSharePlan(marketId, stockCode, period, oldId, newId);
                }
            }

            IJavascriptCallback callback = cefWebCenter.instance.GetCallbackProperty(dic, "success");
            // 异步回调
            if (callback != null && !callback.IsDisposed)
            {
                string successState = result ? "true" : "false";
                // This yields {"success":true} or {"success":false}, with the value sent as a JSON
                // boolean rather than a string.
                string resultData = "{\"success\":" + successState + "}";
                await callback.ExecuteAsync(resultData);
            }

        }
    }



}
