using System;
using System.Collections.Generic;
using Weldalio.Widgets;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// Page Up and Page Down in the history trend window: the day before or after among the chart's
    /// days, stopping at the first and last.
    /// </summary>
    public class NewHistoryTrendDatesTests
    {
        [Fact]
        public void Paging_steps_over_the_charts_days_and_stops_at_their_ends()
        {
            var days = new List<DateTime> { new DateTime(2024, 3, 4), new DateTime(2024, 3, 1), new DateTime(2024, 3, 5) };

            Assert.Equal(new DateTime(2024, 3, 1), NewHistoryTrendDates.Step(days, new DateTime(2024, 3, 4), -1));
            Assert.Equal(new DateTime(2024, 3, 5), NewHistoryTrendDates.Step(days, new DateTime(2024, 3, 4), 1));
            Assert.Equal(new DateTime(2024, 3, 1), NewHistoryTrendDates.Step(days, new DateTime(2024, 3, 1), -1));
            Assert.Equal(new DateTime(2024, 3, 5), NewHistoryTrendDates.Step(days, new DateTime(2024, 3, 5), 1));
            Assert.Equal(new DateTime(2024, 3, 2), NewHistoryTrendDates.Step(days, new DateTime(2024, 3, 2), 1));
        }
    }
}
