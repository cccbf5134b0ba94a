using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using Xunit;

namespace Weldalio.Tests.OutsideLibraries
{
    /// <summary>
    /// Zlib-packed protocol bodies (PackUnzipper): a body at an offset of a pack inflates back.
    /// </summary>
    public class ZlibPackTests
    {
        private static readonly Type Unzipper = typeof(Weldalio.Sdk.WebIntegration.WebBrowserName).Assembly.GetType("Weldalio.Core.Protocols.PackUnzipper");

        private static byte[] Call(string name, params object[] args)
            => (byte[])Unzipper.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);

        private static readonly byte[] Text = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("600000,浦发银行,10.25;", 40)));

        [Fact]
        public void BodyAtAnOffsetOfThePackInflates()
        {
            var pack = new MemoryStream();
            pack.Write(new byte[] { 1, 2, 3, 0x78, 0x9C }, 0, 5);
            using (var deflater = new DeflateStream(pack, CompressionMode.Compress, true))
            {
                deflater.Write(Text, 0, Text.Length);
            }
            pack.Write(new byte[4], 0, 4);
            byte[] bytes = pack.ToArray();

            Assert.Equal(Text, Call("DecompressZipBytes", bytes, 3, bytes.Length - 3));
        }
    }
}
