/*
 * Draws the pannable, zoomable background of the scatter plot. A custom Panel renders three child
 * visuals (grid lines, support and axis) and recomputes its plot rectangle on every resize. The
 * x/y ranges of the stored full_security_data set the visible window. Dragging shifts those ranges
 * and the wheel scales them about the cursor. After each change the visuals receive fresh
 * grid_data, and the owning OutCanvas repositions its dots through ReflashSecurityButton.
 * startplot sets that data, and out_canvas must be assigned before a resize, drag or wheel happens
 * once data is present.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Module.StarsSkyPicture
{
    public class InnerCanvas : Panel
    {
        /// <summary>
        /// 所有画布
        /// </summary>
        public OutCanvas out_canvas;
        /// <summary>
        /// 控件列表
        /// </summary>
        List<visual> VisualList = new List<visual>();
        #region 
        /// <summary>
        /// 网格线画布
        /// </summary>
        public gridline_visual grid_visual = new gridline_visual();
        public axis_visual ax_visual = new axis_visual();
        public support_visual sup_visual = new support_visual();
        #endregion
        /// <summary>
        /// 前景字体色
        /// </summary>
        Brush Static_Text = Weldalio.UI.Theme.ResourceBrush("Brush.Text");
        /// <summary>
        /// 是否开始拖动
        /// </summary>
        bool is_begin_drag;
        /// <summary>
        /// 鼠标按下时的位置
        /// </summary>
        Point source_point = new Point(0, 0);
        /// <summary>
        /// 标志位，是为了解决鼠标按下拖动后抬起再移动的bug，因为鼠标抬左键后并没有反应
        /// </summary>
        int x = 1;
        /// <summary>
        /// X轴缩小倍数
        /// </summary>
        double expend_x = 1.0967;
        /// <summary>
        /// Y轴缩小倍数
        /// </summary>
        double expend_y = 1.0767;
        /// <summary>
        /// 坐标轴自定义参数
        /// </summary>
        grid_data mouse_move_grid_data = new grid_data() { grid_line_count = 8, x_range = new range(0, 0), y_range = new range(0, 0) };

        /// <summary>
        /// 股票数据
        /// </summary>
        full_security_data FullData;

        /// <summary>
        /// 左边多余出来的部分
        /// </summary>
        public double left_width = 49;
        /// <summary>
        /// 底下多余出来的部分
        /// </summary>
        public double bottom_width = 21;
        public InnerCanvas()
        {
            Background = Brushes.Transparent;
            // Children draw in VisualList order, so the grid paints first and the axis, added
            // last, paints over the other two.
            AddVisual(grid_visual);
            AddVisual(sup_visual);
            AddVisual(ax_visual);

            // Recomputes the plot rectangle from the control size minus the left and bottom
            // margins, clamping negative sizes to zero. For example, 600×400 gives X=50, Y=0,
            // width 551 and height 379, so plot_bottom is 379. The cached plot_* values are what
            // OutCanvas and the wheel zoom read.
            this.SizeChanged += delegate
            {
                double width = ActualWidth - left_width;
                width = width < 0 ? 0 : width;
                double height = ActualHeight - bottom_width;
                height = height < 0 ? 0 : height;

                plot_area = new Rect(new Point()
                    {
                        X = left_width + 1,
                        Y = 0
                    }, new Size(width, height));
                plot_left = plot_area.Left;
                plot_right = plot_area.Right;
                plot_bottom = plot_area.Bottom;
                plot_top = plot_area.Top;
                plot_height = plot_area.Height;
                plot_width = plot_area.Width;

                // Before startplot there is no data, so only the geometry changes. Once data is
                // set, the visuals are re-fed the current ranges and the dots are repositioned for
                // the new size.
                if (FullData != null)
                {
                    grid_data data = new grid_data
                    {
                        grid_line_count = 8,
                        x_range = new range(FullData.x_min, FullData.x_max),
                        y_range = new range(FullData.y_min, FullData.y_max),
                    };

                    grid_visual.visualData = data;
                    ax_visual.visualData = data;
                    sup_visual.visualData = data;
                    out_canvas.ReflashSecurityButton(FullData);
                }
            };
        }
        /// <summary>
        /// 画布左键按下
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        public void MouseLeftButtonDownEvent(Object o, MouseEventArgs e)
        {
            is_begin_drag = true;
            // The press point is the anchor from which MouseMoveEvent measures each pan step.
            source_point = e.GetPosition(this);
            this.Cursor = WeldalioCours.Hand;
        }
        /// <summary>
        /// 画布的左键抬起
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        public void MouseLeftButtonUpEvent(Object o, MouseEventArgs e)
        {
            is_begin_drag = false;
            this.Cursor = Cursors.Arrow;
            // The move counter is reset only here, once it passes 100000, which keeps it bounded
            // over long use.
            if (x > 100000)
            {
                x = 0;
            }
        }
        /// <summary>
        /// 画布鼠标移动
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        public void MouseMoveEvent(Object o, MouseEventArgs e)
        {
            // If the button was released without this canvas seeing the up event, the drag ends
            // here so that a plain move does not pan.
            if (is_begin_drag && e.LeftButton != MouseButtonState.Pressed)
            {
                is_begin_drag = false;
                this.Cursor = Cursors.Arrow;
            }
            if (is_begin_drag && FullData != null)
            {
                // Only every fifth move event pans. source_point is not advanced on skipped
                // events, so the skipped distance is applied in one step rather than lost.
                x++;
                if (x % 5 != 0)
                {
                    return;
                }//一个停顿的效果
                Point now_point = e.GetPosition(this);
                // Pixel deltas become data units through the range-per-pixel ratio. A 10 px drag
                // right over a 500 px wide area with range 0..100 gives sub_value 2, so the range
                // becomes -2..98 and the content follows the cursor.
                double now_value = now_point.X - source_point.X;
                double now_y_value = now_point.Y - source_point.Y;
                double len = FullData.x_max - FullData.x_min;
                double sub_value = now_value / plot_area.Width * len;
                FullData.x_max = FullData.x_max - sub_value;
                FullData.x_min = FullData.x_min - sub_value;
                // Y is added rather than subtracted because screen y grows downward. Dragging 10
                // px down over 200 px with range 0..50 moves the range to 2.5..52.5, so the points
                // move down.
                double len_y = FullData.y_max - FullData.y_min;
                double sub_y_value = now_y_value / plot_area.Height * len_y;
                FullData.y_max = FullData.y_max + sub_y_value;
                FullData.y_min = FullData.y_min + sub_y_value;


                // Moving the anchor to the current point makes the next step measure only new
                // movement.
                source_point.X = now_point.X;
                source_point.Y = now_point.Y;

                // The single mouse_move_grid_data object is changed in place and handed to the
                // axis and support visuals only. The grid visual keeps the grid_data it last
                // received.
                mouse_move_grid_data.x_range.min = FullData.x_min;
                mouse_move_grid_data.x_range.max = FullData.x_max;
                mouse_move_grid_data.y_range.max = FullData.y_max;
                mouse_move_grid_data.y_range.min = FullData.y_min;
                ax_visual.visualData = mouse_move_grid_data;
                sup_visual.visualData = mouse_move_grid_data;
                out_canvas.ReflashSecurityButton(FullData);
            }
        }
        /// <summary>
        /// 画图的鼠标滚轮事件
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        public void MouseWheelEvent(Object o, MouseWheelEventArgs e)
        {
            if (FullData == null)
            {
                return;
            }
            // A negative Delta maps to Down (zoom out) and a positive one to Up (zoom in). The key
            // test on the next line always passes, so only the check that the cursor lies inside
            // plot_area gates the zoom.
            Key k = e.Delta < 0 ? Key.Down : Key.Up;
            Point now_point = e.GetPosition(this);
            if ((k == Key.Up || k == Key.Down) && plot_area.Contains(now_point))
            {
                // Converts the cursor to a data x, then scales each side's distance from it, so
                // that value stays under the cursor. With range 0..100 and the cursor at 50, Up
                // divides by 1.0967 and gives about 4.41..95.59. Down multiplies by 1.0967 and
                // gives about -4.84..104.84.
                double MouseX = (now_point.X - plot_left) / plot_area.Width * (FullData.x_max - FullData.x_min) + FullData.x_min;
                double min_point = MouseX - (MouseX - FullData.x_min) / (k == Key.Up ? expend_x : (1 / expend_x));
                double max_point = MouseX + (FullData.x_max - MouseX) / (k == Key.Up ? expend_x : (1 / expend_x));


                // Data y is measured upward from plot_bottom because screen y runs downward; the y
                // span then scales by expend_y the same way.
                double MouseY = (plot_bottom - now_point.Y) / plot_area.Height * (FullData.y_max - FullData.y_min) + FullData.y_min;//位置反过来 y轴不同
                double min_point_y = MouseY - (MouseY - FullData.y_min) / (k == Key.Up ? expend_y : (1 / expend_y));
                double max_point_y = MouseY + (FullData.y_max - MouseY) / (k == Key.Up ? expend_y : (1 / expend_y));

                FullData.x_max = max_point;
                FullData.x_min = min_point;
                FullData.y_max = max_point_y;
                FullData.y_min = min_point_y;

                // Unlike the drag path, a new grid_data goes to all three visuals, including the
                // grid.
                grid_data data = new grid_data
                {
                    grid_line_count = 8,
                    x_range = new range(FullData.x_min, FullData.x_max),
                    y_range = new range(FullData.y_min, FullData.y_max),
                };

                grid_visual.visualData = data;
                ax_visual.visualData = data;
                sup_visual.visualData = data;

                out_canvas.ReflashSecurityButton(FullData);
            }
        }

        /// <summary>
        /// 清除画图区域
        /// </summary>
        public void clearPlot()
        {
            foreach (visual item in VisualList)
            {
                // Opening a render context and closing it at once leaves each visual with an empty
                // drawing. The visuals themselves stay registered.
                item.RenderOpen().Close();
            }
        }
        /// <summary>
        /// 开始画图
        /// </summary>
        /// <param name="full_Data"></param>
        public void startplot(full_security_data full_Data)
        {
            // Keeps the caller's object itself, not a copy, so later pans and zooms change its x/y
            // ranges for every holder of that reference. Dots are not positioned here.
            FullData = full_Data;
            grid_data data = new grid_data
            {
                grid_line_count = 8,
                x_range = new range(full_Data.x_min, full_Data.x_max),
                y_range = new range(full_Data.y_min, full_Data.y_max),
            };

            grid_visual.visualData = data;
            ax_visual.visualData = data;
            sup_visual.visualData = data;
        }
        /// <summary>
        /// 刷新画图区域
        /// </summary>
        public void replot()
        {
        }
        /// <summary>
        /// 添加可视元素
        /// </summary>

        public void AddVisual(visual v)
        {
            // Adds the visual to both the visual and logical trees. VisualList is what
            // VisualChildrenCount and GetVisualChild expose to WPF for rendering and hit testing.
            // parent_canvas gives the visual a back-reference to this panel.
            AddVisualChild(v);
            AddLogicalChild(v);
            VisualList.Add(v);
            v.parent_canvas = this;
        }
        /// <summary>
        /// 绘图区域的直线 曲线
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return VisualList.Count;
            }
        }

        protected override System.Windows.Media.Visual GetVisualChild(int index)
        {
            return VisualList[index];
        }
        /// <summary>
        /// These are plain cached copies of plot_area's size and edges, written only by the
        /// SizeChanged handler.
        /// </summary>
        double _plot_width;
        public double plot_width
        {
            get { return _plot_width; }
            set { _plot_width = value; }
        }

        double _plot_height;
        public double plot_height
        {
            get { return _plot_height; }
            set { _plot_height = value; }
        }
        Rect _polt_area;
        public Rect plot_area
        {
            get { return _polt_area; }
            set { _polt_area = value; }
        }

        double _plot_bottom;//坐标上下左侧的点
        public double plot_bottom
        {
            get { return _plot_bottom; }
            set { _plot_bottom = value; }
        }

        double _plot_top;
        public double plot_top
        {
            get { return _plot_top; }
            set { _plot_top = value; }
        }

        double _plot_right;
        public double plot_right
        {
            get { return _plot_right; }
            set { _plot_right = value; }
        }

        double _plot_left;
        public double plot_left
        {
            get { return _plot_left; }
            set { _plot_left = value; }
        }
    }
}
