/*
 * Handles a page request to stop a strategy backtest subscription. It reads market, code, scriptId
 * and period from the dynamic argument and builds a StrategySubscribeInfo key from them. It
 * atomically removes that key from the shared `_mapStrategySubscribeInfoToGuid` map, passes the
 * removed value to the indicator engine, and reports success back to the page.
 */
using CefSharp;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Indicator;
using Weldalio.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Syleren.Identity.Client;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO.Compression;
using System.Net.Http;
using System.Windows.Forms;
using MessageBox = System.Windows.MessageBox;

namespace Weldalio.Sdk.WebIntegration
{
    internal partial class Util_cef_dispatch : base_cef_dispatch
    {
        private class CustomBlock
        {
            public int id { get; set; }

            public int isSelect { get; set; }

            public string name { get; set; }

            public int num { get; set; }

            public string query { get; set; }
        }

        private class ElfBase
        {
            public string stock { get; set; }

            public string showcode { get; set; }

            public string name { get; set; }

            public string py { get; set; }

            public string pyjc { get; set; }
        }

        private class ElfWithMarket : ElfBase
        {
            public string market { get; set; }
        }

        public void UnsubscribeStrategyBackTestData(dynamic dic = null)
        {
            try
            {

                var market = cefWebCenter.instance.getStringProperty(dic, "market");
                var code = cefWebCenter.instance.getStringProperty(dic, "code");
                // The page's "scriptId" is the script id and its "period" the numeric period.
                var scriptId = cefWebCenter.instance.getStringProperty(dic, "scriptId");
                var intPeriod = cefWebCenter.instance.getProperty<int>(dic, "period");
                // The method returns with no callback when any text field is null or empty, or
                // when period is zero or negative.
                if (string.IsNullOrEmpty(market) || string.IsNullOrEmpty(code) || string.IsNullOrEmpty(scriptId) || intPeriod <= 0) return;

                var current = new StrategySubscribeInfo
                {
                    security = new Core.Security(market, code),
                    period = (int)intPeriod,
                    scriptId = (string)scriptId
                };
                // `TryRemove` makes repeat requests harmless: only the first call for an equal key
                // reaches the engine and reports success, and later ones do nothing.
                if (_mapStrategySubscribeInfoToGuid.TryRemove(current, out var info))
                {
                    // The null-conditional call skips the engine when none is present, yet success
                    // is still reported.
                    WeldalioContextHelper.IndictorEngine?.UnsubscribeBacktest(info);
                    cefWebCenter.CallSuccess(dic, "success");
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so the page gets no success callback.
                LoggerAi.Error($"UnsubscribeStrategyBackTestData 错误: {e.Message}");
            }
        }
    }
}
