using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using QuotationBar = Weldalio.CompositeControl.QuotationBar;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The chart grid's fields that its partials use, with the first values of the older grid (051's
    /// Module.Charting.ChartGridWidget).
    /// </summary>
    public partial class ChartGridWidget
    {
        // the tab bar and the chart groups it shows: trend, candle and tick groups, and the widgets beside them
        readonly QuotationBar security_chart_tab_bar = new QuotationBar();
        List<QuotationBar> tab_list = new List<QuotationBar>();
        List<Widget> trend_list = new List<Widget>();
        List<Widget> candle_list = new List<Widget>();
        List<Widget> tick_list = new List<Widget>();
        List<Widget> right_list = new List<Widget>();
        Widget CandleChartGroup;
        Widget TickChartGroup;
        Grid main_grid = new Grid();
        public readonly NoHeaderTabControl LayoutTab = new NoHeaderTabControl();

        // the tabs the bar is built with
        WeldalioTag TrendTag;
        WeldalioTag CandleTag;
        WeldalioTag F10Tag;
        WeldalioTag DiagnosticTag;
        WeldalioTag AllPeriodTag;
        WeldalioTag MorePeriodTag;
        WeldalioTag MultiPeriodModeTag;
        Dictionary<Period, WeldalioTag> dic_period_to_tab_index = new Dictionary<Period, WeldalioTag>();
        bool bNeedResetTablist = true;
        bool IsCurrentPeriodTagSelected;
        bool is_changing_period;
        Period multiPeriod = Periods.trend;
        double last_all_width = -1;

        // the period picker under the more-periods tab
        readonly ComboBox MiniPeriodComboBox = new ComboBox()
        {
            Padding = new Thickness(7, 0, 0, 0),
            FontSize = 13,
            Height = 24
        };
        readonly Popup PeriodDropDownPopup = new Popup();

        // the multi-period page (its tab sits among the bar's tabs)
        MutilPeirodStock m_mutil_period_page;

        // the tool buttons
        readonly DrawLineButton _drawline_button = new DrawLineButton()
        {
            BorderThickness = new Thickness(0),
            Background = Brushes.Transparent,
            Padding = new Thickness(7, 0, 7, 0),
            FontSize = 13,
            VerticalContentAlignment = VerticalAlignment.Center
        };
        readonly ComboxButton _tool_button = new ComboxButton()
        {
            BorderThickness = new Thickness(0),
            Background = Brushes.Transparent,
            Name = "工具",
            Padding = new Thickness(7, 0, 0, 0),
            FontSize = 13,
            VerticalContentAlignment = VerticalAlignment.Center
        };
        public Button tool_button => _tool_button;
        public Label drawline_button => _drawline_button;
        Button btn_diy = new NomalBtn("")
        {
            Content = "自定义",
            Margin = new Thickness(0),
            HorizontalAlignment = HorizontalAlignment.Center
        };
        Button btn_ok = new Button()
        {
            Content = "应 用",
            Width = 62,
            Height = 24,
            BorderThickness = new Thickness(1),
            Margin = new Thickness(0, 4, 0, 4),
            HorizontalContentAlignment = HorizontalAlignment.Center
        };
        Separator menu_sep = new Separator();
        MenuItem averige_item = new MenuItem();
        MenuItem btn_unusualbigtrade = new MenuItem();
        MenuItem btn_makertpush = new MenuItem();
        ContextMenu selected_menu;
        Border focus_border = new Border()
        {
            BorderThickness = new Thickness(1),
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch
        };

        // the securities the grid steps through and the one shown
        Security _security;
        ICollection<Security> _securities;
        List<Security> chart_securities = new List<Security>();
        int CurrentSecurityIndex;
        int _currentSelectedIndex;
        int focus_index;

        // the indicators each chart keeps, the drawing canvases and their range statistics
        HashSet<string> _TrendIndicator;
        HashSet<string> _CandleIndicator;
        HashSet<string> _TickIndicator;
        public DrawingCanvas _trend_drawing_canvas;
        public DrawingCanvas _candle_drawing_canvas;
        RangeStatisticWidget _trend_statistic;
        RangeStatisticWidget _candle_statistic;
        Rect selected_rect = Rect.Empty;
        bool multi_trend_show_cross_line;
        bool multi_candle_show_cross_line;

        // the 500-level order window and the grid's own settings
        WeldalioWindow FiveHundredWindow;
        Widget FiveHundred_Widget;
        string _chart_grid_name = string.Empty;
        bool _ShowRightModule;
        bool _IsBriefVersion;
        bool _ShowWaterFallEffect;
        bool is_first_init = true;
        bool is_added_grid_to_layout;

        /// <summary>
        /// The statistic windows' handlers (attached once per window): a range-statistic box removed from the
        /// trend canvas (OnTrendStatisticTool) or the candle canvas (OnCandleStatisticTool, and OnStoredCandleStatisticTool for the range restored from its stored start and
        /// end) removes that chart's statistic too, as the older grid's handlers do.
        /// </summary>
        void OnTrendStatisticTool(ToolType type, graphic_behavior behavior)
        {
            if (type == ToolType.interval_statistics && behavior == graphic_behavior.remove)
                (trend_list[0] as IStatisticConfigurable)?.remove_statistic();
        }

        void OnCandleStatisticTool(ToolType type, graphic_behavior behavior)
        {
            if (type == ToolType.interval_statistics && behavior == graphic_behavior.remove)
                (candle_list[0] as IStatisticConfigurable)?.remove_statistic();
        }

        void OnStoredCandleStatisticTool(ToolType type, graphic_behavior behavior) => OnCandleStatisticTool(type, behavior);
    }
}
