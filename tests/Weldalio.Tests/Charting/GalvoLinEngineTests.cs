using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalvoLin;
using Range = GalvoLin.Range;
using Weldalio.Widgets;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The GalvoLin chart engine's arithmetic, as the chart assembly runs it before drawing: a
    /// series' points placed through its axes, an axis' span and splits, the time line with its
    /// break, the point a crosshair hits, and the self-judging number labels.
    /// </summary>
    public class GalvoLinEngineTests
    {
        private static Value<DateTime> At(int hour, int minute) => new DateTime(2026, 12, 11, hour, minute, 0).ToFormatVisualData();

        [Fact]
        public void SeriesPointsArePlacedThroughTheirAxes()
        {
            var data = new Dictionary<DateTime, double>
            {
                [At(9, 32).Data] = 4,
                [At(9, 30).Data] = 0,
                [At(9, 31).Data] = double.NaN,
                [At(9, 33).Data] = 8,
            }.ToFormatVisualData();
            // In key order; the NaN point stays in the data but is never placed.
            Assert.Equal(new IVariable[] { At(9, 30), At(9, 31), At(9, 32), At(9, 33) }, data.ChartCroods.Select(it => it.X));

            var x = new DiscreteAxisContextData(data.ChartCroods.Select(it => it.X).ToList(), false);
            var y = new ContinuousAxisContextData(Range.FromValues(data.ChartCroods.Select(it => it.Y.Data)), 4);
            var croods = data.ToCroods(new Rect(10, 0, 90, 40), x.GetRatio, y.GetRatio);

            Assert.Equal(new[] { new Point(10, 40), new Point(70, 20), new Point(100, 0) }, croods.Select(it => it.Point));
            Assert.Equal(8, croods.Last().Y.Data);
        }

        [Fact]
        public void PriceAxisPlacesPricesOnItsSplits()
        {
            List<IVariable> Prices(params double[] values) => values.Select(it => (IVariable)it.ToFormatVisualData()).ToList();
            var data = Prices(2.0, 2.3, 2.8, 3.0);
            // The option charts' pipeline: the split prices on equal ratios (XaxisPricePipeLine).
            var axis = new PriceAxisContextData(data, false, Prices(2.0, 2.5, 3.0), Tools.GetAverageRatiosWithZero(2), null);
            Assert.Equal(0.25, axis.GetRatio(new Value<double>(2.25)), 6);
            Assert.Equal(0.9, axis.GetRatio(new Value<double>(2.9)), 6);
            Assert.True(double.IsNaN(axis.GetRatio(new Value<double>(3.1))));

            // A left-out stretch takes no room: 2.0 to 2.2 is gone, so 2.35 is half way to 2.5.
            var cut = new PriceAxisContextData(data, false, Prices(2.0, 2.5, 3.0), Tools.GetAverageRatiosWithZero(2),
                new List<ValueSection> { new ValueSection(2.0.ToFormatVisualData(), 2.2.ToFormatVisualData()) });
            Assert.Equal(0.25, cut.GetRatio(new Value<double>(2.35)), 6);

            // Without splits, between the lowest and highest price of the data.
            Assert.Equal(0.3, new PriceAxisContextData(data, false, null, null, null).GetRatio(new Value<double>(2.3)), 6);
        }

        [Fact]
        public void ContinuousAxisSpanSplitsAndBase()
        {
            var axis = new ContinuousAxisContextData(new Range(-2, 6), 4);
            Assert.Equal(new[] { -2d, 0, 2, 4, 6 }, axis.GetSplitValues().Cast<Value<double>>().Select(it => it.Data));
            Assert.Equal(0.5, axis.GetRatio(new Value<double>(2)));
            Assert.Equal(1.25, axis.GetRatio(new Value<double>(8)));
            Assert.True(double.IsNaN(axis.GetRatio(new Value<double>())));

            // Bars grow from 0 where the span holds it, else from its lower end, unless a base is given.
            Assert.Equal(0, new Range(-2, 6).Base.Data);
            Assert.Equal(1, new Range(1, 5).Base.Data);
            Assert.Equal(3, new Range(1, 5, 3).Base.Data);
            // One value: everything in the middle. No values: an empty axis with no splits.
            Assert.Equal(0.5, new Range(7, 7).GetRatio(7));
            var empty = new ContinuousAxisContextData(Range.FromValues(new[] { double.NaN }), 4);
            Assert.True(empty.IsEmpty);
            Assert.Empty(empty.GetSplitValues());
        }

        [Fact]
        public void DiscreteSlotsAndTheTimeLineWithItsBreak()
        {
            var names = new List<IVariable> { "a".ToFormatVisualData(), "b".ToFormatVisualData(), "c".ToFormatVisualData(), "d".ToFormatVisualData() };
            Assert.Equal(0.125, new DiscreteAxisContextData(names, true).GetRatio("a".ToFormatVisualData()));
            Assert.Equal(1, new DiscreteAxisContextData(names, false).GetRatio("d".ToFormatVisualData()));
            Assert.True(double.IsNaN(new DiscreteAxisContextData(names, true).GetRatio("z".ToFormatVisualData())));

            // A trading day, 9:30 to 15:00 with the lunch break left out: 240 open minutes.
            var day = new DateTimeAxisContextData(new List<IVariable>(), false,
                new List<IVariable> { At(9, 30), At(15, 0) }, new List<double> { 0, 1 },
                new List<ValueSection> { new ValueSection(At(11, 30), At(13, 0)) });
            Assert.Equal(0.25, day.GetRatio(At(10, 30)), 9);
            Assert.Equal(0.5, day.GetRatio(At(12, 0)), 9);
            Assert.Equal(0.5, day.GetRatio(At(13, 0)), 9);
            Assert.Equal(0.75, day.GetRatio(At(14, 0)), 9);
            Assert.True(double.IsNaN(day.GetRatio(At(15, 1))));

            // Ratios of another count than the splits: back to slots.
            var slots = new DateTimeAxisContextData(new List<IVariable> { At(9, 30), At(9, 31) }, false,
                new List<IVariable> { At(9, 30), At(15, 0) }, new List<double> { 0 }, null);
            Assert.Equal(1, slots.GetRatio(At(9, 31)));
        }

        [Fact]
        public void CrosshairHitsTheNearestPointAndSplitsAreEven()
        {
            var croods = new List<ChartCrood>
            {
                new ChartCrood(At(9, 30), 1d, new Point(10, 5)),
                new ChartCrood(At(9, 31), 2d, new Point(20, 5)),
                new ChartCrood(At(9, 32), 3d, new Point(30, 5)),
            };
            Assert.True(Tools.TryGetNearest(croods, 24, out var hit));
            Assert.Equal(2, hit.Y.Data);
            Assert.True(Tools.TryGetNearest(croods, 99, out hit));
            Assert.Equal(3, hit.Y.Data);
            Assert.False(Tools.TryGetNearest(new List<ChartCrood>(), 24, out _));

            Assert.Equal(new[] { 0, 0.25, 0.5, 0.75, 1 }, Tools.GetAverageRatiosWithZero(4));
            Assert.Equal(new[] { 0d, 1 }, Tools.GetAverageRatiosWithZero(0));
        }

        [Fact]
        public void NumberLabelsTakeTheUnitTheirSizeCallsFor()
        {
            var scheme = DisplayFormattingFactory.CreateSelfJudgementNumberScheme("{0:0.##}%");
            Assert.Equal("12.35万%", scheme.GetTextFull(new Value<double>(123456)));
            Assert.Equal("-2.5亿%", scheme.GetTextFull(new Value<double>(-2.5e8)));
            Assert.Equal("999%", scheme.GetTextFull(new Value<double>(999)));
            Assert.Equal(string.Empty, scheme.GetTextFull(new Value<double>()));
            // A unit in the format stays after the chosen one; the special scheme knows 万亿.
            Assert.Equal("1.2万亿", DisplayFormattingFactory.CreateSelfJudgementNumberScheme("{0:0.##}亿").GetTextFull(new Value<double>(12000)));
            Assert.Equal("3万亿", DisplayFormattingFactory.CreateSpecialSelfJudgementNumberScheme("{0:G4}").GetTextFull(new Value<double>(3e12)));
        }

        [Fact]
        public void PlainLabelsAreFormattedInTheSchemesCulture()
        {
            var scheme = new GalvoLin.Abstractions.GenericScheme(new System.Globalization.CultureInfo("de-DE")) { ValueFormat = "{0:0.00}" };

            Assert.Equal("1,50", scheme.GetValueText(new Value<double>(1.5)));
        }
    }
}
