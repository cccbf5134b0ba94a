namespace Weldalio.Sdk
{
    /// <summary>
    /// Trade direction. TOperate covers both buying and selling in one operation.
    /// </summary>
    public enum TradeOperateType
    {
        BuyOperate = 0,
        SellOperate = 1,
        TOperate = 2,
        // 063's trade points' names for the combined mark (a buy and a sell on one bar): in their three copies of the
        // marker's side rule it is the type whose side isShowUp decides.
        BTS = TOperate,
        Other = TOperate,
        CLOSE = TOperate,
    }
}
