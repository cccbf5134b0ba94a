using System.Windows;
using Weldalio.Core;
using Weldalio.Sdk.LineUp;

namespace Weldalio.Widgets.LineUp
{
    /// <summary>
    /// One cell's bar, heat or text settings as the header's visual manager hands them to the
    /// grid's cell drawer (GridCellVisual), which sets the ratios from Value, MinValue and MaxValue.
    /// </summary>
    internal class RanctangleVisualData : IVisualData
    {
        public Field field { get; set; }

        public VisualMenuType VisualType { get; set; }

        public HistogramType SupportHistogramType { get; set; }

        public HorizontalAlignment HorizontalLayout { get; set; }

        public string FillBrushKey { get; set; }

        public bool bEnable { get; set; }

        public bool ShowText { get; set; }

        public string ForeBrushKey { get; set; }

        public double WidthRatio { get; set; }

        public double TwoWayRatio { get; set; }

        public double Value { get; set; }

        public double MaxValue { get; set; }

        public double MinValue { get; set; }
    }
}
