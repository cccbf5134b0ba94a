/*
 * Adds logging helpers for failed protocol responses. LogSlotFailure unwraps a slot holding a GMS
 * binary pack with a non-Ok head status and hands it to LogPackFailure, which logs the serializer,
 * caller text, status code and error message; any other case gets a shorter message.
 */
using Weldalio.Core.Protocols.Slot.GMS;
namespace App.Parsing
{
    using Weldalio.Core.Protocols;
    using Weldalio.Core.Protocols.Slot;
    using Weldalio.Serialization;
    using App.Text;

    /// <summary>
    /// Pack Api extend
    /// </summary>
    internal static class PackLogExtensions
    {
        internal static void LogPackFailure(this GmsBinaryPack aa,
            string ab = "", ISerializer ac = null)
        {
            // Each link from pack to head is checked before StatusCode is read, so a null pack,
            // source pack or head falls to the generic message.
            if (aa != null && aa.SourcePack != null
                 && aa.SourcePack.Head != null &&
                   aa.SourcePack.Head.StatusCode != Weldalio.Core.Protocols.GmsPackHeadCode.Ok)
            {
                Logger.Debug(string.Format(StringTable.Text299(), WeldalioSerialization.ToSerializer(ac), ab,
                    aa.SourcePack.Head.StatusCode, aa.SourcePack.Head.ErrorMessage), true);
            }
            else
            {
                Logger.Debug(StringTable.Text300(), true);
            }
        }

        internal static void LogSlotFailure(this DataResponseSlot aa, string ab,
            ISerializer ac = null)
        {
            GmsBinaryPack gmsBinaryPacket;
            // The as-cast yields null when Pack is some other type, which sends the slot to the
            // else branch.
            if (aa != null && (gmsBinaryPacket = aa.Pack as GmsBinaryPack) != null
                  && gmsBinaryPacket.SourcePack.Head.StatusCode !=
                  Weldalio.Core.Protocols.GmsPackHeadCode.Ok)
            {
                gmsBinaryPacket.LogPackFailure(ab, ac);
            }
            else
            {
                Logger.Debug(ab + StringTable.Text23() + WeldalioSerialization.ToSerializer(ac) + StringTable.Text301(), true);
            }
        }
    }
}
