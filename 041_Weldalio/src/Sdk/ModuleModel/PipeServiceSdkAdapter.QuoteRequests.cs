/*
 * Handlers that each read options from a JSON parameter object, build a request through
 * Accessor.ParameterFactory, await the matching Accessor call and return an anonymous object with
 * a success flag plus the shaped result. The realtime handlers make one request for all securities
 * after a limit check. The trend, candle, call-auction and tick handlers instead loop over the
 * securities and await one request per security in order. In those loops a security whose result
 * is null gets no key in the output dictionary. Shared helpers parse securities, fields and time
 * ranges and turn results into rows, so every handler's data is keyed by the security's string
 * form. Search, TelsaTix and news-flash requests return an error object with success false when a
 * required input or result is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Sdk;

namespace Weldalio.Sdk.ModuleModel
{
    public partial class PipeServiceSdkAdapter
    {
        /// <summary>
        /// Pre-market snapshot for all parsed securities in one request. When CheckRealtimeLimits
        /// rejects the call, the returned error names the caps maxSecurities 200 and maxFields 20.
        /// </summary>
        private async Task<object?> PreMarketRealtimeAsync(JsonElement p)
        {
            var securities = ParseSecurities(p);
            var fields = ParseFields(p);
            if (!CheckRealtimeLimits(p, securities, fields))
                return CreatePerCallLimitError("maxSecurities", 200, "maxFields", 20);
            var param = Accessor.ParameterFactory.Realtime.Create(securities, fields);
            var result = await Accessor.RequestPreMarketRealtimeDataAsync(param);
            // Nests results as security string, then field id string, then value. Security values
            // are turned into strings so they serialize as text. If the result or its Data is
            // null, data is null while success stays true.
            var data = result?.Data?.ToDictionary(
                kv => kv.Key.ToString(),
                kv => kv.Value.ToDictionary(
                    fv => fv.Key.FieldID.ToString(),
                    fv => fv.Value is Weldalio.Core.Security s ? (object)s.ToString() : fv.Value));
            return new { success = true, data };
        }
        /// <summary>
        /// Same flow as the pre-market snapshot, but sent through the post-market realtime request.
        /// </summary>
        private async Task<object?> PostMarketRealtimeAsync(JsonElement p)
        {
            var securities = ParseSecurities(p);
            var fields = ParseFields(p);
            if (!CheckRealtimeLimits(p, securities, fields))
                return CreatePerCallLimitError("maxSecurities", 200, "maxFields", 20);
            var param = Accessor.ParameterFactory.Realtime.Create(securities, fields);
            var result = await Accessor.RequestPostMarketRealtimeDataAsync(param);
            var data = result?.Data?.ToDictionary(
                kv => kv.Key.ToString(),
                kv => kv.Value.ToDictionary(
                    fv => fv.Key.FieldID.ToString(),
                    fv => fv.Value is Weldalio.Core.Security s ? (object)s.ToString() : fv.Value));
            return new { success = true, data };
        }

        private async Task<object?> SearchAsync(JsonElement p)
        {
            // Unlike the quote handlers, search checks the accessor and its business factory
            // first, so a missing one yields an error object instead of an exception.
            if (Accessor == null)
                return new { success = false, error = "not_initialized" };
            if (Accessor.ParameterFactory?.Business == null)
                return new { success = false, error = "business_not_initialized" };

            // An absent keyword and a JSON null keyword both become an empty string.
            var keyword = p.TryGetProperty("keyword", out var kwP) ? kwP.GetString() ?? "" : "";
            // Limit defaults to 20. GetInt32 throws if the property is present but is not an
            // integer number.
            var limit = p.TryGetProperty("limit", out var lp) ? lp.GetInt32() : 20;

            var param = Accessor.ParameterFactory.Business.CreateSecuritiesSearchParameters(keyword, limit);
            if (param == null)
                return new { success = false, error = "create_param_failed" };
            var result = await Accessor.SearchSecuritiesAsync(param);
            // Each hit is flattened to strings taken from its Security. A null result or list
            // gives an empty list, not null.
            var securities = result?.Securities?.Select(item => new
            {
                security = item.Security.ToString(),
                name = item.Name,
                code = item.Security.Code.ToString(),
                market = item.Security.Market.ToString()
            }).ToList<object>() ?? new List<object>();
            return new { success = true, securities };
        }
        private async Task<object?> RequestTelsatixData(JsonElement p)
        {
            // Each entry must be an object with "market" and "code" strings. A missing property
            // there throws. A missing "securities" array leads to the error below.
            var securities = p.TryGetProperty("securities", out var sp)
                ? sp.EnumerateArray().Select(s => Security.FromString((Market)s.GetProperty("market").GetString()!, s.GetProperty("code").GetString()!)).ToList()
                : new List<Security>();
            if (securities.Count == 0)
                return new { success = false, error = "Missing required parameter: securities" };

            var dataIds = p.TryGetProperty("dataIds", out var dp)
                ? dp.EnumerateArray().Select(x => x.GetString()!).ToList()
                : new List<string>();
            if (dataIds.Count == 0)
                return new { success = false, error = "Missing required parameter: dataIds" };

            var include = new Weldalio.Api.Quotes.Protocols.DataModel.Telsatix.CodesTelsatixRequestRangeInfo { Codes = securities };
            // The page starts at 0 and its size equals the number of securities, so one page
            // covers every requested code. For example, 3 securities give PageSize 3.
            var requestModel = new Weldalio.Api.Quotes.Protocols.DataModel.Telsatix.TelsatixRequestModel { DataIds = dataIds, Include = include, PageBegin = 0, PageSize = securities.Count };
            // The request carries the context's cookie. Without one, nothing is sent.
            var cookie = Accessor?.ContextProvider?.Cookie;
            if (string.IsNullOrEmpty(cookie))
                return new { success = false, error = "no_cookie" };
            var container = new System.Net.CookieContainer();
            // The cookies are held for the host of the TelsaTix service (a bare host is taken as it is).
            var telsatixUrl = Weldalio.Api.Quotes.Protocols.Api.DataCenterService.Current.GetBusinessUrl(Weldalio.Api.Quotes.Protocols.Api.Request.ApiBusinessType.Telsatix);
            var host = Uri.TryCreate(telsatixUrl, UriKind.Absolute, out var telsatixUri) ? telsatixUri.Host : telsatixUrl;
            // Splits a header-style string such as "a=1; b=x=y" on ';'. Each pair is split only at
            // its first '=', giving cookies a="1" and b="x=y". Pairs without '=' are skipped, and
            // names and values are trimmed.
            foreach (var pair in cookie.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split(new[] { '=' }, 2);
                if (kv.Length >= 2) container.Add(new System.Net.Cookie(kv[0].Trim(), kv[1].Trim(), "/", host));
            }
            var result = await Weldalio.Api.Quotes.Protocols.Telsatix.TelsatixExtention.RequestTelsatixDataWithCookie(Weldalio.Core.DataCenter.Current, requestModel, container);
            if (result == null) return new { success = false, error = "telsatix_result_null" };
            // Data values pass through unchanged, keyed by each key's string form.
            var data = result.Data?.ToDictionary(kv => kv.Key.ToString(), kv => (object)kv.Value);
            // Each metadata entry keeps its id and status. The nested metadata is null when
            // GetWencaiMetaDataInfo(null) returns null.
            var metaData = result.MetaDataInfos?.ToDictionary(
                kv => kv.Key,
                kv => (object)new {
                    dataId = kv.Value.DataId,
                    status = kv.Value.Status,
                    metadata = kv.Value.GetWencaiMetaDataInfo(null) is var m && m != null
                        ? new { timestamp = m.Timestamp, unit = m.Unit, valueType = m.ValueType }
                        : null
                });
            return new { success = true, data, metaData };
        }

        private async Task<object?> NewsFlashAsync(JsonElement p)
        {
            // Without startNewsId the value is null and is passed on as is.
            var startNewsId = p.TryGetProperty("startNewsId", out var s) ? s.GetString() : null;
            var count = p.TryGetProperty("infoListCount", out var c) ? c.GetInt32() : 20;
            // Default to newswire only unless explicitly requested
            var tabs = p.TryGetProperty("tabs", out var t)
                ? t.EnumerateArray().Select(x => x.GetString()!).ToList()
                : new List<string> { "newswire" };
            // Defaults to zh-CN. An unknown culture name makes the CultureInfo constructor throw
            // CultureNotFoundException.
            var cultureName = p.TryGetProperty("culture", out var cu) ? cu.GetString() ?? "zh-CN" : "zh-CN";
            var culture = new System.Globalization.CultureInfo(cultureName);
            // tradeTime is read as Unix seconds, e.g. 0 maps to 1970-01-01T00:00:00Z. When absent
            // it stays null.
            DateTimeOffset? tradeTime = p.TryGetProperty("tradeTime", out var tt)
                ? DateTimeOffset.FromUnixTimeSeconds(tt.GetInt64()) : null;
            // The count is capped at 20 unless IsOpcSource accepts the request. For example, a
            // request for 50 sends 20, while a request for 10 stays 10.
            if (!IsOpcSource(p) && count > 20) count = 20;
            var param = Accessor.ParameterFactory.Business.CreateQueryNewsFlashParameter(startNewsId, count, tabs, culture, tradeTime);
            var result = await Accessor.QueryNewsFlashAsync(param);
            if (result?.Value == null) return new { success = false, error = "newsflash_no_data" };
            // Article text is replaced by a fixed placeholder and times become Unix seconds. If
            // Infos is null, infos is null with success true.
            var infos = result.Value.Infos?.Select(info => new
            {
                id = info.Id,
                titile = info.Titile,
                newsWeight = info.NewsWeight,
                content = "[content_sanitized]",
                url = info.Url,
                time = info.Time.ToUnixTimeSeconds()
            }).ToList();
            return new { success = true, infos };
        }

        /// <summary>
        /// Each security's candles, in the per-security flow of the trends: "period" a period id
        /// (default 5, the day) and "adjustType" a RightStatus (default source data), as the candle
        /// subscription reads them; the range from "timeRange" when given, else the latest
        /// timeRange.offset candles (default 100).
        /// </summary>
        private async Task<object?> CandleAsync(JsonElement p)
        {
            var securities = ParseSecurities(p);
            var fields = ParseFields(p);
            // CheckHistoryLimits returns an error object to send back, or null to go on.
            var validationError = CheckHistoryLimits(p, securities, fields);
            if (validationError is not null) return validationError;
            // The integer is cast straight to RightStatus, so an undefined number is passed on as
            // is.
            var adjustType = p.TryGetProperty("adjustType", out var adjEl) ? (RightStatus)adjEl.GetInt32() : RightStatus.SrcData;
            var period = PeriodFromId(p.TryGetProperty("period", out var perEl) ? perEl.GetInt32() : 5);
            var timeRange = ParseTimeRange(p);
            var data = new Dictionary<string, object?>();
            foreach (var sec in securities)
            {
                // A parsed time range takes precedence. Otherwise the request asks for the latest
                // GetCandleOffset(p, 100) candles ending at the local DateTime.Now.
                var param = timeRange != null
                    ? Accessor.ParameterFactory.Candle.Create(sec, fields, adjustType, period, timeRange)
                    : Accessor.ParameterFactory.Candle.Create(sec, fields, adjustType, period, (uint)GetCandleOffset(p, 100), DateTime.Now);
                var result = await Accessor.RequestCandleDataAsync(param);
                if (result != null)
                    data[sec.ToString()] = BuildTimeSeriesRows(result, period);
            }
            return new { success = true, data };
        }

        /// <summary>
        /// The trend of each security for "tradeClass" (default the intraday one, the accessor's),
        /// in the intraday trend's flow.
        /// </summary>
        private async Task<object?> TrendAsync(JsonElement p)
        {
            var securities = ParseSecurities(p);
            var fields = ParseFields(p);
            // The integer is cast straight to TradeClass, and the default is Intraday. Unlike
            // candles, no history limit check runs here.
            var tradeClass = p.TryGetProperty("tradeClass", out var tcEl) ? (TradeClass)tcEl.GetInt32() : TradeClass.Intraday;
            var data = new Dictionary<string, object?>();
            foreach (var sec in securities)
            {
                var param = Accessor.ParameterFactory.Trend.Create(sec, fields);
                var result = await Accessor.RequestTrendDataAsync(param, tradeClass);
                if (result != null)
                    data[sec.ToString()] = BuildTrendRows(result);
            }
            return new { success = true, data };
        }

        /// <summary>
        /// Intraday trend for each security, with no trade class and no limit check.
        /// </summary>
        private async Task<object?> IntradayTrendAsync(JsonElement p)
        {
            var securities = ParseSecurities(p);
            var fields = ParseFields(p);
            var data = new Dictionary<string, object?>();
            foreach (var sec in securities)
            {
                var param = Accessor.ParameterFactory.Trend.Create(sec, fields);
                var result = await Accessor.RequestIntradayTrendDataAsync(param);
                if (result != null)
                    data[sec.ToString()] = BuildTrendRows(result);
            }
            return new { success = true, data };
        }
        /// <summary>
        /// Per-security pre-market trend. The flow is the same as the intraday one.
        /// </summary>
        private async Task<object?> PreMarketTrendAsync(JsonElement p)
        {
            var securities = ParseSecurities(p);
            var fields = ParseFields(p);
            var data = new Dictionary<string, object?>();
            foreach (var sec in securities)
            {
                var param = Accessor.ParameterFactory.Trend.Create(sec, fields);
                var result = await Accessor.RequestPreMarketTrendDataAsync(param);
                if (result != null)
                    data[sec.ToString()] = BuildTrendRows(result);
            }
            return new { success = true, data };
        }
        /// <summary>
        /// Per-security post-market trend. The flow is the same as the intraday one.
        /// </summary>
        private async Task<object?> PostMarketTrendAsync(JsonElement p)
        {
            var securities = ParseSecurities(p);
            var fields = ParseFields(p);
            var data = new Dictionary<string, object?>();
            foreach (var sec in securities)
            {
                var param = Accessor.ParameterFactory.Trend.Create(sec, fields);
                var result = await Accessor.RequestPostMarketTrendDataAsync(param);
                if (result != null)
                    data[sec.ToString()] = BuildTrendRows(result);
            }
            return new { success = true, data };
        }

        private async Task<object?> CallAuctionAsync(JsonElement p)
        {
            var securities = ParseSecurities(p);
            var fields = ParseFields(p);
            // Only the exact string "closing" picks the closing auction. An absent value, null or
            // any other text gives the opening auction.
            var auctionType = p.TryGetProperty("auctionType", out var at) ? at.GetString() : "opening";
            // The parsed time range, which may be null, goes to whichever auction factory is
            // chosen.
            var timeRange = ParseTimeRange(p);
            var data = new Dictionary<string, object?>();
            foreach (var sec in securities)
            {
                Weldalio.Core.Interfaces.Model.ICallAuctionParameters param;
                if (auctionType == "closing")
                    param = Accessor.ParameterFactory.CallAuction.CreateClosingAuction(sec, fields, timeRange);
                else
                    param = Accessor.ParameterFactory.CallAuction.CreateOpeningAuction(sec, fields, timeRange);
                var result = await Accessor.RequestCallAuctionDataAsync(param);
                if (result != null)
                {
                    var rows = result.ListDictionary?
                        .Select(d =>
                        {
                            var row = new Dictionary<string, object?>();
                            foreach (var kv in d)
                                row[((Weldalio.Core.QuoteField)(object)kv.Key).FieldID.ToString()] = kv.Value is Weldalio.Core.Security s ? s.ToString() : kv.Value;
                            return row;
                        })
                        .ToList();
                    // A null list still records the security, with an empty row list.
                    data[sec.ToString()] = rows ?? new List<Dictionary<string, object?>>();
                }
            }
            return new { success = true, data };
        }

        /// <summary>
        /// A parsed time range takes precedence. Otherwise "count" gives the number of latest
        /// ticks, defaulting to 100.
        /// </summary>
        private Weldalio.Core.Interfaces.Model.ITickQuoteParameter BuildTickParam(Weldalio.Core.Security sec, Weldalio.Core.QuoteField[] fields, JsonElement p)
        {
            var tr = ParseTimeRange(p);
            if (tr != null)
                return Accessor.ParameterFactory.Tick.Create(sec, fields, tr);
            var count = p.TryGetProperty("count", out var cp) ? cp.GetInt32() : 100;
            return Accessor.ParameterFactory.Tick.Create(sec, fields, (uint)count);
        }

        private async Task<object?> IntradayTickAsync(JsonElement p)
        {
            var securities = ParseSecurities(p);
            var fields = ParseFields(p);
            var data = new Dictionary<string, object?>();
            foreach (var sec in securities)
            {
                // Each security gets its own parameters built from the same JSON options.
                var param = BuildTickParam(sec, fields, p);
                var result = await Accessor.RequestIntradayTickDataAsync(param);
                if (result != null)
                    data[sec.ToString()] = BuildTickRows(result);
            }
            return new { success = true, data };
        }
        /// <summary>
        /// Pre-market ticks for each security, using the same parameter rules as intraday ticks.
        /// </summary>
        private async Task<object?> PreMarketTickAsync(JsonElement p)
        {
            var securities = ParseSecurities(p);
            var fields = ParseFields(p);
            var data = new Dictionary<string, object?>();
            foreach (var sec in securities)
            {
                var param = BuildTickParam(sec, fields, p);
                var result = await Accessor.RequestPreMarketTickDataAsync(param);
                if (result != null)
                    data[sec.ToString()] = BuildTickRows(result);
            }
            return new { success = true, data };
        }
    }
}
