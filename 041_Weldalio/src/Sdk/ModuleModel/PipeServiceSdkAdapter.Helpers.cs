/*
 * Helper half of the pipe adapter: it turns front-end JSON parameters into SDK calls and flattens
 * SDK replies into plain objects for JSON serialization. Parameters arrive as JsonElement and are
 * read by the Parse/Get/Try helpers into securities, fields, periods and time ranges. Quote
 * replies are turned by the Build*Rows methods into lists of dictionaries keyed by field id, each
 * with a "time" entry in Unix seconds or milliseconds. Outcomes come back as anonymous objects
 * with a success flag. A static HttpClient serves a POST proxy under a five-second budget, and
 * nested IDisposable classes own push subscriptions: a three-second auction poller and a
 * lease-bound self-stock listener.
 */
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Api;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataAccess;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.ModuleModel.LumiPrimary;
using Weldalio.Sdk.ModuleModel.PrisalinPrimary;
using Weldalio.UGC.Service;
using Newtonsoft.Json.Linq;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Pipe Service SDK适配器
    ///
    /// 集中管理所有从前端调用的方法，职责：
    /// - 解析前端传入的参数
    /// - 调用底层C#
    /// - 将返回结果序列化为JSON
    /// - 处理异常
    /// </summary>
    public partial class PipeServiceSdkAdapter
    {
        #region 字段和构造函数

        /// <summary>
        /// Static, so every proxy request sent by SendAndReadHttpPostAsync reuses one client and
        /// its connection pool.
        /// </summary>
        private static readonly System.Net.Http.HttpClient _httpClient = new();

        /// <summary>
        /// 通用 HTTP 代理的总预算（连接 + 发送 + 读响应体）。
        /// 注意：HttpClient.Timeout 不覆盖「流式读取响应体」，所以我们随同请求内部的
        /// CancellationTokenSource 也包含 Content.ReadAsStringAsync() 的执行。
        /// </summary>
        private static readonly TimeSpan HttpProxyTimeout = TimeSpan.FromSeconds(5);

        /// <summary>
        /// The adapter is built once, on the first read of Value; the default Lazy mode makes that
        /// construction thread-safe.
        /// </summary>
        private static readonly System.Lazy<PipeServiceSdkAdapter> _instance = new System.Lazy<PipeServiceSdkAdapter>(() => new PipeServiceSdkAdapter());

        /// <summary>
        /// Preserve writes $id/$ref metadata so shared or cyclic object graphs serialize without
        /// throwing; AllowNamedFloatingPointLiterals writes NaN and Infinity as named strings
        /// instead of failing.
        /// </summary>
        private static readonly JsonSerializerOptions _jsonOpts = new JsonSerializerOptions
        {
            ReferenceHandler = System.Text.Json.Serialization.ReferenceHandler.Preserve,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals
        };

        #endregion

        #region 基础服务相关方法

        /// <summary>
        /// 获取目录名为客户端的Entry列表，只返回可见项
        /// 返回子级时仅返回其可见项
        /// </summary>
        public object ListClientDirectories()
        {
            var context = WeldalioContextHelper.WeldalioContext;
            // Null when the entry interface is not registered or when it returns null; both cases
            // give the empty list below.
            var entries = context.GetInterface<IClawEntry>()?.GetAllEntries();

            var result = new List<ClientDirectoryEntry>();

            if (entries == null)
            {
                // On a null entry list the extra quote-page item is not inserted, so the caller
                // gets an empty list.
                return result;
            }

            foreach (var entry in entries)
            {
                if (entry.IsVisible)
                {
                    var visibleEntry = new ClientDirectoryEntry
                    {
                        Id = entry.UniqueId,
                        Name = entry.Key,
                        Children = new List<ClientDirectoryEntry>()
                    };

                    // Only one level of children is copied; sub-entries of sub-entries are
                    // dropped, and hidden children are skipped even under a visible parent.
                    if (entry.SubEntries?.Any() == true)
                    {
                        foreach (var subEntry in entry.SubEntries)
                        {
                            if (subEntry.IsVisible)
                            {
                                visibleEntry.Children.Add(new ClientDirectoryEntry
                                {
                                    Id = subEntry.UniqueId,
                                    Name = subEntry.Key,
                                    Children = new List<ClientDirectoryEntry>()
                                });
                            }
                        }
                    }

                    result.Add(visibleEntry);
                }
            }
            // Inserts at index 1, after the first visible entry, or at 0 when nothing is visible.
            // With [A, B] the result is [A, 个股, B]; with [] it is [个股].
            result.Insert(Math.Min(1, result.Count), new ClientDirectoryEntry
            {
                Id = Weldalio.Context.Misc.PageNames.QuotationPage,
                Name = "个股",
                Children = new List<ClientDirectoryEntry>()
            });
            return result;
        }

        /// <summary>
        /// 获取 Cookie，没有 Cookie 时返回 no_cookie 错误。
        /// </summary>
        private object GetCookie()
        {
            // Each step of the chain is null-conditional, so a missing accessor or context
            // provider is treated like an empty cookie.
            var cookie = Accessor?.ContextProvider?.Cookie;
            if (string.IsNullOrEmpty(cookie))
            {
                // Records the rejection reason on the current diagnostics object, if one is
                // attached to this call.
                PipeLocalDiagnostics.Current.Value?.Reject("no_cookie");
                return new { success = false, error = "no_cookie" };
            }
            return new { success = true, data = cookie };
        }

        private object IsFavoritePage(JsonElement p)
        {
            // The property must be a JSON string or null; any other kind makes GetString throw
            // InvalidOperationException.
            var artifactId = p.TryGetProperty("artifactId", out var a) ? a.GetString() ?? "" : "";
            // A missing or empty artifactId yields null rather than false, so callers can tell
            // "not asked" apart from "not a favourite".
            if (string.IsNullOrEmpty(artifactId)) return null;
            var clawEntry = WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>();
            bool ok = clawEntry.IsFavoritePage(artifactId);
            return ok;
        }

        /// <summary>
        /// HTTP POST 代理，供前端 JS 绕过 CORS 限制
        /// </summary>
        private async Task<object> HttpPostAsync(JsonElement p)
        {
            var (url, headers) = ParseUrlHeaders(p);
            // A missing or null body is sent as an empty string.
            var body = p.TryGetProperty("body", out var bb) ? bb.GetString() ?? "" : "";
            if (string.IsNullOrEmpty(url))
                return new { success = false, error = "url_required" };

            // The budget starts here, so header handling below already counts against the five
            // seconds.
            using var timeoutCts = new CancellationTokenSource(HttpProxyTimeout);
            // Content-Type is lifted out of the caller's headers because StringContent needs it as
            // a constructor argument; form-urlencoded is the default.
            var contentType = headers.TryGetValue("Content-Type", out var ct) ? ct : "application/x-www-form-urlencoded";
            // Always overwrites any caller-supplied Cookie with the context cookie, so the front
            // end cannot pick the session sent upstream.
            headers["Cookie"] = WeldalioContextHelper.DataAccessor.ContextProvider.Cookie;
            // Removed because StringContent already carries it; left in, the header loop would add
            // a second Content-Type value to the content headers.
            headers.Remove("Content-Type");

            // The using on timeoutCts keeps its token alive until this awaited call completes.
            return await RunHttpWithBudgetAsync(
                () => SendAndReadHttpPostAsync(url, body, contentType, headers, timeoutCts.Token));
        }

        /// <summary>
        /// 把"任务执行"挂在一个受控 5s 预算上：
        /// - fetch 完成：直接返回结果
        /// - 5s 时间到：返回 timeout 错误
        /// </summary>
        private static async Task<object> WaitHttpWithBudgetAsync(Task<string> fetch)
        {
            // The delay is not tied to the fetch's token, so the budget fires on its own even if
            // cancellation is never observed.
            var timeoutTask = Task.Delay(HttpProxyTimeout, CancellationToken.None);
            var winner = await Task.WhenAny(fetch, timeoutTask).ConfigureAwait(false);

            // On timeout the fetch task is not awaited and keeps running; the caller gets an error
            // object carrying a message such as "http proxy timeout after 5s".
            if (winner == timeoutTask)
            {
                return new
                {
                    success = false,
                    error = "http_proxy_timeout",
                    message = $"http proxy timeout after {HttpProxyTimeout.TotalSeconds}s"
                };
            }

            // Awaiting the finished fetch rethrows its exception, such as HttpRequestException or
            // OperationCanceledException, to the caller instead of turning it into an error
            // object.
            var content = await fetch.ConfigureAwait(false);
            return new { success = true, data = content };
        }

        /// <summary>
        /// 实际的 HTTP POST 发送 + 读取响应体，统一受 ct 控制（响应体读取也会取消）。
        /// HttpRequestMessage 和 HttpResponseMessage 使用 using 确保 finally 一定执行。
        /// </summary>
        private static async Task<string> SendAndReadHttpPostAsync(
            string url,
            string body,
            string contentType,
            Dictionary<string, string> headers,
            CancellationToken ct)
        {
            using var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, url)
            {
                Content = new System.Net.Http.StringContent(body, Encoding.UTF8, contentType)
            };
            // Each header goes to the request headers first; names that belong to content, such as
            // Content-Length, are rejected there and fall back to the content headers.
            foreach (var kv in headers)
            {
                if (!request.Headers.TryAddWithoutValidation(kv.Key, kv.Value))
                    request.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
            }

            // 超时 token 同时覆盖连接 / 发送 / 响应体读完，
            // 五秒之内任一阶段没完成都会 OperationCanceled。
            using var response = await _httpClient
                .SendAsync(request, ct)
                .ConfigureAwait(false);
            // The body is read before the status check, so on a non-2xx response
            // EnsureSuccessStatusCode throws HttpRequestException and the body is discarded.
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return content;
        }

        #endregion

        #region 自选股FetchSelfStock
        public async Task<object> SelfStockFetch()
        {
            var manager = this.SelfStockManager;
            // Not initialized is reported as an error object; a null result further down returns
            // null instead.
            if (manager == null) return new { success = false, error = "selfstock_not_initialized" };

            var result = await manager.GetAllSecurities();
            if (result != null) {
                // Market and code are sent as strings, one object per security, in the order the
                // manager returns them.
                var list = result.Select(x => new
                {
                    market = x.Market.ToString(),
                    code = x.Code.ToString()
                }).ToList();
                return new { success = true, list = list };
            }
            return null;
        }

        #endregion

        #region 数据处理辅助方法

        /// <summary>
        /// Flattens each timestamp into one row: "time" holds Unix seconds, and every field is
        /// stored under its FieldID as text, e.g. field 7 with value 10.5 gives row["7"] = 10.5.
        /// </summary>
        private static List<Dictionary<string, object>> BuildTimeSeriesRows(ITimeTableReplyData result, Period period)
        {
            var rows = new List<Dictionary<string, object>>();
            if (result?.TimeToDictionary == null) return rows;

            foreach (var entry in result.TimeToDictionary)
            {
                var row = new Dictionary<string, object>();
                // Both branches use the same ToUnixSeconds conversion, so day-or-longer and
                // intraday periods produce the same time value.
                if (period.IsOverDay)
                {
                    row["time"] = ToUnixSeconds(entry.Key);
                }
                else
                {
                    row["time"] = ToUnixSeconds(entry.Key);
                }

                foreach (var field in entry.Value)
                {
                    row[field.Key.FieldID.ToString()] = ConvertFieldValue(field.Value);
                }

                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Each element of reply.data is one candle as a field dictionary; a candle without
        /// date_time, or with an unparsable date, gets no "time" key.
        /// </summary>
        private static List<Dictionary<string, object>> BuildCandleRows(CandleReplyDataV2 reply, Period period)
        {
            var rows = new List<Dictionary<string, object>>();
            if (reply?.data == null) return rows;

            foreach (var fieldDict in reply.data)
            {
                var row = new Dictionary<string, object>();

                // 只有分钟线数据特殊处理
                if (fieldDict.TryGetValue(QuoteFields.date_time, out var tf))
                {
                    if (period.IsMinute)
                    {
                        // Minute candles carry their time already as a number, which is copied
                        // unchanged.
                        row["time"] = tf.ValueAsInt64();
                    }
                    else
                    {
                        // Day-and-longer candles carry an eight-digit yyyyMMdd string; it parses
                        // to local midnight and is then turned into Unix seconds.
                        if (DateTime.TryParseExact(tf.ValueAsString(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var parsed))
                        {
                            row["time"] = ToUnixSeconds(parsed);
                        }
                    }
                }

                // date_time is also copied under its own FieldID key, next to the derived "time".
                foreach (var pair in fieldDict)
                {
                    row[pair.Key.FieldID.ToString()] = ConvertFieldValue(pair.Value);
                }

                rows.Add(row);
            }

            return rows;
        }

        private static List<Dictionary<string, object>> BuildTrendRows(ITimeTableReplyData result)
        {
            var rows = new List<Dictionary<string, object>>();
            if (result?.TimeToDictionary == null) return rows;

            foreach (var entry in result.TimeToDictionary)
            {
                var row = new Dictionary<string, object>();
                // Eight hours are added before conversion, e.g. a key of 01:30 becomes 09:30 and
                // is then read as local time if its Kind is Unspecified.
                row["time"] = ToUnixSeconds(entry.Key.AddHours(8));

                foreach (var field in entry.Value)
                {
                    row[field.Key.FieldID.ToString()] = ConvertFieldValue(field.Value);
                }

                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Tick rows use milliseconds. The keyed TimeToDictionary wins when it has entries; the
        /// flat Data list is used only when that dictionary is empty.
        /// </summary>
        private static List<Dictionary<string, object>> BuildTickRows(ITimeTableReplyData result)
        {
            var rows = new List<Dictionary<string, object>>();
            if (result?.TimeToDictionary == null) return rows;

            if (result.TimeToDictionary.Count > 0)
            {
                foreach (var timeEntry in result.TimeToDictionary)
                {
                    // Timestamps with a null field map are skipped, so they produce no row at all.
                    if (timeEntry.Value != null)
                    {
                        var row = new Dictionary<string, object>();
                        row["time"] = ToUnixMilliseconds(timeEntry.Key);
                        foreach (var f in timeEntry.Value)
                        {
                            row[f.Key.FieldID.ToString()] = ConvertFieldValue(f.Value, useMilliseconds: true);
                        }
                        rows.Add(row);
                    }
                }
            }
            else if (result.Data != null)
            {
                foreach (var dict in result.Data)
                {
                    var row = new Dictionary<string, object>();
                    foreach (var pair in dict)
                    {
                        if (pair.Key.Equals(QuoteFields.date_time))
                        {
                            // The time is taken from the date_time field itself; rows from Data
                            // that lack that field get no "time" key.
                            long unixTime = GetUnixTime(pair.Value);
                            row["time"] = unixTime;
                        }
                        row[pair.Key.FieldID.ToString()] = ConvertFieldValue(pair.Value, useMilliseconds: true);
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }

        /// <summary>
        /// Returns milliseconds since the Unix epoch. A DateTime goes through ToUniversalTime, so
        /// an Unspecified kind is treated as local; a long is assumed to be milliseconds already
        /// and passes through; anything else, null included, gives 0.
        /// </summary>
        private static long GetUnixTime(object value)
        {
            var EpochUtc = new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero);
            switch (value)
            {
                case DateTime dateTime:
                    return (long)(new DateTimeOffset(dateTime.ToUniversalTime()) - EpochUtc).TotalMilliseconds;
                case DateTimeOffset dateTimeOffset:
                    return (long)(dateTimeOffset - EpochUtc).TotalMilliseconds;
                case long l:
                    return l;
                default:
                    return 0;
            }
        }

        private static long ToUnixSeconds(DateTime dt)
        {
            // MinValue and MaxValue act as "no time" markers and map to 0 instead of an extreme
            // epoch value.
            if (dt == DateTime.MinValue || dt == DateTime.MaxValue)
            {
                return 0;
            }

            if (dt.Kind == DateTimeKind.Unspecified)
            {
                // Unspecified times are read as local, so DateTimeOffset applies the machine's UTC
                // offset.
                dt = DateTime.SpecifyKind(dt, DateTimeKind.Local);
            }
            try
            {
                var dto = new DateTimeOffset(dt);
                return dto.ToUnixTimeSeconds();
            }
            catch (ArgumentOutOfRangeException)
            {
                // Thrown when the local offset pushes the UTC value outside the DateTime range,
                // which is possible only near the edges; the result then falls back to 0.
                return 0;
            }
        }

        private static long ToUnixSeconds(DateTimeOffset dto)
        {
            return dto.ToUnixTimeSeconds();
        }

        /// <summary>
        /// Same guards and local-time rule as ToUnixSeconds, but the result is in milliseconds.
        /// </summary>
        private static long ToUnixMilliseconds(DateTime dt)
        {
            if (dt == DateTime.MinValue || dt == DateTime.MaxValue)
            {
                return 0;
            }

            if (dt.Kind == DateTimeKind.Unspecified)
            {
                dt = DateTime.SpecifyKind(dt, DateTimeKind.Local);
            }
            try
            {
                var dto = new DateTimeOffset(dt);
                return dto.ToUnixTimeMilliseconds();
            }
            catch (ArgumentOutOfRangeException)
            {
                return 0;
            }
        }

        private static long ToUnixMilliseconds(DateTimeOffset dto)
        {
            return dto.ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// Makes a field value JSON-friendly: securities become their string form, date values
        /// become Unix seconds or milliseconds, and null becomes the integer 0; every other value
        /// is returned unchanged.
        /// </summary>
        private static object ConvertFieldValue(object value, bool useMilliseconds = false)
        {
            if (value is Security sec)
            {
                return sec.ToString();
            }

            if (value is DateTime dt)
            {
                return useMilliseconds ? ToUnixMilliseconds(dt) : ToUnixSeconds(dt);
            }

            if (value is DateTimeOffset dto)
            {
                return useMilliseconds ? dto.ToUnixTimeMilliseconds() : dto.ToUnixTimeSeconds();
            }

            return value ?? 0;
        }

        /// <summary>
        /// Like ConvertFieldValue, except that a DateTime is shifted forward eight hours and always
        /// returned in seconds, whatever useMilliseconds says.
        /// </summary>
        private static object ConvertTrendFieldValue(object value, bool useMilliseconds = false)
        {
            if (value is Security sec)
            {
                return sec.ToString();
            }

            if (value is DateTime dt)
            {
                return ToUnixSeconds(dt.AddHours(8));
            }

            if (value is DateTimeOffset dto)
            {
                return useMilliseconds ? dto.ToUnixTimeMilliseconds() : dto.ToUnixTimeSeconds();
            }

            return value ?? 0;
        }

        private sealed class QueryCloudMapParam : Weldalio.Core.Interfaces.DataAccess.Business.IQueryCloudMapParameters
        {
            /// <summary>
            /// Defaults to "1.0.0" unless a caller sets it.
            /// </summary>
            public string AppVersion { get; set; } = "1.0.0";
        }

        /// <summary>
        /// Reads timeRange in a fixed precedence: tradeDate first, then offset with toLatest set to
        /// true, then beginTime/endTime in Unix seconds; returns null when none of these match.
        /// </summary>
        private IBaseTimeRange ParseTimeRange(JsonElement p)
        {
            if (!p.TryGetProperty("timeRange", out var tr)) return null;

            var builder = Accessor.ParameterFactory.Builders.CreateTimeRange();

            if (tr.TryGetProperty("tradeDate", out var td))
            {
                // A negative int wraps in the uint cast, e.g. -1 becomes 4294967295.
                return builder.FromEarliest().ToLatest().OnTradeDate((uint)td.GetInt32()).Build();
            }

            // GetBoolean throws if toLatest is not a JSON boolean; offset is used only when
            // toLatest is true.
            if (tr.TryGetProperty("offset", out var off) && tr.TryGetProperty("toLatest", out var tl) && tl.GetBoolean())
            {
                return builder.FromOffSet((uint)off.GetInt32()).ToLatest().Build();
            }

            if (tr.TryGetProperty("beginTime", out var b) && tr.TryGetProperty("endTime", out var e))
            {
                // Unix seconds are turned into local wall-clock DateTime values before being
                // handed to the builder.
                var begin = DateTimeOffset.FromUnixTimeSeconds(b.GetInt64()).LocalDateTime;
                var end = DateTimeOffset.FromUnixTimeSeconds(e.GetInt64()).LocalDateTime;
                return builder.From(begin).To(end).Build();
            }

            return null;
        }

        private static int GetCandleOffset(JsonElement p, int defaultValue)
        {
            if (p.TryGetProperty("timeRange", out var tr) &&
                tr.TryGetProperty("offset", out var off) &&
                off.TryGetInt32(out var offset))
            {
                // Clamps into 1..9999: 0 or a negative gives 1 and 20000 gives 9999, while a
                // missing or non-integer offset falls back to defaultValue.
                return Math.Max(1, Math.Min(offset, 9999));
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns true only when both times are integer Unix seconds inside the DateTimeOffset
        /// range and begin is not after end.
        /// </summary>
        private static bool TryGetUnixTimeRange(JsonElement p, out System.DateTimeOffset beginTime, out System.DateTimeOffset endTime)
        {
            beginTime = System.DateTimeOffset.MinValue;
            endTime = System.DateTimeOffset.MinValue;

            if (!p.TryGetProperty("timeRange", out var tr) ||
                !tr.TryGetProperty("beginTime", out var b) ||
                !tr.TryGetProperty("endTime", out var e) ||
                !b.TryGetInt64(out var begin) ||
                !e.TryGetInt64(out var end))
            {
                return false;
            }

            try
            {
                beginTime = System.DateTimeOffset.FromUnixTimeSeconds(begin);
                endTime = System.DateTimeOffset.FromUnixTimeSeconds(end);
                // When begin is after end the outputs keep the parsed values but the method still
                // returns false.
                return beginTime <= endTime;
            }
            catch (ArgumentOutOfRangeException)
            {
                return false;
            }
        }

        /// <summary>
        /// Only ids 5 and 11 through 24 are known; any other id returns false with a null period.
        /// </summary>
        private static bool TryPeriodFromId(int id, out Period period)
        {
            switch (id)
            {
                case 5: period = Periods.day; return true;
                case 11: period = Periods.week; return true;
                case 12: period = Periods.month; return true;
                case 13: period = Periods.season; return true;
                case 14: period = Periods.year; return true;
                case 15: period = Periods.one_min; return true;
                case 16: period = Periods.five_min; return true;
                case 17: period = Periods.fifteen_min; return true;
                case 18: period = Periods.thirty_min; return true;
                case 19: period = Periods.sixty_min; return true;
                case 20: period = Periods.three_min; return true;
                case 21: period = Periods.five_sec; return true;
                case 22: period = Periods.ten_sec; return true;
                case 23: period = Periods.fifteen_sec; return true;
                case 24: period = Periods.thirty_sec; return true;
                default:
                    period = null;
                    return false;
            }
        }

        private static Period PeriodFromId(int id)
        {
            // An unknown id still yields a Period built from the number itself, e.g. 7 becomes
            // Period(7, "7").
            return TryPeriodFromId(id, out var period) ? period : new Period(id, id.ToString());
        }

        private static Security[] ParseSecurities(JsonElement p)
        {
            if (!p.TryGetProperty("securities", out var sa)) return Array.Empty<Security>();
            // Each item needs string "market" and "code" properties; GetProperty throws
            // KeyNotFoundException when one is missing, and the market string is converted through
            // the explicit Market cast.
            return sa.EnumerateArray().Select(s => Security.FromString(
                (Market)s.GetProperty("market").GetString(),
                s.GetProperty("code").GetString())).ToArray();
        }

        private static QuoteField[] ParseFields(JsonElement p)
        {
            if (!p.TryGetProperty("fields", out var fa)) return Array.Empty<QuoteField>();
            // Each number becomes a quote field looked up under TradeClass.Security; a negative
            // number wraps in the uint cast.
            return fa.EnumerateArray().Select(f => DataModelConstants.GetQuoteField((uint)f.GetInt32(), TradeClass.Security)).ToArray();
        }

        #endregion

        internal IDisposable BindOwnedSelfStock(PrimaryBusinessLease owner, Func<object, Task> send)
        {
            // Checked before the manager so a stale lease fails first, even when the self-stock
            // manager is not ready.
            owner.RequireCurrent();
            // The returned object is the caller's only handle; disposing it ends the subscription.
            return new OwnedSelfStockSubscription(
                this.SelfStockManager ?? throw new PrimaryProductException("not_ready"),
                owner,
                send);
        }

        private sealed class AuctionRequest
        {
            /// <summary>
            /// One auction query: security, fields, the trading date the poll is bound to, an
            /// auction type string and whether that date is a trade day.
            /// </summary>
            public Security Security;
            public QuoteField[] Fields;
            public DateTime Date;
            public string AuctionType;
            public bool IsTradeDay;
        }

        /// <summary>Owns the polling task and its cancellation lifecycle.</summary>
        private sealed class AuctionSubscription : IDisposable
        {
            /// <summary>
            /// Cancels the polling delay; disposed in RunAsync's finally once the loop has ended.
            /// </summary>
            private readonly CancellationTokenSource _stop = new CancellationTokenSource();
            /// <summary>
            /// Shared by Emit and Dispose so that no push can start after Dispose has returned.
            /// </summary>
            private readonly object _gate = new object();
            private bool _disposed;

            public AuctionSubscription(PipeServiceSdkAdapter owner, AuctionRequest request, JObject initial, Action<object> push)
            {
                // The polling task is started without being awaited; it stops only through Dispose
                // or by ending on its own.
                _ = RunAsync(owner, request, initial, push);
            }

            private void Emit(JObject value, Action<object> push)
            {
                // The JObject goes through text into a System.Text.Json document; Clone lets the
                // pushed element outlive the disposal of doc.
                using var doc = JsonDocument.Parse(value.ToString(Newtonsoft.Json.Formatting.None), default(JsonDocumentOptions));
                lock (_gate)
                {
                    if (!_disposed)
                    {
                        push(doc.RootElement.Clone());
                    }
                }
            }

            private async Task RunAsync(PipeServiceSdkAdapter owner, AuctionRequest request, JObject initial, Action<object> push)
            {
                var token = _stop.Token;
                try
                {
                    // The initial snapshot is always pushed first, and its text is the baseline
                    // for change detection.
                    Emit(initial, push);
                    var previous = initial.ToString(Newtonsoft.Json.Formatting.None);

                    while (!token.IsCancellationRequested)
                    {
                        // Polls every three seconds; Dispose cancels this delay, and the resulting
                        // OperationCanceledException leaves the loop.
                        await Task.Delay(TimeSpan.FromSeconds(3), token).ConfigureAwait(false);
                        // Once request.Date no longer equals AuctionToday, a final "ended" message
                        // is pushed and polling stops, so the client has to subscribe again.
                        if (request.Date != AuctionToday)
                        {
                            Emit(new JObject { ["success"] = true, ["ended"] = true, ["message"] = "当天订阅已结束，请重新订阅", ["date"] = request.Date.ToString("yyyy-MM-dd") }, push);
                            return;
                        }

                        try
                        {
                            var current = await owner.ReadAuctionAsync(request).ConfigureAwait(false);
                            // A result that arrives after the date changed is dropped; the next
                            // pass then sends the ended message.
                            if (request.Date != AuctionToday)
                            {
                                continue;
                            }

                            var serialized = current.ToString(Newtonsoft.Json.Formatting.None);
                            // Only changed snapshots are pushed, compared as compact JSON text, so
                            // unchanged polls send nothing.
                            if (serialized != previous)
                            {
                                Emit(current, push);
                                previous = serialized;
                            }
                        }
                        catch (Exception ex) when (!token.IsCancellationRequested)
                        {
                            // A failed read is pushed as an error object and polling goes on; once
                            // cancellation is requested the filter lets the exception reach the
                            // outer handlers.
                            Emit(new JObject { ["success"] = false, ["error"] = "auction_request_failed", ["message"] = ex.Message, ["date"] = request.Date.ToString("yyyy-MM-dd") }, push);
                        }
                    }
                }
                catch (OperationCanceledException ex) when (token.IsCancellationRequested)
                {
                    Console.Error.WriteLine("[SdkAdapter] SubscribeCallAuction: " + ex.Message);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("[SdkAdapter] SubscribeCallAuction: " + ex.Message);
                }
                finally
                {
                    // Dispose runs before _stop is disposed because Dispose still calls Cancel on
                    // it, and a second Dispose call then returns early.
                    Dispose();
                    _stop.Dispose();
                }
            }

            public void Dispose()
            {
                lock (_gate)
                {
                    if (_disposed)
                    {
                        return;
                    }
                    _disposed = true;
                    // Cancel is called under the lock, and the _disposed flag makes repeated calls
                    // harmless.
                    _stop.Cancel();
                }
            }
        }

        private sealed partial class OwnedSelfStockSubscription : IDisposable
        {
            private readonly ISelfStockManager manager;
            private readonly PrimaryBusinessLease owner;
            private readonly Func<object, Task> send;
            private readonly CancellationTokenRegistration cancellation;
            /// <summary>
            /// A one-slot semaphore, so at most one holder at a time.
            /// </summary>
            private readonly SemaphoreSlim refresh = new SemaphoreSlim(1, 1);
            /// <summary>
            /// 0 while live and nonzero once disposed; read with Volatile so the check in IsCurrent
            /// sees writes from other threads.
            /// </summary>
            private int disposed;

            public OwnedSelfStockSubscription(ISelfStockManager manager, PrimaryBusinessLease owner, Func<object, Task> send)
            {
                this.manager = manager;
                this.owner = owner;
                this.send = send;
                // The handler is attached before the lease check, so a lease that is no longer
                // current is unhooked again by the Dispose calls below.
                manager.OnSecurityChanged += this.OnChanged;
                // If the lease token is already cancelled, Register runs Dispose at once on this
                // thread.
                this.cancellation = owner.Token.Register(this.Dispose);
                if (!owner.IsCurrent)
                {
                    this.Dispose();
                }
            }

            /// <summary>
            /// Current only while not disposed and while the owning lease is still current.
            /// </summary>
            private bool IsCurrent => Volatile.Read(ref this.disposed) == 0 && this.owner.IsCurrent;

            private void OnChanged(object sender, IEnumerable<Security> added, IEnumerable<Security> removed)
            {
                if (this.IsCurrent)
                {
                    // The change lists are not passed on; every change starts a fire-and-forget
                    // publish, and changes after disposal or lease loss are ignored.
                    _ = this.PublishAsync();
                }
            }
        }

        private class PushWrapperDisposable : IDisposable
        {
            private readonly Action _close;
            private int _disposed;

            public PushWrapperDisposable(Action close)
            {
                _close = close;
            }

            public void Dispose()
            {
                // Interlocked.Exchange makes the close action run at most once, even when Dispose
                // is called at the same time from several threads.
                if (Interlocked.Exchange(ref _disposed, 1) == 0)
                {
                    _close();
                }
            }
        }
    }
}
