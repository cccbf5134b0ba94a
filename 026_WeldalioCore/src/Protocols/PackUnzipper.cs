using System.IO;
using Zlib;

namespace Weldalio.Core.Protocols {
    class PackUnzipper {
        /// <summary>
        /// The buffer is sized to the input's full length, so input must be a seekable stream with
        /// a known Length.
        /// </summary>
        internal static void CopyStream(Stream input, Stream output) {
            byte[] b = new byte[input.Length];
            int r;
            while((r = input.Read(b, 0, (int)input.Length)) > 0) {
                output.Write(b, 0, r);
            }
            output.Flush();
        }
        internal static byte[] CompressZipBytes(byte[] source_bytes) {
            MemoryStream _stream = new MemoryStream(source_bytes);
            Stream zip_stream = PackUnzipper.CompressZipStream(_stream);
            // The result is sized from the whole output stream, which is rewound before reading so
            // every written byte is returned.
            byte[] result = new byte[zip_stream.Length];
            zip_stream.Position = 0;
            zip_stream.Read(result, 0, result.Length);
            zip_stream.Close();
            _stream.Close();
            return result;
        }
        internal static byte[] DecompressZipBytes(byte[] sourceByte,int index,int count) {
            // Only the slice from index for count bytes is decompressed, so callers can skip a
            // header without copying.
            MemoryStream _stream = new MemoryStream(sourceByte,index,count);
            Stream zipStream = DecompresZipStream(_stream);
            byte[] result = new byte[zipStream.Length];
            zipStream.Position = 0;
            zipStream.Read(result, 0, result.Length);
            zipStream.Close();
            _stream.Close();
            return result;
        }
        internal static Stream CompressZipStream(Stream source_stream) {
            MemoryStream result_stream = new MemoryStream();
            // Level -1 asks zlib for its default compression level.
            ZOutputStream ms = new ZOutputStream(result_stream, -1);
            PackUnzipper.CopyStream(source_stream, ms);
            ms.finish();
            return result_stream;
        }
        internal static Stream DecompresZipStream(Stream source_stream) {
            MemoryStream result_stream = new MemoryStream();
            // A ZOutputStream built without a level inflates the data written to it rather than
            // deflating it.
            ZOutputStream gzip_stream = new ZOutputStream(result_stream);
            PackUnzipper.CopyStream(source_stream, gzip_stream);
            // finish() flushes the remaining zlib output into result_stream before it is returned.
            gzip_stream.finish();
            return result_stream;
        }
        internal static int hash(ref byte x, ref byte y, ref byte z) {
            // The mask keeps the mixed bits to 16, so the result always lies in 0..65535.
            int q = (x ^ (y << 7) ^ (z << 11)) & 0xffff;
            return q;
        }
        internal unsafe static uint getul(byte* p) {
            // Reads four bytes as a big-endian unsigned integer; for example 00 00 01 02 gives
            // 258.
            return (uint)((((*p++) << 8 | (*p++) & 0xFF) << 8 | (*p++) & 0xFF) << 8) | (uint)(*p++) & 0xFFu;
        }
        /// <summary>
        /// Returns the next control bit in getbit (128 or 0) and shifts control; after eight bits
        /// the next control byte is loaded from cp.
        /// </summary>
        internal unsafe static void dec_get_control(ref int getbit, ref int control, ref int controlb, ref byte* cp) {
            getbit = control & 128;
            control <<= 1;
            if (--controlb == 0) {
                control = *cp++;
                controlb = 8;
            }
        }
        /// <summary>
        /// Same bit stepping as dec_get_control, but with byte-sized control state.
        /// </summary>
        internal unsafe static void dec_get_control2(ref int getbit, ref byte control, ref byte controlb, ref byte* cp) {
            getbit = control & 128;
            control <<= 1;
            if (--controlb == 0) {
                control = *cp++;
                controlb = 8;
            }
        }
    }
}
