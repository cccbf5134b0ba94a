/*
 * Two enums that name candle chart menu variants, one for menu items and one for menu toolbars. In
 * both, None is -1, so the first real member is 0.
 */
namespace Weldalio.DataVisualization.Interface
{
    public enum CandleMenuItemsTypes
    {
        None = -1,//无菜单栏
        SHSZ,
        BeiJing,
        Fund,
        INDEX,
        Default,//默认菜单
        HUK,
        Block,
        Bonds,
        NewQuotationOrMarketDefault,
        Mini,
        OtcFund,
        SHSZ_B2B,
        Fund_B2B,
        Bonds_B2B,
        HongKong_B2B,
        NewThreeBoard_B2B,
        REITs_B2B,
        SHSZ_B2B_JalbeRio,
        Fund_B2B_JalbeRio,
        Bonds_B2B_JalbeRio,
        NewThreeBoard_B2B_JalbeRio,
        REITs_B2B_JalbeRio,
        SHSZ_B2B_NorreTix,
        Fund_B2B_NorreTix,
        Bonds_B2B_NorreTix,
        NewThreeBoard_B2B_NorreTix,
        REITs_B2B_NorreTix,
        MiniCandle,
    }

    /// <summary>
    /// This enum is a smaller set than CandleMenuItemsTypes, and names the two share have different
    /// numbers: Block is 5 here but 6 there. Casting one enum to the other by number lands on the
    /// wrong member.
    /// </summary>
    public enum CandleMenuToolTypes
    {
        None = -1,//无菜单栏
        SHSZ,
        BeiJing,
        Fund,
        INDEX,
        Default,//默认菜单
        Block,
        Bonds,
        Mini,
        OtcFund,
    }
}
