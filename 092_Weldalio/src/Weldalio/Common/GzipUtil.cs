/*
 * Gzip compression and decompression of byte arrays held in memory, plus decompression of a gzip
 * file. OperationWeb.CtorUserPassport uses Compress to pack the login passport. The in-memory
 * methods return null or empty input unchanged.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace Weldalio.Common
{
    public static class GzipUtil
    {
        /// <summary>
        /// The gzip stream is opened with leaveOpen true, so closing it writes the gzip trailer
        /// without closing compressedStream. ToArray must come after that Close, or the trailer is
        /// missing.
        /// </summary>
        public static byte[] Compress(byte[] rawData)
        {
            if (rawData == null || rawData.Length == 0)
            {
                return rawData;
            }

            var compressedStream = new MemoryStream();
            var zippedStream = new GZipStream(compressedStream, CompressionMode.Compress, true);
            zippedStream.Write(rawData, 0, rawData.Length);
            zippedStream.Close();

            var result = compressedStream.ToArray();

            compressedStream.Close();

            return result;
        }

        /// <summary>
        /// Decompresses the whole input into memory. Input that is not gzip data makes GZipStream
        /// throw, and the exception reaches the caller.
        /// </summary>
        public static byte[] Decompress(byte[] rawData)
        {
            if (rawData == null || rawData.Length == 0)
            {
                return rawData;
            }

            using (var input = new MemoryStream(rawData))
            {
                using (var output = new MemoryStream())
                {
                    using (var zippedStream = new GZipStream(input, CompressionMode.Decompress))
                    {
                        zippedStream.CopyTo(output);
                    }

                    return output.ToArray();
                }
            }
        }

        /// <summary>
        /// A missing file yields an empty array rather than null, so callers cannot tell it apart
        /// from a file that decompresses to nothing.
        /// </summary>
        public static byte[] DecompressFromFile(string zipPathFile)
        {
            if (File.Exists(zipPathFile))
            {
                using (var zipStream = File.OpenRead(zipPathFile))
                {
                    using (var unzipStream = new MemoryStream())
                    {
                        using (var zippedStream = new GZipStream(zipStream, CompressionMode.Decompress))
                        {
                            zippedStream.CopyTo(unzipStream);
                            return unzipStream.ToArray();
                        }
                    }
                }
            }
            else
            {
                return new byte[0];
            }
        }
    }
}
