using System.Globalization;
using Weldalio.Context;
using Xunit;
using static Weldalio.Tests.Context.ContextTestSupport;

namespace Weldalio.Tests.Context
{
    /// <summary>
    /// The display scheme's number converter (IDisplaySchemeManager.NumberConverter): the unit
    /// follows the magnitude and the culture, and digits are cut, never rounded.
    /// </summary>
    public class DisplaySchemeTests
    {
        private static readonly INumberConverter Converter = Instance<INumberConverter>("Weldalio.ContextImpl.NumberConverter");
        private static readonly CultureInfo Chinese = new CultureInfo("zh-CN");

        [Theory]
        [InlineData(9999d, "zh-CN", 1d, "")]
        [InlineData(-123456d, "zh-CN", 10000d, "万")]
        [InlineData(2.5e8, "zh-CN", 1e8, "亿")]
        [InlineData(3e12, "zh-TW", 1e12, "萬億")]
        [InlineData(1500d, "en-US", 1000d, "K")]
        [InlineData(7.2e9, "ja-JP", 1e9, "B")]
        public void UnitFollowsMagnitudeAndCulture(double value, string culture, double factor, string name)
        {
            NumberUnit unit = Converter.GetSuitedUnit(value, new CultureInfo(culture));

            Assert.Equal(factor, unit.Factor);
            Assert.Equal(name, unit.DisplayName);
            Assert.Equal(culture, unit.Culture.Name);
        }

        [Fact]
        public void RangeTakesTheUnitOfItsTop()
        {
            Assert.Equal("亿", Converter.GetSuitedUnit(5, 3e8, Chinese).DisplayName);
            Assert.Equal("12.3456万", Converter.ConvertToString(123456, Chinese));
        }

        [Fact]
        public void RangeWithALargerNegativeBottomTakesItsUnit()
        {
            Assert.Equal("亿", Converter.GetSuitedUnit(-3e8, 5, Chinese).DisplayName);
        }

        [Fact]
        public void DecimalPlacesKeepOrDropTrailingZeros()
        {
            NumberUnit wan = Converter.GetSuitedUnit(15000, Chinese);

            Assert.Equal("1.5万", Converter.ConvertToStringByDecimalPlace(15000, 2, true, wan));
            Assert.Equal("1.50万", Converter.ConvertToStringByDecimalPlace(15000, 2, false, wan));
        }

        [Fact]
        public void SignificantDigitsTruncateTowardZero()
        {
            NumberUnit one = Converter.GetSuitedUnit(1, Chinese);

            Assert.Equal("12300", Converter.ConvertToStringBySignificantDigits(12399, 3, false, one));
            Assert.Equal("-12300", Converter.ConvertToStringBySignificantDigits(-12399, 3, false, one));
            Assert.Equal("0.012", Converter.ConvertToStringBySignificantDigits(0.012345, 2, true, one));
            // 0.29 / 0.01 is 28.999999999999996 in binary
            Assert.Equal("0.29", Converter.ConvertToStringBySignificantDigits(0.29, 2, true, one));
            Assert.Equal("0", Converter.ConvertToStringBySignificantDigits(0, 3, true, one));
        }
    }
}
