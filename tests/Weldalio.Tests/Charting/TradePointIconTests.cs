using System.Collections.Generic;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The icon a K-line bar's buy/sell points get (CandlePack.Data asks TradePointManager for it): buys only,
    /// sells only, or both on one bar; orders that did not fill do not count.
    /// </summary>
    public class TradePointIconTests
    {
        private static TradePoint Fill(int operate, long amount) => new TradePoint { m_lOperate = operate, m_lAmount = amount, m_dPrice = 10 };

        [Fact]
        public void TheBarsFilledTradesChooseTheIconAndItsSide()
        {
            var manager = TradePointManager.instance;

            var buys = manager.GetKLineDrawingInfo(new List<TradePoint> { Fill(1, 100), Fill(2, 0) }, 10.5);
            Assert.Equal("DrawingGroup.B", buys.Drawing_up);
            Assert.True(buys.isShowUp);
            Assert.Equal(TradeOperateType.BuyOperate, buys.tradeOperateType);

            var sells = manager.GetKLineDrawingInfo(new List<TradePoint> { Fill(2, 300) }, 10.5);
            Assert.Equal("DrawingGroup.S", sells.Drawing_up);
            Assert.False(sells.isShowUp);

            var both = manager.GetKLineDrawingInfo(new List<TradePoint> { Fill(1, 100), Fill(2, 300) }, 10.5);
            Assert.Equal("DrawingGroup.T", both.Drawing_up);
            Assert.Equal(TradeOperateType.TOperate, both.tradeOperateType);
        }
    }
}
