/*
 * Maps numbers between a value range and a pixel range, and draws tick labels along a vertical
 * axis. Both conversions first turn the input into a 0 to 1 ratio of its own range, then scale
 * that ratio into the other range. Drawing spreads IntervalCount + 1 labels evenly down the right
 * edge of the area it is given.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.UI;

namespace Battlefield.Standard.Widgets
{
    /// <summary>
    /// Used to mark the continuous value
    /// </summary>
    public class ContinuousAxis : ICartesianAxis, IChartElement
    {
        public AxisPosition Position
        {
            get; set;
        } = AxisPosition.Y;

        public int IntervalCount
        {
            get; set;
        } = 8;

        public Thickness LabelMargin
        {
            get; set;
        } = new Thickness(4);

        public Brush TickMarkForeground
        {
            get; set;
        } = Factory.CreateFrozenSolidColorBrush(Color.FromRgb(255, 0, 0));

        public NumericRange ValueRange
        {
            get;
        } = new NumericRange();

        public NumericRange PixelRange
        {
            get;
        } = new NumericRange();

        public bool IsVisible { get; set; } = true;

        public ContinuousAxis()
        {
            TickMarkForeground.Freeze();            
        }

        public double ValueToPixel(double value)
        {
            // With values 0 to 100 and pixels 0 to 400, the value 25 gives a ratio of 0.25 and a
            // pixel of 100.
            return PixelRange.RatioToValue(ValueRange.ValueToRatio(value));
        }

        public double PixelToValue(double pixel)
        {
            return ValueRange.RatioToValue(PixelRange.ValueToRatio(pixel));
        }

        public void PlotAsY(DrawingContext dc, Rect axis_area)
        {
            var value_dots = ChartingHelpers.CaculateAverageDoubles(ValueRange.MinValue, ValueRange.MaxValue, IntervalCount).ToList();
            // Positions run from TopRight to BottomRight while values run from MinValue upward, so
            // the smallest value is labelled at the top edge.
            var pixel_dots = ChartingHelpers.CaculateAveragePoints(axis_area.TopRight, axis_area.BottomRight, value_dots.Count - 1).ToList();

            for (int i = 0; i < value_dots.Count; ++i)
            {
                var text = ChartingHelpers.CreateFormattedText(value_dots[i].ToString(), TickMarkForeground);
                var pixel = pixel_dots[i];
                // Shifting left by the text width plus the margin makes the label end just left of
                // the edge. Shifting up by half the text height centres the label on its tick.
                pixel.Offset(-text.Width - LabelMargin.Left, -text.Height / 2);
                dc.DrawText(text, pixel);
            }                        
        }

        public void Plot(DrawingContext dc, Rect plot_area)
        {
            // Any position other than Y draws nothing.
            if (Position == AxisPosition.Y)
            {
                PlotAsY(dc, plot_area);
            }
        }
    }
}
