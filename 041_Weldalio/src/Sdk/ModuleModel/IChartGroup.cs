using System.Collections.Generic;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A chart group widget as the chart grid makes it through the module host (WidgetKeys.ChartGroup)
    /// and sets it up as its trend, tick or candle view: the chart style and family, the indicator
    /// packs, the page it sits on, its security and period, and the double click that switches views.
    /// Only the members its callers use.
    /// </summary>
    public interface IChartGroup : IPeriodSettable, ISecuritySettable, IChartFamilySettable
    {
        string page_name { set; }
        ChartGroupType chart_style_type { set; }
        HashSet<string> indicatorKeys { set; }
        bool set_is_in_quotation { set; }
        bool is_show_bid_message { set; }
        bool show_unusual_button { set; }
        weldalio_function weldalio_func { set; }
        bool is_can_be_foucs { set; }
        bool is_quotation_chart_group { set; }
        bool is_show_danmaku_input_box { set; }
        bool foucs_return_to_chart_group { set; }
        bool menu_is_show_cross_line { set; }

        event WeldalioDoubleClickHandler WeldalioDoubleClick;
    }
}
