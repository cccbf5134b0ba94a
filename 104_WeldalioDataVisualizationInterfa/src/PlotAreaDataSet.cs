using System;
using System.Windows;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The layout of one chart inside its parent: from left to right the left y axis, the plot
    /// area, the tag strip and the right y axis; from top to bottom the top interval, the title bar,
    /// the plot area and the x axis (bottom height). The plot area takes what the margins leave.
    /// </summary>
    public class PlotAreaDataSet : IPlotArea
    {
        private Size _parentSize = Size.Empty;

        public double LeftAxisWidth { get; set; } = ChartHelpers.LeftAxisWidth;

        public double RightAxisWidth { get; set; } = ChartHelpers.RightAxisWidth;

        public double RightTagWidth { get; set; }

        public double TitleBarHeight { get; set; } = ChartHelpers.TitleBarHeight;

        public double BottomHeight { get; set; } = ChartHelpers.XAxisHeight;

        public double TopInterval { get; set; }

        public double AuctionWidth { get; set; }

        public double CloseAuctionLeft { get; set; }

        public double PlotAreaWidth => Math.Max(0, ParentWidth - LeftAxisWidth - RightTagWidth - RightAxisWidth);

        public double PlotAreaHeight => Math.Max(0, ParentHeight - TopInterval - TitleBarHeight - BottomHeight);

        public bool IsMiniSize => ParentWidth <= ChartHelpers.MiniWidthJudge;

        private double ParentWidth => _parentSize.IsEmpty ? 0 : _parentSize.Width;

        private double ParentHeight => _parentSize.IsEmpty ? 0 : _parentSize.Height;

        private double PlotTop => TopInterval + TitleBarHeight;

        /// <summary>
        /// The layout can be drawn once the parent is known and leaves the plot area some room.
        /// </summary>
        public bool IsValid()
        {
            return !_parentSize.IsEmpty && PlotAreaWidth > 0 && PlotAreaHeight > 0;
        }

        public void SetParentSize(Size size)
        {
            _parentSize = size;
        }

        public Rect GetTitleBarArea()
        {
            return new Rect(LeftAxisWidth, TopInterval, PlotAreaWidth, TitleBarHeight);
        }

        public Rect GetLeftYAxisArea()
        {
            return new Rect(0, PlotTop, LeftAxisWidth, PlotAreaHeight);
        }

        public Rect GetPlotArea()
        {
            return new Rect(LeftAxisWidth, PlotTop, PlotAreaWidth, PlotAreaHeight);
        }

        public Rect GetRightTagArea()
        {
            return new Rect(LeftAxisWidth + PlotAreaWidth, PlotTop, RightTagWidth, PlotAreaHeight);
        }

        public Rect GetRightYAxisArea()
        {
            return new Rect(LeftAxisWidth + PlotAreaWidth + RightTagWidth, PlotTop, RightAxisWidth, PlotAreaHeight);
        }

        public Rect GetXAxisArea()
        {
            return new Rect(LeftAxisWidth, PlotTop + PlotAreaHeight, PlotAreaWidth, BottomHeight);
        }
    }
}
