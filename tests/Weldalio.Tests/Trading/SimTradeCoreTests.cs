using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Flight.Base;
using Flight.TradeCore.Simulation;
using Xunit;

namespace Weldalio.Tests.Trading
{
    /// <summary>
    /// The simulated trade core reached through the trader interface (ITradeAdapter), as a trading
    /// screen uses it: log in, move money in from the bank, send orders, read positions and funds.
    /// Each test opens its own account at the simulated counter.
    /// </summary>
    public class SimTradeCoreTests : IDisposable
    {
        private static int _accounts;
        private readonly SimTradeAdapter2 _core = new SimTradeAdapter2();
        private readonly ITradeAdapter _trader;
        private readonly ConcurrentQueue<OrderInfo> _orders = new ConcurrentQueue<OrderInfo>();
        private readonly ConcurrentQueue<TradeInfo> _trades = new ConcurrentQueue<TradeInfo>();
        private readonly ManualResetEventSlim _inited = new ManualResetEventSlim();

        public SimTradeCoreTests()
        {
            _trader = _core;
            _trader.AdapterCfg = new TradeAdapterCfg
            {
                Address = "tcp://127.0.0.1:0",
                BrokerAccount = "sim" + Interlocked.Increment(ref _accounts) + Guid.NewGuid().ToString("N").Substring(0, 6),
                Password = "pwd",
            };
            _trader.OnOrderChanged += _orders.Enqueue;
            _trader.OnTradeChanged += _trades.Enqueue;
            _trader.HasInited += ok => _inited.Set();
        }

        public void Dispose()
        {
            _trader.Dispose();
        }

        private void Login()
        {
            Assert.Equal(0, _trader.Init().ErrorNo);
            Assert.True(_inited.Wait(60000));
        }

        private BankBrokerTransferArg Transfer(double amount, string password = "pwd")
        {
            return new BankBrokerTransferArg { BankID = "1", FundPassword = password, BankPassword = "", TradeAmount = amount };
        }

        private SendOrderArg Order(OrderSide side, Offset offset, double price, int quantity)
        {
            return new SendOrderArg { Exchange = Exchange_F.SHFE, Symbol = "rb2601", OrderSide = side, Offset = offset, Price = price, Quantity = quantity };
        }

        [Fact]
        public void Order_is_filled_and_position_and_assets_follow()
        {
            Login();
            Assert.False(_trader.ReqBankToBroker(Transfer(100000)).IsError);

            var sent = _trader.SendOrder(Order(OrderSide.Buy, Offset.Open, 3210, 2));

            Assert.False(sent.IsError);
            var trade = Assert.Single(_trades);
            Assert.Equal(3200, trade.Price);
            Assert.Equal(2, trade.Volume);
            Assert.Equal(OrderSide.Buy, trade.OrderSide);
            var position = Assert.Single(_trader.GetPositionInfo().Data);
            Assert.Equal(PosSide.Long, position.PosSide);
            Assert.Equal(2, position.Position);
            Assert.Equal(3200, position.OpenAvgPrice, 6);
            var asset = _trader.GetAssestInfo().Data;
            Assert.Equal(6400, asset.Margin, 6);
            Assert.Equal(6.4, asset.Commission, 6);
            Assert.Equal(100000 - 6.4, asset.CurrentBalance, 6);
            Assert.Equal(100000 - 6.4 - 6400, asset.Available, 6);
            Assert.Equal(OrderStatus.FullyFilled, Assert.Single(_trader.GetOrderInfo().Data).Status);
        }

        [Fact]
        public void Closing_releases_margin_and_books_the_fees()
        {
            Login();
            _trader.ReqBankToBroker(Transfer(100000));
            _trader.SendOrder(Order(OrderSide.Buy, Offset.Open, 3200, 3));

            Assert.False(_trader.SendOrder(Order(OrderSide.Sell, Offset.Close, 3190, 3)).IsError);

            Assert.Null(_trader.GetPositionInfo().Data);
            var asset = _trader.GetAssestInfo().Data;
            Assert.Equal(0, asset.Margin, 6);
            Assert.Equal(100000 - 2 * 9.6, asset.CurrentBalance, 6);
            Assert.Equal(2, _trader.GetTradeInfo().Data.Count);
        }

        [Fact]
        public void Orders_beyond_funds_or_position_are_rejected()
        {
            Login();
            _trader.ReqBankToBroker(Transfer(1000));

            var open = _trader.SendOrder(Order(OrderSide.Buy, Offset.Open, 3200, 1));
            var close = _trader.SendOrder(Order(OrderSide.Sell, Offset.Close, 3200, 1));
            var unknown = _trader.SendOrder(new SendOrderArg { Exchange = Exchange_F.SHFE, Symbol = "xx2601", OrderSide = OrderSide.Buy, Offset = Offset.Open, Price = 1, Quantity = 1 });

            Assert.Equal("资金不足", open.ErrorMsg);
            Assert.Equal("平仓量超过持仓量", close.ErrorMsg);
            Assert.True(unknown.IsError);
            Assert.All(_orders, o => Assert.Equal(OrderStatus.InValid, o.Status));
            Assert.Equal("资金不足", _orders.First().Note);
            Assert.Empty(_trades);
            Assert.Equal(1000, _trader.GetAssestInfo().Data.Available, 6);
        }

        [Fact]
        public void Resting_order_freezes_funds_until_cancelled()
        {
            Login();
            _trader.ReqBankToBroker(Transfer(100000));

            Assert.False(_trader.SendOrder(Order(OrderSide.Buy, Offset.Open, 3100, 1)).IsError);
            var resting = Assert.Single(_orders);
            Assert.Equal(OrderStatus.Submitted, resting.Status);
            Assert.Equal(3100, _trader.GetAssestInfo().Data.FrozenMargin, 6);

            var cancel = new CancelOrderArg { Exchange = Exchange_F.SHFE, Symbol = "rb2601", OrderID = resting.OrderID };
            Assert.False(_trader.CancelOrder(cancel).IsError);
            Assert.True(_trader.CancelOrder(cancel).IsError);
            Assert.Equal(0, _trader.GetAssestInfo().Data.FrozenMargin, 6);
            Assert.Equal(OrderStatus.CanceledAll, Assert.Single(_trader.GetOrderInfo().Data).Status);
        }

        [Fact]
        public void Transfers_move_money_between_bank_and_futures_account()
        {
            Login();
            var bank = Assert.Single(_trader.GetContractBanks().Data);
            var balanceArg = new GetBankBalanceArg { BankID = bank.BankID, FundPassword = "pwd", BankPassword = "" };
            double bankBefore = _trader.GetBankBalance(balanceArg).Data;

            Assert.False(_trader.ReqBankToBroker(Transfer(5000)).IsError);
            Assert.False(_trader.ReqBrokerToBank(Transfer(2000)).IsError);
            var tooMuch = _trader.ReqBrokerToBank(Transfer(3001));
            var badPassword = _trader.ReqBankToBroker(Transfer(10, "wrong"));

            Assert.Equal("可取资金不足", tooMuch.ErrorMsg);
            Assert.Equal("资金密码错误", badPassword.ErrorMsg);
            Assert.Equal(bankBefore - 3000, _trader.GetBankBalance(balanceArg).Data, 6);
            var asset = _trader.GetAssestInfo().Data;
            Assert.Equal(5000, asset.InBalance, 6);
            Assert.Equal(2000, asset.OutBalance, 6);
            Assert.Equal(3000, asset.CurrentBalance, 6);
            var serial = _trader.GetTransferSerial(new GetTransferSerialArg { BankID = bank.BankID }).Data;
            Assert.Equal(new[] { TransferType.BankToFuture, TransferType.FutureToBank, TransferType.FutureToBank, TransferType.BankToFuture },
                serial.Select(t => t.TransferType).ToArray());
            Assert.Equal(new[] { EntrustStatus.Confirmed, EntrustStatus.Confirmed, EntrustStatus.Reject, EntrustStatus.Reject },
                serial.Select(t => t.EntrustStatus).ToArray());
        }

        [Fact]
        public void Login_with_a_wrong_password_asks_for_the_login_window_again()
        {
            Login();
            _trader.Dispose();
            var again = new SimTradeAdapter2
            {
                AdapterCfg = new TradeAdapterCfg { Address = "tcp://127.0.0.1:0", BrokerAccount = _trader.AdapterCfg.BrokerAccount, Password = "other" },
            };

            Assert.Equal(2, again.Init().ErrorNo);
            again.Dispose();
            Assert.Equal(-1, new SimTradeAdapter2 { AdapterCfg = new TradeAdapterCfg { Address = "", BrokerAccount = "x" } }.Init().ErrorNo);
        }

        [Fact]
        public void Contracts_list_czce_symbols_with_three_digits()
        {
            Login();

            var symbols = _trader.GetContractInfo(new GetContractArg()).Data.Select(c => c.Symbol).ToList();

            Assert.Contains("SR601", symbols);
            Assert.Contains("rb2601", symbols);
        }
    }
}
