using System;
using System.Collections.Generic;
using System.IO;
using Weldalio.Core;
using Weldalio.Sdk.DataToChart;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// Which grid header fields open a chart (the header menu's chart item) and the chart each gets: the fields
    /// that modules\grid_config\datatochart.xml lists under a header type, with that type's period and refresh.
    /// </summary>
    // The config is read once, by whichever test makes it first, from the file this class writes: these tests run
    // alone, so no other test's XML reading runs beside that first read.
    [CollectionDefinition("DataToChartConfig", DisableParallelization = true)]
    public class DataToChartConfigCollection { }

    [Collection("DataToChartConfig")]
    public class DataToChartConfigTests
    {
        static DataToChartConfigTests()
        {
            // Read once, when the config is first made, from where the program reads it.
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"modules\grid_config\datatochart.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path,
                "<weldalio><header_config><type>real_double</type><field_id>1968584</field_id><field_id>3252</field_id></header_config>" +
                "<header_config><type>day_double</type><field_id>10</field_id></header_config></weldalio>");
        }

        [Fact]
        public void ListedFieldsOpenAChartWithTheirHeaderTypesSettings()
        {
            var config = DataToChartConfig.Instance;

            Assert.True(config.IsSupportChartByField(QuoteFields.turnover_rate));
            Assert.False(config.IsSupportChartByField(QuoteFields.ZHANGDIFU_20D));
            Assert.False(config.IsSupportChartByField(QuoteFields.amplitude));
            Assert.Null(config.GetWebChartItem(QuoteFields.amplitude));

            var chart = config.GetWebChartItem(QuoteFields.turnover_rate);
            Assert.Equal(("1968584", "hq", "NOW", "DECIMAL", 30, "%"), (chart.ID, chart.Type, chart.Period, chart.ValueType, chart.UpdateTime, chart.Unit));
            Assert.Same(chart, config.GetWebChartItem(QuoteFields.turnover_rate));

            var daily = config.GetWebChartItem(QuoteField.FromID(10));
            Assert.Equal(("TRADE_DAILY", 86400, null), (daily.Period, daily.UpdateTime, daily.Unit));
            Assert.Equal("hq_1968584,hq_10,", config.GetParamsByFieldIds(new List<Field> { QuoteFields.turnover_rate, QuoteField.FromID(10) }));
        }
    }
}
