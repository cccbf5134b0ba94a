/*
 * Fills a trade-module grid with deal rows fetched page by page from IntradeProtocol for the
 * logged-in account. The constructor sets up the base class's GridWidget once. Start-feed and
 * scroll events both go to GridQueryFeed. When logged out it clears the grid; when no rows are
 * visible it asks only for a row count; otherwise it fetches the visible range and loads it into
 * the grid. A sequence counter lets only the newest of several overlapping async queries write to
 * the grid.
 */
using System.Linq;

namespace Product.B2B
{
    using Weldalio.Core;
    using Weldalio.Plugin.Interface;
    using Weldalio.Plugins;
    using Weldalio.Sdk;
    using Weldalio.Sdk.ModuleModel;
    using Core = Weldalio.Core;

    internal class IntradeDealGridMTPlugin : IntradeBaseGridMTPlugin<IntradePositionGridMTOptions, PositionGridMTGeneralSettings, PositionGridMTSecureSettings>
    {
        /// <summary>
        /// Called for its side effect on the shared GridWidget; the widget it returns is discarded.
        /// </summary>
        public IntradeDealGridMTPlugin(PluginDirectorBase director) : base(director, "") => CreateIntradeDealGrid(base.Director.FriendlyName);

        public override string TradeMenuId => "167";

        protected override string[] SubscribeShareKeys => new[] { "dxcl", "cjts", "cjupdate" };

        /// <summary>
        /// Names the widget after the director's FriendlyName, then sets its board type, block and
        /// function through the widget's settable interfaces.
        /// </summary>
        private Widget CreateIntradeDealGrid(string grid_name)
        {
            Widget widget = this.GridWidget;
            widget.Name = grid_name;
            (widget as IBoardTypeSettable).SetBoardType(GridIdentity.CreateGridIdentity(GridBoardTypes.intrade_deal));
            (widget as IBlockSettable).block = Weldalio.DataModel.Business.Blocks.local_securities;
            (widget as IFunctionSettable).weldalio_func = weldalio_function.guill;
            return widget;
        }

        /// <summary>
        /// The scroll position becomes the first row to fetch.
        /// </summary>
        protected override void GridVScrollChangedEvent(int position, int total_size) => this.GridQueryFeed(position);

        /// <summary>
        /// Passes the default begin of -1, so the query starts at the grid's current first visible
        /// row.
        /// </summary>
        protected override void GridStartDataFeedEvent() => this.GridQueryFeed();

        protected override void GridStopDataFeedEvent()
        {
            // 如果该风格实现了推送逻辑需要在此处停止推送
        }

        /// <summary>
        /// Each GridQueryFeed call increments this and keeps its own copy. After every await it
        /// compares the two to tell whether a newer call has started.
        /// </summary>
        private int query_seq;

        /// <summary>
        /// 如果用户进入交易模块，该插件可以请求服务器的数据。begin 可用来做滚动更新，传 -1 则表示获取当前可视区域第一个靠前的数据。
        /// </summary>
        /// <param name="begin"></param>
        private async void GridQueryFeed(int begin = -1)
        {
            // Overlapping calls can finish out of order; replies to all but the latest call are ignored.
            int seq = ++query_seq;
            Widget grid = GridWidget;
            {
                if (this.Model.IsLogin == false)
                {
                    (grid as IGridQueryCountSettable).TotalRowCount = 0;
                    (grid as IIntradeLocalDataSettable).LocalData = null;    // 清空表格数据
                    (grid as ILocalSecuritiesSettable).OnlySetSecurities(null);    // 清空计算行证券
                    return;
                }
            }

            // An inactive plugin returns here without clearing the rows it already shows.
            if (this.IsActivation == false)
            {
                return;
            }

            var request_fields = (grid as IIntradeRequestFields).RequestFields;
            // Uses the grid's column fields when no explicit request fields are set.
            if (null == request_fields || false == request_fields.Any())
            {
                request_fields = (grid as IFieldsSettable).fields;
            }
            /// 只有开启下面这行，才会从服务器拉取该字段，这样 GeneratePlistData() 获取本地数据就可以获取该字段。
            var intrade_fields = IntradeField.GetIntradeFields(request_fields, IntradeFields.HqMarketCode);

            /// 如果是滚动的话。这个数据从滚动事件 GridVScrollChangedEvent() 中获取。
            if (begin < 0) begin = (grid as IGridQueryCountSettable).VisibleRowBegin;
            var size = (grid as IGridQueryCountSettable).VisibleRowCount;

            // When no rows are visible, only the total count is fetched and stored, and no row
            // data is requested.
            if (size <= 0)
            {
                var count_rsp = await IntradeProtocol.Current.RequestDealCountAsync(this.Model.Account);
                if (seq != query_seq)
                {
                    return;
                }
                var position_item = new PositionInfoItem(count_rsp);
                if (false == position_item.IsBad)
                {
                    (grid as IGridQueryCountSettable).TotalRowCount = position_item.Total;
                }
                return;
            }

            // Asks for rows from begin to begin + size. For example, begin 20 with 15 visible rows
            // sends 20 and 35.
            var rsp = await IntradeProtocol.Current.RequestDealInfoAsync(this.Model.Account, begin, begin + size, intrade_fields, isrefreshdata: ForceRefresh);
            if (seq != query_seq)
            {
                return;
            }
            var item = new PositionInfoItem(rsp);
            if (item.IsBad)
            {
                return;
            }

            // This is cleared only after a usable reply, so a bad reply leaves the next query
            // still asking for refreshed data.
            ForceRefresh = false;

            // Loading also awaits, so the sequence check is repeated before the grid is written.
            await item.LoadPositionInfoData(intrade_fields);
            if (seq != query_seq)
            {
                return;
            }

            (grid as IGridQueryCountSettable).TotalRowCount = item.Total;
            (grid as IIntradeLocalDataSettable).LocalData = item.SecurityFieldsList;
            (grid as ILocalSecuritiesSettable).OnlySetSecurities(item.Securities);
        }
    }
}
