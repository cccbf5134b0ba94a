using System.Text.Json;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Core;
using Weldalio.Core.Helpers;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Protocols.Slot.GMS;

namespace Weldalio.Api.Quotes.Protocols.Dto.Candle;

class CandleV4ParserOperation : ICandleParser
{
    public ICandleReplyData CreateReplyInstance(Security security, int count)
    {
        return new CandleMarketReplyData(security, count);
    }

    /// <summary>
    /// data is replaced rather than filled. The first entry that yields a non-null instance wins,
    /// and later entries are ignored. If every entry yields null, or the array is empty, data is
    /// left unchanged.
    /// </summary>
    public void Parse(IResponse response, ref ICandleReplyData data)
    {
        // data is not checked for null here, because it is assigned below.
        if (response.IsBad || response is not DataResponseSlot { Pack: GmsBinaryPack gmsBinaryPack })
            return;

        var jsonDocument = JsonHelper.Parse(gmsBinaryPack.SourcePack.Body);
        try
        {
            if (jsonDocument == null || !jsonDocument.IsResponseOK())
            {
                ResponseHelpser.PrintPackErrorMessage(gmsBinaryPack);
                return;
            }

            // Both the data and quote_data nodes must exist, or there is no data to parse.
            if (!jsonDocument.RootElement.TryGetProperty(ResponseDefinition.Data, out var dataElement)
                || dataElement.ValueKind != JsonValueKind.Object
                || !dataElement.TryGetProperty(ResponseDefinition.QuoteData, out var quoteElement))
            {
                return;
            }

            if (quoteElement.ValueKind != JsonValueKind.Array)
            {
                return;
            }

            foreach (JsonElement info in quoteElement.EnumerateArray())
            {
                // CreateReplyInstance serves as the factory, so the result is a
                // CandleMarketReplyData sized by the helper.
                var parsed = CommonParseHelper.ParseTimeTableV4Data(info, CreateReplyInstance);

                if (parsed != null)
                {
                    data = parsed;
                    return;
                }
            }
        }
        finally
        {
            jsonDocument?.Dispose();
        }
    }
}
