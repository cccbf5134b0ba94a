using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// One queued edit of the futures watch list (FuturesSelfStock's behaviour queue): what was done
    /// (Behave), to which securities, at which position (Pos: 0 the head, -1 the end, else the index
    /// the securities are put at once they are taken out), and how far its upload has got (state).
    /// </summary>
    public class SelfStockEventInfo
    {
        public int Pos { get; set; }

        public SelfBehaveType Behave { get; set; }

        public List<Security> securities { get; } = new List<Security>();

        public SelfState state { get; set; }
    }
}
