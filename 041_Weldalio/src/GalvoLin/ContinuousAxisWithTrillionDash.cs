/*
 * Marks one trillion on a continuous axis: after the base axis draws, if the visible range covers
 * that value, a label appears beside the axis start and a dashed line runs across the plot area.
 */
using GalvoLin.Abstractions;
using Weldalio.UI;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace GalvoLin
{
    public class ContinuousAxisWithTrillionDash : ContinuousAxis
    {
        private readonly double _dashLinePrice = 1000000000000;
        /// <summary>
        /// Dash pattern of 2 units on, 4 units off.
        /// </summary>
        private Pen _dashLinePen { get; set; } = Theme.Pens.MakePen(BrushKeys.Yellow4, 1, new DashStyle(new List<double> { 2, 4 }, 0));

        public ContinuousAxisWithTrillionDash(AxisPosition position): base(position)
        {

        }

        public Pen DashLinePen
        {
            get
            {
                // Rebuilds the pen when the theme's Yellow4 color changes, keeping thickness and
                // dash style.
                if (!_dashLinePen.Brush.EqualsRGB(Theme.Brushes[BrushKeys.Yellow4]))
                {
                    _dashLinePen = Theme.Pens.MakePen(BrushKeys.Yellow4, _dashLinePen.Thickness, _dashLinePen.DashStyle);
                }

                return _dashLinePen;
            }
            set => _dashLinePen = value;
        }

        public override void PlotToDc(DrawingContext dc)
        {
            base.PlotToDc(dc);

            if (!Tools.TryTransformVisualData(VisualData, out ContinuousAxisContextData _))
                return;

            if (SortedSplitPoints == null)
                return;

            if (!(VisualData is ContinuousAxisContextData visualData))
                return;

            // Inclusive bounds, so a range ending exactly at one trillion still shows the marker.
            if (visualData.Range.Max.Data >= _dashLinePrice && visualData.Range.Min.Data <= _dashLinePrice)
            {
                // For a range of 0 to 2 trillion the ratio is 0.5, placing the marker at the axis
                // midpoint.
                var _ratio = (_dashLinePrice - visualData.Range.Min.Data) / (visualData.Range.Max.Data - visualData.Range.Min.Data);
                var _point = Tools.GetPointByRatio(End - Start, Start, _ratio);
                var _text = Theme.Fonts.MakeFormattedText("1万亿", Theme.Brushes[BrushKeys.Yellow6], SplitFontSize);
                // Right-aligns the label left of the axis start, vertically centered on the
                // marker.
                var start = new System.Windows.Point
                {
                    X = Start.X - _text.Width - Tools.GetActualLength(ShowValueMargin, PlotArea.Width),
                    Y = _point.Y - _text.Height / 2
                };
                dc.DrawText(_text, start);

                var line = new LineData(new Point(Start.X, _point.Y), new Point(PlotArea.Right, _point.Y), DashLinePen);
                line.Draw(dc);
            }
        }
    }
}
