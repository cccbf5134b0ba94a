/*
 * Handles the Zlib branch of compression dispatch but supports only decompression; a compress
 * request throws NotImplementedException carrying the compression type's name.
 */
namespace Product.B2B
{
    using System;
    using System.IO;
    using Weldalio.Core.Interfaces;
    using Zlib;

    internal class ApplicationZlibAbility : ICompressor
    {
        public byte[] Run(CompressParam param)
        {
            if (param.Action == CompressAction.Decompress)
            {
                return DecompressZipBytes(param.Flow.SourceBytes, param.Flow.StartIndex, param.Flow.Count);
            }
            throw new NotImplementedException(param.CompressType.ToString());
        }

        /// <summary>
        /// Writes count bytes from index through a ZOutputStream into a memory stream, rewinds that
        /// stream and returns all of its contents.
        /// </summary>
        private static byte[] DecompressZipBytes(byte[] sourceByte, int index, int count)
        {
            using (var stream = new MemoryStream())
            {
                using (var outputStream = new ZOutputStream(stream))
                {
                    outputStream.Write(sourceByte, index, count);
                    stream.Flush();
                    stream.Position = 0;
                    var b = new byte[stream.Length];
                    var value = stream.Read(b, 0, b.Length);
                    // An empty result counts as failure and is raised as ZStreamException rather
                    // than returned as a zero-length array.
                    if (value <= 0)
                    {
                        throw new ZStreamException("DecompressZipBytes");
                    }
                    return b;
                }
            }
        }
    }
}
