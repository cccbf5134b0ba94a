/*
 * Parses a V4 candle reply whose GMS binary pack body is JSON, producing candle reply data for one
 * security. Parse checks the response, parses the body, confirms the document reports success and
 * walks the quote-data array under the data member. Each element goes to a shared time-table
 * helper that builds its reply through CreateReplyInstance. The first element that yields a result
 * replaces the caller's data and parsing stops; the parameters argument is not read.
 */
using System;

using Weldalio.Core;
using System.Text.Json;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Protocols.Slot.GMS;
using Weldalio.Core.Helpers;
using Weldalio.Api.Quotes.Protocols.Api.Define;

namespace Weldalio.Api.Quotes.Protocols.Dto.Candle
{
    class CandleV4ParserOperation : ICandleParser
    {
        public ICandleReplyData CreateReplyInstance(Security security, int count)
        {
            return new CandleMarketReplyData(security, count);
        }

        public void Parse(IResponse response, ICandleQuoteParameters parameters, ref ICandleReplyData data)
        {
            // A bad response leaves data as the caller passed it.
            if (response.IsBad)
            {
                return;
            }
            if (response is DataResponseSlot dataResponse && dataResponse.Pack is GmsBinaryPack gmsBinaryPack)
            {
                // The using block disposes the parsed document, so JsonElement values taken from
                // it must not be kept beyond this block.
                using (var doc = JsonHelper.Parse(gmsBinaryPack.SourcePack.Body))
                {
                    if (doc == null || !doc.IsResponseOK())
                    {
          
                        // A missing or failed document logs the pack's error and leaves data
                        // unchanged.
                        ResponseHelpser.PrintPackErrorMessage(gmsBinaryPack);
                        return;
                    }
                    // An OK reply without the data or quote-data member carries no series.
                    if (!doc.RootElement.TryGetProperty(ResponseDefinition.Data, out var dataElement)
                        || dataElement.ValueKind != JsonValueKind.Object
                        || !dataElement.TryGetProperty(ResponseDefinition.QuoteData, out var root))
                    {
                        return;
                    }
                    // A quote-data value that is not an array is ignored.
                    if (root.ValueKind == JsonValueKind.Array)
                    {
                        foreach (var item in root.EnumerateArray())
                        {
                            // Elements for which the helper returns null are skipped and the next
                            // element is tried.
                            var parsed = CommonParseHelper.ParseTimeTableV4Data<ICandleReplyData>(item, CreateReplyInstance);
                            if (parsed != null)
                            {
                                data = parsed;
                                return;
                            }
                        }
                    }
                }
            }
        }
    }
}
