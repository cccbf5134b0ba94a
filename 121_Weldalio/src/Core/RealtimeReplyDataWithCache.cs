/*
 * Builds a per-security field map for a request answered partly from a cache and partly live. The
 * DataResponseV2WithCacheInfo constructors merge the cached map into Data, then construct a
 * RealtimeReplyData with Data as its initData, so that load writes straight into this object's
 * map. The slot constructor instead parses a JSON body of quote_data entries. It matches each
 * entry to a requested security, turns the parallel field-id and value arrays into a map, hands
 * that map to DataPool.MergeDataTable, and finally computes derived fields.
 */
using Weldalio.Api.Quotes.Cache;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Protocols.Slot.GMS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace Weldalio.Core
{
    /// <summary>
    /// 响应缓存数据的请求结果
    /// </summary>
    public class RealtimeReplyDataWithCache : ReplyData
    {
        public Dictionary<Security, Dictionary<Field, object>> Data { get; } = new();
        public List<Field> NotReplyedFields = new();

        /// <summary>
        /// Cache entries go in first, and the realtime load then merges into the same inner maps. A
        /// null RealTimeResponse becomes an empty list, so only cached data remains.
        /// </summary>
        public RealtimeReplyDataWithCache(DataResponseV2WithCacheInfo dataResponseV2WithCache)
        {
            MergeDictionaryData(dataResponseV2WithCache.CacheResponse);
            // The new instance is not kept; it matters only because it fills Data through
            // initData.
            new RealtimeReplyData(dataResponseV2WithCache.RealTimeResponse ?? new List<DataResponseV2>(), Data);
        }

        public RealtimeReplyDataWithCache(DataResponseSlot dataResponseV2WithCache, IEnumerable<Security> securities, ICollection<QuoteField> fields)
        {
            // The body must have the shape data.quote_data[] with code, market, data_fields and
            // value properties. GetProperty throws when a named property is absent. A JSON null at
            // data or quote_data yields an empty Data.
            using (var json = JsonDocument.Parse(((dataResponseV2WithCache.Pack as GmsBinaryPack).SourcePack.Body)))
            {
                var dataJson = json.RootElement.GetProperty("data");
                if (dataJson.ValueKind != JsonValueKind.Null)
                {
                    var quoteDataJson = dataJson.GetProperty("quote_data");
                    if (quoteDataJson.ValueKind != JsonValueKind.Null)
                    {
                        foreach (var quoteData in quoteDataJson.EnumerateArray())
                        {
                            var code = quoteData.GetProperty("code").ToString();
                            var market = quoteData.GetProperty("market").ToString();
                            // The match uses the market's ParentOldId plus the code. With no
                            // match, the quote is skipped.
                            Security security = securities.FirstOrDefault(se => { return se.Market.ParentOldId.ToString().Equals(market) && se.Code.ToString().Equals(code); });
                            if (security == null)
                            {
                                continue;
                            }

                            // values maps the field ids to the parsed numbers or strings.
                            var values = ParseJsonToDictionary(quoteData.GetProperty("data_fields"), quoteData.GetProperty("value"));
                            // Set after parsing, so the Security object replaces any parsed value
                            // for full_code.
                            values[QuoteFields.full_code] = security;

                            // The values go to DataPool.MergeDataTable with keys recast to
                            // QuoteField, then the map is stored for the security, replacing any
                            // earlier entry.
                            DataPool.MergeDataTable(values.ToDictionary(kv => (kv.Key as QuoteField), kv => kv.Value), false);
                            Data[security] = values;
                        }
                    }
                }
            }

            // Runs once after all quotes and touches only the securities that were matched.
            Calculate(fields);
        }
        /// <summary>
        /// 计算衍生字段
        /// </summary>
        public void Calculate(ICollection<QuoteField> fields)
        {
            foreach (var v in Data)
            {
                foreach (var f in fields)
                {
                    if (CalculatorCenter.IsCalclatorId(f))
                    {
                        var value = CalculatorCenter.Calc(f, v.Key);
                        v.Value[f] = value;
                    }
                }
            }
        }
        /// <summary>
        /// 将字段编号数组与值数组转换成可以操作的字段字典
        /// </summary>
        private Dictionary<Field, object> ParseJsonToDictionary(JsonElement dataFields, JsonElement values)
        {
            var result = new Dictionary<Field, object>();
            foreach (var value in values.EnumerateArray())
            {
                int index = 0;
                foreach (var fieldValue in value.EnumerateArray())
                {
                    QuoteField q = ParseField(dataFields[index].ToString());
                    if (fieldValue.ValueKind == JsonValueKind.Number)
                    {
                        result[q] = fieldValue.GetDouble();
                    }
                    else if (fieldValue.ValueKind == JsonValueKind.String)
                    {
                        result[q] = fieldValue.GetString();
                    }
                    index++;
                }
            }
            return result;
        }

        /// <summary>
        /// Non-numeric ids all map to QuoteFields.zero, so several such ids share one key and
        /// overwrite each other.
        /// </summary>
        private QuoteField ParseField(string source)
        {
            if (uint.TryParse(source, out var i))
            {
                return new QuoteField(i);
            }
            else
            {
                return QuoteFields.zero;
            }
        }

        #region 老接口 逐步废弃

        /// <summary>
        /// Merges the cache twice. The RealtimeReplyData constructor gives each listed security a
        /// fresh null-filled inner map, which drops the cached values merged first. The second
        /// merge adds cached fields that are still missing and replaces nulls with cached values.
        /// </summary>
        public RealtimeReplyDataWithCache(DataResponseV2WithCacheInfo dataResponseV2WithCache, IEnumerable<Security> securities, ICollection<QuoteField> fields)
        {
            MergeDictionaryData(dataResponseV2WithCache.CacheResponse);
            new RealtimeReplyData(dataResponseV2WithCache.RealTimeResponse,securities,fields, Data);
            MergeDictionaryData(dataResponseV2WithCache.CacheResponse);
        }
        
        /// <summary>
        /// The second merge replaces the nulls added by the fill step with cached values, where the
        /// cache has them.
        /// </summary>
        public RealtimeReplyDataWithCache(DataResponseV2WithCacheInfo dataResponseV2WithCache,ICollection<QuoteField> fields)
        {
            MergeDictionaryData(dataResponseV2WithCache.CacheResponse);
            new RealtimeReplyData(dataResponseV2WithCache.RealTimeResponse,fields, Data);
            MergeDictionaryData(dataResponseV2WithCache.CacheResponse);
        }

        /// <summary>
        /// For a security already in Data, cached fields are added when missing and used only where
        /// the current value is null; non-null values are never overwritten. A new security gets
        /// full_code added, and the cache's own inner map object is stored. Any exception,
        /// including one from a null dictionary, is logged and ends the merge early, leaving the
        /// entries already merged in place.
        /// </summary>
        private void MergeDictionaryData(Dictionary<Security, Dictionary<Field, object>> dictionary)
        {
            try
            {
                foreach (var kv_first in dictionary)
                {
                    if (Data.Keys.Contains(kv_first.Key))
                    {
                        foreach (var kv_second in kv_first.Value ?? new Dictionary<Field, object>())
                        {
                            if (!Data[kv_first.Key].Keys.Contains(kv_second.Key))
                            {
                                Data[kv_first.Key].Add(kv_second.Key, kv_second.Value);
                            }
                            else
                            {
                                if (Data[kv_first.Key][kv_second.Key] == null)
                                {
                                    Data[kv_first.Key][kv_second.Key] = kv_second.Value;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (!kv_first.Value.Keys.Contains(QuoteFields.full_code))
                        {
                            kv_first.Value.Add(QuoteFields.full_code, kv_first.Key);
                        }

                        Data.Add(kv_first.Key, kv_first.Value);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error($"MergeCacheAndRealTimeData Error: {e.Message}");
            }
        }

        #endregion
    }
}
