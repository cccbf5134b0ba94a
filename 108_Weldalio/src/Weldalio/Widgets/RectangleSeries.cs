using System;
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The band a range selection or a highlighted span shades over the whole plot height, from
    /// linestart to lineend (canvas x), in the brush of DrawBrushKey; drawn only while can_plot.
    /// </summary>
    public class RectangleSeries : BaseSeries
    {
        public bool can_plot = false;
        public double linestart { get; set; }
        public double lineend { get; set; }
        public string DrawBrushKey { get; set; } = "statistic.Background";

        public override void plot(ISeriesData series_data)
        {
            using (DrawingContext dc = RenderOpen())
            {
                if (!can_plot || linestart == lineend)
                    return;
                Rect plot = parent_canvas.plot_area;
                double left = Math.Min(linestart, lineend);
                dc.DrawRectangle(Theme.ResourceBrush(DrawBrushKey), null, new Rect(left, plot.Top, Math.Abs(lineend - linestart), plot.Height));
            }
        }
    }
}
