namespace Weldalio.Widgets
{
    /// <summary>A push into BidCaches: the store, its row count after the push, and the rows pushed.</summary>
    public class PushArgs
    {
        public PushArgs(BidPushType pushType, int dataCount, int pushCount)
        {
            PushType = pushType;
            DataCount = dataCount;
            PushCount = pushCount;
        }

        public BidPushType PushType { get; }
        public int DataCount { get; }
        public int PushCount { get; }
    }
}
