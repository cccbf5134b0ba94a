/*
 * Hosts one chart in a module widget and hands most work to a single series pack chosen by name.
 * CreateDefaultLayout builds the Chart. set_series_pack then picks and configures the pack. The
 * security setter passes the chosen security to the pack and sets the time-axis type from its
 * market. Data-feed, market, zoom and summary calls go straight to the current pack, so the chart
 * and the pack must exist before any of them are used, and zoom requests take effect only when the
 * pack belongs to the main family.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;
using Weldalio.Core;

namespace Module.Charting
{
    public partial class ChartWidget : Widget, ISecuritySettable, IZoomable, i_summaryable, i_zoominable, I_DrawLineable
    {
        public bool is_summary_reporter; 
        /// <summary>
        /// Every other member here dereferences this, so CreateDefaultLayout must have run before
        /// any of them is called.
        /// </summary>
        public Chart core_chart;
        /// <summary>
        /// Backing field of series_pack; assigning through the property also keeps the top bar
        /// title in step.
        /// </summary>
        public SecuritySeriesPack _series_pack;
        /// <summary>
        /// Starts at Security.bad_value, so the first real security passes the equality check in
        /// the setter.
        /// </summary>
        private Security _security = Security.bad_value;

        public ChartWidget(ViewableModule parent_module) : base(parent_module)
        {
            // A null focus visual style stops WPF drawing its dashed focus rectangle around the
            // widget when it takes keyboard focus.
            this.FocusVisualStyle = null;
        }

        /// <summary>
        /// Chooses the pack by its string name, wires chart-level hooks that only some packs need,
        /// and finally stamps the family on the chosen pack. Most packs receive the group
        /// arguments; BigTradePack, OffshoreFundsPack, StrengthPack and InvestPack take only the
        /// widget, and money_effect_pack makes its own group.
        /// </summary>
        public void set_series_pack(string series_pack_name, chart_family family, bool is_main_series_in_group = false,
            int group_manager_id = -1, BasicChartType type = BasicChartType.index)
        {
            // Clipping is set here before the switch because the TradeTrendAndMaPack case turns it
            // back off, and that later value must win.
            core_chart.canvas.ClipToBounds = true;
            // type is also checked below to decide whether the trend pack registers the
            // multi-trend behaviour.
            core_chart._BasicChartType = type;

            //弹幕的处理
            if (core_chart.danmaku_canvas != null)
            {
                // Whenever the chart becomes visible, the shared danmaku instance is pointed at
                // this chart's canvas, every danmaku view gets this widget's security, and the old
                // canvas children are cleared. This handler is attached only when the chart has a
                // danmaku canvas.
                core_chart.IsVisibleChanged += (sender, e) =>
                {
                    if ((bool)e.NewValue)
                    {
                        DanmakuInstance.instance.cur_danmaku_canvas = core_chart.danmaku_canvas;
                        DanmakuInstance.instance.target_element = core_chart.danmaku_canvas;
                        foreach (var pair in DanmakuInstance.instance.dic_wid_to_danmaku_view)
                        {
                            pair.Value.security = this.security;
                        }
                        DanmakuInstance.instance.clear_all_canvas_child();
                    }
                };
            }

            switch (series_pack_name)
            {
                case "TrendAndMaPack":
                    series_pack = new TrendAndMaPack(this, is_main_series_in_group, group_manager_id);
                    // On each chart callback the trend pack is flagged to reload its
                    // unusual-change data and to treat the pack as freshly loaded, then
                    // update_replied runs.
                    core_chart.call_back_func += args =>
                    {
                        (series_pack as TrendAndMaPack).is_first_reload_unusual_changes = true;
                        (series_pack as TrendAndMaPack).is_first_load_cur_pack = true;
                        (series_pack as TrendAndMaPack).update_replied();
                    };
                    // Multi-period charts skip RegisteredMulityTrend; every other chart type
                    // registers it.
                    if (type != BasicChartType.mulit_period)
                    {
                        core_chart.RegisteredMulityTrend();
                    }
                    break;

                case "VolumePack":
                    series_pack = new VolumePack(this, is_main_series_in_group, group_manager_id);
                    break;

                case "YestodayVolumePack":
                    series_pack = new YestodayVolumePack(this, is_main_series_in_group, group_manager_id);
                    break;

                case "BeatPack":
                    series_pack = new BeatPack(this, is_main_series_in_group, group_manager_id);
                    break;

                case "BigTradePack":
                    series_pack = new BigTradePack(this);
                    // A transparent canvas background lets whatever is behind the chart show
                    // through for this pack.
                    core_chart.canvas.SetBackgroundKey("Brush.Transparent");
                    break;

                case "MacdPack":
                    series_pack = new MacdPack(this, is_main_series_in_group, group_manager_id);
                    break;

                case "KdjPack":
                    series_pack = new KdjPack(this, is_main_series_in_group, group_manager_id);
                    break;

                case "PositionPack":
                    series_pack = new PositionPack(this, is_main_series_in_group, group_manager_id);
                    break;

                case "RsiPack":
                    series_pack = new RsiPack(this, is_main_series_in_group, group_manager_id);
                    break;

                case "CandlePack":
                    series_pack = new CandlePack(this, is_main_series_in_group, group_manager_id);
                    break;

                case "candle_volume_pack":
                    series_pack = new candle_volume_pack(this, is_main_series_in_group, group_manager_id);
                    break;
                case "candle_amount_pack":
                    series_pack = new candle_amount_pack(this, is_main_series_in_group, group_manager_id);
                    break;

                case "CandleOBV_Pack":
                    series_pack = new CandleOBV_Pack(this, is_main_series_in_group, group_manager_id);
                    break;
                case "CandleCapitalWarehousePack":
                    series_pack = new CandleCapitalWarehousePack(this, is_main_series_in_group, group_manager_id);
                    break;
                case "CandleFundBarginHuntingPack":
                    series_pack = new CandleFundBarginHuntingPack(this, is_main_series_in_group, group_manager_id);
                    break;

                case "CandleMacdPack":
                    series_pack = new CandleMacdPack(this, is_main_series_in_group, group_manager_id);
                    break;
                case "CandleRZRQPack":
                    // RZRQ and Function both use CandleFormulaPack and differ only in the formula
                    // key and the title text passed in.
                    series_pack = new CandleFormulaPack(this, "RZRQ", "融资融券", is_main_series_in_group,
                        group_manager_id);
                    break;
                case "CandleFunctionPack":
                    series_pack = new CandleFormulaPack(this, "Function", "公式编辑", is_main_series_in_group,
                        group_manager_id);
                    break;
                case "CandleKdjPack":
                    series_pack = new CandleKdjPack(this, is_main_series_in_group, group_manager_id);
                    break;
                case "CandleRsiPack":
                    series_pack = new CandleRsiPack(this, is_main_series_in_group, group_manager_id);
                    break;
                case "CandleBiasPack":
                    series_pack = new CandleBiasPack(this, is_main_series_in_group, group_manager_id);
                    break;
                case "CandleExpmaPack":
                    series_pack = new CandleExpmaPack(this, is_main_series_in_group, group_manager_id);
                    break;
                case "CandleMainPack":
                    series_pack = new CandleMainPack(this, is_main_series_in_group, group_manager_id);
                    break;
                case "CandleWrPack":
                    series_pack = new CandleWrPack(this, is_main_series_in_group, group_manager_id);
                    break;
                case "CandleAsiPack":
                    series_pack = new CandleAsiPack(this, is_main_series_in_group, group_manager_id);
                    break;
                case "CandleVrPack":
                    series_pack = new CandleVrPack(this, is_main_series_in_group, group_manager_id);
                    break;
                case "CandleCciPack":
                    series_pack = new CandleCciPack(this, is_main_series_in_group, group_manager_id);
                    break;
                case "CandleEnePack":
                    series_pack = new CandleEnePack(this, is_main_series_in_group, group_manager_id);
                    break;
                case "CandleDkxPack":
                    series_pack = new CandleDkxPack(this, is_main_series_in_group, group_manager_id);
                    break;
                case "CandleDmiPack":
                    series_pack = new CandleDmiPack(this, is_main_series_in_group, group_manager_id);
                    break;

                case "CandlePositionPack":
                    series_pack = new CandlePositionPack(this, is_main_series_in_group, group_manager_id);
                    break;
                case "CandleLgtPositionPack":
                    series_pack = new CandleLgtPositionPack(this, is_main_series_in_group, group_manager_id);
                    break;
                case "CandleLgtMoneyPack":
                    series_pack = new CandleLgtMoneyPack(this, is_main_series_in_group, group_manager_id);
                    break;

                case "TradeTrendAndMaPack":
                    core_chart.canvas.ClipToBounds = false; //让十字光标能在 canvas 之外
                    series_pack = new TradeTrendAndMaPack(this, is_main_series_in_group, group_manager_id);
                    // Unlike the TrendAndMaPack case, this registers without checking the chart
                    // type.
                    core_chart.RegisteredMulityTrend();
                    break;

                case "TradeVolumePack":
                    series_pack = new TradeVolumePack(this, is_main_series_in_group, group_manager_id);
                    break;

                case "money_effect_pack":
                {
                    // A fresh group id is fetched and the pack is made the group's main series, so
                    // the caller's group arguments are not used here.
                    var managerId = ChartGroupManager.get_instance().get_new_group_id();

                    // Two y divisions and four x divisions for axis labels and grid lines, with
                    // the info mine bar turned off.
                    var trendPack = new TrendAndMaPack(this, true, managerId)
                    {
                        is_need_info_mine_bar = false,
                        axes_y_ratios = 2,
                        grid_lines_y_ratios = 2,
                        
                        axes_x_ratios =4,
                        grid_lines_x_ratios = 4,
                    };
                    
                    series_pack = trendPack
                        ;
                }
                    break;
                
                case "offshore_funds_pack":
                    // Four divisions on each axis, for both the axis labels and the grid lines.
                    var offshore_funds_pack = new OffshoreFundsPack(this)
                        { 
                            axes_y_ratios = 4,
                            grid_lines_y_ratios = 4,
                        
                            axes_x_ratios =4,
                            grid_lines_x_ratios = 4,
                        };
                    
                    series_pack = offshore_funds_pack ;
                    break;
                
                case "StrengthPack":
                    var strength_pack = new StrengthPack(this)
                    { 
                        axes_y_ratios = 4,
                        grid_lines_y_ratios = 4,
                        
                        axes_x_ratios =4,
                        grid_lines_x_ratios = 4,
                    };
                    
                    series_pack = strength_pack ;
                    break;
                
                
                case "InvestPack":
                    // Created with its default settings and no extra configuration.
                    var invest = new InvestPack(this)
                    {
                    
                    };
                    
                    series_pack = invest ;
                    break;
                default:
                    break;
            }

            //必须放在最后判断，用作兜底
            series_pack.family = family;
        }

        /// <summary>
        /// Hands the grid mask straight to the canvas; core_chart must already exist.
        /// </summary>
        public void set_mask(chart_grid_mask chart_Grid_Mask)
        {
            core_chart.canvas.mask = chart_Grid_Mask;
        }

        /// <summary>
        /// Setting a new security updates the danmaku views, the pack and the x-axis; assigning the
        /// current value again returns at once and does nothing.
        /// </summary>
        public Security security
        {
            set
            {
                if (_security == value)
                { 
                    return;
                }
                _security = value;
                // 判断是否是行情页的走势图序列
                if (series_pack is TrendAndMaPack &&  (series_pack as TrendAndMaPack).is_in_quotation_page) // 判断是否行情页
                {
                    // Only views whose key element is visible receive the new security; hidden
                    // ones keep their previous value.
                    foreach (var pair in DanmakuInstance.instance.dic_wid_to_danmaku_view)
                    {
                        if (pair.Key.IsVisible) pair.Value.security = this.security;
                    }
                }
                // series_pack is dereferenced here, so a pack must be set before the first
                // security is assigned.
                series_pack.security = _security;

                var axis_x = core_chart.canvas.axis_x;
                // Without an x-axis the setter stops here, which leaves both the axis type and the
                // isSHfundBond flag unchanged.
                if (axis_x == null) return;
                // The branches are tested in order and the first match wins. For example, a
                // precious-metal market that also reports IsSpot gets the spot axis rather than
                // forex. A market that matches none of them falls back to the China stock trading
                // axis.
                if (value.market.IsOneOfHongkong)
                {
                    axis_x.AxisType = datetime_axis_type.hongkong_trading;
                }
                else if (value.market.IsOneOfUsa)
                {
                    axis_x.AxisType = datetime_axis_type.us_trading;
                }
                else if (value.market.IsOneOfForeign || value.market == Markets.ForeignFutures)
                {
                    axis_x.AxisType = datetime_axis_type.forex_trading;
                }
                else if (value.market == Markets.DaLianFutures || value.market == Markets.ShangHaiFutures 
                    || value.market == Markets.ZhengZhouFutures)
                {
                    axis_x.AxisType = datetime_axis_type.futures;
                }
                else if (value.market.IsSpot)
                {
                    axis_x.AxisType = datetime_axis_type.spot;
                }
                else if (value.market == Markets.PreciousMetal || value.market == Markets.LondonIce)
                {
                    axis_x.AxisType = datetime_axis_type.forex_trading; //按外汇市场
                }
                else
                {
                    axis_x.AxisType = datetime_axis_type.cn_stock_trading;
                }

                // The flag is set to true for these markets and cleared for any other.
                if (value.market.IsOneOf(
                        Markets.ShanghaiStockA,
                        Markets.ShanghaiStockB,
                        Markets.ShenzhenStockA,
                        Markets.ShenzhenStockB,
                        Markets.ShenzhenFund,
                        Markets.ShanghaiFund,
                        Markets.ShenzhenBond,
                        Markets.ShanghaiBond,
                        Markets.ShanghaiRisk
                        ))
                {
                    axis_x.isSHfundBond = true;
                }
                else
                {
                    axis_x.isSHfundBond = false;
                }
            }

            get { return _security; }
        }

        /// <summary>
        /// The setter also shows the pack's name in the chart's top bar, so core_chart must exist
        /// before a pack is assigned.
        /// </summary>
        public SecuritySeriesPack series_pack
        {
            get { return _series_pack; }
            set 
            {
                _series_pack = value;
                core_chart.top_bar.Content = _series_pack.pack_name;
            }
        }

        // 开始接收推送
        public override void StartDataFeed()
        {
            // Starting and stopping are forwarded to the current pack; the widget does nothing
            // else at this level.
            series_pack.StartDataFeed();
        }

        // 停止接收推送
        public override void StopDataFeed()
        {
            series_pack.StopDataFeed();
        }

        public override void MarketChanged(string market)
        {
            // Market changes are forwarded unchanged to the pack.
            series_pack.MarketChanged(market);
        }

        public void zoom_in(bool menu_is_show_cross_line, string sel_date)
        {
            if (series_pack.family != chart_family.main) return; // 只有主图系列族处理zoom_in事件
            (series_pack as IZoomable)?.zoom_in(menu_is_show_cross_line, sel_date);
        }

        public void zoom_out(bool menu_is_show_cross_line, string sel_date)
        {
            if (series_pack.family != chart_family.main) return; // 只有主图系列族处理zoom_out事件
            (series_pack as IZoomable)?.zoom_out(menu_is_show_cross_line, sel_date);
        }

        public void zoom_reset()
        {
            if (series_pack.family != chart_family.main) return; // 只有主图系列族处理zoom_reset事件
            (series_pack as IZoomable)?.zoom_reset();
        }

        /// <summary>
        /// Rectangle zoom uses i_zoominable instead of IZoomable but keeps the same main-family
        /// gate.
        /// </summary>
        public void zoom_in(Rect rect)
        {
            if (series_pack.family != chart_family.main) return;
            (series_pack as i_zoominable)?.zoom_in(rect);
        }

        public DateTime get_date_time(double mouse_x)
        {
            // Converts a horizontal mouse position into the pack's time value.
            return series_pack.get_date_time(mouse_x); 
        }

        // mouse_x 传入鼠标的点位置
        public List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            return series_pack.summary_from_position(mouse_x);
        }

        public List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time)
        {
            // Pairs the requested time with the pack's preceding time from get_date_time_before
            // and asks the pack for the summary of that pair.
            return series_pack.summary_from_position(date_time, series_pack.get_date_time_before(date_time));
        }

        /// <summary>
        /// Creates the Chart and makes it the layout's content; this is the only place core_chart
        /// is assigned.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout()
        {
            WidgetLayout layout = new WidgetLayout();
            core_chart = new Chart();
            layout.Content = core_chart;
            return layout;
        }
    } // end of class
}
