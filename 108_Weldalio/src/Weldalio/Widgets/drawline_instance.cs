/*
 * Keeps the drawing-line state for the chart pages in one lazily created shared object. Its
 * constructor hooks application activation and two console commands. Tool and cursor settings go
 * out to every registered DrawingCanvas. Most getters start from get_ChartGridModule, which finds
 * the chart group for DrawLineTools_instance's current page name; the other getters cast from that
 * group and return null when the page has none. The coordinate helpers use candle behaviour when
 * the current candle canvas is visible and trend behaviour otherwise. A saved period and security
 * let a statistic rectangle reopen automatically when the same pair is shown again.
 */
using System;
using DrawLineTools_instance = Weldalio.Common.DrawLineTools_instance;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Sdk;
using System.Windows;
using System.Windows.Input;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Exception with the usual constructor set; the protected constructor lets the serialization
    /// machinery rebuild it from SerializationInfo.
    /// </summary>
    [Serializable]
    public class DrawingCanvasException : Exception
    {
        public DrawingCanvasException(string message) : base(message)
        {

        }
        public DrawingCanvasException(string message, Exception innerException) : base(message, innerException)
        {

        }

        public DrawingCanvasException():base()
        {

        }

        protected DrawingCanvasException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Meant to be reached through get_instance; because the constructor subscribes event handlers,
    /// each extra instance created with new would subscribe them again.
    /// </summary>
    public class drawline_instance
    {
        public drawline_instance()
        {
            // On every activation the current page's statistic widget is shown again and the trend
            // canvas is told to keep its statistic; either lookup may be null when the current
            // page has no chart group.
            Application.Current.Activated += delegate(object sender, EventArgs e)
            {
                RangeStatisticWidget w = get_cur_statistic();
                if (w != null)
                {
                    w.Visibility = Visibility.Visible;
                }

                DrawingCanvas cur_page_candle_DrawingCanvas = get_cur_page_trend_DrawingCanvas();
                if (cur_page_candle_DrawingCanvas != null)
                {
                    cur_page_candle_DrawingCanvas.stay_statistic = true;
                }
            };

            // The command parameter is unboxed with an int cast, so it must be a boxed int; a null
            // parameter sets notify_reload to 0.
            ConsoleCommands.app_reload_drawline_command.command_binding.Executed += delegate(object sender, ExecutedRoutedEventArgs e)
            {
                if (e.Parameter != null)
                {
                    (DrawLineTools_instance.instance.draw_line_Widget as IDrawlingConfigurable).notify_reload = (int)e.Parameter;
                }
                else
                {
                    (DrawLineTools_instance.instance.draw_line_Widget as IDrawlingConfigurable).notify_reload = 0;
                }
            };

            // Writes -1, which differs from the 0 or the passed integer written by the reload
            // command.
            ConsoleCommands.app_zoom_drawline_command.command_binding.Executed += delegate(object sender, ExecutedRoutedEventArgs e)
            {
                (DrawLineTools_instance.instance.draw_line_Widget as IDrawlingConfigurable).notify_reload = -1;
            };
        }

        private static drawline_instance instance;
        /// <summary>
        /// Created on the first call, with no locking, so the handlers are subscribed on whichever
        /// thread calls first.
        /// </summary>
        public static drawline_instance get_instance()
        {
            if (instance == null)
            {
                instance = new drawline_instance();
            }
            return instance;
        }

        public drawline_Widget _Widget;
        public bool _is_add_drawline;
        public bool _is_delete_line;

        /// <summary>
        /// 显示统计矩形的开关总量，如果主动关掉了统计矩形开关，则统计元组的信息依然被记录着
        /// </summary>
        public bool IsUserOpenStatisticRectangle;
        /// <summary>
        /// ClearState resets both times to default(DateTime), that is DateTime.MinValue.
        /// </summary>
        public DateTime start_time;
        public DateTime end_time;

        /// <summary>
        /// Only canvases added to this list are reached by set_tool_type and set_Cursor.
        /// </summary>
        public List<DrawingCanvas> list_all_DrawingCanvas = new List<DrawingCanvas>();
        /// <summary>
        /// Hidden canvases keep their previous tool, while set_Cursor updates every canvas in the
        /// list.
        /// </summary>
        public void set_tool_type(ToolType type)
        {
            foreach(DrawingCanvas d in list_all_DrawingCanvas)
            {
                if(d.IsVisible)
                    d.Tool = type;
            }
        }

        public void set_Cursor(Cursor cur)
        {
            foreach (DrawingCanvas d in list_all_DrawingCanvas)
            {
                d.Cursor = cur;
            }
        }

        /// <summary>
        /// Restores the same defaults the fields start with: the switch off, day period,
        /// BadSecurity and both times at DateTime.MinValue.
        /// </summary>
        public void ClearState()
        {
            IsUserOpenStatisticRectangle = false;
            statistic_period = Periods.day;
            statistic_security = Security.BadSecurity;
            start_time = new DateTime();
            end_time = new DateTime();
        }

        /// <summary>
        /// 保存当前的周期和证券
        /// </summary>
        /// <param name="pe"></param>
        /// <param name="sec"></param>
        public void SaveCurrentSecurityAndPeriod(Core.Period pe, Core.Security sec)
        {
            statistic_period = pe;
            statistic_security = sec;
        }

        /// <summary>
        /// 若当前是开关开启的状态，同时周期和证券和记录的一致，则可以自动统计指数
        /// </summary>
        /// <param name="pe"></param>
        /// <param name="sec"></param>
        /// <returns></returns>
        public bool IsNeedAutoReloadStatisticRectangle(Core.Period pe, Core.Security sec)
        {
            // Example: after SaveCurrentSecurityAndPeriod(day, X) with the switch on, (day, X)
            // gives true, and any other period or security gives false; after ClearState it is
            // always false because the switch is off.
            if (pe == statistic_period && sec == statistic_security && IsUserOpenStatisticRectangle == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// These initial values match what ClearState sets.
        /// </summary>
        private Period statistic_period = Periods.day;
        private Security statistic_security = Security.BadSecurity;

        /*-----------------------properity-----------------------*/
        public Widget get_ChartGridModule()
        {
            Widget chart_group = null;
            // TryGetValue leaves chart_group null on a miss, so both branches yield the looked-up
            // group or null.
            if (DrawLineTools_instance.instance.dic_pagename_to_chartgroup_widget.TryGetValue(DrawLineTools_instance.instance.cur_page_name, out chart_group))
            {
                return chart_group;
            }
            else
                return null;
        }


        /// <summary>
        /// Returns null when the page has no chart group or its current main chart is not a Widget.
        /// </summary>
        public Widget get_cur_main_chart_widget()
        {
            Widget chart_group = get_ChartGridModule();
            if (chart_group != null)
            {
                Widget cb = (chart_group as IQuotationChartSet).cur_main_chart_widget as Widget;
                if (cb != null)
                {
                    return cb;
                }
            }
            return null;
        }

        /// <summary>
        /// Precondition: the current page has a chart group, since the candle canvas is used
        /// without a null check. In candle mode it gives the x of bar index 0; in trend mode it
        /// gives the plot area's left edge.
        /// </summary>
        public double get_first_x()
        {
            DrawingCanvas candle_DrawingCanvas = get_cur_page_candle_DrawingCanvas();
            if (candle_DrawingCanvas.IsVisible)
            {
                chart_grid_mask m = get_cur_main_chart().canvas.mask;
                return m.get_cur_mouse_x_by_index(0, false);
            }
            return get_cur_main_chart().canvas.plot_area.Left;
        }

        /// <summary>
        /// Mirrors get_first_x, passing the literal 9999999 as the index in candle mode and using
        /// the plot area's right edge in trend mode.
        /// </summary>
        public double get_last_x()
        {
            DrawingCanvas candle_DrawingCanvas = get_cur_page_candle_DrawingCanvas();
            if (candle_DrawingCanvas.IsVisible)
            {
                chart_grid_mask m = get_cur_main_chart().canvas.mask;
                return m.get_cur_mouse_x_by_index(9999999, false);
            }
            return get_cur_main_chart().canvas.plot_area.Right;
        }

        public double make_point_fix_line(double x)
        {
            chart_grid_mask m = get_cur_main_chart().canvas.mask;
            // A negative x is passed through unchanged, so callers can carry a negative value such
            // as the (-1, -1) from get_cur_mouse_cixi_point.
            if (x < 0)
            {
                return x;
            }
            DrawingCanvas candle_DrawingCanvas = get_cur_page_candle_DrawingCanvas();
            // Candle mode snaps x to a bar: x is turned into a bar index, and that index back into
            // its x.
            if (candle_DrawingCanvas.IsVisible)
            {
                int index = m.get_cur_mouse_x_index(x);
                return m.get_cur_mouse_x_by_index(index, true);
            }
            return m.GetTrendCurMouseX(x, true);
        }

        /// <summary>
        /// Gives (-1, -1) when the candle canvas is hidden; otherwise the mask computes the point,
        /// with limit_distance passed through.
        /// </summary>
        public Point get_cur_mouse_cixi_point(Point pt,bool limit_distance = true)
        {
            chart_grid_mask m = get_cur_main_chart().canvas.mask;
            DrawingCanvas candle_DrawingCanvas = get_cur_page_candle_DrawingCanvas();
            if (candle_DrawingCanvas.IsVisible)
            {
                return m.get_cur_mouse_cixi_point(pt, limit_distance);
            }
            return new Point(-1, -1);
        }
        

        /// <summary>
        /// Null when there is no main chart widget, or when the chart it exposes is not a Chart.
        /// </summary>
        public Chart get_cur_main_chart()
        {
            Widget cb = get_cur_main_chart_widget();
            if (cb != null)
            {
                return (cb as IChartGroupConfigurable).get_main_chart as Chart;
            }
            return null;
        }

        /// <summary>
        /// Trend whenever the candle canvas is hidden, before any widget lookup. Otherwise it is
        /// the main chart's module_period, or day when there is no main chart widget.
        /// </summary>
        public Period get_cur_period()
        {
            DrawingCanvas candle_DrawingCanvas = get_cur_page_candle_DrawingCanvas();
            if (!candle_DrawingCanvas.IsVisible)
            {
                return Periods.trend;
            }
            Widget cb = get_cur_main_chart_widget();
            if (cb != null)
            {
                return (cb as IPeriodSettable).module_period;
            }
            return Periods.day;
        }

        /// <summary>
        /// Null when the current page has no main chart widget.
        /// </summary>
        public Security get_cur_security()
        {
            Widget cb = get_cur_main_chart_widget();
            if (cb != null)
            {
                return (cb as ISecuritySettable).Security;
            }
            return null;
        }

        /// <summary>
        /// This getter and the two that follow differ only in which IQuotationChartSet canvas
        /// property they read.
        /// </summary>
        public DrawingCanvas get_cur_page_DrawingCanvas()
        {
            Widget w = get_ChartGridModule();
            if(w != null)
            {
                return (w as IQuotationChartSet).DrawingCanvas as DrawingCanvas;
            }
            return null;
        }

        public DrawingCanvas get_cur_page_candle_DrawingCanvas()
        {
            Widget w = get_ChartGridModule();
            if (w != null)
            {
                return (w as IQuotationChartSet).candle_DrawingCanvas as DrawingCanvas;
            }
            return null;
        }

        public DrawingCanvas get_cur_page_trend_DrawingCanvas()
        {
            Widget w = get_ChartGridModule();
            if (w != null)
            {
                return (w as IQuotationChartSet).trend_DrawingCanvas as DrawingCanvas;
            }
            return null;
        }

        /// <summary>
        /// Used by the activation handler to re-show the statistic; null when there is no chart
        /// group.
        /// </summary>
        public RangeStatisticWidget get_cur_statistic()
        {
            Widget w = get_ChartGridModule();
            if (w != null)
            {
                return (w as IQuotationChartSet).cur_statistic as RangeStatisticWidget;
            }
            return null;
        }

        /*------------------control the ui switcher--------------*/
        public void reset_toolbat_state()
        {
            (DrawLineTools_instance.instance.draw_line_Widget as IDrawlingConfigurable).has_zizhu_btn_checked = true;
        }
    }
}
