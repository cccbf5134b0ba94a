/*
 * Draws a plot's axis tick labels: grid_line_count+1 numbers up the left side and along the
 * bottom, stepping evenly from each range's min. On the first pass of the loop, each axis picks a
 * magnitude unit from its range's midpoint through GetUnit. It then writes that unit as a "(unit)"
 * suffix into the matching title on parent_canvas.sup_visual, or strips an old suffix with
 * StripUnit. MatchBigAmount divides every label by the chosen unit's scale. A theme change,
 * delivered as a weak event, refreshes the brush and redraws from visualData.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk;

namespace Module.StarsSkyPicture
{
    public class axis_visual : visual, IWeakEventListener
    {
        Brush brush = QuickBrushes.ModuleForeground;

        public axis_visual()
        {
            // Registering through a weak-event manager means the theme's event source holds no
            // strong reference to this visual.
            ThemeColorEventMananger.AddListener(Theme.current, this);
        }

        void HandleColorProfileChanged(object sender, EventArgs e)
        {
            brush = QuickBrushes.ModuleForeground;

            plot(visualData);
        }

        public override void plot(visual_data data)
        {
            // If data is not a grid_data, axis_data is null and the first use throws. The catch
            // swallows it, so the visual is left with an empty drawing.
            grid_data axis_data = data as grid_data;
            string xUnit = string.Empty;
            string yUnit = string.Empty;

            DrawingContext dc = null;
            try
            {
                dc = RenderOpen();
                // The loop runs i from 0 to grid_line_count inclusive. With grid_line_count 4,
                // plot_width 500 and x range 0..1,000,000, labels sit 100 px apart with values 0,
                // 200,000 … 800,000. The max itself is not labelled.
                double grid_width = parent_canvas.plot_width / (axis_data.grid_line_count + 1);
                double grid_height = parent_canvas.plot_height / (axis_data.grid_line_count + 1);
                // y 轴文字
                double yvalue = (axis_data.y_range.max - axis_data.y_range.min) / (axis_data.grid_line_count + 1);

                // x 轴文字
                double xvalue = (axis_data.x_range.max - axis_data.x_range.min) / (axis_data.grid_line_count + 1);

                double offset_y;
                double offset_x;

                offset_y = parent_canvas.plot_bottom + 4;
                // Y labels start 39 px left of plot_left, and x labels sit 4 px below plot_bottom.
                offset_x = parent_canvas.plot_left - 31 - 8;
                for (int i = 0; i < axis_data.grid_line_count + 1; ++i)
                {
                    //y轴数字
                    double y_content = (double)(axis_data.y_range.min + yvalue * i);
                    if (i == 0)
                    {
                        // The unit depends on the absolute midpoint of the range. For a y range of
                        // 0..1,000,000 the midpoint is 500,000, which selects the 10^4 unit, so
                        // the labels become 0.00, 20.00 … 80.00.
                        yUnit = GetUnit(Math.Abs((axis_data.y_range.max - axis_data.y_range.min) / 2 + axis_data.y_range.min));
                        if (yUnit.Length != 0)
                        {
                            // Everything from the last "(" onward is replaced, so a title ending
                            // in an old unit such as "Amount(x)" becomes "Amount(" + yUnit + ")".
                            int lastIndex = parent_canvas.sup_visual.YAxisStr.LastIndexOf('(');
                            if (lastIndex != -1)
                            {
                                parent_canvas.sup_visual.YAxisStr = parent_canvas.sup_visual.YAxisStr.Substring(0, lastIndex) + "(" + yUnit + ")";
                            }
                            else
                            {
                                parent_canvas.sup_visual.YAxisStr = parent_canvas.sup_visual.YAxisStr + "(" + yUnit + ")";
                            }
                        }
                        else
                        {
                            // With no unit, any earlier unit suffix is removed so the title
                            // matches the unscaled labels.
                            parent_canvas.sup_visual.YAxisStr = StripUnit(parent_canvas.sup_visual.YAxisStr);
                        }
                    }
                    MatchBigAmount(ref y_content, yUnit);
                    //Y轴文字格式化
                    FormattedText y_ft = make_formatted_text(y_content.ToString("F2"), brush, 12);
                    // Y labels count upward from plot_bottom and are centred vertically on each
                    // step; x labels are left-aligned at each step.
                    double y_pos = parent_canvas.plot_bottom -  grid_height * i - y_ft.Height / 2;
                    dc.DrawText(y_ft, new Point(offset_x, y_pos));

                    //x轴数字
                    double x_content = (double)(axis_data.x_range.min + xvalue * i);
                    if (i == 0)
                    {
                        xUnit = GetUnit(Math.Abs((axis_data.x_range.max - axis_data.x_range.min) / 2 + axis_data.x_range.min));
                        if (xUnit.Length != 0)
                        {
                            int lastIndex = parent_canvas.sup_visual.XAxisStr.LastIndexOf('(');
                            if (lastIndex != -1)
                            {
                                parent_canvas.sup_visual.XAxisStr = parent_canvas.sup_visual.XAxisStr.Substring(0, lastIndex) + "(" + xUnit + ")";
                            }
                            else
                            {
                                parent_canvas.sup_visual.XAxisStr = parent_canvas.sup_visual.XAxisStr + "(" + xUnit + ")";
                            }
                        }
                        else
                        {
                            parent_canvas.sup_visual.XAxisStr = StripUnit(parent_canvas.sup_visual.XAxisStr);
                        }
                    }
                    MatchBigAmount(ref x_content, xUnit);
                    //x轴文字格式化
                    FormattedText x_ft = make_formatted_text(x_content.ToString("F2"), brush, 12);
                    double x_pos = parent_canvas.plot_left + grid_width * i ;
                    dc.DrawText(x_ft, new Point(x_pos, offset_y));

                }
            }
            catch (Exception)
            { }
            finally
            {
                // Close commits what was drawn, and it runs even when drawing throws partway.
                if (dc != null)
                    dc.Close();
            }
        }

        /// <summary>
        /// Selects the unit named in MatchBigAmount: the 10^12 unit from 10^11, the 10^8 unit from
        /// 10^7, and the 10^4 unit from 10^4, with no unit below that. For example, 5×10^10 selects
        /// the 10^8 unit, so 1×10^11 is shown as 1000.00.
        /// </summary>
        private string GetUnit(double value)
        {
            if (value >= 100000000000)
            {
                return "\u4e07\u4ebf";
            }
            else if (value >= 10000000 && value < 1000000000000)
            {
                return "\u4ebf";
            }
            else if (value >= 10000 && value < 10000000)
            {
                return "\u4e07";
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Removes a trailing unit suffix such as "(万)" from an axis title, if present.
        /// </summary>
        private string StripUnit(string title)
        {
            // Removes the unit together with both parentheses, which is u.Length + 2 characters.
            // Titles without a matching suffix are returned unchanged.
            foreach (var u in new[] { "\u4e07\u4ebf", "\u4ebf", "\u4e07" })
            {
                if (title.EndsWith("(" + u + ")"))
                {
                    return title.Substring(0, title.Length - u.Length - 2);
                }
            }
            return title;
        }

        private void MatchBigAmount(ref double value, string unit)
        {
            // An empty or unrecognised unit leaves the value as it is.
            if (unit == string.Empty)
                return;
            if (unit == "\u4e07\u4ebf")
            {
                value = value / 1000000000000;
            }
            else if (unit == "\u4ebf")
            {
                value = value / 100000000;
            }
            else if (unit == "\u4e07")
            {
                value = value / 10000;
            }
        }

        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object source, EventArgs e)
        {
            HandleColorProfileChanged(source, e);
            // Returning true tells the weak-event manager that the event was handled.
            return true;
        }
    }
}
