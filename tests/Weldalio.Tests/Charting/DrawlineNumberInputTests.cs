using Flight.Base;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The draw-line number box pads and limits the digits after the point by the price step's own
    /// decimals, and reads its text as a number only when the whole text is one.
    /// </summary>
    public class DrawlineNumberInputTests
    {
        [Fact]
        public void DecimalsAreCountedWithoutTrailingZerosOrBinaryNoise()
        {
            Assert.Equal(2, 0.01.GetDecimalNumber());
            Assert.Equal(1, 3.50.GetDecimalNumber());
            Assert.Equal(0, 3.0.GetDecimalNumber());
            Assert.Equal(1, (0.1 + 0.2).GetDecimalNumber());
            Assert.Equal(0, double.NaN.GetDecimalNumber());
        }

        [Fact]
        public void TextIsANumberOnlyWhenItAllParses()
        {
            Assert.True("12.5".ValidAsDouble(out var value));
            Assert.Equal(12.5, value);
            Assert.False("12.5x".ValidAsDouble(out _));
            Assert.False("".ValidAsDouble(out _));
        }
    }
}
