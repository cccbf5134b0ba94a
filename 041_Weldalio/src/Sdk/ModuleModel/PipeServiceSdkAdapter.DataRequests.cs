/*
 * Serves pipe data requests by reading parameters out of a JsonElement, building SDK request
 * parameters through Accessor.ParameterFactory, awaiting the matching Accessor query, and
 * reshaping the result into anonymous objects. Results carry isSuccess plus either data or a
 * reason string. Validation problems and several failure cases come back as isSuccess false with a
 * reason rather than as exceptions. Security and field lists come from the shared ParseSecurities
 * and ParseFields helpers, and the HTTP request path goes through ParseUrlHeaders and
 * RunHttpWithBudgetAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Protocols;
using Weldalio.Util;
using WeldalioContextHelper = Weldalio.Sdk.WeldalioContextHelper;

namespace Weldalio.Sdk.ModuleModel;

/// <summary>
/// Maps pipe method names to SDK accessor calls.
/// Returns data directly (not wrapped in {Code, Result, Message}).
/// </summary>
public partial class PipeServiceSdkAdapter
{
    /// <summary>
    /// Sends one request per security, one after another, using the shared field list and the rest
    /// of p to build each tick parameter.
    /// </summary>
    private async Task<object> PostMarketTickAsync(JsonElement p)
    {
        var securities = ParseSecurities(p);
        var fields = ParseFields(p);
        var results = new Dictionary<string, object>();
        foreach (var sec in securities)
        {
            var param = BuildTickParam(sec, fields, p);
            var data = await Accessor.RequestPostMarketTickDataAsync(param);
            // A security whose request returns null is left out of the result, so the dictionary
            // can have fewer keys than the input list. Duplicate securities overwrite the same
            // key.
            if (data != null)
                results[sec.ToString()] = BuildTickRows(data);
        }
        return new { isSuccess = true, data = results };
    }

    private async Task<object> CodeStatusAsync(JsonElement p)
    {
        var securities = ParseSecurities(p);
        // Unlike the tick and order-level requests, all securities go into a single status
        // request.
        var param = Accessor.ParameterFactory.Code.Create(securities);
        var data = await Accessor.RequestCodeStatusDataAsync(param);
        // If the response or its list is null, status is null and the reply is still isSuccess
        // true with data null.
        var status = data?.CodeStatusList?.Select(info => new
        {
            security = info.Security.ToString(),
            tradeTime = ToUnixSeconds(info.TradeTime),
            tradeDate = info.TradeDate,
            tradePeriod = info.TradePeriod,
            tradeStatus = info.TradeStatus,
            timeZone = info.TimeZone,
            extra = ConvertExtraTimeindex(info.Extra ?? new())
        }).ToList();
        return new { isSuccess = true, data = status };
    }

    /// <summary>
    /// 将 extra 中的 timeindex（UTC+8 的分钟时间，逗号分隔）在出口转成 Unix epoch 秒；
    /// 无法解析的项原样保留。
    /// </summary>
    private static Dictionary<string, string> ConvertExtraTimeindex(Dictionary<string, string> extra)
    {
        // If the key is missing or empty, the same dictionary instance is returned, not a copy.
        if (!extra.TryGetValue("timeindex", out var raw) || string.IsNullOrEmpty(raw)) return extra;
        // Subtracting this UTC 08:00 base from the converted DateTime yields seconds in the same
        // time frame the summary describes as UTC+8.
        var epoch = new System.DateTime(1970, 1, 1, 8, 0, 0, 0, System.DateTimeKind.Utc);
        // Empty pieces between commas are dropped. For example, "a,,12" splits into "a" and "12",
        // and only "12" goes through the numeric conversion.
        var parts = raw.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        var converted = string.Join(",", parts.Select(p =>
            int.TryParse(p, out var i) ? ((long)(GarvitiaMinuteTime.GarvitiaTimeToUnixDateTime(i) - epoch).TotalSeconds).ToString() : p));
        // The result is a new dictionary, so the caller's Extra is not modified. Only the
        // timeindex entry is replaced.
        var copy = new Dictionary<string, string>(extra) { ["timeindex"] = converted };
        return copy;
    }

    private async Task<object> OrdersLevelAsync(JsonElement p)
    {
        var securities = ParseSecurities(p);
        // Depth defaults to 5 and is turned into a range string, so 5 gives "1-5" and 10 gives
        // "1-10". GetInt32 throws if level is present but is not an integer.
        var level = p.TryGetProperty("level", out var lev) ? lev.GetInt32() : 5;
        var orderLevels = $"1-{level}";
        var results = new Dictionary<string, object>();
        foreach (var sec in securities)
        {
            // Query side 0 (asks)
            var askParam = Accessor.ParameterFactory.Business.CreateOrdersLevelParameters(sec, 0, orderLevels, 200, false);
            var askResult = await Accessor.QueryOrdersLevelAsync(askParam);
            // A non-zero StatusCode yields an empty list. A zero status with missing Data yields
            // null, which the ?? below also turns into an empty list.
            var asksList = askResult is { StatusCode: 0 }
                ? askResult.Data?.OrderLevels?.Select(ol => new { price = ol.Price, volume = ol.TotalQuantity }).ToList()
                : (object)new List<object>();

            // Query side 1 (bids)
            var bidParam = Accessor.ParameterFactory.Business.CreateOrdersLevelParameters(sec, 1, orderLevels, 200, false);
            var bidResult = await Accessor.QueryOrdersLevelAsync(bidParam);
            var bidsList = bidResult is { StatusCode: 0 }
                ? bidResult.Data?.OrderLevels?.Select(ol => new { price = ol.Price, volume = ol.TotalQuantity }).ToList()
                : (object)new List<object>();

            // Each security key maps to { asks, bids }, and both are always lists, even when a
            // side failed.
            results[sec.ToString()] = new
            {
                asks = asksList ?? new List<object>(),
                bids = bidsList ?? new List<object>()
            };
        }
        return new { isSuccess = true, data = results };
    }

    private async Task<object> HistorySnapshotAsync(JsonElement p)
    {
        // Parameters are checked in a fixed order: sourceId, then snapshotDate, then securities.
        // The first one missing produces the reason returned.
        if (!p.TryGetProperty("sourceId", out var srcEl) || string.IsNullOrEmpty(srcEl.GetString()))
            return new { isSuccess = false, reason = "Missing required parameter: sourceId" };
        var sourceId = srcEl.GetString()!;

        if (!p.TryGetProperty("snapshotDate", out var dateEl))
            return new { isSuccess = false, reason = "Missing required parameter: snapshotDate" };
        // GetInt32 is outside the try below, so a non-numeric snapshotDate throws instead of
        // returning a reason.
        int snapshotDateInt = dateEl.GetInt32();

        DateTime snapshotDate;
        try
        {
            // The integer's digits must form a valid yyyyMMdd string. For example, 123 becomes
            // "123", ParseExact fails, and the catch returns the format reason.
            snapshotDate = DateTime.ParseExact(snapshotDateInt.ToString(), "yyyyMMdd", null);
        }
        catch
        {
            return new { isSuccess = false, reason = $"Invalid snapshotDate format: {snapshotDateInt}, expected yyyyMMdd" };
        }

        Security[] securities;
        QuoteField[] fieldsArray;

        // Only the presence of the property is checked here. Its contents are interpreted by
        // ParseSecurities.
        if (!p.TryGetProperty("securities", out _))
            return new { isSuccess = false, reason = "Missing required parameter: securities" };

        securities = ParseSecurities(p);
        fieldsArray = ParseFields(p);

        // Exceptions from building the parameter, querying, or converting are all reported as
        // isSuccess false with the exception message.
        try
        {
            var param = Accessor.ParameterFactory.HistorySnapshot.Create(
                snapshotDate, securities, fieldsArray, sourceId);

            var result = await Accessor.QueryHistorySnapshotAsync(param);

            // A null result reports "null_result", while a bad result reports its ErrorCode text.
            if (result is null || result.IsBad)
                return new { isSuccess = false, reason = result?.ErrorCode.ToString() ?? "null_result" };

            // Convert Dictionary<Security, Dictionary<QuoteField, object>> to Dictionary<string, Dictionary<string, object>>
            var snapshot = new Dictionary<string, object>();
            if (result.SnapshotData != null)
            {
                foreach (var kvp in result.SnapshotData)
                {
                    var key = kvp.Key.ToString();
                    var valueDict = new Dictionary<string, object>();
                    if (kvp.Value != null)
                    {
                        foreach (var fieldEntry in kvp.Value)
                        {
                            var val = fieldEntry.Value;
                            // Skip NaN values
                            if (val is double d && double.IsNaN(d)) continue;
                            // Convert Security to string
                            if (val is Security s) val = s.ToString();
                            // Fields are keyed by their FieldID text, and securities by their
                            // ToString form.
                            valueDict[fieldEntry.Key.FieldID.ToString()] = val;
                        }
                    }
                    snapshot[key] = valueDict;
                }
            }
            return new { isSuccess = true, data = snapshot };
        }
        catch (Exception ex)
        {
            return new { isSuccess = false, reason = ex.Message };
        }
    }

    private async Task<object> QueryCloudMapAsync(JsonElement p)
    {
        // A missing or non-string appVersion falls back to "1.0.0", and so does a JSON string
        // whose GetString result is null.
        var appVersion = p.TryGetProperty("appVersion", out var av) && av.ValueKind == JsonValueKind.String
            ? av.GetString() ?? "1.0.0"
            : "1.0.0";

        var reqParam = new PipeServiceSdkAdapter.QueryCloudMapParam
        {
            AppVersion = appVersion,
        };

        var result = await Accessor.QueryCloudMapInfoAsync(reqParam);
        // A null result, a null Value, or null Data all return the same cloud_map_no_data reason.
        if (result?.Value?.Data == null)
            return new { isSuccess = false, reason = "cloud_map_no_data" };

        var cloudMapData = result.Value.Data;
        var indicators = cloudMapData.Indicators; // List<string>
        // The nested block, sub-industry, and stock levels are copied as they are. A null child
        // list stays null instead of becoming empty.
        var data = cloudMapData.Data?.Select(block => new
        {
            blockId = block.BlockId,              // string
            name = block.Name,                    // string
            value = block.Value,                 // List<double?>
            subIndustry = block.SubIndustry?.Select(sub => new
            {
                code = sub.Code,                  // string
                name = sub.Name,                  // string
                value = sub.Value,               // List<double?>
                subStock = sub.SubStock?.Select(stock => new
                {
                    code = stock.Code,            // string
                    name = stock.Name,            // string
                    value = stock.Value          // List<double?>
                }).ToList()
            }).ToList()
        }).ToList();

        return new { isSuccess = true, data = new { indicators, data } };
    }

    private async Task<object> TelsatixSpecificAsync(JsonElement p)
    {
        // securities: [{ "market": "bjsehk", "code": "000001" }, ...]
        // OR codes (array of code strings) + codeType — passed to IncludeCodes(string, IEnumerable<string>)
        var builder = Accessor.ParameterFactory.Builders.CreateSpecificCodeSelectors();
        // When both forms are given, securities wins and codes/codeType are ignored.
        if (p.TryGetProperty("securities", out var securitiesEl))
        {
            // Each item must carry market and code. GetProperty throws if either is absent, and
            // the market string goes through Market's explicit conversion.
            var securities = securitiesEl.EnumerateArray().Select(s =>
                Security.FromString(
                    (Market)(s.GetProperty("market").GetString()),
                    s.GetProperty("code").GetString()!)).ToList();
            builder = builder.IncludeCodes(securities);
        }
        else if (p.TryGetProperty("codes", out var codesEl) && p.TryGetProperty("codeType", out var codeTypeEl))
        {
            var codesList = codesEl.EnumerateArray().Select(c => c.GetString()!).ToList();
            var codeType = codeTypeEl.GetString()!;
            builder = builder.IncludeCodes(codeType, codesList);
        }
        else
        {
            return new { isSuccess = false, reason = "Missing required parameter: 'securities' or 'codeType'+'codes'" };
        }
        var codeSelector = builder.Build();

        // indexes: [{ "indexId": "LASTPRICE", "timeType": "SNAPSHOT", "timeStamp": "0",
        //            "attribute": { "code": "000001", "market": "sse" } }]
        var indexes = new List<SpecificIndexes>();
        if (p.TryGetProperty("indexes", out var indexesEl))
        {
            foreach (var idx in indexesEl.EnumerateArray())
            {
                // A missing indexId becomes an empty string, a missing timeType becomes
                // "SNAPSHOT", and a missing timeStamp becomes "0".
                var indexId = idx.TryGetProperty("indexId", out var iidEl) ? iidEl.GetString() : "";
                var timeType = idx.TryGetProperty("timeType", out var ttEl) ? ttEl.GetString() : "SNAPSHOT";
                var timeStamp = idx.TryGetProperty("timeStamp", out var tsEl) ? tsEl.GetString() : "0";
                Dictionary<string, object>? attribute = null;
                if (idx.TryGetProperty("attribute", out var attrEl) && attrEl.ValueKind != JsonValueKind.Null)
                    attribute = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, object>>(attrEl.GetRawText());
                var sib = Accessor.ParameterFactory.Builders.CreateSpecificIndexes()
                    .Attributes(attribute);
                // A property that is present but JSON null gives a null string, so the builder
                // setter is skipped and its own default applies.
                if (timeStamp != null) sib = sib.TimeStamp(timeStamp);
                if (timeType != null) sib = sib.TimeType(timeType);
                indexes.Add(sib.Build(indexId!));
            }
        }

        // pageInfo: { "pageSize": 20, "pageIndex": 1 }
        SpecificPageInfo? pageInfo = null;
        // pageInfo and filters are read case-insensitively, while sort and headerParams use the
        // serializer's default case-sensitive matching.
        if (p.TryGetProperty("pageInfo", out var pageInfoEl))
            pageInfo = System.Text.Json.JsonSerializer.Deserialize<SpecificPageInfo>(pageInfoEl.GetRawText(), new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });

        // sort: [{ "sortType": "value", "sortDesc": true }], optional
        List<SpecificSort>? sortList = null;
        if (p.TryGetProperty("sort", out var sortEl))
            sortList = System.Text.Json.JsonSerializer.Deserialize<List<SpecificSort>>(sortEl.GetRawText());

        // filters: { "groupIndexes": [...], "matchType": 0 }, optional
        SpecificFilters? filters = null;
        if (p.TryGetProperty("filters", out var filtersEl))
            filters = System.Text.Json.JsonSerializer.Deserialize<SpecificFilters>(filtersEl.GetRawText(), new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });

        // A JSON null requestUrl or headerParams is treated the same as an absent one.
        var requestUrl = p.TryGetProperty("requestUrl", out var urlEl) && urlEl.ValueKind != JsonValueKind.Null ? urlEl.GetString() : null;
        var headerParams = p.TryGetProperty("headerParams", out var headersEl) && headersEl.ValueKind != JsonValueKind.Null
            ? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(headersEl.GetRawText()) : null;

        // Paging is forwarded only together with a sort list. Without sort, both paging and sort
        // go through as null.
        var telsatixParam = sortList != null
            ? Accessor.ParameterFactory.TelsatixBuilders.CreateSpecificParameters(codeSelector, indexes, pageInfo, sortList, null)
            : Accessor.ParameterFactory.TelsatixBuilders.CreateSpecificParameters(codeSelector, indexes, null, null, null);

        var result = await Accessor.QueryTelsatixSpecificDataAsync(telsatixParam, requestUrl, headerParams);
        // A null result and a null Value are reported with different reasons, so callers can tell
        // the two cases apart.
        if (result == null) return new { isSuccess = false, reason = "telsatix_result_null" };
        if (result.Value == null)
            return new { isSuccess = false, reason = "telsatix_specific_failed: null_response" };
        return new { isSuccess = true, data = result.Value.Data };
    }

    private static (string url, Dictionary<string, string> headers) ParseUrlHeaders(JsonElement p)
    {
        // A missing url, or a JSON null url, becomes an empty string, which HttpGetAsync rejects.
        var url = p.TryGetProperty("url", out var urlEl) ? urlEl.GetString() ?? "" : "";
        var headers = new Dictionary<string, string>();
        // Headers are read only when headers is a JSON object. A repeated name keeps its last
        // value.
        if (p.TryGetProperty("headers", out var hdrEl) && hdrEl.ValueKind == JsonValueKind.Object)
            foreach (var prop in hdrEl.EnumerateObject())
                headers[prop.Name] = prop.Value.GetString() ?? "";
        return (url, headers);
    }

    private static async Task<object> RunHttpWithBudgetAsync(Func<Task<string>> fetchFactory)
    {
        // fetchFactory is called inside the try, so an exception thrown while starting the request
        // is also turned into isSuccess false.
        try { return await WaitHttpWithBudgetAsync(fetchFactory()); }
        catch (Exception ex) { return new { isSuccess = false, reason = ex.Message }; }
    }

    private async Task<object> HttpGetAsync(JsonElement p)
    {
        var (url, headers) = ParseUrlHeaders(p);
        // An empty url is rejected before any request is made.
        if (string.IsNullOrEmpty(url)) return new { isSuccess = false, reason = "url_required" };
        // The context provider's cookie is sent along with the caller's headers on every GET.
        return await RunHttpWithBudgetAsync(() =>
            Accessor.DataProviders.HttpProvider.HttpGetStringAsync(url, Accessor.ContextProvider.Cookie, headers));
    }

    /// <summary>
    /// Return the visible claw entries (sub-entries flattened one level) as
    /// [{ Id, IsSelected, Name }], marking the page mapped to the artifact as selected.
    /// </summary>
    private object ListFavoriteDirectories(JsonElement p)
    {
        // Get clawEntry page key
        var artifactId = p.TryGetProperty("artifactId", out var aidEl) ? aidEl.GetString() ?? "" : "";

        // Without an artifactId the method returns null, not an empty list.
        if (string.IsNullOrEmpty(artifactId))
        {
            return null;
        }

        _ = WeldalioContextHelper.WeldalioContext.GetInterface<Weldalio.Context.IClawEntry>()?.ClawEntryPrefix;
        // This is the unique id of the page mapped to the artifact, and each entry's IsSelected is
        // computed by comparing against it.
        var testValue = WeldalioContextHelper.WeldalioContext.GetInterface<Weldalio.Context.IClawEntry>()?.GetClawPage(artifactId);

        var entries = WeldalioContextHelper.WeldalioContext.GetInterface<Weldalio.Context.IClawEntry>()?.GetAllEntries();
        var directoriesCoup = new List<LumiEntry>();
        // Invisible top-level entries are skipped together with all their sub-entries.
        foreach (var series in entries)
        {
            if (!series.IsVisible) continue;
            // An entry with sub-entries contributes only its visible children. An entry with none
            // contributes itself.
            if (series.SubEntries?.Any() is true)
            {
                foreach (var dir in series.SubEntries)
                {
                    if (!dir.IsVisible) continue;
                    directoriesCoup.Add(new LumiEntry
                    {
                        Id = dir.UniqueId,
                        IsSelected = dir.UniqueId == testValue,
                        Name = dir.Key
                    });
                }
            }
            else
            {
                directoriesCoup.Add(new LumiEntry
                {
                    Id = series.UniqueId,
                    IsSelected = series.UniqueId == testValue,
                    Name = series.Key
                });
            }
        }

        // When the artifact maps to no page, the first listed entry is marked selected. First()
        // needs at least one visible entry to exist here.
        if (string.IsNullOrEmpty(testValue))
        {
            directoriesCoup.First().IsSelected = true;
        }
        return directoriesCoup;
    }
}
