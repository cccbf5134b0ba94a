/*
 * Builds a bordered panel that shows statistics for a selected range of a chart: a caption bar, a
 * time header from RangeStatisticTime, and a two-column grid of name/value cells. set_data stores
 * the data as cache, clears the grid and picks one of four layouts by statistic type. The index
 * layouts fill the grid at once. The stock layouts first await data-center requests for market
 * comparison, industry comparison, turnover and contribution, and fill the grid as replies arrive.
 * Before each grid update that follows an await, the code compares cache with the data it started
 * from and returns if they differ, so replies that belong to an older set_data call are dropped.
 * Every cell is built by CreatePanel at a given grid row and column.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Module.Charting
{
    /// <summary>
    /// A control that rebuilds its statistics grid on each set_data call; callers set
    /// releated_module before set_data so it can be handed to the contribution grid.
    /// </summary>
    public class RangeStatisticWidget : UserControl
    {
        /// <summary>
        /// Holds all value cells; set_data clears it and each layout gives it its own size and row
        /// count.
        /// </summary>
        private Grid main_grid = new Grid();
        /// <summary>
        /// Only read when the index trend layout creates a ContributionDataGridWidget, which
        /// receives this reference.
        /// </summary>
        public DrawingCanvas releated_module;
        /// <summary>
        /// The data from the latest set_data call; async continuations compare against it by
        /// reference to detect that a newer refresh has replaced their data.
        /// </summary>
        private base_statistic_data cache;
        private RangeStatisticTime total_title = new RangeStatisticTime();
        /// <summary>
        /// Caption bar whose title_label text is set per layout, e.g. name, code and the statistic
        /// kind.
        /// </summary>
        public RangeStatisticCaptionBar bar = new RangeStatisticCaptionBar() { Height = 26 };
        /// <summary>
        /// Stacks the caption bar, the time header and the grid top-down in a DockPanel inside a
        /// one-pixel border, all colored through theme brush keys.
        /// </summary>
        public RangeStatisticWidget()
        {
            DockPanel dock_panel = new DockPanel();
            Border border_main = new Border() { BorderThickness = new Thickness(1), Child = dock_panel };
            border_main.SetBorderBrushKey(BrushKeys.Border);
            border_main.SetBackgroundKey(BrushKeys.Window);
            bar.SetBackgroundKey(BrushKeys.Bar);
            dock_panel.Children.Add(bar);
            DockPanel.SetDock(bar, Dock.Top);
            dock_panel.Children.Add(total_title);
            DockPanel.SetDock(total_title, Dock.Top);
            dock_panel.Children.Add(main_grid);
            DockPanel.SetDock(main_grid, Dock.Top);
            Content = border_main;
        }
        //刷新区间统计
        public void set_data(base_statistic_data base_data)
        {
            // The header is updated and the grid cleared before dispatching, so the old cells are
            // gone even when a stock layout only adds its cells after awaiting requests.
            total_title.set_data(base_data);
            main_grid.Children.Clear();
            // cache must be replaced before the stock layouts start, because their stale-reply
            // checks compare against it. Staleness is judged by object identity, so only a
            // different data object passed here makes older continuations stop.
            cache = base_data;
            // The type field must match the runtime class, since each branch casts with as and
            // then reads members of the result. A type outside these four only updates the header
            // and leaves the grid empty.
            if (base_data.type == statistic_type.stock_trend)
            {
                // The returned Task is not awaited, so set_data returns while the stock trend
                // requests are still running.
                set_stock_trend_data(base_data);

            }
            else if (base_data.type == statistic_type.index_trend)
            {
                index_trend_statisticdata index_trend_data = base_data as index_trend_statisticdata;
                bar.title_label.Content = index_trend_data.name + "  " + index_trend_data.code.Code.ToString() + "  指数分时区间统计";
                main_grid.Width = 288;
                main_grid.Height = 164;
                main_grid.Margin = new Thickness(3);
                bool is_has_security = false;//是否显示额外的大盘贡献度选项。
                // Only these four market indices get the taller, wider grid and the contribution
                // grid in row 5.
                if (index_trend_data.code.Equals(releated_securites.sh_index) || index_trend_data.code.Equals(releated_securites.sz_index) || index_trend_data.code.Equals(releated_securites.sz_cyb_market) || index_trend_data.code.Equals(releated_securites.sz_small_market))
                {

                    main_grid.Width = 318;
                    is_has_security = true;
                    main_grid.Height = 355;
                    main_grid.Margin = new Thickness(2);
                }
                // Falls back to 2 decimals and 100 shares per unit when the code is bad; with 2
                // digits price_format is "f2", so 3.14159 shows as 3.14.
                uint decimal_digits = index_trend_data.code.IsBad ? 2 : index_trend_data.code.Market.Info.DecimalDigits;
                string price_format = "f" + decimal_digits;
                uint share_count_per_unit = index_trend_data.code.IsBad ? 100 : index_trend_data.code.Market.Info.ShareCountPerUnit;

                // Creates the 2-column, 6-row layout; this has to run before RowDefinitions[5] is
                // read on the next line.
                controls_helper.set_grid_column_row(main_grid, 2, 6);
                // Row 5 holds only the contribution grid, so it collapses to zero height for every
                // other index.
                main_grid.RowDefinitions[5].Height = is_has_security ? GridLength.Auto : new GridLength(0);
                main_grid.Children.Add(CreatePanel("起始价:", double.IsNaN(index_trend_data.start_price) ? "--" : index_trend_data.start_price.ToString(price_format), BrushKeys.Text, 0, 0));
                main_grid.Children.Add(CreatePanel("终止价:", double.IsNaN(index_trend_data.end_price) ? "--" : index_trend_data.end_price.ToString(price_format), BrushKeys.Text, 0, 1));
                // The high is drawn in the rise color unless it equals the start price, in which
                // case it uses plain text color; the low below follows the same rule with the fall
                // color.
                main_grid.Children.Add(CreatePanel("最高:", double.IsNaN(index_trend_data.hight) ? "--" : index_trend_data.hight.ToString(price_format), index_trend_data.hight.Equals(index_trend_data.start_price) ? BrushKeys.Text : BrushKeys.DataRise, 1, 0));
                main_grid.Children.Add(CreatePanel("最低:", double.IsNaN(index_trend_data.low) ? "--" : index_trend_data.low.ToString(price_format), index_trend_data.low.Equals(index_trend_data.start_price) ? BrushKeys.Text : BrushKeys.DataFall, 1, 1));

                // Only positive values get an explicit "+"; negative values already print their
                // own minus sign and zero prints without a sign.
                main_grid.Children.Add(CreatePanel("涨跌值:", double.IsNaN(index_trend_data.rise_amount) ? "--" : (index_trend_data.rise_amount > 0 ? "+" : "") + index_trend_data.rise_amount.ToString(price_format), FieldColorKeyCoverter.get_compare_base_brush(index_trend_data.rise_amount, 0), 2, 0));
                // Both the NaN test and the sign prefix look at rise_amount, while the shown
                // number and its color come from rise_percentage.
                main_grid.Children.Add(CreatePanel("涨跌幅:", double.IsNaN(index_trend_data.rise_amount) ? "--" : (index_trend_data.rise_amount > 0 ? "+" : "") + index_trend_data.rise_percentage.ToString("f2") + "%", FieldColorKeyCoverter.get_compare_base_brush(index_trend_data.rise_percentage, 0), 2, 1));
                main_grid.Children.Add(CreatePanel("振幅:", double.IsNaN(index_trend_data.amplitude) ? "--" : index_trend_data.amplitude.ToString("f2") + "%", BrushKeys.DataMacro, 3, 0));

                // Volume is formatted with the market's shares-per-unit, money with a unit of 1.
                main_grid.Children.Add(CreatePanel("总手:", double.IsNaN(index_trend_data.volume) ? "--" : FieldTextConverter.get_volume(index_trend_data.volume, share_count_per_unit), BrushKeys.DataMacro, 3, 1));
                main_grid.Children.Add(CreatePanel("金额:", double.IsNaN(index_trend_data.money) ? "--" : double.IsNaN(index_trend_data.money) ? "--" : FieldTextConverter.get_volume(index_trend_data.money, 1), BrushKeys.DataMacro, 4, 0));
                if (is_has_security)
                {
                    ContributionDataGridWidget contribution_widget = new ContributionDataGridWidget() { releated_module = releated_module };
                    // Start and end times are rendered with the one-minute format and parsed as
                    // long; a value that fails to parse stays 0.
                    long.TryParse(this.get_end_time_by_period(index_trend_data.start_timer, Periods.one_min), out long cycle_start_time);
                    long.TryParse(this.get_end_time_by_period(index_trend_data.end_timer, Periods.one_min), out long cycle_end_time);

                    // The sort argument is "D" when the index rose over the range and "A"
                    // otherwise, and the widget is configured before its request is started on the
                    // next line.
                    contribution_widget.set_param(index_trend_data.code, QuoteFields.section_rise_percentage, index_trend_data.rise_amount > 0 ? "D" : "A", cycle_start_time, cycle_end_time);
                    contribution_widget.do_request_security_and_fill_grid();

                    //加一个 区间贡献度DataGrid
                    main_grid.Children.Add(contribution_widget);
                    // Placed in row 5 across both columns, the row made Auto height above.
                    Grid.SetRow(contribution_widget, 5);
                    Grid.SetColumnSpan(contribution_widget, 2);
                }


            }
            else if (base_data.type == statistic_type.stock_candle)
            {
                // Runs as async void, so set_data returns before its requests and cells are
                // finished.
                set_stock_candle_data(base_data);
            }
            else if (base_data.type == statistic_type.index_candle)
            {
                index_candle_statisticdata index_candle_data = base_data as index_candle_statisticdata;
                bar.title_label.Content = index_candle_data.name + "  " + index_candle_data.code.Code.ToString() + "  指数K线区间统计";
                // Uses the same 288 by 164 size as the plain index trend layout, but fills all six
                // rows: row 4 carries money and flat-candle count, row 5 the rise and fall candle
                // counts.
                main_grid.Width = 288;
                main_grid.Height = 164;
                main_grid.Margin = new Thickness(3);

                uint decimal_digits = index_candle_data.code.IsBad ? 2 : index_candle_data.code.Market.Info.DecimalDigits;
                string price_format = "f" + decimal_digits;
                uint share_count_per_unit = index_candle_data.code.IsBad ? 100 : index_candle_data.code.Market.Info.ShareCountPerUnit;

                controls_helper.set_grid_column_row(main_grid, 2, 6);
                main_grid.Children.Add(CreatePanel("起始价:", double.IsNaN(index_candle_data.start_price) ? "--" : index_candle_data.start_price.ToString(price_format), BrushKeys.Text, 0, 0));
                main_grid.Children.Add(CreatePanel("终止价:", double.IsNaN(index_candle_data.end_price) ? "--" : index_candle_data.end_price.ToString(price_format), BrushKeys.Text, 0, 1));
                main_grid.Children.Add(CreatePanel("最高:", double.IsNaN(index_candle_data.hight) ? "--" : index_candle_data.hight.ToString(price_format), index_candle_data.hight.Equals(index_candle_data.start_price) ? BrushKeys.Text : BrushKeys.DataRise, 1, 0));
                main_grid.Children.Add(CreatePanel("最低:", double.IsNaN(index_candle_data.low) ? "--" : index_candle_data.low.ToString(price_format), index_candle_data.low.Equals(index_candle_data.start_price) ? BrushKeys.Text : BrushKeys.DataFall, 1, 1));

                main_grid.Children.Add(CreatePanel("涨跌值:", double.IsNaN(index_candle_data.rise_amount) ? "--" : (index_candle_data.rise_amount > 0 ? "+" : "") + index_candle_data.rise_amount.ToString(price_format), FieldColorKeyCoverter.get_compare_base_brush(index_candle_data.rise_amount, 0), 2, 0));
                main_grid.Children.Add(CreatePanel("涨跌幅:", double.IsNaN(index_candle_data.rise_amount) ? "--" : (index_candle_data.rise_amount > 0 ? "+" : "") + index_candle_data.rise_percentage.ToString("f2") + "%", FieldColorKeyCoverter.get_compare_base_brush(index_candle_data.rise_percentage, 0), 2, 1));
                main_grid.Children.Add(CreatePanel("振幅:", double.IsNaN(index_candle_data.amplitude) ? "--" : index_candle_data.amplitude.ToString("f2") + "%", BrushKeys.DataMacro, 3, 0));

                main_grid.Children.Add(CreatePanel("总手:", double.IsNaN(index_candle_data.volume) ? "--" : FieldTextConverter.get_volume(index_candle_data.volume, share_count_per_unit), BrushKeys.DataMacro, 3, 1));
                main_grid.Children.Add(CreatePanel("金额:", double.IsNaN(index_candle_data.money) ? "--" : double.IsNaN(index_candle_data.money) ? "--" : FieldTextConverter.get_volume(index_candle_data.money, 1), BrushKeys.DataMacro, 4, 0));
                // Flat, rising and falling candle counts come straight from the statistic data.
                main_grid.Children.Add(CreatePanel("平线:", double.IsNaN(index_candle_data.no_change_count) ? "--" : index_candle_data.no_change_count.ToString(), BrushKeys.DataMacro, 4, 1));

                main_grid.Children.Add(CreatePanel("阳线:", double.IsNaN(index_candle_data.rise_count) ? "--" : index_candle_data.rise_count.ToString(), BrushKeys.DataRise, 5, 0));
                main_grid.Children.Add(CreatePanel("阴线:", double.IsNaN(index_candle_data.fall_count) ? "--" : index_candle_data.fall_count.ToString(), BrushKeys.DataFall, 5, 1));

            }

        }
        //取得周期的end_time，如果是分钟，则返回和信时间，如果是其他则返回yyyyMMdd格式
        public string get_end_time_by_period(DateTime date_time, Period candle_period)
        {
            // Minute-based periods return the numeric time from Helpers.to_garvitia_time; every other
            // period returns the date as yyyyMMdd, which callers then parse as an integer.
            if (candle_period == Periods.one_min || candle_period == Periods.five_min || candle_period == Periods.fifteen_min || candle_period == Periods.thirty_min || candle_period == Periods.sixty_min)
            {
                // Minute periods yield the numeric time from Helpers.to_garvitia_time as text.
                return Helpers.to_garvitia_time(date_time).ToString();
            }
            else
            {
                // Other periods yield an eight-digit yyyyMMdd string that callers parse as an
                // integer.
                string result = date_time.ToString("yyyyMMdd");
                return result;
            }
        }
        //处理大盘k线请求
        private void handle_candle_data_requestor(CandleReplyDataV2 trend_data)
        {
            // Computes the market comparison from the first and last close of a candle series;
            // both stay NaN unless the series has more than two records.
            double price_base = double.NaN;
            double price_current = double.NaN;
            CandleReplyDataV2 base_data = trend_data;
            if (base_data.data.Count > 2)
            {
                try
                {
                    // Any exception while reading the closes is swallowed, which leaves at least
                    // one price NaN and the cell shows "--".
                    price_base = base_data.data[0][QuoteFields.close].ValueAsDouble();
                    price_current = base_data.data[base_data.data.Count - 1][QuoteFields.close].ValueAsDouble();
                }
                catch
                {


                }
            }

            double rise_rate = double.NaN;
            if (!double.IsNaN(price_base) && !double.IsNaN(price_current) && price_base > 0)
            {
                // Percent change from first to last close, e.g. base 10 and current 11 give (11 -
                // 10) / 10 * 100 = 10.00%; a base of 0 or less is skipped to avoid dividing by it.
                rise_rate = (price_current - price_base) / price_base * 100;
            }
            // Row 4, column 0 of the stock candle grid, a row that is only visible for Shanghai or
            // Shenzhen A shares.
            main_grid.Children.Add(CreatePanel("大盘对比:", double.IsNaN(rise_rate) ? "--" : rise_rate.ToString("f2") + "%", BrushKeys.DataMacro, 4, 0));
        }
        //处理k线行业涨幅数据：
        private void handle_candle_industry_rate_data_requestor(CandleReplyDataV2 trend_data2)
        {
            //设置行业对比数据：
            double price_base = double.NaN;
            // Same first-to-last close computation as the market comparison, applied to the
            // industry series.
            double price_current = double.NaN;
            var base_data = trend_data2;
            // Needs more than two records; with two or fewer the industry cell shows "--".
            if (base_data.data.Count > 2)
            {
                try
                {
                    price_base = base_data.data[0][QuoteFields.close].ValueAsDouble();
                    price_current = base_data.data[base_data.data.Count - 1][QuoteFields.close].ValueAsDouble();
                }
                catch
                {


                }
            }

            double rise_rate = double.NaN;
            if (!double.IsNaN(price_base) && !double.IsNaN(price_current) && price_base > 0)
            {
                rise_rate = (price_current - price_base) / price_base * 100;
            }
            // Lands next to the market comparison in row 4, column 1.
            main_grid.Children.Add(CreatePanel("行业对比:", double.IsNaN(rise_rate) ? "--" : rise_rate.ToString("f2") + "%", BrushKeys.DataMacro, 4, 1));

        }
        //处理k线所属板块的涨幅数据
        private async void handle_candle_industry_data_requestor(stock_candle_statisticdata data, string industy_info)
        {
            // The period start is parsed from pre_timer and negated before it is sent as the
            // request start; if parsing fails the value stays 0.
            int.TryParse(this.get_end_time_by_period(data.pre_timer, data.period), out int start_time);
            start_time = -start_time;
            // The industry reply is text with newlines removed and comma-separated fields; field 2
            // is parsed as the industry security whose candles are requested.
            industy_info = industy_info.Replace("\n", "");
            string[] industy_info_array = industy_info.Split(',');
            // Fewer than three fields means no industry request and no industry cell.
            if (industy_info_array.Length > 2)
            {
                Security code = Security.FromString(industy_info_array[0]);
                Security industry_market = Security.FromString(industy_info_array[2]);
                // The industry series uses the same period and right option as the stock so both
                // ranges line up.
                var rsp2_v2 = await DataCenterExtension.RequestCandleV2(NewProtocol.DataCenter, industry_market, data.period, start_time, this.get_end_time_by_period(data.end_timer, data.period), new List<QuoteField> { QuoteFields.close }, data.right_opt);
                // Parsing the reply runs on the thread pool; the continuation then touches
                // main_grid.
                var trend_data2 = await Task.Run<CandleReplyDataV2>(() => { return new CandleReplyDataV2(rsp2_v2, data.period); });//处理后数据显示
                // Drops the reply if set_data has since been called with different data.
                if (!ReferenceEquals(cache, data)) return;

                handle_candle_industry_rate_data_requestor(trend_data2);

            }
        }
        //处理数据处理
        private void handle_data_requestor(RealtimeReplyData real_data)
        {
            // Only the first entry of the reply is examined: the break leaves the loop after it
            // whether or not it held a usable outstanding-share value.
            foreach (KeyValuePair<Security, Dictionary<Field, FieldValue>> pair in real_data.data)
            {
                if (pair.Value.TryGetValue(QuoteFields.outstanding_shares, out var value) && !value.IsBad && cache != null)
                {
                    // Turnover is volume * 100 / outstanding shares, e.g. volume 5,000 over
                    // 1,000,000 outstanding gives 0.50%.
                    double huanshou = cache.volume * 100 / value.ValueAsDouble();
                    main_grid.Children.Add(CreatePanel("换手:", huanshou.ToString("f2") + "%", BrushKeys.DataMacro, 6, 0));
                    return;
                }
                break;
            }
            // Reached when the reply is empty or its first entry has no valid outstanding-share
            // value.
            main_grid.Children.Add(CreatePanel("换手:", "--", BrushKeys.DataMacro, 6, 0));
        }
        //处理个股k线周期数据
        private async void set_stock_candle_data(base_statistic_data base_data)
        {
            // Shanghai and Shenzhen A shares alone get the market and industry comparisons, which
            // fill row 4.
            bool is_has_relase_market_security = false;
            stock_candle_statisticdata fz_data = base_data as stock_candle_statisticdata;
            if (fz_data.code.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA))
            {
                is_has_relase_market_security = true;
            }
            if (is_has_relase_market_security)
            {
                // Requests the related market's closes over the same period span as the stock,
                // from the negated pre_timer value up to end_timer.
                int.TryParse(this.get_end_time_by_period(fz_data.pre_timer, fz_data.period), out int start_time);
                start_time = -start_time;
                var rsp2_v2 = await DataCenterExtension.RequestCandleV2(NewProtocol.DataCenter, fz_data.code.releated_market_security, fz_data.period, start_time, this.get_end_time_by_period(fz_data.end_timer, fz_data.period), new List<QuoteField> { QuoteFields.close }, fz_data.right_opt);
                var trend_data2 = await Task.Run<CandleReplyDataV2>(() => { return new CandleReplyDataV2(rsp2_v2, fz_data.period); });//处理后数据显示
                // Checked after each await, so a newer set_data call stops this chain before it
                // adds cells to the new grid.
                if (!ReferenceEquals(cache, base_data)) return;
                // Adds the market comparison cell at row 4, column 0.
                handle_candle_data_requestor(trend_data2);
                //绘制行业涨幅
                var rsp3_v2 = await DataCenterExtension.RequestIndustryNameV2(NewProtocol.DataCenter, new Security[] { fz_data.code });
                if (!ReferenceEquals(cache, base_data)) return;
                string industy_info = rsp3_v2.AsString();
                // Started without awaiting; the industry cell is added later by its own
                // continuation, which does its own stale check.
                handle_candle_industry_data_requestor(fz_data, industy_info);
            }
            // Every stock candle range requests latest price and outstanding shares for the
            // turnover cell.
            var rsp4 = await DataCenterExtension.RequestRealtimeV2(NewProtocol.DataCenter, fz_data.code, new List<QuoteField> { QuoteFields.latest, QuoteFields.outstanding_shares });
            RealtimeReplyData real_data = new RealtimeReplyData(rsp4);
            DataResponseV2Extension.Reset(rsp4);
            // Reply parsed and reset first, then dropped if the widget has moved on to other data.
            if (!ReferenceEquals(cache, base_data)) return;
            // Adds turnover at row 6, column 0, beside the flat-candle count.
            handle_data_requestor(real_data);
            //设置tital数据
            bar.title_label.Content = fz_data.name + "  " + fz_data.code.Code.ToString() + "  个股K线区间统计";
            // Futures markets and the gold spot market replace the default stock caption.
            if (fz_data.code.Market.IsOneOf(Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.ForeignFutures))
            {
                bar.title_label.Content = fz_data.name + "  " + fz_data.code.Code.ToString() + "  期指K线区间统计";
            }
            else if (fz_data.code.Market.IsOneOf(Markets.ShangHaiGold))
            {
                bar.title_label.Content = fz_data.name + "  " + fz_data.code.Code.ToString() + "  现货K线区间统计";
            }
            // Title, size and static cells are only set after all awaits above have finished, so
            // they appear together after the requests complete.
            main_grid.Width = 288;
            main_grid.Height = 180;
            main_grid.Margin = new Thickness(3);

            // Same digit and unit fallback as the index layouts: 2 decimals and 100 shares when
            // the code is bad.
            uint decimal_digits = fz_data.code.IsBad ? 2 : fz_data.code.Market.Info.DecimalDigits;
            string price_format = "f" + decimal_digits;
            uint share_count_per_unit = fz_data.code.IsBad ? 100 : fz_data.code.Market.Info.ShareCountPerUnit;

            // Eight rows: prices (0), high/low (1), average/change (2), percent/amplitude (3),
            // comparisons (4), volume/money (5), turnover/flat (6), rise/fall counts (7).
            controls_helper.set_grid_column_row(main_grid, 2, 8);
            // Row 4 only shows when the comparisons were requested; otherwise it collapses to zero
            // height.
            main_grid.RowDefinitions[4].Height = is_has_relase_market_security ? GridLength.Auto : new GridLength(0);
            main_grid.Children.Add(CreatePanel("起始价:", fz_data.start_price.ToString(price_format), BrushKeys.Text, 0, 0));
            main_grid.Children.Add(CreatePanel("终止价:", fz_data.end_price.ToString(price_format), BrushKeys.Text, 0, 1));
            main_grid.Children.Add(CreatePanel("最高:", fz_data.hight.ToString(price_format), fz_data.hight.Equals(fz_data.start_price) ? BrushKeys.Text : BrushKeys.DataRise, 1, 0));
            main_grid.Children.Add(CreatePanel("最低:", fz_data.low.ToString(price_format), fz_data.low.Equals(fz_data.start_price) ? BrushKeys.Text : BrushKeys.DataFall, 1, 1));
            // Average and start price are both rounded to the displayed decimals before the brush
            // comparison, so the color follows the values the user reads.
            main_grid.Children.Add(CreatePanel("均价:", double.IsNaN(fz_data.average) ? "--" : fz_data.average.ToString(price_format), FieldColorKeyCoverter.get_compare_base_brush(Math.Round(fz_data.average, (int)decimal_digits), Math.Round(fz_data.start_price, (int)decimal_digits)), 2, 0));
            main_grid.Children.Add(CreatePanel("涨跌值:", (fz_data.rise_amount > 0 ? "+" : "") + fz_data.rise_amount.ToString(price_format), FieldColorKeyCoverter.get_compare_base_brush(fz_data.rise_amount, 0), 2, 1));
            main_grid.Children.Add(CreatePanel("涨跌幅:", (fz_data.rise_amount > 0 ? "+" : "") + fz_data.rise_percentage.ToString("f2") + "%", FieldColorKeyCoverter.get_compare_base_brush(fz_data.rise_percentage, 0), 3, 0));
            main_grid.Children.Add(CreatePanel("振幅:", fz_data.amplitude.ToString("f2") + "%", BrushKeys.DataMacro, 3, 1));
            main_grid.Children.Add(CreatePanel("总手:", FieldTextConverter.get_volume(fz_data.volume, share_count_per_unit), BrushKeys.DataMacro, 5, 0));
            main_grid.Children.Add(CreatePanel("金额:", FieldTextConverter.get_volume(fz_data.money, 1), BrushKeys.DataMacro, 5, 1));
            // Column 1 only; column 0 of row 6 is taken by the turnover cell.
            main_grid.Children.Add(CreatePanel("平线:", fz_data.no_change_count.ToString(), BrushKeys.DataMacro, 6, 1));

            main_grid.Children.Add(CreatePanel("阳线:", fz_data.rise_count.ToString(), BrushKeys.DataRise, 7, 0));
            main_grid.Children.Add(CreatePanel("阴线:", fz_data.fall_count.ToString(), BrushKeys.DataFall, 7, 1));
        }
        //获取换手率
        private async Task DoStockTrendOutstandingSharesData(Security code, bool is_has_security)
        {
            // Captures the current data before awaiting so the reply can be recognised as stale
            // afterwards.
            var requested = cache;
            var rsp4 = await DataCenterExtension.RequestRealtimeV2(NewProtocol.DataCenter, code, new List<QuoteField> { QuoteFields.latest, QuoteFields.outstanding_shares });
            RealtimeReplyData real_data = new RealtimeReplyData(rsp4);
            DataResponseV2Extension.Reset(rsp4);
            if (!ReferenceEquals(cache, requested)) return;
            // Unlike handle_data_requestor, all entries are scanned and the first with a valid
            // outstanding-share value is used.
            foreach (KeyValuePair<Security, Dictionary<Field, FieldValue>> pair in real_data.data)
            {
                if (pair.Value.TryGetValue(QuoteFields.outstanding_shares, out var value) && !value.IsBad && cache != null)
                {
                    // Same turnover formula, volume * 100 / outstanding shares.
                    double huanshou = cache.volume * 100 / value.ValueAsDouble();
                    // Goes to column 1 for A shares, because column 0 of row 6 is kept for the
                    // contribution cell.
                    main_grid.Children.Add(CreatePanel("换手:", huanshou.ToString("f2") + "%", BrushKeys.DataMacro, 6, is_has_security ? 1 : 0));
                    return;
                }
            }
            // Shown when no entry holds a usable outstanding-share value.
            main_grid.Children.Add(CreatePanel("换手:", "--", BrushKeys.DataMacro, 6, is_has_security ? 1 : 0));
        }

        //处理数据
        private async Task set_stock_trend_data(base_statistic_data base_data)
        {
            // Only Shanghai and Shenzhen A shares get the market, industry and contribution cells.
            bool is_has_security = false;
            var base_teend_data = base_data as stock_trend_statisticdata;
            if (base_teend_data.code.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA))
            {
                is_has_security = true;
            }
            // Awaited first, so the turnover cell is placed before any comparison requests start.
            await DoStockTrendOutstandingSharesData(base_teend_data.code, is_has_security);
            if (!ReferenceEquals(cache, base_data)) return;
            if (is_has_security)
            {
                // Fetches the related market's trend points with the latest price field to compare
                // against the stock's range.
                var rsp2_v2 = await DataCenterExtension.RequestTrendV2(NewProtocol.DataCenter, base_teend_data.code.releated_market_security, "0", new QuoteField[] { QuoteFields.latest });
                var trend_data2 = await Task.Run<TrendReplyData>(() => { return new TrendReplyData(rsp2_v2); });//处理后数据显示
                if (!ReferenceEquals(cache, base_data)) return;

                var trend_data_data = trend_data2;
                DateTime start_time = base_teend_data.start_timer;
                DateTime end_time = base_teend_data.end_timer;
                double price_base = double.NaN;
                double price_current = double.NaN;
                // Scans for points whose time equals the range start and end exactly; if either
                // time has no point the comparison stays NaN, and if several match, the last one
                // wins.
                foreach (TrendReplyDataItem item in trend_data_data.data)
                {
                    if (item.date_time.Equals(start_time) && item.field_values.ContainsKey(QuoteFields.latest))
                    {
                        FieldValue field_value = item.field_values[QuoteFields.latest];
                        price_base = field_value.ValueAsDouble();
                    }
                    if (item.date_time.Equals(end_time) && item.field_values.ContainsKey(QuoteFields.latest))
                    {
                        FieldValue field_value = item.field_values[QuoteFields.latest];
                        price_current = field_value.ValueAsDouble();
                    }
                }
                double rise_rate = double.NaN;
                if (!double.IsNaN(price_base) && !double.IsNaN(price_current) && price_base > 0)
                {
                    // Percent change from start to end point, e.g. 20 to 19 gives -5.00%; a base
                    // of 0 or less is not divided by.
                    rise_rate = (price_current - price_base) / price_base * 100;
                }
                // Market comparison at row 4, column 0, same cell as in the candle layout.
                main_grid.Children.Add(CreatePanel("大盘对比:", double.IsNaN(rise_rate) ? "--" : rise_rate.ToString("f2") + "%", BrushKeys.DataMacro, 4, 0));

                //获取行业名称
                var rsp3_v2 = await DataCenterExtension.RequestIndustryNameV2(NewProtocol.DataCenter, new Security[] { base_teend_data.code });
                if (!ReferenceEquals(cache, base_data)) return;

                // Industry reply fields, newlines stripped; field 2 is the industry security used
                // for the industry trend.
                string[] industy_info_array = rsp3_v2.AsString().Replace("\n", "").Split(',');
                if (industy_info_array.Length > 2)
                {
                    Security code = Security.FromString(industy_info_array[0]);
                    Security industry_market = Security.FromString(industy_info_array[2]);

                    // A bad industry security shows "--" and skips the industry trend request.
                    if (industry_market.IsBad)
                    {
                        main_grid.Children.Add(CreatePanel("行业对比:", "--", BrushKeys.DataMacro, 4, 1));
                    }
                    else
                    {
                        var rsp_v2_dustry = await DataCenterExtension.RequestTrendV2(NewProtocol.DataCenter, industry_market, "0", new QuoteField[] { QuoteFields.latest });
                        var trend_data_v2_dustry = await Task.Run<TrendReplyData>(() => { return new TrendReplyData(rsp_v2_dustry); });
                        if (!ReferenceEquals(cache, base_data)) return;

                        // start_time, end_time and both prices are reset before the second scan so
                        // nothing from the market scan leaks into it.
                        start_time = base_teend_data.start_timer;
                        end_time = base_teend_data.end_timer;
                        price_base = double.NaN;
                        price_current = double.NaN;
                        foreach (TrendReplyDataItem item2 in trend_data_v2_dustry.data)
                        {
                            if (item2.date_time.Equals(start_time) && item2.field_values.ContainsKey(QuoteFields.latest))
                            {
                                FieldValue field_value2 = item2.field_values[QuoteFields.latest];
                                price_base = field_value2.ValueAsDouble();
                            }
                            if (item2.date_time.Equals(end_time) && item2.field_values.ContainsKey(QuoteFields.latest))
                            {
                                FieldValue field_value2 = item2.field_values[QuoteFields.latest];
                                price_current = field_value2.ValueAsDouble();
                            }
                        }
                        rise_rate = double.NaN;
                        if (!double.IsNaN(price_base) && !double.IsNaN(price_current) && price_base > 0)
                        {
                            rise_rate = (price_current - price_base) / price_base * 100;
                        }
                        main_grid.Children.Add(CreatePanel("行业对比:", double.IsNaN(rise_rate) ? "--" : rise_rate.ToString("f2") + "%", BrushKeys.DataMacro, 4, 1));
                    }
                }
                // Contribution is queried between the range start and end rendered in one-minute
                // format and parsed as long.
                long.TryParse(this.get_end_time_by_period(base_teend_data.start_timer, Periods.one_min), out long cycle_start_time);
                long.TryParse(this.get_end_time_by_period(base_teend_data.end_timer, Periods.one_min), out long cycle_end_time);
                // The contribution field defaults to the main board one and switches for the two
                // listed Shenzhen board markets.
                var section_field = Weldalio.Core.QuoteFields.contribution;
                if (base_teend_data.code.releated_market_security.Equals(Weldalio.Core.releated_securites.sz_cyb_market)) section_field = Weldalio.Core.QuoteFields.cyb_contribution;
                else if (base_teend_data.code.releated_market_security.Equals(Weldalio.Core.releated_securites.sz_small_market)) section_field = Weldalio.Core.QuoteFields.zxb_contribution;
                var rsp9 = await DataCenterExtension.RequestContributionV2(NewProtocol.DataCenter, base_teend_data.code.releated_market_security, QuoteFields.cyb_contribution.FieldID, "A", 0, 0, cycle_start_time, cycle_end_time, new Weldalio.Core.QuoteField[] { section_field, QuoteFields.rise_percentage, QuoteFields.security_name, QuoteFields.transaction_volume, QuoteFields.industry });
                ContributionReplyData data = new ContributionReplyData(rsp9);
                if (!ReferenceEquals(cache, base_data)) return;
                // Takes the first record whose full_code text equals the stock code and shows its
                // contribution, or "--" when that record lacks the field; without a match no cell
                // comes from this loop.
                foreach (Dictionary<Weldalio.Core.Field, FieldValue> record in data.data)
                {
                    if (record.ContainsKey(QuoteFields.full_code))
                    {
                        FieldValue value = record[QuoteFields.full_code];
                        if (value.ValueAsString() == base_teend_data.code.ToString())
                        {
                            if (record.ContainsKey(section_field))
                            {
                                FieldValue fz_value = record[section_field];
                                double fz_data = fz_value.ValueAsDouble();
                                main_grid.Children.Add(CreatePanel("贡献度:", double.IsNaN(fz_data) ? "--" : fz_data.ToString("f2"), BrushKeys.DataMacro, 6, 0));
                                break;
                            }
                            else
                            {
                                main_grid.Children.Add(CreatePanel("贡献度:", "--", BrushKeys.DataMacro, 6, 0));
                                break;
                            }
                        }
                    }
                }
            }
            //设置tital数据
            bar.title_label.Content = base_teend_data.name + "  " + base_teend_data.code.Code.ToString() + "  个股分时区间统计";
            var market = base_teend_data.code.Market;
            if (market.IsOneOf(Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.ForeignFutures))
            {
                bar.title_label.Content = base_teend_data.name + "  " + base_teend_data.code.Code.ToString() + "  期指分时区间统计";

            }
            else if (market.IsOneOf(Markets.ShangHaiGold))
            {
                bar.title_label.Content = base_teend_data.name + "  " + base_teend_data.code.Code.ToString() + "  现货分时区间统计";

            }
            // Layout is applied only after all the awaited requests above, so cells added earlier
            // already carry their row and column.
            main_grid.Width = 288;
            main_grid.Height = 164;
            main_grid.Margin = new Thickness(3);

            uint decimal_digits = base_teend_data.code.IsBad ? 2 : base_teend_data.code.Market.Info.DecimalDigits;
            string price_format = "f" + decimal_digits;
            uint share_count_per_unit = base_teend_data.code.IsBad ? 100 : base_teend_data.code.Market.Info.ShareCountPerUnit;

            // Seven rows; row 4 holds the comparisons and is collapsed for stocks outside the
            // A-share markets.
            controls_helper.set_grid_column_row(main_grid, 2, 7);
            main_grid.RowDefinitions[4].Height = is_has_security ? GridLength.Auto : new GridLength(0);
            main_grid.Children.Add(CreatePanel("起始价:", double.IsNaN(base_teend_data.start_price) ? "--" : base_teend_data.start_price.ToString(price_format), BrushKeys.Text, 0, 0));
            main_grid.Children.Add(CreatePanel("终止价:", double.IsNaN(base_teend_data.end_price) ? "--" : base_teend_data.end_price.ToString(price_format), BrushKeys.Text, 0, 1));
            main_grid.Children.Add(CreatePanel("最高:", double.IsNaN(base_teend_data.hight) ? "--" : base_teend_data.hight.ToString(price_format), base_teend_data.hight.Equals(base_teend_data.start_price) ? BrushKeys.Text : BrushKeys.DataRise, 1, 0));
            main_grid.Children.Add(CreatePanel("最低:", double.IsNaN(base_teend_data.low) ? "--" : base_teend_data.low.ToString(price_format), base_teend_data.low.Equals(base_teend_data.start_price) ? BrushKeys.Text : BrushKeys.DataFall, 1, 1));

            // Average is colored against start price with both rounded to the shown decimals, as
            // in the candle layout.
            main_grid.Children.Add(CreatePanel("均价:", double.IsNaN(base_teend_data.average) ? "--" : base_teend_data.average.ToString(price_format), FieldColorKeyCoverter.get_compare_base_brush(Math.Round(base_teend_data.average, (int)decimal_digits), Math.Round(base_teend_data.start_price, (int)decimal_digits)), 2, 0));
            main_grid.Children.Add(CreatePanel("涨跌值:", double.IsNaN(base_teend_data.rise_amount) ? "--" : (base_teend_data.rise_amount > 0 ? "+" : "") + base_teend_data.rise_amount.ToString(price_format), FieldColorKeyCoverter.get_compare_base_brush(base_teend_data.rise_amount, 0), 2, 1));
            // The NaN test and "+" sign are based on rise_amount, while the text and color come
            // from rise_percentage.
            main_grid.Children.Add(CreatePanel("涨跌幅:", double.IsNaN(base_teend_data.rise_amount) ? "--" : (base_teend_data.rise_amount > 0 ? "+" : "") + base_teend_data.rise_percentage.ToString("f2") + "%", FieldColorKeyCoverter.get_compare_base_brush(base_teend_data.rise_percentage, 0), 3, 0));
            main_grid.Children.Add(CreatePanel("振幅:", double.IsNaN(base_teend_data.amplitude) ? "--" : base_teend_data.amplitude.ToString("f2") + "%", BrushKeys.DataMacro, 3, 1));

            main_grid.Children.Add(CreatePanel("总手:", double.IsNaN(base_teend_data.volume) ? "--" : FieldTextConverter.get_volume(base_teend_data.volume, share_count_per_unit), BrushKeys.DataMacro, 5, 0));
            main_grid.Children.Add(CreatePanel("金额:", double.IsNaN(base_teend_data.money) ? "--" : FieldTextConverter.get_volume(base_teend_data.money, 1), BrushKeys.DataMacro, 5, 1));
            // For A shares a contribution cell with blank value text is added at row 6, column 0.
            if (is_has_security) main_grid.Children.Add(CreatePanel("贡献度:", "  ", BrushKeys.DataMacro, 6, 0));
        }
        //创建子面板
        private DockPanel CreatePanel(string name, string value, string brush_key, int row, int column)
        {
            // Two 142-wide panels sit side by side in the two grid columns; LastChildFill is off
            // so the value label keeps its own width.
            DockPanel panel_base = new DockPanel() { Width = 142, LastChildFill = false };
            // Names are right-aligned in a fixed 65-wide label so the colons line up down each
            // column.
            Label label1 = new Label() { Width = 65, Content = name, VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Right };
            // The value is wrapped in a TextBlock and its color and font size come from theme
            // keys.
            Label label2 = new Label() { Content = new TextBlock() { Text = value }, VerticalContentAlignment=VerticalAlignment.Center };// 设置为textblock
            label2.SetForegroundKey(brush_key);
            label2.SetFontSizeKey(FontKeys.Smaller);
            panel_base.Children.Add(label1);
            // Docking the value label right keeps it against the panel's right edge, leaving any
            // spare width between name and value.
            DockPanel.SetDock(label2, Dock.Right);
            panel_base.Children.Add(label2);
            // The caller's row and column decide the grid cell; the panel must still be added to
            // main_grid by the caller.
            Grid.SetColumn(panel_base, column);
            Grid.SetRow(panel_base, row);
            return panel_base;
        }
    }
}
