namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// 委托看板数据源类型: the contracts an option board lists. OptionChainCtl hands its BoardType to
    /// the call and put grids it builds; on the standard board they wire bid/ask click-to-trade
    /// (the call grid names it Normal, the put grid Day), the temporary board folds its rows.
    /// </summary>
    public enum OptionDataBoardType
    {
        /// <summary>标准合约</summary>
        Normal,
        /// <summary>The put grid's name for the standard board.</summary>
        Day = Normal,
        /// <summary>临时（非标）合约</summary>
        Temporary,
        /// <summary>期权链</summary>
        OptionChain,
    }
}
