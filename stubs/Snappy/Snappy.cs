// Stand-in for the Snappy library the project names as namespace Snappy: block compression and
// decompression, handed on to the served Snappier package.
using System;

namespace Snappy
{
    public static class Snappy
    {
        public static byte[] Compress(byte[] source) => Snappier.Snappy.CompressToArray(source);
    }

    public class SnappyDecompressor
    {
        public byte[] Decompress(byte[] source, int offset, int length)
            => Snappier.Snappy.DecompressToArray(new ReadOnlySpan<byte>(source, offset, length));
    }
}
