/*
 * Turns JSON request parameters into market-data subscriptions and one-shot realtime queries, and
 * hands every pushed result to a caller-supplied onPush callback. The quote subscribe methods
 * share one path: read securities and fields from p, build a parameter through
 * Accessor.ParameterFactory, subscribe, attach a ParseDataPushed handler that reshapes the payload
 * into string-keyed dictionaries, and return a PushWrapperDisposable whose disposal closes the
 * wrapper. The draw-line and chat-room subscriptions instead use a resolved service or the
 * push-channel aggregator, and return null when that source is unavailable. Per-call size limits
 * apply to the realtime, history and sort requests unless IsOpcSource lets the request skip them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Protocols;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PPCAggragetorEvent = Weldalio.PPC.InterfaceRequest.IPPCAggragetorEvent;
using Weldalio.PPC;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// SDK adapter for realtime market data + subscription push.
    /// </summary>
    public partial class PipeServiceSdkAdapter
    {
        // --- Subscription types ---
        private IDisposable SubscribeRealtimeImpl(JsonElement p, Action<object> onPush)
        {
            // The realtime subscription passes the whole securities array to the factory, whereas
            // the candle, tick and trend subscriptions below use only the first security.
            var securities = ParseSecurities(p);
            var fields = ParseFields(p);

            var param = Accessor.ParameterFactory.Realtime.Create(securities, fields);
            var w = Accessor.SubscribeRealtime(param);

            var wrapper = w;
            wrapper.ParseDataPushed += (sender, data) =>
            {
                try
                {
                    // If data.Data is null, dict is null and a push with data = null is still
                    // sent. Two keys that stringify alike make ToDictionary throw
                    // ArgumentException, which the catch below logs, and that push is dropped.
                    var dict = data.Data?.ToDictionary(
                        kv => kv.Key.ToString(),
                        kv => kv.Value.ToDictionary(
                            fv => fv.Key.FieldID.ToString(),
                            fv => ConvertFieldValue(fv.Value, false)));
                    // For example, a push for 2 securities with 3 fields each produces an outer
                    // dictionary of 2 entries, each holding 3 FieldID-keyed values.
                    onPush(new { isSuccess = true, data = dict });
                }
                catch (Exception ex)
                {
                    // Only the failing push is lost; the handler stays attached and later pushes
                    // are still forwarded.
                    Console.Error.WriteLine($"[SdkAdapter] SubscribeRealtime push error: {ex.Message}");
                }
            };

            // Disposal calls Close on the wrapper. The ParseDataPushed handler is not detached
            // here.
            return new PushWrapperDisposable(() => wrapper.Close());
        }

        /// <summary>序列化 SDK 推送的 Data：
        /// {"securityId": [{fieldId: value, ...}, ...]}  // List per security
        /// </summary>
        private static object SerializeQuoteSubscribeData(IQuoteSubscribeData data)
        {
            // Unlike the realtime push, each security maps to a list of rows, kept in the order
            // the SDK yields them. Values go through ConvertTrendFieldValue rather than
            // ConvertFieldValue.
            var sub = data.Data;
            if (sub == null) return null;
            // 每个 security 返回多行数据（List），不是单行字典
            return sub.ToDictionary(
                kv => kv.Key.ToString(),
                kv => kv.Value
                    .Select(row => row.ToDictionary(
                        fv => fv.Key.FieldID.ToString(),
                        fv => ConvertTrendFieldValue(fv.Value, false)))
                    .ToList());
        }

        private IDisposable SubscribeIntradayCandleImpl(JsonElement p, Action<object> onPush)
        {
            var securities = ParseSecurities(p);
            var fields = ParseFields(p);
            // The integer is cast straight to RightStatus with no range check, and GetInt32 throws
            // if the property is not a number. When the property is absent, SrcData is used.
            var adjustType = p.TryGetProperty("adjustType", out var adjEl) ? (RightStatus)adjEl.GetInt32() : RightStatus.SrcData;
            // The period defaults to id 5, and PeriodFromId maps that id to the period passed to
            // the factory.
            var periodId = p.TryGetProperty("period", out var perEl) ? perEl.GetInt32() : 5;
            var period = PeriodFromId(periodId);

            // Only securities[0] is subscribed, so an empty securities array throws
            // IndexOutOfRangeException before any subscription is made.
            var param = Accessor.ParameterFactory.Candle.Create(securities[0], fields, adjustType, period);
            var w = Accessor.SubscribeIntradayCandle(param);

            var wrapper = w;
            wrapper.ParseDataPushed += (sender, data) =>
            {
                try
                {
                    var result = SerializeQuoteSubscribeData(data);
                    onPush(new { isSuccess = true, data = result });
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine($"[SdkAdapter] SubscribeIntradayCandle push error: {ex.Message}");
                }
            };

            return new PushWrapperDisposable(() => wrapper.Close());
        }

        private IDisposable SubscribeTickImpl(JsonElement p, Action<object> onPush)
        {
            var securities = ParseSecurities(p);
            var fields = ParseFields(p);
            // tradeClass defaults to Stock. It is passed to SubscribeTick, not to the parameter
            // factory.
            var tradeClass = p.TryGetProperty("tradeClass", out var tcEl) ? (TradeClass)tcEl.GetInt32() : TradeClass.Stock;

            var param = Accessor.ParameterFactory.Tick.Create(securities[0], fields);
            var w = Accessor.SubscribeTick(param, tradeClass);

            var wrapper = w;
            wrapper.ParseDataPushed += (sender, data) =>
            {
                try
                {
                    var result = SerializeQuoteSubscribeData(data);
                    onPush(new { isSuccess = true, data = result });
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine($"[SdkAdapter] SubscribeTick push error: {ex.Message}");
                }
            };

            return new PushWrapperDisposable(() => wrapper.Close());
        }

        private IDisposable SubscribeIntradayTickImpl(JsonElement p, Action<object> onPush)
        {
            var securities = ParseSecurities(p);
            var fields = ParseFields(p);

            // The intraday tick subscription takes no tradeClass; otherwise it matches
            // SubscribeTickImpl.
            var param = Accessor.ParameterFactory.Tick.Create(securities[0], fields);
            var w = Accessor.SubscribeIntradayTick(param);

            var wrapper = w;
            wrapper.ParseDataPushed += (sender, data) =>
            {
                try
                {
                    var result = SerializeQuoteSubscribeData(data);
                    onPush(new { isSuccess = true, data = result });
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine($"[SdkAdapter] SubscribeIntradayTick push error: {ex.Message}");
                }
            };

            return new PushWrapperDisposable(() => wrapper.Close());
        }

        private IDisposable SubscribeTrendImpl(JsonElement p, Action<object> onPush)
        {
            var securities = ParseSecurities(p);
            var fields = ParseFields(p);
            // tradeClass works as in SubscribeTickImpl: the cast is unchecked and the value
            // defaults to Stock.
            var tradeClass = p.TryGetProperty("tradeClass", out var tcEl) ? (TradeClass)tcEl.GetInt32() : TradeClass.Stock;

            var param = Accessor.ParameterFactory.Trend.Create(securities[0], fields);
            var w = Accessor.SubscribeTrend(param, tradeClass);

            var wrapper = w;
            wrapper.ParseDataPushed += (sender, data) =>
            {
                try
                {
                    var result = SerializeQuoteSubscribeData(data);
                    onPush(new { isSuccess = true, data = result });
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine($"[SdkAdapter] SubscribeTrend push error: {ex.Message}");
                }
            };

            return new PushWrapperDisposable(() => wrapper.Close());
        }

        private IDisposable SubscribeIntradayTrendImpl(JsonElement p, Action<object> onPush)
        {
            var securities = ParseSecurities(p);
            var fields = ParseFields(p);

            // As with the other single-security subscriptions, any securities after the first are
            // ignored.
            var param = Accessor.ParameterFactory.Trend.Create(securities[0], fields);
            var w = Accessor.SubscribeIntradayTrend(param);

            var wrapper = w;
            wrapper.ParseDataPushed += (sender, data) =>
            {
                try
                {
                    var result = SerializeQuoteSubscribeData(data);
                    onPush(new { isSuccess = true, data = result });
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine($"[SdkAdapter] SubscribeIntradayTrend push error: {ex.Message}");
                }
            };

            return new PushWrapperDisposable(() => wrapper.Close());
        }
        // --- Draw-line multi-subscription (uses local IDrawLineSubscriptionService interface) ---
        private IDisposable SubscribeDrawLineImpl(string subscribeId, JsonElement p, Action<object> onPush)
        {
            // If the service is not registered, null is returned rather than a disposable, so the
            // caller gets no handle to dispose.
            if (!McpBridge.TryResolve<IDrawLineSubscriptionService>(out var drawLineSvc))
            {
                Console.Error.WriteLine("[SdkAdapter] SubscribeDrawLine: IDrawLineSubscriptionService not registered");
                return null;
            }

            var targets = ParseDrawLineTargets(p);
            if (targets.Count == 0)
            {
                Console.Error.WriteLine("[SdkAdapter] SubscribeDrawLine: no valid targets");
                return null;
            }

            // The service pushes Newtonsoft JObjects. Each one is re-serialized to text and parsed
            // with System.Text.Json so that onPush receives a JsonElement like the other parsed
            // payloads.
            Action<JObject> innerOnPush = (JObject evt) =>
            {
                try
                {
                    var payload = JsonDocument.Parse(evt.ToString(Formatting.None));
                    // Clone detaches the element from the document so it stays valid after the
                    // finally block disposes the document. The finally also runs when onPush
                    // throws, and the outer catch then logs that error.
                    try { onPush(payload.RootElement.Clone()); }
                    finally { payload.Dispose(); }
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine($"[SdkAdapter] SubscribeDrawLine push error: {ex.Message}");
                }
            };

            // subscribeId and the filtered targets go to the service unchanged, and the service's
            // own disposable is returned.
            return drawLineSvc.Subscribe(subscribeId, targets, innerOnPush);
        }

        private static List<DrawLineSubscriptionTarget> ParseDrawLineTargets(JsonElement p)
        {
            var list = new List<DrawLineSubscriptionTarget>();
            // When p is not an object or has no targets array, the list is empty and
            // SubscribeDrawLineImpl logs and returns null.
            if (p.ValueKind != JsonValueKind.Object) return list;
            if (!p.TryGetProperty("targets", out var arr) || arr.ValueKind != JsonValueKind.Array) return list;
            foreach (var elem in arr.EnumerateArray())
            {
                if (elem.ValueKind != JsonValueKind.Object) continue;
                // GetString throws InvalidOperationException if market, code or period is present
                // but is neither a string nor null. A null value becomes an empty string, and the
                // target is then rejected.
                var market = elem.TryGetProperty("market", out var m) ? (m.GetString() ?? "") : "";
                var code = elem.TryGetProperty("code", out var c2) ? (c2.GetString() ?? "") : "";
                var period = elem.TryGetProperty("period", out var per) ? (per.GetString() ?? "") : "";
                var cloudId = elem.TryGetProperty("cloud_id", out var cid) && cid.ValueKind == JsonValueKind.String
                    ? cid.GetString()
                    : null;
                var indKey = elem.TryGetProperty("indicator_key", out var ik) && ik.ValueKind == JsonValueKind.String
                    ? ik.GetString()
                    : null;
                // A target is kept only when market, code and period are non-empty and cloud_id is
                // a string parsing to a positive long. For example, "42" is kept, while "0", "-3",
                // "abc" or the number 42 are dropped. indicator_key is optional and becomes null
                // unless it is a string.
                if (!string.IsNullOrEmpty(market) && !string.IsNullOrEmpty(code) && !string.IsNullOrEmpty(period)
                    && !string.IsNullOrEmpty(cloudId) && long.TryParse(cloudId, out var cidLong) && cidLong > 0)
                {
                    list.Add(new DrawLineSubscriptionTarget
                    {
                        Market = market,
                        Code = code,
                        Period = period,
                        CloudId = cloudId!,
                        IndicatorKey = indKey,
                    });
                }
            }
            return list;
        }

        // --- AgentChatRoom subscription ---
        private IDisposable SubscribeAgentChatRoomImpl(Action<object> onPush)
        {
            // A null Instance and an uninitialized aggregator both leave aggregator null, which
            // takes the early return.
            PPCAggragetorEvent aggregator = Weldalio.PPC.PersonalizedPushChannel.Instance?.PPCAggragetorEvent;

            if (aggregator == null)
            {
                Console.Error.WriteLine("[SdkAdapter] SubscribeAgentChatRoom: PersonalizedPushChannel aggregator not initialized");
                return null;
            }
            Action<Weldalio.PPC.AgentChatRoomDataChangeData> handler = data =>
            {
                try
                {
                    // The change data is forwarded as the SDK object itself, without reshaping.
                    // The log line runs only after onPush returns without throwing.
                    onPush(data);
                    Weldalio.Core.Protocols.Logger.Info($"[GMS] AgentChatRoom Subscribe push DataChange{ data?.ID}", true);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine($"[SdkAdapter] SubscribeAgentChatRoom push error: {ex.Message}");
                }
            };

            // The handler is kept in a local so that the same delegate reference can be passed to
            // Unsubscribe on disposal.
            aggregator.Subscribe<AgentChatRoomDataChangeData>(handler);
            Weldalio.Core.Protocols.Logger.Info($"[GMS] AgentChatRoom Subscribe Success!", true);

            return new PushWrapperDisposable(() =>
            {
                try
                {
                    // Unsubscribe errors are logged and swallowed, so disposing never throws from
                    // here.
                    aggregator.Unsubscribe<AgentChatRoomDataChangeData>(handler);
                    Weldalio.Core.Protocols.Logger.Info($"[GMS] AgentChatRoom UnSubscribe!", true);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine($"[SdkAdapter] SubscribeAgentChatRoom unsubscribe error: {ex.Message}");
                }
            });
        }

        private static bool CheckRealtimeLimits(JsonElement p, Security[] securities, QuoteField[] fields)
        {
            // An OPC source skips both checks. Limits are inclusive: 200 securities and 20 fields
            // pass, while 201 or 21 fail.
            if (IsOpcSource(p))
                return true;
            if (securities.Length > 200)
                return false;
            if (fields.Length > 20)
                return false;
            return true;
        }

        private static object CreatePerCallLimitError(string key1, int val1, string key2, int val2)
        {
            // Every limit failure shares this shape. detail records the two named limits, for
            // example "maxCount=500,maxOffset=1000", not the values actually requested.
            return new
            {
                isSuccess = false,
                error = "data_access_limited",
                message = "request exceeds per-call policy",
                detail = $"{key1}={val1},{key2}={val2}"
            };
        }

        private object CheckHistoryLimits(JsonElement p, Security[] securities, QuoteField[] fields)
        {
            // A null return means the request is allowed; otherwise the error object is returned
            // to the caller as the response.
            if (IsOpcSource(p))
                return null;
            // Both violations report the same detail, so a caller cannot tell whether the security
            // count or the field count exceeded the limit.
            if (securities.Length > 1)
                return CreatePerCallLimitError("maxSecurities", 1, "maxFields", 10);
            if (fields.Length > 10)
                return CreatePerCallLimitError("maxSecurities", 1, "maxFields", 10);
            return null;
        }

        private object CheckSortLimits(JsonElement p, int count, int offset, QuoteField[] fields)
        {
            if (IsOpcSource(p))
                return null;
            // Any one of the three conditions fails the request, and the field limit of 10 is not
            // named in the detail. For example, count 500 with offset 1000 passes, while count 501
            // fails.
            if (count > 500 || offset > 1000 || fields.Length > 10)
                return CreatePerCallLimitError("maxCount", 500, "maxOffset", 1000);
            return null;
        }

        // --- Realtime methods ---

        private async Task<object> RealtimeAsync(JsonElement p)
        {
            // Accessor is read once so that parameter creation and the request use the same
            // instance.
            var accessor = Accessor;
            var securities = ParseSecurities(p);
            var fields = ParseFields(p);

            // The inline error has the same fields and detail as
            // CreatePerCallLimitError("maxSecurities", 200, "maxFields", 20).
            if (!CheckRealtimeLimits(p, securities, fields))
                return new { isSuccess = false, error = "data_access_limited", message = "request exceeds per-call policy", detail = $"maxSecurities={200},maxFields={20}" };

            var param = accessor.ParameterFactory.Realtime.Create(securities, fields);
            var result = await accessor.RequestRealtimeDataAsync(param);

            // result is IRealtimeReplyData which has Data (IDictionary<Security, IDictionary<QuoteField, object>>)
            var dict = result?.Data?.ToDictionary(
                kv => kv.Key.ToString(),
                kv => kv.Value.ToDictionary(
                    fv => fv.Key.FieldID.ToString(),
                    fv => fv.Value is Security sec ? (object)sec.ToString() : fv.Value));

            return new { isSuccess = true, data = dict };
        }

        private async Task<object> IntradayRealtimeAsync(JsonElement p)
        {
            var accessor = Accessor;
            var securities = ParseSecurities(p);
            var fields = ParseFields(p);

            if (!CheckRealtimeLimits(p, securities, fields))
                return CreatePerCallLimitError("maxSecurities", 200, "maxFields", 20);

            var param = accessor.ParameterFactory.Realtime.Create(securities, fields);
            // This method differs from RealtimeAsync only in calling the intraday request and in
            // building its limit error through CreatePerCallLimitError.
            var result = await accessor.RequestIntradayRealtimeDataAsync(param);

            var dict = result?.Data?.ToDictionary(
                kv => kv.Key.ToString(),
                kv => kv.Value.ToDictionary(
                    fv => fv.Key.FieldID.ToString(),
                    fv => fv.Value is Security sec ? (object)sec.ToString() : fv.Value));

            return new { isSuccess = true, data = dict };
        }
    }
}
