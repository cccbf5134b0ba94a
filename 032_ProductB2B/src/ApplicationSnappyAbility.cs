/*
 * Compresses or decompresses a slice of a byte array with Snappy, chosen by the parameter's
 * action; any other action returns null.
 */
namespace Product.B2B
{
    using System;
    using System.Linq;
    using Weldalio.Core.Interfaces;
    using Snappy;

    internal class ApplicationSnappyAbility : ICompressor
    {
        private SnappyDecompressor PublicSnappyDecompressor { get; } = new SnappyDecompressor();

        public byte[] Run(CompressParam param)
        {
            if (param.Action == CompressAction.Compress)
            {
                // Compression first copies the StartIndex/Count slice into a new array, while
                // decompression reads the slice in place from the source array.
                return Snappy.Compress(param.Flow.SourceBytes.Skip(param.Flow.StartIndex).Take(param.Flow.Count).ToArray());
            }
            else if (param.Action == CompressAction.Decompress)
            {
                return PublicSnappyDecompressor.Decompress(param.Flow.SourceBytes, param.Flow.StartIndex, param.Flow.Count);
            }
            return default;
        }
    }
}
