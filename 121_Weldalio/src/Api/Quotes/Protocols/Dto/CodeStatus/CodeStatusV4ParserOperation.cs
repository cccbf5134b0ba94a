/*
 * Parses a V4 code-status reply. CreateReplyData supplies an empty container. Parse then reads the
 * GMS binary pack body as JSON, checks the response status, and passes each element of the
 * code-status array under data to CodeStatusParseHelper together with the supplied container. Bad
 * responses, a null container or a non-GMS slot return with nothing changed. The JsonDocument is
 * disposed in the finally block on every path.
 */
using System.Text.Json;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Core.Helpers;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Protocols.Slot.GMS;

namespace Weldalio.Api.Quotes.Protocols.Dto.CodeStatus;

public class CodeStatusV4ParserOperation : ICodeStatusParser
{
    public ICodeStatusReplyData CreateReplyData()
    {
        return new CodeStatusReplyData();
    }

    public void Parse(IResponse response, ICodeStatusReplyData data)
    {
        // Returns without logging when the response is bad, data is null, or the slot is not a
        // DataResponseSlot carrying a GmsBinaryPack.
        if (response.IsBad || data == null || response is not DataResponseSlot { Pack: GmsBinaryPack gmsBinaryPack })
            return;

        var jsonDocument = JsonHelper.Parse(gmsBinaryPack.SourcePack.Body);
        try
        {
            if (jsonDocument == null || !jsonDocument.IsResponseOK())
            {
                ResponseHelpser.PrintPackErrorMessage(gmsBinaryPack);
                return;
            }

            var rootElement = jsonDocument.RootElement;
            // GetProperty throws KeyNotFoundException when data is absent, so only a data node
            // that is present but JSON null reaches the logged return below.
            var dataElement = rootElement.GetProperty(ResponseDefinition.Data);

            if (dataElement.ValueKind == JsonValueKind.Null)
            {
                Logger.Error("CodeStatusV4ParserOperation loss the data element!");
                return;
            }

            // A missing code-status node, or one that is not an array, ends parsing silently and
            // leaves data as it was.
            if (!dataElement.TryGetProperty(ResponseDefinition.CodesStatus, out var codesStatusArrayElement) ||
                codesStatusArrayElement.ValueKind != JsonValueKind.Array)
                return;

            // Each element is handed over in array order, always with the same data container.
            foreach (JsonElement codeStatusElement in codesStatusArrayElement.EnumerateArray())
            {
                CodeStatusParseHelper.ParseCodeStatusV4Data(data, codeStatusElement);
            }
        }
        finally
        {
            jsonDocument?.Dispose();
        }
    }
}
