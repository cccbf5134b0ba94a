/*
 * Turns a rectangle selected on the chart group's candle or trend chart into a statistics summary
 * for the current security, and also handles whether the group can zoom or be selected and whether
 * a breaking-news tag is shown. The selection path has three steps: a public get_*statistic_data
 * method clamps the rectangle to the plotted data and writes it back through its ref parameter,
 * converts its left and right X positions to data indexes, and then passes those indexes to a
 * dispatcher. The dispatcher picks an index-market or stock builder based on the security's
 * market. Each builder walks the cached series to work out price range, change, amplitude, volume
 * and turnover. Pixel-to-index conversion for candles reads the shared candle_info for group_id,
 * so bar widths and the plot start index must match what is drawn.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;

using System.Xml;
using Weldalio.UI;

#endregion

namespace Weldalio.Widgets
{
    /// <summary>
    /// Widget for the Candle
    /// </summary>
    public partial class chart_group_Widget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable, IRelativeSecurityType, IPeriodSettable,
        i_zoominable, i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable,
        IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting, IDateTimeConfigurable, IProductTypeSettable, IWeekEventListenerNode
    {
        #region 属性方法
        /// <summary>
        /// Resets the trend chart's breaking-news tag for the given security and shows it again
        /// only if the reply's XML yields both a title and a url. The tag is also kept hidden if it
        /// is not in show mode or if the user already closed it for this security.
        /// </summary>
        public void init_important_btn(Core.Security currentsecurity, Core.InfoServerFileReplyData reply, string codename)
        {
            if (this._trend_navi == null)
            {
                return;
            }
            // A fresh record replaces the tag's current record and the tag is collapsed before
            // parsing, so every early return below leaves it hidden.
            record _record = new record(currentsecurity, codename, false, false, "");
            this._trend_navi.core_chart.BreakingNewsTag.cur_record = _record;
            this._trend_navi.core_chart.BreakingNewsTag.Visibility = Visibility.Collapsed;
            string url = string.Empty;
            string title = string.Empty;
            try
            {
                // A null reply, malformed XML, or an item with no child nodes throws inside this
                // try, and the method returns with the tag still collapsed.
                string xmlsource = reply.data;
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlsource);
                string xpath = "/review/item";
                XmlNodeList nodelist = doc.SelectNodes(xpath);
                // Each /review/item overwrites title and url, so only the last item counts; its
                // first child supplies the title and its last child the url.
                foreach (XmlNode xmln in nodelist)
                {
                    title = xmln.FirstChild.InnerText;
                    url = xmln.LastChild.InnerText;
                }
            }
            catch (Exception)
            {
                return;
            }
            // The title is only used as a gate; the record stores the url but not the title.
            if (url.Length > 0 && title.Length > 0)
            {
                _record.need_visible = true;
                _record.url = url;
                if (!this._trend_navi.core_chart.BreakingNewsTag.is_show)
                {
                    return;
                }
                // limit_record_list holds records already seen for a security; the first match
                // decides whether the user closed the tag.
                List<record> tlist = (from item in this._trend_navi.core_chart.BreakingNewsTag.limit_record_list
                                      where item.this_security == currentsecurity
                                      select item).ToList();
                if (tlist.Count > 0)
                {
                    // A closed record keeps the tag collapsed for this security even when new
                    // content arrives.
                    if (tlist.First().close_flag)
                    {
                        return;
                    }
                    // A security already in the list is shown with the Disabled background, while
                    // a new one (below) gets HighLight.
                    DockPanelExtension.SetBackgroundKey(this._trend_navi.core_chart.BreakingNewsTag.main_doc, BrushKeys.Disabled);
                    this._trend_navi.core_chart.BreakingNewsTag.Visibility = Visibility.Visible;
                }
                else
                {
                    DockPanelExtension.SetBackgroundKey(this._trend_navi.core_chart.BreakingNewsTag.main_doc, BrushKeys.HighLight);
                    this._trend_navi.core_chart.BreakingNewsTag.Visibility = Visibility.Visible;
                }
            }
        }
        #endregion



        #region candle_zoom method
        /// <summary>
        /// Zooming in is refused only when both the candle interval and the bar width already equal
        /// the first entries of Misc.point_intervals and Misc.point_widths; any other pair allows
        /// it.
        /// </summary>
        public bool is_can_zoom_in()
        {
            candle_info info = candle_instance.get_instance().get_candle_info(group_id);

            if (info.interval_width == Misc.point_intervals[0] &&
                info.point_width == Misc.point_widths[0])
            {
                return false;
            }
            return true;
        }

        //  放大
        public void zoom_in(Rect rect)
        {
            // Forwards the rectangle to every visual descendant that implements i_zoominable, so
            // each chart applies the zoom itself.
            foreach (i_zoominable chart in Helpers.find_visual_children<i_zoominable>(this))
            {
                chart.zoom_in(rect);
            }
        }
        #endregion

        #region i_can_selecteable method

        /// <summary>
        /// For candle and trend families, a selection counts only if its left edge falls inside the
        /// series area reported by grid_mask; every other family always accepts it.
        /// </summary>
        public bool is_can_selected(Rect rect)
        {
            if (family == chart_family.candle)
            {
                return grid_mask.is_in_of_series(rect.TopLeft.X);
            }
            else if (family == chart_family.trend)
            {
                return grid_mask.is_in_of_series(rect.TopLeft.X);
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Returns the first Label in the chart's top bar DockPanel whose string content contains
        /// type1 or type2, or null if the bar is not a DockPanel or nothing matches.
        /// </summary>
        private Label get_title_label(ChartWidget iter_chart, string type1, string type2)
        {
            DockPanel pControlContainer = iter_chart.core_chart.top_bar.Content as DockPanel;
            if (pControlContainer != null)
            {
                foreach (var item in pControlContainer.Children)
                {
                    if (item is Label)
                    {
                        string content = (item as Label).Content as string;
                        if (content != null && (content.IndexOf(type1) >= 0 || content.IndexOf(type2) >= 0))
                        {
                            return item as Label;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Used when a selection is first drawn: the rectangle is trimmed to the plotted data,
        /// unlike get_statistic_data, which slides it. Returns null and sets rect to Rect.Empty
        /// when nothing selectable remains; any other family gets an empty base_statistic_data.
        /// </summary>
        public base_statistic_data get_start_statistic_data(ref Rect rect)
        {
            if (family == chart_family.candle)
            {
                candle_info info = candle_instance.get_instance().get_candle_info(this.group_id);

                CandlePack _pack = this._candle_navi._series_pack as CandlePack;
                var _kline_cache_dic = _pack.group_main_series_cache_dic;

                // Right edge of the drawn candles. For example, with axis width 60, margin 5, 100
                // visible bars and interval 2 plus width 6, it is 60 + 5 + 100 * 8 = 865.
                double right_plot_border = _pack.parent_canvas.axis_y_area.Width + _pack.parent_canvas.default_margin_x + info.m_visble_kline_count * (info.interval_width + info.point_width);
                double begin_x = rect.TopLeft.X;
                double end_x = rect.TopRight.X;

                // 如果 beginx 和 endx 的值在轴线（Y轴）上，或者轴线（Y轴）的左边，则开始值用数据中第一点的值

                if (begin_x < _pack.parent_canvas.axis_y_area.Width + _pack.parent_canvas.default_margin_x)
                {
                    // Moves the rectangle's X to the first plot pixel; its Width is not changed
                    // here.
                    begin_x = _pack.parent_canvas.axis_y_area.Width + _pack.parent_canvas.default_margin_x;
                    rect.X = begin_x;
                }

                if (end_x > right_plot_border)
                {
                    // 如果开始值都超过了最右边，那么就取消
                    // 尽然大于，那么无论有多大差距也取消
                    if (right_plot_border <= begin_x)
                    {
                        // If the start is already at or past the last candle, nothing can be
                        // measured, so the caller gets an empty rect and null.
                        rect = Rect.Empty;
                        return null;
                    }
                    rect.Width = right_plot_border - begin_x;
                    end_x = right_plot_border;
                }

                /* ***
                 * 获取在K线图上选择的 K线起始 对应下标值
                 * ***/
                int kline_start_index = get_candle_cur_mouse_x_to_index(_pack, begin_x - 0.5);
                int kline_end_index = get_candle_cur_mouse_x_to_index(_pack, end_x - 0.5);
                // 获取在管理器对象中的起始索引值
                base_statistic_data result = get_candle_statistic_data(_kline_cache_dic, kline_start_index + info.m_plot_start_index, kline_end_index + info.m_plot_start_index);
                // Indexes from the mouse helper count from the first visible bar; adding
                // m_plot_start_index turns them into positions in the cache. For example, visible
                // bars 4..9 with a start index of 300 become 304..309. The builder sets period to
                // day, and this line replaces it with the pack's real period.
                result.period = _pack.candle_period;
                return result;
            }
            else if (family == chart_family.trend)
            {
                // The trend X layout is linear across the full session: the plot area spans
                // axis_x.get_count() slots starting after the Y axis and the jihe area.
                TrendAndMaPack _pack = this._trend_navi._series_pack as TrendAndMaPack;
                var _trend_cache = _pack.group_trend_data_cache_dic;

                // With no trend cache yet, null is returned before rect is touched.
                if (_trend_cache == null)
                {
                    return null;
                }

                double begin_x = rect.TopLeft.X;
                double end_x = rect.TopRight.X;

                // 如果 beginx 和 endx 的值在轴线（Y轴）上，或者轴线（Y轴）的左边，则开始值用数据中第一点的值

                if (begin_x < _pack.parent_canvas.axis_y_area.Width + _pack.parent_canvas.jihe_area.Width)
                {
                    // Clamps the start to the left edge of the plot area; rect.X follows but Width
                    // is kept.
                    begin_x = _pack.parent_canvas.axis_y_area.Width + _pack.parent_canvas.jihe_area.Width;
                    rect.X = begin_x;
                }
                // An empty trend series gives Rect.Empty and null, so callers can treat it like an
                // out-of-range selection.
                if (_trend_cache.data.Count <= 0)
                {
                    rect = Rect.Empty;
                    return null;
                }
                // Fraction of the plot width reached by the right edge of the selection, compared
                // below with the fraction covered by existing trend points.
                double all_width_rate = (end_x - _pack.parent_canvas.axis_y_area.Width - _pack.parent_canvas.jihe_area.Width) / _pack.parent_canvas.plot_area.Width;
                // For example, 120 points on a 240-slot axis fill half the plot (0.5), so a
                // selection ending at 0.75 extends past the data.
                double trend_all_width_rate = (_trend_cache.data.Count) / (double)(_pack.parent_canvas.axis_x.get_count());

                // Maps X to a slot: with axis 60, jihe 20, plot 480 and 240 slots, x = 320 gives
                // (320 - 80) / 480 * 240 = 120. Math.Round to 4 decimals is applied before the int
                // cast truncates.
                int end_index = (int)Math.Round((end_x - _pack.parent_canvas.axis_y_area.Width - _pack.parent_canvas.jihe_area.Width) / _pack.parent_canvas.plot_area.Width * _pack.parent_canvas.axis_x.get_count(), 4);
                if (all_width_rate > trend_all_width_rate)
                {
                    // Pulls end_x back to the last drawn point; in the example above, 0.5 * 480 +
                    // 80 = 320.
                    end_x = trend_all_width_rate * _pack.parent_canvas.plot_area.Width + _pack.parent_canvas.axis_y_area.Width + _pack.parent_canvas.jihe_area.Width;
                    // 如果开始值都在 end_x 右侧，那么就取消
                    // 尽然大于，那么无论有多大差距也取消
                    if (begin_x >= end_x)
                    {
                        rect = Rect.Empty;
                        return null;
                    }
                    rect.Width = end_x - begin_x;
                    // When the selection is clipped, the last cached point is used directly
                    // instead of the computed slot.
                    end_index = _trend_cache.data.Count - 1;
                }

                // The same slot mapping as end_index, applied to the (possibly clamped) left edge.
                int start_index = (int)Math.Round((begin_x - _pack.parent_canvas.axis_y_area.Width - _pack.parent_canvas.jihe_area.Width) / _pack.parent_canvas.plot_area.Width * _pack.parent_canvas.axis_x.get_count(), 4);

                return get_trend_statistic_data(_trend_cache, start_index, end_index);
            }
            else
            {
                return new base_statistic_data();
            }
        }

        /// <summary>
        /// Used while dragging an existing selection: when it runs past the data, the rectangle is
        /// moved left with its width kept, instead of being shortened, and only then clamped at the
        /// left edge. Candle results also carry the pack's right_opt.
        /// </summary>
        public base_statistic_data get_statistic_data(ref Rect rect)
        {
            if (family == chart_family.candle)
            {
                candle_info info = candle_instance.get_instance().get_candle_info(this.group_id);

                CandlePack _pack = this._candle_navi._series_pack as CandlePack;
                var _kline_cache_dic = _pack.group_main_series_cache_dic;

                // Same right border as in get_start_statistic_data: the left margin plus the
                // visible bar count times one bar step.
                double right_plot_border = _pack.parent_canvas.axis_y_area.Width + _pack.parent_canvas.default_margin_x + info.m_visble_kline_count * (info.interval_width + info.point_width);
                double begin_x = rect.TopLeft.X;
                double end_x = rect.TopRight.X;
                var w = end_x - begin_x;

                if (end_x > right_plot_border)
                {
                    end_x = right_plot_border;
                    // Slides the rectangle so its right edge sits on the border while keeping
                    // width w; begin_x is recomputed from the shifted X.
                    rect.X = end_x - w;
                    rect.Width = w;
                    begin_x = rect.X;
                }

                // 如果 beginx 和 endx 的值在轴线（Y轴）上，或者轴线（Y轴）的左边，则开始值用数据中第一点的值
                if (begin_x < _pack.parent_canvas.axis_y_area.Width + _pack.parent_canvas.default_margin_x)
                {
                    begin_x = _pack.parent_canvas.axis_y_area.Width + _pack.parent_canvas.default_margin_x;
                    rect.X = begin_x;
                }

                int start_index = get_candle_cur_mouse_x_to_index(_pack, begin_x - 0.5);
                int end_index = get_candle_cur_mouse_x_to_index(_pack, end_x - 0.5);

                // Converts the visible-bar indexes to cache positions by adding
                // m_plot_start_index, as in the start variant.
                base_statistic_data result = get_candle_statistic_data(_kline_cache_dic, start_index + info.m_plot_start_index, end_index + info.m_plot_start_index);
                result.period = _pack.candle_period;
                // right_opt is copied from the pack only in this method; the start variant does
                // not set it.
                result.right_opt = _pack.right_opt;
                return result;
            }
            else if (family == chart_family.trend)
            {
                TrendAndMaPack _pack = this._trend_navi._series_pack as TrendAndMaPack;
                var _trend_cache = _pack.group_trend_data_cache_dic;

                double begin_x = rect.TopLeft.X;
                double end_x = rect.TopRight.X;
                var w = end_x - begin_x;
                // Checks for a missing cache and for empty data together, before any geometry, and
                // returns Rect.Empty with null.
                if (_trend_cache == null || _trend_cache.data.Count <= 0)
                {
                    rect = Rect.Empty;
                    return null;
                }
                double all_width_rate = (end_x - _pack.parent_canvas.axis_y_area.Width - _pack.parent_canvas.jihe_area.Width) / _pack.parent_canvas.plot_area.Width;
                double trend_all_width_rate = (_trend_cache.data.Count) / (double)(_pack.parent_canvas.axis_x.get_count());

                int end_index = (int)Math.Round((end_x - _pack.parent_canvas.axis_y_area.Width - _pack.parent_canvas.jihe_area.Width) / _pack.parent_canvas.plot_area.Width * _pack.parent_canvas.axis_x.get_count(), 4);
                // The selection reaches past the last trend point, so it is shifted left to end
                // there with its width kept, and the end index becomes the last point.
                if (all_width_rate > trend_all_width_rate)
                {
                    end_x = trend_all_width_rate * _pack.parent_canvas.plot_area.Width + _pack.parent_canvas.axis_y_area.Width + _pack.parent_canvas.jihe_area.Width;
                    rect.X = end_x - w;
                    rect.Width = w;
                    begin_x = rect.X;
                    end_index = _trend_cache.data.Count - 1;
                }


                // 如果 beginx 和 endx 的值在轴线（Y轴）上，或者轴线（Y轴）的左边，则开始值用数据中第一点的值
                if (begin_x < _pack.parent_canvas.axis_y_area.Width + _pack.parent_canvas.jihe_area.Width)
                {
                    // The left clamp runs after the shift, so a wide selection that slid too far
                    // is cut at the plot's left edge.
                    begin_x = _pack.parent_canvas.axis_y_area.Width + _pack.parent_canvas.jihe_area.Width;
                    rect.X = begin_x;
                }

                // Start slot uses the same linear mapping as end_index: (x - axis - jihe) / plot
                // width * slot count.
                int start_index = (int)Math.Round((begin_x - _pack.parent_canvas.axis_y_area.Width - _pack.parent_canvas.jihe_area.Width) / _pack.parent_canvas.plot_area.Width * _pack.parent_canvas.axis_x.get_count(), 4);

                return get_trend_statistic_data(_trend_cache, start_index, end_index);
            }
            else
            {
                return new base_statistic_data();
            }


        }

        // 从鼠标的位置转换成所在的K线的 X轴数据下标
        public virtual int get_candle_cur_mouse_x_to_index(CandlePack pack, double mouse_x)
        {
            // Converts an X pixel to a visible-bar index using the group's shared bar step
            // (interval_width + point_width).
            candle_info info = candle_instance.get_instance().get_candle_info(this.group_id);

            int index = (int)Math.Ceiling((mouse_x - pack.parent_canvas.default_margin_x - pack.parent_canvas.axis_y_area.Width) /
                    (info.interval_width + info.point_width)) - 1;
            // For example, with margin 5, axis 60 and a step of 8, x = 100 gives ceil(35 / 8) - 1
            // = 4. Because begin_x - 0.5 is passed in, a point up to half a pixel past a bar
            // boundary still maps to the bar on its left.
            if (index <= 0)
            {
                index = 0;
                // X values left of the Y axis map to the last axis index, not to 0; values between
                // the axis and the first bar map to 0.
                if (mouse_x < pack.parent_canvas.axis_y_area.Width)
                {
                    return pack.parent_canvas.axis_x.get_count() - 1;
                }
            }
            else if (index >= pack.parent_canvas.axis_x.get_count())
            {
                // Indexes past the axis count are capped at its last slot.
                return pack.parent_canvas.axis_x.get_count() - 1;
            }
            return index;
        }

        #region tick stock for series

        /// <summary>
        /// Builds trend statistics from per-point latest prices. Volume and turnover are read as
        /// running totals, so the range figures are differences between two points rather than
        /// sums.
        /// </summary>
        private base_statistic_data get_stock_trend_statistic_data(TrendReplyData cache_data, int Startindex, int endindex)
        {
            stock_trend_statisticdata result = new stock_trend_statisticdata()
            {
                type = statistic_type.trend,
                code = this.security,
                name = this.security_name
            };
            // high_max starts at 0, so the reported high is never below 0; low_min starts as NaN
            // so that the first valid price sets it.
            double high_max = 0;
            double low_min = Double.NaN;

            // A negative start is raised to 0; an empty series returns the result with only type,
            // code and name filled.
            if (Startindex < 0)
                Startindex = 0;

            if (cache_data.data.Count <= 0)
            {
                return result;
            }

            // The end is capped at the last point so that the running-total read after the loop
            // stays in range.
            if (cache_data.data.Count > 0 && endindex >= cache_data.data.Count)
            {
                endindex = cache_data.data.Count - 1;
            }
            FieldValue fv;
            for (int i = Startindex; i <= endindex; i++)
            {
                if (i < cache_data.data.Count)
                {
                    var item = cache_data.data[i];

                    // When a point lacks a latest field, fv is whatever TryGetValue leaves in it,
                    // and its ValueAsDouble result is used as is.
                    item.field_values.TryGetValue(QuoteFields.latest, out fv);
                    var index_value = fv.ValueAsDouble();

                    if (!Double.IsNaN(index_value))
                    {
                        high_max = Math.Max(index_value, high_max);
                        low_min = Double.IsNaN(low_min) ? index_value : Math.Min(index_value, low_min);
                    }

                    // Unlike candles, the start price is the latest price at the first selected
                    // point itself.
                    if (i == (Startindex))
                    {
                        result.start_timer = item.date_time;
                        result.start_price = index_value;
                    }
                    if (i == endindex)
                    {
                        result.end_timer = item.date_time;
                        result.end_price = index_value;
                    }
                }
            }

            // Running totals at the end point. For example, 5000 at the end and 3000 at the point
            // before the start give a range volume of 2000.
            var item1 = cache_data.data[endindex];
            item1.field_values.TryGetValue(QuoteFields.transaction_volume, out fv);
            double volume_end = fv.ValueAsDouble();
            item1.field_values.TryGetValue(QuoteFields.transaction_amount, out fv);
            double money_end = fv.ValueAsDouble();
            // Starting at the first point means the end totals already cover the whole range.
            if (Startindex == 0)
            {
                result.volume = volume_end;
                result.money = money_end;

                result.average = volume_end > 0 ? money_end / volume_end : Double.NaN;
            }
            else
            {
                // The point just before the start provides the baseline that is subtracted from
                // the end totals.
                var item2 = cache_data.data[Startindex - 1];
                item2.field_values.TryGetValue(QuoteFields.transaction_volume, out fv);
                double volume_start = fv.ValueAsDouble();
                item2.field_values.TryGetValue(QuoteFields.transaction_amount, out fv);
                double money_start = fv.ValueAsDouble();
                result.volume = volume_end - volume_start;
                result.money = money_end - money_start;
                result.average = result.volume > 0 ? result.money / result.volume : Double.NaN;
            }

            // Average price is blanked for futures and spot markets whatever the volume.
            if (result.code.Market.IsFutureOrSpot)
                result.average = Double.NaN;
            // count is taken from the indexes after clamping, so it counts the points spanned.
            result.count = endindex - Startindex + 1;

            result.period = Periods.trend;
            // For example, start 10, end 10.5, high 10.8 and low 9.9 give a change of 0.5, a rise
            // of 5% and an amplitude of 9%.
            result.rise_amount = result.end_price - result.start_price;
            // Percentages divide by the start price and become NaN when it is not positive.
            result.rise_percentage = result.start_price > 0 ? result.rise_amount / result.start_price * 100 : Double.NaN;
            result.hight = high_max;
            result.low = low_min;
            result.amplitude = result.start_price > 0 ? (result.hight - result.low) / result.start_price * 100 : Double.NaN;
            return result;
        }

        /// <summary>
        /// Index markets reuse the stock trend calculation and copy its fields into an object
        /// created with type index_trend.
        /// </summary>
        private base_statistic_data get_index_trend_statistic_data(TrendReplyData cache_data, int Startindex, int endindex)
        {
            var result_base = get_stock_trend_statistic_data(cache_data, Startindex, endindex);
            var result_stock = new index_trend_statisticdata()
            {
                type = statistic_type.index_trend
            };

            result_base.copyto(result_stock);

            return result_stock;
        }

        /// <summary>
        /// Chooses the index builder for the six listed index markets and the stock builder for all
        /// other markets.
        /// </summary>
        private base_statistic_data get_trend_statistic_data(TrendReplyData cache_data, int Startindex, int endindex)
        {
            var mkt = this.security.Market;
            if (mkt.IsOneOf(Markets.HongkongIndex, Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.JalsavanIndex, Markets.UsaIndex, Markets.JalsavanTreeIndustry))
            {
                return get_index_trend_statistic_data(cache_data, Startindex, endindex);
            }
            else
            {
                return get_stock_trend_statistic_data(cache_data, Startindex, endindex);
            }
        }

        /// <summary>
        /// Same market split as get_trend_statistic_data, applied to candle data.
        /// </summary>
        private base_statistic_data get_candle_statistic_data(SortedDictionary<DateTime, Dictionary<Field, FieldValue>> cache_data, int Startindex, int endindex)
        {
            var mkt = this.security.Market;
            if (mkt.IsOneOf(Markets.HongkongIndex, Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.JalsavanIndex, Markets.UsaIndex, Markets.JalsavanTreeIndustry))
            {
                return get_index_candle_statistic_data(cache_data, Startindex, endindex);
            }
            else
            {
                return get_stock_candle_statistic_data(cache_data, Startindex, endindex);
            }
        }

        /// <summary>
        /// Builds candle statistics from a cache keyed by time. Because it is a SortedDictionary,
        /// the key list is in ascending time order, so positions match the order in which the bars
        /// are drawn.
        /// </summary>
        private base_statistic_data get_stock_candle_statistic_data(SortedDictionary<DateTime, Dictionary<Field, FieldValue>> cache_data, int Startindex, int endindex)
        {
            List<DateTime> datetimes = cache_data.Keys.ToList();
            // count is set again from the indexes once the clamping below has changed them.
            var result = new stock_candle_statisticdata()
            {
                type = statistic_type.candle,
                count = endindex - Startindex + 1,
                code = this.security,
                name = this.security_name
            };
            double volume = 0.0;
            double money = 0.0;
            // As in the trend builder, the high starts at 0 and the low at NaN. Volume and
            // turnover here are summed bar by bar, not differenced.
            double high_max = 0;
            double low_min = Double.NaN;
            double rise_count = 0;
            double fall_count = 0;
            double no_change_count = 0;
            if (Startindex < 0)
            {
                Startindex = 0;
            }
            // An empty cache returns the result with the unclamped count from the initializer.
            if (datetimes.Count <= 0)
            {
                return result;
            }

            if (datetimes.Count > 0 && endindex >= datetimes.Count)
            {
                endindex = datetimes.Count - 1;
            }
            // Counts candles after clamping. For example, indexes 304..309 give 6.
            result.count = endindex - Startindex + 1;
            for (int i = Startindex; i <= endindex; i++)
            {
                if (i < datetimes.Count)
                {
                    var item = datetimes[i];

                    // Each bar's dictionary must contain high, low, open, close, volume and
                    // amount, because the indexer throws on a missing key.
                    if (cache_data.ContainsKey(item))
                    {
                        var iter = cache_data[item];

                        var high_price = iter[QuoteFields.high].ValueAsDouble();
                        var low_price = iter[QuoteFields.low].ValueAsDouble();
                        var open_price = iter[QuoteFields.open].ValueAsDouble();
                        var close_price = iter[QuoteFields.close].ValueAsDouble();
                        var volume_ = iter[QuoteFields.transaction_volume].ValueAsDouble();
                        var money_ = iter[QuoteFields.transaction_amount].ValueAsDouble();
                        if (!Double.IsNaN(high_price) && !Double.IsNaN(low_price))
                        {
                            high_max = Math.Max(high_price, high_max);
                            low_min = Double.IsNaN(low_min) ? low_price : Math.Min(low_price, low_min);
                        }

                        // Each bar is classified by its own close against its own open; a NaN
                        // price fails both comparisons and is counted as a fall.
                        if (close_price.Equals(open_price))
                        {
                            no_change_count++;
                        }
                        else if (close_price > open_price)
                        {
                            rise_count++;
                        }
                        else
                        {
                            fall_count++;
                        }
                        // NaN volume or turnover is skipped rather than allowed to turn the sums
                        // into NaN.
                        if (!Double.IsNaN(volume_))
                        {
                            volume += volume_;
                        }
                        if (!Double.IsNaN(money_))
                        {
                            money += money_;
                        }
                        if (i == (Startindex))
                        {
                            // The change is measured from the previous bar's close, and pre_timer
                            // records that bar's time. For example, a previous close of 9.8 and a
                            // last close of 10.29 give a change of 0.49, or 5%.
                            if (i > 0)
                            {
                                var pretimendex = datetimes[i - 1];

                                if (cache_data.ContainsKey(pretimendex))
                                {
                                    var pre_iter = cache_data[pretimendex];
                                    result.start_price = pre_iter[QuoteFields.close].ValueAsDouble();
                                }
                                else
                                {
                                    result.start_price = close_price;
                                }
                                result.pre_timer = pretimendex;
                            }
                            else
                            {
                                // At the first cached bar there is no previous close, so the bar's
                                // own close is the base and its own time is the pre_timer.
                                result.start_price = close_price;
                                result.pre_timer = item;
                            }
                            result.start_timer = item;
                        }

                        // The end price is the close of the last selected bar.
                        if (i == endindex)
                        {
                            result.end_timer = item;
                            result.end_price = close_price;
                        }
                    }
                }
            }
            // Average is turnover divided by volume and becomes NaN when there is no volume.
            result.volume = volume;
            result.money = money;
            result.average = volume > 0 ? money / volume : Double.NaN;

            // Futures and spot markets never get an average price.
            if (result.code.Market.IsFutureOrSpot)
                result.average = Double.NaN;

            // Period is set to day here; get_start_statistic_data and get_statistic_data replace
            // it with the pack's candle period.
            result.period = Periods.day;
            // Change, percentage and amplitude use the same formulas as the trend builder, but
            // with the previous close as the base.
            result.rise_amount = result.end_price - result.start_price;
            result.rise_percentage = result.start_price > 0 ? result.rise_amount / result.start_price * 100 : Double.NaN;
            result.hight = high_max;
            result.low = low_min;
            result.amplitude = result.start_price > 0 ? (result.hight - result.low) / result.start_price * 100 : Double.NaN;
            // The rise, fall and flat counts add up to the number of bars found in the cache
            // within the range.
            result.rise_count = rise_count;
            result.fall_count = fall_count;
            result.no_change_count = no_change_count;
            return result;
        }
        #endregion

        #endregion
    }

}
