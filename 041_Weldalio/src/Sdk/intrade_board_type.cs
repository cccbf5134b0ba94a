namespace Weldalio.Sdk
{
    /// <summary>
    /// Which board is shown inside the trading view; default_type applies when no specific board is
    /// chosen.
    /// </summary>
    public enum intrade_board_type
    {
        default_type = 0,
        position_type = 1,
        selfstock_type = 2,
        can_repeal_type = 3,
        trade_deal_type = 4,
    }
}
