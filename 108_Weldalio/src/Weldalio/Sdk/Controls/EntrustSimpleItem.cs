using System;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// A user's order as the queue display looks it up: its amount in shares and the time it was
    /// placed.
    /// </summary>
    public class EntrustSimpleItem
    {
        public long WTAmount { get; set; }

        public DateTime WTTime { get; set; }
    }
}
