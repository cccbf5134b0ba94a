/*
 * Sets up the chart grid's drawing overlays and indicator sets. On first load it places a drawing
 * canvas over the main trend chart and another over the main candle chart, registers both with the
 * shared drawline_instance, and reloads drawn lines when those charts are resized. The indicator
 * properties store the trend, candle and tick key sets and pass the trend and candle sets to the
 * multi-period page when one exists. When the grid becomes visible, settings are reapplied and
 * crosshair menus are cleared. The statistic callbacks remove the interval statistic from the
 * first chart of the matching list.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    public partial class ChartGridWidget : Widget, ISecuritySettable, IQuotationEvent, i_jeton_control_setable, IQuotationChartSet, ISecuritiesSettable, IWeekEventLanguage, INewThemeColorChangedInterface, IChangeCodeNotify,IGetFocusedSecurity
    {
        /// <summary>
        /// Setup runs once, guarded by is_first_init. The flag is cleared only at the end, so a
        /// load where trend_list does not hold exactly one chart leaves the flag set and the setup
        /// is tried again on the next Loaded event.
        /// </summary>
        private void ChartGridWidget_Loaded(object sender, RoutedEventArgs e)
        {
            if (is_first_init)
            {
                if (trend_list.Count != 1)
                {
                    return;
                }
                //4.0需求，下拉筹码
                InitChipControl();
                _trend_drawing_canvas = new DrawingCanvas();
                _candle_drawing_canvas = new DrawingCanvas();
                //这里暂时开放定制的初始化逻辑
                init_candle_index();

                ///为了在图形上方显示Canvas
                {
                    // Requires the first entries of trend_list and candle_list to implement
                    // IChartGroupConfigurable and to expose a Chart as their main chart. Only
                    // trend_list's count is checked, so candle_list must also be non-empty here.
                    Chart main_trend_chart = (trend_list[0] as IChartGroupConfigurable).get_main_chart as Chart;
                    Chart main_candle_chart = (candle_list[0] as IChartGroupConfigurable).get_main_chart as Chart;
                    (main_trend_chart).stack_grid.Children.Add(trend_drawing_canvas);
                    (main_candle_chart).stack_grid.Children.Add(candle_drawing_canvas);

                    (main_trend_chart).SizeChanged += delegate (object sender1, SizeChangedEventArgs e1)
                    {
                        // Any exception raised while clipping or reloading is caught and dropped,
                        // so it does not reach the layout pass that raised SizeChanged.
                        try
                        {
                            ///如果当前页面不隶属于主图页面
                            if (trend_list.Count > 1)
                            {
                                return;
                            }

                            ///设置svg的剪裁区域
                            System.Windows.Rect rect = main_trend_chart.canvas.plot_area;
                            // Clips the current page's drawing canvas to the chart's plot_area, so
                            // drawings outside the axes are hidden.
                            drawline_instance.get_instance().get_cur_page_DrawingCanvas().Clip = new RectangleGeometry(rect);

                            ///加载画线工具
                            if (drawline_instance.get_instance().get_cur_page_trend_DrawingCanvas().IsVisible)
                            {
                                // A zero previous width or height, as on a first layout from 0×0
                                // to 800×400, skips the reload. A resize such as 800×400 to
                                // 1000×500 reloads the lines for the current security and period.
                                if (e1.PreviousSize.Width != 0 && e1.PreviousSize.Height != 0)
                                {
                                    ///重新加载画线
                                    drawline_instance.get_instance()._Widget.load_cur_securtiy_and_period_draw_line(0);
                                }

                            }
                        }
                        catch (Exception)
                        {
                        }
                    };
                    (main_candle_chart).SizeChanged += delegate (object sender1, SizeChangedEventArgs e1)
                    {
                        // Mirrors the trend handler for the candle chart, gated by candle_list's
                        // count and the candle canvas's visibility.
                        try
                        {
                            ///如果当前页面不隶属于主图页面
                            if (candle_list.Count > 1)
                            {
                                return;
                            }

                            ///设置svg的剪裁区域
                            System.Windows.Rect rect = main_candle_chart.canvas.plot_area;
                            drawline_instance.get_instance().get_cur_page_DrawingCanvas().Clip = new RectangleGeometry(rect);

                            ///加载画线工具
                            if (drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
                            {
                                if (e1.PreviousSize.Width != 0 && e1.PreviousSize.Height != 0)
                                {
                                    ///重新加载画线
                                    drawline_instance.get_instance()._Widget.load_cur_securtiy_and_period_draw_line(0);
                                }

                            }
                        }
                        catch (Exception)
                        {
                        }
                    };

                    // Links each statistic to its canvas and adds both canvases to the list that
                    // drawline_instance keeps across pages.
                    trend_statistic.releated_module = _trend_drawing_canvas;
                    candle_statistic.releated_module = _candle_drawing_canvas;
                    drawline_instance.get_instance().list_all_DrawingCanvas.Add(_trend_drawing_canvas);
                    drawline_instance.get_instance().list_all_DrawingCanvas.Add(_candle_drawing_canvas);
                    _trend_drawing_canvas.ClipToBounds = true;
                    _candle_drawing_canvas.ClipToBounds = true;

                    // Pairs each main chart with its overlay canvas for mouse handling.
                    add_drawing_canvas_mouse_handler(main_trend_chart, _trend_drawing_canvas);
                    add_drawing_canvas_mouse_handler(main_candle_chart, candle_drawing_canvas);
                }
                is_first_init = false;
            }
        }

        /// <summary>
        /// 处理页面变化问题
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void is_page_visable_change_watcher(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the change to visible does any work; hiding changes nothing. When trend_list
            // has an entry, candle_list[0] is used without a count check, so candle_list must have
            // one too.
            if (this.IsVisible)
            {
                if (trend_list.Count > 0)
                {
                    on_aync_applied();
                    (trend_list[0] as IChartGroupConfigurable).menu_is_show_cross_line = false;
                    (candle_list[0] as IChartGroupConfigurable).menu_is_show_cross_line = false;
                    if (tick_list.Count > 0)
                    {
                        (tick_list[0] as IChartGroupConfigurable).menu_is_show_cross_line = false;
                    }
                }


            }
        }

        public HashSet<string> TrendIndicator
        {
            get { return _TrendIndicator; }
            set
            {
                // The same set instance is stored here and handed to the multi-period page, so
                // later edits to it are seen by both. The hand-off is skipped while the page is
                // null.
                _TrendIndicator = value;
                if (m_mutil_period_page != null)
                {
                    m_mutil_period_page._trendIndicator = value;
                }
            }
        }
        public HashSet<string> CandleIndicator
        {
            get { return _CandleIndicator; }
            set
            {
                // Shares the set with the multi-period page in the same way as TrendIndicator.
                _CandleIndicator = value;
                if (m_mutil_period_page != null)
                {
                    m_mutil_period_page._candleindicator = value;
                }
            }
        }

        /// <summary>
        /// 兼容老客户端的写法
        /// </summary>
        public HashSet<string> MutilPeriodTrendIndicator
        {
            set
            {
                // Only forwards the value and keeps nothing locally, so the value is dropped when
                // the page is null, and TrendIndicator is left unchanged.
                if (m_mutil_period_page != null)
                {
                    m_mutil_period_page._trendIndicator = value;
                }
            }
        }
        /// <summary>
        /// 兼容老客户端写法
        /// </summary>
        public HashSet<string> MutilPeriodCandleIndicator
        {
            set { 
                // Forward-only, like MutilPeriodTrendIndicator.
                if(m_mutil_period_page != null)
                {
                    m_mutil_period_page._candleindicator=value;
                }
            }

        }


        public HashSet<string> TickIndicator
        {
            get { return _TickIndicator; }
            set
            {
                _TickIndicator = value;
                // When the tick_pack_indicator special config is on, TickPack is added to the
                // assigned set itself, so the caller's set changes too. In that case value must
                // not be null.
                if (Helpers.GetSpecialConfig(Functions.tick_pack_indicator, false))
                {
                    if (!_TickIndicator.Contains(indictorskeys.TickPack))
                    {
                        _TickIndicator.Add(indictorskeys.TickPack);
                    }
                }
            }
        }


        /// <summary>
        /// Reacts only to removal of an interval_statistics tool and ignores every other type or
        /// behavior. The first trend chart must implement IStatisticConfigurable.
        /// </summary>
        private void statistic_notify_trend(ToolType type, graphic_behavior behaivior)
        {
            if (type == ToolType.interval_statistics && behaivior == graphic_behavior.remove)
            {
                (trend_list[0] as IStatisticConfigurable).remove_statistic();
            }

        }
        /// <summary>
        /// Candle counterpart of statistic_notify_trend, acting on candle_list[0].
        /// </summary>
        private void statistic_notify_candle(ToolType type, graphic_behavior behaivior)
        {

            if (type == ToolType.interval_statistics && behaivior == graphic_behavior.remove)
            {
                (candle_list[0] as IStatisticConfigurable).remove_statistic();
            }
        }

        private void statistic_notify_tick(ToolType type, graphic_behavior behaivior)
        {
            // This acts on the tick chart's statistic.
            if (type == ToolType.interval_statistics && behaivior == graphic_behavior.remove)
            {
                (tick_list[0] as IStatisticConfigurable).remove_statistic();
            }
        }

        
        /// <summary>
        /// 目前通过此属性设置，是否显示九转标志
        /// </summary>
        public bool IsNineMenuVisible { get; set; }
    }

}
