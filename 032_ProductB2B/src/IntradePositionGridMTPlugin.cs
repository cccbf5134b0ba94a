/*
 * Shows the account's positions in a trade-module grid and keeps the locally calculated
 * CalcProfitLoss field current. GridQueryFeed fetches the visible page of positions and asks the
 * data center once for the latest price of each distinct security. It then calculates the local
 * fields and subscribes to price pushes. on_realtime_pushed merges each push into the grid's local
 * rows and recalculates them on the UI thread. push_jobs holds the current subscriptions; they are
 * replaced on each full query and stopped when the feed stops. A double-click on a selected row
 * broadcasts a sell-direction message.
 */
using System;
using System.Linq;
using System.Windows.Input;

namespace Product.B2B
{
    using Weldalio.Core;
    using Weldalio.Plugin.Interface;
    using Weldalio.Plugins;
    using Weldalio.Sdk;
    using Weldalio.Sdk.ModuleModel;
    using System.Collections.Generic;
    using Core = Weldalio.Core;

    internal class IntradePositionGridMTPlugin : IntradeBaseGridMTPlugin<IntradePositionGridMTOptions, PositionGridMTGeneralSettings, PositionGridMTSecureSettings>
    {
        /// <summary>
        /// Only the latest price is requested and subscribed. The one-off request, the subscription
        /// and the push parser all read this same list.
        /// </summary>
        private readonly List<QuoteField> QuoteFieldsList = new List<QuoteField>() { QuoteFields.latest };
        /// <summary>
        /// Stopped and cleared before each new subscription and again when the feed stops.
        /// </summary>
        private List<Core.Protocols.DataPushJob> push_jobs = new List<Core.Protocols.DataPushJob>();

        /// <summary>
        /// Builds the grid once. CreateIntradePositionGrid also attaches the double-click handler,
        /// so calling it again would attach a second one.
        /// </summary>
        public IntradePositionGridMTPlugin(PluginDirectorBase director) : base(director, "") => CreateIntradePositionGrid(base.Director.FriendlyName);

        public override string TradeMenuId => "165";

        protected override string[] SubscribeShareKeys => new[] { "dxcl", "wtsuccess", "ccupdate" };

        // 在计算前增加本地计算字段
        protected override Core.Field[] LocalCalcFields => new Core.Field[] { IntradeFields.CalcProfitLoss };

        private void CreateIntradePositionGrid(string grid_name)
        {
            Widget widget = this.GridWidget;
            (widget as IBoardTypeSettable).SetBoardType(GridIdentity.CreateGridIdentity(GridBoardTypes.intrade_position));
            (widget as IBlockSettable).block = Weldalio.DataModel.Business.Blocks.local_securities;
            widget.Name = grid_name;
            (widget as IFunctionSettable).weldalio_func = weldalio_function.guill;

            this.InitGridClickEventDelegate();
        }

        private void InitGridClickEventDelegate() //初始化鼠标事件代理
        {
            (GridWidget as IIntradeGridMouseEvents).GridMouseDoubleClickDelegate += ChangeTradeDirection;

        }

        /// <summary>
        /// Ignores double-clicks when nothing is selected. Otherwise it sends, through CastMessage,
        /// a VeldaFenDirectionArgs from this plugin with Sale and no condition. The selected rows
        /// are not put in the message.
        /// </summary>
        private void ChangeTradeDirection(object sender, MouseButtonEventArgs e)
        {
            var seletedItems = (GridWidget as IIntradeGridMouseEvents).GetSeletedLocalItems();
            if (seletedItems == null || seletedItems.Count == 0)
            {
                return;
            }
            var chageSellDirectionArgs = new VeldaFenDirectionArgs(this)
            {
                TradeDirection = TradeDirection.Sale
            };

            CastMessage(chageSellDirectionArgs);
        }

        protected override void GridVScrollChangedEvent(int position, int total_size) => GridQueryFeed(position);

        /// <summary>
        /// Stops the current push jobs and empties the list, so the next query starts with none.
        /// </summary>
        protected override void GridStopDataFeedEvent()
        {
            this.push_jobs?.Stop();
            this.push_jobs.Clear();
        }

        protected override void GridStartDataFeedEvent() => GridQueryFeed();

        /// <summary>
        /// Incremented on each query; every await below is followed by a check against this value.
        /// </summary>
        private int query_seq;

        /// <summary>
        /// 如果用户进入交易模块，该插件可以请求服务器的数据。begin 可用来做滚动更新，传 -1 则表示获取当前可视区域第一个靠前的数据。
        /// 我们持仓统计这里涉及到行情推送和部分本地计算。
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

            // When inactive, returns before any request and leaves the existing subscriptions in
            // place.
            if (this.IsActivation == false)
            {
                return;
            }

            var request_fields = (grid as IIntradeRequestFields).RequestFields;
            if (null == request_fields || false == request_fields.Any())
            {
                request_fields = (grid as IFieldsSettable).fields;
            }
            /// 只有开启下面这行，才会从服务器拉取该字段，这样 GeneratePlistData() 获取本地数据就可以获取该字段。
            var intrade_fields = IntradeField.GetIntradeFields(request_fields, IntradeFields.HqMarketCode);

            /// 如果是滚动的话。这个数据从滚动事件 GridVScrollChangedEvent() 中获取。
            if (begin < 0) begin = (grid as IGridQueryCountSettable).VisibleRowBegin;
            var size = (grid as IGridQueryCountSettable).VisibleRowCount;

            // With no visible rows, only the total count is requested, and the subscriptions are
            // not changed on this path.
            if (size <= 0)
            {
                var count_rsp = await IntradeProtocol.Current.RequestPositionCountAsync(this.Model.Account);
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

            // Asks for rows from begin to begin + size. For example, begin 40 with 20 visible rows
            // sends 40 and 60. ForceRefresh is passed as the refresh flag.
            var rsp = await IntradeProtocol.Current.RequestPositionInfoAsync(this.Model.Account, begin, begin + size, intrade_fields, isrefreshdata: ForceRefresh);
            if (seq != query_seq)
            {
                return;
            }
            var position_info_item = new PositionInfoItem(rsp);
            if (position_info_item.IsBad)
            {
                return;
            }

            // Reset only after a good reply, so a bad reply keeps the next request in refresh
            // mode.
            ForceRefresh = false;

            await position_info_item.LoadPositionInfoData(intrade_fields);
            if (seq != query_seq)
            {
                return;
            }
            // These page securities drive both the subscription set and the securities set on the
            // grid.
            var securities = position_info_item.Securities;

            // 先退订持仓统计推送（确保退订成功）
            this.push_jobs?.Stop();
            this.push_jobs.Clear();

            //添加本地计算字段订阅（QuoteFieldsList）行情
            if (securities.Any())
            {
                // Duplicates are removed, so a security that appears on two rows is requested and
                // subscribed only once.
                var distinct_securities = securities.Distinct();
                var get_results = await NewProtocol.DataCenter.RequestRealtimeV2(distinct_securities, QuoteFieldsList);
                // Wraps the one-off price reply so Calc can fill the local fields, CalcProfitLoss
                // included, before the grid gets the rows.
                var rsp_v2 = new RealtimeReplyData(get_results, QuoteFieldsList);
                position_info_item.Calc(intrade_fields, rsp_v2.data);
                get_results.Reset();    // must reset again.
                // Checked after Calc and the reset, so a superseded query neither subscribes nor
                // writes to the grid.
                if (seq != query_seq)
                {
                    return;
                }

                var pushJobs = NewProtocol.DataCenter.SubscribeRealtimeV2(distinct_securities, QuoteFieldsList);
                // Each job reports to on_realtime_pushed. Storing the jobs in push_jobs lets the
                // next query or GridStopDataFeedEvent stop them.
                foreach (var job in pushJobs) job.Pushed += this.on_realtime_pushed;
                this.push_jobs.AddRange(pushJobs);
            }

            (grid as IGridQueryCountSettable).TotalRowCount = position_info_item.Total;
            (grid as IIntradeLocalDataSettable).LocalData = position_info_item.SecurityFieldsList;
            (grid as ILocalSecuritiesSettable).OnlySetSecurities(securities);
        }

        /// <summary>
        /// Runs for each pushed batch. It reads the grid's current local rows and parses the push
        /// with the same QuoteFieldsList. Then, on the dispatcher, it merges the pushed fields into
        /// each row's dictionary, recalculates the row, and hands the whole list back to the grid.
        /// </summary>
        private void on_realtime_pushed(Core.Protocols.DataPushJob push_job, Core.Protocols.DataResponse rsp_v2)
        {
            Widget widget = GridWidget;

            List<KeyValuePair<Core.Security, Dictionary<Core.Field, object>>> local_data = (widget as IIntradeLocalDataSettable).LocalData;
            if (local_data == null || !local_data.Any())
            {/// 订阅需要订阅列表里面的全部证券，所以这里要做个检查。
                return;
            }

            var request_fields = (widget as IIntradeRequestFields).RequestFields;
            if (null == request_fields || false == request_fields.Any())
            {
                request_fields = (widget as IFieldsSettable).fields;
            }
            // Unlike GridQueryFeed, this does not add HqMarketCode to the field set used for
            // recalculation.
            var intrade_fields = IntradeField.GetIntradeFields(request_fields);
            var replydata = new Weldalio.Api.Quotes.GenericSubscribePushData(rsp_v2 as Core.Protocols.DataResponseV2, this.QuoteFieldsList);

            // Row updates are queued on the WPF dispatcher at ApplicationIdle priority, so the
            // grid changes on the UI thread after higher-priority work.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                foreach (var pair in local_data)
                {
                    Core.Security security = pair.Key;
                    Dictionary<Core.Field, object> localFieldsData = pair.Value;

                    Dictionary<Core.Field, object> subscribe_data_field_list = replydata.find_data_by_security(security);
                    IntradeUtility.MergeFieldDictionary(localFieldsData, subscribe_data_field_list);    // 合并了推送来的数据字段

                    // Recalculation comes after the merge, so computed fields use the newly pushed
                    // price.
                    IntradeUtility.Calculate(intrade_fields, security, localFieldsData);
                }
                (widget as IIntradeLocalDataSettable).LocalDataDoSubScribeReply(local_data);
            }));
        }
    }

}
