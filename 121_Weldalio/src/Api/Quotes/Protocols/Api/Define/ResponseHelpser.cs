/*
 * Writes debug log lines for failed quote responses and returns nothing. PrintResponseError hands
 * off to PrintPackErrorMessage when the response wraps a GMS binary pack whose head has a non-zero
 * status code. That call logs the status code and server error message. Every other case,
 * including a null response, ends in one generic "response is bad" line.
 */
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Protocols.Slot.GMS;
using Weldalio.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Api.Define
{
    internal static class ResponseHelpser
    {
        internal static void PrintPackErrorMessage(this GmsBinaryPack pack, string title = "", ISerializer? serializer = null)
        {
            // A null pack, missing head or zero status lands in the else branch, so calling this
            // for a pack that succeeded logs the parse-error message.
            if (pack != null && pack.SourcePack != null && pack.SourcePack.Head != null && pack.SourcePack.Head.StatusCode != 0)
            {
                Logger.Debug($"{serializer.ToSerializer()}{title} response status code is : {pack.SourcePack.Head.StatusCode} {pack.SourcePack.Head.ErrorMessage}, you can see the confluence ID: 542605851, Please check!");
            }
            else
            {
                Logger.Debug("ParserOperation.Parse Error! the pack is Wrong or empty pack");
            }
        }

        internal static void PrintResponseError(this DataResponseSlot data, string title, ISerializer? serializer = null)
        {
            // The null check makes it valid to call this extension on a null response, which then
            // gets the generic line.
            if (data != null)
            {
                if(data.Pack is GmsBinaryPack pack)
                {
                    if (pack.SourcePack?.Head != null && pack.SourcePack.Head.StatusCode != 0)
                    {
                        PrintPackErrorMessage(pack, title, serializer);
                        // Returning here keeps the generic line below from following the detailed
                        // one.
                        return;
                    }
                }
            }
            Logger.Debug($"{title}: {serializer.ToSerializer()} response is bad");
}
    }
}
