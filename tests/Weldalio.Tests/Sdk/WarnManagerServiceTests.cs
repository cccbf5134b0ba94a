using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Interface.Rpc;
using Weldalio.Sdk.StockWarn.App;
using Weldalio.Sdk.StockWarn.App.Monitor;
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.Sdk.StockWarn.Core.Conditions;
using Weldalio.Sdk.StockWarn.Core.Engine;
using Weldalio.Sdk.StockWarn.Core.Model;
using Weldalio.Sdk.Warn;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>The alert service as the chart lines and dialogs call it, over the built warn module.</summary>
    public class WarnManagerServiceTests
    {
        private sealed class Store : IWarnStore
        {
            public List<WarnRule> Saved = new List<WarnRule>();
            public LocalWarnData Loaded = new LocalWarnData();
            public Task<LocalWarnData> LoadAsync() => Task.FromResult(Loaded);
            public Task SaveRulesAsync(IReadOnlyList<WarnRule> localRules) { Saved = localRules.ToList(); return Task.CompletedTask; }
            public Task SaveEventsAsync(IReadOnlyList<WarnMessageItem> localEvents, int defaultTriggerMode) => Task.CompletedTask;
            public Task SaveReadStatusAsync(IReadOnlyList<WarnMessageItem> allMessages) => Task.CompletedTask;
        }

        private sealed class Feed : IQuoteFeed
        {
            public event Action Reset { add { } remove { } }
            public Task<IReadOnlyList<QuoteTick>> QueryAsync(FeedKind kind, IReadOnlyCollection<Security> securities, IReadOnlyCollection<Field> fields)
                => Task.FromResult<IReadOnlyList<QuoteTick>>(new List<QuoteTick>());
            public IDisposable Subscribe(FeedKind kind, IReadOnlyCollection<Security> securities, IReadOnlyCollection<Field> fields, Action<QuoteTick> onTick)
                => new System.IO.MemoryStream();
        }

        private sealed class Clock : IClock
        {
            public DateTime Now => new DateTime(2026, 1, 5, 10, 0, 0);
            public long UnixSeconds => 0;
        }

        private sealed class Ui : IUiDispatcher
        {
            public void Post(Action action) => action();
            public bool CheckAccess() => true;
        }

        private static WarnService Module(Store store)
        {
            var clock = new Clock();
            var monitor = new WarnMonitor(new Feed(), ConditionRegistry.WithBuiltins(), new TriggerPolicy(clock), clock, e => { });
            return new WarnService(store, null, monitor, new Ui(), clock, null, null);
        }

        [Fact]
        public async Task AnAlertIsAddedAsALocalRuleAndSwitchedOffByItsStatus()
        {
            var store = new Store();
            WarnService warn = Module(store);
            var service = new WarnManagerService(() => warn, () => null);
            var alert = new WarnDataModel
            {
                security = new Security("USHA600000"),
                templates = "a",
                value = "10.5",
                WarnModedic = new Dictionary<WarnMode, bool>
                {
                    { WarnMode.MessageTip, true }, { WarnMode.Voice, false }, { WarnMode.Phone, true }, { WarnMode.Always, false },
                },
            };

            Assert.False((await service.AddNewWarn(alert.ToDto(), ImageType.Able)).IsError);
            WarnRule rule = Assert.Single(store.Saved);
            Assert.Equal("a", rule.Conditions[0].Key);
            Assert.Equal("10.5", rule.Conditions[0].Value);
            Assert.Equal(5, rule.TriggerMode);
            Assert.True(rule.Enabled);

            // the same alert with its status turned off only switches the rule off
            alert.WarnId = rule.Id.Value;
            alert.WarnStatus = WarnStatus.Close;
            Assert.False((await service.UpdateWarnData(alert.ToDto())).IsError);
            Assert.False(Assert.Single(store.Saved).Enabled);
            Assert.Equal(rule.Id, store.Saved[0].Id);

            alert.WarnId = "gone";
            Assert.True((await service.UpdateWarnData(alert.ToDto())).IsError);
        }
    
        [Fact]
        public async Task TodaysLocalResultsAreListedNewestFirstAndUnread()
        {
            var store = new Store();
            store.Loaded.Events = new List<WarnMessageItem>
            {
                new WarnMessageItem { Security = new Security("USHA600000"), Code = "600000", Name = "PF", MarketCode = "USHA", TouchTime = "2026/01/05 09:30:00", ResultValue = "10.5" },
                new WarnMessageItem { Security = new Security("USHA600000"), Code = "600000", Name = "PF", MarketCode = "USHA", TouchTime = "2026/01/05 09:45:00", ResultValue = "10.6" },
                new WarnMessageItem { Security = new Security("USHA600000"), Code = "600000", TouchTime = "2026/01/04 09:45:00" },
            };
            WarnService warn = Module(store);
            await warn.StartAsync();
            var service = new WarnManagerService(() => warn, () => null);

            List<ResultDataDto> results = service.GetWarnResultDataList(WarnType.Local);
            Assert.Equal(new[] { "10.6", "10.5" }, results.Select(r => r.ResultValue));
            Assert.All(results, r => Assert.True(r.UnReaded));
            Assert.Equal("600000 PF", results[0].ReusltName);
            Assert.Empty(service.GetWarnResultDataList(WarnType.Cloud));
        }
    }
}
