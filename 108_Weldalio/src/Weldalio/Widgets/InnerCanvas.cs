/*
 * Shows a chart plot area as a WPF panel whose children are the grid, support and axis visuals
 * added in the constructor. startplot stores the data object holding the x and y bounds and gives
 * each visual a grid_data built from those bounds. SizeChanged recomputes the plot rectangle and
 * rebuilds that grid_data. The mouse handlers pan by dragging and zoom with the wheel, and they
 * write the new bounds straight into the stored data object. A resize, a zoom or a processed drag
 * step with data loaded calls out_canvas.ReflashSecurityButton with that object, so out_canvas
 * must be set before any of these happen.
 */
using full_security_data = Module.StarsSkyPicture.full_security_data;
using OutCanvas = Module.StarsSkyPicture.OutCanvas;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Weldalio.UI;

using Brushes = System.Windows.Media.Brushes;
using Brush = System.Windows.Media.Brush;
using DrawingContext = System.Windows.Media.DrawingContext;
using PenLineCap = System.Windows.Media.PenLineCap;
using PenLineJoin = System.Windows.Media.PenLineJoin;
using Weldalio.Sdk;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class InnerCanvas : Panel, INewThemeColorChangedInterface
    {
        /// <summary>
        /// Set on left button down and cleared on release; while it is set, mouse moves pan the
        /// view.
        /// </summary>
        private bool is_begin_drag = false;
        public OutCanvas out_canvas;
        private full_security_data FullData;
        Rect _polt_area;

        /// <summary>
        /// Backs the panel's visual children, and its order is the index order WPF uses, so later
        /// entries draw on top.
        /// </summary>
        List<visual> VisualList = new List<visual>();

        public gridline_visual grid_visual = new gridline_visual();
        public axis_visual ax_visual = new axis_visual();
        public support_visual sup_visual = new support_visual();

        /// <summary>
        /// Panel position of the last processed drag step; each processed step measures its offset
        /// from here and then moves this point to the current one.
        /// </summary>
        Point source_point = new Point(0, 0);

        /// <summary>
        /// Counts drag move events so that only every fifth one is processed; button-up resets it
        /// once it passes 100000, which keeps it bounded.
        /// </summary>
        private int x = 1;

        /// <summary>
        /// Zoom factors for the x and y ranges per wheel event; zooming in divides the distances
        /// from the cursor by them, and zooming out multiplies those distances by them.
        /// </summary>
        double expend_x = 1.0967;
        double expend_y = 1.0767;

        /// <summary>
        /// Reused for every drag step: its ranges are overwritten in place and the same instance is
        /// assigned again to the axis and support visuals.
        /// </summary>
        grid_data mouse_move_grid_data = new grid_data()
        {
            grid_line_count = 8,
            x_range = new range(0, 0),
            y_range = new range(0, 0)
        };


        /// <summary>
        /// Margins in pixels kept free to the left of and below the plot rectangle.
        /// </summary>
        public double left_width = 49.0;
        public double bottom_width = 21.0;

        public InnerCanvas()
        {
            Background = Brushes.Transparent;
            AddVisual(grid_visual);
            AddVisual(sup_visual);
            AddVisual(ax_visual);

            SizeChanged += async (sender, e) =>
            {
                // Example: a 500 by 300 panel gives a plot rectangle at x 50, y 0 that is 451 wide
                // and 279 tall; panel sizes smaller than the margins clamp to zero instead of
                // going negative.
                double w = ActualWidth - left_width;
                w = w < 0 ? 0 : w;
                double h = ActualHeight - bottom_width;
                h = h < 0 ? 0 : h;

                plot_area = new Rect(new Point(left_width + 1, 0), new System.Windows.Size(w, h));

                // The wheel handler uses these cached edges to map the cursor to data values, so
                // they must stay in step with plot_area.
                plot_left = plot_area.Left;
                plot_right = plot_area.Right;
                plot_bottom = plot_area.Bottom;
                plot_top = plot_area.Top;

                plot_height = plot_area.Height;
                plot_width = plot_area.Width;

                // Before startplot there is no data, so only the geometry is updated.
                if (FullData != null)
                {
                    var _grid_data = new grid_data()
                    {
                        grid_line_count = 8,
                        x_range = new range(FullData.x_min, FullData.x_max),
                        y_range = new range(FullData.y_min, FullData.y_max)
                    };
                    grid_visual.visualData = _grid_data;
                    ax_visual.visualData = _grid_data;
                    sup_visual.visualData = _grid_data;
                    out_canvas.ReflashSecurityButton(FullData);
                }
            };
        }


        public void MouseLeftButtonDownEvent(object o, MouseEventArgs e)
        {
            is_begin_drag = true;
            source_point = e.GetPosition(this);
            Cursor = WeldalioCours.Hand;
        }

        public void MouseLeftButtonUpEvent(object o, MouseEventArgs e)
        {
            is_begin_drag = false;
            Cursor = Cursors.Arrow;
            if (x > 100000)
            {
                x = 0;
            }
        }
        public void MouseMoveEvent(object o, MouseEventArgs e)
        {
            if (FullData == null)
            {
                return;
            }

            // A release outside the panel sends no button-up here; a move without the button ends
            // the drag.
            if (is_begin_drag && e.LeftButton != MouseButtonState.Pressed)
            {
                MouseLeftButtonUpEvent(o, e);
            }
            if (is_begin_drag)
            {
                x++;
                // Skipped moves are not lost: source_point only moves on processed steps, so the
                // next processed step covers the whole displacement since the last one.
                if (x % 5 != 0)
                {
                    return;
                }
                Point current_point = e.GetPosition(this);
                double offset_x = current_point.X - source_point.X;
                double offset_y = current_point.Y - source_point.Y;
                double x_range = FullData.x_max - FullData.x_min;
                // Pixels become data units by their share of the plot width. With width 400 and x
                // range 0 to 100, a 40-pixel drag to the right gives 10, so the range moves to -10
                // to 90 and the content follows the cursor.
                double offset_x_range = ((offset_x / plot_area.Width) * x_range);
                FullData.x_max = FullData.x_max - offset_x_range;
                FullData.x_min = FullData.x_min - offset_x_range;

                double y_range = FullData.y_max - FullData.y_min;
                // Screen y grows downward while data y grows upward, so the offset is added: a
                // 20-pixel drag down on a 200-tall plot with range 0 to 50 gives 5, and the range
                // becomes 5 to 55.
                double offset_y_range = ((offset_y / plot_area.Height) * y_range);
                FullData.y_max = FullData.y_max + offset_y_range;
                FullData.y_min = FullData.y_min + offset_y_range;

                source_point.X = current_point.X;
                source_point.Y = current_point.Y;

                mouse_move_grid_data.x_range.min = FullData.x_min;
                mouse_move_grid_data.x_range.max = FullData.x_max;
                mouse_move_grid_data.y_range.max = FullData.y_max;
                mouse_move_grid_data.y_range.min = FullData.y_min;

                // Only the axis and support visuals are given the new ranges here; the grid visual
                // keeps its previous grid_data.
                ax_visual.visualData = mouse_move_grid_data;
                sup_visual.visualData = mouse_move_grid_data;
                out_canvas.ReflashSecurityButton(FullData);
            }
        }

        public void MouseWheelEvent(object o, MouseWheelEventArgs e)
        {
            if (FullData == null)
            {
                return;
            }

            // A negative delta zooms out, and a zero or positive delta zooms in.
            var key = e.Delta < 0 ? Key.PageDown : Key.PageUp;
            Point current_point = e.GetPosition(this);

            if (key == Key.PageUp || key == Key.PageDown)
            {
                // Wheel events outside the plot rectangle, such as over the margins, change
                // nothing.
                if (plot_area.Contains(current_point))
                {
                    // x_s is the data value under the cursor, and each edge's distance from it is
                    // divided by the factor so that this value stays under the cursor. With range
                    // 0 to 100, the cursor at 50 and zooming in, the result is 50 - 50/1.0967 ≈
                    // 4.41 to ≈ 95.59.
                    var x_s = (current_point.X - plot_left) / plot_area.Width * (FullData.x_max - FullData.x_min) + FullData.x_min;
                    var x_new_min = x_s - (x_s - FullData.x_min) / (key == Key.PageUp ? expend_x : 1 / expend_x);

                    var x_new_max = x_s + (FullData.x_max - x_s) / (key == Key.PageUp ? expend_x : 1 / expend_x);

                    // Measured up from plot_bottom because screen y runs opposite to data y.
                    var y_s = (plot_bottom - current_point.Y) / plot_area.Height * (FullData.y_max - FullData.y_min) + FullData.y_min;
                    var y_new_min = y_s - (y_s - FullData.y_min) / (key == Key.PageUp ? expend_y : 1 / expend_y);

                    var y_new_max = y_s + (FullData.y_max - y_s) / (key == Key.PageUp ? expend_y : 1 / expend_y);

                    FullData.x_max = x_new_max;
                    FullData.x_min = x_new_min;
                    FullData.y_max = y_new_max;
                    FullData.y_min = y_new_min;

                    var _grid_data = new grid_data()
                    {
                        grid_line_count = 8,
                        x_range = new range(FullData.x_min, FullData.x_max),
                        y_range = new range(FullData.y_min, FullData.y_max)
                    };

                    grid_visual.visualData = _grid_data;
                    ax_visual.visualData = _grid_data;
                    sup_visual.visualData = _grid_data;
                    out_canvas.ReflashSecurityButton(FullData);
                }

            }
        }

        //清空图形
        public void clearPlot()
        {
            // Opening a render context and closing it without drawing anything empties each
            // visual's drawing; the stored data and bounds are left as they are.
            foreach (var v in VisualList)
            {
                var dv = v.RenderOpen();
                dv.Close();
            }

        }

        //启动方法
        public void startplot(full_security_data full_Data)
        {
            // The object is kept and later changed in place by pan and zoom; unlike resizing and
            // mouse handling, this call does not call ReflashSecurityButton.
            FullData = full_Data;
            var _grid_data = new grid_data()
            {
                grid_line_count = 8,
                x_range = new range(full_Data.x_min, full_Data.x_max),
                y_range = new range(full_Data.y_min, full_Data.y_max)
            };
            grid_visual.visualData = _grid_data;
            ax_visual.visualData = _grid_data;
            sup_visual.visualData = _grid_data;
        }

        /// <summary>
        /// Adds the visual to the visual tree, the logical tree and VisualList, which backs the
        /// child count and lookup below, and gives the visual a reference back to this panel.
        /// </summary>
        public void AddVisual(visual v)
        {
            AddVisualChild(v);
            AddLogicalChild(v);
            VisualList.Add(v);
            v.parent_canvas = this;
        }
        protected override int VisualChildrenCount
        {
            get { return VisualList.Count; }
        }
        protected override Visual GetVisualChild(int index)
        {
            return VisualList[index];
        }

        public double plot_width { get; set; }
        public double plot_height { get; set; }

        public Rect plot_area
        {
            get
            {
                return _polt_area;
            }
            set
            {
                _polt_area = value;
            }
        }

        public double plot_bottom
        {
            get;
            set;
        }

        public double plot_top
        {
            get;
            set;
        }

        public double plot_right
        {
            get;
            set;
        }

        public double plot_left
        {
            get;
            set;
        }

        public void replot()
        {
        }

        public void HandleThemeColorChanged()
        {
            // Any exception is swallowed, and an exception from an earlier visual skips the
            // visuals after it.
            try
            {
                ax_visual.DoThemeColorChanged();
                grid_visual.DoThemeColorChanged();
                sup_visual.DoThemeColorChanged();
            }
            catch (Exception)
            {
            }
        }
    }
}
