/*
 * Resets the candle chart's drawn data and builds the hover summary for a mouse position. The
 * clearing routine empties the main series, cached lookups and shown overlays, resets both y axes,
 * refreshes visible series in the same chart group from the main series, and clears the event bar
 * unless it is held. The summary routine maps the mouse x to a time and bar index, gathers the
 * candle summary plus any current overlay pack's values, and can refresh the group's main formula
 * titles.
 */
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.DataVisualization.Component;
using Weldalio.Sdk;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Shapes;
using BitmapImage = System.Windows.Media.Imaging.BitmapImage;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using ContextMenu = System.Windows.Controls.ContextMenu;
using ContextMenuEventArgs = System.Windows.Controls.ContextMenuEventArgs;
using DataFormats = System.Windows.DataFormats;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using TextAlignment = System.Windows.TextAlignment;

namespace Weldalio.Widgets
{
    public sealed partial class CandlePack : CandleBasePack
    {
        //k图同一周期，切换股票
        private void clear_draw()
        {
            //聚合
            MainCandleSeries.series_data = null;
            if (MainLineSeries != null)
            {
                MainLineSeries.series_data = null;
            }
            // The close price map is cleared only when the group series cache exists.
            if (group_main_series_cache_dic != null)
            {
                group_main_series_cache_dic.Clear();
                dic_time_to_close_price?.Clear();
            }
            if (DictionaryTimeToDQLTG != null)
            {
                DictionaryTimeToDQLTG.Clear();
            }
            if (cur_show_pack != null)
            {
                cur_show_pack.ClearReDraw();
            }

            discrete_series_data ssd = new discrete_series_data();
            UpdateTitleData(default, default);
            InfoMineSeries.series_data = null;
            if (Helpers.GetSpecialConfig((Functions)62))
            {
                LatestPriceSeries.series_data = null;
            }
            // Both y axes get NaN for both bounds before a single replot.
            parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
            parent_canvas.axis_ya.set_single_range(double.NaN, double.NaN);
            parent_canvas.axes.replot();

            GroupGather other_gather = null;
            // Other series in the same group are rebuilt from the main series for the current
            // security, but only when their chart is visible; hidden ones keep their old data.
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out other_gather))
            {
                foreach (SecuritySeriesPack ssp in other_gather.all_other_serise)
                {
                    if (ssp.parent_chart_navi.IsVisible)
                        ssp.UpdateSeriseFromMainSeries(Security);
                }
            }

            //交易点击也需要重绘
            candle_event candle_evt = parent_chart_navi.core_chart.find_stack_grid_nogrid() as candle_event;
            // Event markers are cleared with the rest unless hold_event_bar asks to keep them.
            if (candle_evt != null && !hold_event_bar)
            {
                candle_evt.ClearDraw();
            }
        }

        public override List<KeyValuePair<string, Weldalio.Sdk.summary_value>> summary_from_position(DateTime cur_mouse_x_date_time,
            DateTime date_time_before)
        {

            // The time argument is forwarded to the overload that takes a y coordinate, with -1 as
            // that value.
            return summary_from_position(cur_mouse_x_date_time, -1d);
        }

        string get_time_summary_value(DateTime time)
        {
            if (candle_period.IsMinute)
            {
                // Minute periods show month/day and hour:minute, e.g. 03/05 09:30; second periods
                // add :ss.
                return string.Format("{0:d2}/{1:d2} {2:d2}:{3:d2}", time.Month, time.Day, time.Hour, time.Minute);
            }
            else if (candle_period.IsSecond)
            {
                return string.Format("{0:d2}/{1:d2} {2:d2}:{3:d2}:{4:d2}", time.Month, time.Day, time.Hour, time.Minute, time.Second); ;
            }
            else
            {
                string Summary = time.ToString("yyyy\\/MM\\/dd");

                string szWeeks = CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(time.DayOfWeek);
                // Other periods give yyyy/MM/dd plus "/" and the final character of the current
                // culture's day name.
                return Summary + "/" + szWeeks.Last().ToString();
            }
        }

        public List<KeyValuePair<string, Weldalio.Sdk.summary_value>> summary_from_position(double mouse_x, double mouse_y, bool IsPush = false)
        {
            DateTime mouse_dt = ConvertMouseXToDateTime(mouse_x);
            int cur_index = parent_canvas.axis_x.value_to_index(mouse_dt);
            // The bar before the mouse index is used, clamped at zero, so an index of 0 still
            // gives bar 0 rather than -1.
            cur_index -= 1;
            cur_index = cur_index > 0 ? cur_index : 0;
            var cur_k = summary_from_position(mouse_dt, mouse_y);
            DateTime this_date_value = parent_canvas.axis_x.index_to_value(cur_index);
            // The overlay pack receives both the mouse time and the time of the bar before it, and
            // its entries are appended after the candle summary.
            if (CurrentShowPack != null)
            {
                var minu_data = CurrentShowPack.summary_from_position(mouse_dt, this_date_value);
                cur_k.AddRange(minu_data);
            }
            //指标走draggline的悬浮
            if (!IsPush || !parent_chart_Widget.menu_is_show_cross_line)
            {

                GroupGather main_gather = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out main_gather))
                {
                    List<List<Sdk.summary_value>> cur_main_formula_list = new List<List<Sdk.summary_value>>();
                    int cur_main_index = 0;
                    foreach (SecuritySeriesPack ssp in main_gather.all_main_serise)
                    {
                        // Each main series adds its values to the one shared list, passed through
                        // in group order.
                        cur_main_formula_list = (ssp as CandleMainFormulaPack).UpdateMainFormulaTitle(cur_main_formula_list, this_date_value, mouse_dt, false);
                        cur_main_index++;
                        // Only the last main series sets the title, and only when the combined
                        // list is not empty, so one title shows every series' values.
                        if (cur_main_index == main_gather.all_main_serise.Count && cur_main_formula_list.Count > 0)
                        {
                            (ssp as CandleMainFormulaPack).SetTitle(cur_main_formula_list);
                        }
                    }
                }
            }


            return cur_k;

        }
    }
}
