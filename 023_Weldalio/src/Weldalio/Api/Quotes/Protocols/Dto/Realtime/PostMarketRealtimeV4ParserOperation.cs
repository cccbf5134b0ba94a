/*
 * Parses a post-market realtime reply. It skips bad responses and anything other than a data slot
 * with a GMS binary pack, and it reports the pack when the body fails to parse or the status is
 * not OK. It then passes the data node, with the post-market data pool and the caller's reply
 * object, to RealtimeRules.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Rules;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Core;
using Weldalio.Core.Helpers;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Protocols.Slot.GMS;
using Weldalio.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Dto.Realtime
{
    public class PostMarketRealtimeV4ParserOperation : IMarketRealtimeParser
    {
        public void Parse(IResponse response, IRealtimeMarketReplyData data)
        {
            if (response.IsBad)
                return;

            if (response is DataResponseSlot slot  &&
             slot.Pack is GmsBinaryPack  gmsBinaryPack)
            {
                // The document is disposed at the end of this block, so the parsed elements are
                // only valid during the RealtimeRules call.
                using var sv = JsonHelper.Parse(gmsBinaryPack.SourcePack.Body);
                if (sv == null || !sv.IsResponseOK())
                {
                    ResponseHelpser.PrintPackErrorMessage(gmsBinaryPack);
                    return;
                }

                if (sv.RootElement.TryGetProperty(ResponseDefinition.Data, out System.Text.Json.JsonElement element)
                    && element.ValueKind != System.Text.Json.JsonValueKind.Null)
                {
                    RealtimeRules.ParseRealtimeData( DataPool.GetDataPool(TradeClass.PostMarket), element, data);
                }
                else
                {
                    // A missing or null data node is logged with the raw body, and the reply
                    // object is left untouched.
                    Logger.Error("PostMarketRealtimeV4ParserOperation loss the data element:pack is " + gmsBinaryPack.SourcePack.Body, true);
                }
            }
        }
    }
}
