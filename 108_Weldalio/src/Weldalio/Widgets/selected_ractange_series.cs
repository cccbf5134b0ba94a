using System.Windows;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    /// <summary>The rectangle a selection or interval statistic covers on the drawing canvas.</summary>
    public class selected_ractange_data : ISeriesData
    {
        public Rect data;

        public selected_ractange_data(Rect data)
        {
            this.data = data;
        }

        public bool is_empty => data.IsEmpty;
        public double stick_interval { get; set; }
        public double stick_width { get; set; }
    }

    /// <summary>
    /// The selected rectangle DrawingCanvas keeps under its graphics: a solid text-coloured frame with a
    /// dashed bar-coloured frame over it. Written from DrawingCanvas's calls, the older engine's copy
    /// (051) as the guide.
    /// </summary>
    public class selected_ractange_series : BaseSeries
    {
        public override void plot(ISeriesData series_data)
        {
            if (!(series_data is selected_ractange_data data))
                return;
            using (DrawingContext ctx = RenderOpen())
            {
                ctx.DrawRectangle(null, new Pen(Theme.ResourceBrush("Brush.Text"), 2), data.data);
                DashStyle dash = new DashStyle();
                dash.Dashes.Add(2.5);
                ctx.DrawRectangle(null, new Pen(Theme.ResourceBrush("Brush.Bar"), 2) { DashStyle = dash }, data.data);
            }
        }
    }
}
