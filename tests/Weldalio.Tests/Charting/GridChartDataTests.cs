using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Tests.Sdk;
using Weldalio.Widgets.DataToChart;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The data a grid's chart page gets for its quote fields (RequestChartData): one row a security, with the
    /// requested fields' values as text in the order of the field list the first row gives.
    /// </summary>
    [Collection("DataToChartConfig")]
    public class GridChartDataTests
    {
        static GridChartDataTests()
        {
            // The header config is read once; its test writes the file the program reads.
            RuntimeHelpers.RunClassConstructor(typeof(DataToChartConfigTests).TypeHandle);
        }

        [Fact]
        public void QuoteReplyBecomesOneRowASecurityWithTheRequestedFieldsAsText()
        {
            var pufa = new Security(Markets.ShanghaiStockA, "600000");
            var reply = new Dictionary<Security, Dictionary<Field, object>>
            {
                [pufa] = new Dictionary<Field, object>
                {
                    [QuoteFields.turnover_rate] = 1.5,
                    [QuoteFields.JLR_NEW] = "123.4|x",
                    [QuoteFields.amplitude] = double.NaN,
                    [QuoteFields.security_name] = "浦发银行",
                },
            };

            var data = new RequestChartData(null, null).ParseRequestQuoteRealtime(
                new List<Field> { QuoteFields.turnover_rate, QuoteFields.JLR_NEW, QuoteFields.amplitude }, reply);

            Assert.Equal(new[] { "1968584", QuoteFields.JLR_NEW.FieldID.ToString(), QuoteFields.amplitude.FieldID.ToString() },
                data.IDList.ConvertAll(id => id.ID));
            Assert.Equal("DECIMAL", data.IDList[0].ValueType);
            var row = Assert.Single(data.DataList);
            Assert.Equal(("600000", "浦发银行"), (row.Code, row.Name));
            Assert.Equal(new[] { "1.5", "123.4", "" }, row.Data);
        }
    }
}
