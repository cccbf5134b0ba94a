using Weldalio.Table;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// These titles pair with WidgetKeys entries of the same property name. The pairing rests on
    /// the name alone, and nothing in either class links them.
    /// </summary>
    public sealed class WidgetTitles
    {

        public WidgetTitles()
        {

        }

        /// <summary>
        /// 占位用
        /// </summary>
        public static string Dummy { get; } = "其他";

        /// <summary>
        /// 资讯盒
        /// </summary>
        public static string NewsBox { get; } = "资讯盒";

        /// <summary>
        /// 行情快照
        /// </summary>
        public static string SecurityList { get; } = "列表";

        /// <summary>
        /// 自选股
        /// </summary>
        public static string FavoriteStockWidget { get; } = "自选股";

        /// <summary>
        /// 最近浏览
        /// </summary>
        public static string RecentStockWidget { get; } = "最近浏览";

        /// <summary>
        /// 分析图(小图): the mini chart group (the name 059's component table gives it).
        /// </summary>
        public static string MiniChartGroupWidget { get; } = "分析图(小图)";

    }
}
