/*
 * Draws a three-line channel on the chart canvas from three stored points: a main line through the
 * first and second points, a parallel line through the third point, and a mirrored line at the
 * same horizontal distance on the other side of the main line. The stored points are never
 * extended; the two private helpers stretch each line to the plot-area borders of the current main
 * chart every time Draw or Contains runs, and both run the same sequence of calls so the clickable
 * strokes match the drawn ones. The constructor and handle dragging pass X through the shared
 * drawline_instance's make_point_fix_line before storing. Move and MoveLineWhenPush shift the
 * backing fields directly.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.Widgets
{
  /// <summary>
  /// 通道线
  /// </summary>
  public class GraphicsChannelLine : GraphicsBase
  {
    /// <summary>
    /// 隐藏属性
    /// </summary>
    private Point _first_point;

    /// <summary>
    /// 隐藏属性
    /// </summary>
    private Point _second_point;

    /// <summary>
    /// 隐藏属性
    /// </summary>
    private Point _third_point;

    /// <summary>
    /// 初始化
    /// </summary>
	public GraphicsChannelLine(Point firstPoint, Point secondPoint, Point third_point, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false)
	{
      
      //换算预处理
      firstPoint.X = drawline_instance.get_instance().make_point_fix_line(firstPoint.X);
      secondPoint.X = drawline_instance.get_instance().make_point_fix_line(secondPoint.X);
      third_point.X = drawline_instance.get_instance().make_point_fix_line(third_point.X);
      // Point is a value type, so the X values adjusted above live only in these parameter copies;
      // they are stored here, and the Y values are kept exactly as passed in.
      first_point = firstPoint;
      second_point = secondPoint;
      this.third_point = third_point;
      graphicsLineWidth = lineWidth;
      graphicsObjectColor = objectColor;
      this.fuquan_state = fuquan_state;
      this.version = version;

      // RefreshDrawing is called only after the points, width, colour, flags, Id and Name are all
      // assigned.
      Id = 47;
      Name = "通道线";

      RefreshDrawing();
	}

    /// <summary>
    /// Default channel: main line from (0,0) to (100,100) with the third point at (100,100), on the
    /// main line itself; width 1, yellow, fuquan_state 0, version 1. These points still go through
    /// the X adjustment in the main constructor.
    /// </summary>
    public GraphicsChannelLine():this(new Point(0, 0), new Point(100, 100), new Point(100, 100), 1,Colors.Yellow, 0, 1)
    {}

    /// <summary>
    /// Shifts all three points left by offset on X only, writing the backing fields because a Point
    /// returned by a property is a copy whose X cannot be assigned; unlike Move it neither saves
    /// nor calls RefreshDrawing.
    /// </summary>
    public override void MoveLineWhenPush(double offset)
    {
      _first_point.X -= offset;
      _second_point.X -= offset;
      _third_point.X -= offset;
    }

    /// <summary>
    /// 起始点
    /// </summary>
    public Point first_point
    {
      // The setters of all three point properties store the value as is, with no X adjustment and
      // no redraw; MoveHandleTo does both itself.
      get { return _first_point; }
      set
      {
        _first_point = value;
      }
    }
    /// <summary>
    /// 结束点
    /// </summary>
    public Point second_point
    {
      get { return _second_point; }
      set
      {
        _second_point = value;
      }
    }

    /// <summary>
    /// 平行点
    /// </summary>
    public Point third_point
    {
      get { return _third_point; }
      set
      {
        _third_point = value;
      }
    }

    /// <summary>
    /// 绘图
    /// </summary>
    /// <param name="drawingContext"></param>
    public override void Draw(DrawingContext drawingContext)
      {
        if (drawingContext == null)
        {
          throw new ArgumentNullException("drawingContext");
        }

        //绘制线段
        Point pt_left = first_point;
        // Seeded with the stored points so that when first_point is not right of second_point the
        // helper keeps this order; otherwise it swaps them.
        Point pt_right = second_point;
        get_segline_start_end_point(first_point, second_point, ref pt_left, ref pt_right);
            
        drawingContext.DrawLine(Weldalio.UI.Factory.CreateFrozenPen(Weldalio.UI.Factory.CreateFrozenSolidColorBrush(ObjectColor),
            ActualLineWidth), pt_left, pt_right);

      //绘制平行线
      Point pt_parallel_left = first_point;
      Point pt_parallel_right = second_point;
      // The unextended first and second points give only the direction here; the helper replaces
      // both with the ends of the line through third_point.
      get_second_segline_start_end_point(third_point, ref pt_parallel_left, ref pt_parallel_right);
      drawingContext.DrawLine(Weldalio.UI.Factory.CreateFrozenPen(Weldalio.UI.Factory.CreateFrozenSolidColorBrush(ObjectColor),
          ActualLineWidth), pt_parallel_left, pt_parallel_right);

      //计算出一条直线，这条直线与 first_point-second_point相垂直，并且经过third_point
      double k_f = (pt_right.Y - pt_left.Y) / (pt_right.X - pt_left.X);//当前直线斜率
      // k_f is the signed slope of the extended main line. pt_x_tmp is where it reaches
      // third_point's height, dis is third_point's horizontal offset from it, and pt_new_x lies
      // the same distance on the other side. Example: main line through (0,0) and (10,10), third
      // point (8,2): pt_x_tmp = 2, dis = 6, pt_new_x = -4, so the mirrored line runs through
      // (-4,2).
      double pt_x_tmp = (third_point.Y - pt_left.Y) / k_f + pt_left.X;//延长线，与当前直线的交点
      double dis = third_point.X - pt_x_tmp;
      // For a level main line k_f is 0 and the X above is not finite; the call below then reflects
      // Y instead (main at Y 100, third point at Y 80 gives 120), and the helper's level branch
      // reads only pt.Y. The pair passed in now holds the first parallel's ends and serves only as
      // the direction.
      double pt_new_x = pt_x_tmp - dis;

      //绘制平行线
      get_second_segline_start_end_point(new Point(pt_new_x, k_f == 0 ? 2 * pt_left.Y - third_point.Y : third_point.Y), ref pt_parallel_left, ref pt_parallel_right);
      drawingContext.DrawLine(Weldalio.UI.Factory.CreateFrozenPen(Weldalio.UI.Factory.CreateFrozenSolidColorBrush(ObjectColor),
          ActualLineWidth), pt_parallel_left, pt_parallel_right);

        // Anything base.Draw renders is layered over the three lines drawn above.
        base.Draw(drawingContext);

      return;
    }



    /// <summary>
    /// 根据给定的两个数据点，获取这两个点连线的延长线在坐标轴两侧的端点
    /// </summary>
    /// <param name="pt_left"></param>
    /// <param name="pt_right"></param>
    private void get_segline_start_end_point(Point pt_start, Point pt_end, ref Point pt_left, ref Point pt_right)
    {
      // Reorders only when start is right of end; otherwise pt_left and pt_right keep the values
      // the caller seeded, so callers pass the same two points in both forms. With equal X the
      // slope below divides by zero and is infinite, or NaN if the points coincide.
      if (pt_start.X > pt_end.X)
      {
        pt_left = pt_end;
        pt_right = pt_start;
      }

      //计算斜率
      double k = Math.Abs(pt_left.Y - pt_right.Y) / Math.Abs(pt_left.X - pt_right.X);

      //********************************************************
      //设坐标左侧区域的最右边的x位置为axis_left,与x轴的交点为ptx,区域的左上角y坐标为axis_top,
      //示意:根据实际峰状图与坐标布局关系,有:
      // ptx.x=axis_left.x      
      //
      //    ax --->
      //ay  ---------               
      //    |     | |
      //    |     | |                      
      //    ---------
      //    |      axis_top
      //P=ptx
      //根据斜率有如下关系:
      //(pt_left.y-ptx.y)/(pt_left.x-ptx.x)=(pt_left.y-ptx.y)/(pt_left.x-axis_left.x)=k
      ChartCanvas parent_canvas = drawline_instance.get_instance().get_cur_main_chart().canvas;

      //先考虑水平的情况
      if (pt_left.Y == pt_right.Y)
      {
        // Level line: spans from the plot's left edge, taken as axis_y_area.Width +
        // jihe_area.Width, across plot_area.Width, keeping its Y.
        pt_left.X = parent_canvas.axis_y_area.Width + parent_canvas.jihe_area.Width;
        pt_right.X = pt_left.X + parent_canvas.plot_area.Width;
        return;
      }

      //考虑垂直情况
      if (pt_left.Y < pt_right.Y)
      {
          //从左边开始
          var px = k * (pt_left.X - parent_canvas.axis_y_area.Width - parent_canvas.jihe_area.Width);
          // Y grows downward, so this branch is a line falling to the right. px is the Y change
          // when walking back to the left edge; if that stays within axis_y_area.Top the line
          // exits through the left edge, else through the top. Example: left edge 50, top 0, k 1,
          // point (150,200): px = 100, so the end becomes (50,100).
          if (px <= pt_left.Y - parent_canvas.axis_y_area.Top)
          {
              pt_left.X = parent_canvas.axis_y_area.Width + parent_canvas.jihe_area.Width;
              pt_left.Y = pt_left.Y - px;
          }
          else
          {
              pt_left.X = pt_left.X - (pt_left.Y - parent_canvas.axis_y_area.Top) / k;
              pt_left.Y = parent_canvas.axis_y_area.Top;
          }
          // Keeps the left end from lying left of the plot's left edge.
          if (pt_left.X < parent_canvas.axis_y_area.Width + parent_canvas.jihe_area.Width)
          {
              pt_left.X = parent_canvas.axis_y_area.Width + parent_canvas.jihe_area.Width;
          }

          // py is the horizontal run down to axis_y_area.Bottom; if it fits before plot_area.Right
          // the line ends on the bottom border, otherwise on the right border with Y found from k.
          double py = (parent_canvas.axis_y_area.Bottom - pt_right.Y) / k;
          if (py <= parent_canvas.plot_area.Right - pt_right.X)
          {
              pt_right.Y = parent_canvas.axis_y_area.Bottom;
              pt_right.X = pt_right.X + py;
          }
          else
          {
              pt_right.Y = pt_right.Y + (parent_canvas.plot_area.Right - pt_right.X) * k;
              pt_right.X = parent_canvas.plot_area.Right;
          }
          return;
      }

      //考虑左斜的情况
      //从左边开始
      var px2 = k * (pt_left.X - parent_canvas.axis_y_area.Width - parent_canvas.jihe_area.Width);
      // Rising line: the left end leaves through the left edge or the bottom, the right end
      // through the top or the right edge, and the left Y is also capped at plot_area.Bottom.
      if (px2 <= parent_canvas.axis_y_area.Bottom - pt_left.Y)
      {
        pt_left.X = parent_canvas.axis_y_area.Width + parent_canvas.jihe_area.Width;
        pt_left.Y = pt_left.Y + px2;
      }
      else
      {
          pt_left.X = pt_left.X - (parent_canvas.axis_y_area.Bottom - pt_left.Y) / k;
          pt_left.Y = parent_canvas.axis_y_area.Bottom;
      }
      if (pt_left.X < parent_canvas.axis_y_area.Width + parent_canvas.jihe_area.Width)
      {
        pt_left.X = parent_canvas.axis_y_area.Width + parent_canvas.jihe_area.Width;
      }


      if (pt_left.Y > parent_canvas.plot_area.Bottom)
      {
        pt_left.Y = parent_canvas.plot_area.Bottom;
      }

        //当右侧超出控件的实际盒子(y轴>=控件宽度指定的位置)时
        var py2 = (pt_right.Y - parent_canvas.axis_y_area.Top) / k;
      // py2 is the horizontal run from the right point up to axis_y_area.Top.
      if (py2 <= parent_canvas.plot_area.Right - pt_right.X)
      {
        pt_right.Y = parent_canvas.axis_y_area.Top;
        pt_right.X = pt_right.X + py2;
      }
      else
      {
        pt_right.Y = pt_right.Y - (parent_canvas.plot_area.Right - pt_right.X) * k;
        pt_right.X = parent_canvas.plot_area.Right;
      }
    }

    /// <summary>
    /// 根据给定的一个数据点和斜率，获取这个点向两边的延长线在坐标轴两侧的端点
    /// </summary>
    /// <param name="pt"></param>
    /// <param name="pt_left"></param>
    /// <param name="pt_right"></param>
    private void get_second_segline_start_end_point(Point pt, ref Point pt_left, ref Point pt_right)
    {
        //调换左右
        if (pt_left.X > pt_right.X)
        {
            // Only the direction of the incoming pair is used; ordering it by X lets the Y
            // comparison below pick the branch, and then both are overwritten with the ends of a
            // line of slope k through pt.
            Point temp = pt_left;
            pt_left = pt_right;
            pt_right = temp;
        }

      //计算斜率
      double k = Math.Abs(pt_left.Y - pt_right.Y) / Math.Abs(pt_left.X - pt_right.X);

      //********************************************************
      //设坐标左侧区域的最右边的x位置为axis_left,与x轴的交点为ptx,区域的左上角y坐标为axis_top,
      //示意:根据实际峰状图与坐标布局关系,有:
      // ptx.x=axis_left.x      
      //
      //    ax --->
      //ay  ---------               
      //    |     | |
      //    |     | |                      
      //    ---------
      //    |      axis_top
      //P=ptx
      //根据斜率有如下关系:
      //(pt_left.y-ptx.y)/(pt_left.x-ptx.x)=(pt_left.y-ptx.y)/(pt_left.x-axis_left.x)=k
      ChartCanvas parent_canvas = drawline_instance.get_instance().get_cur_main_chart().canvas;

      //先考虑水平的情况
      if (pt_left.Y == pt_right.Y)
      {
        // Level direction: the result is a full-width line at pt.Y whatever pt.X is, which the
        // mirrored line relies on when its X is not finite.
        pt_left.X = parent_canvas.axis_y_area.Width + parent_canvas.jihe_area.Width;
        pt_right.X = pt_left.X + parent_canvas.plot_area.Width;
        pt_left.Y = pt.Y;
        pt_right.Y = pt.Y;
        return;
      }

      //考虑垂直情况
      if (pt_left.Y < pt_right.Y)
      {
        //从左边开始
        var px = k * (pt.X - parent_canvas.axis_y_area.Width - parent_canvas.jihe_area.Width);
        // Same border tests as get_segline_start_end_point, but measured from pt instead of from
        // the pair's own ends.
        if (px <= pt.Y - parent_canvas.axis_y_area.Top)
        {
          pt_left.X = parent_canvas.axis_y_area.Width + parent_canvas.jihe_area.Width;
          pt_left.Y = pt.Y - px;
        }
        else
        {
          pt_left.X = pt.X - (pt.Y - parent_canvas.axis_y_area.Top) / k;
          pt_left.Y = parent_canvas.axis_y_area.Top;
        }
        if (pt_left.X < parent_canvas.axis_y_area.Width + parent_canvas.jihe_area.Width)
        {
          pt_left.X = parent_canvas.axis_y_area.Width + parent_canvas.jihe_area.Width;
        }

        var py = (parent_canvas.axis_y_area.Bottom - pt.Y) / k;
        if (py <= parent_canvas.plot_area.Right - pt.X)
        {
          pt_right.Y = parent_canvas.axis_y_area.Bottom;
          pt_right.X = pt.X + py;
        }
        else
        {
          pt_right.Y = pt.Y + (parent_canvas.plot_area.Right - pt.X) * k;
          pt_right.X = parent_canvas.plot_area.Right;
        }
        return;
      }

      //考虑左斜的情况
      //从左边开始
      var px2 = k * (pt.X - parent_canvas.axis_y_area.Width - parent_canvas.jihe_area.Width);
      // Rising direction, measured from pt: left end on the left edge or bottom, capped at
      // plot_area.Bottom; right end on the top or right edge.
      if (px2 <= parent_canvas.axis_y_area.Bottom - pt.Y)
      {
        pt_left.X = parent_canvas.axis_y_area.Width + parent_canvas.jihe_area.Width;
        pt_left.Y = pt.Y + px2;
      }
      else
      {
          pt_left.X = pt.X - (parent_canvas.axis_y_area.Bottom - pt.Y) / k;
        pt_left.Y = parent_canvas.axis_y_area.Bottom;
      }
      if (pt_left.X < parent_canvas.axis_y_area.Width + parent_canvas.jihe_area.Width)
      {
        pt_left.X = parent_canvas.axis_y_area.Width + parent_canvas.jihe_area.Width;
      }


      if (pt_left.Y > parent_canvas.plot_area.Bottom)
      {
        pt_left.Y = parent_canvas.plot_area.Bottom;
      }

      var py2 = (pt.Y - parent_canvas.axis_y_area.Top) / k;
      if (py2 <= parent_canvas.plot_area.Right - pt.X)
      {
        pt_right.Y = parent_canvas.axis_y_area.Top;
        pt_right.X = pt.X + py2;
      }
      else
      {
        pt_right.Y = pt.Y - (parent_canvas.plot_area.Right - pt.X) * k;
        pt_right.X = parent_canvas.plot_area.Right;
      }
    }

    /// <summary>
    /// 判断某个点是否被该图形包含，或者与该图形相交
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    public override bool Contains(Point point, bool show_tip = false)
    {
      // When before_contains returns false the strokes are not tested at all.
      if (!before_contains(point))
      {
        return false;
      }

      //绘制线段
      Point pt_first = this.first_point;
      Point pt_second = this.second_point;
      // pt_first and pt_second are reused as in-out pairs: after the parallel call they hold that
      // line's ends, which then give the direction for the mirrored line, the same order as in
      // Draw.
      Point pt_left = pt_first;
      Point pt_right = pt_second;
      get_segline_start_end_point(pt_first, pt_second, ref pt_left, ref pt_right);
        
      LineGeometry main_line = new LineGeometry(pt_left, pt_right);

      //绘制平行线
      get_second_segline_start_end_point(third_point, ref pt_first, ref pt_second);
      LineGeometry parallel_line = new LineGeometry(pt_first, pt_second);

      //计算出一条直线，这条直线与 first_point-second_point相垂直，并且经过third_point
      double k_f = (pt_right.Y - pt_left.Y) / (pt_right.X - pt_left.X);//当前直线斜率
      double pt_x_tmp = (third_point.Y - pt_left.Y) / k_f + pt_left.X;//延长线，与当前直线的交点
      double dis = third_point.X - pt_x_tmp;
      double pt_new_x = pt_x_tmp - dis;

      //绘制平行线
      get_second_segline_start_end_point(new Point(pt_new_x, k_f == 0 ? 2 * pt_left.Y - third_point.Y : third_point.Y), ref pt_first, ref pt_second);

      LineGeometry mirrored_line = new LineGeometry(pt_first, pt_second);


        // A point is on the channel when it lies within LineHitTestWidth of any of the three
        // extended lines; the black pen only sets the stroke width for the geometry test.
        return main_line.StrokeContains(Weldalio.UI.Factory.CreateFrozenPen(Weldalio.UI.Factory.CreateFrozenSolidColorBrush(
                  Colors.Black), LineHitTestWidth), point) ||
                  parallel_line.StrokeContains(Weldalio.UI.Factory.CreateFrozenPen(Weldalio.UI.Factory.CreateFrozenSolidColorBrush(
                  Colors.Black), LineHitTestWidth), point) ||
                  mirrored_line.StrokeContains(Weldalio.UI.Factory.CreateFrozenPen(Weldalio.UI.Factory.CreateFrozenSolidColorBrush(
                  Colors.Black), LineHitTestWidth), point);
    }

    public override PropertiesGraphicsBase CreateSerializedObject()
    {
      // Returns the properties object built from this instance for serialization.
      return new PropertiesGraphicsChannelLine(this);
    }

    //************** 处理锚点 Starts***************
    public override int HandleCount
    {
      get
      {
        // Three handles, numbered 1 to 3, matching first_point, second_point and third_point.
        return 3;
      }
    }
    public override Point GetHandle(int handleNumber)
    {
      // Any handle number other than 1 and 2 maps to third_point.
      if (handleNumber == 1)
      {
        return first_point;
      }
      else if (handleNumber == 2)
      {
        return second_point;
      }
      else
      {
        return third_point;
      }
    }
    public override int MakeHitTest(Point point)
    {
      if (IsSelected)
      {
        // Handles are tested only while selected and take priority over the body; the result is
        // the handle number, 0 for a hit on any channel line via Contains, or -1 for a miss.
        for (int i = 1; i <= HandleCount; i++)
        {
          if (GetHandleRectangle(i).Contains(point))
            return i;
        }
      }
      if (Contains(point))
        return 0;
      return -1;
    }

    public override bool IntersectsWith(Rect rectangle)
    {
      RectangleGeometry r = new RectangleGeometry(rectangle);
      // Only the stored first–second segment, widened by LineHitTestWidth, is checked against the
      // rectangle; the extended and parallel lines are not part of this test.
      PathGeometry p = new LineGeometry(first_point, second_point).GetWidenedPathGeometry(
        Weldalio.UI.Factory.CreateFrozenPen(Weldalio.UI.Factory.CreateFrozenSolidColorBrush(
                  Colors.Black), LineHitTestWidth));
      return !Geometry.Combine(r, p, GeometryCombineMode.Intersect, null).IsEmpty();
    }
    //************** 处理锚点 Ends***************
    public override Cursor GetHandleCursor(int handleNumber)
    {
      // All three handles show the same diagonal resize cursor.
      switch (handleNumber)
      {
        case 1:
          return Cursors.SizeNWSE;
        case 2:
          return Cursors.SizeNWSE;
        case 3:
          return Cursors.SizeNWSE;
        default:
          return HelperFunctions.DefaultCursor;
      }
    }
    public override void MoveHandleTo(Point point, int handleNumber)
    {
      // While _is_ci_xi_state is set and the current candle canvas is visible, the point is first
      // replaced by get_cur_mouse_cixi_point; the X adjustment below applies in either case, as in
      // the constructor.
      if (DrawingCanvas_instance.get_instance()._is_ci_xi_state && drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible) {
            point=drawline_instance.get_instance().get_cur_mouse_cixi_point(point, true);
      }

          //得到经过drawline_instance.make_point_fix_line()预处理后的值
      point.X = drawline_instance.get_instance().make_point_fix_line(point.X);

      if (handleNumber == 1)
      {
        first_point = point;
      }
      else if (handleNumber == 2)
      {
        second_point = point;
      }
      else
      {
        third_point = point;
      }
      RefreshDrawing();
    }
    /// <summary>
    /// IsCanMove checks only first_point's new X; if it refuses, no point moves and nothing is
    /// saved.
    /// </summary>
    public override void Move(double deltaX, double deltaY)
    {
      //如果直线超过右边界则不能移动
      if (!IsCanMove(_first_point.X+deltaX))
      {
        return;
      }
      // All three points shift by the same delta, keeping the channel's shape; no
      // make_point_fix_line adjustment is applied here.
      _first_point.X += deltaX;
      _first_point.Y += deltaY;
      _second_point.X += deltaX;
      _second_point.Y += deltaY;
      _third_point.X += deltaX;
      _third_point.Y += deltaY;

      //标志计算出1点的数据间位置
      drawline_instance.get_instance()._is_add_drawline = true;

      //移动画线对象后，保存画线对象
      drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(),
          drawline_instance.get_instance().get_cur_period());

      // Redraws only after the flag is set and the lines are saved under the current security and
      // period.
      RefreshDrawing();
    }
  }
}
