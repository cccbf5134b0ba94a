/*
 * Turns a V2 data response into candle reply data. On the first call, when data is null, it builds
 * the reply from the response rows and copies the extra dictionary into DataEx; on later calls it
 * merges rows into the existing reply. Each row's time comes from
 * App.Parsing.CandleParserV2.ParseTime with the request parameters. The same dictionary object is
 * both added to Data and mapped by that time in TimeToDictionary. A bad or non-V2 response leaves
 * data untouched.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes.Protocols.Dto.Candle;
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.DataModel.Business;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Candle.Intraday
{
    partial class CandleV2ParserOperation : ICandleParser
    {
        public ICandleReplyData CreateReplyInstance(Security security, int count)
        {
            return new CandleMarketReplyData(security, count);
        }

        public void Parse(IResponse response, ICandleQuoteParameters parameters, ref ICandleReplyData data)
        {
            if (response is DataResponseV2 responseV2 && !responseV2.IsBad)
            {
                var aimData = responseV2.GetListDictionary();
                var extDic = responseV2.GetExtraDic();
                // The security comes from the full_code entry of the extra dictionary, not from
                // the request parameters.
                var security = Security.FromString(extDic[QuoteFields.full_code].ValueAsString());

                if (data == null)
                {
                    // The reply is created with the row count of this first response.
                    data = CreateReplyInstance(security, aimData.Count);

                    foreach (var pair in aimData)
                    {
                        // Only the raw value of each field is stored, without its FieldValue
                        // wrapper.
                        var dicObject = pair.ToDictionary(kv => kv.Key as QuoteField, kv => kv.Value.value);

                        var date_time = App.Parsing.CandleParserV2.ParseTime(parameters, dicObject);
                        data.Data.Add(dicObject);
                        data.TimeToDictionary[date_time] = dicObject;
                    }

                    foreach (var kv in extDic)
                    {
                        data.DataEx[kv.Key] = kv.Value.value;
                    }
                }
                else
                {
                    // An existing reply is updated in place instead of being rebuilt.
                    AppendData(parameters, data, aimData);
                }
            }
        }

        /// <summary>
        /// 数据追加，处理时间，时间映射，更新字典
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="data"></param>
        /// <param name="parsedData"></param>
        private static void AppendData(ICandleQuoteParameters parameters, ICandleReplyData data, List<Dictionary<Field, FieldValue>> parsedData)
        {
            foreach (var dictionary in parsedData)
            {
                // The time is derived the same way as on the first pass, so it matches the keys
                // already held in TimeToDictionary.
                var dateTime = App.Parsing.CandleParserV2.ParseTime(parameters, dictionary.ToDictionary(kv => (QuoteField)kv.Key, kv => kv.Value.value));
                // 覆盖数据
                if (data.TimeToDictionary.TryGetValue(dateTime, out var overWriteDicQuote))
                {
                    // Only rows whose time is already mapped are merged; a row with a new time is
                    // added neither to Data nor to the map.
                    foreach (var kv in dictionary)
                    {
                        var aimKey = kv.Key as QuoteField;

                        // The stored row keeps its own date_time value; every other field is
                        // replaced or added.
                        if (aimKey.Equals(QuoteFields.date_time)) continue;

                        overWriteDicQuote[aimKey] = kv.Value.value;
                    }
                }
            }
        }
    }
}
