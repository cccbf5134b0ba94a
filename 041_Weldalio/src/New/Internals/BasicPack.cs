using System;
using Weldalio.Core.Protocols;

namespace Weldalio.New.Internals
{
    /// <summary>
    /// A pack of the V3 quote session, in the quote server's pack form (as Weldalio.Core.Protocols.BinaryPack):
    /// a head of HeadSize bytes whose first four bytes hold the body length (little-endian int32)
    /// and whose last byte is the body's format flag, then the body. A new pack holds only its head,
    /// which a reader fills first; setting BodySize then makes room for the body behind it.
    /// </summary>
    public class BasicPack
    {
        public BasicPack()
        {
            FullBytes = new byte[HeadSize];
        }

        public int HeadSize => BinaryPack.GarvitiaHeadLength;

        public int BodyStartIndex => HeadSize;

        public byte[] FullBytes { get; private set; }

        /// <summary>
        /// The body length that the head gives. Setting it keeps the head, sizes the pack to the head
        /// and that many body bytes and writes the length into the head; a negative length is not
        /// taken (the pack stays as it was).
        /// </summary>
        public int BodySize
        {
            get { return BitConverter.ToInt32(FullBytes, 0); }
            set
            {
                if (value < 0)
                {
                    return;
                }
                var bytes = FullBytes;
                Array.Resize(ref bytes, HeadSize + value);
                FullBytes = bytes;
                Array.Copy(BitConverter.GetBytes(value), 0, FullBytes, 0, 4);
            }
        }

        /// <summary>
        /// Makes this pack a plain (uncompressed) pack that carries body.
        /// </summary>
        public void FillBody(byte[] body)
        {
            BodySize = body.Length;
            FullBytes[HeadSize - 1] = KnownHeadFlags.PlainBody;
            Array.Copy(body, 0, FullBytes, BodyStartIndex, body.Length);
        }
    }

    /// <summary>
    /// The body format flags of a pack's last head byte: 9 a plain body, 10 a compressed one (the values
    /// that the quote session's pack readers take). UseZipFile: whether this client asks for compressed
    /// replies; it does not unless a caller sets it.
    /// </summary>
    public static class KnownHeadFlags
    {
        public const byte PlainBody = 9;

        public const byte ZipBody = 10;

        public static bool UseZipFile { get; set; }
    }
}
