using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Widgets.ChartCore;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The chart core's data side (108 Widgets/ChartCore): live points pushed into the chart data,
    /// history put in front, thinning for drawing, pointer-to-point mapping and axis labels.
    /// </summary>
    public class ChartCoreTests
    {
        private static ChartDataManager Manager(out List<DataChangedEventArgs> changes, params string[] series)
        {
            var manager = new ChartDataManager();
            var data = new ChartData();
            foreach (var name in series)
                data.Series.Add(new DataSeries { Name = name });
            manager.SetData(data);
            var seen = new List<DataChangedEventArgs>();
            manager.DataChanged += (s, e) => seen.Add(e);
            changes = seen;
            return manager;
        }

        [Fact]
        public void PushedPointsAppendUpdateAndCarryForwardMissingSeries()
        {
            var manager = Manager(out var changes, "price", "volume");
            manager.PushData(100, new Dictionary<string, double> { ["price"] = 10, ["volume"] = 5 });
            manager.PushData(200, new Dictionary<string, double> { ["price"] = 11 });
            manager.PushData(200, new Dictionary<string, double> { ["volume"] = 7 });
            manager.PushData(150, new Dictionary<string, double> { ["price"] = 99 });

            Assert.Equal("Reset Append Update", string.Join(" ", changes.Select(c => c.ChangeType)));
            Assert.Equal(new double[] { 100, 200 }, manager.Data.XValues);
            Assert.Equal(new double[] { 10, 11 }, manager.Data.Series[0].Values);
            // volume was missing at 200 (carried forward), then updated on the same X
            Assert.Equal(new double[] { 5, 7 }, manager.Data.Series[1].Values);
        }

        [Fact]
        public void HistoryGoesInFrontPaddedOrIsMergedWhenItOverlaps()
        {
            var manager = Manager(out var changes, "price");
            manager.UpdateData(new ChartData { XValues = { 30, 40 }, Series = { new DataSeries { Name = "price", Values = { 3, 4 } } } });

            manager.Prepend(new ChartData { XValues = { 10, 20 }, Series = { new DataSeries { Name = "price", Values = { 1 } } } });
            Assert.Equal(DataChangeType.Prepend, changes.Last().ChangeType);
            Assert.Equal(2, changes.Last().AddedCount);
            Assert.Equal(new double[] { 10, 20, 30, 40 }, manager.Data.XValues);
            Assert.True(double.IsNaN(manager.Data.Series[0].Values[1]));

            manager.Prepend(new ChartData { XValues = { 5, 25 }, Series = { new DataSeries { Name = "price", Values = { 0.5, 2.5 } } } });
            Assert.Equal(new double[] { 5, 10, 20, 25, 30, 40 }, manager.Data.XValues);
            Assert.Equal(2.5, manager.Data.Series[0].Values[3]);
        }

        [Fact]
        public void AfterClearHistoryIsRequestedAgain()
        {
            var manager = Manager(out _, "price");
            var requests = new List<HistoryRequestEventArgs>();
            manager.RequestHistoryData += (s, e) => requests.Add(e);
            manager.PushData(100, new Dictionary<string, double> { ["price"] = 10 });
            manager.NotifyNoMoreHistory();
            manager.TryTriggerHistoryRequest(90);
            Assert.Empty(requests);

            manager.Clear();
            manager.PushData(200, new Dictionary<string, double> { ["price"] = 20 });
            manager.TryTriggerHistoryRequest(190);

            Assert.Equal(200, Assert.Single(requests).DataMinX);
        }

        [Fact]
        public void ThinningKeepsBothEndsAndTheOriginalIndices()
        {
            var data = new ChartData { XValues = Enumerable.Range(0, 1000).Select(i => (double)i).ToList() };
            data.Series.Add(new DataSeries { Name = "p", Values = data.XValues.Select(x => x * 2).ToList() });

            var thin = DataDownsampler.Downsample(data, 100, DownsamplingMethod.NthPoint);

            Assert.Equal(100, thin.XValues.Count);
            Assert.Equal(0, thin.XValues.First());
            Assert.Equal(999, thin.XValues.Last());
            Assert.Equal(thin.XValues.Select(x => (int)x), thin.OriginalIndices);
            Assert.Equal(thin.XValues.Select(x => x * 2), thin.Series[0].Values);
            Assert.Same(data, DataDownsampler.Downsample(data, 1000, DownsamplingMethod.NthPoint));
        }

        [Fact]
        public void APointerFindsItsCategorySlotOrNothingOutsideTheAxis()
        {
            // four categories over 0..400 px, the plot area starting 50 px into the canvas
            var context = new RenderContext
            {
                ChartArea = new Rect(50, 10, 400, 200),
                XCoordinateSystem = CoordinateSystemFactory.CreateFromScale(null, 0, 400, AxisType.Category, 0, 4)
            };
            var inPlot = context.ToPlotSpace(new Point(199, 60));

            Assert.Equal(new Point(149, 50), inPlot);
            Assert.Equal(1, context.XCoordinateSystem.FindIndexAtPixel(inPlot.X, 4));
            Assert.Equal(150, context.XCoordinateSystem.GetDataPointX(1));
            Assert.Null(context.XCoordinateSystem.FindIndexAtPixel(399, 3));
            Assert.Null(context.XCoordinateSystem.FindIndexAtPixel(-1, 4));
        }

        [Fact]
        public void AxisLabelsFollowTheChosenFormat()
        {
            Assert.Equal("1.23%", FormatterFactory.CreateValueFormatter(ValueFormatType.Percentage).Format(0.0123));
            Assert.Equal("-2.50万", FormatterFactory.CreateValueFormatter(ValueFormatType.ChineseWan).Format(-25000));
            Assert.Equal("1,234.50", FormatterFactory.CreateValueFormatter(ValueFormatType.Number).Format(1234.5));
        }
    }
}
