using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Flight.Base;
using Flight.TradeCore.Ctp;
using Flight.TradeCore.Simulation;
using Xunit;

namespace Weldalio.Tests.Trading
{
    /// <summary>
    /// The simulated trade core. Its counter refuses the software licence, so the start stops
    /// there; behind that check, the rows a counter sends are handed to the adapter's response
    /// handler (OnRsp) as the native library delivers them, and the results are read where the
    /// adapter's requests take them (its ResponseWaitFor) or from its events.
    /// </summary>
    public class SimTradeCoreTests : IDisposable
    {
        private readonly SimTradeAdapter2 _core = new SimTradeAdapter2
        {
            AdapterCfg = new TradeAdapterCfg { Address = "tcp://127.0.0.1:0", BrokerAccount = "800001", Password = "pwd" },
        };

        public void Dispose()
        {
            _core.Dispose();
        }

        private void Rsp(int func, string row, int request = 1, bool isLast = true, int code = 0, string msg = "")
        {
            typeof(SimTradeAdapter2).GetMethod("OnRsp", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(_core, new object[] { func, code, msg, row, request, isLast });
        }

        private ResultInfo<T> Reply<T>(int request = 1)
        {
            var waitFor = (ResponseWaitFor)typeof(SimTradeAdapter2).GetField("_waitFor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_core);
            return waitFor.WaitFor<T>(request.ToString(), 1000);
        }

        /// <summary>A counter row: 'name':'value' pairs in single quotes.</summary>
        private static string Row(string fields) => "{" + fields.Replace('\'', '"') + "}";

        private static string B64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

        private static string OrderRow(string status, string submit, string message = "", string exchange = "SHFE", string instrument = "rb2601") =>
            Row($"'exchange_id':'{exchange}','instrument_id':'{instrument}','comb_offset_flag':'OffsetFlagType_Open','direction':'ActionType_BUY'," +
                $"'order_status':'{status}','order_submit_status':'{submit}','status_msg':'{B64(message)}','limit_price':'3200','volume_total_original':'2'," +
                $"'volume_traded':'0','insert_time':'2025-06-03 09:01:02','order_sys_id':'77','message':'{message}'");

        private static string PositionRow(string exchange, string instrument, string side, int position, int today, int longFrozen, int shortFrozen) =>
            Row($"'exchange_id':'{exchange}','instrument_id':'{instrument}','posi_direction':'{side}','position':'{position}','long_frozen':'{longFrozen}'," +
                $"'short_frozen':'{shortFrozen}','today_position':'{today}','use_margin':'6400','position_profit':'-20','open_cost':'3200','position_cost':'3190'");

        [Fact]
        public void Start_stops_at_the_refused_software_licence()
        {
            string connected = null;
            _core.OnConnected += address => connected = address;

            var start = _core.Init();

            Assert.Equal(-1, start.ErrorNo);
            Assert.Contains("软件许可", start.ErrorMsg);
            Assert.Equal("tcp://127.0.0.1:0", connected);
            Assert.Equal("网络连接失败", _core.GetAssestInfo().ErrorMsg);
        }

        [Fact]
        public void Order_and_fill_rows_reach_the_listeners()
        {
            var orders = new List<OrderInfo>();
            var trades = new List<TradeInfo>();
            _core.OnOrderChanged += orders.Add;
            _core.OnTradeChanged += trades.Add;

            Rsp(34, OrderRow("OrderStatusType_PROCESSING", "3", exchange: "CZCE", instrument: "SR2601"));
            Rsp(34, OrderRow("OrderStatusType_ALL_CANCELLED", "4", "资金不足"));
            Rsp(34, OrderRow("OrderStatusType_ALL_TRADED", "3"));
            Rsp(34, OrderRow("OrderStatusType_ALL_CANCELLED", "1"));
            Rsp(35, Row("'exchange_id':'SHFE','instrument_id':'rb2601','offset_flag':'OffsetFlagType_CloseToday','direction':'ActionType_SELL'," +
                        "'price':'3205.5','volume':'2','trade_time':'2025-06-03 09:01:03','close_profit':'110','commission':'1.28','order_sys_id':'77','trade_id':'78'"));

            Assert.Equal(4, orders.Count);
            Assert.Equal(OrderStatus.Submitted, orders[0].Status);
            Assert.Equal("SR601", orders[0].Symbol);
            Assert.Equal(new DateTime(2025, 6, 3, 9, 1, 2), orders[0].OrderTime);
            Assert.Equal(OrderStatus.Error, orders[1].Status);
            Assert.Equal("资金不足", orders[1].Note);
            Assert.Equal((OrderStatus.Filled, OrderStatus.Canceled), (orders[2].Status, orders[3].Status));
            var trade = Assert.Single(trades);
            Assert.Equal((OrderSide.Short, Offset.CloseToday, 3205.5, 2), (trade.OrderSide, trade.Offset, trade.Price, trade.Volume));
            Assert.Equal((110d, 1.28, "77", "78"), (trade.CloseProfit, trade.Fee, trade.OrderID, trade.ConfirmID));
        }

        [Fact]
        public void Position_rows_make_the_position_book()
        {
            Rsp(23, PositionRow("SHFE", "rb2601", "PosiDirectionType_Long", 5, 3, 1, 4), isLast: false);
            Rsp(23, PositionRow("SHFE", "rb2601", "PosiDirectionType_Short", 0, 0, 0, 0), isLast: false);
            Rsp(23, PositionRow("DCE", "m2601", "PosiDirectionType_Short", 6, 2, 5, 0));
            Rsp(23, "", request: 2, code: 9999);

            var book = Reply<List<PositionInfo>>().Data;
            var empty = Reply<List<PositionInfo>>(2);

            Assert.Equal(2, book.Count);
            var rb = book[0];
            Assert.Equal((PosSide.Long, 5, 4, 0), (rb.PosSide, rb.Position, rb.Frozen, rb.TodayEnablePosition));
            Assert.Equal((6400d, -20d, 3200d, 3190d), (rb.Margin, rb.DropIncome, rb.OpenAvgPrice, rb.HoldAvgPrice));
            var m = book[1];
            Assert.Equal((PosSide.Short, 6, 5, 1), (m.PosSide, m.Position, m.Frozen, m.TodayEnablePosition));
            Assert.False(empty.IsError);
            Assert.Null(empty.Data);
        }

        [Fact]
        public void Fund_and_contract_rows_give_margin_and_ratios()
        {
            Rsp(20, Row("'available':'93593.6','withdraw_quota':'93593.6','close_profit':'0','commission':'6.4','frozen_commission':'0','balance':'99993.6'," +
                        "'position_profit':'0','curr_margin':'6400','frozen_margin':'0','deposit':'100000','withdraw':'0','pre_balance':'0'"));
            Rsp(27, Row($"'exchange_id':'CZCE','instrument_id':'SR2601','instrument_name':'{B64("白糖601")}','long_margin_ratio':'0.09','short_margin_ratio':'0.07'," +
                        "'volume_multiple':'10','price_tick':'1','create_date':'2025-01-15','open_date':'20250116','expire_date':'20260115'," +
                        "'start_deliv_date':'20260116','end_deliv_date':'20260121'"), request: 2);

            var asset = Reply<AssetInfo>().Data;
            var contract = Assert.Single(Reply<List<ContractInfo>>(2).Data);

            Assert.Equal((6400d, 93593.6, 99993.6, 100000d), (asset.Margin, asset.Available, asset.CurrentBalance, asset.InBalance));
            Assert.Equal(("SR601", "白糖601", 0.09, 0.07, 10), (contract.Symbol, contract.ContractName, contract.LongMarginRatio, contract.ShortMarginRatio, contract.Lots));
            Assert.Equal(20250115, contract.CreateDate);
        }

        [Fact]
        public void Refusals_carry_the_counter_code_and_message()
        {
            Rsp(37, "", request: 1, code: 31, msg: "资金不足");
            Rsp(32, Row($"'error_id':'61','error_msg':'{B64("资金密码错误")}'"), request: 2);
            Rsp(33, Row("'error_id':'0','error_msg':''"), request: 3);
            Rsp(37, "", request: 4);

            var order = Reply<string>(1);
            Assert.Equal((31, "资金不足"), (order.ErrorNo, order.ErrorMsg));
            var transfer = Reply<object>(2);
            Assert.Equal((61, "资金密码错误"), (transfer.ErrorNo, transfer.ErrorMsg));
            Assert.False(Reply<object>(3).IsError);
            Assert.False(Reply<string>(4).IsError);
        }
    }
}
