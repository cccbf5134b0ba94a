using System;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.UI;

namespace Weldalio.Widgets.ChartCore
{
    /// <summary>
    /// Renders axes on top of theme and gridlines
    /// </summary>
    public class AxisRenderer
    {
        /// <summary>
        /// Each property is assigned by the caller before Render runs; a null Host, Context or
        /// Options makes Render draw nothing.
        /// </summary>
        public VisualHost Host { get; set; }
        public RenderContext Context { get; set; }
        public ChartOptions Options { get; set; }
        public ChartData Data { get; set; }

        public void Render()
        {
            if (Host == null) return;

            // The host is cleared before the checks, so a render with missing scales also removes
            // the axes drawn last time.
            Host.Clear();

            if (Context == null || Options == null) return;

            // Check for valid coordinate systems
            if (Context.XRange == null || Context.YRange == null ||
                Context.XCoordinateSystem == null || Context.YCoordinateSystem == null)
            {
                return; // Don't render axes without valid coordinate systems
            }

            var drawingVisual = new DrawingVisual();
            using (var dc = drawingVisual.RenderOpen())
            {
                // Create pens for axes
                var axisBrush = Theme.Brushes[Options.Visual.AxisColor];
                // The theme's shared brush is frozen in place, so it cannot be changed after this
                // point.
                axisBrush.Freeze();
                var axisPen = Theme.Pens.CreateFrozenPen(axisBrush, 1, null);

                // Create brush for text
                var textBrush = Theme.Brushes[Options.Visual.AxisLabelColor];

                // Draw chart border
                dc.DrawLine(axisPen,
                    new Point(Context.ChartArea.Left, Context.ChartArea.Top),
                    new Point(Context.ChartArea.Right, Context.ChartArea.Top));

                // Only the top and right edges are drawn here; the left and bottom edges come from
                // the axis lines drawn in RenderYAxis and RenderXAxis.
                dc.DrawLine(axisPen,
                    new Point(Context.ChartArea.Right, Context.ChartArea.Top),
                    new Point(Context.ChartArea.Right, Context.ChartArea.Bottom));

                // Draw Y-Axis
                RenderYAxis(dc, axisPen, textBrush);

                // Draw X-Axis
                RenderXAxis(dc, axisPen, textBrush);
            }

            Host.AddVisual(drawingVisual);
        }

        private void RenderYAxis(DrawingContext dc, Pen axisPen, Brush textBrush)
        {
            // Draw Y-Axis line
            dc.DrawLine(axisPen,
                new Point(Context.ChartArea.Left, Context.ChartArea.Top),
                new Point(Context.ChartArea.Left, Context.ChartArea.Bottom));

            // Draw Y-Axis ticks and labels
            var yValues = TickHelper.GetYAxisValues(Context);
            foreach (var value in yValues)
            {
                // A Y label is centred on the pixel of its value and right-aligned 5 px left of
                // the plotting area; without a formatter it shows two decimals, for example 12.5
                // becomes "12.50".
                var y = Context.YCoordinateSystem?.ValueToPixel(value) ?? 0;
                var label = Context.YFormatter?.Format(value) ?? value.ToString("F2");
                DrawLabel(dc, Context.ChartArea.Left - 5, y, label, textBrush, true);
            }
        }

        private void RenderXAxis(DrawingContext dc, Pen axisPen, Brush textBrush)
        {
            // Draw X-Axis line
            dc.DrawLine(axisPen,
                new Point(Context.ChartArea.Left, Context.ChartArea.Bottom),
                new Point(Context.ChartArea.Right, Context.ChartArea.Bottom));

            // Draw X-Axis ticks and labels based on axis type
            if (Options.XAxis.Type == AxisType.Category && Context.CategoryLabels.Length > 0)
            {
                // For category axis, use category indices
                var categoryIndices = TickHelper.GetCategoryIndices(Context);
                foreach (var index in categoryIndices)
                {
                    // The value of x is not checked against the bounds of CategoryLabels, so every
                    // index the helper returns must be a valid position in that array.
                    var x = Context.XCoordinateSystem?.GetDataPointX(index) ?? 0;
                    // Check if tick is within chart area bounds
                    if (x < Context.ChartArea.Left || x > Context.ChartArea.Right)
                    {
                        continue; // Skip tick outside chart area
                    }
                    DrawTick(dc, x, Context.ChartArea.Bottom, axisPen);
                    DrawLabel(dc, x, Context.ChartArea.Bottom + 8, Context.CategoryLabels[index], textBrush, false);
                }
            }
            else if (Options.XAxis.Type == AxisType.Discrete && Data?.XValues.Count > 0)
            {
                // For discrete axis, use discrete indices aligned with data points
                var firstValidIndex = Math.Max(0, (int)Math.Ceiling(Context.XRange?.Min ?? 0));
                var lastValidIndex = Math.Min(Data.XValues.Count - 1, (int)Math.Floor(Context.XRange?.Max ?? (Data.XValues.Count - 1)));
                
                var discreteIndices = TickHelper.GetDiscreteIndices(Context, Data, Options);
                foreach (var discreteIndex in discreteIndices)
                {
                    var x = Context.XCoordinateSystem?.ValueToPixel(discreteIndex) ?? 0;
                    
                    // Allow placement up to 50px beyond the chart area edges
                    if (x >= Context.ChartArea.Left - 50 && x <= Context.ChartArea.Right + 50)
                    {
                        // Draw tick if within reasonable bounds
                        if (x >= Context.ChartArea.Left && x <= Context.ChartArea.Right)
                        {
                            DrawTick(dc, x, Context.ChartArea.Bottom, axisPen);
                        }
                        
                        // Draw label for values within data range
                        if (discreteIndex >= 0 && discreteIndex < Data.XValues.Count)
                        {
                            // SMART DATE LABELING: Apply smart date formats for better UX
                            string labelText;
                            if (Options.XAxis.UseSmartDateLabels && Options.XAxis.DataType == XAxisDataType.DateTime)
                            {
                                // Smart date formatting for kline charts
                                var timestamp = DateTimeOffset.FromUnixTimeMilliseconds((long)Data.XValues[discreteIndex]);
                                var date = timestamp.LocalDateTime;
                                
                                // Check if this is the first visible index
                                if (discreteIndex == firstValidIndex)
                                {
                                    // Only the first visible index carries the year, so later
                                    // labels can show just the month.
                                    labelText = date.ToString("yyyy/MM"); // Full year/month for start date
                                }
                                else if (discreteIndex == lastValidIndex)
                                {
                                    // The last visible index gets neither a label nor any later
                                    // check; its tick has already been drawn above.
                                    continue; // Skip end date label
                                }
                                else
                                {
                                    labelText = date.ToString("MM"); // Month for middle labels
                                }
                            }
                            else
                            {
                                // Use label formatter for time dates
                                labelText = Context.XFormatter?.Format(Data.XValues[discreteIndex]) ?? "";
                            }
                            
                            DrawLabel(dc, x, Context.ChartArea.Bottom + 8, labelText, textBrush, false);
                        }
                    }
                }
            }
            else
            {
                // For continuous axes, use aligned X values
                var alignedValues = TickHelper.GetContinuousValues(Context, Options);
                foreach (var xValue in alignedValues)
                {
                    var x = Context.XCoordinateSystem?.ValueToPixel(xValue) ?? 0;
                    // Check if tick is within chart area bounds
                    if (x < Context.ChartArea.Left || x > Context.ChartArea.Right)
                    {
                        continue; // Skip tick outside chart area
                    }
                    DrawTick(dc, x, Context.ChartArea.Bottom, axisPen);
                    // Use label formatter for smart intervals
                    DrawLabel(dc, x, Context.ChartArea.Bottom + 8, Context.XFormatter?.Format(xValue) ?? "", textBrush, false);
                }
            }
        }
        /// <summary>
        /// Each tick is 5 px long and points down from the axis. Labels start 8 px below the axis,
        /// which leaves a 3 px gap under the tick.
        /// </summary>
        private void DrawTick(DrawingContext dc, double x, double y, Pen pen)
        {
            dc.DrawLine(pen, new Point(x, y), new Point(x, y + 5));
        }

        private void DrawLabel(DrawingContext dc, double x, double y, string text, Brush brush, bool isYAxis)
        {
            if (string.IsNullOrEmpty(text)) return;

            // The text colour comes from the theme at size 11. The brush passed in is not used for
            // this text.
            var formattedText = Weldalio.Sdk.Helpers.MakeFormattedText(text,
                    Theme.Brushes[Options.Visual.AxisLabelColor], 11);

            double actualX, actualY;
            if (isYAxis)
            {
                // For Y-axis, position tick labels to the left of the axis
                actualX = x - formattedText.Width;
                actualY = y - formattedText.Height / 2;
            }
            else
            {
                // For X-axis, center labels below the axis
                actualX = x - formattedText.Width / 2;
                actualY = y;
            }
            // For X-axis labels, check if label extends beyond chart area bounds
            if (!isYAxis)
            {
                // A label is dropped only when it lies wholly outside the area, so a label that
                // crosses an edge is still drawn in full.
                if (actualX + formattedText.Width < Context.ChartArea.Left || actualX > Context.ChartArea.Right)
                {
                    return; // Skip rendering label outside chart area
                }
            }

            dc.DrawText(formattedText, new Point(actualX, actualY));
        }
    }
}
