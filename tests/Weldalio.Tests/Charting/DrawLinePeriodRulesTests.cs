using System;
using Weldalio.DrawLineLib.Util;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The period rules the draw-line chart function projects a line's future bars with: a period id's
    /// multiple, the bars one trading day holds, and the next trading day.
    /// </summary>
    public class DrawLinePeriodRulesTests
    {
        [Fact]
        public void FutureBarsFollowThePeriodAndTheTradingDays()
        {
            // Multiples by family: 20485 is a 5-week period, a bare seconds id counts as 5 seconds, a bare day as 1.
            Assert.Equal(5, DrawLineCommon.GetPeriodRangeCount(20485));
            Assert.Equal(5, DrawLineCommon.GetPeriodRangeCount(12544));
            Assert.Equal(1, DrawLineCommon.GetPeriodRangeCount(16384));

            // A 240-minute session: 48 five-minute bars, 241 one-minute bars (the open's bar too),
            // 2880 five-second bars, none for day bars.
            Assert.Equal(48, DrawLineCommon.GetPeriodOneDayCandleCount(12293, 240));
            Assert.Equal(241, DrawLineCommon.GetPeriodOneDayCandleCount(12288, 240));
            Assert.Equal(2880, DrawLineCommon.GetPeriodOneDayCandleCount(12549, 240));
            Assert.Equal(0, DrawLineCommon.GetPeriodOneDayCandleCount(16384, 240));

            // Friday is followed by Monday.
            Assert.Equal(new DateTime(2024, 6, 10), DrawLineCommon.AddOneDay(new DateTime(2024, 6, 7)));
            Assert.Equal(new DateTime(2024, 6, 5), DrawLineCommon.AddOneDay(new DateTime(2024, 6, 4)));
        }
    }
}
