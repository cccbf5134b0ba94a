using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Weldalio.CompositeControl.WatchAssist;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.UI;
using Xunit;

namespace Weldalio.Tests.Controls
{
    /// <summary>The watch assistants' data engine: event records to watch items, their order, colours and markets.</summary>
    [Collection("SignedInUser")]
    public class WatchAssistDataManageTests
    {
        private static Dictionary<Field, object> Record(string fullCode, int unusualId, long stamp) => new Dictionary<Field, object>
        {
            { QuoteFields.full_code, fullCode }, { QuoteFields.unusual_type, unusualId }, { QuoteFields.time_stamp, stamp },
            { QuoteFields.transaction_amount, 12.5 }, { QuoteFields.transaction_count, 3 }, { QuoteFields.open_vol, 40 },
        };

        [Fact]
        public void EventRecordsBecomeWatchItemsOfTheirKindOldestFirst()
        {
            long stamp = (long)(new DateTime(2026, 12, 15, 1, 30, 0, DateTimeKind.Utc) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).Ticks / 10;
            var option = WatchAssistDataManage.CreateItem(Record("UCFXcu2501C80000", UnusualSubIDs.OptionBigBuy, stamp));
            Assert.Equal(WatchAssistKey.BigBuy, option.UnusualName);
            Assert.Equal(Markets.SHOption, option.Security.Market);
            Assert.Equal(new DateTime(2026, 12, 15, 1, 30, 0, DateTimeKind.Utc).ToLocalTime(), option.Time);
            Assert.Equal(12.5, option.TransactionAmount);
            Assert.Equal(3, option.TransactionCount);
            Assert.Equal(40, option.OpenVol);

            var futures = WatchAssistDataManage.CreateItem(Record("UCFSrb2501", UnusualSubIDs.LockTopFall, stamp - 1));
            Assert.Equal(WatchAssistKey.LockTopFall, futures.UnusualName);
            // A kind the server names that no alert shows, and a record without a code, are dropped.
            Assert.Null(WatchAssistDataManage.CreateItem(Record("UCFSrb2501", UnusualSubIDs.SuperBigBuyInitiative, stamp)));
            Assert.Null(WatchAssistDataManage.CreateItem(Record("--", UnusualSubIDs.BigBuy, stamp)));

            var engine = WatchAssistDataManage.GetInstance();
            var items = new List<WatchAssistItemDataModel> { option, futures };
            engine.SortDataList(items);
            Assert.Same(futures, items[0]);

            Assert.Equal(BrushKeys.DataRise, engine.GetBrush(option.UnusualName.ToString()));
            Assert.Equal(BrushKeys.DataFall, engine.GetBrush(futures.UnusualName.ToString()));
            Assert.Equal(BrushKeys.C1, engine.GetBrush("unknown"));

            Assert.Contains(Markets.SHOption, engine.GetMarkets(WatchRange.Option));
            Assert.DoesNotContain(Markets.ShangHaiFutures, engine.GetMarkets(WatchRange.Option));
            Assert.DoesNotContain(Markets.SHOption, engine.GetMarkets(WatchRange.Futures));
            Assert.Contains(Markets.ShangHaiFutures, engine.GetMarkets(WatchRange.All));
        }

        [Fact]
        public async Task ItemsPassTheFeedFilterByRangeKindAndCheckedExchange()
        {
            var previous = AppService.ConfigAccessor;
            var dir = Path.Combine(Path.GetTempPath(), "weldalio-watch-" + Guid.NewGuid().ToString("N"));
            AppService.ConfigAccessor = new UserConfigStore(dir);
            try
            {
                var engine = WatchAssistDataManage.GetInstance();
                await engine.InitSettingCache(); // nothing stored: each tree's defaults
                var option = WatchAssistDataManage.CreateItem(Record("UCFXcu2501C80000", UnusualSubIDs.OptionBigBuy, 2));
                var futures = WatchAssistDataManage.CreateItem(Record("UCFSrb2501", UnusualSubIDs.LockTopFall, 1));
                var optionTrend = WatchAssistDataManage.CreateItem(Record("UCFXcu2501C80000", UnusualSubIDs.LockTopRise, 3));

                Assert.True(engine.IsFeedFilterSetting(option, WatchRange.Option, true));    // its exchange is checked in the option tree
                Assert.True(engine.IsFeedFilterSetting(option, WatchRange.All, true));
                Assert.False(engine.IsFeedFilterSetting(option, WatchRange.Futures, false)); // an option item in the futures range
                Assert.True(engine.IsFeedFilterSetting(futures, WatchRange.Futures, false));
                Assert.False(engine.IsFeedFilterSetting(futures, WatchRange.Futures, true)); // its exchange is not checked in the futures tree
                Assert.False(engine.IsFeedFilterSetting(optionTrend, WatchRange.Option, false)); // a kind the option tree does not hold
            }
            finally
            {
                AppService.ConfigAccessor = previous;
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
            }
        }
    }
}
