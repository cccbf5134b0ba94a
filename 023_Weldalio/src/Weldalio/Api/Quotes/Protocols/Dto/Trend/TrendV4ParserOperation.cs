/*
 * Parses a trend reply from a GMS binary slot pack with a JSON body. It follows the same path as
 * CandleParser but produces a TrendReply. After the shape checks, it hands each element of the
 * array under two fixed keys to SubscriptionUtils.ParseTimeTableReply, and the first non-null
 * reply ends the loop.
 */
using Weldalio.Core.Protocols.Slot.GMS;
using System;
using System.Text.Json;
using App.Dispatchers;
using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Dto.Trend;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Helpers;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.DataModel.Business;
using Snapshots;

namespace Weldalio.Api.Quotes.Protocols.Dto.Trend
{
    public class TrendV4ParserOperation : ITrendParser
    {
        public ITrendReplyData CreateReplyData(Security security, int count)
            => new TrendReply(security, count);

        public void Parse(IResponse response, ref ITrendReplyData data)
        {
            if (response.IsBad) return;
            if (response is not DataResponseSlot slotResponse) return;
            if (slotResponse.Pack is not GmsBinaryPack gmsBinaryPack) return;

            using var jsonObj = JsonHelper.Parse(gmsBinaryPack.SourcePack.Body);
            if (jsonObj is null || !JsonElementExtensions.HasMatchingRootValue(jsonObj))
            {
                PackLogExtensions.LogPackFailure(gmsBinaryPack, StringTable.Text64(), null);
                return;
            }

            var dataBody = jsonObj.RootElement.GetProperty(ConfigStrings.Key01);
            // A JSON null under the first key is logged as an error and leaves data unchanged,
            // whereas a missing key would make GetProperty throw instead.
            if (dataBody.ValueKind == JsonValueKind.Null)
            {
                Logger.Error(StringTable.Text135(), true);
                return;
            }

            var dataJsonElement = dataBody.GetProperty(ConfigStrings.Key02);

            if (dataJsonElement.ValueKind != JsonValueKind.Array) return;

            foreach (var jsonElement in dataJsonElement.EnumerateArray())
            {
                // Each pass overwrites data, so the caller receives null when every element yields
                // null, but an empty array keeps the caller's value.
                data = SubscriptionUtils.ParseTimeTableReply<ITrendReplyData>(jsonElement, CreateReplyData, ResponseLookupKeys.KeyFive);
                if (data != null) break;
            }

            return;
        }
    }
}
