using Weldalio.Core;
using Weldalio.Core.Extension;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// How the star-sky widget turns a coordinate menu entry into the field it requests: a quote
    /// field by its shown name (QuoteFieldExtension), a Wencai question by its text (Field.Query).
    /// </summary>
    public class StarSkyFieldLookupTests
    {
        [Fact]
        public void ShownNameFindsItsQuoteFieldAndUnknownNamesFindNone()
        {
            Assert.Equal(5u, QuoteFieldExtension.GetQuoteField("代码").FieldID);
            Assert.Null(QuoteFieldExtension.GetQuoteField("no such field name"));
            Assert.Null(QuoteFieldExtension.GetQuoteField(""));
        }

        [Fact]
        public void QuestionTextBecomesAWencaiField()
        {
            var field = Assert.IsType<IwencaiField>(Field.Query("近5日涨跌幅"));
            Assert.Equal("近5日涨跌幅", field.ui_text);
            Assert.Null(Field.Query(null));
        }
    }
}
