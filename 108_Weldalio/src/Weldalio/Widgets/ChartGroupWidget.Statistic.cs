/*
 * Computes range statistics for a chart group and drives its overlays, period switching,
 * cursor-linked chip data and data-reply handling. get_start_statistic_data turns two DateTimes
 * into visible candle indexes, then into a pixel rectangle and absolute cache indexes. The candle
 * dispatcher sends index markets and stocks to two aggregators over the same SortedDictionary
 * cache. add_statistic and remove_statistic show or hide the range band on every chart. The period
 * setters share the is_setting_period_combobox flag, so selecting a combo item from code does not
 * start a family switch. TrendReply and HistoryReply ignore replies whose code list lacks this
 * group's security code.
 */
using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.DataModel.Business;
using Weldalio.Core;
using Weldalio.UI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Common;
using Weldalio.DataVisualization;
using System.Windows.Input;
using System.Windows.Threading;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 图组widget、
    /// </summary>
    public partial class ChartGroupWidget : Widget 
        , IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable, IRelativeSecurityType, IPeriodSettable
        , i_zoominable, i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface
        ,IHistroyCharting, IDateTimeConfigurable, IBTSDateReplyed,ICancelDrawWarnLine,Weldalio.UI.INewThemeColorChangedInterface
        ,ISmallWindowConfig
        ,ISmallWindowIndicatorConfig
        , IUSATradingStateSettable, ITempChartGroupForMultiPeriod
    {
        #region 统计数据

        private base_statistic_data get_index_trend_statistic_data(TrendReplyData cache_data, int Startindex, int endindex)
        {
            // Reuses the stock trend aggregation and passes its result to copyto with a new
            // trend_index object. The index object is returned, so callers get the index statistic
            // type with the stock figures.
            base_statistic_data data = get_stock_trend_statistic_data(cache_data, Startindex, endindex);
            index_trend_statisticdata index_data = new index_trend_statisticdata { type = statistic_type.trend_index };
            data.copyto(index_data);
            return index_data;
        }


        private base_statistic_data get_trend_statistic_data(TrendReplyData cache_data, int Startindex, int endindex)
        {
            // Index-like markets, including industry and the USKI/UZKI groups, take the index
            // path. The list must stay in step with the one in get_candle_statistic_data.
            if (Security.Market.IsOneOf(Markets.HongkongIndex, Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.JalsavanIndex, Markets.UsaIndex,Markets.JalsavanTreeIndustry, Markets.USKI, Markets.UZKI))
            {
                return get_index_trend_statistic_data(cache_data, Startindex, endindex);
            }
            else {
                return get_stock_trend_statistic_data(cache_data, Startindex, endindex);
            }
        }


        private base_statistic_data get_candle_statistic_data(SortedDictionary<DateTime, Dictionary<Field, FieldValue>> cache_data, int Startindex, int endindex)
        {
            // Same market split as the trend dispatcher. Index markets use the aggregator that
            // reads volume and amount unconditionally and leaves money NaN when no bar has an
            // amount.
            if (Security.Market.IsOneOf(Markets.HongkongIndex, Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.JalsavanIndex, Markets.UsaIndex, Markets.JalsavanTreeIndustry, Markets.USKI, Markets.UZKI))
            {
                return get_index_candle_statistic_data(cache_data, Startindex, endindex);
            }
            else
            {
                return get_stock_candle_statistic_data(cache_data, Startindex, endindex);
            }
        }


        private base_statistic_data get_stock_candle_statistic_data(SortedDictionary<DateTime, Dictionary<Field, FieldValue>> cache_data, int Startindex, int endindex)
        {
            // The keys are copied to a list so positional indexes can address bars;
            // SortedDictionary keeps them in date order, so masters[i - 1] is the previous bar.
            List<DateTime> masters = cache_data.Keys.ToList();
            // count is set again from the indexes once the clamping below has adjusted them.
            stock_candle_statisticdata data = new stock_candle_statisticdata
            {
                type = statistic_type.candle_stock,
                count = endindex + 1 - Startindex,
                code = this.Security,
                name = this.security_name
            };

            double volume = 0;
            double money = 0;

            double max = 0;
            double min = double.NaN;

            double rise_count = 0;
            double fall_count = 0;
            double no_chance_count = 0;
            // Negative start indexes are clamped to zero. For start -3, end 10 and 5 bars, the
            // range becomes 0..4 and count becomes 5.
            if (Startindex < 0)
            {
                Startindex = 0;
            }
            // On an empty cache the result keeps only the unclamped count, code and name; prices
            // stay at their defaults.
            if (masters.Count <= 0)
            {
                return data;
            }
            if (masters.Count > 0 && endindex >= masters.Count)
            {
                endindex = masters.Count - 1;
            }
            // Recomputed after clamping. If start exceeds end, count is zero or negative and the
            // loop below does not run.
            data.count = endindex + 1 - Startindex;


            for (int i = Startindex; i <= endindex; i++)
            {
                if (i < masters.Count)
                {
                    var date = masters[i];
                    if (cache_data.ContainsKey(date))
                    {
                        var pare = cache_data[date];

                        // The indexer requires high, low, open and close in every bar. A missing
                        // key throws KeyNotFoundException, while volume, amount and turnover are
                        // optional.
                        var high = pare[QuoteFields.high].ValueAsDouble();
                        var low = pare[QuoteFields.low].ValueAsDouble();
                        var open = pare[QuoteFields.open].ValueAsDouble();
                        var close = pare[QuoteFields.close].ValueAsDouble();

                        double vol_val = double.NaN;
                        double mon_val = double.NaN;

                        // Turnover rate is summed across the range, with NaN values skipped,
                        // giving cumulative turnover for the selection.
                        if (pare.ContainsKey(QuoteFields.turnover_rate))
                        {
                            double chg_rate = pare[QuoteFields.turnover_rate].ValueAsDouble();
                            if (!double.IsNaN(chg_rate))
                            {
                                data.change_rate += chg_rate;
                            }
                        }

                        if (pare.ContainsKey(QuoteFields.transaction_volume))
                        {
                            vol_val = pare[QuoteFields.transaction_volume].ValueAsDouble();
                        }

                        if (pare.ContainsKey(QuoteFields.transaction_amount))
                        {
                            mon_val = pare[QuoteFields.transaction_amount].ValueAsDouble();
                        }

                        // min starts as NaN so the first valid low seeds it; later lows use
                        // Math.Min. max starts at 0 and grows with each high.
                        if (!double.IsNaN(high) && !double.IsNaN(low))
                        {
                            max = Math.Max(high, max);
                            min = double.IsNaN(min) ? low : Math.Min(low, min);
                        }

                        // double.Equals treats NaN as equal to NaN, so a bar with NaN open and
                        // close counts as unchanged rather than falling.
                        if (close.Equals(open))
                        {
                            no_chance_count++;
                        }
                        else if (close > open)
                        {
                            rise_count++;
                        }
                        else
                        {
                            fall_count++;
                        }


                        if (!double.IsNaN(vol_val))
                        {
                            volume += vol_val;
                        }

                        if (!double.IsNaN(mon_val))
                        {
                            money += mon_val;
                        }

                        // The start price is the reference for rise and amplitude. It is the
                        // previous bar's close when one exists, so a one-bar range measures that
                        // bar's change from the prior close.
                        if (i == Startindex)
                        {
                            if (i > 0)
                            {
                                // pre_timer records the previous bar's date, and it is set even
                                // when that bar has no close in the cache.
                                var pre_date = masters[i - 1];
                                if (cache_data.ContainsKey(pre_date))
                                {
                                    var pre_pare = cache_data[pre_date];
                                    data.start_price = pre_pare[QuoteFields.close].ValueAsDouble();
                                }
                                else
                                {
                                    data.start_price = close;
                                }
                                data.pre_timer = pre_date;
                            }
                            else
                            {
                                // For the very first cached bar there is no earlier bar, so
                                // prev_close is used when present, otherwise the bar's own open;
                                // pre_timer then equals the bar's own date.
                                if (pare.ContainsKey(QuoteFields.prev_close))
                                {
                                    var first_pre = pare[QuoteFields.prev_close].ValueAsDouble();
                                    data.start_price = (first_pre);
                                }
                                else {
                                    data.start_price = open;
                                }
                                data.pre_timer = date;
                            }
                           

                            data.start_timer = date;
                        }
                        if (i == endindex)
                        {
                            data.end_timer = date;
                            data.end_price = close;
                        }
                    }
                }
            }
            data.volume = volume;
            data.money = money;

            // Average price is total amount over total volume. For amount 1,000,000 and volume
            // 50,000 it is 20; zero volume gives NaN.
            data.average = volume > 0 ? money / volume : double.NaN;

            // For futures and spot markets the average is always reported as NaN, whatever the
            // volume.
            if (this.Security.Market.IsFutureOrSpot())
            {
                data.average = double.NaN;
            }

            // Placeholder period; get_start_statistic_data replaces it with the pack's candle
            // period.
            data.period = Periods.day;

            // For start 10, end 11, high 12 and low 9: rise 1, rise_percentage 10, amplitude (12 -
            // 9) / 10 * 100 = 30. A start price of zero, negative or NaN makes both percentages
            // NaN.
            data.rise_amount = data.end_price - data.start_price;
            data.rise_percentage = data.start_price > 0 ? data.rise_amount / data.start_price * 100 : double.NaN;
            data.hight = max;
            data.low = min;
            data.amplitude = data.start_price > 0 ? (data.hight - data.low) / data.start_price * 100 : double.NaN;
            data.rise_count = rise_count;
            data.fall_count = fall_count;
            data.no_change_count = no_chance_count;
            return data;
        }

        private base_statistic_data get_index_candle_statistic_data(SortedDictionary<DateTime, Dictionary<Field, FieldValue>> cache_data, int Startindex, int endindex)
        {
            // Mirrors the stock aggregation without turnover, average price, futures handling or
            // pre_timer.
            List<DateTime> masters = cache_data.Keys.ToList();
            index_candle_statisticdata data = new index_candle_statisticdata
            {
                type = statistic_type.candle_index,
                count = endindex + 1 - Startindex,
                code = this.Security,
                name = this.security_name
            };

            double volume = 0;
      
            // money starts as NaN and becomes 0 only when the first non-NaN amount arrives. A
            // range with no amounts therefore reports NaN instead of 0.
            double money = double.NaN;
            

            double max = 0;
            double min = double.NaN;

            double rise_count = 0;
            double fall_count = 0;
            double no_chance_count = 0;
            if (Startindex < 0)
            {
                Startindex = 0;
            }
            if (masters.Count <= 0)
            {
                return data;
            }
            if (masters.Count > 0 && endindex >= masters.Count)
            {
                endindex = masters.Count - 1;
            }
            data.count = endindex + 1 - Startindex;


            for (int i = Startindex; i <= endindex; i++)
            {
                if (i < masters.Count)
                {
                    var date = masters[i];
                    if (cache_data.ContainsKey(date))
                    {
                        var pare = cache_data[date];
                        
                                var high = pare[QuoteFields.high].ValueAsDouble();
                                var low = pare[QuoteFields.low].ValueAsDouble();
                                var open = pare[QuoteFields.open].ValueAsDouble();
                                var close = pare[QuoteFields.close].ValueAsDouble();



                        // Unlike the stock path, volume and amount are read without ContainsKey,
                        // so each index bar must carry both fields.
                        var vol_val = pare[QuoteFields.transaction_volume].ValueAsDouble();
                        var mon_val = pare[QuoteFields.transaction_amount].ValueAsDouble();

                                if (!double.IsNaN(high) && !double.IsNaN(low))
                                {
                                    max = Math.Max(high, max);
                                    min = double.IsNaN(min) ? low : Math.Min(low, min);
                                }

                                // Same rise, fall and unchanged rule as the stock path, with NaN
                                // open and close counted as unchanged.
                                if (close.Equals(open))
                                {
                                    no_chance_count++;
                                }
                                else if (close > open)
                                {
                                    rise_count++;
                                }
                                else
                                {
                                    fall_count++;
                                }


                                if (!double.IsNaN(vol_val))
                                {
                                    volume += vol_val;
                                }

                                if (!double.IsNaN(mon_val))
                                {
                                    if (double.IsNaN(money))
                                    {
                                        money = 0;
                                    }
                                    money += mon_val;
                                }

                                // Start price comes from the previous bar's close, or for the
                                // first cached bar from prev_close or open. The previous date is
                                // not stored here.
                                if (i == Startindex)
                                {
                                    if (i > 0)
                                    {
                                        var pre_date = masters[i - 1];
                                        if (cache_data.ContainsKey(pre_date))
                                        {
                                            var pre_pare = cache_data[pre_date];
                                            data.start_price = pre_pare[QuoteFields.close].ValueAsDouble();
                                        }
                                        else
                                        {
                                            data.start_price = close;
                                        }
                                    }
                                    else
                                    {
                                        if (pare.ContainsKey(QuoteFields.prev_close))
                                        {
                                            var first_pre = pare[QuoteFields.prev_close].ValueAsDouble();
                                            data.start_price = (first_pre);
                                        }
                                        else {
                                            data.start_price= open;
                                        }
                                        
                                    }

                                    data.start_timer = date;
                                }
                                if (i == endindex)
                                {
                                    data.end_timer = date;
                                    data.end_price = close;
                                }
                            }
                        }
                    }
                
            data.volume = volume;
            data.money = money;

            // Placeholder period, overwritten by get_start_statistic_data with the pack's candle
            // period.
            data.period = Periods.day;

            // Percentages are relative to start_price and become NaN when it is not positive, the
            // same as in the stock aggregation.
            data.rise_amount = data.end_price - data.start_price;
            data.rise_percentage = data.start_price > 0 ? data.rise_amount / data.start_price * 100 : double.NaN;
            data.hight = max;
            data.low = min;
            data.amplitude = data.start_price > 0 ? (data.hight - data.low) / data.start_price * 100 : double.NaN;
            data.rise_count = rise_count;
            data.fall_count = fall_count;
            data.no_change_count = no_chance_count;

            return data;
        }

        /// <summary>
        /// Only the candle family produces statistics; every other family returns an empty
        /// base_statistic_data and leaves rect unchanged.
        /// </summary>
        public base_statistic_data get_start_statistic_data(DateTime start, DateTime end, ref Rect rect)
        {
            if (this.family == chart_family.candle)
            {

                candle_info name = candle_instance.get_instance().get_candle_info(group_id);
                var pack = this._candle_navi._series_pack as CandlePack;
                var candle_dic = pack.group_main_series_cache_dic;

                
                
                    // value_to_index gives positions within the plotted window, not within the
                    // whole cache; the offset is added further down.
                    var start_index = pack.parent_canvas.axis_x.value_to_index(start);
                    var endindex = pack.parent_canvas.axis_x.value_to_index(end);

                // The x coordinate is the centre of the candle: y-axis area width plus margin,
                // plus index times slot width, plus half a candle. With axis 50, margin 10, index
                // 3, interval 2 and point width 6: 50 + 10 + 3 * 8 + 3 = 87.
                double begin_x = pack.parent_canvas.axis_y_area.Width + pack.parent_canvas.default_margin_x + start_index * (name.interval_width + name.point_width) + name.point_width / 2;
                double end_x = pack.parent_canvas.axis_y_area.Width+pack.parent_canvas.default_margin_x + endindex * (name.interval_width + name.point_width) + name.point_width / 2;

                    // The band spans the two candle centres horizontally and keeps the caller's
                    // vertical extent; the ref parameter returns it to the caller.
                    rect = new Rect(new Point(begin_x, rect.Top), new Point(end_x, rect.Bottom));
                

                // Adding m_plot_start_index turns visible indexes into positions in the full
                // cache, so the aggregators read the bars the user actually selected.
                var ret = get_candle_statistic_data(candle_dic, start_index + name.m_plot_start_index, endindex + name.m_plot_start_index);
                ret.period = pack.candle_period;
                return ret;
            }
            else 
            {
                return new base_statistic_data();
            }
        }

        /// <summary>
        /// Every chart in the grid gets the same horizontal band, so the selection shows across the
        /// main chart and its indicator panes. replot is called after the fields change so the new
        /// bounds are drawn.
        /// </summary>
        public void add_statistic( Rect rect)
        {
            foreach (var widget in chart_grid.Children.OfType<ChartWidget>())
            {
                if (widget != null)
                {
                    widget._series_pack.parent_canvas.ranctange.can_plot = true;
                    widget._series_pack.parent_canvas.ranctange.linestart = rect.Left;
                    widget._series_pack.parent_canvas.ranctange.lineend = rect.Right;
                    widget._series_pack.parent_canvas.ranctange.replot();
                }
            }
        }

        /// <summary>
        /// Hides the band on every chart by clearing can_plot and replotting. The old line bounds
        /// are kept, and add_statistic overwrites them next time.
        /// </summary>
        public void remove_statistic()
        {
            foreach (var widget in chart_grid.Children.OfType<ChartWidget>())
            {
                if (widget != null)
                {
                    widget._series_pack.parent_canvas.ranctange.can_plot = false;
                    widget._series_pack.parent_canvas.ranctange.replot();
                }
            }

        }

        #endregion

        #region 事件

        public event WeldalioDoubleClickHandler WeldalioDoubleClick;

        #endregion

        #region 指标标题说明


        /// <summary>
        /// Keeps the chip distribution in step with the crosshair. The mouse x becomes a bar time,
        /// and the hovered value becomes a close price.
        /// </summary>
        private void jetton_logic(List<KeyValuePair<string, summary_value>> dic, double mouse_x)
        {
            DateTime timer = (chart_which_has_summary_reporter.series_pack as CandlePack).ConvertMouseXToDateTime(mouse_x);
             Weldalio.Sdk.jeton_control jet_control = (chart_which_has_summary_reporter.series_pack as CandlePack).jeton_control;

             candle_info ci = candle_instance.get_instance().get_candle_info(group_id);//因为此图族的筹码位图区域作为十字光标原点，所以这里的浮动窗口要考虑画筹码区域的图族类型

            // Runs only when the chip control exists, its related control is visible, and the zoom
            // selection date's year is below 1000.
            if (jet_control != null && jet_control.related_control.IsVisible && ci.m_zoom_in_out_sel_date.Year < 1000)
            {
                double cur_close = double.NaN;
                if (this.dic_ContainsKey(dic, "数值"))
                {
                    // On a percent axis the hovered text is a change such as "2.5%". The % becomes
                    // a space, which TryParse accepts as trailing whitespace. The ratio 0.025 is
                    // applied to percent_first_open, so 10 gives a close of 10.25.
                    if (ChangeAxisType.change_axis_type == AxisYType.Percent.ToString())
                    {
                        double zhang_die;
                        double.TryParse(this.dic_get_value(dic, "数值").string_value.Replace('%', ' '), out zhang_die);
                        double bi_li = zhang_die / 100;
                        cur_close = jet_control.percent_first_open * (1 + bi_li);
                    }
                    else
                    {
                        // A failed parse sets cur_close to 0, and in percent mode gives a 0
                        // change. Without a "数值" entry the close stays NaN.
                        double.TryParse(dic_get_value(dic, "数值").string_value, out cur_close);
                    }
                }

                // NaN never equals NaN, so a NaN close always counts as changed.
                bool is_close_changed = jet_control.cursor_close != cur_close;
                jet_control.cursor_close = cur_close;//干货合成时，这个参数用来获取要合成的筹码信息

                // A new bar time needs a full chip recalculation from the main series. If only the
                // price moved within the same bar, listeners are just notified.
                if (!timer.Equals(jet_control.timer))
                {
                    jet_control.timer = timer;//十字光标时间发生变化时，一定是重新请求筹码信息，这里为了监听时间变换
                    jet_control.get_data_from_main_series_data(this.Security.Market);//筹码信息会根据筹码设置自动维护， 这里终于请求筹码图的数据
                    jet_control.re_calc_jeton(timer, Security, false);
                }
                else
                {
                    if (is_close_changed)
                    {
                        jet_control.notify_data_changed(false);
                    }
                }
            }
        }
        #endregion

        #region InvokeTitleBorDataNotify

        public void InvokeTitleBorDataNotify(TitleBarDataNotifyEventArgs e)
        {
        }
        #endregion

        #region 时间轴拖动
        /// <summary>
        /// Dragging applies only to the candle family; trend charts ignore the offset.
        /// </summary>
        public void drag_chart_group(int offset)
        {
            if (this.family == chart_family.candle)
            {
                if (_candle_navi != null)
                {
                    (_candle_navi.series_pack as CandlePack).drag_candle(offset);
                }
            }
        }
        #endregion

       
        

        #region 周期设置

        /// <summary>
        /// 外部设置使用：
        /// </summary>
        /// <param name="cb"></param>
        /// <param name="module_period"></param>
        public void set_sel_period_by_peiod(ComboBox cb, Period module_period)
        {
            // The flag is raised while the item is selected from code, so set_period_by_period
            // returns early instead of switching the chart again. It is cleared afterwards.
            is_setting_period_combobox = true;
            foreach (var item in cb.Items.OfType<ComboBoxItem>())
            {
                // The cast assumes each ComboBoxItem.Tag holds a Period; the first match is
                // selected and the search stops.
                if ((Period)item.Tag == module_period)
                {
                    item.IsSelected = true;
                    break;
                }
            }
            is_setting_period_combobox = false;
        }

        #endregion

        public void set_period_by_period(Period period)
        {
            // Ignores changes raised while set_sel_period_by_peiod is updating the combo box.
            if (is_setting_period_combobox)
            {
                return;
            }
            // In the trend family, any period other than trend switches the group to candles.
            // Choosing trend again does nothing.
            if (this.family == chart_family.trend)
            {
                if(period!= Periods.trend)
                _change_trend_candle(this, period);
                //候动态选择了时间线，这里向模块发出周期切换通知
            }
            else if (this.family == chart_family.candle)
            {
                // In the candle family, trend and tick need the other family, so the group
                // switches and returns. Any other period is stored in module_period.
                if (period == Periods.trend || period == Periods.tick)
                {
                    _change_trend_candle(this, period);
                    return;
                }
                module_period = period;
            }
        }


        #region 历史走势和分钟

        /// <summary>
        /// 上一个下一个周期
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public DateTime get_candle_next_datetime(DateTime time,bool is_page_up_down)
        {
            // Only the first visible chart matters here, and the scales come from the shared grid
            // mask axis. With no visible chart the input time is returned unchanged.
            foreach (var item in this.chart_grid.Children.OfType<ChartWidget>())
            {
                if (item != null && item.IsVisible)
                {
                    var datelist = this.grid_mask.main_grid_plot_canvas.axis_x.get_scales();
                    // A time not on the axis gives -1. Stepping forward then lands on the first
                    // scale, while stepping back gives -2 and is rejected.
                    var index = datelist.IndexOf(time);
                    if (is_page_up_down)
                    {
                        index--;
                    }
                    else
                    {
                        index++;
                    }
                    // The bool passed with the date tells show_history_trend whether the new scale
                    // is the last one on the axis.
                    if (index <= datelist.Count - 1 && index >= 0)
                    {
                        show_history_trend(new KeyValuePair<DateTime, bool>(datelist[index], 
                            index == (datelist.Count - 1)));
                        return datelist[index];
                    }
                }
            }
            return time;
        }
        #endregion

        #region token

        private void chart_group_loaded(object sender, RoutedEventArgs e)
        {
            auto_set_the_time_axis_display();//甘特图、资金流向和分时图可以设置时间轴显示

            // The futures subscriptions below are set up only on the first Loaded event; later
            // loads only refresh the time axis.
            if (_isFirstLoad)
            {
                if (Helpers.GetSpecialConfig(Functions.request_position, false))
                {
                    if (
                        this.page_name == Weldalio.Core.QuotationLayoutKeys.IndexFuture
                        || this.chart_style_type == ChartGroupType.futures_single_trend
                        || this.chart_style_type == ChartGroupType.futures_single_candle
                        )
                    {
                        if (!IsFuturesSmallWindow)
                        {
                            if (this.family == chart_family.trend || this.family == chart_family.candle)
                            {
                                // One argument object is reused. For each event type (position,
                                // resting, UpSD), an Add registers its handler and a Get follows
                                // for that same type.
                                var aa = new FutureHelperCommandArg();
                                aa.CommandType = FutureCommandType.Add;
                                aa.EventType = EventTypes.Position;
                                aa.EventAction = _positionAction;
                                ConsoleCommands.future_helper_command.command.Execute(aa, Application.Current.MainWindow);
                                aa.CommandType = FutureCommandType.Get;
                                ConsoleCommands.future_helper_command.command.Execute(aa, Application.Current.MainWindow);


                                aa.CommandType = FutureCommandType.Add;
                                aa.EventType = EventTypes.Resting;
                                aa.EventAction = _restingAction;
                                ConsoleCommands.future_helper_command.command.Execute(aa, Application.Current.MainWindow);
                                aa.CommandType = FutureCommandType.Get;
                                ConsoleCommands.future_helper_command.command.Execute(aa, Application.Current.MainWindow);

                                aa.CommandType = FutureCommandType.Add;
                                aa.EventType = EventTypes.UpSD;
                                aa.EventAction = _sdtopAction;
                                ConsoleCommands.future_helper_command.command.Execute(aa, Application.Current.MainWindow);
                                aa.CommandType = FutureCommandType.Get;
                                ConsoleCommands.future_helper_command.command.Execute(aa, Application.Current.MainWindow);
                                // Removing the handler before adding it keeps a single
                                // subscription, so the relocate event does not call
                                // RequestPositionAndResting more than once.
                                this.quamevikPosMask.RelocatePositionRestingLine -= RequestPositionAndResting;
                                this.quamevikPosMask.RelocatePositionRestingLine += RequestPositionAndResting;
                            }
                        }
                    }
                }
            }
            this._isFirstLoad = false;
        }

        private void chart_group_mouse_wheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            this.on_mouse_wheel(sender, e);
        }

        private void chart_group_mouse_down(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Every visible chart is made focusable and focused in turn, so keyboard focus ends on
            // the last visible one. Clearing is_form_list records that focus left the list.
            foreach (var item in this.chart_grid.Children.OfType<ChartWidget>())
            {
                if (item != null && item.IsVisible)
                {
                    item.Focusable = true;
                    item.Focus();
                }
            }
            FocusState.is_form_list = false;
        }

        private void chart_group_show_cross_line(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Does nothing unless the group supports a crosshair; otherwise it marks the crosshair
            // as shown and refreshes the floating window.
            if (!_is_have_cross_line)
            {
                return;
            }
            menu_is_show_cross_line = true;

            to_update_float_window();
        }

        private void tip_timer_tick(object sender1, EventArgs e1)
        {
            // The tip popup closes once and the timer stops, so each tip needs its timer
            // restarted.
            m_tip_popup.IsOpen = false;
            m_tip_timer.Stop();
        }

        private void history_trend_goto_quotation(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!is_history_trend)
            {
                return;
            }
            // Navigates only when the selected layout tab's content is the quotation page; the
            // null-conditional with == true covers empty or non-element content.
            if ((Weldalio.Sdk.ModuleModel.ModuleHost.Product.MainWidget.LayoutTab.SelectedContent as FrameworkElement)?.Name.Equals(PageNames.QuotationPage) == true)
            {
                // The chosen history date goes to the quotation page in extra_params under
                // "location_time".
                var result = new KeyboardElfResultCastArgs()
                {
                    new_security = new Security("SPECIAL", "CANDLE"),
                    from_type = where_from_type.kline_area_cross_not_find,
                    extra_params = new Dictionary<string, object> { { "location_time", this.history_trend_date } },
                };
                Weldalio.Sdk.ModuleModel.ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, result);
            }
        }

        private void summary_box_mouse_enter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // A fixed summary box jumps away from the pointer. At left margin 58 it moves to the
            // right edge; from any other margin it returns to 58.
            if (!is_can_move_float)
            {
                double left = 0;
                double top = 0;
                double Jump_wide = 40;//跳过坐标轴
                double canmove_scale = 58;//浮动窗口正常位置，说明浮动窗口可以移动
                if (this.summary_box.Margin.Left == canmove_scale)//浮动窗口正常位置，说明浮动窗口可以移动
                {
                    // The box is treated as at least 149 wide. With ActualWidth 1000 and a box 120
                    // wide, left becomes 1000 - 58 - 149 = 793. Top stays 40 in both positions.
                    left = this.ActualWidth - canmove_scale - (this.summary_box.ActualWidth < 149 ? 149 : summary_box.ActualWidth);
                    top = Jump_wide;
                    this.summary_box.Margin = new Thickness(left, top, 0, 0);
                }
                else//反之固定浮动窗口
                {
                    left = canmove_scale;
                    top = Jump_wide;
                    this.summary_box.Margin = new Thickness(left, top, 0, 0);
                }
            }
        }

        #endregion

        #region IChangeTrendCanldeSettable



        public void TrendReply(params string[] codes)
        {
            // Replies for other securities are ignored; the match is on Code.ToString().
            if (!codes.Contains(this.Security.Code.ToString()))
            {
                return;
            }
            if (this.family == chart_family.trend)
            {

                // History mode is checked before multi-day mode, so a group in both states updates
                // as history.
                if (is_history_trend)
                {
                    if (_trend_navi != null && _trend_navi.series_pack != null)
                    {
                        var series = _trend_navi.series_pack as Weldalio.Widgets.TrendAndMaPack;
                        if (series != null)
                        {
                            series.update_replied(this.Security, false);
                        }

                    }
                }
                else if (is_mulity_trend)
                {
                    if (_trend_navi != null && _trend_navi.series_pack != null)
                    {
                        var series = _trend_navi.series_pack as Weldalio.Widgets.TrendAndMaPack;
                        if (series != null)
                        {
                            series.mulity_update_replied(false);
                        }
                    }
                }
                else
                {
                    if (_trend_navi != null && _trend_navi.series_pack != null)
                    {
                        var series = _trend_navi.series_pack as Weldalio.Widgets.TrendAndMaPack;
                        if (series != null)
                        {
                            series.update_replied(this.Security, false);
                        }
                    }
                }

            }
        }

        #endregion

        #region 历史数据处理
        /// <summary>
        /// Only the trend family reacts to a history reply for this security, by restarting its
        /// data feed; candle groups ignore it.
        /// </summary>
        public void HistoryReply(params string[] codes)
        {
            if (!codes.Contains(this.Security.Code.ToString()))
            {
                return;
            }
            if (this.family == chart_family.trend)
            {
                this.RestartDataFeed();
            }
        }


        #endregion

        /// <summary>
        /// Always passes true as the third argument to ReStoreDefaultIndicators, along with the
        /// given indicator set and name.
        /// </summary>
        public void SetDefaultIndicators(HashSet<string> list,string name)
        {
            ReStoreDefaultIndicators(list, name, true);
        }

    }
    
}
