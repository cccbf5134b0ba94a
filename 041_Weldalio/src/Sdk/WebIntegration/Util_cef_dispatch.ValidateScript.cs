/*
 * Reads script text from a browser message, has the indicator engine validate it against the
 * current security or a fixed fallback, and sends the JSON result back to the page.
 */
using CefSharp;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.DataModel.Business;
using Weldalio.Indicator;
using System;
using System.Collections.Concurrent;
using System.Dynamic;
using System.IO.Compression;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text.Json;
using System.Windows;
using System.Windows.Forms;

namespace Weldalio.Sdk.WebIntegration
{
    internal partial class Util_cef_dispatch : base_cef_dispatch
    {
        /// <summary>
        /// Being async void, this returns no task to the caller, so failures surface only through
        /// the catch below.
        /// </summary>
        private async void ValidateScript(dynamic dic)
        {
            try
            {
                var scriptCode = cefWebCenter.instance.getStringProperty(dic, "scriptCode");
                // A missing or empty script ends here without any reply to the page.
                if (string.IsNullOrEmpty(scriptCode)) return;
                var _Security = Helpers._Security;
                if (Security.IsNullOrBad(_Security))
                {
                    // With no usable current security, validation runs against a fixed security on
                    // Markets.USHA.
                    _Security = Core.Security.FromString(Markets.USHA, "600000");
                }

                // If IndictorEngine is null, the null-conditional yields null and awaiting it
                // throws, which the catch handles.
                ValidateScriptResponse result = await WeldalioContextHelper.IndictorEngine?.ValidateScript(_Security, scriptCode);
                var response = JsonSerializer.Serialize(result);
                Weldalio.Core.Protocols.Logger.Info(response);
                cefWebCenter.CallSuccess(dic, response);
            }
            catch (Exception ex)
            {
                // Errors are only logged; no failure callback reaches the page.
                LoggerAi.Error("ValidateScript 错误: " + ex.Message);
            }
        }
    }
}
