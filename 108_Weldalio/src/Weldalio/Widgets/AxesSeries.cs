using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The axes of a ChartCanvas drawn as one series: the time axis below the plot area, the left
    /// value axis and the right one (on the left in that layout), each with its labels at the
    /// ratio lists the packs set (a leading 0, then the share of each section).
    /// </summary>
    public class AxesSeries : BaseSeries
    {
        private List<double> _x_ratios = Misc.average_layout(1);
        private List<double> _y_ratios = Misc.average_layout(1);

        public List<double> x_ratios { set { _x_ratios = value; } }
        public List<double> y_ratios { set { _y_ratios = value; } }

        public override void plot(ISeriesData series_data)
        {
            using (DrawingContext dc = RenderOpen())
            {
                ChartCanvas canvas = parent_canvas;
                // the time axis needs the row below the plot area
                if (canvas.plot_margin_y > 8)
                    canvas.axis_x.plot_to_dc(dc, canvas.axis_x_area, axis_position.bottom, _x_ratios);
                if (canvas.axis_y_area == new Rect(0, 0, 0, 0) && canvas.axis_ya_area == new Rect(0, 0, 0, 0))
                    return;
                canvas.axis_y.plot_to_dc(dc, canvas.axis_y_area, axis_position.left, _y_ratios);
                axis_position ya_side = canvas.axis_ya_area_type == AxisAreaLayoutType.axis_ya_on_left ? axis_position.left : axis_position.right;
                // while the left axis spans the call auction, the right one draws without it (a solid line)
                double auction_max = canvas.axis_y.auction_max;
                if (auction_max > 0)
                    canvas.axis_ya.auction_max = double.NaN;
                canvas.axis_ya.plot_to_dc(dc, canvas.axis_ya_area, ya_side, _y_ratios);
                if (auction_max > 0)
                    canvas.axis_ya.auction_max = auction_max;
            }
        }
    }
}
