// Stand-in for the zlib stream library the project names as namespace Zlib. A ZOutputStream made
// without a level inflates the zlib data written to it into the stream it wraps; one made with a
// level deflates what is written to it, with zlib's header and Adler-32 trailer, on finish().
using System;
using System.IO;
using System.IO.Compression;

namespace Zlib
{
    public class ZStreamException : IOException
    {
        public ZStreamException(string message) : base(message) { }
    }

    public class ZOutputStream : Stream
    {
        private readonly Stream output;
        private readonly bool compress;
        private readonly MemoryStream pending = new MemoryStream();
        private long inflated;
        private bool finished;

        /// <summary>Inflates what is written.</summary>
        public ZOutputStream(Stream output)
        {
            this.output = output;
        }

        /// <summary>Deflates what is written; level -1 is the default level, 0 stores, 1-9 trade speed for size.</summary>
        public ZOutputStream(Stream output, int level)
        {
            if (level < -1 || level > 9)
            {
                throw new ZStreamException("Bad compression level " + level);
            }
            this.output = output;
            compress = true;
            Level = level == 0 ? CompressionLevel.NoCompression : level >= 1 && level <= 3 ? CompressionLevel.Fastest : CompressionLevel.Optimal;
        }

        private CompressionLevel Level { get; }

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => !finished;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (finished)
            {
                throw new ZStreamException("The stream is finished.");
            }
            pending.Write(buffer, offset, count);
            if (!compress)
            {
                TryInflate(false);
            }
        }

        /// <summary>Writes what is still held: the whole deflated stream, or the rest of the inflated data.</summary>
        public void finish()
        {
            if (finished)
            {
                return;
            }
            if (compress)
            {
                Deflate();
            }
            else
            {
                TryInflate(true);
            }
            finished = true;
            output.Flush();
        }

        public override void Flush() => output.Flush();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                finish();
            }
            base.Dispose(disposing);
        }

        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();

        /// <summary>
        /// Inflates all the data written so far and writes what was not written before. Data that
        /// stops short of the end of its stream waits for more, unless no more is coming.
        /// </summary>
        private void TryInflate(bool last)
        {
            byte[] data = pending.ToArray();
            if (data.Length < 2)
            {
                if (last && data.Length > 0)
                {
                    throw new ZStreamException("Incomplete zlib header.");
                }
                return;
            }
            if ((data[0] & 0x0F) != 8 || ((data[0] << 8) | data[1]) % 31 != 0 || (data[1] & 0x20) != 0)
            {
                throw new ZStreamException("Incorrect zlib header.");
            }
            byte[] result;
            try
            {
                using (var inflater = new DeflateStream(new MemoryStream(data, 2, data.Length - 2), CompressionMode.Decompress))
                using (var all = new MemoryStream())
                {
                    inflater.CopyTo(all);
                    result = all.ToArray();
                }
            }
            catch (InvalidDataException e)
            {
                if (last)
                {
                    throw new ZStreamException(e.Message);
                }
                return;
            }
            output.Write(result, (int)inflated, result.Length - (int)inflated);
            inflated = result.Length;
        }

        private void Deflate()
        {
            byte[] data = pending.ToArray();
            output.WriteByte(0x78);
            output.WriteByte(0x9C);
            using (var deflater = new DeflateStream(output, Level, true))
            {
                deflater.Write(data, 0, data.Length);
            }
            uint a = 1, b = 0;
            foreach (byte x in data)
            {
                a = (a + x) % 65521;
                b = (b + a) % 65521;
            }
            uint adler = (b << 16) | a;
            output.Write(new[] { (byte)(adler >> 24), (byte)(adler >> 16), (byte)(adler >> 8), (byte)adler }, 0, 4);
        }
    }
}
