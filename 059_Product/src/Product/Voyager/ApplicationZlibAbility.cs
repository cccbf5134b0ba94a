/*
 * Decompresses a zlib-compressed slice of bytes into a new array. Decompress is the only supported
 * action; any other action throws NotImplementedException carrying the compression type.
 */
using System.IO;
using Weldalio.Core.Interfaces;
using Zlib;

namespace Product.Voyager
{
    internal class ApplicationZlibAbility : ICompressor
    {
        private static byte[] DecompressZipBytes(byte[] sourceByte, int index, int count)
        {
            using (var memoryStream = new MemoryStream())
            {
                // The slice is written through the ZOutputStream into memoryStream. The stream is
                // then rewound to position 0 so its whole contents can be copied into an array of
                // its length.
                using (var zOutputStream = new ZOutputStream(memoryStream))
                {
                    zOutputStream.Write(sourceByte, index, count);
                    memoryStream.Flush();
                    memoryStream.Position = 0;
                    var bytes = new byte[memoryStream.Length];
                    // An empty result counts as a failure and raises ZStreamException, rather than
                    // returning a zero-length array.
                    if (memoryStream.Read(bytes, 0, bytes.Length) > 0)
                    {
                        return bytes;
                    }
                    else
                    {
                        throw new ZStreamException("DecompressZipBytes");
                    }
                }
            }
        }

        public byte[] Run(CompressParam param)
        {
            if (param.Action == CompressAction.Decompress)
            {
                return DecompressZipBytes(param.Flow.SourceBytes, param.Flow.StartIndex, param.Flow.Count);
            }

            throw new System.NotImplementedException(param.CompressType.ToString());
        }
    }
}
