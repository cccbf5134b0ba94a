/*
 * Parses a candle reply carried in a GMS binary slot pack whose body is JSON. Parse checks the
 * response type, parses the body and walks the array found under two fixed keys. It hands each
 * element to SubscriptionUtils.ParseTimeTableReply with CreateReplyInstance as the factory and
 * stops at the first element that yields a reply.
 */
using Weldalio.Core.Protocols.Slot.GMS;
using System;
using System.Text.Json;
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

namespace Snapshots
{
    internal class CandleParser : ICandleParser
    {
        public ICandleReplyData CreateReplyInstance(Security security, int count)
            => new CandleReplyData(security, count);

        public void Parse(IResponse response, ICandleQuoteParameters parameters,
            ref ICandleReplyData data)
        {
            if (response.IsBad) return;
            if (response is not DataResponseSlot slotResponse) return;
            if (slotResponse.Pack is not GmsBinaryPack gmsBinaryPack) return;
            // The using declaration disposes the JsonDocument when Parse returns, after which
            // JsonElements taken from it are no longer valid.
            using var jsonObj = JsonHelper.Parse(gmsBinaryPack.SourcePack.Body);
            if (jsonObj is null || !JsonElementExtensions.HasMatchingRootValue(jsonObj))
            {
                PackLogExtensions.LogPackFailure(gmsBinaryPack, StringTable.Text64(), null);
                return;
            }

            // GetProperty throws KeyNotFoundException when a key is missing, so only the array
            // kind is checked before enumerating.
            var dataBody = jsonObj.RootElement.GetProperty(ConfigStrings.Key01);
            var dataJsonElement = dataBody.GetProperty(ConfigStrings.Key02);

            if (dataJsonElement.ValueKind != JsonValueKind.Array) return;
            foreach (var jsonElement in dataJsonElement.EnumerateArray())
            {
                // data is overwritten on every pass. If no element yields a reply, data ends up
                // null, while an empty array leaves the caller's value unchanged.
                data = SubscriptionUtils.ParseTimeTableReply<ICandleReplyData>(jsonElement, CreateReplyInstance, StringTable.Text64());
                if (data != null) return;
            }
        }
    }
}
