/*
 * Parses a realtime reply into the caller's reply data object. Parse returns silently unless the
 * response is a data slot carrying a GMS binary pack. A bad response, or a body whose JSON fails
 * to parse or is not OK, logs the pack error and stops. Only when the root holds a non-null data
 * element is that element handed to the realtime parse helper, which fills the reply data.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Helpers;
using Weldalio.Core.Interfaces.Response;
using System.Text.Json;

using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Protocols.Slot.GMS;

namespace Weldalio.Api.Quotes.Protocols
{
    public class RealtimeV4ParserOperation : IRealtimeV4ParserOperation, IRealtimeParser
    {
        public void Parse(IResponse response, IRealtimeReplyData data)
        {
            if (response is not DataResponseSlot rspSlot)
                return;
            if (rspSlot.Pack is not GmsBinaryPack gmsPack)
                return;

            if (response.IsBad)
            {
                ResponseHelpser.PrintPackErrorMessage(gmsPack);
                return;
            }
            // The document is disposed when Parse returns, so rData has to be fully consumed
            // within this call.
            using var doc = JsonHelper.Parse(gmsPack.SourcePack.Body);
            if (doc == null || !doc.IsResponseOK())
            {
                ResponseHelpser.PrintPackErrorMessage(gmsPack);
                return;
            }

            if (!doc.RootElement.TryGetProperty(ResponseDefinition.Data, out var rData) ||
                rData.ValueKind == JsonValueKind.Null)
            {
                Logger.Error($"RealtimeV4ParserOperation loss the data element:pack is {gmsPack.SourcePack.Body}");
                return;
            }

            RealtimeParseHelper.ParseRealtimeData(rData, data);
        }
    }
}
