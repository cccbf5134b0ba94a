/*
 * Holds two long timestamps, a version number and a Num value, with no logic.
 */
namespace Weldalio.Context
{
    public class SelfStockVersion
    {
        public long TimeStamp { get; set; }
        public int Version { get; set; }
        public int Num { get; set; }
        public long DeadlineTimestamp { get; set; }
    }
}
