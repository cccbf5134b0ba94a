using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Widgets.TradeDetails;
using Xunit;

namespace Weldalio.Tests.Plugins
{
    /// <summary>
    /// The trade-details plug-in's data path: the last screenful of trades, the push after it, a page of earlier
    /// trades when the board is scrolled past its top (the trade cache as the plug-in feeds and reads it).
    /// </summary>
    public class TransactionDetailsBoardDataTests
    {
        private static readonly Security Stock = new Security("USHA600000");
        private static readonly DateTime Open = new DateTime(2026, 12, 15, 9, 30, 0);

        private static TransactionDetailReplyData Reply(Security security, params (int second, double price, int buy)[] trades)
        {
            var items = trades.Select(t => new TransactionDetailReplyItem(Open.AddSeconds(t.second), new Dictionary<QuoteField, FieldValue>
            {
                { QuoteFields.latest, new FieldValue(t.price) },
                { QuoteFields.transaction_volume, new FieldValue(100d) },
                { QuoteFields.volclass, new FieldValue(5) },
                { QuoteFields.QZXCJL, new FieldValue(t.buy) },
                { QuoteFields.QZXCCBHL, new FieldValue(0) },
                { QuoteFields.date_time, new FieldValue((long)t.second) },
            })).ToList();
            return new TransactionDetailReplyData(items) { code = security };
        }

        [Fact]
        public void BoardShowsLastTradesThenPushesThenEarlierPage()
        {
            var cache = new TradeDetailCache { security = Stock };
            var updates = new List<(int count, int scroll)>();
            int pushed = 0;
            cache.UpdateUIChanged = (count, scroll) => updates.Add((count, scroll));
            cache.UpdateUIPushChanged = count => pushed += count;

            cache.on_cache_reply(Reply(Stock, (10, 9.8, 1), (11, 9.9, 1), (12, 10.0, 2)), -3, 0, 0);
            cache.on_cache_push(Reply(Stock, (13, 10.1, 2)));
            cache.on_cache_push(Reply(new Security("USZA000001"), (14, 20.0, 3)));

            var last = cache.on_get_last_data(2);
            Assert.Equal(new[] { 10.0, 10.1 }, last.valuelist.Select(v => v.Item2.LastPrice));
            Assert.Equal(2, last.CacheIndex);
            Assert.Equal(new[] { 2, 2 }, last.valuelist.Select(v => v.Item2.BuyOrder));
            Assert.Equal(1, pushed);

            cache.OnCacheReplyFullData(Reply(Stock, (5, 9.6, 7), (6, 9.7, 7)), 1);
            Assert.Equal(new[] { (3, 0), (2, 1) }, updates);
            Assert.Equal(6, cache.Count);
            Assert.Equal(new[] { 9.6, 9.7, 9.8 }, cache.OnGetByPos(0, 2).valuelist.Select(v => v.Item2.LastPrice));
        }

        [Fact]
        public void TradesByTimeAtTheNewestTradeIncludeIt()
        {
            var cache = new TradeDetailCache { security = Stock };
            cache.on_cache_reply(Reply(Stock, (10, 9.8, 1), (11, 9.9, 1), (12, 10.0, 2)), -3, 0, 0);

            Assert.Equal(new[] { 9.9, 10.0 }, cache.OnGetByTime(Open.AddSeconds(12), 2).valuelist.Select(v => v.Item2.LastPrice));
        }
    }
}
