using System;
using System.Windows.Controls;
using System.Windows.Shapes;
using Weldalio.UI;

namespace Weldalio.Widgets.BidAskBoard
{
    public static class HorizonStatusExtensions
    {
        /// <summary>How a horizon bar draws its span: Limit, the span of a side locked at its limit.</summary>
        public enum HorizonMode
        {
            Limit,
        }
    }

    /// <summary>
    /// A thin bar of the bid/ask board's limit rows (108's NewBidAskBoardWidget): SetHorizon draws the span between
    /// two offsets from its left, in the limit colour (its one mode, Limit).
    /// </summary>
    public class HorizonStatus : Canvas
    {
        private readonly Rectangle _span = new Rectangle { Height = 4 };

        public HorizonStatus()
        {
            Height = 4;
            Children.Add(_span);
        }

        public HorizonStatusExtensions.HorizonMode HorizonMode { get; set; }

        public void SetHorizon(double from, double to)
        {
            SetLeft(_span, Math.Min(from, to));
            _span.Width = Math.Abs(to - from);
            _span.SetResourceReference(Shape.FillProperty, BrushKeys.Red3);
        }
    }
}
