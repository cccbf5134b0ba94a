/*
 * Rebuilds chart drawings from stored time and price pairs, and gathers drawings for XML storage.
 * Each PropertiesGraphics class captures a drawn shape's points through init_param. Its
 * CreateGraphics reads list_time_with_price back on the current chart, turning each time into an x
 * position and each price, scaled by a get_right_value factor from the first entry, into a y
 * position. It then builds a new shape carrying the stored width, color, fuquan_state, version and
 * ID. selected_ractange_data and selected_ractange_series carry and paint a dashed selection
 * rectangle, and SerializationHelper collects each canvas child's serialized form into one array
 * that XmlSerializer writes under a Graphics root.
 */
using Weldalio;
using Weldalio.Sdk;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Serialization;

namespace Weldalio.Widgets
{
  /// <summary>
  /// Stored form of a horizontal line, rebuilt from a single time and price pair.
  /// </summary>
  public class PropertiesGraphicsHorizonLine : PropertiesGraphicsBase
  {
    /// <summary>
    /// XmlSerializer needs this parameterless constructor to create the object when reading it
    /// back; the fields are then filled from the XML.
    /// </summary>
    public PropertiesGraphicsHorizonLine()
    {
    }
    /// <summary>
    /// Hands init_param a one-point list holding only the line's start; End is not captured.
    /// </summary>
    public PropertiesGraphicsHorizonLine(GraphicsHorizonLine line)
    {
      List<Point> datas = new List<Point>();
      datas.Add(line.Start);
      init_param(line, datas);
    }
    /// <summary>
    /// Uses only the first entry of list_time_with_price; later entries are counted but ignored,
    /// and an empty list leaves the start at (-1, -1).
    /// </summary>
    public override GraphicsBase CreateGraphics()
    {
      int index = 0;
      Point start_pt = new Point(-1, -1);
      // With the candle chart visible, the stored time is parsed from its decimal text; otherwise
      // from_garvitia_time decodes it.
      bool bcandle = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible;
      int group_id = drawline_instance.get_instance()._Widget.candle_group_id;
      candle_info info = candle_instance.get_instance().get_candle_info(group_id);
      double g_CandleWidth = (double)0;
      if (bcandle)
      {
        g_CandleWidth = info.point_width + info.interval_width;
      }
      else
      {
        g_CandleWidth = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x_area.Width / 240.0;
      }
      foreach (struct_time_price l in list_time_with_price)
      {
        DateTime time = new DateTime();
        time = new DateTime();
        if (index == 0)
        {
          if (bcandle)
          {
            time = TryParseExactDateTime(l.time.ToString());
          }
          else
          {
            time = Helpers.from_garvitia_time(l.time);
          }
          double point_x = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(time);
          // The stored price is multiplied by the factor get_right_value returns for that time and
          // open price before it is mapped to a y pixel; for example, a price of 10 with a factor
          // of 1.2 is plotted at the y for 12.
          double point_y = drawline_instance.get_instance()._Widget.get_point_y_from_price(l.price * get_right_value(time, l.open_price, index));
          start_pt = new Point(point_x, point_y);
        }
        index++;
      }
      GraphicsHorizonLine horizon_line = new GraphicsHorizonLine(start_pt, lineWidth, objectColor, fuquan_state, version, false);
      // An ID of 0 is not copied, so the new shape keeps whatever Id its constructor gave it.
      if (ID != 0)
      {
        horizon_line.Id = ID;
      }
      return horizon_line;
    }
    /// <summary>
    /// Public read/write wrapper over lineWidth, which XmlSerializer writes and reads as an
    /// element; ObjectColor below does the same for objectColor.
    /// </summary>
    public double LineWidth
    {
      get
      {
        return lineWidth;
      }
      set
      {
        lineWidth = value;
      }
    }
    public System.Windows.Media.Color ObjectColor
    {
      get
      {
        return objectColor;
      }
      set
      {
        objectColor = value;
      }
    }
  }
  /// <summary>
  /// Stored form of a two-point line whose second point may be an absolute time or a step count
  /// from the first.
  /// </summary>
  public class PropertiesGraphicsLine : PropertiesGraphicsBase
  {
    public PropertiesGraphicsLine()
    {
    }
    /// <summary>
    /// Captures start and end in that order, so CreateGraphics reads the start from entry 0 and the
    /// end from entry 1.
    /// </summary>
    public PropertiesGraphicsLine(GraphicsLine line)
    {
      List<Point> datas = new List<Point>();
      datas.Add(line.Start);
      datas.Add(line.End);
      init_param(line, datas);
    }
    /// <summary>
    /// Entry 0 fixes the start and records its time, its axis index and its price factor; entry 1
    /// fixes the end, and entries past the second are ignored. A list with fewer than two entries
    /// leaves each missing point at (-1, -1).
    /// </summary>
    public override GraphicsBase CreateGraphics()
    {
      int index = 0;
      Point start_pt = new Point(-1, -1);
      Point end_pt = new Point(-1, -1);
      bool bcandle = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible;
      int group_id = drawline_instance.get_instance()._Widget.candle_group_id;
      candle_info info = candle_instance.get_instance().get_candle_info(group_id);
      // Pixel width of one step, used to turn a step count into an x distance: bar width plus gap
      // on the candle chart, else the axis area width divided by 240, so an axis 960 wide gives 4.
      double g_CandleWidth = -1.0;
      if (bcandle)
      {
        g_CandleWidth = info.point_width + info.interval_width;
      }
      else
      {
        g_CandleWidth = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x_area.Width / 240.0;
      }
      DateTime s_time = new DateTime();
      int b_index = -1;
      double start_open = 0.0;

      foreach (struct_time_price l in list_time_with_price)
      {
        DateTime time = new DateTime();
        if (index == 0)
        {
          if (bcandle)
          {
            time = TryParseExactDateTime(l.time.ToString());
          }
          else
          {
            time = Helpers.from_garvitia_time(l.time);
          }
          s_time = time;
          double point_x = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(time);
          // Axis index of the start time, used below to tell whether counting steps from the start
          // runs past the last scale.
          b_index = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.value_to_index(time);
          // Kept so the end price is scaled with the start's factor rather than its own, which
          // puts both ends on the same basis.
          start_open = get_right_value(time, l.open_price, index);
          double point_y = drawline_instance.get_instance()._Widget.get_point_y_from_price(l.price * start_open);
          start_pt = new Point(point_x, point_y);
        }
        else if (index == 1)
        {
          double point_x = 0.0;
          // Values above 100000000 are decoded as absolute times; smaller ones are read as a step
          // count from the start and turned into a time by long_distance_to_time.
          if (l.time > 100000000L)
          {
            time = Helpers.from_garvitia_time(l.time);
          }
          else
          {
            long days = l.time;
            time = long_distance_to_time(days, s_time, g_CandleWidth);

          }
          // Because && binds tighter than ||, this holds for a step count when either the start
          // index plus the count, or the count alone, exceeds the number of axis scales; x is then
          // extrapolated from the start, so a start index of 90, a count of 20, 100 scales and a
          // width of 4 give start.X + 80.
          if (l.time <= 100000000L && (b_index >= 0 && b_index + l.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count || l.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count))
          {
            point_x = start_pt.X + g_CandleWidth * l.time;
          }
          else
          {
            // A step count whose computed time came back in year 1, the value of
            // default(DateTime), is also placed by extrapolation instead of through the time axis.
            if (l.time <= 100000000L && time.Year == 1)
              point_x = start_pt.X + g_CandleWidth * l.time;
            else
              point_x = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(time);
          }
          double point_y = drawline_instance.get_instance()._Widget.get_point_y_from_price(l.price * start_open);
          end_pt = new Point(point_x, point_y);
        }
        index++;
      }
      GraphicsLine line = new GraphicsLine(start_pt, end_pt, lineWidth, objectColor, fuquan_state, version, false);
      if (ID != 0)
      {
        line.Id = ID;
      }
      return line;
    }
    public double LineWidth
    {
      get
      {
        return lineWidth;
      }
      set
      {
        lineWidth = value;
      }
    }
    public System.Windows.Media.Color ObjectColor
    {
      get
      {
        return objectColor;
      }
      set
      {
        objectColor = value;
      }
    }
  }
  /// <summary>
  /// Stored form of a rectangle, kept as two opposite corners.
  /// </summary>
  public class PropertiesGraphicsRectangle : PropertiesGraphicsBase
  {
    public PropertiesGraphicsRectangle()
    {
    }
    /// <summary>
    /// Corners go in as (Left, Top) then (Right, Bottom), so entry 0 becomes the first corner and
    /// entry 1 the opposite one.
    /// </summary>
    public PropertiesGraphicsRectangle(GraphicsRectangle rectangle)
    {
      List<Point> datas = new List<Point>();
      datas.Add(new Point(rectangle.Left, rectangle.Top));
      datas.Add(new Point(rectangle.Right, rectangle.Bottom));
      init_param(rectangle, datas);
    }
    /// <summary>
    /// Follows the same steps as PropertiesGraphicsLine.CreateGraphics, then passes the two points'
    /// coordinates as the rectangle's corners; both corners take the first corner's price factor.
    /// </summary>
    public override GraphicsBase CreateGraphics()
    {
      int index = 0;
      Point start_pt = new Point(-1, -1);
      Point end_pt = new Point(-1, -1);
      bool bcandle = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible;
      int group_id = drawline_instance.get_instance()._Widget.candle_group_id;
      candle_info info = candle_instance.get_instance().get_candle_info(group_id);
      double g_CandleWidth = -1.0;
      if (bcandle)
      {
        g_CandleWidth = info.point_width + info.interval_width;
      }
      else
      {
        g_CandleWidth = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x_area.Width / 240.0;
      }
      DateTime s_time = new DateTime();
      int b_index = -1;
      double start_open = 0.0;

      foreach (struct_time_price l in list_time_with_price)
      {
        DateTime time = new DateTime();
        if (index == 0)
        {
          if (bcandle)
          {
            time = TryParseExactDateTime(l.time.ToString());
          }
          else
          {
            time = Helpers.from_garvitia_time(l.time);
          }
          s_time = time;
          double point_x = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(time);
          b_index = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.value_to_index(time);
          start_open = get_right_value(time, l.open_price, index);
          double point_y = drawline_instance.get_instance()._Widget.get_point_y_from_price(l.price * start_open);
          start_pt = new Point(point_x, point_y);
        }
        else if (index == 1)
        {
          double point_x = 0.0;
          if (l.time > 100000000L)
          {
            time = Helpers.from_garvitia_time(l.time);
          }
          else
          {
            long days = l.time;
            time = long_distance_to_time(days, s_time, g_CandleWidth);

          }
          if (l.time <= 100000000L && (b_index >= 0 && b_index + l.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count || l.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count))
          {
            point_x = start_pt.X + g_CandleWidth * l.time;
          }
          else
          {
            if (l.time <= 100000000L && time.Year == 1)
              point_x = start_pt.X + g_CandleWidth * l.time;
            else
              point_x = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(time);
          }
          double point_y = drawline_instance.get_instance()._Widget.get_point_y_from_price(l.price * start_open);
          end_pt = new Point(point_x, point_y);
        }
        index++;
      }
      GraphicsRectangle rectangle = new GraphicsRectangle(start_pt.X, start_pt.Y, end_pt.X, end_pt.Y, lineWidth, objectColor, fuquan_state, version, false);
      if (ID != 0)
      {
        rectangle.Id = ID;
      }
      return rectangle;
    }
    public double LineWidth
    {
      get
      {
        return lineWidth;
      }
      set
      {
        lineWidth = value;
      }
    }
    public System.Windows.Media.Color ObjectColor
    {
      get
      {
        return objectColor;
      }
      set
      {
        objectColor = value;
      }
    }
  }
  /// <summary>
  /// Stored form of a line segment, kept as its start and end points.
  /// </summary>
  public class PropertiesGraphicsSegLine : PropertiesGraphicsBase
  {
    public PropertiesGraphicsSegLine()
    {
    }
    public PropertiesGraphicsSegLine(GraphicsSegLine line)
    {
      List<Point> datas = new List<Point>();
      datas.Add(line.Start);
      datas.Add(line.End);
      init_param(line, datas);
    }
    /// <summary>
    /// Same two-entry reconstruction as PropertiesGraphicsLine.CreateGraphics, with the end's y
    /// mapped from its price times the start's factor.
    /// </summary>
    public override GraphicsBase CreateGraphics()
    {
      int index = 0;
      Point start_pt = new Point(-1, -1);
      Point end_pt = new Point(-1, -1);
      bool bcandle = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible;
      int group_id = drawline_instance.get_instance()._Widget.candle_group_id;
      candle_info info = candle_instance.get_instance().get_candle_info(group_id);
      double g_CandleWidth = -1.0;
      if (bcandle)
      {
        g_CandleWidth = info.point_width + info.interval_width;
      }
      else
      {
        g_CandleWidth = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x_area.Width / 240.0;
      }
      DateTime s_time = new DateTime();
      int b_index = -1;
      double start_open = 0.0;

      foreach (struct_time_price l in list_time_with_price)
      {
        DateTime time = new DateTime();
        if (index == 0)
        {
          if (bcandle)
          {
            time = TryParseExactDateTime(l.time.ToString());
          }
          else
          {
            time = Helpers.from_garvitia_time(l.time);
          }
          s_time = time;
          double point_x = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(time);
          b_index = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.value_to_index(time);
          start_open = get_right_value(time, l.open_price, index);
          double point_y = drawline_instance.get_instance()._Widget.get_point_y_from_price(l.price * start_open);
          start_pt = new Point(point_x, point_y);
        }
        else if (index == 1)
        {
          double point_x = 0.0;
          if (l.time > 100000000L)
          {
            time = Helpers.from_garvitia_time(l.time);
            point_x = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(time);
          }
          else
          {
            long days = l.time;
            time = long_distance_to_time(days, s_time, g_CandleWidth);

          }
          if (l.time <= 100000000L && (b_index >= 0 && b_index + l.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count || l.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count))
          {
            point_x = start_pt.X + g_CandleWidth * l.time;
          }
          else
          {
            if (l.time <= 100000000L && time.Year == 1)
              point_x = start_pt.X + g_CandleWidth * l.time;
            else
              point_x = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(time);
          }
          double point_y = drawline_instance.get_instance()._Widget.get_point_y_from_price(l.price * start_open);
          end_pt = new Point(point_x, point_y);
        }
        index++;
      }
      GraphicsSegLine line = new GraphicsSegLine(start_pt, end_pt, lineWidth, objectColor, fuquan_state, version, false);
      if (ID != 0)
      {
        line.Id = ID;
      }
      return line;
    }
    public double LineWidth
    {
      get
      {
        return lineWidth;
      }
      set
      {
        lineWidth = value;
      }
    }
    public System.Windows.Media.Color ObjectColor
    {
      get
      {
        return objectColor;
      }
      set
      {
        objectColor = value;
      }
    }
  }
  /// <summary>
  /// Series data holding one rectangle; the stick interval and width exposed for ISeriesData are
  /// fixed at 0, and their setters discard values.
  /// </summary>
  public class selected_ractange_data : ISeriesData
  {
    public Rect data;
    public selected_ractange_data(Rect data)
    {
      this.data = data;
    }
    /// <summary>
    /// Rect.IsEmpty is true only for Rect.Empty, not for a rectangle of zero width or height.
    /// </summary>
    public bool is_empty
    {
      get
      {
        return data.IsEmpty;
      }
    }
    public double stick_interval
    {
      get
      {
        return 0.0;
      }
      set
      {
      }
    }
    public double stick_width
    {
      get
      {
        return 0.0;
      }
      set
      {
      }
    }
  }
  /// <summary>
  /// Series that paints the selection rectangle and does not react to mouse movement.
  /// </summary>
  public class selected_ractange_series : BaseSeries
  {
    public selected_ractange_series()
      : base()
    {
    }
    /// <summary>
    /// Reports an offset of 0 for every input.
    /// </summary>
    public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time)
    {
      return 0;
    }
    /// <summary>
    /// series_data must be a selected_ractange_data; any other type becomes null through the as
    /// cast, and reading data.data then throws NullReferenceException.
    /// </summary>
    public override void plot(ISeriesData series_data)
    {
      selected_ractange_data data = series_data as selected_ractange_data;
      DrawingContext ctx = this.RenderOpen();
      // The solid outline is drawn first and the dashed outline over it on the same rect, so the
      // gaps in the dashes show the first color and the border alternates two colors.
      ctx.DrawRectangle(null, new Pen(Theme.ResourceBrush("Brush.Text"), 2), data.data);
      DashStyle dash = new DashStyle();
      // A single dash entry makes dash and gap equal, and WPF scales dash lengths by the pen
      // thickness, so with a thickness of 2 each is 5 units long.
      dash.Dashes.Add(2.5);
      Pen selected_line = new Pen(Theme.ResourceBrush("Brush.Bar"), 2) { DashStyle = dash };
      ctx.DrawRectangle(null, selected_line, data.data);
      ctx.Close();
    }
  }
  /// <summary>
  /// Root object for XML storage of a canvas's drawings; the root element is named Graphics.
  /// </summary>
  [XmlRoot("Graphics")]
  public class SerializationHelper
  {
    private PropertiesGraphicsBase[] graphics;
    /// <summary>
    /// Parameterless constructor that XmlSerializer needs when reading.
    /// </summary>
    public SerializationHelper()
    {
    }
    /// <summary>
    /// Every child must be a GraphicsBase, or the cast throws InvalidCastException. The array is
    /// sized to the child count and filled from the front, so null results leave trailing null
    /// slots; for example, 5 children with one null result fill slots 0 to 3 and leave slot 4 null.
    /// </summary>
    public SerializationHelper(VisualCollection collection)
    {
      if (collection == null)
      {
        throw new ArgumentNullException("collection");
      }
      this.graphics = new PropertiesGraphicsBase[collection.Count];
      int index = 0;
      foreach (var child in collection)
      {
        PropertiesGraphicsBase properties = ((GraphicsBase)child).CreateSerializedObject();
        if (properties != null) this.graphics[index++] = properties;
      }
    }
    /// <summary>
    /// XmlSerializer can only write and read array elements whose runtime type appears in this
    /// list, and each entry's element name defaults to its type name, so a new PropertiesGraphics
    /// type needs its own entry here.
    /// </summary>
    [XmlArrayItem(typeof(PropertiesGraphicsEllipse))]
    [XmlArrayItem(typeof(PropertiesGraphicsLine))]
    [XmlArrayItem(typeof(PropertiesGraphicsSegLine))]
    [XmlArrayItem(typeof(PropertiesGraphicsChengYaAnalysis))]
    [XmlArrayItem(typeof(PropertiesGraphicsGoldenAnalysis))]
    [XmlArrayItem(typeof(PropertiesGraphicsHorizonLine))]
    [XmlArrayItem(typeof(PropertiesGraphicsVerticalLine))]
    [XmlArrayItem(typeof(PropertiesGraphicsArrowLine))]
    [XmlArrayItem(typeof(PropertiesGraphicsRectangle))]
    [XmlArrayItem(typeof(PropertiesGraphicsHalfLine))]
    [XmlArrayItem(typeof(PropertiesGraphicsParallelLine))]
    [XmlArrayItem(typeof(PropertiesGraphicsFibonacciLine))]
    [XmlArrayItem(typeof(PropertiesGraphicsPeriodLine))]
    [XmlArrayItem(typeof(PropertiesGraphicsFibPeriodLine))]
    [XmlArrayItem(typeof(PropertiesGraphics3LangLine))]
    [XmlArrayItem(typeof(PropertiesGraphics5LangLine))]
    [XmlArrayItem(typeof(PropertiesGraphics8LangLine))]
    [XmlArrayItem(typeof(PropertiesGraphicsText))]
    [XmlArrayItem(typeof(PropertiesGraphicsAmplitudeRuler))]
    [XmlArrayItem(typeof(PropertiesGraphicsTimeRuler))]
    [XmlArrayItem(typeof(PropertiesGraphicsWaveRuler))]
    [XmlArrayItem(typeof(PropertiesGraphicsSpeedResistance))]
    [XmlArrayItem(typeof(PropertiesGraphicsChannelLine))]
    [XmlArrayItem(typeof(PropertiesGraphicsGannLine))]
    public PropertiesGraphicsBase[] Graphics
    {
      get
      {
        return this.graphics;
      }
      set
      {
        this.graphics = value;
      }
    }
  }
}
