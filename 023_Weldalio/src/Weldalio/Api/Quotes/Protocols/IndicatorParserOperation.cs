/*
 * Turns an indicator response into values per security and merges them into the reply data. The
 * Indicator list sets the column order: indicator i has its ReqUniqueId parsed as a uint and
 * looked up in DataApiFieldPool to find the field, and each data row's Value[i] holds that field's
 * value. Other response types, and responses with no indicators or no data rows, leave the data
 * untouched.
 */
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Weldalio.Api.Quotes.Protocols
{
    public class IndicatorParserOperation : IIndicatorParserOperation
    {
        public void Parse(IResponse response, IRealtimeReplyData data)
        {
            if (response is IndicatorResponseMessage indicatorResponseMessage && indicatorResponseMessage?.IndicatorResponse?.Indicator?.Any() == true && indicatorResponseMessage?.IndicatorResponse?.Data?.Any() == true)
            {
                var resp = indicatorResponseMessage?.IndicatorResponse;
                var retData = new Dictionary<Security, IDictionary<QuoteField, object>>();
                foreach (var solDataObj in resp.Data)
                {
                    var security = Security.FromString(solDataObj.SymbolCode);
                    // Rows whose symbol code does not give a valid security are dropped.
                    if (Security.IsNullOrBad(security))
                    {
                        continue;
                    }

                    for (int fieldIndex = 0; fieldIndex < resp.Indicator.Count; fieldIndex++)
                    {
                        // Indicators whose id is not an unsigned integer, or is not found in the
                        // pool, are skipped for every row.
                        if (uint.TryParse(resp.Indicator[fieldIndex].ReqUniqueId, out var reqUniqueId))
                        {
                            if (DataApiFieldPool.Instance.GetIndicatorFieldById(reqUniqueId) is not { } indicatorField)
                            {
                                continue;
                            }

                            // Example: with three indicators and a row that has only two values,
                            // the third field is left out for that security.
                            if (solDataObj.Value?.Count > fieldIndex)
                            {
                                // If two indicators map to the same field, the later column
                                // overwrites the earlier one.
                                if (retData.TryGetValue(security, out var valueDict))
                                {
                                    valueDict[indicatorField] = ConvertJsonElement(solDataObj.Value[fieldIndex].V);
                                }
                                else
                                {
                                    retData[security] = new Dictionary<QuoteField, object>()
                                    {
                                        {indicatorField, ConvertJsonElement(solDataObj.Value[fieldIndex].V)}
                                    };
                                }
                            }
                        }
                    }
                }
                // Merge is called even when every row was skipped and retData is empty.
                data.Merge(retData);
            }
        }


        /// <summary>
        /// A JSON string becomes a string. A number becomes a long when it fits as an integer (12
        /// gives 12L), otherwise a double (1.5). Any other kind becomes its ToString text. Values
        /// that are not JsonElement are returned unchanged.
        /// </summary>
        private static object ConvertJsonElement(object obj)
        {
            if (obj is JsonElement jsonElement)
            {
                return jsonElement.ValueKind switch
                {
                    JsonValueKind.String => jsonElement.GetString(),
                    JsonValueKind.Number => jsonElement.TryGetInt64(out var longValue) ? longValue : jsonElement.GetDouble(),
                    _ => jsonElement.ToString(),
                };
            }

            return obj;
        }
    }
}
