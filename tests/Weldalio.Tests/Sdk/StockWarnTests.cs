using System;
using System.Collections.Generic;
using Weldalio.Core;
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
    }
}
