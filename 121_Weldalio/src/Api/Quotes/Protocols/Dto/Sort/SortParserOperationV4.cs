/*
 * Parses a V4 sort reply shaped like the summary example. CreateReplyData gives an empty
 * SortMarketReplyData. Parse decodes the GMS pack body as JSON, checks the status, then reads the
 * sort node under data. When orders, sort field and trade class are all present, SortRules fills
 * the reply from them and Total is taken from the count. Any append data under data goes to
 * SortRules separately. Missing nodes are logged with the raw body, and the JsonDocument is
 * disposed in the finally block on every path.
 */
using System.Text.Json;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Core;
using Weldalio.Core.Helpers;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Protocols.Slot.GMS;

namespace Weldalio.Api.Quotes.Protocols.Dto.Sort;

/// <summary>
/// eg.
/// {  "status_code": 0,  "status_msg": "",  "header": { "x-response-time": "37ms" },  "data": {    "quote_data": {      "orders": [ {...}{...}],      "sort_field" : "11",    "trade_class": "1005x",    count:100    },    "append_data": [ {       "she": 389469000,       "ssh": 2556925000     } ]  }}
/// </summary>

class SortParserOperationV4 : ISortParser
{
    public ISortMarketReplyData CreateReplyData()
    {
        return new SortMarketReplyData();
    }

    public void Parse(IResponse response, ISortMarketReplyData data)
    {
        // Returns without logging for a bad response, a null target, or a slot that is not a
        // DataResponseSlot carrying a GmsBinaryPack.
        if (response.IsBad || data == null || response is not DataResponseSlot { Pack: GmsBinaryPack gmsBinaryPack })
            return;

        var jsonDocument = JsonHelper.Parse(gmsBinaryPack.SourcePack.Body);
        try
        {
            // Both a null document and a non-OK status print the pack's error and stop parsing.
            if (jsonDocument == null || !jsonDocument.IsResponseOK())
            {
                ResponseHelpser.PrintPackErrorMessage(gmsBinaryPack);
                return;
            }

            var rootElement = jsonDocument.RootElement;
            // A missing or explicitly null data node is logged.
            if (!rootElement.TryGetProperty(ResponseDefinition.Data, out var dataElement)
                || dataElement.ValueKind == JsonValueKind.Null)
            {
                Logger.Error("SortV4ParserOperation.Parse Error! the pack is less the data node!");
                return;
            }


            if (dataElement.TryGetProperty(ResponseDefinition.SortData, out var sortElement) &&
                sortElement.ValueKind == JsonValueKind.Object)
            {
                // All three nodes must be present; if any is missing, no orders are parsed and
                // Total keeps its earlier value.
                if (sortElement.TryGetProperty(ResponseDefinition.Orders, out var sortedElement) &&
                    sortElement.TryGetProperty(ResponseDefinition.SortField, out var fieldElement) &&
                    sortElement.TryGetProperty(ResponseDefinition.TradeClass, out var classElement))
                {
                    // JsonElement.ToString returns the string value for strings and the raw text
                    // for other kinds, so a numeric trade class still becomes a string.
                    var tradeClass = classElement.ToString();
                    SortRules.ParseSortV4Data(sortedElement, fieldElement, tradeClass, data);
                    // Set after the orders are parsed. With the example's count of 100, Total
                    // becomes 100.
                    data.Total = sortElement.GetUInt32Value(ResponseDefinition.SortCount);
                }
                else
                {
                    Logger.Error("SortV4ParserOperation loss the 'orders' element:pack is " + gmsBinaryPack.SourcePack.Body);
                }

                // Append data is read whenever the sort node is an object, even if orders were
                // missing. Its value kind is not checked here.
                if (dataElement.TryGetProperty(ResponseDefinition.AppendData, out var appendElement))
                {
                    // append Element Json string:[{"she":531196000}]
                    SortRules.ParseAppdendsV4Data(appendElement, data);
                }

            }
            else
            {
                Logger.Error("SortV4ParserOperation loss the 'quote_data' element:pack is " + gmsBinaryPack.SourcePack.Body);
            }
        }
        finally
        {
            jsonDocument?.Dispose();
        }
    }
}
