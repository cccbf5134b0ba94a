using Weldalio.Sdk.ModuleModel;
using Xunit;

namespace Weldalio.Tests.ModuleModel
{
    /// <summary>A large number shown in units, as the grids' bars and filters group it.</summary>
    public class DataUnitsTests
    {
        [Fact]
        public void ANumberIsGroupedByFourDigitsUnlessThreeAreAsked()
        {
            double value = 123456789;

            Assert.Equal(DataDigits.YI, value.GetValueNumberSegmentation(NumberSegmentation.FourSeg));
            Assert.Equal(DataDigits.Wan, 12345.0.GetValueNumberSegmentation(NumberSegmentation.NumberSegmentationNone));
            Assert.Equal(DataDigits.None, 9999.0.GetValueNumberSegmentation(NumberSegmentation.FourSeg));
            Assert.Equal(DataDigits.Million, value.GetValueNumberSegmentation(NumberSegmentation.ThreeDigit));
            Assert.Equal(1.23456789, value.GetValueByNumberSegmentation(DataDigits.YI), 10);
            Assert.Equal("m", NumberSegmentation.ThreeDigit.GetUintStringValue(DataDigits.Million));
        }
    }
}
