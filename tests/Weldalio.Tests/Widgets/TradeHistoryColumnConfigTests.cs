using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Flight.Base;
using Jalsavan.Sdk;
using Weldalio.Widgets.FuturesTradeHistory;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    // Replaces the shared configuration store while it runs, as WebAppManagerTests does.
    [Collection("SignedInUser")]
    public class TradeHistoryColumnConfigTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "weldalio-tradehistory-" + Guid.NewGuid().ToString("N"));
        private readonly UserConfigStore saved = AppService.ConfigAccessor;

        public TradeHistoryColumnConfigTests()
        {
            AppService.ConfigAccessor = new UserConfigStore(dir);
        }

        public void Dispose()
        {
            AppService.ConfigAccessor = saved;
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void AMovedColumnTakesItsPlaceAndTheOrderIsKeptForTheNextSession()
        {
            TradeHistoryConfigManger.Instance.UpdateFieldSequence(new Dictionary<string, int>
            {
                { TradeHistoryConfigManger.PROPERTY, 1 },
                { TradeHistoryConfigManger.PRICE, 4 },
            });

            var next = new UserConfigStore(dir).GetProperty<TradeHistorySettingConfigModel, List<TradeHistoryGridHeadConfigModel>>(s => s.GridHeadConfigList);
            Assert.Equal(new[] { "时间", "开平", "现手", "增仓", "成交", "今日总手", "现量", "笔数" }, next.Select(m => m.Name));
            Assert.Equal(Enumerable.Range(0, 8), next.Select(m => m.Index));
        }
    }
}
