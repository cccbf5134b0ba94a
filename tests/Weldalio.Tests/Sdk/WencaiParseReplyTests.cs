using Weldalio.Core;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>The wencai header search turns the parse service's reply into the columns it offers.</summary>
    public class WencaiParseReplyTests
    {
        [Fact]
        public void EachParsedIndexBecomesAColumnNamedWithItsUnitAndDate()
        {
            const string reply = "{\"result\":{\"市盈率(pe)\":[{\"index_name\":\"pe\",\"show_name\":\"市盈率\",\"unit\":\"%\",\"timestamp\":\"20240101\",\"index\":\"1\",\"tracesource_flag\":\"true\"}],"
                + "\"收盘价\":[{\"index_name\":\"close\",\"show_name\":\"收盘价\",\"index\":\"x\"}]}}";
            var parsed = new WencaiNewParseExpressionReplyData(reply);

            Assert.Equal(2, parsed.data.Count);
            var pe = parsed.data[0];
            Assert.Equal(("市盈率(%)[20240101]", "市盈率(pe)", "pe", 1, true), (pe.DisplayName, pe.ui_text, pe.index_name, pe.index, pe.tracesource_flag));
            Assert.Equal(("收盘价", 0), (parsed.data[1].DisplayName, parsed.data[1].index));
            Assert.Empty(new WencaiNewParseExpressionReplyData("not json").data);
        }
    }
}
