using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Product.B2B;
using Weldalio.Core.Interfaces;
using Xunit;

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// The B2B product's compression ability (what plug-ins call to unpack zlib and snappy payloads):
    /// each request goes to the compressor of its type, which reads the payload from its offset.
    /// </summary>
    public class B2BCompressionTests
    {
        private static readonly byte[] Text = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("600000,浦发银行;", 40)));

        private static CompressParam Param(CompressAction action, CompressType type, byte[] bytes, int start = 0, int count = -1) =>
            new CompressParam(action, type, new CompressFlow { SourceBytes = bytes, StartIndex = start, Count = count < 0 ? bytes.Length - start : count });

        [Fact]
        public void EachTypeGoesToItsCompressorAndThePayloadIsReadFromItsOffset()
        {
            var ability = new CompressionsAbility();
            // A zlib payload after a 3-byte head in the package, as a reply carries it.
            var package = new MemoryStream();
            package.Write(new byte[] { 1, 2, 3, 0x78, 0x9C }, 0, 5);
            using (var deflater = new DeflateStream(package, CompressionMode.Compress, true))
                deflater.Write(Text, 0, Text.Length);
            package.Write(new byte[4], 0, 4);
            var zlib = package.ToArray();
            Assert.Equal(Text, ability.Run(Param(CompressAction.Decompress, CompressType.Zlib, zlib, 3)));

            var snappy = Snappy.Snappy.Compress(Text);
            Assert.Equal(snappy, ability.Run(Param(CompressAction.Compress, CompressType.Snappy, Text)));
            Assert.Equal(snappy, ability.Run(Param(CompressAction.Compress, CompressType.Snappy, new byte[] { 9, 9 }.Concat(Text).Concat(new byte[] { 9 }).ToArray(), 2, Text.Length)));
            var snappyPackage = new byte[] { 9, 9 }.Concat(snappy).ToArray();
            Assert.Equal(new Snappy.SnappyDecompressor().Decompress(snappy, 0, snappy.Length),
                ability.Run(Param(CompressAction.Decompress, CompressType.Snappy, snappyPackage, 2)));

            Assert.Throws<ArgumentOutOfRangeException>(() => ability.Run(Param(CompressAction.Decompress, (CompressType)7, Text)));
            Assert.Throws<NotImplementedException>(() => ability.Run(Param(CompressAction.Compress, CompressType.Zlib, Text)));
        }
    }
}
