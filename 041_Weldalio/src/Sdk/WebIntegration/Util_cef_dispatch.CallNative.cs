/*
 * Handles calls from a page's script by reading a command code and an argument from the passed
 * dictionary, running the matching handler, then answering through the page's success or error
 * callback. Unknown codes fire only the error callback, and exceptions are logged rather than
 * rethrown.
 */
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using CefSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Security.Cryptography;
using System.Collections.Concurrent;
using Weldalio.Indicator;
using System.Text.Json;

namespace Weldalio.Sdk.WebIntegration
{
    // This class acts as callback from H5 page so that the program can
    // then react to changes or invoke controls.
    internal partial class Util_cef_dispatch : base_cef_dispatch
    {
        /// <summary>
        /// 处理Js传过来的参数
        /// </summary>
        /// <param name="dic">Js传过来的参数</param>
        private async void JS_CallNative(dynamic dic)
        {
            try
            {
                JsonSerializer.Serialize(dic as IDictionary<string, object>);
                IJavascriptCallback successCallback =
                    cefWebCenter.instance.getCallbackProperty(dic, "success");
                IJavascriptCallback errorCallback =
                    cefWebCenter.instance.getCallbackProperty(dic, "error");
                // The value under _id picks the handler, while the "sid" value is passed to that
                // handler as its argument.
                dynamic sid = cefWebCenter.instance.getProperty<int>(dic, _id);
                dynamic nsid = cefWebCenter.instance.getProperty<int>(dic, "sid");

                switch (sid)
                {
                    case 1000:
                        OnNotifyShowGuestWindow(nsid);
                        break;
                    case 1001:
                        await OnUpdatePassport(nsid);
                        break;
                    default:
                        // Unmatched codes call error without arguments and return early, so
                        // success never fires for them.
                        if (errorCallback != null)
                        {
                            await errorCallback.ExecuteAsync();
                        }
                        return;
                }

                // Reached only after code 1000 or 1001 has been handled, and a missing callback is
                // skipped.
                if (successCallback != null)
                {
                    await successCallback.ExecuteAsync();
                }
            }
            catch (Exception e)
            {
                // Because the method is async void, an exception not caught here would not reach
                // any caller, so the message and stack trace are logged together.
                Weldalio.Core.Protocols.Logger.Error(e.Message + e.StackTrace, true);
            }
        }
    }
}
