/*
 * Handles two calls from the embedded Chromium page that install or remove a script as a candle
 * indicator. Each queues its work onto the WPF UI thread and reads "scriptId" from the dynamic
 * argument. It then looks the script up in the shared manager singleton and changes the SHSZ
 * layout's candle indicators. Next it clears the indicator cache and notifies install listeners,
 * and finally reports success. An empty id or an unknown script is reported through the error
 * callback instead.
 */
using System;
using System.Windows;
using CefSharp;
using Weldalio.Context;
using Weldalio.ContextImpl;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Util;

namespace Weldalio.Sdk.WebIntegration
{
    /// <summary>
    ///     PineScript 相关的 JSBridge 方法：安装、卸载
    /// </summary>
    partial class Util_cef_dispatch
    {
        /// <summary>
        ///     安装 PineScript
        /// </summary>
        public void installPineScript(dynamic dic = null)
        {
            // BeginInvoke queues the work and returns at once, so the page learns the outcome only
            // through the CallSuccess or CallError callback.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                var scriptId = cefWebCenter.instance.getStringProperty(dic, "scriptId");
                // A null or empty id fails with "scriptId is empty" and leaves the indicators
                // unchanged.
                if (!string.IsNullOrEmpty(scriptId))
                {
                    IPineScript pineScript = Singleton<PineScriptManagerImpl>.GetInstance().GetScriptByID(scriptId);
                    if (pineScript != null)
                    {
                        // The indicator is added only under the SHSZ layout key.
                        AddCandleIndicator(QuotationLayoutKeys.SHSZ, scriptId, pineScript);
                        // The cache is cleared and listeners are notified only after the indicator
                        // change and before success is reported.
                        IndicatorConfigManager.Instance.ClearCandleCache();
                        Singleton<PineScriptManagerImpl>.GetInstance().NotifyInstallChanged();
                        cefWebCenter.CallSuccess(dic, "success");
                    }
                    else
                    {
                        cefWebCenter.CallError(dic, "script not exist");
                    }
                }
                else
                {
                    cefWebCenter.CallError(dic, "scriptId is empty");
                }
            }));
        }

        /// <summary>
        ///     卸载 PineScript
        /// </summary>
        public void unInstallPineScript(dynamic dic = null)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                var scriptId = cefWebCenter.instance.getStringProperty(dic, "scriptId");
                if (!string.IsNullOrEmpty(scriptId))
                {
                    IPineScript pineScript = Singleton<PineScriptManagerImpl>.GetInstance().GetScriptByID(scriptId);
                    // Records whether the lookup found the script, whichever branch follows.
                    Logger.Error($"GetScriptByID result: {(pineScript != null ? "found" : "null")}", true);
                    if (pineScript != null)
                    {
                        // Mirrors install and removes the indicator only from the SHSZ layout.
                        RemoveCandleIndicator(QuotationLayoutKeys.SHSZ, scriptId, pineScript);
                        IndicatorConfigManager.Instance.ClearCandleCache();
                        Singleton<PineScriptManagerImpl>.GetInstance().NotifyInstallChanged();
                        cefWebCenter.CallSuccess(dic, "success");
                    }
                    else
                    {
                        cefWebCenter.CallError(dic, "script not exist");
                    }
                }
                else
                {
                    cefWebCenter.CallError(dic, "scriptId is empty");
                }
            }));
        }
    }
}
