/*
 * Provides the shared base for saved line drawings, the entry type they store, and a two-point
 * amplitude ruler. init_param turns a drawn graphic's screen points into list_time_with_price. It
 * records one anchor entry with an absolute time, price and open price, then one entry per
 * remaining point holding a rounded bar offset from the anchor. Each subclass's CreateGraphics
 * reads that list back through get_right_value, long_distance_to_time and TryParseExactDateTime to
 * rebuild pixel points. All coordinate conversions go through the drawline_instance and
 * candle_instance singletons, so results depend on the chart shown at the moment of the call.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Module.Charting
{
    /// <summary>
    /// Each subclass captures a graphic through init_param in its constructor and rebuilds it in
    /// CreateGraphics; both steps use the list kept here.
    /// </summary>
    public abstract class PropertiesGraphicsBase
    {
        /// <summary>
        /// 0 means no ID; subclasses copy only a non-zero ID onto the rebuilt graphic.
        /// </summary>
        public int ID;
        public string name;
        public bool selected;
        public double lineWidth;
        public Color objectColor;
        private int _fuquan_state = 0;

        /// <summary>
        /// Reads always return 1 and writes are discarded, so the version copied in init_param has
        /// no effect on what is passed on.
        /// </summary>
        public int version { get { return 1; } set { } }
        /// <summary>
        /// In candle view, init_param overwrites this with the current candle info's right_opt
        /// status.
        /// </summary>
        public int fuquan_state { get => _fuquan_state; set { _fuquan_state = value; } }
        // 获取线段坐标
        public List<struct_time_price> list_time_with_price = new List<struct_time_price>();
        public double kline_distance_count; //相对间距

        //1是否是用户画线后修改的参数，只有修改curline 是true，
        //从数据库换出去的是false,其他都是true
        public bool _is_uesr_change_drawline;

        public abstract GraphicsBase CreateGraphics();

        /// <summary>
        /// Tests only X against the plot area's left and right edges (inclusive) and returns the
        /// first match. It returns (-1, -1) when no point is inside, and init_param treats that as
        /// nothing visible.
        /// </summary>
        public Point find_first_point(List<Point> list_point)
        {
            Rect plot_area = drawline_instance.get_instance().
                   get_cur_main_chart().canvas.plot_area;

            foreach (var item in list_point)
            {
                if (item.X >= plot_area.Left && item.X <= plot_area.Right)
                {
                    return item;
                }
            }
            return new Point(-1, -1);
        }

        /// <summary>
        /// Appends to list_time_with_price instead of clearing it, so it relies on the fresh empty
        /// list a new object starts with.
        /// </summary>
        public void init_param(GraphicsBase line, List<Point> list_point)
        {
            Point first_point = list_point[0];
            // For a GraphicsHorizonLine, list_point[0] stays the anchor and is not removed from
            // the list, so it is stored a second time as an offset entry (offset 0).
            if (!(line is GraphicsHorizonLine))
            {//水平线存储只第一个点
                first_point = find_first_point(list_point);
                // List.Remove drops the first equal point, so the remaining points keep their
                // original relative order after the anchor.
                list_point.Remove(first_point);
            }

            int group_id = drawline_instance.get_instance()._Widget.candle_group_id;
            candle_info candleinfo = candle_instance.get_instance().get_candle_info(group_id);

            // When no point lies inside the plot area, the line's previously saved list is taken
            // over as the same list object, so an off-screen line keeps its last known placement.
            if (first_point.X == -1 && first_point.Y == -1
                && line.last_list_time_with_price != null)
            {
                list_time_with_price = line.last_list_time_with_price;
            }
            else
            {
                bool horizon_style = drawline_instance.get_instance().
                                  get_cur_page_candle_DrawingCanvas().IsVisible;//true 横坐标刻度不会节约,k线详情

                double y_price = drawline_instance.get_instance()._Widget.
                    get_y_price_from_point(first_point.Y);
                DateTime draw_line_time;

                //获取该点的时间,需要考虑分时图线要转化分钟信息
                draw_line_time = drawline_instance.get_instance()._Widget.get_x_time_from_point
                     (first_point.X, true);

                // The open price at the anchor's time is saved so that get_right_value can later
                // detect that the price series has been rescaled.
                double y_open_price = drawline_instance.get_instance()._Widget.
                    get_y_open_price_from_point(draw_line_time);

                if (horizon_style)
                {
                    // The anchor becomes a 12-digit yyyyMMddHHmm number. If the conversion throws,
                    // int_time stays 0.
                    string time_string = draw_line_time.ToString("yyyyMMddHHmm");
                    Int64 int_time = 0;
                    try
                    {
                        int_time = Convert.ToInt64(time_string);
                    }
                    catch (Exception)
                    {
                    }

                    list_time_with_price.Add(new struct_time_price(int_time, y_price, y_open_price));
                }
                else
                {
                    list_time_with_price.Add(new struct_time_price(
                    Helpers.to_garvitia_time(draw_line_time), y_price, y_open_price));
                }
                double per_line_distance = -1;
                //画线在k线详情和分时上两种不同坐标系进行转化
                if (horizon_style)
                {
                    per_line_distance = candleinfo.point_width +
                        candleinfo.interval_width;
                }
                else
                {
                    // The bar step here divides the axis width by the axis's own count, so the
                    // pixel distances measured below are counted in axis scales.
                    per_line_distance = drawline_instance.get_instance().
                        get_cur_main_chart().canvas.axis_x_area.Width /
                        drawline_instance.get_instance().get_cur_main_chart().
                        canvas.axis_x.get_count();
                }


                foreach (Point each_point in list_point)
                {
                    int index = 0;
                    // Distances are measured in pixels from the anchor, so points left of it get
                    // negative offsets.
                    double fdist = each_point.X - first_point.X;
                    // Rounds half away from zero. With an 8 px step, 37 px gives 4.625 + 0.5 =
                    // 5.125, which truncates to 5; -37 px gives -5.125, which truncates to -5.
                    if (fdist >= 0)
                    {
                        index = (int)(fdist / per_line_distance + 0.5);
                    }
                    else
                    {
                        index = (int)(fdist / per_line_distance - 0.5);
                    }

                    //price
                    double price = drawline_instance.get_instance()._Widget.
                        get_y_price_from_point(each_point.Y);

                    //时间，按照画线相对间距来算
                    DateTime noraml_date_time = drawline_instance.get_instance()._Widget.
                        get_x_time_from_point_ex(each_point.X, true, index, drawline_instance.get_instance()._Widget.get_x_time_from_point
(first_point.X, true));

                    //open price
                    double open_price = drawline_instance.get_instance()._Widget.
                        get_y_open_price_from_point(noraml_date_time);

                    // Only the bar offset is stored as the time, not the computed date. On redraw
                    // the point therefore follows the anchor by bar count. The date is used only
                    // to look up the open price.
                    list_time_with_price.Add(new struct_time_price(
                    (System.Int64)index, price, open_price));
                }
            }


            // Style and identity are copied from the drawn graphic so that CreateGraphics can pass
            // them on unchanged.
            this.lineWidth = line.LineWidth;
            this.objectColor = line.ObjectColor;
            this.ID = line.Id;
            this.name = line.Name;
            this.fuquan_state = line.fuquan_state;
            this.selected = line.IsSelected;
            this.version = line.version;
            // In candle view the adjustment state comes from the current candle info, overriding
            // the value copied from the line just above.
            if (drawline_instance.get_instance().
                get_cur_page_candle_DrawingCanvas().IsVisible)
            {
                this.fuquan_state = (int)candleinfo.right_opt.Status;
            }
        }

        /// <summary>
        /// Returns the factor that stored prices are multiplied by. index must be a valid position
        /// in list_time_with_price. Example: current open 12 and stored cur_open_price 8 give 1.5.
        /// </summary>
        public double get_right_value(DateTime time, double cur_open_price, int index)
        {
            double cur_open_price_first = drawline_instance.get_instance()._Widget.
                                        get_y_open_price_from_point(time);

            double right_value = 1;
            // A stored open price of 0 or less, or one equal to the current open, leaves the
            // factor at 1.
            if (this.list_time_with_price[index].open_price > 0
                   && this.list_time_with_price[index].open_price !=
                     cur_open_price_first)
            {
                right_value = cur_open_price_first / cur_open_price;
            }

            return right_value;
        }
        /// <summary>
        /// Turns a bar offset from start_time into a date. Offsets above 100000000 are decoded as
        /// absolute times. A result with year 1 is a marker that callers check to fall back to
        /// pixel placement.
        /// </summary>
        public DateTime long_distance_to_time(long distance_count,
                  DateTime start_time,
                  double per_distance)
        {
            if (distance_count > 100000000)
            {
                return Helpers.from_garvitia_time(distance_count);
            }

            date_time_discrete_axis axisx = drawline_instance.
                      get_instance().get_cur_main_chart().canvas.axis_x;

            int index = axisx.value_to_index(start_time);

            // This branch is taken when start_time is not on the current axis or the offset would
            // reach before the axis start. It then looks for the date in a candle series cache
            // instead.
            if (index == -1 || index + distance_count < 0)
            {
                //需要穿透到分时主图,拿到数据点集合
                Widget child_main_widget = drawline_instance.get_instance().
                      get_cur_main_chart_widget();

                if (child_main_widget != null && child_main_widget is chart_group_Widget)
                {
                    foreach (ChartWidget child in (child_main_widget as
                        chart_group_Widget).chart_grid.Children)
                    {
                        // Only the first child holding a CandlePack is used; the method returns
                        // from inside the loop.
                        if (child.series_pack is CandlePack)
                        {
                            System.Collections.Generic.List<System.DateTime> datelist =
                                (child.series_pack as
                                 CandlePack).group_main_series_cache_dic.
                                Keys.ToList();

                            index = datelist.BinarySearch(start_time);
                            if (index < 0)
                            {
                                // A missing date yields the complement of its insertion position.
                                // For example, insertion position 3 comes back as -4, and ~(-4)
                                // gives 3.
                                index = ~index;
                            }
                            //BinarySearch对于数组，采用折半查找法，查找指定数值,
                            //找到返回该索引，不同时返回一个负数，
                            //该负数的绝对值为正确索引后移1位！（从0开始计数）

                            index += (int)distance_count;
                            // After adding the offset, the index is clamped to the cached dates,
                            // so an offset past either end returns the first or last date.
                            if (index < 0)
                            {
                                index = 0;
                            }
                            else if (index >= datelist.Count)
                            {
                                index = datelist.Count - 1;
                            }
                            return datelist[index];
                        }
                    }

                    // Returned when the grouped widget holds no candle series.
                    return new DateTime(1, 1, 1);
                }
            }
            else
            {
                // index is non-negative here, because every case with index + distance_count < 0
                // took the branch above. Only reaching the scale count matters, and it returns the
                // year-1 marker.
                index += (int)distance_count;
                if (index < 0)
                {
                    index = 0;
                }
                else if (index >= axisx.get_scales().Count)
                {
                    return new DateTime(1, 1, 1);
                }
            }

            return axisx.index_to_value(index);
        }

        /// <summary>
        /// Tries minute precision first, then day precision. A 12-digit value parses with the first
        /// format and an 8-digit value with the second; anything else returns DateTime's default
        /// with year 1.
        /// </summary>
        public DateTime TryParseExactDateTime(string time)
        {
            try
            {
                return DateTime.ParseExact(time.ToString(), "yyyyMMddHHmm",
                    System.Globalization.CultureInfo.CurrentCulture);
            }
            catch
            {
            }

            try
            {
                return DateTime.ParseExact(time.ToString(), "yyyyMMdd",
                    System.Globalization.CultureInfo.CurrentCulture);
            }
            catch
            {

            }

            return new DateTime();
        }

    }
    /// <summary>
    /// This is a class, so entries are shared by reference. Lists taken over from
    /// last_list_time_with_price therefore refer to the same entry objects.
    /// </summary>
    public class struct_time_price
    {
        public Int64 time; // 时间或者相对刻度数
        /// <summary>
        /// Multiplied by get_right_value's factor when redrawn, so it stays relative to the stored
        /// open price.
        /// </summary>
        public double price; //尺度，尺度很重要，相对复权用到
        public double open_price;

        /// <summary>
        /// All three values start at -1. A -1 open price fails get_right_value's positive check,
        /// which keeps the factor at 1.
        /// </summary>
        public struct_time_price()
        {
            this.time = -1;
            this.price = -1;
            this.open_price = -1;
        }

        public struct_time_price(Int64 ti, double pr, double op)
        {
            this.time = ti;
            this.price = pr;
            this.open_price = op;
        }
    }

    /// <summary>
    /// The same capture and rebuild scheme as the multi-point lines, but for a ruler with just a
    /// start point and an end point.
    /// </summary>
    public class PropertiesGraphicsAmplitudeRuler : PropertiesGraphicsBase
    {
        public PropertiesGraphicsAmplitudeRuler()
            : base()
        {
        }
        /// <summary>
        /// Start is listed first, but if it is outside the plot area horizontally, End becomes the
        /// anchor and Start is stored as its offset.
        /// </summary>
        public PropertiesGraphicsAmplitudeRuler(GraphicsAmplitudeRuler line)
        {
            List<Point> list_point = new List<Point>();
            list_point.Add(line.Start);
            list_point.Add(line.End);

            init_param(line, list_point);
        }
        /// <summary>
        /// Only entries 0 and 1 produce points; the result is a new GraphicsAmplitudeRuler.
        /// </summary>
        public override GraphicsBase CreateGraphics()
        {
            int start_point_count = 0;//是鼠标拖拽开始坐标，还是相对于开始坐标的距离值
            Point point1 = new Point(-1, -1);
            Point point2 = new Point(-1, -1);
            bool horizon_style = drawline_instance.get_instance().
                              get_cur_page_candle_DrawingCanvas().IsVisible;//true 横坐标刻度不会节约,k线详情
            //在分时界面获取api数据，需要设定点宽度和刻度数
            int group_id = drawline_instance.get_instance()._Widget.candle_group_id;
            candle_info candleinfo = candle_instance.get_instance().get_candle_info(group_id);

            double per_line_distance = -1;
            //画线在k线详情和分时上两种不同坐标系进行转化
            if (horizon_style)
            {
                per_line_distance = candleinfo.point_width + candleinfo.interval_width;
            }
            else
            {
                // Unlike the multi-point line classes, the step here uses the axis's count,
                // matching the step init_param used when storing offsets.
                per_line_distance = drawline_instance.get_instance().
                    get_cur_main_chart().canvas.axis_x_area.Width /
                    drawline_instance.get_instance().get_cur_main_chart().
                    canvas.axis_x.get_count();
            }


            DateTime start_time = new DateTime();

            int start_index = -1;
            double start_open_price = 0;

            foreach (var time_price in list_time_with_price)
            {
                DateTime draw_line_time = new DateTime();


                if (start_point_count == 0)
                {
                    if (horizon_style)
                    {
                        draw_line_time = TryParseExactDateTime(time_price.time.ToString());
                    }
                    else
                    {
                        draw_line_time = Helpers.from_garvitia_time(time_price.time);
                    }
                    start_time = draw_line_time;

                    start_index = drawline_instance.get_instance().
                        get_cur_main_chart().canvas.axis_x.value_to_index(draw_line_time);

                    double x = drawline_instance.get_instance()._Widget.
                        get_point_x_from_datetime(draw_line_time);


                    // The ratio comes from the anchor entry and is also applied to the end point's
                    // price.
                    start_open_price = get_right_value(draw_line_time, time_price.open_price, start_point_count);

                    double y = drawline_instance.get_instance()._Widget.
                        get_point_y_from_price(time_price.price * start_open_price);
                    point1 = new Point(x, y);
                }
                else if (start_point_count == 1)
                {
                    double x = 0;
                    double y = 0;

                    // Absolute time above 100000000; otherwise a bar offset resolved through
                    // long_distance_to_time.
                    if (time_price.time > 100000000)
                    {
                        draw_line_time = Helpers.from_garvitia_time(time_price.time);
                    }
                    else
                    {
                        draw_line_time = long_distance_to_time(time_price.time, start_time,
                      per_line_distance);
                    }


                    // Example: with start_index -1, an offset of 50 and 40 scales, the point is
                    // extrapolated from point1.X.
                    if (time_price.time <= 100000000
                        && ((start_index >= 0 && start_index + time_price.time >
                      drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count)
                      || time_price.time > drawline_instance.get_instance().
                      get_cur_main_chart().canvas.axis_x.get_scales().Count))
                    {//按偏移量定点

                        x = point1.X + per_line_distance * time_price.time;
                    }
                    else if (time_price.time <= 100000000 && draw_line_time.Year == 1)
                    {//按偏移量定点
                        x = point1.X + per_line_distance * time_price.time;
                    }
                    else
                    {
                        x = drawline_instance.get_instance()._Widget.
                    get_point_x_from_datetime(draw_line_time);
                    }

                    y = drawline_instance.get_instance()._Widget.
                    get_point_y_from_price(time_price.price * start_open_price);

                    point2 = new Point(x, y);
                }
                // Entries after the second still pass through the loop but set no point.
                start_point_count++;
            }

            GraphicsBase g = new GraphicsAmplitudeRuler(point1, point2,
                this.lineWidth,
                this.objectColor, fuquan_state, version, false);
            // An ID of 0 is treated as unset and not copied.
            if (this.ID != 0)
            {
                g.Id = this.ID;
            }
            return g;
        }
        /// <summary>
        /// These properties wrap the base fields that are passed to the rebuilt ruler.
        /// </summary>
        public double LineWidth { get => lineWidth; set => lineWidth = value; }
        public Color ObjectColor { get => objectColor; set => objectColor = value; }
    }
}
