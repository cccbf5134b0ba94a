/*
 * Shows the statistics of a chosen chart range in a two-column grid of label/value panels, under a
 * caption bar and a time header. set_data is the entry point: it refreshes the header, clears the
 * grid, cancels any in-flight requests, stores the data in cache and picks a layout by statistic
 * type. Index layouts are filled at once from the supplied data. Stock layouts also send requests
 * through DataService, and their DoneUI callbacks add more panels to the same grid when replies
 * arrive. The public requestor fields hold those in-flight requests so the next set_data can
 * cancel them, and the turnover callbacks read volume from cache.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using ReplyData = Weldalio.Sdk.ReplyData;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Quotes;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Module.Charting
{
    #region main ui-Finanacial Chart Statistic
    public class RangeStatisticWidget : UserControl
    {
        #region 交互对象
        /// <summary>
        /// Used only to seed the contribution widget built for the four index securities in the
        /// index trend layout, so it must be assigned before set_data is called for such data.
        /// </summary>
        public DrawingCanvas releated_module;
        /// <summary>
        /// Realtime request for outstanding shares, used to work out turnover; both turnover
        /// handlers set it back to null once they have added their panel.
        /// </summary>
        public Requestor data_requestor;
        /// <summary>
        /// Contribution request sent for Shanghai/Shenzhen A shares in the stock trend layout; like
        /// every requestor field, it is cancelled and cleared by cancel_pending_requests.
        /// </summary>
        public Requestor contribution_requestor;
        /// <summary>
        /// Trend request for the stock's related market security, answered by the comparison lambda
        /// in set_stock_trend_data.
        /// </summary>
        public Requestor fenshi_data_requestor;
        public Requestor fenshi_industry_data_requestor;
        /// <summary>
        /// Second-stage trend request for the related industry, sent from inside the
        /// fenshi_industry_data_requestor callback once the industry code is known.
        /// </summary>
        public Requestor fenshi_industry_rate_data_requestor;
        /// <summary>
        /// Candle request for the related market security in the stock candle layout, handled by
        /// handle_candle_data_requestor.
        /// </summary>
        public Requestor candle_data_requestor;
        public Requestor candle_industry_data_requestor;
        /// <summary>
        /// Second-stage candle request for the industry, sent by
        /// handle_candle_industry_data_requestor and cleared again by
        /// handle_candle_industry_rate_data_requestor.
        /// </summary>
        public Requestor candle_industry_rate_data_requestor;
        /// <summary>
        /// The data last given to set_data; stays null until the first call, and while it is null
        /// the turnover handlers show "--".
        /// </summary>
        private base_statistic_data cache;
        #endregion
        #region UI

        /// <summary>
        /// Rebuilt on every set_data call, which also resets its size, margin and row layout for
        /// each statistic type.
        /// </summary>
        private Grid main_grid = new Grid();
        private RangeStatisticTime total_title = new RangeStatisticTime();
        /// <summary>
        /// Public so that its title_label can be set per layout; the fixed height of 26 keeps the
        /// header strip constant.
        /// </summary>
        public RangeStatisticCaptionBar bar = new RangeStatisticCaptionBar() { Height = 26 };
        /// <summary>
        /// Builds the fixed frame once: a 1-pixel bordered box whose brushes come from resource
        /// keys, holding a DockPanel.
        /// </summary>
        public RangeStatisticWidget()
        {
            var inner = new DockPanel();
            var container = new Border() { BorderThickness = new Thickness(1), Child = inner };
            container.SetBorderBrushKey("Brush.Border");
            container.SetBackgroundKey("Brush.Window");
            bar.SetBackgroundKey("Brush.Bar");
            // All three children dock to Top, so the order they are added in gives the stacking
            // order: caption bar, then time header, then the statistics grid.
            inner.Children.Add(bar);
            DockPanel.SetDock(bar, Dock.Top);
            inner.Children.Add(total_title);
            DockPanel.SetDock(total_title, Dock.Top);
            inner.Children.Add(main_grid);
            DockPanel.SetDock(main_grid, Dock.Top);
            Content = container;
        }
        #endregion
        #region set_data
        /// <summary>
        /// Every call replaces the whole grid, so it may be called again for each new selection;
        /// types that match no branch leave an empty grid under the refreshed time header.
        /// </summary>
        public void set_data(base_statistic_data base_data)
        {
            total_title.set_data(base_data);
            // The grid is cleared and old requests are cancelled before cache and the requestor
            // fields are reused, so panels from the previous selection do not stay in the grid.
            main_grid.Children.Clear();
            cancel_pending_requests();
            cache = base_data;
            // Stock types go to helper methods, which also send requests. Index types are built
            // inline from the supplied values alone, except for the contribution widget.
            if (base_data.type == statistic_type.stock_trend)
            {
                set_stock_trend_data(base_data);
            }
            else if (base_data.type == statistic_type.index_trend)
            {
                var index_trend_data = base_data as index_trend_statisticdata;
                // The caption joins the name, the security code and a fixed suffix, separated by
                // two spaces.
                bar.title_label.Content = index_trend_data.name + "  " + index_trend_data.code.code.ToString() + "  指数分时区间统计";
                // Default index trend size: 288 wide fits two 142-wide panels, and 164 high fits
                // the five data rows.
                main_grid.Width = 288;
                main_grid.Height = 164;
                main_grid.Margin = new Thickness(3);
                bool show_contribution = false;
                // Only these four related securities get the contribution list, and a larger,
                // wider grid to hold it.
                if (index_trend_data.code.Equals(releated_securites.sh_index) ||  index_trend_data.code.Equals(releated_securites.sz_index) ||
                    index_trend_data.code.Equals(releated_securites.sz_cyb_market) || index_trend_data.code.Equals(releated_securites.sz_small_market))
                {
                    main_grid.Width = 318;
                    show_contribution = true;
                    main_grid.Height = 355;
                    main_grid.Margin = new Thickness(2);
                }
                // A bad code falls back to 2 decimals and a volume unit of 100; otherwise both
                // come from the security profile.
                uint rate_decimal = index_trend_data.code.IsBad ? 2 : index_trend_data.code.profile.price_decimal;
                // Builds a fixed-point format string, e.g. 3 decimals gives "F3", so 3012.3456
                // shows as "3012.346".
                string price_decimal_format = "F" + rate_decimal.ToString();
                uint volume_unit = index_trend_data.code.IsBad ? 100 : index_trend_data.code.profile.volume_unit;
                // Needs at least six rows, since row 5 is addressed below.
                controls_helper.set_grid_column_row(main_grid, 2, 6);
                // Row 5 holds the contribution widget; a height of 0 hides it for other indexes,
                // while Auto lets it take its content size.
                main_grid.RowDefinitions[5].Height = show_contribution ? GridLength.Auto : new GridLength(0);
                // NaN values show "--" rather than the text "NaN". CreatePanel takes the row first
                // and the column second, so (0, 0) and (0, 1) put start and end price side by
                // side.
                main_grid.Children.Add(CreatePanel("起始价:", double.IsNaN(index_trend_data.start_price) ? "--" : index_trend_data.start_price.ToString(price_decimal_format), "Brush.Text", 0, 0));
                main_grid.Children.Add(CreatePanel("终止价:", double.IsNaN(index_trend_data.end_price) ? "--" : index_trend_data.end_price.ToString(price_decimal_format), "Brush.Text", 0, 1));
                // High uses the plain text brush when it equals the start price (the range never
                // went above the start) and the rise brush otherwise; low below does the same with
                // the fall brush. double.Equals treats two NaN values as equal.
                main_grid.Children.Add(CreatePanel("最高:", double.IsNaN(index_trend_data.hight) ? "--" : index_trend_data.hight.ToString(price_decimal_format),
                    index_trend_data.hight.Equals(index_trend_data.start_price) ? "Brush.Text" : "Brush.Rise", 1, 0));
                main_grid.Children.Add(CreatePanel("最低:", double.IsNaN(index_trend_data.low) ? "--" : index_trend_data.low.ToString(price_decimal_format),
                    index_trend_data.low.Equals(index_trend_data.start_price) ? "Brush.Text" : "Brush.Fall", 1, 1));
                // A "+" is added only for positive values, because ToString already gives
                // negatives their "-": 12.3 shows "+12.30" with F2, -5 shows "-5.00", and 0 shows
                // "0.00".
                main_grid.Children.Add(CreatePanel("涨跌值:", double.IsNaN(index_trend_data.rise_amount) ? "--" : (index_trend_data.rise_amount > 0 ? "+" : "") + index_trend_data.rise_amount.ToString(price_decimal_format) ,
                    FieldColorKeyCoverter.get_compare_base_brush(index_trend_data.rise_amount, 0.0), 2, 0));
                // The percentage borrows both its NaN test and its "+" sign from rise_amount, and
                // is always shown with two decimals, e.g. 1.234 becomes "+1.23%".
                main_grid.Children.Add(CreatePanel("涨跌幅:", double.IsNaN(index_trend_data.rise_amount) ? "--" : (index_trend_data.rise_amount > 0 ? "+" : "") + index_trend_data.rise_percentage.ToString("F2") + "%",
                   FieldColorKeyCoverter.get_compare_base_brush(index_trend_data.rise_percentage, 0.0), 2, 1));
                main_grid.Children.Add(CreatePanel("振幅:", double.IsNaN(index_trend_data.amplitude) ? "--" : index_trend_data.amplitude.ToString("F2") + "%", "Brush.Macro", 3, 0));
                // Volume is scaled by the profile's volume unit, while money below is passed with
                // a unit of 1.
                main_grid.Children.Add(CreatePanel("总手:", double.IsNaN(index_trend_data.volume)  ? "--" : FieldTextConverter.get_volume(index_trend_data.volume, volume_unit), "Brush.Macro", 3, 1));
                main_grid.Children.Add(CreatePanel("金额:", double.IsNaN(index_trend_data.money) ? "--" : double.IsNaN(index_trend_data.money) ? "--" : FieldTextConverter.get_volume(index_trend_data.money, 1), "Brush.Macro", 4, 0)); 
                if (show_contribution)
                {
                    // The widget takes the module reference from this control, so releated_module
                    // should be set beforehand.
                    var widget = new ContributionDataGridWidget() { releated_module = this.releated_module };
                    long start_timer, end_timer;
                    // Range times are turned into the one-minute numeric form and parsed as long;
                    // if parsing fails the value stays 0.
                    long.TryParse(this.get_end_time_by_period(index_trend_data.start_timer, Periods.one_min), out start_timer);
                    long.TryParse(this.get_end_time_by_period(index_trend_data.end_timer, Periods.one_min), out end_timer);
                    // Sort argument is "D" when the index rose over the range and "A" when it was
                    // flat or fell.
                    widget.set_param(index_trend_data.code, QuoteFields.section_rise_percentage, index_trend_data.rise_amount > 0 ? "D" : "A", start_timer, end_timer);
                    // The widget sends its own request and fills its own grid; this control keeps
                    // no requestor for it.
                    widget.do_request_security_and_fill_grid();
                    main_grid.Children.Add(widget);
                    // Placed in the sixth row and spanning both columns, under the five rows of
                    // figures.
                    Grid.SetRow(widget, 5);
                    Grid.SetColumnSpan(widget, 2);
                }
            }else if (base_data.type == statistic_type.stock_candle) 
            {
                set_stock_candle_data(base_data);
            }
            else if (base_data.type == statistic_type.index_candle) 
            {
                // Same pattern as the index trend layout, with no contribution list; row 5 stays
                // visible and holds the rise and fall candle counts.
                var index_candle_data = base_data as index_candle_statisticdata;
                bar.title_label.Content = index_candle_data.name + "  " + index_candle_data.code.code.ToString() + "  指数K线区间统计";
                main_grid.Width = 288;
                main_grid.Height = 164;
                main_grid.Margin = new Thickness(3);
                uint rate_decimal = index_candle_data.code.IsBad ? 2 : index_candle_data.code.profile.price_decimal;
                string price_decimal_format = "F" + rate_decimal.ToString();
                uint volume_unit = index_candle_data.code.IsBad ? 100 : index_candle_data.code.profile.volume_unit;
                // Six rows: four rows of price, change and volume figures, row 4 pairs money with
                // the no-change count, and row 5 holds the rise and fall counts.
                controls_helper.set_grid_column_row(main_grid, 2, 6);
                main_grid.Children.Add(CreatePanel("起始价:", double.IsNaN(index_candle_data.start_price) ? "--" : index_candle_data.start_price.ToString(price_decimal_format), "Brush.Text", 0, 0));
                main_grid.Children.Add(CreatePanel("终止价:", double.IsNaN(index_candle_data.end_price) ? "--" : index_candle_data.end_price.ToString(price_decimal_format), "Brush.Text", 0, 1));
                main_grid.Children.Add(CreatePanel("最高:", double.IsNaN(index_candle_data.hight) ? "--" : index_candle_data.hight.ToString(price_decimal_format),
                    index_candle_data.hight.Equals(index_candle_data.start_price) ? "Brush.Text" : "Brush.Rise", 1, 0));
                main_grid.Children.Add(CreatePanel("最低:", double.IsNaN(index_candle_data.low) ? "--" : index_candle_data.low.ToString(price_decimal_format),
                    index_candle_data.low.Equals(index_candle_data.start_price) ? "Brush.Text" : "Brush.Fall", 1, 1));
                main_grid.Children.Add(CreatePanel("涨跌值:", double.IsNaN(index_candle_data.rise_amount) ? "--" : (index_candle_data.rise_amount > 0 ? "+" : "") + index_candle_data.rise_amount.ToString(price_decimal_format),
                    FieldColorKeyCoverter.get_compare_base_brush(index_candle_data.rise_amount, 0.0), 2, 0));
                main_grid.Children.Add(CreatePanel("涨跌幅:", double.IsNaN(index_candle_data.rise_amount) ? "--" : (index_candle_data.rise_amount > 0 ? "+" : "") + index_candle_data.rise_percentage.ToString("F2") + "%",
                   FieldColorKeyCoverter.get_compare_base_brush(index_candle_data.rise_percentage, 0.0), 2, 1));
                main_grid.Children.Add(CreatePanel("振幅:", double.IsNaN(index_candle_data.amplitude) ? "--" : index_candle_data.amplitude.ToString("F2") + "%", "Brush.Macro", 3, 0));
                main_grid.Children.Add(CreatePanel("总手:", double.IsNaN(index_candle_data.volume) ? "--" : FieldTextConverter.get_volume(index_candle_data.volume, volume_unit), "Brush.Macro", 3, 1));
                main_grid.Children.Add(CreatePanel("金额:", double.IsNaN(index_candle_data.money) ? "--" : double.IsNaN(index_candle_data.money) ? "--" : FieldTextConverter.get_volume(index_candle_data.money, 1), "Brush.Macro", 4, 0));
                // Counts are tested with double.IsNaN, so they are doubles here; ToString uses the
                // default format, so a whole count such as 12 prints as "12".
                main_grid.Children.Add(CreatePanel("平线:", double.IsNaN(index_candle_data.no_change_count) ? "--" : index_candle_data.no_change_count.ToString(), "Brush.Macro", 4, 1));
                main_grid.Children.Add(CreatePanel("阳线:", double.IsNaN(index_candle_data.rise_count) ? "--" : index_candle_data.rise_count.ToString(), "Brush.Rise", 5, 0));
                main_grid.Children.Add(CreatePanel("阴线:", double.IsNaN(index_candle_data.fall_count) ? "--" : index_candle_data.fall_count.ToString(), "Brush.Fall", 5, 1));
            }
        }
        #endregion
        #region oprations
        /// <summary>
        /// Cancels each non-null requestor and then clears all eight fields.
        /// </summary>
        private void cancel_pending_requests()
        {
            // The array is built from the current field values, so null entries are skipped rather
            // than cancelled.
            foreach (var requestor in new Requestor[] { data_requestor, contribution_requestor, fenshi_data_requestor, fenshi_industry_data_requestor, fenshi_industry_rate_data_requestor, candle_data_requestor, candle_industry_data_requestor, candle_industry_rate_data_requestor })
            {
                if (requestor != null)
                    requestor.Cancel();
            }
            // The fields are nulled so later checks, such as the null test in
            // handle_candle_industry_data_requestor, see no stale request.
            data_requestor = contribution_requestor = fenshi_data_requestor = fenshi_industry_data_requestor = null;
            fenshi_industry_rate_data_requestor = candle_data_requestor = candle_industry_data_requestor = candle_industry_rate_data_requestor = null;
        }
        /// <summary>
        /// Callers parse the returned string into int or long with TryParse, so a string that does
        /// not parse becomes 0 at the call site.
        /// </summary>
        public string get_end_time_by_period(DateTime date_time, Period candle_period)
        {
            // Intraday periods are turned into a numeric time through Helpers.to_garvitia_time. Every
            // other period falls back to a yyyyMMdd date, so 2 March of a year yields "yyyy0302".
            if (candle_period == Periods.one_min ||
                candle_period == Periods.five_min ||
                candle_period == Periods.fifteen_min ||
                candle_period == Periods.thirty_min ||
                candle_period == Periods.sixty_min)
            {
                return Helpers.to_garvitia_time(date_time).ToString();
            }
            else
            {
                return date_time.ToString("yyyyMMdd");
            }
        }
        #region stock_candle
        //个股K线区间统计要请求数据:
        //换手率，个股指定时间K线，个股指定时间均价，大盘对比，行业对比
        private void handle_candle_data_requestor(Requestor a, ReplyData trend_data)
        {
            // NaN start and end prices mean the market comparison shows "--" unless the reply
            // gives usable data.
            double start_price = double.NaN;
            double end_price = double.NaN;
            var candle_data = trend_data as CandleReplyData;
            // Needs more than two candles: a reply with exactly two candles still shows "--".
            if (candle_data.data.Count > 2)
            {
                // Any failure while reading the close prices is swallowed and leaves both prices
                // NaN, so the panel falls back to "--".
                try
                {
                    start_price = candle_data.data[0][QuoteFields.close].ValueAs<double>();
                    end_price = candle_data.data[candle_data.data.Count - 1][QuoteFields.close].ValueAs<double>();
                }
                catch 
                { 
                }
            }
            double stock_related_market_rate = double.NaN;
            // The start_price > 0 guard avoids dividing by zero. Example: start 3000 and end 3090
            // give (90 / 3000) * 100 = 3.00%.
            if (!double.IsNaN(start_price) && !double.IsNaN(end_price) && start_price > 0)
            {
                stock_related_market_rate = (end_price - start_price) / start_price * 100;
            }
            // Row 4, column 0 is the market comparison slot; set_stock_candle_data collapses row 4
            // for securities that never send this request.
            main_grid.Children.Add(CreatePanel("大盘对比:", double.IsNaN(stock_related_market_rate) ? "--" : stock_related_market_rate.ToString("F2") + "%", "Brush.Macro", 4, 0));
        }
        /// <summary>
        /// Mirrors handle_candle_data_requestor for the industry candle reply, but writes to row 4,
        /// column 1.
        /// </summary>
        private void handle_candle_industry_rate_data_requestor(Requestor req, ReplyData trend_data2)
        {
            double start_price = double.NaN;
            double end_price = double.NaN;
            var candle_data = trend_data2 as CandleReplyData;
            if (candle_data.data.Count > 2)
            {
                try
                {
                    start_price = candle_data.data[0][QuoteFields.close].ValueAs<double>();
                    end_price = candle_data.data[candle_data.data.Count - 1][QuoteFields.close].ValueAs<double>();
                }
                catch
                { 
                }
            }
            double stock_industry_rate = double.NaN;
            if (!double.IsNaN(start_price) && !double.IsNaN(end_price) && start_price > 0)
            {
                stock_industry_rate = (end_price - start_price) / start_price * 100;
            }
            main_grid.Children.Add(CreatePanel("行业对比:", double.IsNaN(stock_industry_rate) ? "--" : stock_industry_rate.ToString("F2") + "%", "Brush.Macro", 4, 1));
            // The request has been answered, so it is cancelled and cleared here, leaving nothing
            // for cancel_pending_requests to act on.
            this.candle_industry_rate_data_requestor.Cancel();
            this.candle_industry_rate_data_requestor = null;
        }
        /// <summary>
        /// First stage of the industry comparison: it reads the industry code from the block-server
        /// reply and then sends a candle request for that industry.
        /// </summary>
        private void handle_candle_industry_data_requestor(Requestor req, ReplyData trend_data)
        {
            // The statistic data travels with the request through User_data, set in
            // set_stock_candle_data.
            var args = req.request_args as BlockServerRequestReleatedBlockIdArgs;
            var base_data = args.User_data as stock_candle_statisticdata;
            //取前均价，则用起始时间点
            args.User_data = null;
            int pre_start_date;
            int.TryParse(this.get_end_time_by_period(base_data.pre_timer, base_data.period), out pre_start_date);
            // The parsed pre_timer value is negated before it goes into CandleRequestArgs, the
            // same way set_stock_candle_data builds the market candle request.
            pre_start_date = -pre_start_date;
            // The reply is read dynamically as comma-separated text with newlines removed. The
            // industry code is taken from the third element, so at least three elements are
            // needed.
            string[] arr = (trend_data as dynamic)._data.Replace("\n", "").Split(',');
            if (arr.Length > 2)
            {
                Security related_market = Security.FromString(arr[0]);
                Security related_industry = Security.FromString(arr[2]);
                // Same period, end time and right option as the stock's own range, so the industry
                // change covers the same candles.
                CandleRequestArgs candle_industry_args = new CandleRequestArgs(related_industry, base_data.period, this.get_end_time_by_period(base_data.end_timer, base_data.period), pre_start_date, base_data.right_opt);
                // Any earlier industry candle request is cancelled first, so only the newest reply
                // is handled.
                if (this.candle_industry_rate_data_requestor != null)
                {
                    this.candle_industry_rate_data_requestor.Cancel();
                    this.candle_industry_rate_data_requestor = null;
                }
                this.candle_industry_rate_data_requestor = DataService.Current.Provider.SendRequest(candle_industry_args);
                this.candle_industry_rate_data_requestor.DoneUI(handle_candle_industry_rate_data_requestor);
            }
        }
        /// <summary>
        /// Only the first entry of the realtime reply is looked at: it either yields a turnover
        /// value or breaks out to the "--" panel, and an empty reply also falls through to "--".
        /// </summary>
        private void handle_data_requestor(Requestor a, ReplyData real_data)
        {
            foreach(var kv in (real_data as RealtimeReplyData).data)
            {
                FieldValue outstanding_shares;
                if (kv.Value.TryGetValue(QuoteFields.outstanding_shares, out outstanding_shares) && !outstanding_shares.IsBad && cache != null)
                {
                    // Turnover is range volume * 100 / outstanding shares. Example: 5,000,000 over
                    // 200,000,000 gives 2.50%.
                    double turnover_rate = cache.volume * 100 / outstanding_shares.ValueAs<double>();
                    main_grid.Children.Add(CreatePanel("换手:", turnover_rate.ToString("F2") + "%",
                        "Brush.Macro", 6, 0));
                    // Clearing the field before returning marks the request as done.
                    this.data_requestor = null;
                    return;
                }
                break;
            }
            main_grid.Children.Add(CreatePanel("换手:", "--", "Brush.Macro", 6, 0));
            this.data_requestor = null;
        }
        /// <summary>
        /// Candle statistics for a single security. It sends up to three requests (market candles,
        /// industry code, realtime shares) and then lays out the synchronous figures; replies later
        /// fill rows 4 and 6.
        /// </summary>
        private void set_stock_candle_data(base_statistic_data base_data)
        {
            bool is_market_security = false;
            var stock_candle_data = base_data as stock_candle_statisticdata;
            // Only Shanghai and Shenzhen A shares get the market and industry comparisons.
            if (stock_candle_data.code.market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA))
            {
                is_market_security = true;
            }
            if (is_market_security)
            {
                int pre_start_date;
                int.TryParse(this.get_end_time_by_period(stock_candle_data.pre_timer, stock_candle_data.period), out pre_start_date);
                pre_start_date = -pre_start_date;
                // Requests candles of the related market security over the same period, end time
                // and right option as the stock, starting from the negated pre_timer value, so
                // both closes span the same range.
                candle_data_requestor = DataService.Current.Provider.SendRequest(new CandleRequestArgs(stock_candle_data.code.releated_market_security, stock_candle_data.period, this.get_end_time_by_period(stock_candle_data.end_timer, stock_candle_data.period), pre_start_date, stock_candle_data.right_opt));
                candle_data_requestor.DoneUI(handle_candle_data_requestor);
                // The statistic data rides along in User_data so
                // handle_candle_industry_data_requestor can build the follow-up candle request.
                BlockServerRequestReleatedBlockIdArgs args = new BlockServerRequestReleatedBlockIdArgs(new List<Security> { stock_candle_data.code }, BlockServerFuncType.获取股票相关行业指数代码) { User_data = stock_candle_data };
                candle_industry_data_requestor = DataService.Current.Provider.SendRequest(args);
                candle_industry_data_requestor.DoneUI(handle_candle_industry_data_requestor);
            }
            // Sent for every security, so every layout gets a turnover panel at row 6, column 0
            // (either a value or "--").
            RealtimeRequestArgs args1 = new RealtimeRequestArgs(stock_candle_data.code, new List<Field> { QuoteFields.latest, QuoteFields.outstanding_shares });
            data_requestor = DataService.Current.Provider.SendRequest(args1);
            data_requestor.DoneUI(handle_data_requestor);


            // The default caption is replaced for the listed futures markets and for ShangHaiGold,
            // so only one of the three captions remains.
            bar.title_label.Content = stock_candle_data.name + "  " + stock_candle_data.code.code.ToString() + "  个股K线区间统计";
            if (stock_candle_data.code.market.IsOneOf(Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.ForeignFutures))
                bar.title_label.Content = stock_candle_data.name + "  " + stock_candle_data.code.code.ToString() + "  期指K线区间统计";
            else if (stock_candle_data.code.market.IsOneOf(Markets.ShangHaiGold))
                bar.title_label.Content = stock_candle_data.name + "  " + stock_candle_data.code.code.ToString() + "  现货K线区间统计";
            main_grid.Width = 288;
            main_grid.Height = 180;
            main_grid.Margin = new Thickness(3);
            uint rate_decimal = stock_candle_data.code.IsBad ? 2 : stock_candle_data.code.profile.price_decimal;
            string price_decimal_format = "F" + rate_decimal.ToString();
            uint volume_unit = stock_candle_data.code.IsBad ? 100 : stock_candle_data.code.profile.volume_unit;
            // Eight rows: 0–3 prices and changes, 4 comparisons, 5 volume and money, 6 turnover
            // and no-change count, 7 rise and fall counts.
            controls_helper.set_grid_column_row(main_grid, 2, 8);
            // Row 4 holds the market and industry comparisons and is given zero height when they
            // are never requested.
            main_grid.RowDefinitions[4].Height = is_market_security ? GridLength.Auto : new GridLength(0);
            // Unlike the other layouts, these values are formatted without NaN checks, so a NaN
            // shows as the text ToString produces for NaN.
            main_grid.Children.Add(CreatePanel("起始价:", (stock_candle_data.start_price).ToString(price_decimal_format), "Brush.Text", 0, 0));
            main_grid.Children.Add(CreatePanel("终止价:", (stock_candle_data.end_price).ToString(price_decimal_format), "Brush.Text", 0, 1));
            main_grid.Children.Add(CreatePanel("最高:", (stock_candle_data.hight).ToString(price_decimal_format),
                stock_candle_data.hight.Equals(stock_candle_data.start_price) ? "Brush.Text" : "Brush.Rise", 1, 0));
            main_grid.Children.Add(CreatePanel("最低:", (stock_candle_data.low).ToString(price_decimal_format),
                stock_candle_data.low.Equals(stock_candle_data.start_price) ? "Brush.Text" : "Brush.Fall", 1, 1));
            // The average and start price are rounded to the display decimals before comparing, so
            // values that print the same get the same colour: with 2 decimals, 10.004 against
            // 10.001 compares 10.00 with 10.00.
            main_grid.Children.Add(CreatePanel("均价:", double.IsNaN(stock_candle_data.average) ? "--" : stock_candle_data.average.ToString(price_decimal_format),
                FieldColorKeyCoverter.get_compare_base_brush(Math.Round(stock_candle_data.average, (int)rate_decimal), Math.Round(stock_candle_data.start_price, (int)rate_decimal)), 2, 0));
            main_grid.Children.Add(CreatePanel("涨跌值:", (stock_candle_data.rise_amount > 0 ? "+" : "") + stock_candle_data.rise_amount.ToString(price_decimal_format),
               FieldColorKeyCoverter.get_compare_base_brush(stock_candle_data.rise_amount, 0.0), 2, 1));
            main_grid.Children.Add(CreatePanel("涨跌幅:", (stock_candle_data.rise_amount > 0 ? "+" : "") + stock_candle_data.rise_percentage.ToString("F2") + "%",
               FieldColorKeyCoverter.get_compare_base_brush(stock_candle_data.rise_percentage, 0.0), 3, 0));
            main_grid.Children.Add(CreatePanel("振幅:", stock_candle_data.amplitude.ToString("F2") + "%", "Brush.Macro", 3, 1));
            main_grid.Children.Add(CreatePanel("总手:", FieldTextConverter.get_volume(stock_candle_data.volume, volume_unit), "Brush.Macro", 5, 0));
            main_grid.Children.Add(CreatePanel("金额:", FieldTextConverter.get_volume(stock_candle_data.money, 1), "Brush.Macro", 5, 1));
            // Column 1 of row 6, because column 0 of that row is filled later by the turnover
            // handler.
            main_grid.Children.Add(CreatePanel("平线:", stock_candle_data.no_change_count.ToString(), "Brush.Macro", 6, 1));
            main_grid.Children.Add(CreatePanel("阳线:", stock_candle_data.rise_count.ToString(), "Brush.Rise", 7, 0));
            main_grid.Children.Add(CreatePanel("阴线:", stock_candle_data.fall_count.ToString(), "Brush.Fall", 7, 1));
        }
        #endregion
        #region stock trend
        /// <summary>
        /// Intraday (trend) statistics for a single security. A realtime request is always sent; A
        /// shares also get market, industry and contribution requests whose callbacks capture
        /// stock_trend_data and is_hs_security.
        /// </summary>
        private void set_stock_trend_data(base_statistic_data base_data)
        {
            bool is_hs_security = false;
            var stock_trend_data = base_data as stock_trend_statisticdata;
            if (stock_trend_data.code.market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA))
            {
                is_hs_security = true;
            }
            RealtimeRequestArgs args1 = new RealtimeRequestArgs(stock_trend_data.code, new List<Field> { QuoteFields.latest, QuoteFields.outstanding_shares });
            data_requestor = DataService.Current.Provider.SendRequest(args1);
            // Same logic as handle_data_requestor, except the turnover column moves for A shares.
            data_requestor.DoneUI((Requestor a, ReplyData real_data) =>
            {
                //+1是为了串换手的
                var tmp_count = 0;
                if (is_hs_security)
                {
                    // For A shares, column 0 of row 6 holds the contribution panel, so turnover
                    // moves to column 1.
                    tmp_count = 1;
                }
                foreach (var kv in (real_data as RealtimeReplyData).data)
                {
                    FieldValue outstanding_shares;
                    if (kv.Value.TryGetValue(QuoteFields.outstanding_shares, out outstanding_shares) && !outstanding_shares.IsBad && cache != null)
                    {
                        // This uses the same turnover formula as the candle handler. A later
                        // set_data call cancels this request, so cache is this selection's.
                        double turnover_rate = cache.volume * 100 / outstanding_shares.ValueAs<double>();
                        main_grid.Children.Add(CreatePanel("换手:", turnover_rate.ToString("F2") + "%",
                            "Brush.Macro", 6, tmp_count));
                        this.data_requestor = null;
                        return;
                    }
                    break;
                }
                main_grid.Children.Add(CreatePanel("换手:", "--", "Brush.Macro", 6, tmp_count));
                this.data_requestor = null;
            });
            //（1）沪深个股：显示大盘对比、行业对比、贡献度
            if (is_hs_security)
            {
                // Requests the whole intraday trend of the related market security, fetching only
                // the latest field; the "0" argument is passed as is.
                this.fenshi_data_requestor = DataService.Current.Provider.SendRequest(
                 new TrendRequestArgs(stock_trend_data.code.releated_market_security, "0", new Field[] { QuoteFields.latest }));
                this.fenshi_data_requestor.DoneUI((Requestor a, ReplyData trend_data) =>
                {
                    DateTime start_date_time = stock_trend_data.start_timer;
                    DateTime end_date_time = stock_trend_data.end_timer;
                    double a1_start_price = double.NaN;
                    double a1_end_price = double.NaN;
                    // Scans every trend point for exact matches with the range's start and end
                    // times; if either time has no matching point, its price stays NaN and the
                    // panel shows "--".
                    foreach (var item in (trend_data as TrendReplyData).data)
                    {
                        if (item.date_time.Equals(start_date_time))
                        {
                            if (item.field_values.ContainsKey(QuoteFields.latest))
                                a1_start_price = item.field_values[QuoteFields.latest].ValueAs<double>();
                        }
                        if (item.date_time.Equals(end_date_time))
                        {
                            if (item.field_values.ContainsKey(QuoteFields.latest))
                                a1_end_price = item.field_values[QuoteFields.latest].ValueAs<double>();
                        }
                    }
                    double stock_related_market_rate = double.NaN;
                    // Same percentage rule as the candle handlers: start 3000 and end 2970 give
                    // -1.00%, and a start of 0 or NaN gives "--".
                    if (!double.IsNaN(a1_start_price) && !double.IsNaN(a1_end_price) && a1_start_price > 0)
                    {
                        stock_related_market_rate = (a1_end_price - a1_start_price) / a1_start_price * 100;
                    }
                    main_grid.Children.Add(CreatePanel("大盘对比:", double.IsNaN(stock_related_market_rate) ? "--" : stock_related_market_rate.ToString("F2") + "%", "Brush.Macro", 4, 0));
                });
                // The block-server reply gives the stock's related industry code, which the
                // callback then uses to ask for that industry's intraday trend.
                this.fenshi_industry_data_requestor = DataService.Current.Provider.SendRequest(new BlockServerRequestReleatedBlockIdArgs(new List<Security> { stock_trend_data.code }, BlockServerFuncType.获取股票相关行业指数代码));
                this.fenshi_industry_data_requestor.DoneUI((Requestor req, ReplyData trend_data) =>
                {
                    // The reply is parsed the same way as in
                    // handle_candle_industry_data_requestor: newlines removed, split on commas,
                    // with the industry code in the third element.
                    string[] arr = (trend_data as dynamic)._data.Replace("\n", "").Split(',');
                    if (arr.Length > 2)
                    {
                        Security related_market = Security.FromString(arr[0]);
                        Security related_industry = Security.FromString(arr[2]);
                        // A bad industry code shows "--" straight away and sends no trend request.
                        if (related_industry.IsBad)
                        {
                            main_grid.Children.Add(CreatePanel("行业对比:", "--", "Brush.Macro", 4, 1));
                        }
                        else
                        {
                            // The requestor is kept so that a later set_data call cancels it.
                            fenshi_industry_rate_data_requestor = DataService.Current.Provider.SendRequest(
                            new TrendRequestArgs(related_industry, "0", new Field[] { QuoteFields.latest }));
                            fenshi_industry_rate_data_requestor.DoneUI((Requestor _2, ReplyData trend_data2) =>
                            {
                                // Same start and end matching as the market comparison, applied to
                                // the industry's trend points.
                                DateTime start_date_time = stock_trend_data.start_timer;
                                DateTime end_date_time = stock_trend_data.end_timer;
                                double a1_start_price = double.NaN;
                                double a1_end_price = double.NaN;
                                foreach (var item in (trend_data2 as TrendReplyData).data)
                                {
                                    if (item.date_time.Equals(start_date_time))
                                    {
                                        if (item.field_values.ContainsKey(QuoteFields.latest))
                                            a1_start_price = item.field_values[QuoteFields.latest].ValueAs<double>();
                                    }
                                    if (item.date_time.Equals(end_date_time))
                                    {
                                        if (item.field_values.ContainsKey(QuoteFields.latest))
                                            a1_end_price = item.field_values[QuoteFields.latest].ValueAs<double>();
                                    }
                                }
                                double stock_industry_rate = double.NaN;
                                if (!double.IsNaN(a1_start_price) && !double.IsNaN(a1_end_price) && a1_start_price > 0)
                                {
                                    stock_industry_rate = (a1_end_price - a1_start_price) / a1_start_price * 100;
                                }
                                main_grid.Children.Add(CreatePanel("行业对比:", double.IsNaN(stock_industry_rate) ? "--" : stock_industry_rate.ToString("F2") + "%", "Brush.Macro", 4, 1));
                                // The requestor passed to the callback is cancelled once its panel
                                // has been added.
                                _2.Cancel();
                            });
                        }
                    }
                });
                // The contribution field depends on the related market: cyb_contribution for
                // sz_cyb_market, zxb_contribution for sz_small_market, and contribution otherwise.
                QuoteField id = QuoteFields.contribution;
                Security request_code = stock_trend_data.code.releated_market_security;
                if (request_code.Equals(releated_securites.sz_cyb_market))
                {
                    id = QuoteFields.cyb_contribution;
                }
                else if (request_code.Equals(releated_securites.sz_small_market))
                {
                    id = QuoteFields.zxb_contribution;
                }
                long start_timer, end_timer;
                // Start and end are converted through the one-minute branch of
                // get_end_time_by_period, as in the index contribution widget.
                long.TryParse(this.get_end_time_by_period(stock_trend_data.start_timer, Periods.one_min), out start_timer);
                long.TryParse(this.get_end_time_by_period(stock_trend_data.end_timer, Periods.one_min), out end_timer);
                // The chosen id goes into the requested field list, next to rise percentage, name,
                // volume and industry.
                contribution_requestor = DataService.Current.Provider.SendRequest(new ContributionRequestArgs(stock_trend_data.code.releated_market_security, (int)(ushort)QuoteFields.cyb_contribution.id, "A", 0, 0, start_timer, end_timer,
                new List<QuoteField> { id, QuoteFields.rise_percentage, QuoteFields.security_name, QuoteFields.transaction_volume, QuoteFields.industry }));
                contribution_requestor.DoneUI((Requestor req, ReplyData trend_data) =>
                {
                    DateTime datetime = DateTime.Now;
                    // Reads the first entry of the reply's dynamic date array through
                    // Helpers.from_garvitia_date, but only for a successful reply with a non-null
                    // date; otherwise datetime stays at the current time.
                    if (trend_data != null && trend_data.DoResult == DoResult.Succeeded && (trend_data as dynamic).date != null)
                    {
                        var td_data = (trend_data as dynamic).date as dynamic[];
                        if (td_data.Length > 0)
                        {
                            datetime = Helpers.from_garvitia_date((int)td_data[0]);
                        }
                    }
                });
            }
            // Same caption rules as the candle layout, with the intraday suffixes.
            bar.title_label.Content = stock_trend_data.name + "  " + stock_trend_data.code.code.ToString() + "  个股分时区间统计";
            if (stock_trend_data.code.market.IsOneOf(Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.ForeignFutures))
                bar.title_label.Content = stock_trend_data.name + "  " + stock_trend_data.code.code.ToString() + "  期指分时区间统计";
            else if (stock_trend_data.code.market.IsOneOf(Markets.ShangHaiGold))
                bar.title_label.Content = stock_trend_data.name + "  " + stock_trend_data.code.code.ToString() + "  现货分时区间统计";
            main_grid.Width = 288;
            main_grid.Height = 164;
            main_grid.Margin = new Thickness(3);
            uint rate_decimal = stock_trend_data.code.IsBad ? 2 : stock_trend_data.code.profile.price_decimal;
            string price_decimal_format = "F" + rate_decimal.ToString();
            uint volume_unit = stock_trend_data.code.IsBad ? 100 : stock_trend_data.code.profile.volume_unit;
            // Seven rows: 0–3 prices and changes, 4 comparisons, 5 volume and money, and 6 for
            // contribution and turnover.
            controls_helper.set_grid_column_row(main_grid, 2, 7);
            // Row 4 waits for the market and industry comparison replies and is hidden for
            // securities that never request them.
            main_grid.RowDefinitions[4].Height = is_hs_security ? GridLength.Auto : new GridLength(0);
            main_grid.Children.Add(CreatePanel("起始价:", double.IsNaN(stock_trend_data.start_price) ? "--" : stock_trend_data.start_price.ToString(price_decimal_format), "Brush.Text", 0, 0));
            main_grid.Children.Add(CreatePanel("终止价:", double.IsNaN(stock_trend_data.end_price) ? "--" : stock_trend_data.end_price.ToString(price_decimal_format), "Brush.Text", 0, 1));
            main_grid.Children.Add(CreatePanel("最高:", double.IsNaN(stock_trend_data.hight) ? "--" : stock_trend_data.hight.ToString(price_decimal_format),
                stock_trend_data.hight.Equals(stock_trend_data.start_price) ? "Brush.Text" : "Brush.Rise", 1, 0));
            main_grid.Children.Add(CreatePanel("最低:", double.IsNaN(stock_trend_data.low) ? "--" : stock_trend_data.low.ToString(price_decimal_format),
                stock_trend_data.low.Equals(stock_trend_data.start_price) ? "Brush.Text" : "Brush.Fall", 1, 1));
            main_grid.Children.Add(CreatePanel("均价:", double.IsNaN(stock_trend_data.average) ? "--" : stock_trend_data.average.ToString(price_decimal_format),
                FieldColorKeyCoverter.get_compare_base_brush(Math.Round(stock_trend_data.average, (int)rate_decimal), Math.Round(stock_trend_data.start_price, (int)rate_decimal)), 2, 0));
            main_grid.Children.Add(CreatePanel("涨跌值:", double.IsNaN(stock_trend_data.rise_amount) ? "--" : (stock_trend_data.rise_amount > 0 ? "+" : "") + stock_trend_data.rise_amount.ToString(price_decimal_format),
               FieldColorKeyCoverter.get_compare_base_brush(stock_trend_data.rise_amount, 0.0), 2, 1));
            main_grid.Children.Add(CreatePanel("涨跌幅:", double.IsNaN(stock_trend_data.rise_amount) ? "--" : (stock_trend_data.rise_amount > 0 ? "+" : "") + stock_trend_data.rise_percentage.ToString("F2") + "%",
               FieldColorKeyCoverter.get_compare_base_brush(stock_trend_data.rise_percentage, 0.0), 3, 0));
            main_grid.Children.Add(CreatePanel("振幅:", double.IsNaN(stock_trend_data.amplitude) ? "--" : stock_trend_data.amplitude.ToString("F2") + "%", "Brush.Macro", 3, 1));
            main_grid.Children.Add(CreatePanel("总手:", (double.IsNaN(stock_trend_data.volume) ? "--" : FieldTextConverter.get_volume(stock_trend_data.volume, volume_unit)), "Brush.Macro", 5, 0));
            main_grid.Children.Add(CreatePanel("金额:", (double.IsNaN(stock_trend_data.money) ? "--" : FieldTextConverter.get_volume(stock_trend_data.money, 1)), "Brush.Macro", 5, 1)); 
            // A shares get a contribution placeholder at row 6, column 0; its value is a blank
            // string.
            if (is_hs_security)
            {
                main_grid.Children.Add(CreatePanel("贡献度:", "  ", "Brush.Macro", 6, 0)); 
            }
        }
        #endregion
        /// <summary>
        /// Builds one cell: a 142-wide DockPanel with a 65-wide, right-aligned caption on the left
        /// and the coloured value docked to the right, placed at the given row and column of
        /// main_grid.
        /// </summary>
        private DockPanel CreatePanel(string name, string value, string brush_key, int row, int column)
        {
            // LastChildFill is false so the value label keeps its docked right position instead of
            // stretching into the gap.
            DockPanel panel = new DockPanel() { Width = 142, LastChildFill = false };
            panel.Children.Add(new Label() { Width = 65, Content = name, VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Right });
            var label = new Label() { Content = new TextBlock() { Text = value }, VerticalContentAlignment = VerticalAlignment.Center };
            // Foreground and font size are bound through resource keys, so the brush_key passed in
            // picks the value's colour.
            label.SetForegroundKey(brush_key);
            label.SetFontSizeKey("FontSize.Smaller");
            DockPanel.SetDock(label, Dock.Right);
            panel.Children.Add(label);
            Grid.SetColumn(panel, column);
            Grid.SetRow(panel, row);
            return panel;
        }
        #endregion
    }
    #endregion
}
