/*
 * Parses an intraday tick time-table response and hands the result back through the ref parameter.
 * The data-block array in the JSON body is walked in order. Each element is passed to
 * SubscriptionUtils.ParseTimeTableReply along with CreateReplyData, which builds new reply
 * objects. The first element that yields a reply wins, and the walk stops there.
 */
using Weldalio.Core.Protocols.Slot.GMS;
using App.Dispatchers;
using App.Parsing;
using App.Text;
using Weldalio.Core;
using Weldalio.Core.Helpers;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Serialization;
using Snapshots;
using System;
using System.Text.Json;

namespace Api.Quotes.OrdersLevel
{
    /// <summary>
    /// 当日分时实时行情进解析器
    /// </summary>
    internal class TickParser : ITickParser
    {
        public ITickMarketReplyData CreateReplyData(Security security, int count)
        {
            return new TickTableReplyData(security, count);
        }

        public void Parse(ITickQuoteParameter parameter, IResponse response, ref ITickMarketReplyData data)
        {
            if (response is not DataResponseSlot dataResponseSlot
                || dataResponseSlot.Pack is not GmsBinaryPack gsbPack)
            {
                return;
            }

            using (var resultDoc = JsonHelper.Parse(gsbPack.SourcePack.Body))
            {
                if (resultDoc == null || !JsonElementExtensions.HasMatchingRootValue(resultDoc))
                {
                    // The parameter passed in must implement ISerializer for this cast, which lets
                    // it be logged together with the failed pack.
                    PackLogExtensions.LogPackFailure(gsbPack, StringTable.Text117(), (ISerializer)parameter);
                    return;
                }

                var bodyElement = resultDoc.RootElement.GetProperty(ConfigStrings.Key01);
                if (bodyElement.ValueKind == JsonValueKind.Null)
                {
                    Weldalio.Core.Protocols.Logger.Error(StringTable.Text118(), true);
                    return;
                }

                if (bodyElement.TryGetProperty(ConfigStrings.Key02, out var dataBlockProperty)
                    && dataBlockProperty.ValueKind == JsonValueKind.Array)
                {
                    foreach (var element in dataBlockProperty.EnumerateArray())
                    {
                        // data is overwritten on every pass, so a non-empty array where no element
                        // parses leaves the caller with null, while an empty array leaves the
                        // caller's value unchanged.
                        data = SubscriptionUtils.ParseTimeTableReply<ITickMarketReplyData>(element, CreateReplyData, StringTable.Text64());
                        if (data != null) break;
                    }
                }
                else
                {
                    Weldalio.Core.Protocols.Logger.Error(StringTable.Text119() + gsbPack.SourcePack.Body, true);
                }
            }
        }
    }
}
