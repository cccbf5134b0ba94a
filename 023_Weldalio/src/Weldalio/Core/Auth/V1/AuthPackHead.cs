/*
 * Packed five-byte auth pack head: a short total size, one auth type byte, then a short signature
 * length.
 */
using System.Runtime.InteropServices;

namespace Weldalio.Core.Auth.V1
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AuthPackHead
    {
        public short TotalSize;

        public byte AuthType;

        public short SignatureLength;
    }
}
