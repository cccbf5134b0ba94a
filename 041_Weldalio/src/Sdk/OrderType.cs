namespace Weldalio.Sdk
{
    /// <summary>
    /// Explicit values keep the numeric codes stable.
    /// </summary>
    public enum OrderType
    {
        Normal = 0,
        Condition = 1,
        // The order client's entrust lines (059's CopyHqDataHandler): a normal entrust is Normal, a
        // withdrawal WithdrawOrder.
        Currencyorder = Normal,
        WithdrawOrder = 2,
        // 063's trade condition line reads the entrust line's kind so: an order at the trend chart's price is a normal
        // entrust, a condition order a condition one (aliases).
        TrendOrder = Normal,
        ConditionOrder = Condition
    }
}
