using System;
using Weldalio.Sdk.BsHistory;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>The weekly refresh of the trade history: its ISO week and its daily attempts.</summary>
    public class BsWeeklyRefreshTests
    {
        [Fact]
        public void AWeekIsKeyedByItsIsoYearAndAttemptsStopAtThreePerDayUntilANewWeek()
        {
            Assert.Equal("2020-W53", BsWeeklyRefreshPolicy.GetWeekKey(new DateTime(2021, 1, 1)));
            Assert.Equal("2025-W01", BsWeeklyRefreshPolicy.GetWeekKey(new DateTime(2024, 12, 30)));

            var state = new BsWeeklyRefreshState();
            var now = new DateTime(2026, 12, 15, 10, 0, 0);
            for (int i = 0; i < BsWeeklyRefreshPolicy.MaxAttemptsPerDay; i++)
            {
                Assert.True(BsWeeklyRefreshPolicy.CanAttempt(now, true, true, true, false, state));
                BsWeeklyRefreshPolicy.RecordAttempt(state, now);
                Assert.False(BsWeeklyRefreshPolicy.CanAttempt(now.AddMinutes(29), true, true, true, false, state));
                now = now.AddMinutes(30);
            }
            Assert.False(BsWeeklyRefreshPolicy.CanAttempt(now, true, true, true, false, state));
            Assert.False(BsWeeklyRefreshPolicy.CanAttempt(now.AddDays(1), true, true, true, true, state));
            Assert.True(BsWeeklyRefreshPolicy.CanAttempt(now.AddDays(1), true, true, true, false, state));

            BsWeeklyRefreshPolicy.RecordResult(state, now, true, null);
            Assert.False(BsWeeklyRefreshPolicy.CanAttempt(now.AddDays(1), true, true, true, false, state));
            Assert.True(BsWeeklyRefreshPolicy.CanAttempt(now.AddDays(7), true, true, true, false, state));
        }
    }
}
