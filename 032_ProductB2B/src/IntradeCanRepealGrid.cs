/*
 * Shows the account's orders that can still be cancelled and sends a cancel command when a row is
 * double-clicked. Each start, scroll, visible-row change or matching push calls GridQueryFeed.
 * That method requests only the rows in the widget's visible window, loads and locally calculates
 * the returned fields, and hands the rows to the widget. The double-click handler reads the first
 * selected row's fields, which SuppleIntradeFields makes sure were requested.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Linq;
using Weldalio.Core.Protocols;
using Weldalio.Core;

namespace Product.B2B
{
    #region Intrade Can Repeal Grid

    internal class IntradeCanRepealGrid : IntradeBaseGrid
    {
        public override string TradeMenuId
        {
            get { return "163"; }
        }

        /// <summary>
        /// A new array on each read; DoSubscribe matches pushed reply types against these.
        /// </summary>
        protected override string[] SubscribeShareKeys
        {
            get { return new string[] { "dxcl", "cjts", "wtsuccess", "wtupdate" }; }
        }

        public IntradeCanRepealGrid(string grid_name)
        {
            CreateIntradeCanRepealGrid(grid_name);
        }

        /// <summary>
        /// Runs after the base constructor, so the block and function set here replace the board
        /// function assigned there.
        /// </summary>
        private Widget CreateIntradeCanRepealGrid(string grid_name)
        {
            Widget gridWidget = GridWidget;
            //微件初始化
            gridWidget.Name = grid_name;
            (gridWidget as IBoardTypeSettable).SetBoardType(GridIdentity.CreateGridIdentity(GridBoardTypes.intradeCanRepealGrid1));
            (gridWidget as IBlockSettable).block = Blocks.local_securities;
            (gridWidget as IFunctionSettable).weldalio_func = weldalio_function.gridlist_local;

            InitGridClickEventDelegate();

            return gridWidget;
        }

        private void InitGridClickEventDelegate()
        {
            (GridWidget as IIntradeGridMouseEvents).GridMouseDoubleClickDelegate += RepealGridItem;
        }

        /// <summary>
        /// Only the first selected row is cancelled. The contract number is optional, but a missing
        /// entrust count, deal count, price, name or operation field throws and is caught below, so
        /// no command is sent.
        /// </summary>
        private void RepealGridItem(object sender, MouseButtonEventArgs e)
        {
            List<KeyValuePair<Security, Dictionary<Field, object>>> listKV = (GridWidget as IIntradeGridMouseEvents).GetSeletedLocalItems();
            if (listKV == null || listKV.Count == 0)
            {
                return;
            }

            var kv = listKV.First();
            var code = kv.Key;
            var _m = kv.Value;
            XiaDanTradeData data = new XiaDanTradeData
            {
                code = code
            };
            try
            {
                if (_m.TryGetValue(IntradeFields.ContractNum, out var field_obj))
                {
                    data.htbh = field_obj.ToString();
                }
                data.wtsl = _m[IntradeFields.EntrustCount].ToString().TryParseAsDouble();
                data.cjsl = _m[IntradeFields.DealCount].ToString().TryParseAsDouble();
                data.price = _m[IntradeFields.EntrustPrice].ToString().TryParseAsDouble();
                var name = _m[IntradeFields.SecurityName].ToString();
                data.order_direct = _m[IntradeFields.OperationName].ToString();
                // For example, a deal count parsing to 0 gives order_status 1, and any other value
                // gives 2.
                if (data.cjsl == 0)
                {
                    data.order_status = 1;
                }
                else
                {
                    data.order_status = 2;
                }

                trade_commands.instance.SendTradeRepealCommand(code, new List<XiaDanTradeData> { data }, name);
            }
            catch (Exception ex)
            {
                Logger.Error("RepealGridItem Error " + ex.ToString(), true);
            }
        }

        protected override void GridVScrollChangedEvent(int position, int total_size)
        {
            GridQueryFeed(position);
        }

        /// <summary>
        /// Nothing to stop, so a refresh from the base class simply re-runs the query.
        /// </summary>
        protected override void GridStopDataFeedEvent()
        {
        }

        protected override void GridStartDataFeedEvent()
        {
            GridQueryFeed();
        }

        /// <summary>
        /// A negative begin means the query uses the widget's current first visible row; scroll
        /// events pass their position instead.
        /// </summary>
        private async void GridQueryFeed(int begin = -1)
        {
            var widget = GridWidget;
            // When logged out, the grid is emptied even if it is not active.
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

            // Prefers the widget's request fields and falls back to its displayed fields;
            // HqMarketCode is passed along to GetIntradeFields.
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
            // With no visible rows, only the total is fetched, so the widget still learns how many
            // rows exist.
            if (count <= 0)
            {
                var position_item_count = new PositionInfoItem(await IntradeProtocol.Current.RequestEntrustCountAsync(LoginAccount, EntrustType.ONLY_CAN_REPEAL));
                if (!position_item_count.IsBad)
                {
                    (widget as IGridQueryCountSettable).TotalRowCount = position_item_count.Total;
                }
                return;
            }

            // Adds the fields RepealGridItem reads to the same list, so they are requested even
            // when not displayed.
            SuppleIntradeFields(intrade_fields);

            // Requests the window from begin to begin + count; for example, begin 20 with 15
            // visible rows sends 20 and 35.
            data_response = await IntradeProtocol.Current.RequestEntrustInfoAsync(LoginAccount, EntrustType.ONLY_CAN_REPEAL, begin, begin + count, intrade_fields, "getiteminfo", ForceRefresh);
            var position_item = new PositionInfoItem(data_response: data_response);
            if (position_item.IsBad)
            {
                return;
            }

            // Cleared only after a usable response, so a failed forced request is forced again
            // next time.
            ForceRefresh = false;
            await position_item.LoadPositionInfoData(intrade_fields);
            position_item.Calc(intrade_fields);

            (widget as IGridQueryCountSettable).TotalRowCount = position_item.Total;
            (widget as IIntradeLocalDataSettable).LocalData = position_item.SecurityFieldsList;
            (widget as ILocalSecuritiesSettable).OnlySetSecurities(position_item.Securities);
        }

        /// <summary>
        /// Appends each missing field in the listed order and skips ones already present, so no
        /// field is requested twice.
        /// </summary>
        private void SuppleIntradeFields(List<IntradeField> intrade_fields)
        {
            var local_fields = new List<IntradeField>
            {
                IntradeFields.ContractNum,
                IntradeFields.EntrustCount,
                IntradeFields.DealCount,
                IntradeFields.EntrustPrice,
                IntradeFields.OperationName,
                IntradeFields.SecurityName,
            };

            foreach (var field in local_fields)
            {
                if (!intrade_fields.Contains(field))
                {
                    intrade_fields.Add(field);
                }
            }
        }
    }

    #endregion Intrade Can Repeal Grid
}
