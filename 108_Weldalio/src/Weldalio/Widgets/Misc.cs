using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Layout and pixel helpers of the chart engine (axes, grid lines and series of this part):
    /// ratio lists that cut an axis into sections, and coordinates snapped to whole pixels or
    /// pixel centres so that one-pixel lines stay sharp.
    /// </summary>
    public static class Misc
    {
        /// <summary>Candle widths of the zoom steps, widest first; paired by index with point_intervals.</summary>
        public static readonly double[] point_widths = new double[] { 37, 27, 19, 13, 9, 7, 5, 3, 1, 1, 1 };
        /// <summary>The gap after a candle at each zoom step.</summary>
        public static readonly double[] point_intervals = new double[] { 7, 6, 5, 4, 3, 3, 2, 2, 2, 1, 0 };

        /// <summary>A leading 0, then segment_count equal shares: 4 gives [0, .25, .25, .25, .25].</summary>
        public static List<double> average_layout(int segment_count)
        {
            var ratios = new List<double> { 0 };
            for (int i = 0; i < segment_count; i++)
                ratios.Add(1.0 / segment_count);
            return ratios;
        }

        public static List<double> average_layout(uint segment_count)
        {
            return average_layout((int)segment_count);
        }

        /// <summary>
        /// A new share on its listing day: a Shanghai or Shenzhen A-share whose name begins with 'N'
        /// (051's older Misc.IsNewStock). A bad security or an empty name is not one.
        /// </summary>
        public static bool IsNewStock(string name, Weldalio.Core.Security security)
        {
            if (Weldalio.Core.Security.IsNullOrBad(security) || string.IsNullOrEmpty(name))
                return false;
            if (!security.Market.IsOneOf(Weldalio.DataModel.Business.Markets.ShanghaiStockA, Weldalio.DataModel.Business.Markets.ShenzhenStockA))
                return false;
            return name[0] == 'N';
        }

        /// <summary>A leading 0, then each weight over their sum: [1, 3] gives [0, .25, .75].</summary>
        public static List<double> convert_to_actual_layout_ex(List<double> user_layout)
        {
            return convert_to_actual_layout(user_layout, user_layout.Sum());
        }

        /// <summary>A leading 0, then each weight over the given total.</summary>
        public static List<double> convert_to_actual_layout(List<double> user_layout, double percentage_sum)
        {
            var ratios = new List<double> { 0 };
            ratios.AddRange(user_layout.Select(p => p / percentage_sum));
            return ratios;
        }

        /// <summary>Whole pixels, never left of or above the origin: 12.7 gives 12, -3.2 gives 0.</summary>
        public static double fix_position_value(double native)
        {
            return Math.Max(0, (int)native);
        }

        /// <summary>One pixel less than the whole part, never below 0: 10.9 gives 9.</summary>
        public static double fix_delta_value(double native)
        {
            return Math.Max(0, (int)native - 1);
        }

        /// <summary>The pixel centre of the whole part (5.8 gives 5.5); 0 for anything below 2.</summary>
        public static double fix_delta_yvalue(double native)
        {
            double centre = (int)native + 0.5;
            return centre >= 2 ? centre : 0;
        }

        public static Point fix_point(Point p)
        {
            return new Point(fix_position_value(p.X), fix_position_value(p.Y));
        }

        /// <summary>A grid line's end: both coordinates on pixel centres.</summary>
        public static Point fix_gridline_point(Point p)
        {
            return new Point(fix_delta_yvalue(p.X), fix_delta_yvalue(p.Y));
        }

        /// <summary>A series line's end: both coordinates on the centre of the pixel they fall in.</summary>
        public static Point fix_new_point(Point p)
        {
            return new Point(Math.Floor(p.X) + 0.5, Math.Floor(p.Y) + 0.5);
        }

        /// <summary>A horizontal line's end: only the height moves to a pixel centre.</summary>
        public static Point fix_y_point(Point p)
        {
            return new Point(p.X, Math.Floor(p.Y) + 0.5);
        }
    }
}
