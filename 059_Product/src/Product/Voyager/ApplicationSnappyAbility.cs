/*
 * Runs Snappy compression or decompression over the slice of SourceBytes given by StartIndex and
 * Count, and returns null for any other action.
 */
using Weldalio.Core.Interfaces;
using Weldalio.Util;
using Snappy;
using System;
using System.Linq;

namespace Product.Voyager
{
    internal class ApplicationSnappyAbility : ICompressor
    {
        /// <summary>
        /// One decompressor is kept per instance and reused for every decompress call.
        /// </summary>
        private SnappyDecompressor PublicSnappyDecompressor { get; } = new SnappyDecompressor();

        public byte[] Run(CompressParam param)
        {
            if (param.Action == CompressAction.Compress)
            {
                // Compression uses only the slice given by StartIndex and Count.
                return Snappy.Snappy.Compress(param.Flow.SourceBytes.Skip(param.Flow.StartIndex).Take(param.Flow.Count).ToArray());
            }
            else if (param.Action == CompressAction.Decompress)
            {
                // Decompression passes the array with its offset and length directly, instead of
                // building a sliced copy as compression does.
                return PublicSnappyDecompressor.Decompress(param.Flow.SourceBytes, param.Flow.StartIndex, param.Flow.Count);
            }
            else
            {
                return null;
            }
        }
    }
}
