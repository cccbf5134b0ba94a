using System;
using System.IO;
using System.Linq;
using Weldalio.Core.Protocols;
using Xunit;

namespace Weldalio.Tests.Quotes
{
    public class CompressedPackTests
    {
        // A received pack with flag 10: the head, then the original length (big-endian) and the
        // control-bit stream.
        private static BinaryPack CompressedPack(int originalLength, params byte[] stream)
        {
            var pack = new BinaryPack();
            pack.ResizeBody(4 + stream.Length);
            var length = BitConverter.GetBytes(originalLength).Reverse().ToArray();
            Array.Copy(length, 0, pack.FullBytes, BinaryPack.GarvitiaHeadLength, 4);
            Array.Copy(stream, 0, pack.FullBytes, BinaryPack.GarvitiaHeadLength + 4, stream.Length);
            pack.FullBytes[BinaryPack.GarvitiaHeadLength - 1] = 10;
            return pack;
        }

        private static byte[] Body(BinaryPack pack) => pack.FullBytes.Skip(pack.BodyStartIndex).ToArray();

        [Fact]
        public void LiteralsAndBackReferencesInflateToTheBody()
        {
            // Control 0b0001_0000: three literals, then a reference 3 back for 6 bytes (overlapping).
            var layout = new BinaryPackLayout(CompressedPack(9, 0x10, (byte)'a', (byte)'b', (byte)'c', 0, 3, 6));

            Assert.True(layout.IsOriginalPackCompressed);
            Assert.Equal("abcabcabc", System.Text.Encoding.ASCII.GetString(Body(layout.FullPack)));
            Assert.Equal(9, layout.FullPack.BodyLength);
            Assert.False(new BinaryPackLayout(layout.FullPack).IsOriginalPackCompressed);
        }

        [Fact]
        public void NextControlByteIsTakenWithTheEighthBit()
        {
            // The first control byte's last bit makes the eighth item a reference; taking that bit
            // loads the next control byte, so it stands before the reference.
            var stream = new byte[] { 0x01, 1, 2, 3, 4, 5, 6, 7, 0xFF, 0, 7, 7 };
            var layout = new BinaryPackLayout(CompressedPack(14, stream));

            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 1, 2, 3, 4, 5, 6, 7 }, Body(layout.FullPack));
        }

        [Fact]
        public void ShortOrBadStreamsAreRefused()
        {
            Assert.Throws<InvalidDataException>(() => new BinaryPackLayout(CompressedPack(5, 0x00, 1, 2)));
            Assert.Throws<InvalidDataException>(() => new BinaryPackLayout(CompressedPack(4, 0x80, 0, 1)));
            Assert.Throws<InvalidDataException>(() => new BinaryPackLayout(CompressedPack(4, 0x40, 9, 0, 2, 3)));
            var headOnly = new BinaryPack();
            headOnly.FullBytes[BinaryPack.GarvitiaHeadLength - 1] = 10;
            Assert.Throws<InvalidDataException>(() => new BinaryPackLayout(headOnly));
        }
    }
}
