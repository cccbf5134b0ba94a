using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Module.FiveHundredPrice;
using Weldalio.Core;
using Weldalio.Sdk.Quotes;
using Xunit;

namespace Weldalio.Tests.Modules
{
    /// <summary>
    /// 100's five-hundred-price cache fed through the old SDK's ranked-order reply and push
    /// (Level2OrderNReplyData/Level2OrderNPushData made from the quote API's 500-rank data).
    /// </summary>
    public class FiveHundredCachesTests
    {
        private static Dictionary<Field, FieldValue> Level(int volclass, double price, int volume)
        {
            return new Dictionary<Field, FieldValue>
            {
                [QuoteField.volclass] = new FieldValue(volclass),
                [QuoteField.latest] = new FieldValue(price),
                [QuoteField.transaction_volume] = new FieldValue(volume),
            };
        }

        // The API's push is made from a server response; the test sets its rows directly.
        private static Level2OrderNPushData Push(bool full, params Dictionary<Field, FieldValue>[] rows)
        {
            var api = (BidAsk500RankPushData)FormatterServices.GetUninitializedObject(typeof(BidAsk500RankPushData));
            typeof(BidAsk500RankPushData).GetProperty("data").SetValue(api, rows.ToList());
            api.is_full = full;
            return new Level2OrderNPushData(api);
        }

        [Fact]
        public void PushesMergeByPriceDropSmallLevelsAndKeepEachSideSorted()
        {
            var cache = new FiveHundredCaches();
            int replies = 0;
            cache.UpdateUIChanged += () => replies++;
            var reply = new BidAsk500RankReplyData(
                new List<Dictionary<Field, FieldValue>> { Level(1, 10.0, 120), Level(1, 10.2, 300) },
                new List<Dictionary<Field, FieldValue>> { Level(2, 10.6, 90) }, null);
            cache.OnCacheReply(null, new Level2OrderNReplyData(reply));
            Assert.Equal(1, replies);

            cache.OnCachePush(null, Push(false,
                Level(1, 10.0, 30),     // under 50: the cached level goes
                Level(1, 10.2, 80),     // the cached level takes the new volume
                Level(1, 10.4, 60),     // a new level
                Level(2, 10.5, 40),     // new but under 50: dropped
                Level(2, 10.3, 70)));

            Assert.Equal(new[] { 10.4, 10.2 }, cache.BuyData.Select(it => it[QuoteField.latest].ValueAs<double>()));
            Assert.Equal(80, cache.BuyData[1][QuoteField.transaction_volume].ValueAs<int>());
            Assert.Equal(new[] { 10.3, 10.6 }, cache.SellData.Select(it => it[QuoteField.latest].ValueAs<double>()));

            cache.OnCachePush(null, Push(true, Level(2, 11.0, 500)));
            Assert.Empty(cache.BuyData);
            Assert.Single(cache.SellData);
        }
    }
}
