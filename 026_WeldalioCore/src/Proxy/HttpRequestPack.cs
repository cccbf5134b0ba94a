using System.Collections.Generic;
using System.Text;

namespace Weldalio.Core.Proxy
{
    /// <summary>
    /// An HTTP request head written by hand onto a socket (the TCP mode of the network manager):
    /// the request line, then one "Name: value" line a header, then an empty line.
    /// </summary>
    public class HttpRequestPack
    {
        public string HttpVersion { get; set; }
        public string Method { get; set; }
        public System.Uri Url { get; set; }
        public Dictionary<string, string> Headers { get; set; } = new Dictionary<string, string>();

        public byte[] GetHeaderRawBytes()
        {
            var head = new StringBuilder();
            head.Append(Method).Append(' ').Append(Url.PathAndQuery).Append(' ').Append(HttpVersion).Append("\r\n");
            foreach (var header in Headers)
            {
                head.Append(header.Key).Append(": ").Append(header.Value).Append("\r\n");
            }
            head.Append("\r\n");
            return Encoding.ASCII.GetBytes(head.ToString());
        }
    }
}
