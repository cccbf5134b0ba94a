/*
 * Decides whether the focused element inside a CefSharp browser takes text input, and also wires
 * custom schemes and URL interception callbacks. IsWebActiveControl runs a small script in the
 * main frame and blocks until it returns. It caches the answer per browser for 500 ms and also
 * keeps a copy with no expiry, which is used only when evaluation throws. ActiveInputEnabled
 * forces a true result whenever a value is known. IsWebBrowserActivate applies the same check to a
 * WPF input element.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using CefSharp;
using CefSharp.WinForms;
using Microsoft.Extensions.Caching.Memory;
using Weldalio.Context;

namespace Weldalio.Sdk.WebIntegration
{
    public static class CefBrowserHelper
    {
        /// <summary>
        /// The last expression is the script's value: true for a contentEditable element, otherwise
        /// the element's tag name.
        /// </summary>
        private static readonly string ScriptString = @"
            var element = document.activeElement;
            element.isContentEditable || element.localName;
        ";
        private static readonly TimeSpan Interval = new TimeSpan(0, 0, 0, 0, 500);
        /// <summary>
        /// Matched against the lowercased script result, so a result of "INPUT" matches "input".
        /// </summary>
        private static readonly HashSet<string> _inputElements = new HashSet<string>
        {
            "input",
            "textarea",
            "iframe"
        };
        private const int EXPIRATION_MS = 500;
        public static bool ActiveInputEnabled { get; set; }

        public static bool IsWebActiveControl(IBrowser browser)
        {
            try
            {
                bool isWebActiveControl = false;
                // Both caches are keyed by browser.GetHashCode(), so a repeat call within 500 ms
                // skips the script.
                if (_localCache.TryGetValue(browser.GetHashCode(), out object isActiveControl))
                {
                    isWebActiveControl = Convert.ToBoolean(isActiveControl);
                }
                else
                {
                    Task<JavascriptResponse> task = browser.MainFrame.EvaluateScriptAsync(ScriptString, "about:blank", 1, Interval);
                    if (!task.IsCanceled)
                    {
                        // Blocks the calling thread until evaluation finishes, and any failure
                        // goes to the catch below.
                        JavascriptResponse estimateTask = task.Result;
                        if (estimateTask != null && estimateTask.Success && estimateTask.Result != null)
                        {
                            string elementName = Convert.ToString(estimateTask.Result).ToLower();
                            // A contentEditable div yields "true" and counts as input; a focused
                            // button yields "button" and does not.
                            isWebActiveControl = elementName == "true" || _inputElements.Contains(elementName);
                            _localCache.Set(browser.GetHashCode(), isWebActiveControl, TimeSpan.FromMilliseconds(EXPIRATION_MS));
                            // This copy never expires and is read only by the catch block as the
                            // last known answer.
                            _localCacheError.Set(browser.GetHashCode(), isWebActiveControl);
                        }
                    } 
                }
                // Non-short-circuit OR: when ActiveInputEnabled is set, the result is true
                // whatever the page reports.
                return ActiveInputEnabled | isWebActiveControl;
            }
            catch (Exception ex)
            {
                WeldalioContextHelper.WeldalioContext.GetInterface<ILogger>()?.Error(ex.Message);
                if (_localCacheError.TryGetValue(browser.GetHashCode(), out object errISActive))
                {
                    bool isWebActiveControl = Convert.ToBoolean(errISActive);
                    return ActiveInputEnabled | isWebActiveControl;
                }
                // With no earlier successful evaluation the result is false, even when
                // ActiveInputEnabled is set.
                return false;
            }
        }

        public static MemoryCache _localCache = new MemoryCache(new MemoryCacheOptions());
        public static MemoryCache _localCacheError = new MemoryCache(new MemoryCacheOptions());

        public static bool IsWebBrowserActivate(IInputElement input) 
        {
            // Any other kind of input element gives false without running a script.
            return input is ChromiumWebBrowser webBrowser && IsWebActiveControl(webBrowser.GetBrowser());
        }

        public static void RegisterCustomScheme(ref CefSettings cefSetting, string schemeName, string domainName, Func<string, int, string, string> callback)
        {
            cefSetting.RegisterScheme(new CefCustomScheme()
            {
                DomainName = domainName,
                SchemeName = schemeName,
                SchemeHandlerFactory = new CustomSchemeHandlerFactory(callback)
            });
        }

        public static void RegisterInterceptBeforeBrowser(CefWinformBrowser cefWinformBrowser, ChromiumWebBrowser webBrowser
            , List<Regex> MatchRegexs, Func<IWebBrowser, IBrowser, IFrame, string, bool> callback)
        {
            // Callbacks are registered only when the browser's request handler is an
            // AdapterRequestHandler. Every regex maps to the same callback and replaces an
            // existing entry for that regex.
            if (webBrowser.RequestHandler is AdapterRequestHandler adapterRequestHandler)
            {
                MatchRegexs.ForEach(regex =>
                {
                    cefWinformBrowser.RegexsToCallbacks[regex] = callback;
                });
            }
        }
    }
}
