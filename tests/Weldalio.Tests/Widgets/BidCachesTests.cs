using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Widgets;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The level-2 order store (BidCaches) fed the rows of an order reply, and the rules of the
    /// order rows (BidData) that the order lists and tracking panels show.
    /// </summary>
    public class BidCachesTests
    {
        private static Dictionary<Field, FieldValue> Row(long orderNumber, int volclass, double price, int shares, long time)
        {
            return new Dictionary<Field, FieldValue>
            {
                [QuoteFields.date_time] = new FieldValue(orderNumber),
                [QuoteFields.volclass] = new FieldValue(volclass),
                [QuoteFields.latest] = new FieldValue(price),
                [QuoteFields.transaction_volume] = new FieldValue(shares),
                [QuoteFields.trade_time] = new FieldValue(time),
            };
        }

        [Fact]
        public void Orders_at_one_price_merge_into_a_level_while_the_raw_list_keeps_each_order()
        {
            var security = new Security("USHA600000");
            int unit = (int)security.Market.Info.ShareCountPerUnit;
            var caches = new BidCaches { security = security };
            caches.InitAllData(new List<Dictionary<Field, FieldValue>>
            {
                Row(1, 1, 10.5, 3 * unit, 1700000000),
                Row(2, 1, 10.5, 2 * unit, 1700000001),
                Row(3, 2 | 0x0400, 10.6, 4 * unit, 1700000002),
            }, isPush: false, isRequestMore: false);

            Assert.Equal(5, caches.AllWeiTuoBuyDictionary[10.5].Volume);
            Assert.Equal(4, caches.AllWeiTuoSellDictionary[10.6].Volume);
            Assert.Equal(3, caches.OrderData.Count);
            BidData sell = caches.OrderData[2];
            Assert.False(sell.isBuy);
            Assert.True(sell.IsMarketPrice);
            Assert.Equal(10.6 * 4 * unit, sell.Money, 6);
            Assert.True(caches.OrderData[0].isBuy);

            // a request for more skips the order numbers already held
            caches.InitAllData(new List<Dictionary<Field, FieldValue>> { Row(2, 1, 10.5, unit, 1700000001) }, isPush: false, isRequestMore: true);
            Assert.Equal(3, caches.OrderData.Count);
        }

        [Fact]
        public async System.Threading.Tasks.Task The_entrust_detail_filter_keeps_orders_from_the_typed_lots_up()
        {
            // WeiTuoDetailWidget's filter box: the typed count is the lower bound, with no upper one (-1).
            var security = new Security("USHA600000");
            int unit = (int)security.Market.Info.ShareCountPerUnit;
            var caches = new BidCaches { security = security };
            caches.InitAllData(new List<Dictionary<Field, FieldValue>>
            {
                Row(1, 1, 10.5, 3 * unit, 1700000000),
                Row(2, 1, 10.5, 2 * unit, 1700000001),
                Row(3, 2, 10.6, 400 * unit, 1700000002),
            }, isPush: false, isRequestMore: false);
            int raised = 0;
            caches.UpdateWeiTuoChanged += e => raised++;

            await caches.UpdateConditionCache(3, -1, BidMode.FilterVolume);

            Assert.Equal(1, raised);
            Assert.Equal(new[] { 3, 400 }, caches.FilterOrderDataVolume.Select(d => d.Volume).OrderBy(v => v));
            Assert.Equal(3, caches.OrderData.Count);
        }

        [Fact]
        public async System.Threading.Tasks.Task A_money_filter_of_three_hundred_thousand_wan_keeps_no_smaller_order()
        {
            var security = new Security("USHA600000");
            int unit = (int)security.Market.Info.ShareCountPerUnit;
            var caches = new BidCaches { security = security };
            caches.InitAllData(new List<Dictionary<Field, FieldValue>>
            {
                Row(1, 1, 10.5, 3 * unit, 1700000000),
            }, isPush: false, isRequestMore: false);

            await caches.UpdateConditionCache(300000, -1, BidMode.FilterMoney);

            Assert.Empty(caches.FilterOrderDataMoney);
        }

        [Fact]
        public void Row_texts_follow_side_limits_and_amount_scale()
        {
            var buy = new BidData(10, 10.0) { Volclass = 1 };
            var sell = new BidData(10, 10.0) { Volclass = 2 };
            Assert.Equal("买入", BidData.GetOrderStr(buy, out string buyKey));
            Assert.Equal("卖出", BidData.GetOrderStr(sell, out string sellKey));
            Assert.NotEqual(buyKey, sellKey);
            Assert.Equal("撤卖", BidData.GetCheDanStr(sell, out _));

            // matched on arrival: a buy at the best ask or above, a sell at the best bid or below
            Assert.Equal("撮", BidData.GetCuoHeStr(buy, 9.9, 10.0));
            Assert.Equal("", BidData.GetCuoHeStr(buy, 9.9, 10.1));
            Assert.Equal("撮", BidData.GetCuoHeStr(sell, 10.0, 10.1));
            Assert.Equal("", BidData.GetCuoHeStr(sell, 0, 10.1));

            Assert.Equal("涨停", BidData.GetZDTStr(11.0, 11.0, 9.0));
            Assert.Equal("跌停", BidData.GetZDTStr(9.0, 11.0, 9.0));
            Assert.Equal("", BidData.GetZDTStr(10.0, 0, 0));

            Assert.Equal("9999.50", BidData.StringNumber(9999.5, 2));
            Assert.Equal("1.25万", BidData.StringNumber(12500, 2));
            Assert.Equal("3亿", BidData.StringNumber(3e8, 0));
            Assert.Equal("12.00元", BidData.StringNumber2(12, 2));

            Assert.Equal(120, BidData.String2Int("120"));
            Assert.Equal(120, BidData.String2Int("120.0"));
            Assert.Equal(0, BidData.String2Int("--"));
        }
    }
}
