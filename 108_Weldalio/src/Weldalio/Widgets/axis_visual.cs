/*
 * Draws the numeric tick labels for a grid chart: y labels to the left of the plot and x labels
 * under it, one per grid interval. Each label starts at the range minimum and steps evenly across
 * the range. For each axis, plot picks a large-number unit from the range midpoint, scales every
 * label by it, and rewrites the matching axis title on parent_canvas.sup_visual so it ends in that
 * unit or has none. DoThemeColorChanged refreshes the text brush and replots the stored
 * visualData.
 */
using System;

namespace Weldalio.Widgets
{
    using System.Windows;
    using System.Windows.Media;
    using Weldalio.UI;

    public class axis_visual : visual
    {
        /// <summary>
        /// Label brush, read from the theme at construction and again on theme change.
        /// </summary>
        private Brush brush = Theme.Brushes[BrushKeys.C2];
        public axis_visual():base()
        {
            
        }

        public void DoThemeColorChanged()
        {           
            brush = Theme.Brushes[BrushKeys.C2];
            this.plot(this.visualData);
        }

        /// <summary>
        /// data is expected to be a grid_data. Any exception while drawing is swallowed, and the
        /// finally still closes the context, so whatever was drawn before it stays.
        /// </summary>
        public override void plot(visual_data data)
        {
            grid_data grid_plot_data = data as grid_data;
            string xUnit = string.Empty;
            string yUnit = string.Empty;

            DrawingContext axis_context = null;
            try
            {
                axis_context = this.RenderOpen();

                // The plot is split into grid_line_count+1 equal intervals; e.g. a width of 400
                // with 3 grid lines gives 100 px per step.
                double x_dis = this.parent_canvas.plot_width / (grid_plot_data.grid_line_count + 1);
                double y_dis = this.parent_canvas.plot_height / (grid_plot_data.grid_line_count + 1);

                // Value step per interval; e.g. a y range of 0..200 with 3 grid lines gives 50.
                double y_unit_dis = (grid_plot_data.y_range.max - grid_plot_data.y_range.min) / (grid_plot_data.grid_line_count + 1);
                double x_unit_dis = (grid_plot_data.x_range.max - grid_plot_data.x_range.min) / (grid_plot_data.grid_line_count + 1);

                // x labels sit 4 px below the plot bottom, and y labels start 39 px left of
                // plot_left.
                double yText_y_value = this.parent_canvas.plot_bottom + 4;
                double xText_x_value = this.parent_canvas.plot_left - 31 - 8;

                // drawing
                for (int i = 0; i < grid_plot_data.grid_line_count + 1; i++)
                {
                    // i runs from 0 to grid_line_count, so labels go from min up to max minus one
                    // step; max itself is never labelled.
                    var yvalue = grid_plot_data.y_range.min + y_unit_dis * i;
                    if (i == 0)
                    {
                        // The unit is chosen once per plot from the absolute midpoint of the
                        // range; e.g. 0..200000 has midpoint 100000, which gives "万".
                        yUnit = this.GetUnit(Math.Abs((grid_plot_data.y_range.max - grid_plot_data.y_range.min) / 2 + grid_plot_data.y_range.min));

                        if (yUnit.Length != 0)
                        {
                            // Everything from the last '(' on is replaced by the new unit; without
                            // a '(' the unit is appended, so "Amount" becomes "Amount(万)".
                            int str_lastIndex = parent_canvas.sup_visual.YAxisStr.LastIndexOf('(');
                            if (str_lastIndex != -1)
                            {
                                parent_canvas.sup_visual.YAxisStr = parent_canvas.sup_visual.YAxisStr.Substring(0, str_lastIndex) + "(" + yUnit + ")";
                            }
                            else
                            {
                                parent_canvas.sup_visual.YAxisStr = parent_canvas.sup_visual.YAxisStr + "(" + yUnit + ")";
                            }                            
                        }
                        else
                        {
                            // With no unit needed, a suffix left by an earlier plot is removed.
                            parent_canvas.sup_visual.YAxisStr = this.StripUnit(parent_canvas.sup_visual.YAxisStr);
                        }
                       
                    }
                    // e.g. 150000 with "万" becomes 15 and prints as "15.00".
                    this.MatchBigAmount(ref yvalue, yUnit);
                    var true_orgText_y = Theme.Fonts.MakeFormattedText(yvalue.ToString("F2"), this.brush, 12);

                    // y labels climb from the plot bottom, centred vertically on their grid line.
                    double textY = parent_canvas.plot_bottom - y_dis * i - true_orgText_y.Height / 2;
                    axis_context.DrawText(true_orgText_y, new Point(xText_x_value, textY));

                    var xvalue = grid_plot_data.x_range.min + x_unit_dis * i;
                    if (i == 0)
                    {
                        xUnit = this.GetUnit(Math.Abs((grid_plot_data.x_range.max - grid_plot_data.x_range.min) / 2 + grid_plot_data.x_range.min));

                        if (xUnit.Length != 0)
                        {
                            int str_lastIndex = parent_canvas.sup_visual.XAxisStr.LastIndexOf('(');
                            if (str_lastIndex != -1)
                            {
                                parent_canvas.sup_visual.XAxisStr = parent_canvas.sup_visual.XAxisStr.Substring(0, str_lastIndex) + "(" + xUnit + ")";
                            }
                            else
                            {
                                parent_canvas.sup_visual.XAxisStr = parent_canvas.sup_visual.XAxisStr + "(" + xUnit + ")";
                            }
                        }
                        else
                        {
                            parent_canvas.sup_visual.XAxisStr = this.StripUnit(parent_canvas.sup_visual.XAxisStr);
                        }
                    }
                    this.MatchBigAmount(ref xvalue, xUnit);
                    var true_orgText_x = Theme.Fonts.MakeFormattedText(xvalue.ToString("F2"), this.brush, 12);
                    double textX = parent_canvas.plot_left + x_dis * i;
                    axis_context.DrawText(true_orgText_x, new Point(textX, yText_y_value));
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                // Closing the context commits the drawn content to the visual.
                if (axis_context != null)
                    axis_context.Close();
            }
        }

        /// <summary>
        /// Picks the unit from the magnitude alone; values below 1e4, including negatives, get
        /// none.
        /// </summary>
        private string GetUnit(double value)
        {
            if (value >= 1e+11)
            {
                return "万亿";
            }
            if (1e+7 <= value && value < 1e+11)
            {
                return "亿";
            }
            if (value >= 1e+4 && value < 1e+7)
            {
                return "万";
            }
            return string.Empty;
        }

        /// <summary>
        /// Removes a trailing unit suffix such as "(万)" from an axis title, if present.
        /// </summary>
        private string StripUnit(string title)
        {
            foreach (var u in new[] { "万亿", "亿", "万" })
            {
                if (title.EndsWith("(" + u + ")"))
                {
                    // Cuts off the unit and its two parentheses, so "Amount(万)" becomes "Amount".
                    return title.Substring(0, title.Length - u.Length - 2);
                }
            }
            return title;
        }

        /// <summary>
        /// The divisor does not always match GetUnit's threshold; e.g. 5e7 gets "亿", is divided by
        /// 1e8, and shows as 0.50.
        /// </summary>
        private void MatchBigAmount(ref double value, string unit)
        {
            if (unit == string.Empty)
            {
                return;
            }
            if (unit == "万亿")
            {
                value = value / 1e+12;
            }
            else if(unit == "亿")
            {
                value = value / 1e+8;
            }else if(unit == "万")
            {
                value = value / 1e+4;
            }
        }
    }
}
