using Weldalio.Sdk.ScriptParser;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    public class IndicatorErrorCodeParserTests
    {
        [Theory]
        [InlineData("1999", "[语法错误]")]
        [InlineData("2000", "[解析错误]")]
        [InlineData("5999", "[计算错误]")]
        [InlineData("6000", "[未定义]")]
        [InlineData("0", "[未定义]")]
        [InlineData("x12", "")]
        public void ErrorCodesAreTypedByTheirRange(string code, string type)
        {
            Assert.Equal(type, IndicatorErrorCodeParser.GetErrorType(code));
        }

        [Fact]
        public void AnUnknownCodeHasAnEmptyMessage()
        {
            Assert.Equal(string.Empty, IndicatorErrorCodeParser.GetErrorMsg("no-such-code"));
        }
    }
}
