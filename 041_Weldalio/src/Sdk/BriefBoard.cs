namespace Weldalio.Sdk
{
    public interface IFutureProductSetable
    {
        bool IsFuture { get; set; }
    }
    public enum brief_board_mode_type
    {
        normal = 0,
        finance = 1,//也是概要行情
        rightFavority = 2, //右侧显示 levle2 行情
        bottomIndexColumn = 3, //底部指数（尤其是外围）显示的普通行情
        rightNormal = 4,//右侧显示普通行情
        /// <summary>
        /// L2HKP1 and L2HKP2 equal rightFavority and bottomIndexColumn (2 and 3), so the pairs
        /// cannot be told apart at runtime.
        /// </summary>
        L2HKP1 = 2,
        L2HKP2 = 3,
        UnlistedStock = 5,
        // The modes the brief boards, order books and pages name.
        差异化 = 6,
        单行 = 7,
        完整 = 8,
        标准 = 9,
        详细 = 10,
        增强版 = 11,
        三值三列 = 12,
        brief_board_halt = 13,
        offline8 = 14,
        trade = 15,
        bid_ask_board = 16,
        bidask_board = 17,
        // The index page's brief board (076 ChinaIndexSubPage).
        index = 18
    }
}
