using System;
using System.Windows;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Interface;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The geometry a chart draws with: where lines meet (FormulaVisualFactory clips drawn lines to
    /// the plot area with it) and how the price axis maps prices to heights.
    /// </summary>
    public class ChartGeometryTests
    {
        [Fact]
        public void SegmentsMeetOnlyWhereBothPassEndpointsIncluded()
        {
            Assert.True(CoordinatesHelper.TryGetTwoSegmentInteractionPoint(
                new Point(0, 0), new Point(4, 2), new Point(0, 2), new Point(4, 0), out Point hit));
            Assert.Equal(2, hit.X, 9);
            Assert.Equal(1, hit.Y, 9);

            // The lines cross at (3,3), beyond the end of the first segment.
            Assert.False(CoordinatesHelper.TryGetTwoSegmentInteractionPoint(
                new Point(0, 0), new Point(2, 2), new Point(0, 6), new Point(6, 0), out _));
            // Touching at an endpoint counts.
            Assert.True(CoordinatesHelper.TryGetTwoSegmentInteractionPoint(
                new Point(0, 0), new Point(2, 2), new Point(2, 2), new Point(4, 0), out hit));
            Assert.Equal(new Point(2, 2), hit);
            // Parallel segments never meet.
            Assert.False(CoordinatesHelper.TryGetTwoSegmentInteractionPoint(
                new Point(0, 0), new Point(2, 2), new Point(0, 1), new Point(2, 3), out _));
        }

        [Fact]
        public void LinesMeetBeyondTheirPointsUnlessParallel()
        {
            Assert.True(CoordinatesHelper.TryGetTwoLineInteractionPoint(
                new Point(0, 0), new Point(1, 1), new Point(0, 6), new Point(1, 5), out Point hit));
            Assert.Equal(3, hit.X, 9);
            Assert.Equal(3, hit.Y, 9);
            Assert.False(CoordinatesHelper.TryGetTwoLineInteractionPoint(
                new Point(0, 0), new Point(1, 1), new Point(0, 1), new Point(1, 2), out _));
        }

        [Fact]
        public void PriceAxisMapsPricesBothWaysInEachScale()
        {
            var axis = new NumericAxis { axisYType = YAxisValueType.Normal };
            Assert.True(axis.set_single_range(10, 20));
            Assert.False(axis.set_single_range(10, 20));
            Assert.Equal(0.25, axis.ConvertValueToRatio(12.5), 9);
            Assert.Equal(1, axis.ConvertValueToRatio(30), 9);
            Assert.Equal(2, axis.ConvertValueToRatio(30, double.NaN, true), 9);
            Assert.Equal(0, axis.ConvertValueToRatio(5), 9);
            Assert.Equal(15, axis.ConvertRatioToPrice(0.5), 9);
            Assert.True(axis.is_in_range(20));
            Assert.False(axis.is_in_range(20.01));

            // Percent: the range is in fractions of the base price.
            var percent = new NumericAxis { axisYType = YAxisValueType.Percent, baseValueForPercent = 20 };
            percent.set_single_range(-0.1, 0.1);
            Assert.Equal(0.75, percent.ConvertValueToRatio(21), 9);
            Assert.Equal(21, percent.ConvertRatioToPrice(0.75), 9);

            // Logarithm: the range is in powers of ten.
            var log = new NumericAxis { axisYType = YAxisValueType.Logarithm };
            log.set_single_range(1, 3);
            Assert.Equal(0.5, log.ConvertValueToRatio(100), 9);
            Assert.Equal(1000, log.ConvertRatioToPrice(1), 6);
            Assert.False(log.is_in_range(5));
        }

        [Fact]
        public void SplitPriceAxisLaysItsRangesEndToEndBySpan()
        {
            var axis = new NumericAxis { axisYType = YAxisValueType.Normal };
            axis.ranges.Add(new AxisRange<double>(0, 10));
            axis.ranges.Add(new AxisRange<double>(100, 130));

            Assert.Equal(0, axis.ConvertRatioToValue(0.00005), 9);
            Assert.Equal(130, axis.ConvertRatioToValue(0.99995), 9);
            Assert.Equal(5, axis.ConvertRatioToValue(0.125), 9);
            Assert.Equal(110, axis.ConvertRatioToValue(0.5), 9);
            Assert.Equal(0, new NumericAxis().ConvertRatioToValue(0.5));
        }
    }
}
