namespace Weldalio.Sdk
{
    /// <summary>
    /// Explicit values 1 and 2 keep the numeric codes stable.
    /// </summary>
    public enum OrderDirection
    {
        Bid = 1,//买入
        Ask = 2//卖出
    }
}
