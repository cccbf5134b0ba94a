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
        // withdrawal the next free value (Ruling 3).
        Currencyorder = Normal,
        WithdrawOrder = 2
    }
}
