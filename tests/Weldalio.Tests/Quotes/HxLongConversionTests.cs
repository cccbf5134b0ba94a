using Weldalio.Core.Protocols;
using Xunit;

namespace Weldalio.Tests.Quotes
{
    public class HxLongConversionTests
    {
        [Fact]
        public void PushAndResponseMarksReadByTheirOwnRule()
        {
            double mark;
            Assert.True(HxLongConversion.AsPush.TryGetMark(0x80000000, out mark));
            Assert.True(double.IsNaN(mark));
            Assert.True(HxLongConversion.AsPush.TryGetMark(0xFFFFFFFF, out mark));
            Assert.Equal(double.MinValue, mark);
            Assert.True(HxLongConversion.AsResponse.TryGetMark(0xFFFFFFFF, out mark));
            Assert.True(double.IsNaN(mark));
            Assert.True(HxLongConversion.AsResponse.TryGetMark(0x80000000, out mark));
            Assert.True(double.IsNaN(mark));
            Assert.False(HxLongConversion.AsPush.TryGetMark(12345, out mark));
        }
    }
}
