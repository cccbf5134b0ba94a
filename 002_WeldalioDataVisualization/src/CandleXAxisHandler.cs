using System;
using System.Collections.Generic;
using System.Windows;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// The candle chart's x axis: the candles stand one stick width plus one interval apart,
    /// after the left margin, and the axis is labelled where the year, month or day changes.
    /// The candle packs set the stick sizes, margin and period from the candle data before drawing.
    /// </summary>
    public class CandleXAxisHandler : XAxisHandler
    {
        private const double LabelOverlapWidth = 60;
        private const double SplitMarkLength = 4;

        public double StickInterval { get; set; }

        public double StickWidth { get; set; }

        public double LeftDefaultMargin { get; set; }

        public Period Candle_period { get; set; } = Periods.day;

        /// <summary>
        /// Draws a short mark on the axis at each label.
        /// </summary>
        public bool NeedSplit { get; set; }

        public override double GetMouseXByIndex(int index)
        {
            if (PlotAreaData == null || !PlotAreaData.IsValid()) return 0;
            return index * (StickWidth + StickInterval) + PlotAreaData.GetPlotArea().X + LeftDefaultMargin + (StickWidth - 1) / 2;
        }

        public override int GetIndexByMouseX(double mouseX)
        {
            int count = axis_x.get_count();
            if (count == 0 || StickWidth + StickInterval <= 0 || PlotAreaData == null || !PlotAreaData.IsValid()) return -1;
            int index = (int)Math.Floor((mouseX - PlotAreaData.GetPlotArea().X - LeftDefaultMargin) / (StickWidth + StickInterval));
            return Math.Max(0, Math.Min(count - 1, index));
        }

        /// <summary>
        /// The axis labels and, when NeedSplit, their marks: periods longer than a day are
        /// labelled at each new year, day candles at each new month, intraday candles at each new
        /// day; a label closer than 60 pixels to the previous one is skipped.
        /// </summary>
        public Tuple<FormattedTextDataSet, List<LineParameter>> GetCandleAxisPlotParamer()
        {
            var points = new FormattedTextDataSet();
            var marks = new List<LineParameter>();
            if (!ChartHelpers.IsPlotAreaValid(PlotAreaData)) return Tuple.Create(points, marks);
            Rect axisArea = PlotAreaData.GetXAxisArea();
            Rect plotArea = PlotAreaData.GetPlotArea();
            bool overDay = Candle_period.IsOverDay && Candle_period.Id() != Periods.day.Id();
            bool intraday = !Candle_period.IsOverDay;
            var markLine = new LineParameter { LinePen = ChartHelpers.NormalPen };
            double lastX = double.NegativeInfinity;
            int lastKey = -1;
            List<DateTime> scales = axis_x.scales;
            for (int i = 0; i < scales.Count; i++)
            {
                DateTime time = scales[i];
                int key = overDay ? time.Year : intraday ? time.Year * 400 + time.DayOfYear : time.Year * 12 + time.Month;
                if (key == lastKey) continue;
                lastKey = key;
                double x = GetMouseXByIndex(i);
                if (x < plotArea.Left || x > plotArea.Right || x - lastX < LabelOverlapWidth) continue;
                lastX = x;
                string text = time.ToString(overDay ? "yyyy" : intraday ? "MM/dd" : "yyyy/MM");
                var formatted = ChartHelpers.GetFormattedText(text, Theme.Brushes[BrushKeys.Gray8], ChartHelpers.LabelFontSize);
                points.points.Add(new FormattedTextPoint(new Point(x, axisArea.Top), formatted));
                if (NeedSplit)
                {
                    markLine.Lines.Add(new LinePoint { Start = new Point(x, axisArea.Top), End = new Point(x, axisArea.Top + SplitMarkLength) });
                }
            }
            if (markLine.Lines.Count > 0) marks.Add(markLine);
            return Tuple.Create(points, marks);
        }
    }
}
