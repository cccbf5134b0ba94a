using System;
using System.Collections.Generic;
using GalvoLin;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk.OptionStrategy;
using Weldalio.Widgets;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// 108's option widgets: the calculator's strategy value from its legs (OptionCalculateCtl), the
    /// strategy trend's time labels (OptionStrategyXAxisScheme).
    /// </summary>
    public class OptionWidgetsTests
    {
        [Fact]
        public void CalculatorCombinesLegsByTheirSideAndANaNLegGivesNoValue()
        {
            // A bull call spread: buy the lower strike, sell the higher, as the calculator values it.
            var legs = new List<OptionStrategySelectModel>
            {
                new OptionStrategySelectModel(new Security("USHA600001"), new Security("USHA510050"), 2.5, true, false) { OptLatest = 0.08 },
                new OptionStrategySelectModel(new Security("USHA600002"), new Security("USHA510050"), 2.4, true, true) { OptLatest = 0.15 },
            };
            var operates = OptionStrategySecurityHelper.GetAdapteOperates(legs, new List<string> { "1", "-1", "1" });
            Assert.Equal(new[] { "-1", "1" }, operates);

            var latest = OptionStrategySecurityHelper.GetGroupSecurityFieldValue(QuoteFields.latest, new List<object> { legs[0].OptLatest, legs[1].OptLatest }, operates, null);
            Assert.Equal(0.07, (double)latest, 6);
            var theory = OptionStrategySecurityHelper.GetGroupSecurityFieldValue(QuoteFields.theory_price, new List<object> { double.NaN, 0.1 }, operates, null);
            Assert.True(double.IsNaN((double)theory));
        }

        [Fact]
        public void TrendAxisShowsTimesOnOneDayAndDatesOverSeveral()
        {
            var day = new DateTime(2024, 6, 20);
            var scheme = new OptionStrategyXAxisScheme(null) { TradeDateTimeList = { day } };
            Assert.Equal("10:30", scheme.GetTextFull(new Value<DateTime>(day.AddHours(10.5))));

            scheme.TradeDateTimeList.Add(day.AddDays(1));
            Assert.Equal("15:00", scheme.GetTextFull(new Value<DateTime>(day.AddHours(15))));
            Assert.Equal("06/20", scheme.GetTextFull(new Value<DateTime>(day.AddHours(10.5))));
            Assert.Equal("06/21", scheme.GetTextFull(new Value<DateTime>(day.AddDays(1).AddHours(15))));
            Assert.Equal("3", scheme.GetTextFull(new Value<double>(3)));
        }
    }
}
