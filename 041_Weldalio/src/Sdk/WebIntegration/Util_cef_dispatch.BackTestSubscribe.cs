/*
 * Subscribes a web page to strategy backtest results for one market, code, period and script, and
 * streams each result back to a JavaScript callback as JSON. Request fields are read from the
 * page's argument object, and a key built from them indexes `_mapStrategySubscribeInfoToGuid`, the
 * map shared across calls. An earlier subscription under an equal key is cancelled before the new
 * one's guid is stored in its place.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.Json;
using CefSharp;
using Weldalio.Context.Interface;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Indicator;

namespace Weldalio.Sdk.WebIntegration
{
    internal partial class Util_cef_dispatch : base_cef_dispatch
    {

        /// <summary>
        /// 获取策略
        /// </summary>
        public void RequestAndSubscribeStrategyBackTestData(dynamic dic = null)
        {
            try
            {
                var market = cefWebCenter.get_instance().getStringProperty(dic, "market");
                var code = cefWebCenter.get_instance().getStringProperty(dic, "code");
                var scriptId = cefWebCenter.get_instance().getStringProperty(dic, "scriptId");
                var intPeriod = cefWebCenter.get_instance().getProperty<int>(dic, "period");
                IJavascriptCallback callback = cefWebCenter.get_instance().getCallbackProperty(dic, "success");

                // A missing string, a period of zero or less, or no success callback ends the
                // request silently, with no subscription and no callback.
                if (string.IsNullOrEmpty(market) || (string.IsNullOrEmpty(code)) || string.IsNullOrEmpty(scriptId) || intPeriod <= 0 || callback is null)
                {
                    return;
                }

                var current = new StrategySubscribeInfo
                {
                    security = new Weldalio.Core.Security(market, code),
                    period = intPeriod,
                    scriptId = scriptId
                };

                // Removing and unsubscribing the previous guid first means a repeat request with
                // the same market, code, period and script replaces the old backtest instead of
                // running beside it.
                if (_mapStrategySubscribeInfoToGuid.TryRemove(current, out var oldGuid))
                {
                    WeldalioContextHelper.IndictorEngine?.UnsubscribeBacktest(oldGuid);
                }

                var redrawAction = new Action<ApiResponse>((data) =>
                {
                    var strategyData = data?.GetFirstStrategy();

                    if (strategyData is null)
                    {
                        Logger.Error("empty data");
                        return;
                    }

                    var strategyJsonStr = JsonSerializer.Serialize(strategyData);

                    // The JavaScript callback can be disposed once its page is gone; the result is
                    // then dropped and only an error is logged.
                    if (callback is not null && !callback.IsDisposed)
                    {
                        callback.ExecuteAsync(strategyJsonStr);
                        return;
                    }

                    Logger.Error("Invalid callback");
                });

                // A period id with no match among the supported periods still gets a Period built
                // from the id with an empty name.
                Weldalio.Core.Period period = _supportedPeriods.FirstOrDefault(p => p.GetRealId() == intPeriod) ?? new Weldalio.Core.Period(intPeriod, string.Empty);
                Guid guid = WeldalioContextHelper.IndictorEngine?.SubscribeBacktest(current.security, period, scriptId, redrawAction, true);

                // Keeps the new guid so the next identical request can find and cancel this
                // subscription.
                _mapStrategySubscribeInfoToGuid[current] = guid;
            }
            catch (Exception e)
            {
                // Only the message is logged, and the page's callback is never called on failure.
                LoggerAi.Error("RequestAndSubscribeStrategyBackTestData 错误: " + e.Message);
            }
        }

    }
}
