/*
 * Configures the shared grid widget as a favourites board over the my_favourite block and leaves
 * every feed hook empty, so this class never requests trade data itself.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B
{
    #region Intrade Favorite Grid
    /// <summary>
    /// 自选股
    /// </summary>
    internal class IntradeFavoriteGrid : IntradeBaseGrid
    {
        /// <summary>
        /// 自选股不需要屏蔽
        /// </summary>
        protected override bool NeedHideSensitive
        {
            get { return false; }
        }

        public IntradeFavoriteGrid(string grid_name)
        {
            CreateIntradeFavoriteGrid(grid_name);
        }

        private Widget CreateIntradeFavoriteGrid(string grid_name)
        {
            Widget gridWidget = GridWidget;
            //微件初始化
            gridWidget.Name = grid_name;
            (gridWidget as IBoardTypeSettable).SetBoardType(GridIdentity.CreateGridIdentity(GridBoardTypes.intradeFavorite));
            (gridWidget as IBlockSettable).block = Blocks.my_favourite;

            return gridWidget;
        }

        /// <summary>
        /// Scrolls, starts and stops from the base class are all ignored here, and
        /// NeedHideSensitive returning false keeps the sensitive overlay collapsed for this grid.
        /// </summary>
        protected override void GridVScrollChangedEvent(int position, int total_size)
        {
        }

        protected override void GridStopDataFeedEvent()
        {
        }

        protected override void GridStartDataFeedEvent()
        {
        }
    }

    #endregion Intrade Favorite Grid
}
