using System;
using Weldalio.Core;
using Weldalio.DataVisualization.Component;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>The K-line count-down's rule (063 CountDown): the time left until the last bar, stamped with its close, closes.</summary>
    public class CountDownTests
    {
        [Fact]
        public void TheLastBarCountsDownToItsCloseWhileItIsOpen()
        {
            var close = new DateTime(2024, 3, 1, 10, 10, 0);
            Assert.Equal(TimeSpan.FromSeconds(150), CountDownTime.GetRemaining(close, Periods.five_min, close.AddSeconds(-150)));
            Assert.Equal("02:30", CountDownTime.FormatRemaining(TimeSpan.FromSeconds(150)));
            Assert.Equal("60:00", CountDownTime.FormatRemaining(TimeSpan.FromMinutes(60)));
            Assert.Equal("00:01", CountDownTime.FormatRemaining(TimeSpan.FromMilliseconds(200)));
            Assert.Equal(TimeSpan.FromSeconds(4), CountDownTime.GetRemaining(close, Periods.five_sec, close.AddSeconds(-4)));

            // closed (a break before the next bar), more than one bar ahead, or a period over a day: none
            Assert.Null(CountDownTime.GetRemaining(close, Periods.five_min, close.AddSeconds(1)));
            Assert.Null(CountDownTime.GetRemaining(close, Periods.five_min, close.AddMinutes(-6)));
            Assert.Null(CountDownTime.GetRemaining(close, Periods.day, close.AddSeconds(-1)));
            Assert.Equal(TimeSpan.FromMinutes(15), CountDownTime.GetBarLength(Periods.fifteen_min));
        }
    }
}
