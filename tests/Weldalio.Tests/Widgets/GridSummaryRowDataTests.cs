using System.Collections.Generic;
using System.Text.Json;
using Weldalio.Widgets.LineUp;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The grid header's summary row data (LineUp RequestSummaryData): a column's distribution is
    /// read before its peak values, and a peak-only condition asks the statistics service for no
    /// buckets.
    /// </summary>
    public class GridSummaryRowDataTests
    {
        [Fact]
        public void SummaryWinsOverPeakAndClearingPeaksKeepsSummaries()
        {
            var data = new RequestSummaryData();
            var peak = new ChartList { HeaderID = "7", MaxValue = 10, MinValue = -2 };
            var summary = new ChartList { HeaderID = "7", MaxValue = 9, MinValue = -1, BucketValues = new List<double> { 1, 2 } };
            data.HeaderPeakDataList[7] = peak;
            data.HeaderPeakDataList[8] = new ChartList { HeaderID = "8", MaxValue = 3, MinValue = 1 };
            data.HeaderSummaryDataList[7] = summary;

            Assert.True(data.TryGetChartData(7, out var chart));
            Assert.Same(summary, chart);
            Assert.True(data.TryGetPeakData(7, out var peakChart));
            Assert.Same(peak, peakChart);
            Assert.True(data.TryGetChartData(8, out var onlyPeak));
            Assert.Equal("8", onlyPeak.HeaderID);

            data.ClearPeakValueField();
            Assert.False(data.TryGetPeakData(7, out _));
            Assert.True(data.TryGetChartData(7, out chart));
            Assert.Same(summary, chart);
            Assert.False(data.TryGetChartData(8, out _));
        }

        [Fact]
        public void PeakOnlyConditionSendsNoBucketCount()
        {
            var request = new RequestDataModel
            {
                Domain = "abs_a",
                StockList = new List<string> { "17_600000" },
                ConditionList = new List<ConditionDataModel>
                {
                    new ConditionDataModel { HeaderID = "7", HeaderSource = 1 },
                    new ConditionDataModel { HeaderID = "8", HeaderSource = 1, BucketNum = 50 },
                },
            };

            using var json = JsonDocument.Parse(JsonSerializer.Serialize(request));
            var conditions = json.RootElement.GetProperty("condition_list");
            Assert.Equal(1, conditions[0].GetProperty("header_type").GetInt32());
            Assert.False(conditions[0].TryGetProperty("bucket_num", out _));
            Assert.Equal(50, conditions[1].GetProperty("bucket_num").GetInt32());
            Assert.Equal("17_600000", json.RootElement.GetProperty("stock_list")[0].GetString());
        }
    }
}
