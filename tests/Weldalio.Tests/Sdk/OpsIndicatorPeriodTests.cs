using Weldalio.Core;
using Weldalio.Sdk.OpsIndicators;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// The optioncalc service's period ids for a chart's period (the implied-volatility chart asks before each
    /// request): the listed minute counts, and single days, weeks, months and years; and its indicators' fields.
    /// </summary>
    public class OpsIndicatorPeriodTests
    {
        [Fact]
        public void OnlyTheProtocolsPeriodsGetAnId()
        {
            Assert.True(PeriodEncoder.TryParsePeriodId(Periods.fifteen_min, out var minutes));
            Assert.Equal((PeriodType.Minute, 15), minutes);
            Assert.True(PeriodEncoder.TryParsePeriodId(new Period(0x3078, "120"), out var custom));
            Assert.Equal((PeriodType.Minute, 120), custom);
            Assert.True(PeriodEncoder.TryParsePeriodId(Periods.week, out var week));
            Assert.Equal((PeriodType.Week, 1), week);
            Assert.True(PeriodEncoder.TryParsePeriodId(Periods.day, out var day));
            Assert.Equal((PeriodType.Day, 1), day);

            Assert.False(PeriodEncoder.TryParsePeriodId(Periods.three_min, out _));
            Assert.False(PeriodEncoder.IsSupported(Periods.Day5));
            Assert.False(PeriodEncoder.IsSupported(Periods.five_sec));
            Assert.False(PeriodEncoder.IsSupported(Periods.trend));

            Assert.Equal(QuoteFields.real_lever_ratio, OpsIndicatorMapper.IndicatorToQuoteField[OpsIndicator.Rlvra]);
            Assert.Equal(OpsIndicator.Ivix, OpsIndicatorMapper.QuoteFieldToIndicator[QuoteFields.implied_volatility]);
        }
    }
}
