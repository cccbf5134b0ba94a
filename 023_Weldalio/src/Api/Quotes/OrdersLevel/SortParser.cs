/*
 * Parses a sort-market response into an ISortMarketReplyData. Only a DataResponseSlot carrying a
 * GmsBinaryPack is handled. Its body is read as JSON and the body object is located. The
 * data-block object then supplies the security field values and the total count, and an optional
 * extension block is passed to SortMarketReplyParser separately. Each failure point logs and
 * returns, leaving data partly or wholly unfilled.
 */
using Weldalio.Core.Protocols.Slot.GMS;
using App.Dispatchers;
using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Dto.Sort;
using Weldalio.Core.Helpers;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Snapshots;
using System;
using System.Text.Json;

namespace Api.Quotes.OrdersLevel;

/// <summary>
/// 排序行情解析器
/// </summary>
internal class SortParser : ISortParser
{
    public ISortMarketReplyData CreateReplyData()
    {
        return new SortMarketReplyData();
    }

    public void Parse(IResponse response, ISortMarketReplyData data)
    {
        // A bad response or a missing target leaves nothing to fill, so the call does nothing.
        if (response.IsBad || data == null)
        {
            return;
        }

        if (response is not DataResponseSlot dataResponseSlot
            || dataResponseSlot.Pack is not GmsBinaryPack gsbPack)
        {
            return;
        }

        // The parsed document is disposed at the end of this block, so every element read from it
        // is consumed inside.
        using (var resultDoc = JsonHelper.Parse(gsbPack.SourcePack.Body))
        {
            if (resultDoc == null || !JsonElementExtensions.HasMatchingRootValue(resultDoc))
            {
                PackLogExtensions.LogPackFailure(gsbPack, StringTable.Text64(), null);
                return;
            }

            var bodyElement = resultDoc.RootElement.GetProperty(ConfigStrings.Key01);
            if (bodyElement.ValueKind == JsonValueKind.Null)
            {
                Weldalio.Core.Protocols.Logger.Error(StringTable.Text120(), true);
                return;
            }

            if (bodyElement.TryGetProperty(ConfigStrings.Key05, out var dataBlockListElement)
                && dataBlockListElement.ValueKind == JsonValueKind.Object)
            {
                // All three properties must be present; if any is missing, neither the values nor
                // Total are set, and the raw body is logged.
                if (dataBlockListElement.TryGetProperty(ConfigStrings.Key09, out var blockElement)
                    && dataBlockListElement.TryGetProperty(ConfigStrings.Key10, out var indexList)
                    && dataBlockListElement.TryGetProperty(ConfigStrings.Key24, out var value))
                {
                    SortMarketReplyParser.ParseSecurityFieldValues(blockElement, indexList, value.ToString(), data);
                    data.Total = JsonElementExtensions.GetUIntProperty(dataBlockListElement, ConfigStrings.Key07);
                }
                else
                {
                    Weldalio.Core.Protocols.Logger.Error(StringTable.Text121() + gsbPack.SourcePack.Body, true);
                }

                // The extension block is parsed even when the value block above failed, but only
                // when the data-block element is an object.
                if (bodyElement.TryGetProperty(ConfigStrings.Key08, out var dataBlockExtProperty))
                {
                    SortMarketReplyParser.ParseSortMarketReply(dataBlockExtProperty, data);
                }
            }
            else
            {
                Weldalio.Core.Protocols.Logger.Error(StringTable.Text122() + gsbPack.SourcePack.Body, true);
            }
        }
    }
}
