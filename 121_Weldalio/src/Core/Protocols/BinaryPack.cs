using System;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// One pack of the binary quote protocol: a fixed head, then the body. The readers take the
    /// head first (HeadLength bytes), learn the body length from it and read that many bytes more;
    /// the last head byte is the body's format flag (9 plain, 10 compressed), and an auth reply's
    /// body starts with 'A'. This class writes the body length as a little-endian int32 at the
    /// start of the head.
    /// </summary>
    public class BinaryPack : IGarvitiaBinaryPack
    {
        public const int GarvitiaHeadLength = 16;

        private const byte PlainBodyFlag = 9;

        public BinaryPack()
        {
            FullBytes = new byte[GarvitiaHeadLength];
        }

        public int InstanceID { get; set; }

        public int HeadLength => GarvitiaHeadLength;

        public int BodyStartIndex => GarvitiaHeadLength;

        public int BodyLength => BitConverter.ToInt32(FullBytes, 0);

        public byte[] FullBytes { get; private set; }

        public int FullBytesLength => FullBytes.Length;

        /// <summary>
        /// Keeps the head and as much of the body as fits, and records the new length in the head.
        /// </summary>
        public void ResizeBody(int newBodySize)
        {
            var bytes = FullBytes;
            Array.Resize(ref bytes, GarvitiaHeadLength + newBodySize);
            FullBytes = bytes;
            Array.Copy(BitConverter.GetBytes(newBodySize), 0, FullBytes, 0, 4);
        }

        /// <summary>
        /// Makes this pack a plain (uncompressed) pack that carries body.
        /// </summary>
        public void FillBody(byte[] body)
        {
            FullBytes = new byte[GarvitiaHeadLength + body.Length];
            Array.Copy(BitConverter.GetBytes(body.Length), 0, FullBytes, 0, 4);
            FullBytes[GarvitiaHeadLength - 1] = PlainBodyFlag;
            Array.Copy(body, 0, FullBytes, GarvitiaHeadLength, body.Length);
        }

        /// <summary>
        /// Takes a whole pack (head, then body), as a reply arrives or as WriteToBinaryFile saved it.
        /// </summary>
        public void ImportBytes(byte[] bytes)
        {
            FullBytes = bytes;
        }
    }

    public static class BinaryPackExtension
    {
        /// <summary>
        /// Saves the pack's bytes (head and body) to a file, which ImportBytes reads back.
        /// </summary>
        public static void WriteToBinaryFile(this IBinaryPack pack, string path)
        {
            System.IO.File.WriteAllBytes(path, (pack as IGarvitiaBinaryPack)?.FullBytes ?? new byte[0]);
        }
    }
}
