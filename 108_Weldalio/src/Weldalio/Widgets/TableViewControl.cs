/*
 * Plain holder types that group four table views, four code-list responses and three stock pools,
 * so they can be passed around as one object.
 */
using Weldalio.Core;
using Weldalio.Widgets.NewElfKeyBoard;
using System.Windows;

namespace Weldalio.Widgets
{
    public class TableViewControlCollections
    {
        /// <summary>
        /// Every property is null until a caller assigns it.
        /// </summary>
        public TableViewControl option_listbox { get; set; }
        public TableViewControl gongnengbox { get; set; }
        public TableViewControl recentbox { get; set; }
        public TableViewControl aibox { get; set; }
    }
    /// <summary>
    /// This non-generic type wraps four separate ResponseDataModel&lt;CodeListItem&gt; instances,
    /// one for each data source.
    /// </summary>
    public class ResponseDataModel
    {
        public ResponseDataModel<CodeListItem> RelationData { get; set; }
        public ResponseDataModel<CodeListItem> GongnengData { get; set; }
        public ResponseDataModel<CodeListItem> RecentData { get; set; }
        public ResponseDataModel<CodeListItem> HotBlockData { get; set; }
    }

    public class PoolsCollections
    {

        public NewElfKeyBoard.StockPool.RelatedStockPool RelatedStockPool { get; set; }

        public NewElfKeyBoard.StockPool.UserRecentlyWatchPool UserRecentlyWatchPool { get; set; }

        public NewElfKeyBoard.StockPool.ErrorCorrectionPool ErrorCorrectionPool { get; set; }

    }

}
