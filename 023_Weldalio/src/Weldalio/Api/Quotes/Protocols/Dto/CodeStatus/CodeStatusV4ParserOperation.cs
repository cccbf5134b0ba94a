/*
 * Reads code status entries from a JSON reply carried in a binary data pack and adds each one to
 * the reply data object. Parse first checks the document root and logs, then stops, on a parse
 * failure or a null root property. It then passes every element of one array property to a helper
 * that stores it in the holder.
 */
using Weldalio.Core.Protocols.Slot.GMS;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using System.Text.Json;
using Weldalio.Core.Helpers;
using App.Dispatchers;
using App.Parsing;
using App.Text;
using Snapshots;

namespace Weldalio.Api.Quotes.Protocols.Dto.CodeStatus;

public class CodeStatusV4ParserOperation : ICodeStatusParser
{
    public ICodeStatusReplyData CreateReplyData()
    {
        return new CodeStatusReplyData();
    }

    public void Parse(IResponse response, ICodeStatusReplyData data)
    {
        // A bad response or null data returns without logging, unlike the later failures, which
        // are logged.
        if (response.IsBad || data == null)
            return;

        if (response is DataResponseSlot dataSlot && dataSlot.Pack is GmsBinaryPack pack)
        {
            using var doc = JsonHelper.Parse(pack.SourcePack.Body);
            if (doc == null || !JsonElementExtensions.HasMatchingRootValue(doc))
            {
                PackLogExtensions.LogPackFailure(pack, StringTable.Text64(), null);
                return;
            }
            var root = doc.RootElement.GetProperty(ConfigStrings.Key01);
            if (root.ValueKind == JsonValueKind.Null)
            {
                Logger.Error(StringTable.Text124(), true);
                return;
            }
            // A missing property or a non-array value ends parsing with no log entry and nothing
            // added.
            if (root.TryGetProperty(ConfigStrings.Key04, out var csJs)
                && csJs.ValueKind == JsonValueKind.Array)
            {
                foreach (var status in csJs.EnumerateArray())
                {
                    // Each array element goes to the helper as a raw JsonElement, and data is cast
                    // to the holder interface so the helper can store it.
                    RequestHelpers.AddCodeStatusInfo((ICodeStatusInfosHolder)data, status);
                }
            }
        }
    }
}
