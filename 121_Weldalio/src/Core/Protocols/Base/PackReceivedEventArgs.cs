using System;

namespace Weldalio.Core.Protocols.Base
{
    /// <summary>
    /// One pack read from a connection and when it arrived.
    /// </summary>
    public class PackReceivedEventArgs : EventArgs
    {
        public IBinaryPack ReceivedPack { get; set; }

        public DateTime ReceivedTime { get; set; }
    }
}
