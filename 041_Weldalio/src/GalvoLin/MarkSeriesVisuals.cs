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
    /// The key points of an option chart (the current price, the strikes, the break-evens): each
    /// point of a group is drawn as its group's DrawPointLineTypes say, a dot on the point and/or
    /// a dashed line from it down to the x axis, in the colour Fill gives for its groups.
    /// </summary>
    public class OptionProfitMarkVisual : SeriesVisual
    {
        private Func<Dictionary<string, DataGroup>, string> _fill;

        /// <summary>
        /// The colour key of a point by the groups it falls in; the series' key unless set.
        /// </summary>
        public Func<Dictionary<string, DataGroup>, string> Fill
        {
            get => _fill ?? (groups => BrushKey);
            set => _fill = value;
        }

        /// <summary>
        /// The dot's radius.
        /// </summary>
        public double MarkRadius { get; set; } = 3;

        public override void PlotToDc(DrawingContext dc)
        {
            var croods = Croods;
            if (!IsVisualEnable || croods.Count == 0)
                return;
            var area = PlotArea;
            dc.PushClip(new RectangleGeometry(area));
            foreach (var c in croods)
            {
                var groups = GetGroups(c.X, c.Y);
                var types = new HashSet<DrawPointLineType>(groups.Values.SelectMany(it => it.DrawPointLineTypes));
                if (types.Count == 0)
                    continue;
                var brush = Theme.Brushes[Fill(groups)] ?? Theme.Brushes[BrushKey];
                if (types.Contains(DrawPointLineType.Line))
                {
                    var pen = new Pen(brush, 1) { DashStyle = DashStyles.Dash };
                    pen.Freeze();
                    dc.DrawLine(pen, c.Point, new Point(c.Point.X, area.Bottom));
                }
                if (types.Contains(DrawPointLineType.Mark))
                    dc.DrawEllipse(brush, null, c.Point, MarkRadius, MarkRadius);
            }
            dc.Pop();
        }
    }

    /// <summary>
    /// The shade between a series' line and a base value (a profit chart's zero): above the base
    /// in the rise colour, below it in the fall colour.
    /// </summary>
    public class RaiseFallShadowVisual : SeriesVisual
    {
        public string RaiseBrush { get; set; } = BrushKeys.DataRise;

        public string FallBrush { get; set; } = BrushKeys.DataFall;

        /// <summary>
        /// The value that parts rise from fall.
        /// </summary>
        public double RaiseFallBase { get; set; }

        public override void PlotToDc(DrawingContext dc)
        {
            var croods = Croods;
            if (!IsVisualEnable || croods.Count < 2 || !(Assembly is ChartAssembly assembly))
                return;
            if (!(assembly.FindYById(Id) is AxisVisual yAxis))
                return;
            double baseY = yAxis.Start.Y + yAxis.GetPosition(new Value<double>(RaiseFallBase)).Y;
            if (double.IsNaN(baseY))
                return;
            var area = PlotArea;
            var points = croods.Select(it => it.Point).ToList();
            var shade = new StreamGeometry();
            using (var g = shade.Open())
            {
                g.BeginFigure(new Point(points[0].X, baseY), true, true);
                g.PolyLineTo(points, false, false);
                g.LineTo(new Point(points[points.Count - 1].X, baseY), false, false);
            }
            shade.Freeze();
            double top = Math.Max(area.Top, Math.Min(baseY, area.Bottom));
            dc.PushClip(new RectangleGeometry(new Rect(area.Left, area.Top, area.Width, top - area.Top)));
            dc.DrawGeometry(Theme.Brushes[RaiseBrush], null, shade);
            dc.Pop();
            dc.PushClip(new RectangleGeometry(new Rect(area.Left, top, area.Width, area.Bottom - top)));
            dc.DrawGeometry(Theme.Brushes[FallBrush], null, shade);
            dc.Pop();
        }
    }
}
