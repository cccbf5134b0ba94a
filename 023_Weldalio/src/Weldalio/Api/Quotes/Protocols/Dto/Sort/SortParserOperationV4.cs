/*
 * Parses a V4 sort response into a sort reply. It accepts only a DataResponseSlot with a
 * GmsBinaryPack and checks the JSON status and the data node before reading sort_data. The orders,
 * sort field and trade class go to SortRules.ParseSortV4Data and the total count is then set.
 * Appended data is parsed separately. Each missing piece is logged and skipped rather than thrown,
 * so the reply may end up partly filled.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Core.Helpers;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Protocols.Slot.GMS;
using System;
using System.Text.Json;

namespace Weldalio.Api.Quotes.Protocols.Dto.Sort
{
    class SortParserOperationV4 : ISortParser
    {
        /// <summary>
        /// Gives callers an empty reply to pass into Parse.
        /// </summary>
        public ISortMarketReplyData CreateReplyData()
        {
            return new SortMarketReplyData();
        }

        public void Parse(IResponse response, ISortMarketReplyData data)
        {
            // Returning here, before any parsing, leaves the reply as created for a bad response
            // or a null reply object.
            if (response.IsBad || data == null)
            {
                return;
            }
            if (response is DataResponseSlot dataResponseSlot && dataResponseSlot.Pack is GmsBinaryPack gmsPack)
            {
                using var doc = JsonHelper.Parse(gmsPack.SourcePack.Body);
                if (doc == null || !doc.IsResponseOK())
                {
                    ResponseHelpser.PrintPackErrorMessage(gmsPack, "");
                    return;
                }

                // A missing or explicitly null data node is logged.
                if (!doc.RootElement.TryGetProperty(ResponseDefinition.Data, out var datareponse)
                    || datareponse.ValueKind == JsonValueKind.Null)
                {
                    Logger.Error("SortV4ParserOperation.Parse Error! the pack is less the data node!", true);
                    return;
                }
                if (datareponse.TryGetProperty(ResponseDefinition.SortData, out var sortData) && sortData.ValueKind == JsonValueKind.Object)
                {
                    // All three properties must be present. If any one is missing, neither the
                    // orders nor Total are filled.
                    if (sortData.TryGetProperty(ResponseDefinition.Orders, out var orders)
                        && sortData.TryGetProperty(ResponseDefinition.SortField, out var sort_field)
                        && sortData.TryGetProperty(ResponseDefinition.TradeClass, out var trade_class)
                    )
                    {
                        SortRules.ParseSortV4Data(orders, sort_field, trade_class.ToString(), data);
                        // Total is set only after the orders have been parsed into the reply.
                        data.Total = sortData.GetUInt32Value(ResponseDefinition.SortCount);
                    }
                    else
                    {
                        Logger.Error($"SortV4ParserOperation loss the 'orders' element:pack is {gmsPack.SourcePack.Body}", true);
                    }
                    // Appends are read from the data node, not from sort_data. They are parsed
                    // even when the orders part failed, but are skipped when sort_data is absent
                    // or not an object.
                    if (datareponse.TryGetProperty(ResponseDefinition.AppendData, out var appends))
                    {
                        Api.Helper.SortRules.ParseAppdendsV4Data(appends, data);
                    }
                }
                else
                {
                    Logger.Error($"SortV4ParserOperation loss the 'quote_data' element:pack is {gmsPack.SourcePack.Body}", true);
                }
            }
        }
    }
}
