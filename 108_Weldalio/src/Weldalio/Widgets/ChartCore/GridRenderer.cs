using System;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.UI;

namespace Weldalio.Widgets.ChartCore
{
    /// <summary>
    /// Renders grid lines on top of themes backgroud
    /// </summary>
    public class GridRenderer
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

            // Clearing comes before the option checks, so when the grid is switched off or the
            // scales are missing, the grid from the previous render is removed too.
            Host.Clear();

            if (Context == null || Options == null) return;
            if (!Options.Visual.ShowGrid) return;

            // Check for valid coordinate systems
            if (Context.XRange == null || Context.YRange == null ||
                Context.XCoordinateSystem == null || Context.YCoordinateSystem == null)
            {
                // Every drawing step below maps through both ranges and both coordinate systems,
                // so one missing piece means no partial grid is drawn.
                return; // Don't render grid without valid coordinate systems
            }

            var drawingVisual = new DrawingVisual();
            using (var dc = drawingVisual.RenderOpen())
            {
                // Create pen for grid lines
                var gridBrush = Theme.Brushes[Options.Visual.AxisColor];
                // One frozen pen, one pixel wide, is shared by the border and every grid line in
                // this pass.
                var gridPen = Theme.Pens.CreateFrozenPen(gridBrush, 1, null);

                // Draw chart border rectangle
                if (Options.Visual.ShowBorder)
                {
                    // The border is drawn with the grid colour, so it stays in step with the grid
                    // lines.
                    dc.DrawRectangle(
                        null,
                        gridPen,
                        new Rect(Context.ChartArea.Left, Context.ChartArea.Top,
                                Context.ChartArea.Width, Context.ChartArea.Height));
                }

                // Draw vertical grid lines (XAxis)
                if (Options.XAxis.ShowGridLines)
                {
                    // The X axis type decides where vertical lines go: category slots, discrete
                    // data indices or continuous values.
                    RenderVerticalGridLines(dc, gridPen);
                }

                // Draw horizontal grid lines (YAxis)
                if (Options.YAxis.ShowGridLines)
                {
                    RenderHorizontalGridLines(dc, gridPen);
                }
            }

            // The visual is added only when drawing went ahead; any early return leaves the host
            // empty.
            Host.AddVisual(drawingVisual);
        }

        /// <summary>
        /// Lines closer than half a pixel to the left or right edge are dropped so they do not
        /// overlap the border or axis line, and lines outside the plotting area are dropped as
        /// well.
        /// </summary>
        private void RenderVerticalGridLines(DrawingContext dc, Pen pen)
        {
            // Edge exclusion threshold
            const double EdgeThreshold = 0.5;
            
            if (Options.XAxis.Type == AxisType.Category)
            {
                // For category axis, use category indices
                var categoryIndices = TickHelper.GetCategoryIndices(Context);
                foreach (var index in categoryIndices)
                {
                    // Category positions come from GetDataPointX, while the discrete and
                    // continuous branches below use ValueToPixel.
                    var x = Context.XCoordinateSystem.GetDataPointX(index);
                    
                    // Strict edge exclusion: exclude grid lines too close to chart area edges
                    if (Math.Abs(x - Context.ChartArea.Left) < EdgeThreshold ||
                        Math.Abs(x - Context.ChartArea.Right) < EdgeThreshold)
                    {
                        continue; // Skip grid lines near edges
                    }
                    
                    // Additional range check: ensure x is strictly within chart area
                    if (x < Context.ChartArea.Left || x > Context.ChartArea.Right)
                    {
                        continue; // Skip grid lines outside chart area
                    }
                    
                    DrawGridLine(dc, x, Context.ChartArea.Top, x, Context.ChartArea.Bottom, pen);
                }
            }
            else if (Options.XAxis.Type == AxisType.Discrete)
            {
                // For discrete axis, use discrete indices aligned with data points
                var discreteIndices = TickHelper.GetDiscreteIndices(Context, Data, Options);
                foreach (var discreteIndex in discreteIndices)
                {
                    // A discrete index is passed straight to ValueToPixel as an axis value, so
                    // index 3 lands at the pixel for value 3.
                    var x = Context.XCoordinateSystem.ValueToPixel(discreteIndex);
                    
                    // Strict edge exclusion: exclude grid lines too close to chart area edges
                    if (Math.Abs(x - Context.ChartArea.Left) < EdgeThreshold ||
                        Math.Abs(x - Context.ChartArea.Right) < EdgeThreshold)
                    {
                        continue; // Skip grid lines near edges
                    }
                    
                    // Additional range check: ensure x is strictly within chart area
                    if (x < Context.ChartArea.Left || x > Context.ChartArea.Right)
                    {
                        continue; // Skip grid lines outside chart area
                    }
                    
                    DrawGridLine(dc, x, Context.ChartArea.Top, x, Context.ChartArea.Bottom, pen);
                }
            }
            else
            {
                // For continuous axes, use aligned X values
                var xValues = TickHelper.GetContinuousValues(Context, Options);
                foreach (var xValue in xValues)
                {
                    var x = Context.XCoordinateSystem.ValueToPixel(xValue);
                    
                    // Strict edge exclusion: exclude grid lines too close to chart area edges
                    if (Math.Abs(x - Context.ChartArea.Left) < EdgeThreshold ||
                        Math.Abs(x - Context.ChartArea.Right) < EdgeThreshold)
                    {
                        continue; // Skip grid lines near edges
                    }
                    
                    // Additional range check: ensure x is strictly within chart area
                    if (x < Context.ChartArea.Left || x > Context.ChartArea.Right)
                    {
                        continue; // Skip grid lines outside chart area
                    }
                    
                    DrawGridLine(dc, x, Context.ChartArea.Top, x, Context.ChartArea.Bottom, pen);
                }
            }
        }

        /// <summary>
        /// Unlike the vertical lines, horizontal lines get only the half-pixel edge test and no
        /// out-of-range test.
        /// </summary>
        private void RenderHorizontalGridLines(DrawingContext dc, Pen pen)
        {
            // For Y-Axis: use aligned values for horizontal grid lines
            // Use the same logic as XAxis but for Y-Axis
            const double EdgeThreshold = 0.5;
            
            var yValues = TickHelper.GetYAxisValues(Context);
            foreach (var yValue in yValues)
            {
                var y = Context.YCoordinateSystem.ValueToPixel(yValue);
                
                // Strict edge exclusion: exclude grid lines too close to chart area edges
                if (Math.Abs(y - Context.ChartArea.Top) < EdgeThreshold ||
                    Math.Abs(y - Context.ChartArea.Bottom) < EdgeThreshold)
                {
                    continue; // Skip grid lines near edges
                }
                // Each horizontal line spans the full width of the plotting area at the pixel row
                // of its value.
                DrawGridLine(dc, Context.ChartArea.Left, y, Context.ChartArea.Right, y, pen);
            }
        }

        private void DrawGridLine(DrawingContext dc, double x1, double y1, double x2, double y2, Pen pen)
        {
            dc.DrawLine(pen, new Point(x1, y1), new Point(x2, y2));
        }
    }
}
