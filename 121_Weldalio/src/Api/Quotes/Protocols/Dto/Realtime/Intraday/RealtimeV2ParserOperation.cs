/*
 * Turns a V2 push response into per-security field maps and merges them into the reply data. For
 * each changed security from AsPushChanged, DataPool fills in the field values and full_code is
 * set to the security. Every field in the request model that CalculatorCenter recognises is then
 * computed. A response that is not DataResponseV2 merges an empty map, which Merge ignores.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;

namespace Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday;

class RealtimeV2ParserOperation : IRealtimeV2ParseOperation
{
    public void Parse(IResponse response, IRealtimeReplyData data)
    {
        Dictionary<Security, IDictionary<QuoteField, object>> mergedData = new();
        if (response is DataResponseV2 v2Response)
        {
            foreach (var kv in v2Response.AsPushChanged())
            {
                IDictionary<QuoteField, object> mergedFields = null;
                // If the key was already seen, its existing map is reused, so its fields collect
                // into one entry.
                if (!mergedData.TryGetValue(kv.Key, out mergedFields))
                {
                    mergedFields = new Dictionary<QuoteField, object>();
                    mergedData[kv.Key] = mergedFields;
                }
                
                DataPool.GetFieldObjects(kv.Key, kv.Value, mergedFields);
                mergedFields[QuoteFields.full_code] = kv.Key;
                // data.RequestModel must be non-null and an IFieldsHolder, or this cast or member
                // access throws.
                foreach (var fieldItem in ((IFieldsHolder)data.RequestModel).Fields)
                {
                    if (CalculatorCenter.IsCalclatorId(fieldItem))
                    {
                        var calData = CalculatorCenter.Calc(fieldItem,kv.Key);
                        mergedFields[fieldItem] = calData;
                    }
                }
            }
        }

        data.Merge(mergedData);
    }
}
