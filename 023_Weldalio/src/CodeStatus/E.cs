/*
 * Two parsers turn a pushed realtime response into a map from security to field values and merge
 * it into the reply. They differ only in the response type they accept, DataResponseV1 or
 * DataResponseV2. For each changed entry, pool fields are read into that security's dictionary,
 * full_code is set, and each requested field that the calculator recognises is computed and
 * stored. Merge is called on every path, so a bad or mismatched response merges an empty map.
 */
using System.Collections;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Helpers;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

namespace CodeStatus
{
    class RealtimeV1Parser : IRealtimeV1ParseOperation
    {
        /// <summary>
        /// 解析数据
        /// </summary>
        /// <param name="response">响应头</param>
        /// <param name="data">数据</param>
        public void Parse(IResponse response, IRealtimeReplyData data)
        {
            Dictionary<Security, IDictionary<QuoteField, object>> dictionary = new();
            // The pattern both casts and filters: any other response type, or a bad one, skips
            // parsing.
            if (response is DataResponseV1 message && !message.IsBad)
            {
                var changed = message.AsPushChanged();
                foreach (var item in changed)
                {
                    // A security seen more than once shares one dictionary, so its fields
                    // accumulate rather than being replaced.
                    if (!dictionary.TryGetValue(item.Key, out IDictionary<QuoteField, object> dict))
                    {
                        dict = new Dictionary<QuoteField, object>();
                        dictionary[item.Key] = dict;
                    }
                    DataPool.GetFieldObjects(item.Key, item.Value, dict);
                    // Set after the pool read, so this value wins over anything the pool wrote for
                    // full_code.
                    dict[QuoteFields.full_code] = item.Key;
                    // Only requested fields that the calculator recognises are computed; a
                    // computed value overwrites any pool value for the same field.
                    foreach (var field in data.RequestModel.Fields)
                    {
                        if (CalculatorCenter.IsCalclatorId(field))
                        {
                            object obj = CalculatorCenter.Calc(field, item.Key);
                            dict[field] = obj;
                        }
                    }
                }
            }
            // Runs even when nothing was parsed, passing an empty map.
            data.Merge(dictionary);
        }
    }

    class RealtimeV2Parser : IRealtimeV2ParseOperation
    {
        /// <summary>
        /// 解析数据
        /// </summary>
        /// <param name="response">响应头</param>
        /// <param name="data">数据</param>
        public void Parse(IResponse response, IRealtimeReplyData data)
        {
            Dictionary<Security, IDictionary<QuoteField, object>> sp = new();
            // The V2 reply is parsed by the same steps as RealtimeV1Parser.Parse.
            if (response is DataResponseV2 message && !message.IsBad)
            {
                var changed = message.AsPushChanged();
                foreach (var item in changed)
                {
                    if (!sp.TryGetValue(item.Key, out IDictionary<QuoteField, object> dict))
                    {
                        dict = new Dictionary<QuoteField, object>();
                        sp[item.Key] = dict;
                    }
                    DataPool.GetFieldObjects(item.Key, item.Value, dict);
                    dict[QuoteFields.full_code] = item.Key;
                    foreach (var field in data.RequestModel.Fields)
                    {
                        if (CalculatorCenter.IsCalclatorId(field))
                        {
                            object obj = CalculatorCenter.Calc(field, item.Key);
                            dict[field] = obj;
                        }
                    }
                }
            }
            // Runs even when nothing was parsed, passing an empty map.
            data.Merge(sp);
        }
    }
}
