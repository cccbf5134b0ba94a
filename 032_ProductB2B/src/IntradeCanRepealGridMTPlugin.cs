/*
 * Shows the account's cancellable orders in the base grid and cancels an order when its row is
 * double-clicked. Start, visible-row and scroll events all call GridQueryFeed. It asks only for
 * the total count when no rows are visible, and otherwise fetches one page of entries.
 * SuppleIntradeFields makes sure each page carries the columns the cancel command reads. Stop does
 * nothing.
 */
using Weldalio.Core;
using Weldalio.Plugin.Interface;
using Weldalio.Plugins;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
namespace Product.B2B
{
    internal class IntradeCanRepealGridMTPlugin : IntradeBaseGridMTPlugin<IntradePositionGridMTOptions, PositionGridMTGeneralSettings, PositionGridMTSecureSettings>
    {
        #region 菜单Id，查询定位快捷菜单
        /// <summary>
        /// Used by the base class's details button as the target of the menu jump.
        /// </summary>
        public override string TradeMenuId { get { return "163"; } }
        #endregion

        #region 推送的Key值
        /// <summary>
        /// Pushes whose reply type is one of these keys start a requery through DoSubscribe.
        /// </summary>
        protected override string[] SubscribeShareKeys => new[] { "dxcl", "cjts", "wtsuccess", "wtupdate" };
        #endregion

        public IntradeCanRepealGridMTPlugin(PluginDirectorBase director)
            : base(director)
        {
            // Runs after the base constructor, so the first query started there ran before the
            // name, board type and double-click handler were set.
            CreateIntradeCanRepealGrid(Director.FriendlyName);
        }

        #region Grid
        private Widget CreateIntradeCanRepealGrid(string grid_name)
        {
            var grid = GridWidget;
            grid.Name = grid_name;
            (grid as IBoardTypeSettable).SetBoardType(GridIdentity.CreateGridIdentity(GridBoardTypes.KEHUXXIADAN, string.Empty));
            (grid as IBlockSettable).block = Weldalio.DataModel.Business.Blocks.local_securities;
            (grid as IFunctionSettable).weldalio_func = weldalio_function.trade_repeal; //双击撤销,h,需要自己设置
            // Double-clicking a row sends a cancel command for the selected order.
            InitGridClickEventDelegate();
            return grid;
        }

        private void InitGridClickEventDelegate()
        {
            (GridWidget as IIntradeGridMouseEvents).GridMouseDoubleClickDelegate += RepealGridItem;
        }

        private void RepealGridItem(object sender, MouseButtonEventArgs e)
        {
            // With nothing selected, a double-click does nothing.
            var grid_items = (GridWidget as IIntradeGridMouseEvents).GetSeletedLocalItems();
            if (grid_items == null || grid_items.Count == 0)
            {
                return;
            }
            // Only the first selected row is cancelled, even if several are selected.
            var grid_item = grid_items.First();
            Security security = grid_item.Key;
            Dictionary<Field, object> data = grid_item.Value;
            XiaDanTradeData trade_repeal_data = new XiaDanTradeData()
            {
                code = security
            };
            try
            {
                object contract_num;
                // The contract number is optional; when it is absent, htbh is left unset.
                if (data.TryGetValue(IntradeFields.ContractNum, out contract_num))
                {
                    trade_repeal_data.htbh = contract_num.ToString();
                }
                // The remaining fields are indexed directly, so a missing column throws and is
                // caught below. SuppleIntradeFields adds these columns to every page request for
                // that reason.
                trade_repeal_data.wtsl = data[IntradeFields.EntrustCount].ToString().TryParseAsDouble();
                trade_repeal_data.cjsl = data[IntradeFields.DealCount].ToString().TryParseAsDouble();
                trade_repeal_data.price = data[IntradeFields.EntrustPrice].ToString().TryParseAsDouble();
                string security_name = data[IntradeFields.SecurityName].ToString();
                trade_repeal_data.order_direct = data[IntradeFields.OperationName].ToString();
                // The status follows the filled quantity. For example, an order for 1000 with 0
                // filled gets status 1, and one with 300 filled gets status 2.
                if (trade_repeal_data.cjsl == 0)
                {
                    trade_repeal_data.order_status = 1; //已报
                }
                else
                {
                    trade_repeal_data.order_status = 2; //已报，部成
                }
                // The whole single-item list goes out in one command together with the security
                // and its name.
                trade_commands.instance.SendTradeRepealCommand(security, new List<XiaDanTradeData> { trade_repeal_data }, security_name);
            }
            catch (Exception ex)
            {
                // Any failure while reading fields or sending the command is logged, and no cancel
                // is sent.
                Weldalio.Core.Protocols.Logger.Error("RepealGridItem Error " + ex.ToString(), true);
            }
        }
        #endregion

        #region 回调事件
        protected override void GridVScrollChangedEvent(int position, int total_size)
        {
            // Scrolling queries from the new top position; total_size is not used.
            GridQueryFeed(position);
        }

        /// <summary>
        /// Nothing is kept running between queries, so there is nothing to stop.
        /// </summary>
        protected override void GridStopDataFeedEvent()
        { }

        protected override void GridStartDataFeedEvent()
        {
            GridQueryFeed();
        }

        /// <summary>
        /// Checked after every await. For example, if calls 3 and 4 overlap, call 3 resumes to find
        /// query_seq at 4 and leaves the widget alone.
        /// </summary>
        private int query_seq;

        /// <summary>
        /// async void, so exceptions from the awaited requests are not observed by callers.
        /// Overlapping calls can finish out of order; replies to all but the latest call are ignored.
        /// </summary>
        private async void GridQueryFeed(int begin = -1)
        {
            // Incremented before any early return, so even a call that stops here makes older
            // calls in flight stale.
            int seq = ++query_seq;
            var widget = GridWidget;
            // Login is checked before activation, so logging out empties the grid even while it is
            // hidden or locked.
            if (!Model.IsLogin)
            {
                (widget as IGridQueryCountSettable).TotalRowCount = 0;
                (widget as IIntradeLocalDataSettable).LocalData = null;
                (widget as ILocalSecuritiesSettable).OnlySetSecurities(null);
                return;
            }
            // An inactive grid keeps the rows it already shows.
            if (!IsActivation)
            {
                return;
            }
            // Falls back to the widget's full field list when it gives no specific request fields.
            var request_fields = (widget as IIntradeRequestFields).RequestFields;
            if (request_fields == null || !request_fields.Any())
            {
                request_fields = (widget as IFieldsSettable).fields;
            }
            List<IntradeField> intrade_fields = IntradeField.GetIntradeFields(request_fields, IntradeFields.HqMarketCode);
            // A negative begin means the caller gave no position, so the query starts at the first
            // visible row.
            if (begin < 0)
            {
                begin = (widget as IGridQueryCountSettable).VisibleRowBegin;
            }
            var page_size = (widget as IGridQueryCountSettable).VisibleRowCount;
            // With no visible rows, only the total count is fetched so the grid can size itself,
            // and no entries are loaded.
            if (page_size <= 0)
            {
                var count_response = await IntradeProtocol.Current.RequestEntrustCountAsync(Model.Account, EntrustType.ONLY_CAN_REPEAL);
                if (seq != query_seq)
                {
                    return;
                }
                var position_info = new PositionInfoItem(count_response);
                // A bad count reply leaves the current total unchanged.
                if (!position_info.IsBad)
                {
                    (widget as IGridQueryCountSettable).TotalRowCount = position_info.Total;
                }
                return;
            }
            // Adds the cancel command's columns to the same list that is sent in the request and
            // later used by Calc.
            SuppleIntradeFields(intrade_fields);
            // Requests the half-open range from begin to begin plus page size. For example, begin
            // 20 and page size 15 request 20 to 35.
            var response = await IntradeProtocol.Current.RequestEntrustInfoAsync(Model.Account, EntrustType.ONLY_CAN_REPEAL, begin, begin + page_size, intrade_fields, "getiteminfo", ForceRefresh);
            if (seq != query_seq)
            {
                return;
            }
            var position_item = new PositionInfoItem(response);
            if (position_item.IsBad)
            {
                return;
            }
            // Cleared only after a good reply, so a failed request keeps asking for fresh data
            // next time.
            ForceRefresh = false;
            // The load is awaited, so a newer call may start meanwhile; the check below drops this
            // result if so.
            await position_item.LoadPositionInfoData(intrade_fields);
            if (seq != query_seq)
            {
                return;
            }
            // The total, row data and securities are all set from the same reply, so the grid
            // shows one consistent page.
            position_item.Calc(intrade_fields, null);
            (widget as IGridQueryCountSettable).TotalRowCount = position_item.Total;
            (widget as IIntradeLocalDataSettable).LocalData = position_item.SecurityFieldsList;
            (widget as ILocalSecuritiesSettable).OnlySetSecurities(position_item.Securities);
        }
        #endregion
        /// <summary>
        /// Changes the list in place, appending only the required fields it lacks, so calling it
        /// again adds no duplicates.
        /// </summary>
        private void SuppleIntradeFields(List<IntradeField> intrade_fields)
        {
            var necessary_fields = new List<IntradeField>();
            necessary_fields.Add(IntradeFields.ContractNum); //合同编号
            necessary_fields.Add(IntradeFields.EntrustCount); //委托数量
            necessary_fields.Add(IntradeFields.DealCount); //成交数量
            necessary_fields.Add(IntradeFields.EntrustPrice); //委托价格
            necessary_fields.Add(IntradeFields.OperationName); //委托方向;  
            necessary_fields.Add(IntradeFields.SecurityName);
            foreach (var necessary_field in necessary_fields)
            {
                if (!intrade_fields.Contains(necessary_field))
                {
                    intrade_fields.Add(necessary_field);
                }
            }
        }
    }
}
