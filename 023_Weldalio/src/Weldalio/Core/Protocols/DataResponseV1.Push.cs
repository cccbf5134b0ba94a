using System.Runtime.InteropServices;
using App.Parsing;

namespace Weldalio.Core.Protocols;

/// <summary>
/// The push reader DataSessionV1 calls.
/// </summary>
public partial class DataResponseV1
{
    /// <summary>
    /// Reads a framed server push (QUOTE_HEAD ... QUOTE_TAIL). When the frame holds a V1 block (a
    /// valid <see cref="UltiDataHead"/> and its data), dest is that block in a whole pack (head, then
    /// body), which the session reads as it reads a reply, and the result is true. The compressed
    /// quote (PACKET_PUSH_QUOTE) and market-field (PACKET_MARKET_FIELD) pushes of the later push
    /// versions are not decoded: dest stays empty and the
    /// session keeps its first reading of the pack, as it does for any push it cannot read.
    /// </summary>
    internal static unsafe bool ParsePackSynPush(byte* pszPack, int iLen, PushVer pushVer, out byte[] dest)
    {
        dest = new byte[0];
        if (pszPack == null || iLen < 2 || pszPack[0] != QUOTE_HEAD || pszPack[iLen - 1] != QUOTE_TAIL)
        {
            return false;
        }

        byte* pBlock = pszPack + 1;
        int blockLength = iLen - 2;
        if (!PackMessage.IsUltiDataHeadValid(pBlock, blockLength))
        {
            return false;
        }

        var block = new byte[blockLength];
        Marshal.Copy((System.IntPtr)pBlock, block, 0, blockLength);
        var pack = new BinaryPack();
        pack.FillBody(block);
        dest = pack.FullBytes;
        return true;
    }
}
