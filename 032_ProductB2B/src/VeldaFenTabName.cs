namespace Product.B2B
{
    /// <summary>
    /// The order client's pages that its replies name as the current tab ("curtab"); the trade tab is the
    /// security trading page (<see cref="INTRADE_CUR_TAB.Secutity"/>).
    /// </summary>
    public enum VeldaFenTabName
    {
        tradeTab = INTRADE_CUR_TAB.Secutity,
    }
}
