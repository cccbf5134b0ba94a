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
    }
}
