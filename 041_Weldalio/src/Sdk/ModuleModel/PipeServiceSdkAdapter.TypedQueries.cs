using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.UGC.Service;

namespace Weldalio.Sdk.ModuleModel;

/// <summary>
/// Pipe-based SDK adapter. All inbound params use JsonElement;
/// all outbound data uses typed Dictionary/List (no Data blob).
/// </summary>
public partial class PipeServiceSdkAdapter
{
    // ---- Sort ----

    /// <summary>
    /// Handles ^QuerySortData — fetch sort market data via the .NET SDK.
    ///
    /// 入参 JSON：
    /// <code>
    /// { sortField: int, sortOrder: 0|1, offset: int, count: int,
    ///   fields: [int, ...],
    ///   blockSecurity: { market: "SH", code: "510050" },  // optional, overrides block
    ///   block: int | string }                              // optional, fallback when blockSecurity not set
    /// </code>
    /// </summary>
    private async Task<object> CallTypedQuerySortDataAsync(JsonElement p)
    {
        // Optional params
        var sortField = p.TryGetProperty("sortField", out var sf) ? sf.GetInt32() : 6;
        var sortOrder = (SortOrder)(p.TryGetProperty("sortOrder", out var so) ? so.GetInt32() : 1);
        var offset = p.TryGetProperty("offset", out var ofs) ? ofs.GetInt32() : 0;
        var count = p.TryGetProperty("count", out var cnt) ? cnt.GetInt32() : 50;
        var fields = p.TryGetProperty("fields", out _)
            ? ParseFields(p)
            : Array.Empty<QuoteField>();

        // Parameter validation
        var sortQuoteField = DataModelConstants.GetQuoteField((uint)sortField, TradeClass.Normal);
        var validationError = CheckSortLimits(p, count, offset, fields);
        if (validationError is not null) return validationError;

        // Build query — blockSecurity takes precedence over block when both market and code are given.
        Security? blockSecurity = null;
        if (p.TryGetProperty("blockSecurity", out var bs) && bs.ValueKind == JsonValueKind.Object)
        {
            var rawMarket = bs.TryGetProperty("market", out var mkt) ? mkt.GetString() : null;
            var rawCode = bs.TryGetProperty("code", out var cd) ? cd.GetString() : null;
            if (!string.IsNullOrEmpty(rawMarket) && !string.IsNullOrEmpty(rawCode))
            {
                blockSecurity = Security.FromString((Weldalio.Core.Market)rawMarket, rawCode!);
            }
        }
        int blockType = 14; // H_DEFAULT_BLOCK
        string? blockName = null;
        if (blockSecurity == null && p.TryGetProperty("block", out var bt))
        {
            if (bt.ValueKind == JsonValueKind.Number)
                blockType = bt.GetInt32();
            else if (bt.ValueKind == JsonValueKind.String)
            {
                var name = bt.GetString();
                // A string longer than 4 characters is split into a 4-character market and the code.
                if ((name?.Length ?? 0) > 4)
                    blockName = name;
            }
        }
        ISortQuoteParmeters query = blockSecurity != null
            ? Accessor.ParameterFactory.Sort.Create(blockSecurity, sortQuoteField, sortOrder, offset, count)
            : blockName == null
                ? Accessor.ParameterFactory.Sort.Create(new Weldalio.Core.Block(blockType, ""), sortQuoteField, sortOrder, offset, count)
                : Accessor.ParameterFactory.Sort.Create(Weldalio.Core.Security.FromString((Weldalio.Core.Market)blockName[..4], blockName[4..]), sortQuoteField, sortOrder, offset, count);

        var response = await Accessor.RequestSortDataAsync(query);

        var result = response?.securities?.Select(s => new Dictionary<string, object?>
        {
            ["market"] = s.Market.OldIdOrNewMarket.ToString(),
            ["code"] = s.Code,
            ["name"] = StockNameQuery.StockNameCache.instance.GetStockNameByType(s, StockNameType.SecurityName) ?? "",
        }).ToList();

        return new
        {
            success = true,
            data = new { total = (uint)(response?.Total ?? 0), items = result }
        };
    }

    // ---- Tick ----

    /// <summary>
    /// Handles ^QueryTickData — fetch tick data for multiple securities in one call.
    /// </summary>
    private async Task<object> CallTypedQueryTickDataAsync(JsonElement p)
    {
        // sec_codes: array of strings like ["SH510050", "SZ399001"]
        var securities = ParseSecurities(p);

        var fields = ParseFields(p);

        // Parameter validation
        var validationError = CheckHistoryLimits(p, securities, fields);
        if (validationError is not null) return validationError;

        // Parse tick trade class
        var tradeClass = p.TryGetProperty("tradeClass", out var tc) ? tc.GetInt32() : (int)TradeClass.Normal;

        // Build flat result: each code's tick rows as array
        var result = new Dictionary<string, object?>();
        foreach (var sec in securities)
        {
            var tickParam = BuildTickParam(sec, fields, p);
            var response = await Accessor.RequestTickDataAsync(tickParam, (TradeClass)tradeClass);

            if (response != null)
            {
                var rows = BuildTickRows(response);
                result[sec.ToString()] = rows;
            }
        }

        return new { success = true, data = result };
    }

    // ---- Interval ----

    /// <summary>
    /// ^QueryIntervalTelsatixData — multi-Range interval API.
    ///
    /// <para>
    /// 入参 JSON:
    /// <code>
    /// {
    ///   "timeRange": {"time_type": "5m", "offset": 3, "end": null},   // or "start" + "end"
    ///   "indexes":   [{"codes": ["SH510050"], "index_info": [{"index_id": "Price", "attribute": {}}]}],
    ///   "requestUrl": null,
    ///   "headerParams": null
    /// }
    /// </code>
    /// </para>
    ///
    /// <para>
    /// 出参（成功）: success = true, data = { timeRanges, indexes: [indexId, valueType, attribute],
    /// data: [code, values: [idx, values]] }.
    /// </para>
    ///
    /// <para>
    /// 出参（失败）: success = false, error = "&lt;error_message&gt;".
    /// </para>
    /// </summary>
    private async Task<object> CallIntervalTelsatixDataAsync(JsonElement p)
    {
        // ---- 1. timeRange — required
        if (!p.TryGetProperty("timeRange", out var trEl))
            return new { success = false, error = "Missing required parameter: timeRange" };

        var timeType = trEl.GetProperty("time_type").GetString()!;
        var intervalBuilder = Accessor.ParameterFactory.Builders.CreateIntervalTimeRange();
        Weldalio.Core.Interfaces.DataAccess.Business.IntervalTimeRange timeRange;
        if (trEl.TryGetProperty("offset", out var offEl)
            && offEl.ValueKind != JsonValueKind.Null)
        {
            var offset = offEl.ValueKind == JsonValueKind.Number
                ? offEl.GetInt32()
                : int.Parse(offEl.GetString()!);
            var endTime = trEl.TryGetProperty("end", out var endEl)
                && endEl.ValueKind != JsonValueKind.Null
                ? DateTime.Parse(endEl.GetString()!)
                : DateTime.Now;
            timeRange = intervalBuilder.To(endTime).FromOffSet(offset).Build(timeType);
        }
        else if (trEl.TryGetProperty("start", out var stEl)
            && stEl.ValueKind != JsonValueKind.Null
            && trEl.TryGetProperty("end", out var enEl)
            && enEl.ValueKind != JsonValueKind.Null)
        {
            var start = DateTime.Parse(stEl.GetString()!);
            var end = DateTime.Parse(enEl.GetString()!);
            timeRange = intervalBuilder.From(start).To(end).Build(timeType);
        }
        else
        {
            return new { success = false, error = "timeRange must have either 'offset' or both 'start'+'end'" };
        }

        // ---- 2. indexes — required
        if (!p.TryGetProperty("indexes", out var idxEl))
            return new { success = false, error = "Missing required parameter: indexes" };

        var indexes = new List<IntervalIndex>();
        foreach (var idxNode in idxEl.EnumerateArray())
        {
            // codes: array of security code strings
            var codes = idxNode.GetProperty("codes");
            var secList = codes.EnumerateArray()
                .Select(c => Security.FromString(c.ToString()))
                .ToList();

            // index_info: array of {index_id, attribute}
            var ii = idxNode.GetProperty("index_info");
            foreach (var entryEl in ii.EnumerateArray())
            {
                string indexId = entryEl.GetProperty("index_id").GetString()!;
                Dictionary<string, object?>? attribute = null;
                if (entryEl.TryGetProperty("attribute", out var attrEl)
                    && attrEl.ValueKind != JsonValueKind.Null)
                {
                    attribute = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, object?>>(
                        attrEl.GetRawText());
                }

                // Interval codes are sent as "MARKET:CODE".
                foreach (var sec in secList)
                {
                    var intervalIndex = Accessor.ParameterFactory.Builders.CreateIntervalIndex()
                        .AddIntervalCode($"{sec.Market.OldIdOrNewMarket}:{sec.Code}")
                        .AddIntervalIndexinfo(indexId, attribute)
                        .Build();
                    indexes.Add(intervalIndex);
                }
            }
        }

        // ---- 3. optional overrides (URL + extra headers)
        string? requestUrl = p.TryGetProperty("requestUrl", out var rurlEl)
            && rurlEl.ValueKind != JsonValueKind.Null
            ? rurlEl.GetString() : null;
        IDictionary<string, string>? headerParams = p.TryGetProperty("headerParams", out var hpEl)
            && hpEl.ValueKind != JsonValueKind.Null
            ? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(hpEl.GetRawText())
            : null;

        // ---- 4. dispatch
        var param = Accessor.ParameterFactory.TelsatixBuilders.CreateIntervalParameters(timeRange, indexes);
        var result = await Accessor.QueryTelsatixIntervalDataAsync(param, requestUrl, headerParams);

        if (result == null)
            return new { success = false, error = "telsatix_result_null" };

        var reply = result.Value;
        if (reply == null)
            return new { success = false, error = "telsatix_interval_failed: null_response" };

        var resp = reply.Data;

        // ---- 5. Wrap into typed primitives
        var success = new
        {
            timeRanges = resp.TimeRanges,
            indexes = resp.Indexes.Select(idx => new
            {
                indexId = idx.IndexId,
                valueType = idx.ValueType,
                attribute = (object?)idx.Attribute
            }),
            data = resp.Data.Select(d => new
            {
                code = d.Code,
                values = d.Values.Select(v => new { idx = v.Idx, values = v.Values })
            })
        };

        return new { success = true, data = success };
    }
}
