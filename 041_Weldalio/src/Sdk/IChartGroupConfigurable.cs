using System;
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The settings of a chart group (trend, tick or candle chart with its indicator bars) that pages,
    /// chart grids and menus change on a chart group widget they hold as a plain Widget: what the chart
    /// shows (cross line, tags, deputy bar, gap, event marks), its indicators and how it reacts
    /// (focus, double click, size changes). Only the members its callers use.
    /// </summary>
    public interface IChartGroupConfigurable
    {
        string CurrentAttachedViceIndicator { get; set; }
        bool IsEnableDoubleClick { set; }
        List<KeyValuePair<DateTime, double>> big_trade_series_data { set; }
        ChartGroupType chart_style_type { set; }
        bool foucs_return_to_chart_group { set; }
        object get_main_chart { get; }
        bool is_can_be_foucs { set; }
        bool is_candle_db_click { set; }
        bool is_have_cross_line { set; }
        bool is_mulity_trend { get; }
        bool is_quotation_chart_group { get; set; }
        bool is_show_bid_message { set; }
        string is_show_cap { get; set; }
        bool is_show_context_menu { set; }
        bool is_show_deputy_bar { set; }
        bool is_show_important_event { get; set; }
        bool is_show_limit_analysis { get; set; }
        bool is_show_limitlow_analysis { get; set; }
        bool is_show_rise_type { get; }
        bool is_show_simple_F10 { get; set; }
        bool is_sizechanged_request { set; }
        string main_index_name { get; set; }
        bool menu_is_show_cross_line { get; set; }
        bool menu_is_show_info_mine_bar { get; set; }
        bool menu_is_show_jihe { get; set; }
        bool menu_is_show_kcb { set; }
        bool menu_is_show_kxyd { get; set; }
        bool menu_is_show_ma_line { get; set; }
        string page_name { set; }
        string select_index_name { get; set; }
        string series_last_point_value { get; }
        uint set_grid_or_axes_cout { set; }
        bool set_is_in_quotation { set; }
        string show_rise_type { get; set; }
        bool show_tag { set; }
        bool show_unusual_button { set; }
        string y_axis_style { set; }

        /// <summary>Overlays another security's line on the main chart, by name.</summary>
        void add_over_lap(Security security, string name, bool reload = false);

        /// <summary>Refreshes the STAR-market after-hours auction state (also from its timer).</summary>
        void update_kcb_acution_state(bool is_from_timer);
    }
}
