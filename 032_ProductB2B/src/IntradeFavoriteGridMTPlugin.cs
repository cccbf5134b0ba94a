/*
 * Sets up a trade-module grid as the favorites board over the my_favourite block. Unlike the deal
 * and position grids, it sends no server query: its scroll, start and stop handlers do nothing, so
 * this plugin itself loads no rows.
 */
namespace Product.B2B
{
    using Weldalio.Core;
    using Weldalio.Plugin.Interface;
    using Weldalio.Plugins;
    using Weldalio.Sdk;
    using Weldalio.Sdk.ModuleModel;
    using Core = Weldalio.Core;

    internal class IntradeFavoriteGridMTPlugin : IntradeBaseGridMTPlugin<IntradePositionGridMTOptions, PositionGridMTGeneralSettings, PositionGridMTSecureSettings>
    {
        public IntradeFavoriteGridMTPlugin(PluginDirectorBase director) : base(director, "") => CreateIntradeFavoriteGrid(base.Director.FriendlyName);

        /// <summary>
        /// Returns false for the base class's sensitive-data hiding flag.
        /// </summary>
        protected override bool NeedHideSensitive => false;

        /// <summary>
        /// Turns off the title bar buttons for this plugin.
        /// </summary>
        public override bool ShowTitleBtns => false;

        private Widget CreateIntradeFavoriteGrid(string grid_name)
        {
            Widget widget = this.GridWidget;
            widget.Name = grid_name;
            (widget as IBoardTypeSettable).SetBoardType(GridIdentity.CreateGridIdentity(GridBoardTypes.intrade_favorite));
            (widget as IBlockSettable).block = Weldalio.DataModel.Business.Blocks.my_favourite;
            return widget;
        }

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
}
