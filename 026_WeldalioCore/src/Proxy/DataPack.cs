/*
 * Holds a header and a body as two separate byte arrays, with no validation.
 */
using System.Net.Http;
using System.Net.Sockets;

namespace Weldalio.Core.Proxy
{
    public class DataPack
    {
        public byte[] Header { get; set; }
        public byte[] Body { get; set; }
    }
}
