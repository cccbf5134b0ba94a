/*
 * Adapts named pipe requests to SDK data calls. Request dispatch routes each API name to a
 * handler, checks a per-pipe daily quota for history, sort and news calls, and turns exceptions
 * into `success = false` objects. The call-auction query and subscription share one path: parse
 * and validate the parameters, look up whether the date is a trading day, build the auction time
 * range, fetch the rows and check each row's date, then shape a JSON snapshot. Push subscriptions
 * are created by API name and kept in a concurrent map by subscribe id until they are unsubscribed
 * and disposed. The shared instance also forwards self-stock list changes as notify messages.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Threading.Channels;
using System.Threading.Tasks;
using System.Text.Json;
using Newtonsoft.Json.Linq;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes;
using MarketType = Weldalio.DataModel.Business.MarketTypeExtension;
using Weldalio.Context;
using Weldalio.Api.Web;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk.ModuleModel
{
    public partial class PipeServiceSdkAdapter
    {
        /// <summary>
        /// Set once the self-stock handler is attached, so repeated calls do not attach it twice.
        /// If the manager was null at the time, the flag stays false and a later call can try
        /// again.
        /// </summary>
        private bool _selfStockSubscribed;

        /// <summary>
        /// Calendar date in UTC+8, whatever the machine's local zone. For example, 17:00 UTC is
        /// already 01:00 on the next day in UTC+8, so "today" changes at 16:00 UTC.
        /// </summary>
        private static DateTime AuctionToday
        {
            get
            {
                var nowInChina = DateTimeOffset.UtcNow.ToOffset(TimeSpan.FromHours(8));
                return nowInChina.Date;
            }
        }

        /// <summary>
        /// Turns pipe parameters into a checked auction request. Caller mistakes throw
        /// ArgumentException; service problems throw InvalidOperationException. The dispatcher and
        /// the subscribe path surface either as the error message. With todayOnly set (the
        /// subscription case), any date other than today is rejected.
        /// </summary>
        private async Task<AuctionRequest> ParseAuctionRequestAsync(JsonElement p, bool todayOnly)
        {
            if (Accessor == null)
            {
                throw new InvalidOperationException("数据服务不可用");
            }
            var securities = ParseSecurities(p);
            // Exactly one valid security is accepted; an empty list or two or more entries are
            // rejected.
            if (securities.Length != 1 || Security.IsNullOrBad(securities[0]))
            {
                throw new ArgumentException("集合竞价需要且仅支持一只证券，请传入 securities: [{market, code}]");
            }
            var security = securities[0];
            // Checks that the code and market pair exists; a failed check throws with the helper's
            // own message.
            var validation = await StockValidationHelper.ValidateAndSearchAsync(
                security.Code.ToString(),
                security.Market.ToString(),
                maxResults: 5);
            if (!validation.IsValid)
            {
                throw new ArgumentException(validation.ErrorMessage);
            }

            // Without a date field the request targets today in UTC+8. A supplied date must be a
            // JSON string in exact yyyy-MM-dd form under the invariant culture, so single-digit
            // months or days, or a trailing time part, are rejected.
            var date = AuctionToday;
            if (p.TryGetProperty("date", out var dateValue))
            {
                if (dateValue.ValueKind != JsonValueKind.String ||
                    !DateTime.TryParseExact(
                        dateValue.GetString(),
                        "yyyy-MM-dd",
                        System.Globalization.CultureInfo.InvariantCulture,
                        System.Globalization.DateTimeStyles.None,
                        out date))
                {
                    throw new ArgumentException("date 必须为 yyyy-MM-dd");
                }
            }
            // Future dates are always rejected. Past dates pass only when todayOnly is false.
            if (date > AuctionToday)
            {
                throw new ArgumentException("不能查询未来日期");
            }
            if (todayOnly && date != AuctionToday)
            {
                throw new ArgumentException("集合竞价订阅仅支持当天");
            }

            // The mere presence of timeRange is rejected, even with a null value; the time window
            // is always derived from the date and the auction session.
            if (p.TryGetProperty("timeRange", out _))
            {
                throw new ArgumentException("请使用 date 指定交易日期，不接受 timeRange");
            }
            // Defaults to opening. A JSON null reads as null and fails the check below. A number
            // or object makes GetString throw before the check is reached.
            var auctionType = p.TryGetProperty("auctionType", out var typeValue)
                ? typeValue.GetString()
                : "opening";
            if (auctionType != "opening" && auctionType != "closing")
            {
                throw new ArgumentException("auctionType 必须为 opening 或 closing");
            }
            // Field IDs are checked on the raw JSON before ParseFields. Any non-integer or any
            // value of zero or less rejects the request. An empty array passes and falls through
            // to the default field sets.
            if (p.TryGetProperty("fields", out var fieldValues) &&
                (fieldValues.ValueKind != JsonValueKind.Array ||
                 fieldValues.EnumerateArray().Any(value => !value.TryGetInt32(out var fieldId) || fieldId <= 0)))
            {
                throw new ArgumentException("fields 必须为正整数 ID 数组");
            }
            // Caller-chosen fields always get date_time added, because every returned row must
            // carry it for the date check. Distinct keeps a single copy if the caller already
            // listed it.
            var fields = ParseFields(p);
            if (fields.Length > 0)
            {
                fields = fields.Concat([QuoteFields.date_time]).Distinct().ToArray();
            }
            else if (security.Market.IsOneOfHongkong())
            {
                fields =
                [
                    QuoteFields.date_time,
                    QuoteFields.latestVolume,
                    QuoteFields.QZXCJL,
                    QuoteFields.UsaAfterPrice
                ];
            }
            else if (auctionType == "closing")
            {
                fields = [
                    QuoteFields.date_time,
                    QuoteFields.latest,
                    QuoteFields.latest_transaction_volume,
                    QuoteFields.ZPWPPL
                ];
            }
            else
            {
                fields = [
                    QuoteFields.date_time,
                    QuoteFields.latest,
                    QuoteFields.latest_transaction_volume,
                    QuoteFields.bid_count_2,
                    QuoteFields.ask_count_2
                ];
            }

            // The trade-date lookup needs a domain and market code for the market group. Markets
            // outside the listed groups cannot be looked up and are rejected.
            var tradeDateParameters = Accessor.ParameterFactory.Business.CreateTradeDateParameters(date, 0, 1);
            if (security.Market.IsOneOfHongkong())
            {
                tradeDateParameters.Domain = "hk";
                tradeDateParameters.MarketCode = "212200";
            }
            else if (security.Market.IsOneOfSHSZ()
                     || security.Market.IsOneOfShanghaiShenzhenStockA()
                     || security.Market.IsOneOfNewThreeOrBeiJing()
                     || security.Market.IsOneOfStockB()
                     || security.Market.IsOneofBonds()
                     || security.Market.IsOneOfFund())
            {
                tradeDateParameters.Domain = "cn";
                tradeDateParameters.MarketCode = "212001";
            }
            else
            {
                throw new ArgumentException("该市场暂不支持集合竞价交易日查询");
            }

            var tradeDateResponse = await Accessor.QueryTradeDateAsync(tradeDateParameters);
            // The call counts as a success only with ErrorNone and a non-null IsTradingDay. A
            // missing response, error code or flag all mean the calendar is unavailable.
            if (tradeDateResponse.Value?.ErrorCode != BussinessResponseCode.ErrorNone
                || tradeDateResponse.Value.Data?.IsTradingDay == null)
            {
                throw new InvalidOperationException("无法获取交易日历，请稍后重试");
            }

            // A non-trading day is not an error here; the flag is carried on so the reader can
            // skip the fetch and explain the empty result.
            return new AuctionRequest
            {
                Security = security,
                Fields = fields,
                Date = date,
                AuctionType = auctionType,
                IsTradeDay = tradeDateResponse.Value.Data.IsTradingDay.Value
            };
        }

        /// <summary>
        /// Fetches rows only on a trading day. One of four factory methods is chosen by auction
        /// type and by whether the date is before today, so an opening request for an earlier day
        /// uses CreateHistoryOpeningAuction. Each row's date is checked, and its keys become field
        /// IDs. The result is a JObject that reports success even when there are no rows.
        /// </summary>
        private async Task<JObject> ReadAuctionAsync(AuctionRequest request)
        {
            var rows = new JArray();
            if (request.IsTradeDay)
            {
                var timeRange = await BuildAuctionTimeRangeAsync(request);
                var callAuctionFactory = Accessor!.ParameterFactory.CallAuction;
                // A date earlier than today in UTC+8 uses the history builders; today uses the
                // live ones.
                var queryHistorical = request.Date < AuctionToday;
                var parameters = request.AuctionType == "closing"
                    ? (queryHistorical
                        ? callAuctionFactory.CreateHistoryClosingAuction(
                            request.Security,
                            request.Fields,
                            timeRange)
                        : callAuctionFactory.CreateClosingAuction(
                            request.Security,
                            request.Fields,
                            timeRange))
                    : (queryHistorical
                        ? callAuctionFactory.CreateHistoryOpeningAuction(
                            request.Security,
                            request.Fields,
                            timeRange)
                        : callAuctionFactory.CreateOpeningAuction(
                            request.Security,
                            request.Fields,
                            timeRange));
                var response = await Accessor.RequestCallAuctionDataAsync(parameters);
                // A null response, a bad response or any error code fails the whole read; no
                // partial data is returned.
                if (response == null || response.IsBad || response.ErrorCode != BussinessResponseCode.ErrorNone)
                {
                    throw new InvalidOperationException("集合竞价数据请求失败，请稍后重试");
                }
                foreach (var item in response.ListDictionary ?? [])
                {
                    // Relies on date_time having been added to the requested fields during
                    // parsing.
                    if (!item.TryGetValue(QuoteFields.date_time, out var rowDateValue))
                    {
                        throw new InvalidOperationException("集合竞价数据缺少时间字段，无法核对查询日期");
                    }
                    ValidateAuctionRowDate(rowDateValue, request.Date);
                    var row = new JObject();
                    foreach (var kvp in item)
                    {
                        // Each key is cast to QuoteField, and its numeric FieldID, as text,
                        // becomes the property name, so clients read values by field ID.
                        row[((QuoteField)kvp.Key).FieldID.ToString()] = ConvertAuctionValue(kvp.Value);
                    }
                    rows.Add(row);
                }
            }
            // Message priority: non-trading today, then non-trading on another date, then no rows.
            // Otherwise it stays empty.
            var message = string.Empty;
            if (!request.IsTradeDay && request.Date == AuctionToday)
            {
                message = "当天不是交易日";
            }
            else if (!request.IsTradeDay)
            {
                message = "指定日期不是交易日";
            }
            else if (rows.Count == 0)
            {
                message = "暂无集合竞价数据";
            }
            // Data is keyed by the security's string form and holds the row array; count mirrors
            // the array length.
            return new JObject
            {
                ["success"] = true,
                ["date"] = request.Date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture),
                ["timeZone"] = "Asia/Shanghai",
                ["auctionType"] = request.AuctionType,
                ["isTradeDay"] = request.IsTradeDay,
                ["message"] = message,
                ["count"] = rows.Count,
                ["mode"] = "snapshot",
                ["data"] = new JObject { [request.Security.ToString()] = rows }
            };
        }

        /// <summary>
        /// Builds the from/to window for the auction on the requested date. If the time service has
        /// no native auction session for the security, today's time info is fetched and saved
        /// first. The opening or closing span is then moved onto the requested date.
        /// </summary>
        private async Task<IBaseTimeRange> BuildAuctionTimeRangeAsync(AuctionRequest request)
        {
            var timeService = time_zone_market_info_service.instance;
            if (string.IsNullOrEmpty(timeService.GetNativeAuctiontimeSession(request.Security)))
            {
                // Fills the time service cache; a null or bad reply stops the query instead of
                // guessing a session.
                var timeInfo = await NewProtocol.DataCenter!.RequestTodayTimeInfoV2(request.Security);
                if (timeInfo == null || timeInfo.IsBad)
                {
                    throw new InvalidOperationException("无法获取集合竞价时段，请稍后重试");
                }
                timeService.SaveData(request.Security, timeInfo.AsString());
            }
            // The second argument picks the closing span when true and the opening span otherwise;
            // null means the security has no such session.
            var session = timeService.GetAuctionTimeSpan(
                request.Security,
                request.AuctionType == "closing");
            if (session == null)
            {
                throw new InvalidOperationException("该证券没有请求的集合竞价时段");
            }
            // Shifts both ends by the whole-day gap from the session's own date. For a session
            // dated D running 09:15–09:25 and a request for D−3, elapsedDays is −3 and the window
            // becomes 09:15–09:25 on D−3.
            var elapsedDays = (request.Date - session.start.Date).Days;
            var startTime = session.start.AddDays(elapsedDays);
            var stopTime = session.stop.AddDays(elapsedDays);
            // The shifted window must start and end on the requested date and must not run
            // backwards, so a span crossing midnight is rejected.
            if (startTime.Date != request.Date
                || stopTime < startTime
                || stopTime.Date != request.Date)
            {
                throw new InvalidOperationException("集合竞价时段与请求日期不一致");
            }
            // The trade date is passed along with the start and stop so the range is tied to the
            // requested day.
            return Accessor!.ParameterFactory.Builders.CreateTimeRange()
                .From(startTime)
                .To(stopTime)
                .OnTradeDate(request.Date)
                .Build();
        }

        /// <summary>
        /// Makes sure a returned row belongs to the requested day. It accepts a DateTime, a
        /// DateTimeOffset or anything ValueAsInt64 reads as a Unix timestamp. One wrong row throws,
        /// and the whole read fails.
        /// </summary>
        private static void ValidateAuctionRowDate(object? value, DateTime expectedDate)
        {
            if (value == null)
            {
                throw new InvalidOperationException("集合竞价数据时间字段为空，无法核对查询日期");
            }

            DateTime rowDate;
            // A DateTime's date part is used as given, with no zone conversion.
            if (value is DateTime dateTime)
            {
                rowDate = dateTime.Date;
            }
            else if (value is DateTimeOffset dateTimeOffset)
            {
                // Offsets are first moved to UTC+8 so the date matches AuctionToday and the
                // request date.
                rowDate = dateTimeOffset.ToOffset(TimeSpan.FromHours(8)).Date;
            }
            else
            {
                var unixTime = value.ValueAsInt64();
                // A result of zero or less cannot be checked and is refused rather than read as a
                // date.
                if (unixTime <= 0)
                {
                    throw new InvalidOperationException("集合竞价数据时间字段无效，无法核对查询日期");
                }
                rowDate = WeldalioHelper.UnixTimeStampToDateTime(unixTime).Date;
            }

            if (rowDate != expectedDate)
            {
                throw new InvalidOperationException(
                    $"集合竞价数据日期不匹配：请求 {expectedDate:yyyy-MM-dd}，实际返回 {rowDate:yyyy-MM-dd}；已拒绝返回其他日期的数据");
            }
        }

        /// <summary>
        /// Maps SDK values to JSON tokens. Null stays null. A DateTime becomes invariant yyyy-MM-dd
        /// HH:mm:ss text, and a Security becomes its string form. NaN and infinities become null,
        /// since JSON has no literal for them. Everything else goes through JToken.FromObject.
        /// </summary>
        private static JToken? ConvertAuctionValue(object? value)
        {
            if (value == null)
            {
                return JValue.CreateNull();
            }
            if (value is DateTime dateTime)
            {
                return new JValue(dateTime.ToString(
                    "yyyy-MM-dd HH:mm:ss",
                    System.Globalization.CultureInfo.InvariantCulture));
            }
            if (value is Security security)
            {
                return new JValue(security.ToString());
            }
            if (value is double number && (double.IsNaN(number) || double.IsInfinity(number)))
            {
                return JValue.CreateNull();
            }
            if (value is float fnumber && (float.IsNaN(fnumber) || float.IsInfinity(fnumber)))
            {
                return JValue.CreateNull();
            }
            return JToken.FromObject(value);
        }

        /// <summary>
        /// One-shot query that allows past dates. The Newtonsoft result is rewritten as compact
        /// text and parsed into System.Text.Json. Clone detaches the root from the document, which
        /// is disposed when the method returns.
        /// </summary>
        private async Task<object?> QueryCallAuctionAsync(JsonElement p)
        {
            var request = await ParseAuctionRequestAsync(p, todayOnly: false);
            var data = await ReadAuctionAsync(request);
            using var document = JsonDocument.Parse(data.ToString(Newtonsoft.Json.Formatting.None));
            return document.RootElement.Clone();
        }

        /// <summary>
        /// Every API except SubscribeCallAuction goes to the synchronous Subscribe path. An auction
        /// subscription must be for today and a trading day. Its initial snapshot is read before
        /// the subscription object is created with the callback.
        /// </summary>
        public static async Task<IDisposable?> SubscribeAsync(
            string api,
            string subscribeId,
            JsonElement parameters,
            Action<object?> onPush)
        {
            if (api != "SubscribeCallAuction")
            {
                return Subscribe(api, subscribeId, parameters, onPush);
            }

            var request = await Instance.ParseAuctionRequestAsync(parameters, todayOnly: true);
            if (!request.IsTradeDay)
            {
                // With todayOnly the date is today, so a false flag always means today is not a
                // trading day.
                throw new InvalidOperationException("当天不是交易日");
            }
            var snapshot = await Instance.ReadAuctionAsync(request);
            // Checked again after the awaits: if UTC+8 midnight passed while parsing or reading,
            // the snapshot belongs to a day that is already over.
            if (request.Date != AuctionToday)
            {
                throw new InvalidOperationException("当天订阅已过期，请重新订阅");
            }
            return new AuctionSubscription(Instance, request, snapshot, onPush);
        }

        /// <summary>
        /// Read from the shared data center on every access, so null means data access is not ready
        /// yet. The self-stock manager is reached through the context and is null when the context
        /// is absent.
        /// </summary>
        private IDataAccessor? Accessor => Weldalio.Core.DataCenter.DataAccessor;
        private ISelfStockManager? SelfStockManager => WeldalioContextHelper.WeldalioContext?.UserBusiness.SelfStockManager;

        /// <summary>数据访问器已就绪时为 true。</summary>
        public bool IsInitialized => Accessor != null;

        /// <summary>分发一条管道请求。</summary>
        public static Task<object?> DispatchAsync(string api, JsonElement parameters)
            => Instance.DispatchInternalAsync(api, parameters);

        /// <summary>
        /// All static entry points route through this one shared instance.
        /// </summary>
        internal static PipeServiceSdkAdapter Instance => _instance.Value;

        /// <summary>
        /// Subscription handles by subscribe id, filled by RegisterSubscription and emptied by the
        /// unsubscribe methods, which also dispose the handles.
        /// </summary>
        private readonly ConcurrentDictionary<string, IDisposable> _subscriptions = new ConcurrentDictionary<string, IDisposable>();


        /// <summary>
        /// Private, so instances come only through Instance; the self-stock hook is tried once
        /// here.
        /// </summary>
        private PipeServiceSdkAdapter()
        {
            SubscribeSelfStockChanges();
        }

        #region 备选个股推送
        /// <summary>
        /// Attaches the change handler at most once, and does nothing while no manager is
        /// available.
        /// </summary>
        private void SubscribeSelfStockChanges()
        {
            if (_selfStockSubscribed)
            {
                return;
            }
            var mgr = SelfStockManager;
            if (mgr == null)
            {
                return;
            }
            mgr.OnSecurityChanged += OnSelfStockChanged;
            _selfStockSubscribed = true;
        }

        /// <summary>
        /// Pushes a SelfStock notify message with the added and removed entries plus the full
        /// current list, each as market and code strings. It waits synchronously for the full list.
        /// </summary>
        private void OnSelfStockChanged(object? sender, IEnumerable<Security> added, IEnumerable<Security> removed)
        {

            var mgr = SelfStockManager;
            if (mgr == null)
            {
                return;
            }
            var allList = mgr.GetAllSecurities().Result;
            // A null list from the manager sends All as null, not as an empty array.
            var all = allList?.Select(x => new { Market = x.Market.ToString(), Code = x.Code.ToString() }).ToList();
            var data = new
            {
                Added = added.Select(x => new { Market = x.Market.ToString(), Code = x.Code.ToString() }),
                Removed = removed.Select(x => new { Market = x.Market.ToString(), Code = x.Code.ToString() }),
                All = all
            };
            PipeServiceHost.Instance.SendMessageAsync("notify", "SelfStock", data);
        }
        #endregion

        #region 请求分发

        /// <summary>处理一条管道请求</summary>
        private async Task<object?> DispatchInternalAsync(string api, JsonElement parameters)
        {
            // Without a data accessor every API is refused with not_initialized and the reason is
            // recorded in diagnostics; nothing else runs.
            if (Accessor == null)
            {
                PipeLocalDiagnostics.Current.Value?.Reject("not_initialized");
                return new { success = false, error = "not_initialized" };
            }
            var sw = Stopwatch.StartNew();
            Console.Error.WriteLine("[Sdk] IN  api=" + api);
            // Only history, sort and news APIs count against the quota, and requests marked opc
            // skip it. The quota is used before the handler runs, so a request that later fails
            // still counts.
            if (!IsOpcSource(parameters)
                && (AiDataAccessPolicy.IsHistoryApi(api)
                    || AiDataAccessPolicy.IsSortApi(api)
                    || AiDataAccessPolicy.IsNewsApi(api)))
            {
                var (quotaOk, quotaMessage) = CheckDailyQuota(api);
                if (!quotaOk)
                {
                    Console.Error.WriteLine($"[Sdk] QUOTA api={api} msg={quotaMessage}");
                    // Returns the failure object built by CheckDailyQuota in place of data.
                    return quotaMessage;
                }
            }
            try
            {
                // An unknown API name returns a failure object rather than throwing. A few
                // handlers are synchronous and are called without await.
                object? result = api switch
                {
                    // 单股请求
                    "RequestRealtimeDataAsync"          => await RealtimeAsync(parameters),
                    "RequestIntradayRealtimeDataAsync"  => await IntradayRealtimeAsync(parameters),
                    "RequestPreMarketRealtimeDataAsync"  => await PreMarketRealtimeAsync(parameters),
                    "RequestPostMarketRealtimeDataAsync" => await PostMarketRealtimeAsync(parameters),
                    "RequestCandleDataAsync"            => await CandleAsync(parameters),
                    "RequestTrendDataAsync"             => await TrendAsync(parameters),
                    "RequestIntradayTrendDataAsync"     => await IntradayTrendAsync(parameters),
                    "RequestPreMarketTrendDataAsync"     => await PreMarketTrendAsync(parameters),
                    "RequestPostMarketTrendDataAsync"    => await PostMarketTrendAsync(parameters),
                    "RequestCallAuctionDataAsync"        => await CallAuctionAsync(parameters),
                    "QueryCallAuctionDataAsync"          => await QueryCallAuctionAsync(parameters),
                    "RequestTickDataAsync"              => await CallTypedQueryTickDataAsync(parameters),
                    "RequestIntradayTickDataAsync"      => await IntradayTickAsync(parameters),
                    "RequestPreMarketTickDataAsync"     => await PreMarketTickAsync(parameters),
                    "RequestPostMarketTickDataAsync"    => await PostMarketTickAsync(parameters),
                    "RequestCodeStatusDataAsync"        => await CodeStatusAsync(parameters),
                    "QueryOrdersLevelAsync"             => await OrdersLevelAsync(parameters),
                    "QueryHistorySnapshotAsync"         => await HistorySnapshotAsync(parameters),
                    "QueryTelsatixSpecificDataAsync"       => await TelsatixSpecificAsync(parameters),
                    "RequestTelsatixDataAsync"             => await RequestTelsatixData(parameters),
                    "SearchSecuritiesAsync"             => await SearchAsync(parameters),
                    "SearchBlocksAsync"                 => SearchBlocks(parameters),
                    "QueryNewsFlashAsync"               => await NewsFlashAsync(parameters),
                    "RequestSortDataAsync"              => await CallTypedQuerySortDataAsync(parameters),
                    "QueryTelsatixIntervalDataAsync"       => await CallIntervalTelsatixDataAsync(parameters),
                    "QueryCloudMapInfoAsync"            => await QueryCloudMapAsync(parameters),
                    // 自选股
                    "SelfStock.Fetch"                   => SelfStockFetch(),
                    // HTTP
                    "HttpGetAsync"                      => await HttpGetAsync(parameters),
                    "HttpPostAsync"                     => await HttpPostAsync(parameters),
                    // 其他
                    "ListFavoriteDirectories"           => ListFavoriteDirectories(parameters),
                    "GetCookie"                         => GetCookie(),
                    "IsFavoritePage"                    => IsFavoritePage(parameters),
                    _                                   => new { success = false, error = "unknown_api:" + api }
                };
                Console.Error.WriteLine($"[Sdk] OUT api={api} elapsed={sw.ElapsedMilliseconds}ms");
                return result;
            }
            catch (Exception ex)
            {
                // Any exception, including the auction validation errors, becomes success = false
                // with the exception message. The log line carries only a fixed code.
                PipeLocalDiagnostics.Current.Value?.Fail(ex);
                Console.Error.WriteLine($"[Sdk] ERR elapsed={sw.ElapsedMilliseconds}ms code=dispatch_failed");
                return new { success = false, error = ex.Message };
            }
        }

        // 请求来源为 opc 时不计入每日配额
        private static bool IsOpcSource(JsonElement parameters)
            => parameters.ValueKind == JsonValueKind.Object
               && parameters.TryGetProperty("source", out var source)
               && source.ValueKind == JsonValueKind.String
               && string.Equals(source.GetString(), "opc", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Looks up blocks by name. A blank or missing keyword is refused. The limit is clamped to
        /// 1–200 (500 becomes 200, 0 becomes 1) and defaults to 50 when absent or not an int. Each
        /// hit also carries its id as uppercase hex text.
        /// </summary>
        private static object? SearchBlocks(JsonElement parameters)
        {
            var keyword = parameters.TryGetProperty("keyword", out var keywordEl)
                ? keywordEl.GetString()?.Trim() ?? string.Empty
                : string.Empty;
            if (string.IsNullOrEmpty(keyword))
            {
                return new { success = false, error = "keyword_required" };
            }
            var limit = parameters.TryGetProperty("limit", out var limitEl)
                         && limitEl.TryGetInt32(out var requestedLimit)
                ? Math.Max(1, Math.Min(requestedLimit, 200))
                : 50;
            var items = InitTransXml.SearchBlocksByName(keyword, limit)
                .Select(block => new
                {
                    block.id,
                    hex = $"0x{block.id:X}",
                    block.name
                }).ToList();
            return new { success = true, items, count = items.Count };
        }

        /// <summary>
        /// Consumes one unit for the API's category within this pipe's scope. When TryConsume
        /// refuses, it builds a data_access_limited failure with the policy text and zero
        /// remaining.
        /// </summary>
        private (bool ok, object? message) CheckDailyQuota(string api)
        {
            var scope = GetQuotaScope();
            var category = AiDailyQuotaCounter.GetCategoryFromApi(api);
            var limit = AiDataAccessPolicy.GetDailyLimit(api);

            if (!AiDailyQuotaCounter.Instance.TryConsume(scope, category, limit, out _))
            {
                var policy = GetQuotaPolicyString(api, limit);
                var message = new
                {
                    success = false,
                    errorCode = "data_access_limited",
                    error = $"daily quota exceeded for {category}",
                    policy,
                    remaining = 0
                };
                return (false, message);
            }

            return (true, null);
        }

        /// <summary>
        /// 配额作用域：按管道名区分。
        /// </summary>
        private string GetQuotaScope()
        {
            // Scoping by pipe name keeps counts for separate pipes apart.
            return "session:" + PipeServiceHost.Instance.PipeName;
        }

        /// <summary>
        /// 配额策略字符串
        /// </summary>
        private static string GetQuotaPolicyString(string api, int limit)
        {
            // Checked in the order history, sort, news; with a limit of 20, a history API yields
            // "history:20/day".
            if (AiDataAccessPolicy.IsHistoryApi(api))
            {
                return $"history:{limit}/day";
            }
            if (AiDataAccessPolicy.IsSortApi(api))
            {
                return $"sort:{limit}/day";
            }
            if (AiDataAccessPolicy.IsNewsApi(api))
            {
                return $"news:{limit}/day";
            }
            return "unknown";
        }
        #endregion

        #region 推送订阅

        /// <summary>处理推送订阅，返回 IDisposable 供取消用</summary>
        public static IDisposable? Subscribe(string api, string subscribeId, JsonElement parameters, Action<object?> onPush)
        {
            return Instance.SubscribeImpl(api, subscribeId, parameters, onPush);
        }

        /// <summary>
        /// Without a data accessor, only draw-line and agent chat-room subscriptions can still be
        /// created; everything else, and any unknown name, returns null. The returned handle is not
        /// stored here; the caller registers it.
        /// </summary>
        private IDisposable? SubscribeImpl(string api, string subscribeId, JsonElement parameters, Action<object?> onPush)
        {
            if ((Accessor == null) && api != "SubscribeDrawLine" && api != "SubscribeAgentChatRoom")
            {
                return null;
            }

            return api switch
            {
                "SubscribeRealtime"        => SubscribeRealtimeImpl(parameters, onPush),
                "SubscribeIntradayCandle"  => SubscribeIntradayCandleImpl(parameters, onPush),
                "SubscribeTick"            => SubscribeTickImpl(parameters, onPush),
                "SubscribeIntradayTick"    => SubscribeIntradayTickImpl(parameters, onPush),
                "SubscribeTrend"           => SubscribeTrendImpl(parameters, onPush),
                "SubscribeIntradayTrend"   => SubscribeIntradayTrendImpl(parameters, onPush),
                "SubscribeDrawLine"        => SubscribeDrawLineImpl(subscribeId, parameters, onPush),
                "SubscribeAgentChatRoom"   => SubscribeAgentChatRoomImpl(onPush),
                _ => null
            };
        }

        /// <summary>注册订阅（IDisposable 由 pipe 层持有并在此登记以便后续取消）</summary>
        public static bool RegisterSubscription(string subscribeId, IDisposable subscription)
        {
            return Instance.RegisterSubscriptionImpl(subscribeId, subscription);
        }

        private bool RegisterSubscriptionImpl(string subscribeId, IDisposable subscription)
        {
            // A duplicate id returns false and leaves the existing entry; the rejected handle
            // stays with the caller.
            return _subscriptions.TryAdd(subscribeId, subscription);
        }

        /// <summary>取消订阅</summary>
        public static bool Unsubscribe(string subscribeId)
        {
            return Instance.UnsubscribeImpl(subscribeId);
        }

        private bool UnsubscribeImpl(string subscribeId)
        {
            // Removal comes before disposal, so the same handle is not disposed twice by
            // overlapping calls; an unknown id returns false.
            if (_subscriptions.TryRemove(subscribeId, out var sub))
            {
                sub.Dispose();
                return true;
            }
            return false;
        }

        /// <summary>取消画线推送订阅。</summary>
        public static List<string> UnsubscribeDrawLine(string subscribeId, List<string> cloudIds)
        {
            // Delegates to the draw-line service when it can be resolved; otherwise nothing is
            // cancelled and an empty list is returned.
            return McpBridge.TryResolve<IDrawLineSubscriptionService>(out var service)
                ? service!.Unsubscribe(subscribeId, cloudIds)
                : new List<string>();
        }

        /// <summary>取消全部订阅</summary>
        public static void UnsubscribeAll()
        {
            Instance.UnsubscribeAllImpl();
        }

        private void UnsubscribeAllImpl()
        {
            // Enumerating a ConcurrentDictionary while removing is allowed. TryRemove ensures each
            // handle is disposed by only one caller even if Unsubscribe runs at the same time.
            foreach (var kvp in _subscriptions)
            {
                if (_subscriptions.TryRemove(kvp.Key, out var sub))
                {
                    sub.Dispose();
                }
            }
        }

        #endregion
    }
}
