/*
 * Reads a GMS binary slot response whose body is JSON and passes the element stored under
 * ConfigStrings.Key01 to FieldSelector.ApplyCalculatedQuoteData, which fills the reply data.
 * Responses of any other shape are ignored without logging. Bad responses, and bodies that fail to
 * parse or fail the root check, are logged as pack failures. A missing or null key logs the raw
 * body as an error.
 */
using App.Dispatchers;
using App.Parsing;
using App.Text;
using Weldalio.Core.Helpers;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Protocols.Slot.GMS;
using Snapshots;

namespace Weldalio.Api.Quotes.Protocols
{
    public class RealtimeV4ParserOperation : IRealtimeV4ParserOperation
    {
        public void Parse(IResponse response, IRealtimeReplyData data)
        {
            if (response is not DataResponseSlot reponse || reponse.Pack is not GmsBinaryPack gmsBinaryPack)
            {
                return;
            }

            // A bad response is only logged; its body is never parsed.
            if (response.IsBad)
            {
                PackLogExtensions.LogPackFailure(gmsBinaryPack, StringTable.Text64(), null);
            }
            else
            {
                // resultDoc is disposed when the method returns, and rsp is read from it, so the
                // quote data is applied inside this scope.
                using var resultDoc = JsonHelper.Parse(gmsBinaryPack.SourcePack.Body);
                if (resultDoc == null || !JsonElementExtensions.HasMatchingRootValue(resultDoc))
                {
                    PackLogExtensions.LogPackFailure(gmsBinaryPack, StringTable.Text64(), null);
                    return;
                }

                if (resultDoc.RootElement.TryGetProperty(ConfigStrings.Key01, out var rsp))
                {
                    if (rsp.ValueKind != System.Text.Json.JsonValueKind.Null)
                    {
                        FieldSelector.ApplyCalculatedQuoteData(rsp, data);
                        return;
                    }
                }

                // Reached when the key is absent or holds null.
                Logger.Error(StringTable.GetString746() + gmsBinaryPack.SourcePack.Body, true);
            }
        }
    }
}
