/*
 * Converts OxyPlot line and bar series into UnifiedSeriesData entries of text labels paired with
 * numbers. ExtractFromOxyPlotSeries dispatches each series by type to a helper, and both helpers
 * append to the same result list. Line points are labelled through their category X axis. Bar
 * items are labelled by position on their category Y axis. Any missing axis or label falls back to
 * fixed defaults.
 */
using Weldalio.Sdk;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Plugins
{

    public class BuildResultTool
    {
        /// <summary>
        /// Only WeldalioLineSeries and WeldalioBarSeries add entries and other series are skipped,
        /// so the list can be shorter than the input; input order is kept.
        /// </summary>
        public static List<UnifiedSeriesData> ExtractFromOxyPlotSeries(IEnumerable<Series> seriesList)
        {
            var result = new List<UnifiedSeriesData>();

            foreach (var plotSeries in seriesList)
            {
                if (plotSeries is WeldalioLineSeries lineSeries)
                {
                    ExtractFromLineSeries(lineSeries, result);
                }
                else if (plotSeries is WeldalioBarSeries barSeries)
                {
                    ExtractFromBarSeries(barSeries, result);
                }
            }

            return result;
        }
        private static void ExtractFromLineSeries(LineSeries lineSeries, List<UnifiedSeriesData> result)
        {
            var dataPoints = lineSeries.Points;
            // A series with null Points adds nothing to the result.
            if (dataPoints == null) return;

            // If an axis is of another type, the cast gives null: labels then come from the raw X
            // value and ranges from the fixed fallbacks.
            var xAxis = lineSeries.XAxis as WeldalioCategoryAxis;
            var yAxis = lineSeries.YAxis as WeldalioLinearAxis;

            var unifiedPoints = new List<(string X, double Y)>();

            foreach (var point in dataPoints)
            {
                string xLabel = "09:20"; // 默认值
                if (xAxis != null && xAxis.ActualLabels?.Count > 0)
                {
                    // X is rounded to the nearest category index, so X=2.4 reads ActualLabels[2],
                    // and X=2.5 also gives 2 under default banker's rounding; an index outside the
                    // list or a null label keeps the fallback.
                    int index = (int)Math.Round(point.X);
                    if (index >= 0 && index < xAxis.ActualLabels.Count)
                        xLabel = xAxis.ActualLabels[index]?.ToString() ?? xLabel;
                }
                else
                {
                    // Without category labels, the numeric X becomes the label, so X=3 gives "3".
                    xLabel = point.X.ToString();
                }
                unifiedPoints.Add((xLabel, point.Y));
            }

            // The range is the first and last category labels, not the extremes of the data.
            var xMin = xAxis?.ActualLabels?.FirstOrDefault()?.ToString() ?? "09:20";
            var xMax = xAxis?.ActualLabels?.LastOrDefault()?.ToString() ?? "16:10";
            // The numeric fallbacks apply only when the axis is absent; a present axis passes its
            // Minimum and Maximum through unchanged.
            var yMin = yAxis?.Minimum ?? -15;
            var yMax = yAxis?.Maximum ?? 20;

            result.Add(new UnifiedSeriesData
            {
                Title = lineSeries.Title ?? "",
                Tag = lineSeries.Tag?.ToString(),
                DataPoints = unifiedPoints,
                XRange = (xMin, xMax),
                YRange = (yMin, yMax)
            });
        }

        private static void ExtractFromBarSeries(BarSeries barSeries, List<UnifiedSeriesData> result)
        {
            var barItems = barSeries.ActualItems;
            if (barItems == null) return;

            var xAxis = barSeries.XAxis as WeldalioLinearAxis;
            var yAxis = barSeries.YAxis as WeldalioCategoryAxis;

            var unifiedPoints = new List<(string X, double Y)>();
            // Bars are labelled by their order, not their position: the third item takes
            // ActualLabels[2], and with 5 labels and 7 items, the last two keep "--".
            int index = 0;
            foreach (var item in barItems)
            {
                string yLabel = "--"; // 默认值
                if (yAxis != null && yAxis.ActualLabels?.Count > 0)
                {
                    if (index >= 0 && index < yAxis.ActualLabels.Count)
                        yLabel = yAxis.ActualLabels[index]?.ToString() ?? yLabel;
                }
                else
                {
                    yLabel = index.ToString();
                }
                index++;
                unifiedPoints.Add((yLabel, item.Value));
            }

            var yMin = yAxis?.ActualLabels?.FirstOrDefault()?.ToString() ?? "--";
            var yMax = yAxis?.ActualLabels?.LastOrDefault()?.ToString() ?? "--";
            var xMin = xAxis?.Minimum ?? -15;
            var xMax = xAxis?.Maximum ?? 20;

            // The ranges are swapped so that XRange holds category labels and YRange holds values,
            // matching the layout of line entries.
            result.Add(new UnifiedSeriesData
            {
                Title = barSeries.Title ?? "",
                Tag = barSeries.Tag?.ToString(),
                DataPoints = unifiedPoints,
                XRange = (yMin, yMax), // 条形图：X 轴是 Y，Y 轴是 X
                YRange = (xMin, xMax)
            });
        }
    }
}
