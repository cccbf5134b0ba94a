using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GalvoLin.Abstractions;
using Weldalio.UI;

namespace GalvoLin
{
    /// <summary>
    /// A series drawn as a line through its points, with an optional fill below it.
    /// </summary>
    public class LineSeriesVisual : SeriesVisual
    {
        private Pen _linePen;

        /// <summary>
        /// The line's pen; the series' brush at width 1 unless set.
        /// </summary>
        public Pen LinePen
        {
            get => _linePen ?? Theme.Pens.MakePen(BrushKey, 1);
            set => _linePen = value;
        }

        /// <summary>
        /// Fills the area between the line and the plot area's bottom where set.
        /// </summary>
        public Brush FillBrush { get; set; }

        /// <summary>
        /// Snaps the drawing to device pixels: given the plot area and the pen.
        /// </summary>
        public Func<Rect, Pen, GuidelineSet> GuideLineGenerater { get; set; }

        public override void PlotToDc(DrawingContext dc)
        {
            var croods = Croods;
            if (!IsVisualEnable || croods.Count == 0)
                return;
            var pen = LinePen;
            var area = PlotArea;
            var guidelines = GuideLineGenerater?.Invoke(area, pen);
            if (guidelines != null)
                dc.PushGuidelineSet(guidelines);
            dc.PushClip(new RectangleGeometry(area));
            var points = croods.Select(it => it.Point).ToList();
            if (FillBrush != null && points.Count > 1)
            {
                var fill = new StreamGeometry();
                using (var g = fill.Open())
                {
                    g.BeginFigure(new Point(points[0].X, area.Bottom), true, true);
                    g.PolyLineTo(points, false, false);
                    g.LineTo(new Point(points[points.Count - 1].X, area.Bottom), false, false);
                }
                fill.Freeze();
                dc.DrawGeometry(FillBrush, null, fill);
            }
            var line = new StreamGeometry();
            using (var g = line.Open())
            {
                g.BeginFigure(points[0], false, false);
                g.PolyLineTo(points.Skip(1).ToList(), true, true);
            }
            line.Freeze();
            dc.DrawGeometry(null, pen, line);
            if (IsDrawHead)
                dc.DrawEllipse(pen.Brush, null, points[points.Count - 1], 2, 2);
            dc.Pop();
            if (guidelines != null)
                dc.Pop();
        }
    }

    /// <summary>
    /// A line through a series' points, each point joined to the next.
    /// </summary>
    public class PolyLineSeriesVisual : LineSeriesVisual
    {
    }

    /// <summary>
    /// A series drawn as bars from the y axis' base to each value, one per x slot.
    /// </summary>
    public class BarSeriesVisual : SeriesVisual
    {
        /// <summary>
        /// A bar's width: pixels, or a share of its slot (star).
        /// </summary>
        public GridLength BarWidth { get; set; } = new GridLength(0.5, GridUnitType.Star);

        /// <summary>
        /// The fill colour key of a bar by the groups its point falls in; the series' key unless set.
        /// </summary>
        public Func<Dictionary<string, DataGroup>, string> Fill
        {
            get => _fill ?? (groups => BrushKey);
            set => _fill = value;
        }

        private Func<Dictionary<string, DataGroup>, string> _fill;

        /// <summary>
        /// The outline of the bars; none unless set.
        /// </summary>
        public Pen Pen { get; set; }

        /// <summary>
        /// The shortest a bar is drawn, so that a value at the base still shows.
        /// </summary>
        public double MinHeight { get; set; } = 1;

        /// <summary>
        /// Whether each bar's value is written at its end.
        /// </summary>
        public bool ShowData { get; set; }

        /// <summary>
        /// The space between a bar and its value.
        /// </summary>
        public GridLength DataVericalMargin { get; set; } = new GridLength(2);

        public override void PlotToDc(DrawingContext dc)
        {
            var croods = Croods;
            if (!IsVisualEnable || croods.Count == 0 || !(Assembly is ChartAssembly assembly))
                return;
            if (!Tools.TryTransformVisualData(VisualData, out TwoDimensionalContextData data) || data.YContextData == null)
                return;
            var xAxis = assembly.FindXById(Id) as DiscreteAxis;
            var yAxis = assembly.FindYById(Id) as ContinuousAxis;
            if (xAxis == null || yAxis == null)
                return;
            var area = PlotArea;
            var baseValue = data.YContextData.Range.Base;
            double baseY = yAxis.Start.Y + yAxis.GetPosition(baseValue).Y;
            int count = Math.Max(1, xAxis.ValueRatios?.Count ?? croods.Count);
            double slot = area.Width / count;
            double width = Tools.GetActualLength(BarWidth, slot);
            dc.PushClip(new RectangleGeometry(area));
            foreach (var c in croods)
            {
                bool up = c.Y.IsBiggerThanOrEquals(baseValue);
                double top = Math.Min(c.Point.Y, baseY);
                double height = Math.Abs(c.Point.Y - baseY);
                if (height < MinHeight)
                {
                    if (up)
                        top -= MinHeight - height;
                    height = MinHeight;
                }
                var brush = Theme.Brushes[Fill(GetGroups(c.X, c.Y))] ?? Theme.Brushes[BrushKeys.DataUnchanged];
                dc.DrawRectangle(brush, Pen, new Rect(c.Point.X - width / 2, top, width, height));
                if (ShowData)
                {
                    var text = Weldalio.Sdk.Helpers.MakeFormattedText(yAxis.SplitDisplayScheme?.GetTextFull(c.Y) ?? string.Empty,
                        Theme.Brushes[yAxis.SplitForeColor], yAxis.SplitFontSize);
                    double margin = Tools.GetActualLength(DataVericalMargin, area.Height);
                    dc.DrawText(text, new Point(c.Point.X - text.Width / 2, up ? top - text.Height - margin : top + height + margin));
                }
            }
            dc.Pop();
        }
    }
}
