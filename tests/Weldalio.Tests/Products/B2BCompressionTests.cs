using System;
using System.IO;
using System.Linq;
using System.Text;
using Product.B2B;
using Weldalio.Core.Interfaces;
using Xunit;
using Zlib;

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// The B2B product's compression ability (what plug-ins call to unpack zlib and snappy payloads):
    /// each request goes to the compressor of its type.
    /// </summary>
    public class B2BCompressionTests
    {
        private static readonly byte[] Text = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("600000,浦发银行;", 40)));

        private static CompressParam Param(CompressAction action, CompressType type, byte[] bytes, int start = 0, int count = -1) =>
            new CompressParam(action, type, new CompressFlow { SourceBytes = bytes, StartIndex = start, Count = count < 0 ? bytes.Length - start : count });

        [Fact]
        public void ZlibPayloadsAreInflatedFromTheirOffsetAndSnappyRoundTrips()
        {
            var ability = new CompressionsAbility();
            byte[] zlib;
            using (var stream = new MemoryStream())
            {
                using (var deflater = new ZOutputStream(stream, 9))
                    deflater.Write(Text, 0, Text.Length);
                zlib = stream.ToArray();
            }
            // The payload sits after a 3-byte head in the package, as a reply carries it.
            var package = new byte[] { 1, 2, 3 }.Concat(zlib).ToArray();
            Assert.Equal(Text, ability.Run(Param(CompressAction.Decompress, CompressType.Zlib, package, 3, zlib.Length)));

            var packed = ability.Run(Param(CompressAction.Compress, CompressType.Snappy, Text));
            Assert.True(packed.Length < Text.Length);
            Assert.Equal(Text, ability.Run(Param(CompressAction.Decompress, CompressType.Snappy, packed)));
        }

        [Fact]
        public void AnUnknownTypeAndZlibCompressionAreRefused()
        {
            var ability = new CompressionsAbility();
            Assert.Throws<ArgumentOutOfRangeException>(() => ability.Run(Param(CompressAction.Decompress, (CompressType)7, Text)));
            Assert.Throws<NotImplementedException>(() => ability.Run(Param(CompressAction.Compress, CompressType.Zlib, Text)));
        }
    }
}
