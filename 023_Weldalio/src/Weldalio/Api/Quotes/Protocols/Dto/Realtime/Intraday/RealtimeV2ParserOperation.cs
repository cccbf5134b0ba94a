/*
 * Turns a V2 data response into per-security field values and merges them into a realtime reply.
 * For each security in the push change set, it pulls that security's changed fields from the data
 * pool and adds the security under full_code. It also computes every requested field that is a
 * calculator id.
 */
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.DataModel.Business;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday
{
    class RealtimeV2ParserOperation : IRealtimeV2ParseOperation, IRealtimeParser
    {
        public void Parse(IResponse response, IRealtimeReplyData data)
        {
            // Stays empty when the response is not a usable DataResponseV2. The Merge below then
            // returns early and leaves the reply as it was.
            Dictionary<Security, IDictionary<QuoteField, object>> dataModels = new Dictionary<Security, IDictionary<QuoteField, object>>();
            if (response is Core.Protocols.DataResponseV2 dataResponse && !dataResponse.IsBad)
            {
                Dictionary<Security, List<QuoteField>> pushFields = dataResponse.AsPushChanged();
                foreach (var valueInfo in pushFields)
                {
                    IDictionary<QuoteField, object> orgDict = null;
                    if (!dataModels.TryGetValue(valueInfo.Key, out orgDict))
                    {
                        orgDict = new Dictionary<QuoteField, object>();
                        dataModels[valueInfo.Key] = orgDict;
                    }
                    Core.Protocols.DataPool.GetFieldObjects<QuoteField>(valueInfo.Key, valueInfo.Value, orgDict);
                    // Set after the pool values, so it replaces any full_code they supplied.
                    orgDict[QuoteFields.full_code] = valueInfo.Key;
                    //这里的计算，仅保障请求的模型中有定义，而计算器存在的时候
                    foreach (var field in data.RequestModel.Fields)
                    {
                        if (CalculatorCenter.IsCalclatorId(field))
                        {
                            var value = CalculatorCenter.Calc(field, valueInfo.Key);
                            orgDict[field] = value;
                        }
                    }
                }
            }
            //注意：这里的合并与请求定义的字段无关，而是只返回了计算器涉及的那些数据和response涉及到的数据字段合集
            data.Merge(dataModels);
        }
    }
}
