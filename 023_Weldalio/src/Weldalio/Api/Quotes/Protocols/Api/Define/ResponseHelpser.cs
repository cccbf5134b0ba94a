/*
 * Extension methods that write debug-log lines for failed responses. PrintResponseError passes a
 * GMS binary pack with a nonzero head status code to PrintPackErrorMessage. That method logs the
 * code and error message after the serializer's description, and any other case is logged as a bad
 * or empty response.
 */
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Protocols.Slot.GMS;
using Weldalio.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Api.Define
{
	static class ResponseHelpser
	{
		/// <summary>
		/// A null pack, source pack or head, or a zero status code, all fall through to the generic
		/// parse-error line.
		/// </summary>
		internal static void PrintPackErrorMessage(this GmsBinaryPack pack, string title = "", ISerializer serializer = null)
		{
			if (pack != null && pack.SourcePack != null && pack.SourcePack.Head != null && pack.SourcePack.Head.StatusCode != 0)
				Logger.Debug($"{WeldalioSerialization.ToSerializer(serializer)}{title} response status code is : {pack.SourcePack.Head.StatusCode} {pack.SourcePack.Head.ErrorMessage}, you can see the confluence ID: 542605851, Please check!", true);
			else
				Logger.Debug($"ParserOperation.Parse Error! the pack is Wrong or empty pack", true);
		}

		internal static void PrintResponseError(this DataResponseSlot data, string title, ISerializer serializer = null)
		{
			if (data?.Pack is GmsBinaryPack pack && pack.SourcePack?.Head != null && pack.SourcePack.Head.StatusCode != 0)
			{
				PrintPackErrorMessage(pack, title, serializer);
			}
			else
				Logger.Debug(title + ": " + WeldalioSerialization.ToSerializer(serializer) + " response is bad", true);
			
		}
	}
}
