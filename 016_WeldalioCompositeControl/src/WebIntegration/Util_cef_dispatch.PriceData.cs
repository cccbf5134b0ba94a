/*
 * Bridges page calls to option-page data held by the OptionPageHelper singleton, keyed by the
 * "code" path that each call carries. The three getters read that path, fetch a string from the
 * helper and pass it back through the page's "success" callback. The two setters forward
 * page-supplied text to the helper without replying. The getters are async void, so their own
 * try/catch is where their failures are handled. The setters have no such guard.
 */
using CefSharp;
using CefSharp.Wpf;
using Weldalio.Sdk;
using Weldalio.Util;
using System;

namespace Weldalio.CompositeControl.WebIntegration
{
    public partial class Util_cef_dispatch : base_cef_dispatch
    {       
        /// <summary>
        /// Fetches the data before looking up the callback, so a failure in the helper is logged
        /// even when the page supplied no callback.
        /// </summary>
        public async void getAllVolatilityData(dynamic dic)
        {
            try
            {
                string fullPath = cefWebCenter.instance.getProperty<string>(dic, "code");
                string data = OptionPageHelper.GetInstance().GetAllVolatilityData(fullPath);
                IJavascriptCallback deltacallback = cefWebCenter.instance.GetCallbackProperty(dic, "success");
                // A missing or already disposed callback is skipped silently, and the fetched
                // string is dropped.
                if (deltacallback != null && (!deltacallback.IsDisposed))
                {
                    await deltacallback.ExecuteAsync(data);
                }
            }
            catch (Exception ex)
            {
                // On failure the callback is not invoked, so the page gets no reply at all rather
                // than an error value.
                APMLogger.AddQuoteExceptionAndLocal(ex, "Util_cef_dispatch.getAllVolatilityData", "");
            }
        }

        /// <summary>
        /// Follows the same flow as getAllVolatilityData but returns the latest-price string.
        /// </summary>
        public async void getAllLatestPriceData(dynamic dic)
        {
            try
            {
                string fullPath = cefWebCenter.instance.getProperty<string>(dic, "code");
                string data = OptionPageHelper.GetInstance().GetAllLatestPriceData(fullPath);
                IJavascriptCallback deltacallback = cefWebCenter.instance.GetCallbackProperty(dic, "success");
                if (deltacallback != null && (!deltacallback.IsDisposed))
                {
                    await deltacallback.ExecuteAsync(data);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "Util_cef_dispatch.getAllLatestPriceData", "");
            }
        }

        /// <summary>
        /// Follows the same flow as the other getters but returns the selected-price string.
        /// </summary>
        public async void getSelectedPriceData(dynamic dic)
        {
            try
            {
                string fullPath = cefWebCenter.instance.getProperty<string>(dic, "code");
                string data = OptionPageHelper.GetInstance().GetSelectedPriceData(fullPath);
                IJavascriptCallback deltacallback = cefWebCenter.instance.GetCallbackProperty(dic, "success");
                if (deltacallback != null && (!deltacallback.IsDisposed))
                {
                    await deltacallback.ExecuteAsync(data);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "Util_cef_dispatch.getSelectedPriceData", "");
            }
        }

        /// <summary>
        /// Unlike the getters, there is no try/catch, so a failed property read or helper call
        /// propagates to whoever dispatched it.
        /// </summary>
        public void setSelectedPriceData(dynamic dic)
        {
            string fullPath = cefWebCenter.instance.getProperty<string>(dic, "code");
            string selectedPriceData = cefWebCenter.instance.getProperty<string>(dic, "priceData");
            OptionPageHelper.GetInstance().SetSelectedPriceData(selectedPriceData, fullPath);
        }


        public void showClientMSG(dynamic dic)
        {
            string fullPath = cefWebCenter.instance.getProperty<string>(dic, "code");
            string msg = cefWebCenter.instance.getProperty<string>(dic, "msg");
            // The helper takes the message first and the path second, the reverse of the order in
            // which they are read.
            OptionPageHelper.GetInstance().ShowClientMSG(msg, fullPath);
        }
    }
}
