/*
 * Shows the account's executed deals in the shared grid widget, paging the data by the widget's
 * visible row window. It follows the same query path as the cancellable-orders grid. It has no row
 * action, adds no extra fields and runs no local calculation step after loading.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Linq;

namespace Product.B2B
{
    #region Intrade Deal Grid
    /// <summary>
    /// 成交栏
    /// </summary>
    internal class IntradeDealGrid : IntradeBaseGrid
    {
        public override string TradeMenuId
        {
            get { return "167"; }
        }

        /// <summary>
        /// Pushed replies with any of these types make DoSubscribe re-run the query.
        /// </summary>
        protected override string[] SubscribeShareKeys
        {
            get { return new string[] { "dxcl", "cjts", "cjupdate" }; }
        }

        public IntradeDealGrid(string grid_name)
        {
            CreateIntradeDealGrid(grid_name);
        }

        private Widget CreateIntradeDealGrid(string grid_name)
        {
            Widget gridWidget = GridWidget;
            //微件初始化
            gridWidget.Name = grid_name;
            (gridWidget as IBoardTypeSettable).SetBoardType(GridIdentity.CreateGridIdentity(GridBoardTypes.intradeDealGrid1));
            (gridWidget as IBlockSettable).block = Blocks.local_securities;
            (gridWidget as IFunctionSettable).weldalio_func = weldalio_function.gridlist_local;

            return gridWidget;
        }

        protected override void GridVScrollChangedEvent(int position, int total_size)
        {
            GridQueryFeed(position);
        }

        protected override void GridStartDataFeedEvent()
        {
            GridQueryFeed();
        }

        /// <summary>
        /// Empty, so base-class refreshes only re-run GridQueryFeed.
        /// </summary>
        protected override void GridStopDataFeedEvent()
        {
        }

        /// <summary>
        /// A begin below zero falls back to VisibleRowBegin. The login check comes before
        /// IsActivation, so a logged-out grid is always emptied.
        /// </summary>
        private async void GridQueryFeed(int begin = -1)
        {
            var widget = GridWidget;
            if (!IntradeState.Current.IsLogin)
            {
                (widget as IGridQueryCountSettable).TotalRowCount = 0;
                (widget as IIntradeLocalDataSettable).LocalData = null;
                (widget as ILocalSecuritiesSettable).OnlySetSecurities(null);
                return;
            }

            if (!IsActivation)
            {
                return;
            }

            // Fields come from RequestFields, or from the displayed fields when that is null or
            // empty.
            var request_fiels = (widget as IIntradeRequestFields).RequestFields;
            if (request_fiels == null || !request_fiels.Any())
            {
                request_fiels = (widget as IFieldsSettable).fields;
            }
            var intrade_fields = IntradeField.GetIntradeFields(request_fiels, IntradeFields.HqMarketCode);

            if (begin < 0)
            {
                begin = (widget as IGridQueryCountSettable).VisibleRowBegin;
            }
            int count = (widget as IGridQueryCountSettable).VisibleRowCount;

            IntradeResponse data_response;
            // With zero or negative visible rows, only the deal total is requested, and it is
            // applied when the reply is not bad.
            if (count <= 0)
            {
                var position_item_count = new PositionInfoItem(await IntradeProtocol.Current.RequestDealCountAsync(LoginAccount));
                if (!position_item_count.IsBad)
                {
                    (widget as IGridQueryCountSettable).TotalRowCount = position_item_count.Total;
                }
                return;
            }

            // Fetches rows from begin to begin + count, for example 0 and 20 when the first 20
            // rows are visible.
            data_response = await IntradeProtocol.Current.RequestDealInfoAsync(LoginAccount, begin, begin + count, intrade_fields, "getiteminfo", ForceRefresh);
            var position_item = new PositionInfoItem(data_response);
            if (position_item.IsBad)
            {
                return;
            }

            // Cleared before loading, so later scrolls make normal requests; a bad response leaves
            // it set.
            ForceRefresh = false;
            await position_item.LoadPositionInfoData(intrade_fields);

            (widget as IGridQueryCountSettable).TotalRowCount = position_item.Total;
            (widget as IIntradeLocalDataSettable).LocalData = position_item.SecurityFieldsList;
            (widget as ILocalSecuritiesSettable).OnlySetSecurities(position_item.Securities);
        }
    }

    #endregion Intrade Deal Grid
}
