using System;
using System.IO;
using System.Text;

namespace Weldalio.Core.Proxy
{
    /// <summary>
    /// Reads the HTTP answers that come back on a socket: the status line, the header lines up to
    /// the empty line, then the body (Content-Length bytes when the head gives it, else the rest).
    /// </summary>
    public static class HttpContentResolve
    {
        public static HttpResponsePack ResolveHttpResponse(Stream stream)
        {
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            var data = bytes.ToArray();

            var headEnd = IndexOf(data, new byte[] { 13, 10, 13, 10 });
            var headLength = headEnd < 0 ? data.Length : headEnd;
            var lines = Encoding.ASCII.GetString(data, 0, headLength).Split(new[] { "\r\n" }, StringSplitOptions.None);

            var response = HttpResponsePack.Bad;
            var status = lines[0].Split(new[] { ' ' }, 3);
            response.Version = status[0];
            response.StatusCode = status.Length > 1 ? status[1] : string.Empty;
            response.StatusDescription = status.Length > 2 ? status[2] : string.Empty;
            var bodyStart = headEnd < 0 ? data.Length : headEnd + 4;
            var bodyLength = data.Length - bodyStart;
            for (int i = 1; i < lines.Length; i++)
            {
                var colon = lines[i].IndexOf(':');
                if (colon > 0 && lines[i].Substring(0, colon).Trim().Equals("Content-Length", StringComparison.OrdinalIgnoreCase)
                    && int.TryParse(lines[i].Substring(colon + 1).Trim(), out var declared))
                {
                    bodyLength = Math.Min(declared, bodyLength);
                }
            }
            response.Body = new byte[bodyLength];
            Buffer.BlockCopy(data, bodyStart, response.Body, 0, bodyLength);
            return response;
        }

        private static int IndexOf(byte[] data, byte[] pattern)
        {
            for (int i = 0; i + pattern.Length <= data.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }
    }
}
