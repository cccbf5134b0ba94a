/*
 * Builds a statistics card for a selected time range of a security or index, with a caption bar, a
 * time header and a two-column grid of label/value cells. set_data stores the data as the current
 * cache, clears the grid and chooses one of four layouts from the statistic type. The index
 * layouts fill the grid at once. The stock layouts are async and request market comparisons,
 * industry data, contribution and turnover, then add cells as the replies arrive. After each
 * await, a step checks that cache still holds the same object, so replies for older data add
 * nothing. CreatePanel builds every cell and places it with Grid row and column attached
 * properties.
 */
using Weldalio.DataModel.Business;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.Sdk.NewProtocol;
namespace Weldalio.Widgets
{
    /// <summary>
    /// A caption bar, a time header and the cell grid are docked top to bottom inside a bordered
    /// panel. The whole card is rebuilt on each set_data call.
    /// </summary>
    public class RangeStatisticWidget : UserControl
    {
        /// <summary>
        /// Holds only the statistic cells. set_data clears it, and each layout branch sets its
        /// size, margin and row count again.
        /// </summary>
        Grid main_grid = new Grid();
        /// <summary>
        /// Receives the same data object before the grid is rebuilt. It shows the range header
        /// above the cells.
        /// </summary>
        RangeStatisticTime total_title = new RangeStatisticTime();
        /// <summary>
        /// Its title_label content is replaced for every data type, so the caption always names the
        /// code and the kind of statistic.
        /// </summary>
        public RangeStatisticCaptionBar bar = new RangeStatisticCaptionBar()
        {
            Height = 26,
        };
		
        /// <summary>
        /// Passed to the contribution grid in the index trend layout. It must be set before
        /// set_data for that grid to receive a module.
        /// </summary>
        public DrawingCanvas releated_module;
        /// <summary>
        /// The data object from the latest set_data call. Async steps compare it by reference with
        /// the object they started with and stop when it has changed.
        /// </summary>
        private base_statistic_data cache;
        public RangeStatisticWidget()
        {
            // The DockPanel docks children in the order they are added, so the caption, header and
            // grid appear in that vertical order.
            var base_panel = new DockPanel();
            
            var border = new Border()
            {
                BorderThickness = new Thickness(1),
                Child = base_panel,
            }.SetBorderBrushKey(BrushKeys.L2).SetBackgroundKey(BrushKeys.F2);

			// The caption bar has its own background key, so it stands apart from the card body.
			bar.SetBackgroundKey(BrushKeys.F3);
            base_panel.Children.Add(bar);
            DockPanel.SetDock(bar, Dock.Top);
            
            base_panel.Children.Add(total_title);
            DockPanel.SetDock(total_title, Dock.Top);


            base_panel.Children.Add(main_grid);
            DockPanel.SetDock(main_grid, Dock.Top);
            // Registers the caption bar with the window so it can be hit in the title area, which
            // allows the card to be dragged by it.
            WeldalioWindow.SetCanHitInTitle(bar);

             
            Content = border;
        }
        
        /// <summary>
        /// Clears the grid and rebuilds it for the given data. For stocks, the async branches add
        /// cells after this method returns, so cells can arrive in any order; a branch stops once
        /// a later call has replaced cache.
        /// </summary>
        public void set_data(base_statistic_data base_data)
        {
            // The header is updated before the grid is cleared, so it reflects the new data even
            // when a stock layout's cells are still pending.
            total_title.set_data(base_data);    
            main_grid.Children.Clear();
            // cache must be assigned before the stock branches start. Their reference checks after
            // each await depend on it.
            cache = base_data;
            if (base_data.type == statistic_type.stock_trend)
            {
                // The returned Task is not awaited, so set_data returns while the stock trend
                // requests are still in flight.
                set_stock_trend_data(base_data);
            }
            else if (base_data.type == statistic_type.index_trend)
            {
                // The `as` cast yields null if the object does not match its type tag, and the
                // next line would then throw.
                var item = base_data as index_trend_statisticdata;
                bar.title_label.Content = item.name + "  " + item.code.Code.ToString() + "  指数分时区间统计";
                main_grid.Width = 288;
                main_grid.Height = 164;
                main_grid.Margin = new Thickness(3);
                bool is_all_share_index = false;
                // Only these four market-wide codes get the taller and wider grid and the extra
                // contribution row.
                if (item.code.Equals(releated_securites.sh_index) || item.code.Equals(releated_securites.sz_index) || item.code.Equals(releated_securites.sz_cyb_market) || item.code.Equals(releated_securites.sz_small_market))
                {
                    main_grid.Width = 306+48;
                    is_all_share_index = true;
                    main_grid.Height = 350+5;
                    main_grid.Margin = new Thickness(2);
                }
                // A null or bad code falls back to 2 decimals and 100 shares per unit. With 3
                // decimals the format is "F3", so 3012.4561 shows as 3012.456.
                var decimal_count = Security.IsNullOrBad(item.code) ? 2 : collection_profile.GetCodeDecimal(item.code);
                var decimal_format = "F" + decimal_count;
                var share_count_per_unit = Security.IsNullOrBad(item.code) ? 100 : item.code.Market.Info.ShareCountPerUnit;
                // Creates 2 columns and 6 rows. Rows 0 to 4 hold the price and volume cells, and
                // row 5 is reserved for the contribution grid.
                controls_helper.set_grid_column_row(main_grid, 2, 6);
                // A zero-height row hides row 5 for ordinary indexes, so the card does not grow.
                main_grid.RowDefinitions[5].Height = is_all_share_index ? GridLength.Auto : new GridLength(0);
                main_grid.Children.Add(CreatePanel("起始价:", double.IsNaN(item.start_price) ? "--" : item.start_price.ToString(decimal_format), BrushKeys.C2, 0, 0));
                main_grid.Children.Add(CreatePanel("终止价:", double.IsNaN(item.end_price) ? "--" : item.end_price.ToString(decimal_format), BrushKeys.C2, 0, 1));
                // The high is shown in the rise colour unless it equals the start price. In that
                // case the neutral C2 colour is used, so a range that never rose above its start
                // is not coloured.
                main_grid.Children.Add(CreatePanel("最高:", double.IsNaN(item.hight) ? "--" : item.hight.ToString(decimal_format), item.hight.Equals(item.start_price) ? BrushKeys.C2 : BrushKeys.DataRise, 1, 0));
                main_grid.Children.Add(CreatePanel("最低:", double.IsNaN(item.low) ? "--" : item.low.ToString(decimal_format), item.low.Equals(item.start_price) ? BrushKeys.C2 : BrushKeys.DataFall, 1, 1));
                // A "+" is added only for positive values. Negative values carry their own minus
                // sign, so -12.5 with "F2" shows as "-12.50", and zero shows as "0.00".
                main_grid.Children.Add(CreatePanel("涨跌值:", double.IsNaN(item.rise_amount) ? "--" : (((item.rise_amount) > 0 ? "+" : "") + item.rise_amount.ToString(decimal_format)), FieldColorKeyCoverter.get_compare_base_brush((item.rise_amount), 0), 2, 0));
                // The percentage cell reuses the sign and NaN test of rise_amount, while its
                // colour comes from rise_percentage.
                main_grid.Children.Add(CreatePanel("涨跌幅:", double.IsNaN(item.rise_amount) ? "--" : (((item.rise_amount) > 0 ? "+" : "") + item.rise_percentage.ToString("F2") + "%"), FieldColorKeyCoverter.get_compare_base_brush(item.rise_percentage, 0), 2, 1));
                main_grid.Children.Add(CreatePanel("振幅:", double.IsNaN(item.amplitude) ? "--" : (item.amplitude.ToString("F2") + "%"), BrushKeys.DataFieldValue, 3, 0));
                // Volume is converted with the market's shares per unit. Money uses a unit of 1,
                // so it keeps its raw scale.
                main_grid.Children.Add(CreatePanel("总手:", double.IsNaN(item.volume) ? "--" : FieldTextConverter.get_volume(item.volume, share_count_per_unit), BrushKeys.DataFieldValue, 3, 1));
                main_grid.Children.Add(CreatePanel("金额:", double.IsNaN(item.money) ? "--" : (double.IsNaN(item.money) ? "--" : FieldTextConverter.get_volume(item.money, 1)), BrushKeys.DataFieldValue, 4, 0));
                
				if (is_all_share_index)
				{
					// The contribution grid inherits this widget's releated_module at creation, so
					// a later change to the field does not reach it.
					var contribution_data_grid = new ContributionDataGridWidget()
					{
						releated_module = this.releated_module, 
					};
					// Both boundaries use the one-minute time form and are parsed to long. If
					// parsing fails, the value is 0.
					long.TryParse(get_end_time_by_period(item.start_timer, Periods.one_min), out var end_timer_long);
					long.TryParse(get_end_time_by_period(item.end_timer, Periods.one_min), out var start_timer_long);
					// The third argument is "D" when the index rose and "A" otherwise, so the
					// request depends on the sign of rise_amount.
					contribution_data_grid.set_param(item.code, 
					                                 QuoteFields.section_rise_percentage, 
					                                 item.rise_amount > 0 ? "D" : "A", 
					                                 end_timer_long, start_timer_long);
					// The request starts before the grid is added to the layout. Its rows fill in
					// whenever the reply arrives.
					contribution_data_grid.do_request_security_and_fill_grid();
					main_grid.Children.Add(contribution_data_grid);
					// The grid occupies row 5 and spans both columns, below the five rows of price
					// cells.
					Grid.SetRow(contribution_data_grid, 5);
					Grid.SetColumnSpan(contribution_data_grid, 2);
				}
            }
            else if (base_data.type == statistic_type.stock_candle)
            {
                set_stock_candle_data(base_data);
            }
            else if (base_data.type == statistic_type.index_candle)
            {
                // The index candle layout matches the index trend one, with bar counts added in
                // rows 4 and 5 and no contribution grid.
                var item = base_data as index_candle_statisticdata;
                bar.title_label.Content = item.name + "  " + item.code.Code.ToString() + "  指数K线区间统计";
                main_grid.Width = 288;
                main_grid.Height = 164;
                main_grid.Margin = new Thickness(3);
                var decimal_count = Security.IsNullOrBad(item.code) ? 2 : collection_profile.GetCodeDecimal(item.code);
                var decimal_format = "F" + decimal_count;
                var share_count_per_unit = Security.IsNullOrBad(item.code) ? 100 : item.code.Market.Info.ShareCountPerUnit;
                controls_helper.set_grid_column_row(main_grid, 2, 6);
                main_grid.Children.Add(CreatePanel("起始价:", double.IsNaN(item.start_price) ? "--" : item.start_price.ToString(decimal_format), BrushKeys.C2, 0, 0));
                main_grid.Children.Add(CreatePanel("终止价:", double.IsNaN(item.end_price) ? "--" : item.end_price.ToString(decimal_format), BrushKeys.C2, 0, 1));
                main_grid.Children.Add(CreatePanel("最高:", double.IsNaN(item.hight) ? "--" : item.hight.ToString(decimal_format), item.hight.Equals(item.start_price) ? BrushKeys.C2 : BrushKeys.DataRise, 1, 0));
                main_grid.Children.Add(CreatePanel("最低:", double.IsNaN(item.low) ? "--" : item.low.ToString(decimal_format), item.low.Equals(item.start_price) ? BrushKeys.C2 : BrushKeys.DataFall, 1, 1));
                main_grid.Children.Add(CreatePanel("涨跌值:", double.IsNaN(item.rise_amount) ? "--" : (((item.rise_amount) > 0 ? "+" : "") + item.rise_amount.ToString(decimal_format)), FieldColorKeyCoverter.get_compare_base_brush((item.rise_amount), 0), 2, 0));
                main_grid.Children.Add(CreatePanel("涨跌幅:", double.IsNaN(item.rise_amount) ? "--" : (((item.rise_amount) > 0 ? "+" : "") + item.rise_percentage.ToString("F2") + "%"), FieldColorKeyCoverter.get_compare_base_brush(item.rise_percentage, 0), 2, 1));
                main_grid.Children.Add(CreatePanel("振幅:", double.IsNaN(item.amplitude) ? "--" : (item.amplitude.ToString("F2") + "%"), BrushKeys.DataFieldValue, 3, 0));
                main_grid.Children.Add(CreatePanel("总手:", double.IsNaN(item.volume) ? "--" : FieldTextConverter.get_volume(item.volume, share_count_per_unit), BrushKeys.DataFieldValue, 3, 1));
                main_grid.Children.Add(CreatePanel("金额:", double.IsNaN(item.money) ? "--" : (double.IsNaN(item.money) ? "--" : FieldTextConverter.get_volume(item.money, 1)), BrushKeys.DataFieldValue, 4, 0));
                // Flat, rising and falling bar counts fill (4,1), (5,0) and (5,1), which completes
                // the 6-row grid.
                main_grid.Children.Add(CreatePanel("平线:", double.IsNaN(item.no_change_count) ? "--" : item.no_change_count.ToString(), BrushKeys.DataFieldValue, 4, 1));
                main_grid.Children.Add(CreatePanel("阳线:", double.IsNaN(item.rise_count) ? "--" : item.rise_count.ToString(), BrushKeys.DataRise, 5, 0));
                main_grid.Children.Add(CreatePanel("阴线:", double.IsNaN(item.fall_count) ? "--" : item.fall_count.ToString(), BrushKeys.DataFall, 5, 1));

            }
        }
		
		/// <summary>
		/// Returns the range boundary as text for requests. Minute periods use the time form from
		/// to_garvitia_time. All other periods use yyyyMMdd, for example 2 March 2021 becomes
		/// "20210302". Callers parse the result as a number.
		/// </summary>
		public string get_end_time_by_period(DateTime date_time, Period candle_period)
		{
		    // Only these five intraday periods use the time form. Every other period, such as
		    // daily, falls back to the date text.
		    if (candle_period == Periods.one_min ||
		        candle_period == Periods.five_min ||
		        candle_period == Periods.fifteen_min ||
		        candle_period == Periods.thirty_min ||
		        candle_period == Periods.sixty_min)
		        return date_time.to_garvitia_time().ToString();
		    else
		        return date_time.ToString("yyyyMMdd");
		}

        /// <summary>
        /// Computes the percent change of the related market over the range from the first and last
        /// close. Fewer than three rows, or an exception while reading them, leaves the values NaN
        /// and shows "--". For example, a first close of 3000 and a last close of 3150 give 5.00%.
        /// </summary>
        void handle_candle_data_requestor(CandleReplyDataV2 trend_data)
        {
            double begin = double.NaN;
            double end = double.NaN;
            var data_list = trend_data.data;
            if (data_list.Count > 2)
            {
                try
                {
                    begin = data_list[0][QuoteFields.close].ValueAsDouble();
                    end = data_list[data_list.Count - 1][QuoteFields.close].ValueAsDouble();
                }
                catch
                {
                }
            }
            double ratio = double.NaN;
            if (!double.IsNaN(begin) && !double.IsNaN(end) && begin > 0)
            {
                ratio = ((end - begin) / begin) * 100;
            }
            // The market comparison occupies row 4, column 0, which set_stock_candle_data makes
            // visible only for A-shares.
            main_grid.Children.Add(CreatePanel("大盘对比:", double.IsNaN(ratio) ? "--" : ratio.ToString("F2") + "%", BrushKeys.DataFieldValue, 4, 0));
        }

        /// <summary>
        /// Same calculation as handle_candle_data_requestor, applied to the industry candles. Its
        /// result goes into row 4, column 1.
        /// </summary>
        void handle_candle_industry_rate_data_requestor(CandleReplyDataV2 trend_data2)
        {
            double begin = double.NaN;
            double end = double.NaN;
            var data_list = trend_data2.data;
            if (data_list.Count > 2)
            {
                try
                {
                    begin = data_list[0][QuoteFields.close].ValueAsDouble();
                    end = data_list[data_list.Count - 1][QuoteFields.close].ValueAsDouble();
                }
                catch
                {
                }
            }
            double ratio = double.NaN;
            if (!double.IsNaN(begin) && !double.IsNaN(end) && begin > 0)
            {
                ratio = ((end - begin) / begin) * 100;
            }
            main_grid.Children.Add(CreatePanel("行业对比:", double.IsNaN(ratio) ? "--" : ratio.ToString("F2") + "%", BrushKeys.DataFieldValue, 4, 1));
        }

        /// <summary>
        /// An async void helper, so its caller continues at once and the industry cell arrives
        /// later. If the industry text has fewer than three comma-separated parts, no industry cell
        /// is added.
        /// </summary>
        async void handle_candle_industry_data_requestor(stock_candle_statisticdata data, string industy_info)
        {
            // The parsed pre_timer text is negated and passed as the count. For a daily period, 2
            // March 2021 gives "20210302", so count becomes -20210302. If parsing fails, count
            // stays 0.
            int.TryParse(get_end_time_by_period(data.pre_timer, data.period), out var count);
            count = -count;
            // Line breaks are removed first, so the split fields do not carry a trailing newline
            // into Security.FromString.
            industy_info = industy_info.Replace("\n", "");
            var vec = industy_info.Split(',');
            if (vec.Length <= 2)
                return;
            Security code = Security.FromString(vec[0]);
            // The third field of the reply is taken as the industry code whose candles are
            // requested.
            var industry_code = Security.FromString(vec[2]);
            var rsp2_v2 = await NewProtocol.DataCenter.RequestCandleV2(
				industry_code, data.period, count,
                get_end_time_by_period(data.end_timer, data.period), new List<QuoteField>() { QuoteFields.close }, data.right_opt);
            // Parsing the reply runs on the thread pool. The continuation then resumes on the
            // captured UI context, so the grid is touched only there.
            var trend_data2 = await Task.Run(() => new CandleReplyDataV2(rsp2_v2, data.period));
            // Drops the result if set_data has been called with other data while the request ran.
            if (!ReferenceEquals(cache, data)) return;
            handle_candle_industry_rate_data_requestor(trend_data2);
        }

        /// <summary>
        /// For A-shares this method awaits before adding any cell. All its cells, including the
        /// title, appear only after both requests return, and nothing is added if the data changed
        /// meanwhile. For other markets it runs synchronously.
        /// </summary>
        async void set_stock_candle_data(base_statistic_data base_data) 
        {
            var data = base_data as stock_candle_statisticdata;
            bool is_all_share_index = false;
            // Only Shanghai and Shenzhen A-shares get the market and industry comparison row.
            if (data.code.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA))
            {
                is_all_share_index = true;
            }
            if (is_all_share_index)
            {
                int.TryParse(get_end_time_by_period(data.pre_timer, data.period), out var count);
                                count = -count;
                var rsp2_v2 = await NewProtocol.DataCenter.RequestCandleV2(
				    data.code.GetReleatedMarketSecurity(), data.period, count,
                    get_end_time_by_period(data.end_timer, data.period), new List<QuoteField>() { QuoteFields.close }, data.right_opt);
                var trend_data2 = await Task.Run(() => new CandleReplyDataV2(rsp2_v2, data.period));
                if (!ReferenceEquals(cache, base_data)) return;
                // The market comparison cell is added before the grid rows are defined below. Its
                // attached row and column still apply once the rows exist.
                handle_candle_data_requestor(trend_data2);

                var rsp_v2_dustry = await NewProtocol.DataCenter.RequestIndustryNameV2(new[] { data.code });
                if (!ReferenceEquals(cache, base_data)) return;
                var industry_info = rsp_v2_dustry.AsString();
                // Not awaited, so the industry cell can land after all the static cells.
                handle_candle_industry_data_requestor(data, industry_info);
            }
            // Turnover comes directly from change_rate. When it is NaN, the cell uses the
            // unchanged colour instead of the value colour.
            main_grid.Children.Add(CreatePanel("换手:", double.IsNaN(data.change_rate) ? "--" : (data.change_rate.ToString("F2") + "%"), double.IsNaN(data.change_rate) ? BrushKeys.DataUnchanged : BrushKeys.DataFieldValue, 6, 0));

            bar.title_label.Content = data.name + "  " + data.code.Code.ToString() + "  个股K线区间统计";
            // Futures markets get a futures caption and Shanghai gold gets a spot caption. All
            // others keep the stock caption set just above.
            if (data.code.Market.IsOneOf(Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.ForeignFutures,Markets.SpecialFutures))
            {
                bar.title_label.Content = data.name + "  " + data.code.Code.ToString() + "  期指K线区间统计";
            }else if(data.code.Market.IsOneOf(Markets.ShangHaiGold))
            {
                bar.title_label.Content = data.name + "  " + data.code.Code.ToString() + "  现货K线区间统计";
            }

            WeldalioWindow.SetCanHitInTitle(bar);
            main_grid.Width = 288;
            main_grid.Height = 180;
            main_grid.Margin = new Thickness(3);
            int decimal_count = Security.IsNullOrBad(data.code) ? 2 : (int)collection_profile.GetCodeDecimal(data.code);
            var decimal_format = "F" + decimal_count;
            var share_count_per_unit = Security.IsNullOrBad(data.code) ? 100 : data.code.Market.Info.ShareCountPerUnit;
            // Creates 2 columns and 8 rows. Row 4 holds the comparisons, row 6 holds turnover and
            // flat bars, and row 7 holds the rise and fall counts.
            controls_helper.set_grid_column_row(main_grid, 2, 8);
            // Row 4 collapses to zero height when there are no comparison cells.
            main_grid.RowDefinitions[4].Height = is_all_share_index ? GridLength.Auto : new GridLength(0);
            main_grid.Children.Add(CreatePanel("起始价:", (data.start_price).ToString(decimal_format), BrushKeys.C2, 0, 0));
            main_grid.Children.Add(CreatePanel("终止价:", (data.end_price).ToString(decimal_format), BrushKeys.C2, 0, 1));
            main_grid.Children.Add(CreatePanel("最高:", (data.hight).ToString(decimal_format), (data.hight).Equals(data.start_price) ? BrushKeys.C2 : BrushKeys.DataRise, 1, 0));
            main_grid.Children.Add(CreatePanel("最低:", (data.low).ToString(decimal_format), (data.low).Equals(data.start_price) ? BrushKeys.C2 : BrushKeys.DataFall, 1, 1));
            // Average and start price are rounded to the display decimals before comparison. With
            // 2 decimals, 10.004 and 10.001 both become 10.00, so the cell takes the base colour
            // rather than a rise or fall colour.
            main_grid.Children.Add(CreatePanel("均价:", double.IsNaN(data.average) ? "--" : data.average.ToString(decimal_format), FieldColorKeyCoverter.get_compare_base_brush(Math.Round(data.average, decimal_count), Math.Round(data.start_price, decimal_count)), 2, 0));
            main_grid.Children.Add(CreatePanel("涨跌值:", (((data.rise_amount) > 0 ? "+" : "") + data.rise_amount.ToString(decimal_format)), FieldColorKeyCoverter.get_compare_base_brush((data.rise_amount), 0), 2, 1));
            main_grid.Children.Add(CreatePanel("涨跌幅:", (((data.rise_amount) > 0 ? "+" : "") + data.rise_percentage.ToString("F2") + "%"), FieldColorKeyCoverter.get_compare_base_brush(data.rise_percentage, 0), 3, 0));
            main_grid.Children.Add(CreatePanel("振幅:", (data.amplitude.ToString("F2") + "%"), BrushKeys.DataFieldValue, 3, 1));
            // Volume and money move down to row 5, below the hidden or visible comparison row.
            main_grid.Children.Add(CreatePanel("总手:", FieldTextConverter.get_volume(data.volume, share_count_per_unit), BrushKeys.DataFieldValue, 5, 0));
            main_grid.Children.Add(CreatePanel("金额:", FieldTextConverter.get_volume(data.money, 1), BrushKeys.DataFieldValue, 5, 1));
            main_grid.Children.Add(CreatePanel("平线:", data.no_change_count.ToString(), BrushKeys.DataFieldValue, 6, 1));
            main_grid.Children.Add(CreatePanel("阳线:", data.rise_count.ToString(), BrushKeys.DataRise, 7, 0));
            main_grid.Children.Add(CreatePanel("阴线:", data.fall_count.ToString(), BrushKeys.DataFall, 7, 1));
        }

        /// <summary>
        /// Adds the turnover cell from outstanding shares. The column is 1 when the contribution
        /// cell occupies (6,0), and 0 otherwise. Exactly one 换手 cell is added, unless a later
        /// set_data has replaced cache meanwhile.
        /// </summary>
        async Task DoStockTrendOutstandingSharesData(Security code, bool is_has_security)
        {
            // The current cache is captured before the await, so the check after the reply detects
            // a newer set_data call.
            var requested = cache;
            RealtimeReplyData rev = new RealtimeReplyData(
				await NewProtocol.DataCenter.RequestRealtimeV2(
					code, new List<QuoteField>() { QuoteFields.latest, QuoteFields.outstanding_shares}));
            if (!ReferenceEquals(cache, requested)) return;
            
			// The turnover column is 1 when is_has_security is true, and 0 otherwise.
			int mark = 0;
            if (is_has_security) mark = 1;
            // An empty or missing reply still produces a "--" cell, so the turnover slot is never
            // left blank.
            if (rev.data == null || rev.data.Count == 0)
            {
                main_grid.Children.Add(CreatePanel("换手:", "--", BrushKeys.DataFieldValue, 6, mark));

                return;
            }
            // The first entry with a usable outstanding_shares value decides the cell. Later
            // entries are ignored.
            foreach (var item in rev.data)
            {
                if (item.Value.TryGetValue(QuoteFields.outstanding_shares, out var out_value) && !out_value.IsBad() && cache != null)
                {
                    // Turnover is volume as a percentage of outstanding shares. For example,
                    // 5,000,000 traded over 1,000,000,000 outstanding gives 0.50%.
                    double rate = (cache.volume * 100)/out_value.ValueAsDouble();
                    main_grid.Children.Add(CreatePanel("换手:", rate.ToString("F2") + "%", BrushKeys.DataFieldValue, 6, mark));

                    return;
                }
            }
            main_grid.Children.Add(CreatePanel("换手:", "--", BrushKeys.DataFieldValue, 6, mark));
        }

        /// <summary>
        /// Builds the intraday stock layout. For A-shares it first adds the market and industry
        /// comparisons and the contribution, then turnover. The static price cells and the title
        /// are added only after every await, and each await is followed by a stale-data check.
        /// </summary>
        async Task set_stock_trend_data( base_statistic_data base_data)
        {
            var data = base_data as stock_trend_statisticdata;
            bool is_all_share_index = false;
            if (data.code.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA))
            {
                is_all_share_index = true;
            }
            main_grid.Width = 288;
            main_grid.Height = 164;
            main_grid.Margin = new Thickness(3);
            // Creates 2 columns and 7 rows. Row 4 holds the comparisons and row 6 holds
            // contribution and turnover.
            controls_helper.set_grid_column_row(main_grid, 2, 7);

            main_grid.RowDefinitions[4].Height = is_all_share_index ? GridLength.Auto : new GridLength(0);
            if (is_all_share_index)
            {
                
                var rsp_v2 = await NewProtocol.DataCenter.RequestTrendV2(
					data.code.GetReleatedMarketSecurity(), "0", new QuoteField[] { QuoteFields.latest });
                // The intraday reply is parsed off the UI thread. The stale check must come after
                // this await, because set_data may have run again in the meantime.
                var trend_data = await Task.Run(() => new TrendReplyData(rsp_v2));
                if (!ReferenceEquals(cache, base_data)) return;

                DateTime start = data.start_timer, end = data.end_timer;
                double begin_value = double.NaN, end_value = double.NaN;
                if (trend_data.data != null)
                {
                    // Looks for points whose timestamps exactly equal the range start and end. If
                    // a timestamp matches more than one point, the last one wins. With no exact
                    // match, the value stays NaN and the cell shows "--".
                    foreach (var trend_data_item in trend_data.data)
                    {
                        if (trend_data_item.date_time.Equals(start) && trend_data_item.field_values.ContainsKey(QuoteFields.latest))
                        {
                            var val = trend_data_item.field_values[QuoteFields.latest];
                            begin_value = val.ValueAsDouble();
                        }

                        if (trend_data_item.date_time.Equals(end) && trend_data_item.field_values.ContainsKey(QuoteFields.latest))
                        {
                            var val = trend_data_item.field_values[QuoteFields.latest];
                            end_value = val.ValueAsDouble();
                        }
                    }
                }
                double ratio = double.NaN;
                if (!double.IsNaN(begin_value) && !double.IsNaN(end_value) && end_value > 0)
                {
                    // For example, a begin value of 3000 and an end value of 3030 give (30 / 3000)
                    // × 100 = 1.00%.
                    ratio = ((end_value - begin_value) / begin_value) * 100;
                }
                main_grid.Children.Add(CreatePanel("大盘对比:", double.IsNaN(ratio) ? "--" : (ratio.ToString("F2") + "%"), BrushKeys.DataFieldValue, 4, 0));

                
                var rsp_v2_dustry = await NewProtocol.DataCenter.RequestIndustryNameV2(new[] { data.code });
                if (!ReferenceEquals(cache, base_data)) return;
                var industy_info = rsp_v2_dustry.AsString();

                // The industry reply is comma-separated text with newlines removed. Field 2 is
                // read as the industry code.
                var vec = industy_info.Replace("\n", "").Split(',');
                if (vec.Length > 2)
                {
                    Security code = Security.FromString(vec[0]);
                    var industry_code = Security.FromString(vec[2]);
                    // A null or bad industry code shows "--" without requesting any further data.
                    if (Security.IsNullOrBad(industry_code))
                    {
                        main_grid.Children.Add(CreatePanel("行业对比:", "--", BrushKeys.DataFieldValue, 4, 1));
                    }
                    else
                    {
                        var rsp_v2_dustry_my = await NewProtocol.DataCenter.RequestTrendV2(industry_code, "0", new QuoteField[] { QuoteFields.latest });
                        var trend_data_my = await Task.Run(() => new TrendReplyData(rsp_v2_dustry_my));
                        if (!ReferenceEquals(cache, base_data)) return;

                        // Uses the same exact-timestamp matching as the market comparison above,
                        // applied to the industry intraday series.
                        DateTime start_my = data.start_timer, end_my = data.end_timer;
                        double begin_value_my = double.NaN, end_value_dustys = double.NaN;
                        foreach (var trend_data_item in trend_data_my.data)
                        {
                            if (trend_data_item.date_time.Equals(start_my) && trend_data_item.field_values.ContainsKey(QuoteFields.latest))
                            {
                                var val = trend_data_item.field_values[QuoteFields.latest];
                                begin_value_my = val.ValueAsDouble();
                            }

                            if (trend_data_item.date_time.Equals(end_my) && trend_data_item.field_values.ContainsKey(QuoteFields.latest))
                            {
                                var val = trend_data_item.field_values[QuoteFields.latest];
                                end_value_dustys = val.ValueAsDouble();
                            }
                        }
                        double ratio_dustys = double.NaN;
                        if (!double.IsNaN(begin_value_my) && !double.IsNaN(end_value_dustys) && end_value_dustys > 0)
                        {
                            ratio_dustys = ((end_value_dustys - begin_value_my) / begin_value_my) * 100;
                        }
                        main_grid.Children.Add(CreatePanel("行业对比:", double.IsNaN(ratio_dustys) ? "--" : (ratio_dustys.ToString("F2") + "%"), BrushKeys.DataFieldValue, 4, 1));
                    }
                }
                else
                {
                    main_grid.Children.Add(CreatePanel("行业对比:", "--", BrushKeys.DataFieldValue, 4, 1));
                }
                // Both range boundaries are converted through the one-minute time form into long
                // values for the contribution request. If parsing fails, the value is 0.
                long.TryParse(get_end_time_by_period(data.start_timer, Periods.one_min), out var end_timer_long);
                long.TryParse(get_end_time_by_period(data.end_timer, Periods.one_min), out var start_timer_long);
                // The contribution field depends on the related market. The cyb and small-board
                // markets have their own fields, and any other market uses the general field.
                var contribution_field = QuoteFields.contribution;
                var share_code = data.code.GetReleatedMarketSecurity();
                if (share_code.Equals(releated_securites.sz_cyb_market))
                {
                    contribution_field = QuoteFields.cyb_contribution;
                }
                else if (share_code.Equals(releated_securites.sz_small_market))
                {
                    contribution_field = QuoteFields.zxb_contribution;
                }
                var rsp_v2_client = await NewProtocol.DataCenter.RequestContributionV2(data.code.GetReleatedMarketSecurity(), (int)(ushort)QuoteFields.cyb_contribution.FieldID, "A", 0, 0, end_timer_long, start_timer_long,  new QuoteField[]
                {
                    contribution_field,
                    QuoteFields.rise_percentage,
                    QuoteFields.security_name,
                    QuoteFields.transaction_volume,
                    QuoteFields.industry,
                });
                if (!ReferenceEquals(cache, base_data)) return;
                var rev_v2_client = rsp_v2_client;
                // A bad reply still fills (6,0) with "--".
                if (rev_v2_client.IsBad)
                {
                    main_grid.Children.Add(CreatePanel("贡献度:", "--", BrushKeys.DataFieldValue, 6, 0));
                }
                else
                {
                    var con_v2_data = new ContributionReplyData(rev_v2_client);
                    // Scans for the row whose full_code text equals this stock's code and stops at
                    // the first match. If no row matches, no contribution value cell is added.
                    foreach (var item in con_v2_data.data)
                    {
                        if (item.ContainsKey(QuoteFields.full_code))
                        {
                            var cur_code = item[QuoteFields.full_code].ValueAsString();
                            if (cur_code == data.code.ToString())
                            {
                                if (item.ContainsKey(contribution_field))
                                {
                                    var out_value = item[contribution_field].ValueAsDouble();
                                    main_grid.Children.Add(CreatePanel("贡献度:", double.IsNaN(out_value) ? "--" : out_value.ToString("F2"), BrushKeys.DataFieldValue, 6, 0));
                                }
                                else
                                {
                                    main_grid.Children.Add(CreatePanel("贡献度:", "--", BrushKeys.DataFieldValue, 6, 0));
                                }
                                break;
                            }
                        }
                    }
                }
            }

            // Awaited so the turnover cell is added before the title and static cells. The check
            // afterwards stops the rest when the data has changed.
            await DoStockTrendOutstandingSharesData(data.code, is_all_share_index);
            if (!ReferenceEquals(cache, base_data)) return;
            bar.title_label.Content = data.name + "  " + data.code.Code.ToString() + "  个股分时区间统计";
            // The futures caption applies only to the markets listed here, and Shanghai gold gets
            // the spot caption.
            if (data.code.Market.IsOneOf(Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.ForeignFutures))
            {
                bar.title_label.Content = data.name + "  " + data.code.Code.ToString() + "  期指分时区间统计";
            }else if(data.code.Market.IsOneOf(Markets.ShangHaiGold))
            {
                bar.title_label.Content = data.name + "  " + data.code.Code.ToString() + "  现货分时区间统计";
            }
            int decimal_count = Security.IsNullOrBad(data.code) ? 2 : (int)collection_profile.GetCodeDecimal(data.code);
            var decimal_format = "F" + decimal_count;
            var share_count_per_unit = Security.IsNullOrBad(data.code) ? 100 : data.code.Market.Info.ShareCountPerUnit;
            // Intraday values are guarded against NaN and show "--" in that case.
            main_grid.Children.Add(CreatePanel("起始价:", double.IsNaN(data.start_price) ? "--" : (data.start_price).ToString(decimal_format), BrushKeys.C2, 0, 0));
            main_grid.Children.Add(CreatePanel("终止价:", double.IsNaN(data.end_price) ? "--" : (data.end_price).ToString(decimal_format), BrushKeys.C2, 0, 1));
            main_grid.Children.Add(CreatePanel("最高:", double.IsNaN(data.hight) ? "--" : (data.hight).ToString(decimal_format), (data.hight).Equals(data.start_price) ? BrushKeys.C2 : BrushKeys.DataRise, 1, 0));
            main_grid.Children.Add(CreatePanel("最低:", double.IsNaN(data.low) ? "--" : (data.low).ToString(decimal_format), (data.low).Equals(data.start_price) ? BrushKeys.C2 : BrushKeys.DataFall, 1, 1));
            main_grid.Children.Add(CreatePanel("均价:", double.IsNaN(data.average) ? "--" : data.average.ToString(decimal_format), FieldColorKeyCoverter.get_compare_base_brush(Math.Round(data.average, decimal_count), Math.Round(data.start_price, decimal_count)), 2, 0));
            main_grid.Children.Add(CreatePanel("涨跌值:", double.IsNaN(data.rise_amount) ? "--" : ((data.rise_amount > 0 ? "+" : "") + data.rise_amount.ToString(decimal_format)), FieldColorKeyCoverter.get_compare_base_brush((data.rise_amount), 0), 2, 1));
            main_grid.Children.Add(CreatePanel("涨跌幅:", double.IsNaN(data.rise_amount) ? "--" : ((data.rise_amount > 0 ? "+" : "") + data.rise_percentage.ToString("F2") + "%"), FieldColorKeyCoverter.get_compare_base_brush(data.rise_percentage, 0), 3, 0));
            main_grid.Children.Add(CreatePanel("振幅:", double.IsNaN(data.amplitude) ? "--" : data.amplitude.ToString("F2") + "%", BrushKeys.DataFieldValue, 3, 1));
            main_grid.Children.Add(CreatePanel("总手:", double.IsNaN(data.volume) ? "--" : FieldTextConverter.get_volume(data.volume, share_count_per_unit), BrushKeys.DataFieldValue, 5, 0));
            main_grid.Children.Add(CreatePanel("金额:", double.IsNaN(data.money) ? "--" : FieldTextConverter.get_volume(data.money, 1), BrushKeys.DataFieldValue, 5, 1));
            // For A-shares a blank-valued contribution label is also added at (6,0). This puts a
            // label in that slot even when no contribution value cell was added.
            if (is_all_share_index)
            {
                main_grid.Children.Add(CreatePanel("贡献度:", @"  ", BrushKeys.DataFieldValue, 6, 0));
            }
        }

        /// <summary>
        /// Creates one 142-wide cell with a 65-wide right-aligned name label and a value label
        /// docked right. Because LastChildFill is false, the value stays at the right edge instead
        /// of stretching. The caller must add the returned panel to main_grid, since only the row
        /// and column attached properties are set here.
        /// </summary>
        DockPanel CreatePanel(string name, string value, string brush_key, int row, int column)
        {
            DockPanel pane = new DockPanel()
            {
                Width = 142,
                LastChildFill = false,
            };
            UIElementCollection panel_children = pane.Children;
            Label name_label = new Label()
            {
                Width = 65,
                Content = name,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                FontSize = Theme.Fonts.Normal,
            };
            panel_children.Add(name_label);

            // The text sits in a TextBlock inside the Label, and the foreground comes from the
            // given brush key, so each value can have its own colour.
            var value_label = new Label()
            {
                Content = new TextBlock()
                {
                    Text = value,
                },
                VerticalContentAlignment = VerticalAlignment.Center,
            }.SetForegroundKey(brush_key);

            // Values use the smaller theme font, while names use the normal size.
            value_label.FontSize = Theme.Fonts.Smaller;
            DockPanel.SetDock(value_label, Dock.Right);
            pane.Children.Add(value_label);
            Grid.SetColumn(pane, column);
            Grid.SetRow(pane, row);
            return pane;
        }
    }
}
