/*
 * Compresses and decompresses pack bytes: zlib through ZOutputStream, Snappy, and a bit-controlled
 * byte-copy decoder for packs whose head flags compression, which
 * BinaryPackLayout.DecompressToFullPack calls. The zlib helpers feed a source stream through
 * CopyStream into an output stream and read the result back into a byte array.
 */
using System.IO;
using Zlib;

namespace Weldalio.Core.Protocols {
    class PackUnzipper {
        /// <summary>
        /// The buffer is as long as the whole input, so the input must support Length; copying
        /// starts at its current position and ends when Read returns 0.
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
            // A ZOutputStream built with a level deflates; the one-argument form in
            // DecompresZipStream inflates.
            Stream zip_stream = PackUnzipper.CompressZipStream(_stream);
            byte[] result = new byte[zip_stream.Length];
            // The output stream is left at its end after writing, so it is rewound before being
            // read back.
            zip_stream.Position = 0;
            zip_stream.Read(result, 0, result.Length);
            zip_stream.Close();
            _stream.Close();
            return result;
        }
        internal static byte[] DecompressZipBytes(byte[] sourceByte,int index,int count) {
            MemoryStream _stream = new MemoryStream(sourceByte,index,count);
            Stream zipStream = DecompresZipStream(_stream);
            byte[] result = new byte[zipStream.Length];
            zipStream.Position = 0;
            zipStream.Read(result, 0, result.Length);
            zipStream.Close();
            _stream.Close();
            return result;
        }
        internal static byte[] CompressSnappyBytes(byte[] source_bytes) {
            return Snappy.Snappy.Compress(source_bytes);
        }
        /// <summary>
        /// Decompresses only count bytes from index; the rest of the array is ignored.
        /// </summary>
        internal static byte[] DecompressSnappyBytes(byte[] sourceByte, int index, int count) {
            return new Snappy.SnappyDecompressor().Decompress(sourceByte, index, count);
        }
        /// <summary>
        /// Inflates a compressed pack (flag 10) to its plain body. The layout is read from the
        /// routines of this class: after the pack's head, getul gives the body's original length;
        /// then control bits, stepped MSB-first by dec_get_control (which loads the next control
        /// byte as it takes the eighth bit of one), choose for each item a literal byte (bit 0) or
        /// a back-reference (bit 1):
        /// a 2-byte big-endian distance back into the output, then a 1-byte count, copied byte by
        /// byte so that a reference may overlap what it writes.
        /// </summary>
        internal unsafe static byte[] DecompressGarvitiaResponseBytes(byte[] fullBytes) {
            int start = BinaryPack.GarvitiaHeadLength;
            // Needs at least the 4-byte length and the first control byte after the head.
            if (fullBytes == null || fullBytes.Length < start + 5) {
                throw new InvalidDataException("compressed pack too short.");
            }
            fixed (byte* src = fullBytes) {
                byte* cp = src + start;
                byte* end = src + fullBytes.Length;
                // The output size comes from the big-endian length, so the loop stops exactly when
                // that many bytes are written.
                byte[] result = new byte[getul(cp)];
                cp += 4;
                // control holds the current control byte; controlb counts the bits left in it.
                int control = *cp++, controlb = 8, getbit = 0, o = 0;
                while (o < result.Length) {
                    // Checked before dec_get_control, which may read a new control byte.
                    if (cp >= end) throw new InvalidDataException("compressed pack ends early.");
                    dec_get_control(ref getbit, ref control, ref controlb, ref cp);
                    if (getbit == 0) {
                        if (cp >= end) throw new InvalidDataException("compressed pack ends early.");
                        result[o++] = *cp++;
                        continue;
                    }
                    if (cp + 3 > end) throw new InvalidDataException("compressed pack ends early.");
                    // Bytes 00 03 05 at o = 10 copy five bytes starting at result[7]; result[10]
                    // and result[11] are read after they have just been written.
                    int distance = (*cp++ << 8) | *cp++;
                    int count = *cp++;
                    // A distance of 0 or beyond the bytes written, or a count past the declared
                    // length, throws; a count of 0 copies nothing.
                    if (distance == 0 || distance > o || o + count > result.Length) {
                        throw new InvalidDataException("bad back-reference in compressed pack.");
                    }
                    for (int i = 0; i < count; i++, o++) {
                        result[o] = result[o - distance];
                    }
                }
                return result;
            }
        }
        internal static Stream CompressZipStream(Stream source_stream) {
            MemoryStream result_stream = new MemoryStream();
            ZOutputStream ms = new ZOutputStream(result_stream, -1);
            PackUnzipper.CopyStream(source_stream, ms);
            ms.finish();
            return result_stream;
        }
        internal static Stream DecompresZipStream(Stream source_stream) {
            MemoryStream result_stream = new MemoryStream();
            ZOutputStream gzip_stream = new ZOutputStream(result_stream);
            PackUnzipper.CopyStream(source_stream, gzip_stream);
            gzip_stream.finish();
            return result_stream;
        }
        internal static int hash(ref byte x, ref byte y, ref byte z) {
            // Mixes three bytes into 16 bits: x = y = z = 1 gives 1 ^ 128 ^ 2048 = 2177.
            int q = (x ^ (y << 7) ^ (z << 11)) & 0xffff;
            return q;
        }
        internal unsafe static uint getul(byte* p) {
            // Big-endian: bytes 00 00 01 00 give 256.
            return (uint)((((*p++) << 8 | (*p++) & 0xFF) << 8 | (*p++) & 0xFF) << 8) | (uint)(*p++) & 0xFFu;
        }
        internal unsafe static void dec_get_control(ref int getbit, ref int control, ref int controlb, ref byte* cp) {
            // getbit is 128 or 0, not 1, so callers test it against 0.
            getbit = control & 128;
            control <<= 1;
            if (--controlb == 0) {
                control = *cp++;
                controlb = 8;
            }
        }
        /// <summary>
        /// Same stepping with byte-typed state; the compound shift casts back to byte, dropping the
        /// top bit.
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
