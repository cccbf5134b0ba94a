using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Sdk.StockWarn.App.Monitor;
using Weldalio.Sdk.StockWarn.Core.Conditions;
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.Sdk.StockWarn.Core.Engine;
using Weldalio.Sdk.StockWarn.Core.Model;
using Xunit;
using ImageType = Weldalio.Sdk.Warn.ImageType;

namespace Weldalio.Tests.Sdk
{
    public class StockWarnTests
    {
        private sealed class TestClock : IClock
        {
            public DateTime Now { get; set; } = new DateTime(2024, 3, 1, 10, 0, 0);

            public long UnixSeconds { get; set; } = 100;
        }

        private static readonly WarnRuleId Rule = new WarnRuleId(WarnSource.Local, "1");

        [Fact]
        public void RepeatedTriggersWithinTheIntervalAreDebouncedPerCondition()
        {
            var clock = new TestClock();
            var policy = new TriggerPolicy(clock);

            Assert.True(policy.TryMark(Rule, "price_above"));
            clock.UnixSeconds = 105;
            Assert.False(policy.TryMark(Rule, "price_above"));
            Assert.True(policy.TryMark(Rule, "day_rise"));
            clock.UnixSeconds = 106;
            Assert.True(policy.TryMark(Rule, "price_above"));

            // the same rule number from the cloud is another rule
            Assert.True(policy.TryMark(new WarnRuleId(WarnSource.Remote, "1"), "price_above"));

            policy.Forget(Rule);
            Assert.True(policy.TryMark(Rule, "price_above"));
            policy.Retain(Array.Empty<WarnRuleId>());
            Assert.True(policy.TryMark(Rule, "day_rise"));
        }

        [Fact]
        public void AuctionSilenceBlocksFrom915To929WithoutRecordingTheTrigger()
        {
            var clock = new TestClock { Now = new DateTime(2024, 3, 1, 9, 20, 0) };
            var policy = new TriggerPolicy(clock) { AuctionSilenceEnabled = true };

            Assert.False(policy.TryMark(Rule, "price_above"));
            clock.Now = new DateTime(2024, 3, 1, 9, 29, 59);
            Assert.False(policy.TryMark(Rule, "price_above"));
            clock.Now = new DateTime(2024, 3, 1, 9, 30, 0);
            Assert.True(policy.TryMark(Rule, "price_above"));

            policy.AuctionSilenceEnabled = false;
            clock.Now = new DateTime(2024, 3, 1, 9, 20, 0);
            clock.UnixSeconds = 200;
            Assert.True(policy.TryMark(Rule, "price_above"));
        }

        [Fact]
        public void BellFollowsUnreadMessagesThenArmedRules()
        {
            Security pufa = Security.FromString("USHA600000");
            Security other = Security.FromString("USZA000001");
            var rules = new List<WarnRule>
            {
                new WarnRule { Id = Rule, Security = pufa, Enabled = false },
            };
            var messages = new List<WarnMessageItem>();

            Assert.Equal(BellPhase.Disabled, BellStateCalculator.Compute(rules, messages, pufa).Phase);
            Assert.Equal(BellPhase.None, BellStateCalculator.Compute(rules, messages, other).Phase);
            Assert.Equal(BellPhase.Disabled, BellStateCalculator.Compute(rules, messages, Security.BadSecurity).Phase);

            rules[0].Enabled = true;
            Assert.Equal(BellPhase.Enabled, BellStateCalculator.Compute(rules, messages, pufa).Phase);
            Assert.Equal(BellPhase.Enabled, BellStateCalculator.Compute(rules, messages, null).Phase);

            messages.Add(new WarnMessageItem { Security = other, IsRead = false });
            Assert.Equal(BellPhase.Enabled, BellStateCalculator.Compute(rules, messages, pufa).Phase);
            BellState flashing = BellStateCalculator.Compute(rules, messages, other);
            Assert.True(flashing.HasFlashing);
            Assert.Equal(ImageType.Flashing, flashing.ToLegacyImageType());
            Assert.Equal(BellPhase.Flashing, BellStateCalculator.Compute(rules, messages, Security.BadSecurity).Phase);
        }
            private sealed class TestFeed : IQuoteFeed
        {
            public Action<QuoteTick> OnTick;
            public List<Field> Fields = new List<Field>();

            public event Action Reset { add { } remove { } }

            public Task<IReadOnlyList<QuoteTick>> QueryAsync(FeedKind kind, IReadOnlyCollection<Security> securities, IReadOnlyCollection<Field> fields)
                => Task.FromResult<IReadOnlyList<QuoteTick>>(new List<QuoteTick>());

            public IDisposable Subscribe(FeedKind kind, IReadOnlyCollection<Security> securities, IReadOnlyCollection<Field> fields, Action<QuoteTick> onTick)
            {
                OnTick = onTick;
                Fields.AddRange(fields);
                return new System.IO.MemoryStream();
            }
        }

        [Fact]
        public void MonitorFiresEachMetConditionOnceThroughTheRegistryAndPolicy()
        {
            Security pufa = Security.FromString("USHA600000");
            var feed = new TestFeed();
            var clock = new TestClock();
            var events = new List<WarnEvent>();
            var monitor = new WarnMonitor(feed, ConditionRegistry.WithBuiltins(), new TriggerPolicy(clock), clock, events.Add);
            var rule = new WarnRule
            {
                Id = Rule,
                Security = pufa,
                Conditions = new List<WarnRuleCondition> { new WarnRuleCondition("a", "10.5"), new WarnRuleCondition("d", "2"), new WarnRuleCondition("zz", "1") },
            };
            monitor.UpdateRulesAsync(new List<WarnRule> { rule }).Wait();
            Assert.Contains(QuoteFields.latest, feed.Fields);
            Assert.Contains(QuoteFields.rise_percentage, feed.Fields);

            // below the price, and a rise: nothing fires
            feed.OnTick(new QuoteTick(pufa, new Dictionary<Field, object> { { QuoteFields.latest, 10.4 }, { QuoteFields.rise_percentage, 1.0 } }));
            Assert.Empty(events);

            // a push with the price only keeps the last change; the inclusive threshold fires
            feed.OnTick(new QuoteTick(pufa, new Dictionary<Field, object> { { QuoteFields.latest, 10.5 } }));
            Assert.Equal("a", Assert.Single(events).ConditionKey);
            Assert.Equal(10.5, events[0].TriggeredPrice);

            // a fall of 2.5% fires "d" with the latest price as the price
            feed.OnTick(new QuoteTick(pufa, new Dictionary<Field, object> { { QuoteFields.latest, 9.75 }, { QuoteFields.rise_percentage, -2.5 } }));
            Assert.Equal(new[] { "a", "d" }, events.Select(e => e.ConditionKey));
            Assert.Equal(9.75, events[1].TriggeredPrice);

            // within the interval the met price condition stays quiet
            feed.OnTick(new QuoteTick(pufa, new Dictionary<Field, object> { { QuoteFields.latest, 10.6 } }));
            Assert.Equal(2, events.Count);

            // a disabled rule never fires, though its quote is kept
            clock.UnixSeconds = 200;
            rule.Enabled = false;
            feed.OnTick(new QuoteTick(pufa, new Dictionary<Field, object> { { QuoteFields.latest, 11.0 } }));
            Assert.Equal(2, events.Count);
            Assert.Equal("11.01", monitor.LocalDefaultValue(pufa, "a", 2));
            Assert.Equal("2.51", monitor.LocalDefaultValue(pufa, "d", 2));
        }
        [Fact]
        public void OfflineServiceGivesTheDefaultValueInTheMarketsPrecision()
        {
            Security pufa = Security.FromString("USHA600000");
            var feed = new TestFeed();
            var clock = new TestClock();
            var monitor = new WarnMonitor(feed, ConditionRegistry.WithBuiltins(), new TriggerPolicy(clock), clock, e => { });
            monitor.UpdateRulesAsync(new List<WarnRule> { new WarnRule { Id = Rule, Security = pufa, Conditions = new List<WarnRuleCondition> { new WarnRuleCondition("a", "12") } } }).Wait();
            feed.OnTick(new QuoteTick(pufa, new Dictionary<Field, object> { { QuoteFields.latest, 11.0 } }));
            var service = new Weldalio.Sdk.StockWarn.App.WarnService(null, null, monitor, null, clock, null, null);

            string value = service.GetConditionDefaultValueAsync(pufa, "a").Result;

            Assert.Equal(monitor.LocalDefaultValue(pufa, "a", (int)pufa.Market.Info.DecimalDigits), value);
            Assert.NotEqual(monitor.LocalDefaultValue(pufa, "a", (int)pufa.Market.Info.DecimalDigits + 1), value);
        }
    }
}
