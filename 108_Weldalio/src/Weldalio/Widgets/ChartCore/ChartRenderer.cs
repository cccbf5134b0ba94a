/*
 * Abstract base for chart renderers: subclasses implement Render and hit-testing through
 * GetDataPointAt, and share two helpers. ApplyDownsampling reduces data to a point budget derived
 * from pixel width, and FindIndexAtPosition maps a screen point inside the chart area to a data
 * index through the RenderContext. Host and Context start as null despite their non-null types and
 * must be assigned before rendering; FindIndexAtPosition returns null while Context is unset.
 */
using System;
using System.Windows;

namespace Weldalio.Widgets.ChartCore
{
    public abstract class ChartRenderer
    {
        public VisualHost Host { get; set; } = null!;

        public RenderContext Context { get; set; } = null!; 
        public abstract void Render(ChartData data, ChartOptions options);
        public abstract DataPoint GetDataPointAt(Point position, ChartData data);

        public bool EnableDownsampling { get; set; } = true;
        public double DownsamplingDensity { get; set; } = 1.5;
        public int MinDownsamplingPoints { get; set; } = 200;
        public bool AutoClearHost { get; set; } = true;
        public DownsamplingMethod DownsamplingMethod { get; set; }

        protected ChartData ApplyDownsampling(ChartData data, double targetPixelWidth)
        {
            if (!EnableDownsampling || data == null || targetPixelWidth <= 0)
                return data;

            // The budget is pixels times density, truncated and raised to at least
            // MinDownsamplingPoints: 800 px × 1.5 gives 1200 points, while 100 px gives 150, which
            // is raised to 200.
            int targetPoints = (int)(targetPixelWidth * DownsamplingDensity);
            // Ensure we have at least MinDownsamplingPoints
            targetPoints = Math.Max(MinDownsamplingPoints, targetPoints);

            // Data already within budget is returned as the same instance, not copied.
            if (data.XValues.Count <= targetPoints)
                return data;

            return DataDownsampler.Downsample(data, targetPoints, DownsamplingMethod);
        }

        protected int? FindIndexAtPosition(Point position, ChartData data)
        {
            if (Context == null) return null;
            if (position.X < Context.ChartArea.Left ||
                position.X > Context.ChartArea.Right ||
                position.Y < Context.ChartArea.Top ||
                position.Y > Context.ChartArea.Bottom)
                return null;

            if (Context.XCoordinateSystem != null)
            {
                var index = Context.XCoordinateSystem.FindIndexAtPixel(position.X, data.XValues.Count);
                
                if (index.HasValue && Context.XRange != null)
                {
                    // The visible range is rounded inward, e.g. an XRange of 2.3 to 9.7 allows
                    // indices 3 through 9, so an index of 12 becomes 9.
                    int min = (int)Math.Ceiling(Context.XRange.Min);
                    int max = (int)Math.Floor(Context.XRange.Max);
                    int clamped = Math.Max(min, Math.Min(max, index.Value));
                    
                    // A final clamp into the data's bounds; with empty XValues this yields -1.
                    if (clamped < 0) clamped = 0;
                    if (clamped >= data.XValues.Count) clamped = data.XValues.Count - 1;
                    
                    return clamped;
                }
                
                // Without an XRange the index is returned unclamped.
                return index;
            }
            return null;
        }
    }
}
