/*
 * Builds a floating chart drawing toolbar and the helpers that drawing objects use to map between
 * chart pixels, times and prices. The constructor lays out three button groups (analysis, a
 * user-chosen set of three to eight drawing tools, utility tools) and a collapsible panel for
 * choosing that set; Loaded moves the captions into the host window's title bar and sizes it. Most
 * shared state lives in drawline_instance, whose _Widget points back at this control, and in
 * DrawingCanvas_instance. notify_reload cancels drawing when the chart changes and reloads
 * per-account XML drawings, and popups show analysis text and warn-line tips.
 */
using Weldalio.DataModel.Business;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml;
using Weldalio;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.Theming;

// The warn is the stock-warn controller's (WarnController): its condition types, states and
// bell notices, as GraphicsWarnLine names them.
using WarnData = Weldalio.Sdk.StockWarn.WarnData;
using WarnType = Weldalio.Sdk.Warn.WarnCondType;
using WarnStatus = Weldalio.Sdk.Warn.WarnStatus;
using AlertEventArgs = Weldalio.Sdk.StockWarn.AlertEventArgs;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Each constructed instance overwrites drawline_instance._Widget, so the most recently built
    /// toolbar is the one the rest of the program calls back into.
    /// </summary>
    public class drawline_Widget : Widget, IDrawlingConfigurable, ISecuritySettable
    {
        /// <summary>
        /// Always reports true; the setter discards any value written to it.
        /// </summary>
        public override bool isLogicSealMember { get => true; set { } }
        /// <summary>
        /// title_label_1 and title_label_2 sit over the analysis and drawing-tool groups in the
        /// window caption; their widths are set on Loaded and again on every expand or collapse so
        /// the captions stay over their groups.
        /// </summary>
        Label title_label_1 = new Label();
        Label title_label_2 = new Label();
        /// <summary>
        /// A Canvas rather than a Label so the caption text and the close button can be placed at
        /// fixed X offsets inside the right-hand section.
        /// </summary>
        Canvas title_label_3 = new Canvas();
        /// <summary>
        /// Group id handed to candle_instance.get_candle_info by the coordinate and save helpers;
        /// it stays -1 until notify_reload finds a ChartWidget ancestor for a non-trend period, and
        /// a trend period keeps whatever id was found before.
        /// </summary>
        public int candle_group_id = -1;
        DockPanel panel_total = new DockPanel();
        /// <summary>
        /// True while the category panel is open; the analysis and tool-bar click handlers return
        /// at once while it is set, and a drawing-tool click closes the panel before acting.
        /// </summary>
        bool _is_expand_bar = false;
        /// <summary>
        /// Top row grid with eight columns: separators at 0, 2, 5 and 7, analysis group at 1,
        /// drawing tools at 3, the expand arrow at 4 and the tool-bar group at 6.
        /// </summary>
        Grid grid = new Grid();
        /// <summary>
        /// Category panel shown under the top row only while expanded; its five columns are kept in
        /// step with the top row's section widths.
        /// </summary>
        Grid grid_expand = new Grid();
        TextBlock tb_expand = new TextBlock();
        /// <summary>
        /// Enumerated in insertion order by init_expand_lines_tools_icon, one row per entry; the
        /// key also selects which WrapPanel field is created, and the value is the ui-text key for
        /// the row label.
        /// </summary>
        Dictionary<string, string> _ExpandNameResourcePairs = new Dictionary<string, string>()
        {
            { "线条", "drawline_Widget.TypeLine" },
            { "图形", "drawline_Widget.TypeShape" },
            { "时空", "drawline_Widget.TypeTime" },
            { "标注", "drawline_Widget.TypeNote" },
        };

        /// <summary>
        /// Internal names (values of the list_all_* tables, such as chengya) of the tools chosen
        /// for the middle group, in the order they were chosen; display order comes from
        /// dic_all_index, and save_toolbar_info persists this list under ToolBarBtn2.
        /// </summary>
        List<string> list_toolbar_name = new List<string>();

        /// <summary>
        /// Analysis buttons; cleared and rebuilt each time the category panel closes.
        /// </summary>
        DockPanel panel_wencai_group = new DockPanel();
        /// <summary>
        /// Holds the chosen drawing-tool buttons followed by dashed placeholder slots.
        /// </summary>
        DockPanel panel_lines_group = new DockPanel();
        DockPanel panel_other_func_group = new DockPanel();
        /// <summary>
        /// Created on the first expand only; later expands reuse it and its category WrapPanels.
        /// </summary>
        DockPanel panel_expand_line_group;

        public ViewableModule _parent_module;

        /// <summary>
        /// Analysis buttons created by init_wencai_tools_icon; they are enabled only on the day
        /// period, set in load_cur_securtiy_and_period_draw_line and again on collapse.
        /// </summary>
        List<image_tool_button> wencai_btn_list = new List<image_tool_button>();
        /// <summary>
        /// Rebuilt by reload_panel_line_gouup; its Count is the bound checked by
        /// add_btn_to_zizhu_list (below 8) and del_btn_to_zizhu_list (above 3) and sets the middle
        /// section width.
        /// </summary>
        List<image_tool_button> btn_zizhu_list = new List<image_tool_button>();
        /// <summary>
        /// Every tool-bar button except the colour button, so the reset and selection loops never
        /// change the colour button's state.
        /// </summary>
        List<image_tool_button> btn_tool_bar_list = new List<image_tool_button>();
        /// <summary>
        /// Category WrapPanels, null until the first expand; expand_drawlint_tools reads their
        /// child counts to size the rows, which is only possible after init_expand_lines_tools_icon
        /// has built them.
        /// </summary>
        WrapPanel panel_expand_xiantiao;
        WrapPanel panel_expand_tuxing;
        WrapPanel panel_expand_shikong;
        WrapPanel panel_expand_biaozhu;
        /// <summary>
        /// The 连续画线 button, set by init_tool_bar_icon during CreateDefaultLayout;
        /// on_tool_bar_button_click and reset_tool_btn_state_with_lianxu read its ischeck and need
        /// it assigned first.
        /// </summary>
        public image_tool_button lianxu_btn;
        /// <summary>
        /// Current security behind the Security property; starts as BadSecurity.
        /// </summary>
        public Security _security = Security.BadSecurity;
        /// <summary>
        /// Tool types for which automatic drawing was already requested; the Security setter
        /// empties it whenever a different security is assigned.
        /// </summary>
        public HashSet<ToolType> list_auto_drawline_has_requested = new HashSet<ToolType>();
        /// <summary>
        /// Snapshot written at the end of each notify_reload call and compared on the next one to
        /// decide whether a drawing in progress must be cancelled.
        /// </summary>
        Period last_period = Periods.trend;
        Security last_security = Security.BadSecurity;
        /// <summary>
        /// -1 means no candle width has been recorded yet, so the first notify_reload call does not
        /// treat width or spacing as changed.
        /// </summary>
        double last_kline_width = -1;
        double last_kline_internal = -1;
        System.Windows.Controls.Primitives.Popup m_tip_popup;
        /// <summary>
        /// Its Tick closes m_tip_popup and stops itself; no interval is set here.
        /// </summary>
        DispatcherTimer m_tip_timer = new DispatcherTimer();
        System.Windows.Controls.Label tip_label = null;
        /// <summary>
        /// Arguments saved by show_tip_delay and replayed by tip_delay_timer when the mouse has not
        /// moved.
        /// </summary>
        string last_type = null;
        double[] last_list_price = null;
        bool last_show_btn_reset = false;
        bool last_auto_hide = true;
        /// <summary>
        /// Mouse position on the current DrawingCanvas when show_tip_delay was called;
        /// tip_delay_timer compares it for exact equality.
        /// </summary>
        Point last_position;

        /// <summary>
        /// Hit area passed to show_tip_delay; show_tip copies it into line_tip_rect when a popup
        /// opens.
        /// </summary>
        public Rect last_rect = new Rect(-1, -1, 0, 0);

        /// <summary>
        /// Created lazily by show_tip through init_line_popup.
        /// </summary>
        public System.Windows.Controls.Primitives.Popup line_tip_popup;
        /// <summary>
        /// Area, in DrawingCanvas coordinates, that keeps an auto-hiding tip open; X or Y equal to
        /// -1 marks that no tip is being tracked, and show_tip then rebuilds content instead of
        /// just reopening.
        /// </summary>
        public Rect line_tip_rect = new Rect(-1, -1, 0, 0);
        /// <summary>
        /// Popup content; show_tip swaps its children between a single price line and the title,
        /// tile row, explanation and optional reset panels.
        /// </summary>
        DockPanel line_tip_panel = new DockPanel();
        DockPanel panel_button = new DockPanel();
        DockPanel panel_title = new DockPanel();
        DockPanel panel_text = new DockPanel();
        DockPanel panel_reset = new DockPanel();
        public TextBlock text_title = new TextBlock();
        public TextBlock text_shuoming = new TextBlock();
        /// <summary>
        /// Golden-section tiles of the current tip, kept so a click on one can clear the yellow
        /// border on the rest.
        /// </summary>
        List<Border> list_border = new List<Border>();
        /// <summary>
        /// Polls every 500 ms while an auto-hiding tip is open.
        /// </summary>
        public DispatcherTimer line_tip_timer = new DispatcherTimer();
        /// <summary>
        /// Keeps a non-auto-hiding tip pinned for 1.5 s after show_tip opens it.
        /// </summary>
        public DispatcherTimer line_tip_timer_stays_open = new DispatcherTimer();
        public Dictionary<ToolType, bool> _line_type_to_is_first_add = new Dictionary<ToolType, bool>();
        /// <summary>
        /// Hover delay of 300 ms, restarted by every show_tip_delay call.
        /// </summary>
        public DispatcherTimer tip_delay_timer = new DispatcherTimer();
        /// <summary>
        /// Key is the button label and Name, value the image resource stem; two entries give the
        /// analysis group a width of 2 * 30 + 8 = 68.
        /// </summary>
        Dictionary<string, string> list_all_wencai_tools = new Dictionary<string, string>()
        {
            {"撑压分析", "chengya_anly"},
            {"黄金分析", "golden"},
        };

        /// <summary>
        /// Display name to internal name; the internal name is both the image resource stem and the
        /// value stored in list_toolbar_name. Feeds the 线条 row of the category panel.
        /// </summary>
        Dictionary<string, string> list_all_xiantiao = new Dictionary<string, string>()
        {
            {"直线", "chengya"},
            {"射线", "halfline"},

            {"线段", "xianduan"},
            {"箭头线段", "arrow"},

            { "水平线", "shuiping"},
            {"垂直线", "chuizhi"},
            {"平行线", "pingxing"},
            {"通道线", "channel"},
        };

        /// <summary>
        /// Entries for the 图形 row of the category panel.
        /// </summary>
        Dictionary<string, string> list_all_tuxing = new Dictionary<string, string>()
        {
            { "矩形", "rectangel"},
            {"圆", "circle"},
        };

        /// <summary>
        /// Entries for the 时空 row; its eleven entries wrap to two rows of seven in the category
        /// panel.
        /// </summary>
        Dictionary<string, string> list_all_shikong = new Dictionary<string, string>()
        {
            { "等周期线", "period"},
            { "斐波那契周期线", "fib_period"},
            { "黄金分割", "golden_line"},
            { "江恩角度线", "jiang_en"},
            { "三浪线", "3lang"},
            { "五浪线", "5lang"},
            { "八浪线", "8lang"},
            { "幅度尺", "amplitudeRuler"},
            { "时间尺", "timeRuler"},
            { "波浪尺", "waveRuler"},
            { "速阻线", "speed"},
        };

        /// <summary>
        /// Single entry for the 标注 row.
        /// </summary>
        Dictionary<string, string> list_all_biaozhu = new Dictionary<string, string>()
        {
            { "文本", "texticon"},
        };

        /// <summary>
        /// Five tool-bar entries, giving a section width of 5 * 30 + 8 = 158; 连续画线 and 画线节点自动吸附 act
        /// as sticky toggles that the selection resets leave checked.
        /// </summary>
        Dictionary<string, string> list_all_tool_bar = new Dictionary<string, string>()
        {
            { "删除", "eraser"},
            { "清屏", "delete" },
            { "画线颜色", "color" },

            { "连续画线", "lianxu"},
            { "画线节点自动吸附", "cixi"},
        };

        /// <summary>
        /// Internal name to display label. load_cur_uesr_toolbar_info keeps only saved names found
        /// here, and reload_panel_line_gouup uses the label as button Name, which
        /// on_tools_button_click then matches to pick a ToolType.
        /// </summary>
        Dictionary<string, string> dic_all_name = new Dictionary<string, string>()
        {
            { "chengya_anly", "撑压分析"},
            { "golden", "黄金分析"},

            { "chengya", "直线"},
            { "halfline", "射线"},

            { "xianduan", "线段"},
            { "arrow", "箭头线段"},

            { "shuiping", "水平线"},
            { "chuizhi", "垂直线"},
            { "pingxing", "平行线"},
            { "rectangel", "矩形"},
            { "circle", "圆"},

            {"period", "等周期线" },
            {"fib_period", "斐波那契周期线" },

            { "3lang", "三浪线"},
            { "5lang", "五浪线"},
            { "8lang", "八浪线"},

            { "golden_line", "黄金分割"},
            { "jiang_en", "江恩角度线"},

            { "amplitudeRuler", "幅度尺"},
            { "timeRuler", "时间尺"},
            { "waveRuler", "波浪尺"},
            { "speed", "速阻线"},
            { "channel", "通道线"},

            { "texticon", "文本" },
            { "eraser", "删除"},
            { "delete", "清屏" },
        };

        /// <summary>
        /// Sort key for the drawing-tool group: reload_panel_line_gouup orders buttons by these
        /// numbers, so speed (42) sits after texticon (41). Its insertion order also supplies the
        /// names used to top up a saved list shorter than three.
        /// </summary>
        Dictionary<string, int> dic_all_index = new Dictionary<string, int>()
        {
            {"chengya", 1},
            {"halfline", 2},

            {"xianduan", 3},
            {"arrow", 4},

            { "shuiping", 5},
            {"chuizhi", 6},
            {"pingxing", 7},
            { "rectangel", 21},
            {"circle", 22},
            {"channel", 23 },

            { "period", 31},
            {"golden_line", 32},
            {"jiang_en", 33},
            {"fib_period", 34 },

            { "3lang", 35},
            { "5lang", 36},
            { "8lang", 37},

            { "amplitudeRuler", 38},
            { "timeRuler", 39},
            { "waveRuler", 40},
            { "speed", 42},

            {"texticon", 41 },
        };

        /// <summary>
        /// Inverse of dic_all_index; every number there must appear here, or the matching tool
        /// drops out of the rebuilt group.
        /// </summary>
        Dictionary<int, string> dic_all_index_to_name = new Dictionary<int, string>()
        {
            {1, "chengya"},
            {2, "halfline"},

            {3, "xianduan"},
            {4, "arrow"},

            { 5, "shuiping"},
            {6, "chuizhi"},
            {7, "pingxing"},
            { 21, "rectangel"},
            {22, "circle" },
            {23, "channel" },

            { 31, "period" },
            {32, "golden_line"},
            {33, "jiang_en"},
            { 34, "fib_period" },

            { 35, "3lang"},
            { 36, "5lang"},
            { 37, "8lang"},

            { 38, "amplitudeRuler"},
            { 39, "timeRuler"},
            { 40, "waveRuler"},
            { 42, "speed"},

            {41, "texticon" },
        };

        /// <summary>
        /// Builds the layout at once but leaves caption work to Loaded; timers for the line tips
        /// are wired here, and the warn-line reload command is subscribed only when the WarnLine
        /// special config is on.
        /// </summary>
        public drawline_Widget(ViewableModule parent_module) : base(parent_module)
        {
            // Must run before Loaded, which writes grid.ColumnDefinitions[3]; it also creates
            // lianxu_btn and the analysis buttons.
            this.Child = CreateDefaultLayout();
            this.Background = System.Windows.Media.Brushes.Transparent;
            this._parent_module = parent_module;
            // Other members reach this widget back through the singleton, for example
            // get_y_open_price_from_point, change_shuoming_text and SetWarnPopPosition.
            drawline_instance.get_instance()._Widget = this;

            // The caption bar only exists once the toolbar is hosted in a WeldalioWindow. For that
            // reason the title layout, the widths and the first-run guide are all built on Loaded,
            // not in the constructor.
            Loaded += (sender, e) =>
            {
                // If the host is not a WeldalioWindow nothing in this handler runs, so captions,
                // widths and the guide tip are all skipped.
                if (Window.GetWindow(sender as DependencyObject) is WeldalioWindow module_window)
                {
                    DockPanel title_label_dockp = module_window.CaptionBar.dock_panel;
                    module_window.CaptionBar.BorderThickness = new System.Windows.Thickness(1, 1, 1, 0);
                    module_window.CaptionBar.SetBorderBrushKey(BrushKeys.L2);
                    module_window.Background = System.Windows.Media.Brushes.Transparent;

                    Button title_close = null;
                    // The stock close button is found before the caption panel is cleared so it
                    // can be moved into title_label_3 instead of being lost.
                    foreach (var item in title_label_dockp.Children)
                    {
                        if ((item is Button) && (item as Button).Name == "close_button")
                        {
                            title_close = item as Button;
                            WeldalioWindow.SetCanHitInTitle(title_close);
                        }
                    }
                    // Losing keyboard focus closes the category panel if it is open.
                    module_window.LostKeyboardFocus += (sender2, e2) =>
                    {
                        if (_is_expand_bar)
                            expand_drawlint_tools();
                    };
                    title_label_dockp.Children.Clear();
                    // Rebuilds btn_zizhu_list from the saved settings; it must come before
                    // middle_width is computed from that list's Count.
                    load_cur_uesr_toolbar_info();
                    // With the default seven tools: left 2 * 30 + 8 = 68, middle 7 * 30 + 4 = 214,
                    // right 158, total 68 + 214 + 158 + 14 = 454 and window width 458; the extra
                    // 14 is the expand-arrow column.
                    int left_width = list_all_wencai_tools.Count * 30 + 8;
                    int middle_width = btn_zizhu_list.Count * 30 + 4;
                    grid.ColumnDefinitions[3].Width = new GridLength(middle_width);

                    int right_width = list_all_tool_bar.Count * 30 + 8;

                    int total_widget_width = left_width + middle_width + right_width + 14; //tool_width
                    module_window.Width = total_widget_width + 4;
                    title_label_dockp.Height = 20;
                    module_window.CaptionBar.Height = 20;
                    title_label_dockp.LastChildFill = false;
                    title_label_1.Width = left_width;
                    // Covers the drawing-tool section plus the 14-px arrow column next to it.
                    title_label_2.Width = middle_width + 14;
                    title_label_3.Width = right_width;

                    title_label_1.SetBackgroundKey(BrushKeys.F2);
                    title_label_2.SetBackgroundKey(BrushKeys.F2);
                    title_label_3.SetBackgroundKey(BrushKeys.F2);

                    Border spearter1 = new Border();
                    Border spearter2 = new Border();
                    spearter1.Width = 1;
                    spearter1.Height = 20;

                    spearter2.Width = 1;
                    spearter2.Height = 20;
                    spearter1.SetBackgroundKey(BrushKeys.L2);
                    spearter2.SetBackgroundKey(BrushKeys.L2);

                    DockPanel.SetDock(title_label_1, Dock.Left);
                    DockPanel.SetDock(title_label_2, Dock.Left);
                    DockPanel.SetDock(title_label_3, Dock.Left);
                    DockPanel.SetDock(spearter1, Dock.Left);
                    DockPanel.SetDock(spearter2, Dock.Left);
                    title_label_dockp.Children.Add(title_label_1);
                    title_label_dockp.Children.Add(spearter1);
                    title_label_dockp.Children.Add(title_label_2);
                    title_label_dockp.Children.Add(spearter2);
                    title_label_dockp.Children.Add(title_label_3);

                    TextBlock title_label1 = new TextBlock();
                    title_label1.set_ui_text("drawline_Widget.IntelligentAnalysis");
                    title_label1.SetFontSizeKey(FontKeys.Smaller);
                    title_label1.SetForegroundKey(BrushKeys.C2);
                    title_label_1.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                    title_label_1.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                    title_label_1.Content = title_label1;

                    TextBlock title_label2 = new TextBlock();
                    title_label2.set_ui_text("drawline_Widget.SelfAnalysis");
                    title_label2.SetFontSizeKey(FontKeys.Smaller);
                    title_label2.SetForegroundKey(BrushKeys.C2);
                    title_label_2.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                    title_label_2.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                    title_label_2.Content = title_label2;

                    TextBlock title_label3 = new TextBlock();
                    title_label3.set_ui_text("drawline_Widget.Tool");
                    title_label3.SetFontSizeKey(FontKeys.Smaller);
                    title_label3.SetForegroundKey(BrushKeys.C2);
                    title_label3.VerticalAlignment = System.Windows.VerticalAlignment.Center;

                    DockPanel title_panel = new DockPanel();
                    title_panel.Height = title_label_dockp.Height;
                    title_panel.Children.Add(title_label3);

                    title_label_3.Children.Add(title_panel);
                    // Places the caption text near the middle of the right section: (158 - 24) / 2
                    // - 3 = 64 in integer arithmetic.
                    Canvas.SetLeft(title_panel, (double)((right_width - 24) / 2 - 3));
                    Canvas.SetTop(title_panel, 0);

                    if (title_close != null)
                    {
                        title_label_3.Children.Add(title_close);
                        // Right aligned: 158 - 23 - 4 = 131 from the section's left edge.
                        Canvas.SetLeft(title_close, right_width - 23 - 4);
                        Canvas.SetTop(title_close, 2);
                        // Added handler: on close the cursor returns to default and every group is
                        // unchecked, with the tool set back to Pointer.
                        title_close.Click += (sender1, e1) =>
                        {
                            Cursor = HelperFunctions.DefaultCursor;
                            drawline_instance.get_instance().set_Cursor(HelperFunctions.DefaultCursor);
                            reset_tool_bar_state();
                        };
                    }
                    else
                    {
                        // Without a stock close button a 13 x 13 one is built; it hides the host
                        // window rather than closing it, so the same window can be shown again.
                        WeldalioIcon ss = new WeldalioIcon("DrawingGroup.Window.Close");
                        var top_right_button = new System.Windows.Controls.Button
                        {
                            Background = System.Windows.Media.Brushes.Transparent,
                            BorderThickness = ThickNessHelper.zero,
                            Content = ss,
                            Width = 13,
                            Height = 13,
                            Focusable = false,
                            Margin = new System.Windows.Thickness(0, 2, 3, 0)
                        };
                        WeldalioWindow.SetCanHitInTitle(top_right_button);
                        top_right_button.Click += (sender1, e1) =>
                        {
                            // Uses the Loaded handler's sender, the widget itself, to find its
                            // window.
                            if (Window.GetWindow(sender as DependencyObject) is WeldalioWindow title_bar_module_window)
                            {
                                title_bar_module_window.Hide();
                            }
                            drawline_instance.get_instance().set_tool_type(ToolType.Pointer);
                            this.Cursor = HelperFunctions.DefaultCursor;
                            drawline_instance.get_instance().set_Cursor(HelperFunctions.DefaultCursor);
                            return;
                        };

                        title_label_3.Children.Add(top_right_button);
                        Canvas.SetLeft(top_right_button, right_width - 13 - 4);
                        Canvas.SetTop(top_right_button, 2);
                    }
                    // The guide shows at most once per account: first_guide_tip in
                    // users\<account>\DrawLine_New\config.ini is set to 1 when it is shown. Any
                    // exception, such as a failed account lookup, skips the guide silently.
                    try
                    {
                        string account = NewProtocol.CurrentToken.Info.Account;
                        string drawline_path = AppDomain.CurrentDomain.BaseDirectory + "users" + "\\" + account + "\\DrawLine_New\\config.ini";
                        if (File.Exists(drawline_path))
                        {
                            // Defaults to 0 when the key is missing, so an existing file without
                            // the key still shows the guide.
                            string first_guide_tip = ini_file.GetPrivateProfileString("config", "first_guide_tip", "0", drawline_path);
                            if (first_guide_tip == "0")
                            {
                                show_first_guide_tip(panel_wencai_group);
                                WinApi.WritePrivateProfileString("config", "first_guide_tip", "1", drawline_path);
                            }
                        }
                        else
                        {
                            // The folder is created first because the profile write creates
                            // config.ini but not its directory; save_toolbar_info later writes
                            // only if this file exists.
                            string drawline_path_folder = AppDomain.CurrentDomain.BaseDirectory + "users" + "\\" + account + "\\DrawLine_New\\";
                            if (Directory.Exists(drawline_path_folder) == false)
                            {
                                Directory.CreateDirectory(drawline_path_folder);
                            }
                            WinApi.WritePrivateProfileString("config", "first_guide_tip", "1", drawline_path);
                            show_first_guide_tip(panel_wencai_group);
                        }
                    }
                    catch (Exception) { }
                }
            };

            m_tip_timer.Tick += (sender1, e1) =>
            {
                m_tip_popup.IsOpen = false;
                m_tip_timer.Stop();
            };

            line_tip_timer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            // Every 500 ms: once the mouse is outside both line_tip_rect and the popup's own
            // panel, the tip closes and the rect goes back to -1 so the next show_tip builds fresh
            // content.
            line_tip_timer.Tick += (sender1, e1) =>
            {
                // Does nothing while no tip is tracked.
                if (line_tip_rect.Left != -1 && line_tip_rect.Top != -1)
                {
                    var point = Mouse.GetPosition(drawline_instance.get_instance().get_cur_page_DrawingCanvas());
                    if (!line_tip_rect.Contains(point) && !line_tip_panel.IsMouseOver)
                    {
                        line_tip_popup.IsOpen = false;
                        line_tip_popup.StaysOpen = false;
                        line_tip_rect.X = -1;
                        line_tip_rect.Y = -1;
                        line_tip_timer.Stop();
                    }
                }
            };

            line_tip_timer_stays_open.Interval = new TimeSpan(0, 0, 0, 0, 1500);
            // After 1.5 s the pinned tip is released: StaysOpen goes back to false and tracking is
            // cleared, so an outside click can close it again.
            line_tip_timer_stays_open.Tick += (sender1, e1) =>
            {
                line_tip_timer_stays_open.Stop();

                line_tip_rect.X = -1;
                line_tip_rect.Y = -1;
                line_tip_popup.StaysOpen = false;
            };

            tip_delay_timer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            // Fires once per show_tip_delay call; the tip shows only if the cursor is at exactly
            // the recorded point, so any movement within the 300 ms cancels it.
            tip_delay_timer.Tick += (sender1, e1) =>
            {
                tip_delay_timer.Stop();
                var point = Mouse.GetPosition(drawline_instance.get_instance().get_cur_page_DrawingCanvas());
                if (last_position == point)
                {
                    show_tip(last_type, last_list_price, last_show_btn_reset, last_auto_hide);
                }
            };
            // NotifyReloadWarnLine is hooked to the console reload command only when warn lines
            // are enabled.
            if (Weldalio.Sdk.Helpers.GetSpecialConfig(Functions.WarnLine))
            {
                ConsoleCommands.notify_reloadwarnline_command.command_binding.Executed += NotifyReloadWarnLine;
            }
        }

        /// <summary>
        /// Builds the top row, a 1-px separator and the hidden category grid inside a UserControl,
        /// and creates the analysis and tool-bar buttons; the drawing-tool group stays empty until
        /// Loaded fills it.
        /// </summary>
        public UserControl CreateDefaultLayout()
        {
            UserControl layout_usercontrol = new UserControl();
            layout_usercontrol.SetDefaultFontConfig();

            panel_total.Children.Add(grid);
            grid.SetBackgroundKey(BrushKeys.F1);
            DockPanel.SetDock(grid, Dock.Top);

            Border b = new Border() { Height = 1 };
            b.SetBackgroundKey(BrushKeys.L2);
            panel_total.Children.Add(b);
            DockPanel.SetDock(b, Dock.Top);

            panel_total.Children.Add(grid_expand);
            DockPanel.SetDock(grid_expand, Dock.Bottom);
            grid_expand.Visibility = Visibility.Collapsed;

            // With LastChildFill off, the bottom-docked category grid keeps its own height instead
            // of filling the leftover space.
            panel_total.LastChildFill = false;
            panel_lines_group.LastChildFill = false;
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());

            grid.Height = 28;

            int left_width = list_all_wencai_tools.Count * 30 + 8;
            // 154 is a provisional width; Loaded replaces column 3 once the saved tool list is
            // known.
            int middle_width = 150 + 4;
            int right_width = list_all_tool_bar.Count * 30 + 8;

            panel_wencai_group.Margin = new System.Windows.Thickness(4, 0, 0, 0);
            panel_lines_group.Margin = new System.Windows.Thickness(4, 0, 0, 0);
            panel_other_func_group.Margin = new System.Windows.Thickness(4, 0, 0, 0);

            init_wencai_tools_icon(panel_wencai_group);
            // Creating the tool bar here sets lianxu_btn before any click handler can read it.
            init_tool_bar_icon(panel_other_func_group);

            Border spearter1 = new Border();
            Border spearter2 = new Border();
            Border spearter3 = new Border();
            Border spearter4 = new Border();

            spearter1.Width = 1;
            spearter1.Height = 28;

            spearter2.Width = 1;
            spearter2.Height = 28;

            spearter3.Width = 1;
            spearter3.Height = 28;

            spearter4.Width = 1;
            spearter4.Height = 28;

            spearter1.SetBackgroundKey(BrushKeys.L2);
            spearter2.SetBackgroundKey(BrushKeys.L2);
            spearter3.SetBackgroundKey(BrushKeys.L2);
            spearter4.SetBackgroundKey(BrushKeys.L2);

            grid.Children.Add(spearter1);
            grid.Children.Add(panel_wencai_group);
            grid.Children.Add(spearter2);
            grid.Children.Add(panel_lines_group);

            // Column 4 holds the expand arrow; a left click on it toggles the category panel.
            Label empty_lable = new Label();
            grid.Children.Add(empty_lable);

            grid.Children.Add(spearter3);
            grid.Children.Add(panel_other_func_group);
            grid.Children.Add(spearter4);

            Grid.SetColumn(spearter1, 0);
            Grid.SetColumn(panel_wencai_group, 1);
            Grid.SetColumn(spearter2, 2);
            Grid.SetColumn(panel_lines_group, 3);
            Grid.SetColumn(empty_lable, 4);
            Grid.SetColumn(spearter3, 5);
            Grid.SetColumn(panel_other_func_group, 6);
            Grid.SetColumn(spearter4, 7);

            grid.ColumnDefinitions[0].Width = new GridLength(1);
            grid.ColumnDefinitions[1].Width = new GridLength(left_width);
            grid.ColumnDefinitions[2].Width = new GridLength(1);
            grid.ColumnDefinitions[3].Width = new GridLength(middle_width);
            grid.ColumnDefinitions[4].Width = new GridLength(14);
            grid.ColumnDefinitions[5].Width = new GridLength(1);
            // 158 - 2 = 156 px for the tool-bar column.
            grid.ColumnDefinitions[6].Width = new GridLength(right_width - 2);
            grid.ColumnDefinitions[7].Width = new GridLength(1);

            layout_usercontrol.Content = panel_total;
            // Five columns mirroring the top row: analysis, 1-px line, drawing tools, 1-px line,
            // tool bar.
            grid_expand.ColumnDefinitions.Add(new ColumnDefinition());
            grid_expand.ColumnDefinitions.Add(new ColumnDefinition());
            grid_expand.ColumnDefinitions.Add(new ColumnDefinition());
            grid_expand.ColumnDefinitions.Add(new ColumnDefinition());
            grid_expand.ColumnDefinitions.Add(new ColumnDefinition());
            Border spearter5 = new Border();
            Border spearter6 = new Border();

            spearter5.Width = 1;
            // 1000 px tall so the separator spans any number of category rows.
            spearter5.Height = 1000;

            spearter6.Width = 1;
            spearter6.Height = 1000;

            spearter5.SetBackgroundKey(BrushKeys.L2);
            spearter6.SetBackgroundKey(BrushKeys.L2);

            grid_expand.Children.Add(spearter5);
            grid_expand.Children.Add(spearter6);

            Grid.SetColumn(spearter5, 1);
            Grid.SetColumn(spearter6, 3);

            grid_expand.ColumnDefinitions[0].Width = new GridLength(left_width);
            grid_expand.ColumnDefinitions[1].Width = new GridLength(1);
            grid_expand.ColumnDefinitions[2].Width = new GridLength(middle_width);
            grid_expand.ColumnDefinitions[3].Width = new GridLength(1);
            grid_expand.ColumnDefinitions[4].Width = new GridLength(right_width - 2);

            // ▼ while collapsed and ▲ while expanded; expand_drawlint_tools switches it.
            tb_expand.Text = "▼";
            tb_expand.FontSize = 10f;
            empty_lable.Content = tb_expand;
            empty_lable.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            empty_lable.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            empty_lable.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                expand_drawlint_tools();
            };
            return layout_usercontrol;
        }

        /// <summary>
        /// Toggles the category panel. Expanding cancels any selected tool, stops the buttons from
        /// changing their checked state, sizes each category row and grows the window; collapsing
        /// restores the buttons, rebuilds the analysis group and shrinks the window back to one
        /// row.
        /// </summary>
        private void expand_drawlint_tools()
        {
            _is_expand_bar = !_is_expand_bar;
            // Fixed expanded widths: 68 matches the analysis group, 244 is 8 * 30 + 4 for the
            // largest allowed tool set and 158 matches the tool bar.
            int left_width = 68;
            int middle_width = 244;
            int right_width = 158;

            if (_is_expand_bar)
            {
                reset_tool_bar_state();
                this.Cursor = HelperFunctions.DefaultCursor;
                drawline_instance.get_instance().set_Cursor(HelperFunctions.DefaultCursor);
                // While expanded, clicks on the toolbar buttons do not flip their checked state.
                enable_tool_btn_change_state(false);
                grid_expand.Visibility = Visibility.Visible;
                grid.ColumnDefinitions[1].Width = new GridLength(left_width);
                grid_expand.ColumnDefinitions[0].Width = new GridLength(left_width + 1);
                grid.ColumnDefinitions[3].Width = new GridLength(middle_width);
                grid_expand.ColumnDefinitions[2].Width = new GridLength(middle_width + 14);

                // Pads the drawing-tool group with dashed slots until it has at least nine
                // children.
                int line_btn = panel_lines_group.Children.Count;
                for (int j = line_btn; j < 9; j++)
                {
                    add_blank_btn_to_panel(panel_lines_group);
                }
                // Built once on the first expand; each category row pre-checks the tools already
                // in btn_zizhu_list at that moment.
                if (panel_expand_line_group == null)
                {
                    var line_group_border = new Border();
                    {
                        panel_expand_line_group = new DockPanel();
                        line_group_border.Child = panel_expand_line_group;
                        line_group_border.BorderThickness = new Thickness(0, 0, 0, 1);
                        line_group_border.SetBorderBrushKey(BrushKeys.L2);
                        init_expand_lines_tools_icon(panel_expand_line_group);
                        grid_expand.Children.Add(line_group_border);
                        panel_expand_line_group.SetBackgroundKey(BrushKeys.F1);
                        Grid.SetColumn(line_group_border, 2);
                    }
                }
                if (Window.GetWindow(this) is WeldalioWindow window)
                {
                    // Rows of seven: a panel with n children gets ceil(n / 7) rows, at least one.
                    // The 线条 row has 8 entries, so ceil(8 / 7) = 2 rows, 56 px.
                    int count1 = panel_expand_xiantiao.Children.Count / 7 <= 0 ? 1 : (int)Math.Ceiling((double)panel_expand_xiantiao.Children.Count / 7);
                    panel_expand_xiantiao.Height = count1 * 28;

                    int count2 = panel_expand_biaozhu.Children.Count / 7 <= 0 ? 1 : (int)Math.Ceiling((double)panel_expand_biaozhu.Children.Count / 7);
                    panel_expand_biaozhu.Height = count2 * 28;

                    int count3 = panel_expand_shikong.Children.Count / 7 <= 0 ? 1 : (int)Math.Ceiling((double)panel_expand_shikong.Children.Count / 7);
                    panel_expand_shikong.Height = count3 * 28;

                    int count4 = panel_expand_tuxing.Children.Count / 7 <= 0 ? 1 : (int)Math.Ceiling((double)panel_expand_tuxing.Children.Count / 7);
                    panel_expand_tuxing.Height = count4 * 28;

                    // With the tables above, 2 + 1 + 2 + 1 = 6 rows: grid 168 px, panel 29 + 168 =
                    // 197 and window 49 + 168 = 217; the width is 68 + 244 + 158 + 14 + 4 = 488.
                    grid_expand.Height = (count1 + count2 + count3 + count4) * 28;
                    panel_total.Height = 29 + (count1 + count2 + count3 + count4) * 28;
                    window.Height = 49 + (count1 + count2 + count3 + count4) * 28;
                    window.Width = left_width + middle_width + right_width + 14 + 4;
                }
                tb_expand.Text = "▲";
            }
            else
            {
                enable_tool_btn_change_state(true);
                // The analysis buttons are recreated from scratch, so wencai_btn_list is cleared
                // first and holds only the new instances.
                panel_wencai_group.Children.Clear();
                wencai_btn_list.Clear();
                init_wencai_tools_icon(panel_wencai_group);

                // Same rule as load_cur_securtiy_and_period_draw_line: analysis is available only
                // on the day period.
                if (drawline_instance.get_instance().get_cur_period() == Periods.day)
                {
                    foreach (var btn in wencai_btn_list)
                    {
                        btn.IsEnabled = true;
                    }
                }
                else
                {
                    foreach (var btn in wencai_btn_list)
                    {
                        btn.IsEnabled = false;
                    }
                }

                // Widths go back to the formulas used on Loaded, now with the current size of
                // btn_zizhu_list.
                left_width = list_all_wencai_tools.Count * 30 + 8;
                middle_width = btn_zizhu_list.Count * 30 + 4;
                right_width = list_all_tool_bar.Count * 30 + 8;

                grid.ColumnDefinitions[1].Width = new GridLength(left_width);

                grid.ColumnDefinitions[3].Width = new GridLength(middle_width);

                grid.ColumnDefinitions[6].Width = new GridLength(right_width - 2);
                if (Window.GetWindow(this) is WeldalioWindow window)
                {
                    // A 51-px window and 35-px panel hold the caption plus one 28-px button row.
                    window.Height = 51;
                    int total_width = left_width + middle_width + right_width + 14; //tool_width
                    window.Width = total_width + 4;
                }
                panel_total.Height = 35;
                grid_expand.Visibility = Visibility.Collapsed;

                tb_expand.Text = "▼";
            }
            // Shared by both branches so the caption sections follow the new widths.
            title_label_1.Width = left_width;
            title_label_2.Width = middle_width + 14;
            title_label_3.Width = right_width;
        }

        /// <summary>
        /// Adds a 30 x 28 slot with a dashed 22 x 22 outline to mark a free place in the
        /// drawing-tool group.
        /// </summary>
        private void add_blank_btn_to_panel(DockPanel panel)
        {
            DockPanel sub_panel = new DockPanel() { Margin = new System.Windows.Thickness(0, 2, 0, 0) };
            Border border = new Border();
            sub_panel.Children.Add(border);
            border.BorderThickness = new Thickness(1, 1, 1, 1);
            sub_panel.Margin = new System.Windows.Thickness(0, 3, 0, 0);
            border.Width = 22;
            border.Height = 22;
            sub_panel.Width = 30;
            sub_panel.Height = 28;

            // Absolute mapping from (0,5) to (5,0) with Repeat makes the stops recur along the
            // diagonal every few pixels: colour on 0-0.2, 0.4-0.6 and 0.8-1 and transparent
            // between, so the 1-px border draws as short dashes.
            var myLinearGradientBrush = new LinearGradientBrush() { SpreadMethod = GradientSpreadMethod.Repeat, StartPoint = new Point(0, 5), EndPoint = new Point(5, 0), MappingMode = BrushMappingMode.Absolute };
            Color color = Theme.SolidColorBrushes[BrushKeys.L2].Color;
            //line brush
            myLinearGradientBrush.GradientStops.Add(new GradientStop(color, 0));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(color, 0.2));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Colors.Transparent, 0.2));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Colors.Transparent, 0.4));

            myLinearGradientBrush.GradientStops.Add(new GradientStop(color, 0.4));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(color, 0.6));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Colors.Transparent, 0.6));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Colors.Transparent, 0.8));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(color, 0.8));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(color, 1));

            border.BorderBrush = myLinearGradientBrush;
            panel.Children.Add(sub_panel);
            DockPanel.SetDock(border, Dock.Top);
            sub_panel.LastChildFill = false;
        }

        /// <summary>
        /// Sets _is_enable_check_change on every image_tool_button in the three groups; the dashed
        /// slots are DockPanels and are passed over by the type test.
        /// </summary>
        private void enable_tool_btn_change_state(bool is_can)
        {
            foreach (object child in panel_lines_group.Children)
            {
                if (child is image_tool_button)
                    (child as image_tool_button)._is_enable_check_change = is_can;
            }
            foreach (object child in panel_wencai_group.Children)
            {
                if (child is image_tool_button)
                    (child as image_tool_button)._is_enable_check_change = is_can;
            }
            foreach (object child in panel_other_func_group.Children)
            {
                if (child is image_tool_button)
                    (child as image_tool_button)._is_enable_check_change = is_can;
            }
        }

        /// <summary>
        /// Builds one row per category: a label and a 210-px WrapPanel stored in the matching
        /// field. A key added to _ExpandNameResourcePairs without a branch here gets a label but no
        /// buttons.
        /// </summary>
        void init_expand_lines_tools_icon(DockPanel panel_group)
        {
            foreach (var pair in _ExpandNameResourcePairs)
            {
                DockPanel sub_panel = new DockPanel() { LastChildFill = false };
                panel_group.Children.Add(sub_panel);
                DockPanel.SetDock(sub_panel, Dock.Top);

                System.Windows.Controls.Label l = new System.Windows.Controls.Label();
                l.set_ui_text(pair.Value);
                l.SetFontSizeKey("FontSize.Small");
                l.MinWidth = 30;
                l.Margin = new System.Windows.Thickness(4, 3, 0, 0);
                sub_panel.Children.Add(l);
                DockPanel.SetDock(l, Dock.Left);

                if (pair.Key == "线条")
                {
                    panel_expand_xiantiao = new WrapPanel() { Width = 210 };
                    sub_panel.Children.Add(panel_expand_xiantiao);
                    DockPanel.SetDock(panel_expand_xiantiao, Dock.Left);
                    init_expand_xiantiao(list_all_xiantiao, panel_expand_xiantiao);
                }
                if (pair.Key == "图形")
                {
                    panel_expand_tuxing = new WrapPanel() { Width = 210 };
                    sub_panel.Children.Add(panel_expand_tuxing);
                    DockPanel.SetDock(panel_expand_tuxing, Dock.Left);
                    init_expand_xiantiao(list_all_tuxing, panel_expand_tuxing);
                }
                if (pair.Key == "时空")
                {
                    panel_expand_shikong = new WrapPanel() { Width = 210 };
                    sub_panel.Children.Add(panel_expand_shikong);
                    DockPanel.SetDock(panel_expand_shikong, Dock.Left);
                    init_expand_xiantiao(list_all_shikong, panel_expand_shikong);
                }
                if (pair.Key == "标注")
                {
                    panel_expand_biaozhu = new WrapPanel() { Width = 210 };
                    sub_panel.Children.Add(panel_expand_biaozhu);
                    DockPanel.SetDock(panel_expand_biaozhu, Dock.Left);
                    init_expand_xiantiao(list_all_biaozhu, panel_expand_biaozhu);
                }
            }
        }

        /// <summary>
        /// Creates one selectable button per entry and wires it to add or remove that tool from the
        /// chosen set.
        /// </summary>
        void init_expand_xiantiao(Dictionary<string, string> list_string, WrapPanel wrap_panel)
        {
            foreach (KeyValuePair<string, string> line_pair in list_string)
            {
                string default_resource_path = "Weldalio.Widgets.Charting.Resources." + line_pair.Value + ".png";
                var btn = new expand_tool_button(default_resource_path, line_pair.Key) { Name = line_pair.Key };
                wrap_panel.Children.Add(btn);
                // Pre-checks the entry when a toolbar button already carries the same display
                // label.
                foreach (var zi_zhu_btn in btn_zizhu_list)
                {
                    if (zi_zhu_btn._show_text == line_pair.Key)
                    {
                        btn.ischeck = true;
                        break;
                    }
                }

                // The checked mark changes only when the add or delete succeeds; otherwise a tip
                // over the main chart explains the refused change.
                btn.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                {
                    if (btn.ischeck)
                    {
                        // Passes the internal name (line_pair.Value), which is what
                        // list_toolbar_name stores.
                        if (del_btn_to_zizhu_list(line_pair.Value))
                        {
                            btn.ischeck = false;
                        }
                        else
                        {
                            Weldalio.Sdk.TippBox.Show("Common.TipBox.Helpful3ZiZhu", drawline_instance.get_instance().get_cur_main_chart().canvas);
                        }
                    }
                    else
                    {
                        if (add_btn_to_zizhu_list(line_pair.Value))
                        {
                            btn.ischeck = true;
                        }
                        else
                        {
                            Weldalio.Sdk.TippBox.Show("Common.TipBox.Max8ZiZhu", drawline_instance.get_instance().get_cur_main_chart().canvas);
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Adds a tool only while fewer than eight buttons exist; with eight it returns false. On
        /// success the group is rebuilt and the list saved, so the caller can mark its button
        /// checked.
        /// </summary>
        bool add_btn_to_zizhu_list(string name)
        {
            if (btn_zizhu_list.Count < 8)
            {
                list_toolbar_name.Add(name);
                reload_panel_line_gouup(list_toolbar_name);
                save_toolbar_info();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes a tool only while more than three buttons exist, so the group never drops below
        /// three. The result is true even when name was not in the list, because the return value
        /// of Remove is not used.
        /// </summary>
        bool del_btn_to_zizhu_list(string name)
        {
            if (btn_zizhu_list.Count > 3)
            {
                list_toolbar_name.Remove(name);
                reload_panel_line_gouup(list_toolbar_name);
                save_toolbar_info();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reads the chosen tool names from ToolBarBtn2 and rebuilds the drawing-tool group; any
        /// exception leaves the list cleared and the group not rebuilt.
        /// </summary>
        void load_cur_uesr_toolbar_info()
        {
            list_toolbar_name.Clear();
            string str_toolbar_name = "";
            try
            {
                string account = NewProtocol.CurrentToken.Info.Account;
                string drawline_path = AppDomain.CurrentDomain.BaseDirectory + "users" + "\\" + account + "\\DrawLine_New\\config.ini";
                if (File.Exists(drawline_path))
                {
                    str_toolbar_name = ini_file.GetPrivateProfileString("config", "ToolBarBtn2", "", drawline_path);
                }
                if (string.IsNullOrEmpty(str_toolbar_name) == false)
                {
                    // Saved text ends with a comma, so Split yields a trailing empty string; it
                    // and any unknown name fail the dic_all_name lookup and are dropped. eraser
                    // and delete pass the lookup but have no dic_all_index entry, so no button is
                    // drawn for them.
                    var list_tool_name = str_toolbar_name.Split(',');
                    foreach (string key in list_tool_name)
                    {
                        string chinese_name = "";
                        if (dic_all_name.TryGetValue(key, out chinese_name))
                        {
                            list_toolbar_name.Add(key);
                        }
                    }
                }
                // No usable names: fall back to the seven default tools.
                if (list_toolbar_name.Count <= 0)
                {
                    list_toolbar_name = new List<string>() { "chengya", "xianduan", "rectangel", "circle", "golden_line", "period", "texticon" };
                }
                // Fewer than three: top up in dic_all_index order. A saved list holding only arrow
                // becomes arrow, chengya, halfline.
                if (list_toolbar_name.Count < 3)
                {
                    foreach (var item in dic_all_index)
                    {
                        if (list_toolbar_name.Count >= 3)
                        {
                            break;
                        }
                        if (list_toolbar_name.IndexOf(item.Key) < 0)
                        {
                            list_toolbar_name.Add(item.Key);
                        }
                    }
                }
                reload_panel_line_gouup(list_toolbar_name);
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Rebuilds the drawing-tool buttons from internal names in dic_all_index order, then pads
        /// with dashed slots to eight entries. An empty list leaves the current buttons untouched.
        /// </summary>
        private void reload_panel_line_gouup(List<string> list_toolbar_name)
        {
            if (list_toolbar_name.Count > 0)
            {
                panel_lines_group.Children.Clear();
                btn_zizhu_list.Clear();
                List<int> list_num = new List<int>();
                foreach (string chinese in list_toolbar_name)
                {
                    int index = -1;
                    if (dic_all_index.TryGetValue(chinese, out index))
                    {
                        if (index >= 0)
                        {
                            list_num.Add(index);
                        }
                    }
                }
                // Sorting the index numbers fixes the display order: texticon, chengya, circle map
                // to 41, 1, 22, sort to 1, 22, 41 and show as chengya, circle, texticon.
                list_num.Sort();
                List<string> list_final_tool_name = new List<string>();

                foreach (int num in list_num)
                {
                    string name_tp = "";
                    if (dic_all_index_to_name.TryGetValue(num, out name_tp))
                    {
                        list_final_tool_name.Add(name_tp);
                    }
                }
                int i = 0;
                foreach (string name in list_final_tool_name)
                {
                    string default_resource_path = "Weldalio.Widgets.Charting.Resources." + name + ".png";
                    string over_resource_path = "Weldalio.Widgets.Charting.Resources." + name + "_over.png";
                    var chinese_name = "";
                    dic_all_name.TryGetValue(name, out chinese_name);
                    // Name and caption are the display label from dic_all_name;
                    // on_tools_button_click maps that label to a ToolType.
                    var btn = new image_tool_button(default_resource_path, over_resource_path, chinese_name);
                    btn_zizhu_list.Add(btn);
                    btn.Name = chinese_name;
                    panel_lines_group.Children.Add(btn);

                    // Handlers sit on the button and on its img, both leading to
                    // on_tools_button_click.
                    btn.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                    {
                        on_tools_button_click(btn);
                    };
                    btn.img.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                    {
                        on_tools_button_click(btn);
                    };
                    i++;
                }
                // j runs from the button count to 7, so buttons plus slots total eight; with eight
                // buttons no slot is added.
                for (int j = i; j <= 7; j++)
                {
                    add_blank_btn_to_panel(panel_lines_group);
                }
            }
        }

        /// <summary>
        /// Creates the analysis buttons and appends them to wencai_btn_list.
        /// </summary>
        void init_wencai_tools_icon(DockPanel panel_group)
        {
            // Buttons dock left without the last one being stretched.
            panel_group.LastChildFill = false;

            foreach (KeyValuePair<string, string> wen_cai_pair in list_all_wencai_tools)
            {
                string default_resource_path = "Weldalio.Widgets.Charting.Resources." + wen_cai_pair.Value + ".png";
                string over_resource_path = "Weldalio.Widgets.Charting.Resources." + wen_cai_pair.Value + "_over.png";
                // Analysis buttons also get a _dis image path, unlike the other groups.
                string disable_resource_path = "Weldalio.Widgets.Charting.Resources." + wen_cai_pair.Value + "_dis.png";

                var btn = new image_tool_button(default_resource_path, over_resource_path, wen_cai_pair.Key, disable_resource_path);
                wencai_btn_list.Add(btn);

                btn.Name = wen_cai_pair.Key;

                panel_group.Children.Add(btn);
                // Only the two known labels get a tooltip key.
                if (btn.Name.CompareTo("撑压分析") == 0)
                {
                    btn.set_text_tooltip("drawline_Widget.Tips.CYFX");
                    btn.img.set_text_tooltip("drawline_Widget.Tips.CYFX");
                }
                else if (btn.Name.CompareTo("黄金分析") == 0)
                {
                    btn.set_text_tooltip("drawline_Widget.Tips.HJFG");
                    btn.img.set_text_tooltip("drawline_Widget.Tips.HJFG");
                }
                btn.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                {
                    on_wencai_tools_button_click(btn);
                };
                btn.img.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                {
                    on_wencai_tools_button_click(btn);
                };
            }
        }

        /// <summary>
        /// Runs an analysis as a one-shot action: the analysis tool type is set and then Pointer
        /// straight after, and the button is unchecked again. Ignored while the category panel is
        /// open.
        /// </summary>
        void on_wencai_tools_button_click(image_tool_button btn)
        {
            if (_is_expand_bar)
            {
                return;
            }
            // ischeck is read after the click, so true means the button was just turned on.
            if (btn.ischeck)
            {
                foreach (var wencai_btn in wencai_btn_list)
                {
                    if (wencai_btn != btn)
                    {
                        wencai_btn.ischeck = false;
                    }
                }
                foreach (var zizhu_btn in btn_zizhu_list)
                {
                    zizhu_btn.ischeck = false;
                }
                // 连续画线 and 画线节点自动吸附 are sticky toggles and keep their state.
                foreach (var tool_btn in btn_tool_bar_list)
                {
                    if (tool_btn.Name != "连续画线" && tool_btn.Name != "画线节点自动吸附")
                    {
                        tool_btn.ischeck = false;
                    }
                }
                if (btn.Name.CompareTo("撑压分析") == 0)
                {
                    drawline_instance.get_instance().set_tool_type(ToolType.ChengYa_Analysis);
                }
                else if (btn.Name.CompareTo("黄金分析") == 0)
                {
                    drawline_instance.get_instance().set_tool_type(ToolType.GoldenLine_Analysis);
                }
                // Same set-then-Pointer pair that add_drawline uses.
                btn.ischeck = false;
                drawline_instance.get_instance().get_cur_main_chart().Cursor = Cursors.Arrow;
                drawline_instance.get_instance().set_tool_type(ToolType.Pointer);
            }
            else
            {
                drawline_instance.get_instance().get_cur_main_chart().Cursor = Cursors.Arrow;
                drawline_instance.get_instance().set_tool_type(ToolType.Pointer);
            }
        }

        /// <summary>
        /// Selects a drawing tool from the clicked button's label, or returns to Pointer when the
        /// button was just unchecked. Unlike the other groups it closes the category panel first
        /// rather than ignoring the click.
        /// </summary>
        void on_tools_button_click(image_tool_button btn)
        {
            if (_is_expand_bar)
            {
                expand_drawlint_tools();
            }
            // Cancels any drawing state left over from a previous tool.
            DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;
            ToolType tool_type = ToolType.Pointer;
            if (btn.ischeck)
            {
                foreach (var wencai_btn in wencai_btn_list)
                {
                    wencai_btn.ischeck = false;
                }
                foreach (var zizhu_btn in btn_zizhu_list)
                {
                    if (zizhu_btn == btn)
                        continue;
                    zizhu_btn.ischeck = false;
                }
                foreach (var tool_btn in btn_tool_bar_list)
                {
                    if (tool_btn.Name != "连续画线" && tool_btn.Name != "画线节点自动吸附")
                    {
                        tool_btn.ischeck = false;
                    }
                }
                // Marks that a drawing is being added, so save_draw_line_to_xml will write the
                // file afterwards; the text tool clears the mark again.
                drawline_instance.get_instance()._is_add_drawline = true;
                // Labels come from dic_all_name; 直线 maps to ToolType.SegLine and 线段 to
                // ToolType.Line. A label with no branch leaves the tool at Pointer.
                if (btn.Name.CompareTo("直线") == 0)
                {
                    tool_type = ToolType.SegLine;

                }
                else if (btn.Name.CompareTo("线段") == 0)
                {
                    tool_type = ToolType.Line;
                }
                else if (btn.Name.CompareTo("射线") == 0)
                {
                    tool_type = ToolType.HalfLine;
                }
                else if (btn.Name.CompareTo("平行线") == 0)
                {
                    tool_type = ToolType.ParallelLine;
                }
                else if (btn.Name.CompareTo("箭头线段") == 0)
                {
                    tool_type = ToolType.ArrowLine;
                }
                else if (btn.Name.CompareTo("黄金分割") == 0)
                {
                    tool_type = ToolType.FibonacciLine;
                }
                else if (btn.Name.CompareTo("水平线") == 0)
                {
                    tool_type = ToolType.HorizonLine;
                }
                else if (btn.Name.CompareTo("垂直线") == 0)
                {
                    tool_type = ToolType.VerticalLine;
                }
                else if (btn.Name.CompareTo("等周期线") == 0)
                {
                    tool_type = ToolType.PeriodLine;
                }
                else if (btn.Name.CompareTo("斐波那契周期线") == 0)
                {
                    tool_type = ToolType.FibPeriodLine;
                }
                else if (btn.Name.CompareTo("三浪线") == 0)
                {
                    tool_type = ToolType.Lang3Line;
                }
                else if (btn.Name.CompareTo("五浪线") == 0)
                {
                    tool_type = ToolType.Lang5Line;
                }
                else if (btn.Name.CompareTo("八浪线") == 0)
                {
                    tool_type = ToolType.Lang8Line;
                }
                else if (btn.Name.CompareTo("江恩角度线") == 0)
                {
                    tool_type = ToolType.GannLine;
                }
                else if (btn.Name.CompareTo("矩形") == 0)
                {
                    tool_type = ToolType.Rectangle;
                }
                else if (btn.Name.CompareTo("圆") == 0)
                {
                    tool_type = ToolType.Ellipse;
                }
                else if (btn.Name.CompareTo("幅度尺") == 0)
                {
                    tool_type = ToolType.AmplitudeRuler;
                }
                else if (btn.Name.CompareTo("时间尺") == 0)
                {
                    tool_type = ToolType.TimeRuler;
                }
                else if (btn.Name.CompareTo("波浪尺") == 0)
                {
                    tool_type = ToolType.WaveRuler;
                }
                else if (btn.Name.CompareTo("通道线") == 0)
                {
                    tool_type = ToolType.ChannelLine;
                }
                else if (btn.Name.CompareTo("速阻线") == 0)
                {
                    tool_type = ToolType.SpeedResistance;
                }
                else if (btn.Name.CompareTo("文本") == 0)
                {
                    tool_type = ToolType.Text;
                    drawline_instance.get_instance()._is_add_drawline = false;
                }
                // Cross cursor while a tool is armed, Arrow otherwise.
                drawline_instance.get_instance().get_cur_main_chart().Cursor = Cursors.Cross;
            }
            else
            {
                drawline_instance.get_instance().get_cur_main_chart().Cursor = Cursors.Arrow;
            }
            drawline_instance.get_instance().set_tool_type(tool_type);
        }

        /// <summary>
        /// Creates the tool-bar buttons and gives each its own behaviour: colour picker, two sticky
        /// toggles, and the 删除 and 清屏 actions routed through on_tool_bar_button_click.
        /// </summary>
        void init_tool_bar_icon(DockPanel panel_group)
        {
            panel_group.LastChildFill = false;

            int i = 0;
            foreach (KeyValuePair<string, string> tool_bar in list_all_tool_bar)
            {
                // Caps the group at eight buttons; list_all_tool_bar has five.
                if (i >= 8)
                {
                    break;
                }
                image_tool_button btn = null;
                // The cixi button gets a translated tooltip on its image.
                if (tool_bar.Value == "cixi")
                {
                    btn = new image_tool_button("Weldalio.Widgets.Charting.Resources." + tool_bar.Value + ".png", "Weldalio.Widgets.Charting.Resources." + tool_bar.Value + "_over.png", tool_bar.Key);
                    btn.img.ToolTip = Theme.Languages.GetCurrentLanguageText("画线节点自动吸附");
                }
                else
                {
                    string default_resource_path = "Weldalio.Widgets.Charting.Resources." + tool_bar.Value + ".png";
                    string over_resource_path = "Weldalio.Widgets.Charting.Resources." + tool_bar.Value + "_over.png";
                    btn = new image_tool_button(default_resource_path, over_resource_path, tool_bar.Key);
                }
                btn.Name = tool_bar.Key;

                panel_group.Children.Add(btn);
                // The colour button stays out of btn_tool_bar_list, so the reset and selection
                // loops never touch it.
                if (btn.Name.CompareTo("画线颜色") != 0)
                {
                    btn_tool_bar_list.Add(btn);
                }
                if (btn.Name.CompareTo("画线颜色") == 0)
                {
                    // Clicking the colour button does not leave it checked.
                    btn._is_enable_check_change = false;
                    btn.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                    {
                        System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
                        // Windows Forms colour dialog; the chosen colour is made opaque (alpha
                        // 255), shown in the button's swatch, saved as config value color in
                        // Color.ToString form such as #FF3366CC, and stored in
                        // DrawingCanvas_instance.ObjectColor.
                        if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            var drawingColor = colorDialog.Color;
                            var mediaColor = new Color() { R = drawingColor.R, G = drawingColor.G, B = drawingColor.B, A = 255 };
                            btn.pa_palette.Fill = Factory.CreateFrozenSolidColorBrush(mediaColor);
                            string account = NewProtocol.CurrentToken.Info.Account;
                            string drawline_path = AppDomain.CurrentDomain.BaseDirectory + "users" + "\\" + account + "\\DrawLine_New\\config.ini";
                            WinApi.WritePrivateProfileString("config", "color", mediaColor.ToString(), drawline_path);

                            DrawingCanvas_instance.get_instance().ObjectColor = mediaColor;
                        }
                    };
                }
                else if (btn.Name.CompareTo("连续画线") == 0)
                {
                    // Kept in lianxu_btn because other handlers read whether continuous drawing is
                    // on.
                    lianxu_btn = btn;
                    btn.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                    {
                        // Flips continuous drawing on DrawingCanvas_instance; turning it off also
                        // unchecks the button.
                        DrawingCanvas_instance.get_instance().is_continue_when_draw_finish = !DrawingCanvas_instance.get_instance().is_continue_when_draw_finish;
                        if (DrawingCanvas_instance.get_instance().is_continue_when_draw_finish == false)
                        {
                            btn.ischeck = false;
                        }
                    };
                    btn.img.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                    {
                        DrawingCanvas_instance.get_instance().is_continue_when_draw_finish = !DrawingCanvas_instance.get_instance().is_continue_when_draw_finish;
                        // A click on the image also clears _is_add_drawline.
                        drawline_instance.get_instance()._is_add_drawline = false;
                        if (DrawingCanvas_instance.get_instance().is_continue_when_draw_finish == false)
                        {
                            btn.ischeck = false;
                        }
                    };
                }
                else if (btn.Name.CompareTo("画线节点自动吸附") == 0)
                {
                    btn.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                    {
                        // Flips the snapping flag on DrawingCanvas_instance; the button's checked
                        // look is left to the button.
                        DrawingCanvas_instance.get_instance()._is_ci_xi_state = !DrawingCanvas_instance.get_instance()._is_ci_xi_state;
                    };
                }
                else if (btn.img != null)
                {
                    // The remaining buttons, 删除 and 清屏, go through on_tool_bar_button_click.
                    btn.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                    {
                        on_tool_bar_button_click(btn);
                    };
                    btn.img.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                    {
                        on_tool_bar_button_click(btn);
                    };
                }
                i++;
            }
        }

        /// <summary>
        /// Handles 删除 and 清屏. Ignored while the category panel is open; an unchecked button returns
        /// the canvas to Pointer.
        /// </summary>
        void on_tool_bar_button_click(image_tool_button btn)
        {
            if (_is_expand_bar)
            {
                return;
            }
            if (btn.ischeck)
            {
                foreach (var wencai_btn in wencai_btn_list)
                {
                    wencai_btn.ischeck = false;
                }
                // While continuous drawing is on, a chosen drawing tool stays checked.
                if (lianxu_btn.ischeck == false)
                {
                    foreach (var zizhu_btn in btn_zizhu_list)
                    {
                        zizhu_btn.ischeck = false;
                    }
                }
                foreach (var tool_btn in btn_tool_bar_list)
                {
                    if (tool_btn != btn && tool_btn.Name != "连续画线" && tool_btn.Name != "画线节点自动吸附")
                    {
                        tool_btn.ischeck = false;
                    }
                }
                drawline_instance.get_instance()._is_add_drawline = true;
                // 清屏 asks in a modal 310 x 170 window and, on a true dialog result, deletes every
                // drawing on the current page; the button is unchecked either way, so it acts once
                // per click.
                if (btn.Name.CompareTo("清屏") == 0)
                {
                    MessageBoxControl confirm_Msg = new MessageBoxControl("是否删除当前页面所有画线？", message_box_button_type.YesNo);
                    var module_window = new WeldalioWindow(false, false)
                    {
                        Content = confirm_Msg,
                        Width = 310,
                        Height = 170,
                        WindowStartupLocation = WindowStartupLocation.CenterScreen
                    };
                    module_window.Focus();
                    module_window.Loaded += new RoutedEventHandler
                        (
                            (sender1, e1) =>
                            {
                                module_window.SetTitleContentByKey("drawline_Widget.TipsTitle");
                                module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                                module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                                module_window.MinimizeButton.Visibility = Visibility.Collapsed;
                            }
                        );
                    if (module_window.ShowDialog().Value)
                    {
                        drawline_instance.get_instance().get_cur_page_DrawingCanvas().DeleteAll(true);
                    }
                    btn.ischeck = false;
                }
                else
                {
                    foreach (var tool_btn in btn_tool_bar_list)
                    {
                        if (tool_btn != btn && tool_btn.Name != "连续画线" && tool_btn.Name != "画线节点自动吸附")
                        {
                            tool_btn.ischeck = false;
                        }
                    }
                    // 删除 arms the eraser tool on the current page.
                    if (btn.Name.CompareTo("删除") == 0)
                    {
                        drawline_instance.get_instance().set_tool_type(ToolType.eraser);
                    }
                }
                // Cross cursor for both actions, including after 清屏.
                drawline_instance.get_instance().get_cur_main_chart().Cursor = Cursors.Cross;
            }
            else
            {
                drawline_instance.get_instance().get_cur_main_chart().Cursor = Cursors.Arrow;
                drawline_instance.get_instance().set_tool_type(ToolType.Pointer);
            }
        }

        /// <summary>
        /// Assigning a different security clears list_auto_drawline_has_requested so automatic
        /// drawings can be requested again; assigning the same one changes nothing.
        /// </summary>
        public Security Security
        {
            get => _security;
            set
            {
                if (_security == value)
                {
                    return;
                }
                _security = value;
                list_auto_drawline_has_requested.Clear();
                return;
            }
        }
        /// <summary>
        /// Write-only trigger for chart changes. Returns at once without a candle DrawingCanvas; -1
        /// only re-zooms the day chart. Otherwise it cancels any drawing in progress if period,
        /// security, candle width or candle spacing differ from the last call, clips the canvas,
        /// records the new values and reloads saved drawings, passing value on to
        /// load_cur_securtiy_and_period_draw_line.
        /// </summary>
        public int notify_reload
        {
            set
            {
                if (drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas() == null)
                {
                    return;
                }
                if (value == -1)
                {
                    zoom_kline();
                    return;
                }
                double last_candle_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_width;
                double last_candle_internal = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_interval;

                // Width and spacing count as changed only once a first snapshot exists, that is,
                // when the stored value is not below zero.
                if (last_period != drawline_instance.get_instance().get_cur_period() ||
                    last_security != drawline_instance.get_instance().get_cur_security() ||
                    ((last_kline_width >= 0 && last_kline_width != last_candle_width) || (last_kline_internal >= 0 && last_kline_internal != last_candle_internal)))
                {
                    reset_tool_bar_state();
                    drawline_instance.get_instance()._is_add_drawline = false;
                    this.Cursor = HelperFunctions.DefaultCursor;
                    drawline_instance.get_instance().set_Cursor(HelperFunctions.DefaultCursor);
                    drawline_instance.get_instance().set_tool_type(ToolType.Pointer);
                    // Releases any mouse capture the canvas held for a drawing in progress.
                    drawline_instance.get_instance().get_cur_page_DrawingCanvas().ReleaseMouseCapture();
                    DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;
                }
                var plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
                // Clipping to the plot area keeps drawings from painting over the axes.
                drawline_instance.get_instance().get_cur_page_DrawingCanvas().Clip = new RectangleGeometry(plot_area);
                // A trend chart keeps the previous candle_group_id.
                if (drawline_instance.get_instance().get_cur_period() != Periods.trend)
                {
                    var candle_group = Sdk.Helpers.get_nearest_logical_parent_with_type<ChartWidget>(drawline_instance.get_instance().get_cur_page_DrawingCanvas());
                    candle_group_id = candle_group != null ? candle_group.group_id : -1;
                }
                last_period = drawline_instance.get_instance().get_cur_period();
                last_security = drawline_instance.get_instance().get_cur_security();
                last_kline_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_width;
                last_kline_internal = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_interval;
                load_cur_securtiy_and_period_draw_line(value);
            }
       }

        /// <summary>
        /// Read-only property with side effects that closes one level per read: an armed tool is
        /// cancelled first (true), else an open category panel is closed (true), else nothing was
        /// open (false).
        /// </summary>
        public bool has_closed_expand
        {
            get
            {
                if (drawline_instance.get_instance().get_cur_page_DrawingCanvas().Tool != ToolType.Pointer && drawline_instance.get_instance().get_cur_page_DrawingCanvas().Tool != ToolType.Pointer)
                {
                    drawline_instance.get_instance().set_tool_type(ToolType.Pointer);
                    drawline_instance.get_instance().set_Cursor(HelperFunctions.DefaultCursor);
                    drawline_instance.get_instance().get_cur_main_chart().Cursor = Cursors.Arrow;
                    drawline_instance.get_instance().get_cur_page_DrawingCanvas().ReleaseMouseCapture();
                    drawline_instance.get_instance()._is_add_drawline = false;
                    reset_tool_bar_state();
                    return true;
                }
                if (_is_expand_bar)
                {
                    expand_drawlint_tools();
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// The getter reports whether any drawing-tool button was checked and then clears every
        /// group, so a second read returns false. The setter ignores its value and only performs
        /// the same reset.
        /// </summary>
        public bool has_zizhu_btn_checked
        {
            set { reset_tool_bar_state(); drawline_instance.get_instance().get_cur_main_chart().Cursor = Cursors.Arrow; }
            get
            {
                bool has_check = false;
                foreach (var btn in btn_zizhu_list)
                {
                    if (btn.ischeck)
                    {
                        has_check = true;
                    }
                }
                reset_tool_bar_state();
                drawline_instance.get_instance().get_cur_main_chart().Cursor = Cursors.Arrow;
                return has_check;
            }
        }
        /// <summary>
        /// Requests an automatic analysis: 1 for 撑压 analysis and 2 for golden analysis, only when
        /// the candle canvas is visible and that analysis is not already on the page. -1 shows the
        /// day-line tip whether or not the canvas is visible; other values do nothing.
        /// </summary>
        public int add_drawline
        {
            set
            {
                if (drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas() == null)
                {
                    return;
                }
                if (drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
                {
                    if (value == 1)
                    {
                        // At most one analysis graphic of each kind: an existing one stops the
                        // request.
                        foreach (var item in drawline_instance.get_instance().get_cur_page_DrawingCanvas().GraphicsList)
                        {
                            if (item is GraphicsChengYaAnalysis)
                            {
                                return;
                            }
                        }
                        drawline_instance.get_instance().set_tool_type(ToolType.ChengYa_Analysis);
                        drawline_instance.get_instance().get_cur_main_chart().Cursor = Cursors.Arrow;
                        drawline_instance.get_instance().set_tool_type(ToolType.Pointer);
                    }
                    else if (value == 2)
                    {
                        foreach (var item in drawline_instance.get_instance().get_cur_page_DrawingCanvas().GraphicsList)
                        {
                            if (item is GraphicsGoldenAnalysis)
                            {
                                return;
                            }
                        }
                        drawline_instance.get_instance().set_tool_type(ToolType.GoldenLine_Analysis);
                        drawline_instance.get_instance().get_cur_main_chart().Cursor = Cursors.Arrow;
                        drawline_instance.get_instance().set_tool_type(ToolType.Pointer);
                    }
                    else if (value == -1)
                    {
                        Weldalio.Sdk.TippBox.Show("Common.TipBox.DayLineAutoDraw", drawline_instance.get_instance().get_cur_main_chart().canvas);
                    }
                }
                else
                {
                    if (value == -1)
                    {
                        Weldalio.Sdk.TippBox.Show("Common.TipBox.DayLineAutoDraw", drawline_instance.get_instance().get_cur_main_chart().canvas);
                    }
                }
            }
        }

        /// <summary>
        /// Right edge of the drawn candles. With a hidden candle canvas it is the plot area's right
        /// edge; otherwise, with 100 visible candles, point width 6 and interval 2 the candles take
        /// 800 px, and adding axis width 60, extra area 0, margin 5 and minus half a point 3 gives
        /// 862.
        /// </summary>
        public double get_real_width()
        {
            var chart_canvas = drawline_instance.get_instance().get_cur_main_chart().canvas;
            if (!drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
            {
                return chart_canvas.plot_area.Right;
            }
            var candle_info = candle_instance.get_instance().get_candle_info(candle_group_id);
            return candle_info.m_visble_kline_count * (candle_info.interval_width + candle_info.point_width) + chart_canvas.axis_y_area.Width - chart_canvas.jihe_area.Width + chart_canvas.default_margin_x - candle_info.point_width / 2;
        }

        /// <summary>
        /// Maps an X pixel to a time. It first tries the candle directly under the point; failing
        /// that it turns X into a 0-1 ratio of the axis and asks axis_x.ratio_to_value.
        /// </summary>
        public System.DateTime get_x_time_from_point(double pt_x, bool is_left_point)
        {
            ChartCanvas chart_canvas = drawline_instance.get_instance().get_cur_main_chart().canvas;
            var candle_info = candle_instance.get_instance().get_candle_info(candle_group_id);
            if (drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
            {
                // With plot left 60, margin 5 and a 6 + 2 step, X 149 gives (149 - 65) / 8 = 10.5,
                // truncated to 10. The cast truncates toward zero, so points less than one step
                // left of the first candle also give 0.
                int index = (int)((pt_x - chart_canvas.plot_area.Left - chart_canvas.default_margin_x) / (candle_info.interval_width + candle_info.point_width));
                int count = chart_canvas.axis_x.get_count();
                if (index >= 0 && index < count)
                {
                    return chart_canvas.axis_x.get_scales()[index];
                }
            }
            // Width of the visible candles plus 16 px of padding.
            double sum = candle_info.m_visble_kline_count * (candle_info.interval_width + candle_info.point_width) + 4 + 12;
            double ratio_x = 0;
            if (drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
            {
                if (sum > 0)
                {
                    // When the candles fill less than the plot, the ratio is taken over the candle
                    // span; a point past it is clamped to 1 for a left point, and any other point
                    // returns year 1 as a sentinel.
                    if (sum < chart_canvas.plot_area.Width && candle_info.m_visble_kline_count > 0)
                    {
                        ratio_x = (pt_x - chart_canvas.axis_y_area.Width - chart_canvas.jihe_area.Width) / sum;
                        if (ratio_x > 1)
                        {
                            if (is_left_point)
                            {
                                ratio_x = 1;
                            }
                            else
                            {
                                return new DateTime(1, 1, 1);
                            }
                        }
                    }
                    else
                    {
                        // Candles wider than the plot, or none: ratio over the whole plot area.
                        ratio_x = (pt_x - chart_canvas.plot_area.Left) / chart_canvas.plot_area.Width;
                    }
                }
                else
                {
                    ratio_x = (pt_x - chart_canvas.plot_area.Left) / chart_canvas.plot_area.Width;
                }
            }
            else
            {
                ratio_x = (pt_x - chart_canvas.plot_area.Left) / chart_canvas.plot_area.Width;
            }
            return drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.ratio_to_value(ratio_x);
        }

        /// <summary>
        /// Same as get_x_time_from_point but without the right padding. When the axis cannot
        /// resolve the time (year 1), it steps distance - 1 candles from first_time in the cached
        /// candle dates, clamped to the cached dates.
        /// </summary>
        public System.DateTime get_x_time_from_point_ex(double pt_x, bool is_left_point, int distance, System.DateTime first_time)
        {
            // Ratio rules match get_x_time_from_point, without its direct candle lookup.
            ChartCanvas chart_canvas = drawline_instance.get_instance().get_cur_main_chart().canvas;
            var candle_info = candle_instance.get_instance().get_candle_info(candle_group_id);
            double sum = candle_info.m_visble_kline_count * (candle_info.interval_width + candle_info.point_width);
            double ratio_x = 0;
            if (drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible && sum > 0)
            {
                if (sum < chart_canvas.plot_area.Width && candle_info.m_visble_kline_count > 0)
                {
                    ratio_x = (pt_x - chart_canvas.axis_y_area.Width - chart_canvas.jihe_area.Width) / sum;
                    if (ratio_x > 1)
                    {
                        if (is_left_point)
                        {
                            ratio_x = 1;
                        }
                        else
                        {
                            return new DateTime(1, 1, 1);
                        }
                    }

                }
                else
                {
                    ratio_x = (pt_x - chart_canvas.plot_area.Left) / chart_canvas.plot_area.Width;

                }
            }
            else
            {
                ratio_x = (pt_x - chart_canvas.plot_area.Left) / chart_canvas.plot_area.Width;
            }
            DateTime time = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.ratio_to_value(ratio_x);

            // The first CandlePack found decides: an empty cache returns the unresolved time as
            // is, two or more dates give the stepped result, and a single date moves on to the
            // next CandlePack.
            if (time.Year == 1 && drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
            {
                var cur_logical_parent = drawline_instance.get_instance().get_cur_main_chart_widget();
                if (cur_logical_parent != null && cur_logical_parent is ChartGroupWidget chart_group)
                {
                    foreach (ChartWidget chart_widget in chart_group.chart_grid.Children)
                    {
                        if (chart_widget.series_pack is CandlePack candle_pack)
                        {
                            System.Collections.Generic.SortedDictionary<DateTime, Dictionary<Field, FieldValue>> group_main_cache_dic = candle_pack.group_main_series_cache_dic;
                            if (group_main_cache_dic == null || group_main_cache_dic.Count <= 0)
                            {
                                return time;
                            }
                            if (group_main_cache_dic != null && group_main_cache_dic.Any())
                            {
                                var all_date_list = group_main_cache_dic.Keys.ToList();
                                all_date_list.Sort();
                                if (all_date_list.Count > 1)
                                {
                                    // BinarySearch returns a negative complement when first_time
                                    // is absent; it is turned back into the insertion position.
                                    // The result is then clamped to the cached date range.
                                    int index = all_date_list.BinarySearch(first_time, new Sdk.Misc.formulas.date_compare());
                                    if (index < 0) index = ~index;
                                    // Dates d0..d9 with first_time = d3: distance 4 gives 3 + 4 -
                                    // 1 = 6, so d6; distance 20 gives min(22, 9), so d9; distance
                                    // 0 gives 2, so d2.
                                    return all_date_list[Math.Min((index + distance - 1 > 0) ? index + distance - 1 : 0, all_date_list.Count - 1)];
                                }
                            }
                        }
                    }
                }
            }
            return time;
        }

        /// <summary>
        /// True only for the ShangHaiGold market.
        /// </summary>
        bool is_inter_day()
        {
            if (drawline_instance.get_instance().get_cur_security().Market == Markets.ShangHaiGold)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps a time to an X pixel. A time the axis can place goes through value_to_index or the
        /// axis ratio; a time it cannot place (negative ratio) is counted in candles from the first
        /// plotted date using the candle cache.
        /// </summary>
        public double get_point_x_from_datetime(System.DateTime time)
        {
            ChartCanvas chart_canvas = drawline_instance.get_instance().get_cur_main_chart().canvas;
            var candle_info = candle_instance.get_instance().get_candle_info(candle_group_id);
            double width = chart_canvas.plot_area.Width;
            bool auto_width_visible = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible;
            if (auto_width_visible)
            {
                // When the candle span is positive and narrower than the plot, ratios are scaled
                // over that span instead of the full plot width.
                double ratio = chart_canvas.default_margin_x - candle_info.point_width / 2 + candle_info.m_visble_kline_count * (candle_info.interval_width + candle_info.point_width);
                if (ratio > 0 && ratio < chart_canvas.plot_area.Width && candle_info.m_visble_kline_count > 0) width = ratio;
            }
            double ratio_x = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.value_to_ratio(time);
            if (ratio_x < 0 & auto_width_visible)
            {
                var cur_logical_parent = drawline_instance.get_instance().get_cur_main_chart_widget();
                if (cur_logical_parent != null && cur_logical_parent is ChartGroupWidget chart_group)
                {
                    foreach (ChartWidget chart_widget in chart_group.chart_grid.Children)
                    {
                        if (chart_widget.series_pack is CandlePack candle_pack)
                        {
                            System.Collections.Generic.SortedDictionary<DateTime, Dictionary<Field, FieldValue>> group_main_cache_dic = candle_pack.group_main_series_cache_dic;
                            if (group_main_cache_dic == null || group_main_cache_dic.Count <= 0)
                            {
                                return width * ratio_x + chart_canvas.axis_y_area.Width + chart_canvas.jihe_area.Width + candle_info.point_width / 2 + chart_canvas.default_margin_x;
                            }
                            if (group_main_cache_dic != null && group_main_cache_dic.Any())
                            {
                                var all_date_list = group_main_cache_dic.Keys.ToList();
                                all_date_list.Sort();
                                int index = 0;
                                if (all_date_list.Count > 1)
                                {
                                    // Position of the time among cached dates; m_plot_start_index
                                    // is the cached index of the first plotted candle.
                                    int fast_index = all_date_list.BinarySearch(time, new Sdk.Misc.formulas.date_compare());
                                    int iLastPlotIndex = candle_info.m_plot_start_index;
                                    // A time that is not a cached date goes to the close-price
                                    // time list.
                                    if (fast_index < 0)
                                    {
                                        var time_to_dic = candle_pack.dic_time_to_close_price;
                                        if (time_to_dic == null)
                                        {
                                            return width * ratio_x + chart_canvas.axis_y_area.Width + chart_canvas.jihe_area.Width + candle_info.point_width / 2 + chart_canvas.default_margin_x;
                                        }
                                        else
                                        {
                                            var list_time_to_dic = time_to_dic.Keys.ToList();
                                            fast_index = list_time_to_dic.BinarySearch(time, new Sdk.Misc.formulas.date_compare());
                                            if (fast_index < 0)
                                            {
                                                return width * ratio_x + chart_canvas.axis_y_area.Width + chart_canvas.jihe_area.Width + candle_info.point_width / 2 + chart_canvas.default_margin_x;
                                            }
                                            // The offset is counted in the close-price time list,
                                            // from the first plotted date's position there to the
                                            // time's position.
                                            int right_index = list_time_to_dic.BinarySearch(all_date_list[iLastPlotIndex], new Sdk.Misc.formulas.date_compare());
                                            index = fast_index - right_index;
                                        }

                                    }
                                    else
                                    {
                                        // Cached date: offset is its index minus the first plotted
                                        // index, e.g. 130 - 100 = 30 candles.
                                        index = fast_index - iLastPlotIndex;
                                    }
                                    var candle_group_info = candle_instance.get_instance().get_candle_info(candle_pack.m_group_manager_id);
                                    // X of the first plotted candle plus offset steps: with its
                                    // axis index 0, step 8, margin 5 and plot left 60, an offset
                                    // of 30 gives 0 + 5 + 60 - 0.5 + 240 = 304.5.
                                    return chart_canvas.axis_x.value_to_index(all_date_list[iLastPlotIndex]) * (candle_info.point_width + candle_info.interval_width) + chart_canvas.default_margin_x + chart_canvas.plot_area.TopLeft.X - 0.5 + index * (candle_info.point_width + candle_info.interval_width);

                                }
                            }
                        }
                    }
                }
            }
            double pt_x = 0;
            if (auto_width_visible)
            {
                // Candle mode: axis index times step, plus margin and plot left, minus half a
                // pixel; index 10, step 8, margin 5 and left 60 give 144.5.
                pt_x = chart_canvas.axis_x.value_to_index(time) * (candle_info.point_width + candle_info.interval_width) + chart_canvas.default_margin_x + chart_canvas.plot_area.TopLeft.X - 0.5;
            }
            else
            {
                // Without candles: ratio across the width, shifted past the axis and extra areas
                // and 2 px.
                pt_x = width * ratio_x + chart_canvas.axis_y_area.Width + chart_canvas.jihe_area.Width + 2;
            }
            return pt_x;
        }

        /// <summary>
        /// Y grows downward, so the ratio is flipped: top 20, height 400 and Y 120 give 1 - 100 /
        /// 400 = 0.75, which axis_y.ratio_to_price turns into a price.
        /// </summary>
        public double get_y_price_from_point(double pt_y)
        {
            ChartCanvas chart_canvas = drawline_instance.get_instance().get_cur_main_chart().canvas;
            var ratio_y = 1 - (pt_y - chart_canvas.axis_y_area.Top) / chart_canvas.plot_area.Height;
            double max_range = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_y.ratio_to_price(ratio_y);
            return max_range;
        }

        /// <summary>
        /// Open price of the candle whose cached date equals time exactly, from the first
        /// CandlePack found; -1 when the candle canvas is hidden, the cache is empty or the date is
        /// not cached.
        /// </summary>
        public double get_y_open_price_from_point(System.DateTime time)
        {
            if (drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
            {
                int candleGroup = drawline_instance.get_instance()._Widget.candle_group_id;
                candle_instance.get_instance().get_candle_info(candleGroup);
                var cur_logical_parent = drawline_instance.get_instance().get_cur_main_chart_widget();
                if (cur_logical_parent != null && cur_logical_parent is ChartGroupWidget chart_group)
                {
                    foreach (ChartWidget chart_widget in chart_group.chart_grid.Children)
                    {
                        if (chart_widget.series_pack is CandlePack candle_pack)
                        {
                            System.Collections.Generic.SortedDictionary<DateTime, Dictionary<Field, FieldValue>> group_main_cache_dic = candle_pack.group_main_series_cache_dic;
                            if (group_main_cache_dic == null || group_main_cache_dic.Count <= 0)
                            {
                                return -1;
                            }
                            if (group_main_cache_dic != null && group_main_cache_dic.Any())
                            {
                                Dictionary<Field, FieldValue> dic_field = null;
                                if (!group_main_cache_dic.TryGetValue(time, out dic_field))
                                {
                                    break;
                                }
                                return dic_field[QuoteFields.open].ValueAsDouble();
                            }
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Same mapping as get_y_price_from_point, formatted by the axis's value_to_text.
        /// </summary>
        public string get_y_price_from_point_to_string(double pt_y)
        {
            ChartCanvas chart_canvas = drawline_instance.get_instance().get_cur_main_chart().canvas;
            var ratio_y = 1 - (pt_y - chart_canvas.axis_y_area.Top) / chart_canvas.plot_area.Height;
            double max_range = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_y.ratio_to_price(ratio_y);
            return drawline_instance.get_instance().get_cur_main_chart().canvas.axis_y.value_to_text(max_range, true);
        }

        /// <summary>
        /// Maps a price to Y. Inside the axis range it inverts the ratio; outside it extrapolates
        /// linearly from the top of the axis, so off-screen levels still get a position.
        /// </summary>
        public double get_point_y_from_price(double price)
        {
            ChartCanvas chart_canvas = drawline_instance.get_instance().get_cur_main_chart().canvas;

            if (!chart_canvas.axis_y.is_in_range(price))
            {
                if (chart_canvas.axis_y.show_type == AxisYType.Logarithm)
                {
                    // On a logarithmic axis the axis bounds are used as they are and the price is
                    // taken to log10; a price of zero or below gives no finite result.
                    price = Math.Log10(price);
                    double max = chart_canvas.axis_y.get_max_value();
                    double min = chart_canvas.axis_y.get_min_value();
                    var plotArea = chart_canvas.plot_area;
                    double relativeRange = plotArea.Height / (max - min);
                    return chart_canvas.axis_y_area.Top - (price - max) * relativeRange;
                }

                double max_price = chart_canvas.axis_y.get_price(chart_canvas.axis_y.get_max_value());
                double min_price = chart_canvas.axis_y.get_price(chart_canvas.axis_y.get_min_value());
                var plot_area = chart_canvas.plot_area;
                // Linear case: max 20, min 10 and height 400 give 40 px per unit, so price 22
                // lands at top - 80, above the plot.
                double relative_range = plot_area.Height / (max_price - min_price);
                return chart_canvas.axis_y_area.Top - (price - max_price) * relative_range;
            }

            double ratio_y = chart_canvas.axis_y.price_to_ratio(price);
            var new_ratio_y = 1 - ratio_y;

            // In range: (1 - ratio) * height + top, the reverse of get_y_price_from_point.
            return new_ratio_y *chart_canvas.plot_area.Height + chart_canvas.axis_y_area.Top;
        }

        /// <summary>
        /// Persists after a deletion. An empty canvas deletes the file for the current security and
        /// period rather than writing an empty one; otherwise _is_delete_line is set so
        /// save_draw_line_to_xml passes its guard even when nothing was added.
        /// </summary>
        public void save_del_draw_line_to_xml()
        {
            if (drawline_instance.get_instance().get_cur_page_DrawingCanvas().Count <= 0)
            {
                string account = NewProtocol.CurrentToken.Info.Account;
                // Path layout shared with the save and load methods:
                // users\<account>\DrawLine_New\<security>\ plus a per-period file for candle
                // charts or a fixed file otherwise.
                string default_path = AppDomain.CurrentDomain.BaseDirectory + "users" + "\\" + account + "\\DrawLine_New\\" + drawline_instance.get_instance().get_cur_security().ToString() + "\\";
                string file_name = "";
                var candle_info = candle_instance.get_instance().get_candle_info(candle_group_id);
                if (drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
                {
                    file_name = drawline_instance.get_instance().get_cur_period().GetRealId() + "_C09C8.xml";
                }
                else
                {
                    file_name = "8192_109C8.xml";
                }
                file_name = default_path + file_name;

                if (File.Exists(file_name))
                {
                    // A failed delete is ignored.
                    try
                    {
                        File.Delete(file_name);
                    }
                    catch (Exception) { }
                }
            }
            else
            {
                drawline_instance.get_instance()._is_delete_line = true;
                save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
            }
        }

        /// <summary>
        /// Writes the current page's drawings into the folder of line_security, named after period
        /// when the candle canvas is visible.
        /// </summary>
        public void save_draw_line_to_xml(Security line_security, Period period)
        {
            // Writes only when a deletion is pending, or when an addition is pending and the
            // canvas has items.
            if (!drawline_instance.get_instance()._is_delete_line && (!drawline_instance.get_instance()._is_add_drawline || drawline_instance.get_instance().get_cur_page_DrawingCanvas().Count <= 0))
            {
                return;
            }
            try
            {
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                string account = NewProtocol.CurrentToken.Info.Account;
                string default_path = AppDomain.CurrentDomain.BaseDirectory + "users" + "\\" + account + "\\DrawLine_New\\" + line_security.ToString() + "\\";
                if (!Directory.Exists(default_path))
                {
                    // Creates the security folder on the first save.
                    Directory.CreateDirectory(default_path);
                }
                string file_name = "";
                var candle_info = candle_instance.get_instance().get_candle_info(candle_group_id);
                if (drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
                {
                    file_name = period.GetRealId() + "_C09C8.xml";
                }
                else
                {
                    file_name = "8192_109C8.xml";
                }
                file_name = default_path + file_name;
                drawline_instance.get_instance().get_cur_page_DrawingCanvas().Save(file_name);
                // In continuous drawing mode the flags stay set so the following drawings are
                // saved too; otherwise both are cleared.
                if (!DrawingCanvas_instance.get_instance().is_continue_when_draw_finish)
                {
                    drawline_instance.get_instance()._is_add_drawline = false;
                    drawline_instance.get_instance()._is_delete_line = false;
                }
            }
            catch (System.Exception)
            {
                // Any failure clears both flags and shows a modal warning over the main window.
                drawline_instance.get_instance()._is_add_drawline = false;
                drawline_instance.get_instance()._is_delete_line = false;
                var notify_box = new NotifyBox() { Mode = Weldalio.Sdk.NotifyType.Warning };
                notify_box.MessageContent.Text = "权限不足，画线保存失败！";
                notify_box.MessageTitle.Visibility = Visibility.Collapsed;
                notify_box.RightButton.Visibility = Visibility.Collapsed;
                System.Windows.Controls.Image image = GetResImage("res/warning_normal.png");
                notify_box.ImageLabel.Content = image;
                var module_window = notify_box.MakeNotifyWindow(notify_box, 310, 140, System.Windows.WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "提示");
                module_window.ShowInTaskbar = false;
                module_window.ShowDialog();
            }
        }
        /// <summary>
        /// Builds an Image from a file under the application base directory.
        /// </summary>
        public System.Windows.Controls.Image GetResImage(string path)
        {
            BitmapImage bitmap_Image = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + path));
            System.Windows.Controls.Image image = new System.Windows.Controls.Image() { Source = bitmap_Image };
            return image;
        }
        /// <summary>
        /// Replaces the canvas contents with the saved drawings for the current security and period
        /// or, when no file exists, with position lines and (if enabled) warn lines. Errors while
        /// loading are ignored, and the statistic rectangle step still runs.
        /// </summary>
        public void load_cur_securtiy_and_period_draw_line(int value = 0)
        {
            // Clear receives true only for value -2.
            drawline_instance.get_instance().get_cur_page_DrawingCanvas().Clear(value == -2);
            try
            {
                string account = NewProtocol.CurrentToken.Info.Account;
                string default_path = AppDomain.CurrentDomain.BaseDirectory + "users" + "\\" + account + "\\DrawLine_New\\" + drawline_instance.get_instance().get_cur_security().ToString() + "\\";
                // Analysis buttons are enabled only on the day period.
                if (drawline_instance.get_instance().get_cur_period() == Periods.day)
                {
                    foreach (var btn in wencai_btn_list)
                    {
                        btn.IsEnabled = true;
                    }
                }
                else
                {
                    foreach (var btn in wencai_btn_list)
                    {
                        btn.IsEnabled = false;
                    }
                }
                string file_name = "";
                var candle_info = candle_instance.get_instance().get_candle_info(candle_group_id);
                if (drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
                {
                    file_name = drawline_instance.get_instance().get_cur_period().GetRealId() + "_C09C8.xml";
                }
                else
                {
                    file_name = "8192_109c8.xml";
                }
                file_name = default_path + file_name;
                if (File.Exists(file_name))
                {
                    drawline_instance.get_instance().get_cur_page_DrawingCanvas().Load(file_name);
                }
                else
                {
                    drawline_instance.get_instance().get_cur_page_DrawingCanvas().load_position_line();
                    if (Sdk.Helpers.GetSpecialConfig(Functions.WarnLine))
                    {
                        drawline_instance.get_instance().get_cur_page_DrawingCanvas().LoadWarnLine();
                    }
                }
                drawline_instance.get_instance().get_cur_page_DrawingCanvas().stay_statistic = false;
            }
            catch (System.Exception) { }
            // Reloads the statistic rectangle only when the user opened it and drawline_instance
            // reports a reload is needed for this period and security.
            if (drawline_instance.get_instance().IsUserOpenStatisticRectangle && drawline_instance.get_instance().IsNeedAutoReloadStatisticRectangle(drawline_instance.get_instance().get_cur_period(), drawline_instance.get_instance().get_cur_security()))
            {
                var widget = drawline_instance.get_instance().get_ChartGridModule();
                if (widget != null)
                {
                    (widget as IQuotationChartSet).load_statistic_in_Candle();
                }
            }
        }
        /// <summary>
        /// Command handler: reloads warn lines on the current canvas only when it exists and is
        /// loaded.
        /// </summary>
        public void NotifyReloadWarnLine(object sender, ExecutedRoutedEventArgs e)
        {
            var cur_drawingCanvas = drawline_instance.get_instance().get_cur_page_DrawingCanvas();
            if (cur_drawingCanvas != null && cur_drawingCanvas.IsLoaded)
            {
                cur_drawingCanvas.LoadWarnLine();
            }
        }
        /// <summary>
        /// Unchecks the analysis buttons without touching the tool type; reset_tool_bar_state
        /// combines it with the other resets.
        /// </summary>
        public void reset_wencai_btn_state()
        {
            foreach (var btn in wencai_btn_list)
            {
                btn.ischeck = false;
            }
        }

        public void reset_zizhu_btn_state()
        {
            foreach (var btn in btn_zizhu_list)
            {
                btn.ischeck = false;
            }
        }

        /// <summary>
        /// Leaves the two sticky toggles as they are.
        /// </summary>
        public void reset_tool_btn_state()
        {
            foreach (var tool_btn in btn_tool_bar_list)
            {
                if (tool_btn.Name != "连续画线" && tool_btn.Name != "画线节点自动吸附")
                {
                    tool_btn.ischeck = false;
                }
            }
        }

        /// <summary>
        /// With continuous drawing off every drawing-tool button is unchecked; with it on nothing
        /// changes, because only buttons that are already unchecked pass the test.
        /// </summary>
        public void reset_tool_btn_state_with_lianxu()
        {
            foreach (var zizhu_btn in btn_zizhu_list)
            {
                if (lianxu_btn.ischeck == false || zizhu_btn.ischeck == false)
                {
                    zizhu_btn.ischeck = false;
                }
            }
        }

        /// <summary>
        /// Unchecks all three groups, keeping the sticky toggles, and returns to Pointer; the
        /// cursor is left to the caller.
        /// </summary>
        public void reset_tool_bar_state()
        {
            reset_wencai_btn_state();
            reset_zizhu_btn_state();
            reset_tool_btn_state();
            drawline_instance.get_instance().set_tool_type(ToolType.Pointer);
        }
        /// <summary>
        /// Builds the line tip popup once: a title row with feedback and disclaimer labels, a row
        /// for price tiles and the explanation text; show_tip fills these per tip type.
        /// </summary>
        public void init_line_popup()
        {
            this.line_tip_popup = new System.Windows.Controls.Primitives.Popup
            {
                Focusable = true,
                Height = double.NaN,
                AllowsTransparency = true,
                Placement = PlacementMode.Mouse,
                StaysOpen = false,
                Child = this.line_tip_panel,
            };
            line_tip_panel.SetBackgroundKey(BrushKeys.F2);

            DockPanel.SetDock(panel_title, Dock.Top);
            DockPanel.SetDock(panel_button, Dock.Top);
            DockPanel.SetDock(panel_text, Dock.Top);

            panel_title.LastChildFill = false;
            panel_title.Children.Add(text_title);

            text_title.SetForegroundKey(BrushKeys.C2);

            text_title.FontWeight = System.Windows.FontWeights.Bold;
            text_title.Margin = new Thickness(8, 8, 0, 0);

            panel_button.Margin = new Thickness(8, 2, 0, 0);
            panel_button.LastChildFill = false;
            DockPanel.SetDock(text_title, Dock.Left);

            // Clicking 反馈 opens a modal feedback window with six preset reasons and a free-text
            // box.
            var text_cottoming = new TextBlock() { Text = "反馈" };
            text_cottoming.MouseLeftButtonDown += (object? sender, MouseButtonEventArgs e) =>
            {
                var module_window = new WeldalioWindow(false, false);
                module_window.Title = "反馈";
                module_window.Owner = Application.Current.MainWindow;
                module_window.Width = 400;
                module_window.Height = 295;

                module_window.ShowInTaskbar = false;
                module_window.ResizeMode = ResizeMode.NoResize;
                module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                module_window.EnableDragging();
                var msg_dep = new DockPanel();
                module_window.Content = msg_dep;
                msg_dep.Margin = new Thickness(10, 5, 10, 5);
                module_window.Loaded += new RoutedEventHandler
                (
                    (sender1, o) =>
                    {
                        module_window.SetTitleContent("反馈");
                        module_window.MinimizeButton.Visibility = Visibility.Collapsed;
                        module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                    }
                );
                var reasonLabel = new TextBlock() { Text = "您想吐槽的原因是:", Height = 25 };
                msg_dep.Children.Add(reasonLabel);
                msg_dep.LastChildFill = false;
                DockPanel.SetDock(reasonLabel, Dock.Top);

                DockPanel dockPanel_bt1 = new DockPanel();
                DockPanel.SetDock(dockPanel_bt1, Dock.Top);
                DockPanel dockPanel_bt2 = new DockPanel();
                DockPanel.SetDock(dockPanel_bt2, Dock.Top);
                string[] list_string = new string[] { "画线不精准", "数据有问题", "点评不够好", "功能不好用", "界面不好看", "支持线型太少" };


                var input_box = new System.Windows.Controls.TextBox { TextWrapping = TextWrapping.Wrap, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, AcceptsReturn = true };
                int Index = 0;
                foreach (var name in list_string)
                {
                    var rd = new System.Windows.Controls.Primitives.ToggleButton() { Width = 90, Height = 32, Margin = new Thickness(3, 2, 2, 2), Content = name };
                    // The first four reasons go in row one, the last two in row two.
                    if (Index <= 3)
                    {
                        dockPanel_bt1.Children.Add(rd);
                    }
                    else
                    {
                        dockPanel_bt2.Children.Add(rd);
                    }
                    Index++;
                    // Checking a reason appends its name plus a comma to the text; unchecking
                    // removes that exact name-and-comma pair.
                    rd.Checked += new RoutedEventHandler((sender1, e1) =>
                     {
                         input_box.Text = input_box.Text + name;
                         input_box.Text = input_box.Text + ",";
                     });
                    rd.Unchecked += new RoutedEventHandler((sender1, e1) =>
                     {
                         input_box.Text = input_box.Text.Replace(name + ",", "");
                     });
                }

                dockPanel_bt1.Height = 36;
                dockPanel_bt1.LastChildFill = false;
                msg_dep.Children.Add(dockPanel_bt1);
                dockPanel_bt2.Height = 36;
                dockPanel_bt2.LastChildFill = false;
                msg_dep.Children.Add(dockPanel_bt2);

                var remarkLabel = new TextBlock() { Text = "再说点什么:", Height = 25 };
                msg_dep.Children.Add(remarkLabel);
                DockPanel.SetDock(remarkLabel, Dock.Top);

                input_box.Height = 90;
                input_box.CharacterCasing = CharacterCasing.Normal;
                msg_dep.Children.Add(input_box);
                DockPanel.SetDock(input_box, Dock.Top);


                DockPanel dock_send = new DockPanel() { Width = 379 };
                var send = new System.Windows.Controls.Button() { Margin = new Thickness(0, 5, 3, 2), IsEnabled = false, Content = "提交反馈", Width = 70, Height = 30 };
                dock_send.Children.Add(send);

                dock_send.LastChildFill = false;
                DockPanel.SetDock(send, Dock.Right);
                msg_dep.Children.Add(dock_send);
                // The send button is enabled only while the text box is not empty.
                input_box.TextChanged += new TextChangedEventHandler((s1, e1) =>
                {
                    if (string.IsNullOrEmpty(input_box.Text))
                    {
                        send.IsEnabled = false;
                    }
                    else
                    {
                        send.IsEnabled = true;
                    }

                });
                send.Click += new RoutedEventHandler((s2, e2) =>
                {
                    // Sends the URL-encoded text by HTTP GET with a millisecond timestamp
                    // appended, then closes the window and thanks the user with a tip.
                    string str_url = "http://feedback.example/liuyan/message/save/?callback=callback&type=68&content=" + HttpUtility.UrlEncode(input_box.Text) + "&_=";

                    // Ticks are 100 ns, so dividing by 10000 gives milliseconds: one second after
                    // the local epoch is 10,000,000 ticks, or 1000.
                    DateTime timeStampStart = DateTime.Now;
                    // Unix的纪元时间（作为时间戳的起点）  
                    DateTime unixEpoch = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
                    // 获得时间戳的值  
                    var latestTimeStamp = (timeStampStart.Ticks - unixEpoch.Ticks) / 10000;
                    Globals.HttpGetStringAsync(str_url + latestTimeStamp.ToString(), Weldalio.Sdk.CookieManager.GetOfficialSiteCookie());
                    try
                    {
                        if (module_window != null)
                        {
                            module_window.Close();
                            module_window = null;
                        }
                        Weldalio.Sdk.TippBox.Show("Common.TipBox.ThanksForSuggestion", drawline_instance.get_instance().get_cur_main_chart().canvas);
                    }
                    catch { }
                });
                module_window.ShowDialog();
            };
            text_cottoming.Foreground = System.Windows.Media.Brushes.LightBlue;
            panel_title.Children.Add(text_cottoming);
            DockPanel.SetDock(text_cottoming, Dock.Right);

            // Hovering the disclaimer label shows the fixed notice as a tooltip after 100 ms for
            // up to 15 s.
            var text_civosdf = new TextBlock() { Text = "免责声明", Margin = new Thickness(0, 0, 5, 0) };
            text_civosdf.SetForegroundKey(BrushKeys.C1);
            panel_title.Children.Add(text_civosdf);
            DockPanel.SetDock(text_civosdf, Dock.Right);

            TextBlock textBlock_tip = new System.Windows.Controls.TextBlock();
            ToolTipService.SetShowDuration(text_civosdf, 15000);
            ToolTipService.SetInitialShowDelay(text_civosdf, 100);
            text_civosdf.ToolTip = textBlock_tip;

            text_shuoming.SetForegroundKey(BrushKeys.C2);

            textBlock_tip.TextWrapping = TextWrapping.Wrap;
            textBlock_tip.SetForegroundKey(BrushKeys.DataUnchanged);
            textBlock_tip.Text = "【数据基于历史，画线基于模型与测试，\r\n需要投资者根据不同行情合理运用、独立\r\n判断、控制风险】\r\n示例公司©版权所有\r\nSample Corp. \r\nAll rights reserved.\r\n证券咨询服务提供：示例公司\r\n[编号：zx0000]";
            text_shuoming.Margin = new Thickness(8, 8, 8, 0);
            text_shuoming.TextWrapping = TextWrapping.Wrap;

            panel_text.Children.Add(text_shuoming);
            DockPanel.SetDock(text_shuoming, Dock.Top);
        }

        /// <summary>
        /// Tells the user why an automatic drawing could not be made, in a tip over the current main chart.
        /// </summary>
        public void show_error_tip(string text)
        {
            Weldalio.Sdk.TippBox.Show(null, text, drawline_instance.get_instance().get_cur_main_chart().canvas);
        }

        /// <summary>
        /// Shows a pointer bubble anchored to panel1: a white triangle from the application
        /// resource sanjiao above the guide text, and a button labelled by drawline_Widget.IKnow
        /// that closes it.
        /// </summary>
        public void show_first_guide_tip(DockPanel panel1)
        {
            var tip = new TopMostPopup { AllowsTransparency = true };

            var sanJiao = new System.Windows.Shapes.Path();
            var geometry = System.Windows.Application.Current.Resources[@"sanjiao"] as Geometry;
            sanJiao.Height = 5;
            sanJiao.Width = 20;
            sanJiao.Fill = System.Windows.Media.Brushes.White;
            sanJiao.Data = geometry;


            var w = new DockPanel();
            tip.Child = w;

            var tip_txt = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(8, 0, 8, 0), Background = System.Windows.Media.Brushes.White, Foreground = System.Windows.Media.Brushes.Black };
            tip_txt.set_ui_text("drawline_Widget.Tips.CYFX.Click");
            sanJiao.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            sanJiao.Margin = new System.Windows.Thickness(20, 0, 0, 0);
            w.Children.Add(sanJiao);
            DockPanel.SetDock(sanJiao, Dock.Top);

            var dc = new DockPanel();
            dc.Children.Add(tip_txt);
            DockPanel.SetDock(tip_txt, Dock.Top);
            Border buttonBorder = new Border();
            TextBlock tb_button = new TextBlock();
            buttonBorder.Child = tb_button;
            buttonBorder.SetBorderBrushKey(BrushKeys.L2);
            buttonBorder.BorderThickness = new Thickness(1);
            tb_button.set_ui_text("drawline_Widget.IKnow");
            tb_button.Background = System.Windows.Media.Brushes.White;
            tb_button.Foreground = System.Windows.Media.Brushes.Black;
            buttonBorder.Width = 62;
            buttonBorder.Margin = new System.Windows.Thickness(8, 2, 8, 4);
            buttonBorder.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            tb_button.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

            tb_button.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                tip.IsOpen = false;
            };

            dc.Children.Add(buttonBorder);
            w.Children.Add(dc);
            DockPanel.SetDock(buttonBorder, Dock.Bottom);
            tip.PlacementTarget = panel1;
            tip.IsOpen = true;

            // StaysOpen is turned off after opening, so a click outside also closes the bubble.
            tip.StaysOpen = false;
        }

        /// <summary>
        /// Saves list_toolbar_name as comma-terminated text, e.g. chengya,xianduan, under
        /// ToolBarBtn2; nothing is written while config.ini does not exist, and that file is
        /// created on the first Loaded.
        /// </summary>
        public void save_toolbar_info()
        {
            string save_str = "";
            foreach (var name in list_toolbar_name)
            {
                save_str = save_str + name + ",";
            }
            string account = NewProtocol.CurrentToken.Info.Account;
            string drawline_path = AppDomain.CurrentDomain.BaseDirectory + "users" + "\\" + account + "\\DrawLine_New\\config.ini";
            if (File.Exists(drawline_path))
            {
                StringBuilder buffer = new StringBuilder(1024);
                WinApi.WritePrivateProfileString("config", "ToolBarBtn2", save_str, drawline_path);
                save_str = buffer.ToString();
            }
        }

        /// <summary>
        /// Resets the day-period candle view: the first visible CandlePack chart gets its start
        /// index set to -1 and its zoom date cleared to year 1, then zoom_out runs. Other periods
        /// are left alone.
        /// </summary>
        public void zoom_kline()
        {
            var cur_logical_parent = drawline_instance.get_instance().get_cur_main_chart_widget();
            if (cur_logical_parent != null && cur_logical_parent is ChartGroupWidget chart_group)
            {
                foreach (ChartWidget chart_widget in chart_group.chart_grid.Children)
                {
                    if (chart_widget.IsVisible && chart_widget.series_pack is CandlePack candle_pack && (cur_logical_parent as IPeriodSettable).module_period == Periods.day)
                    {
                        var candle_info = candle_instance.get_instance().get_candle_info(candle_group_id);
                        candle_info.m_plot_start_index = -1;
                        candle_info.m_zoom_in_out_sel_date = new DateTime(1, 1, 1);
                        candle_pack.zoom_out(false, string.Empty);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sets lastest_price to the close of the newest cached candle of the first visible
        /// day-period CandlePack; it is left unchanged when no such chart exists or fewer than two
        /// dates are cached.
        /// </summary>
        public void get_cur_kline_lastest_price(ref double lastest_price)
        {
            var cur_logical_parent = drawline_instance.get_instance().get_cur_main_chart_widget();
            if (cur_logical_parent != null && cur_logical_parent is ChartGroupWidget chart_group)
            {
                foreach (ChartWidget chart_widget in chart_group.chart_grid.Children)
                {
                    if (chart_widget.IsVisible && chart_widget.series_pack is CandlePack candle_pack && (cur_logical_parent as IPeriodSettable).module_period == Periods.day)
                    {
                        System.Collections.Generic.SortedDictionary<DateTime, Dictionary<Field, FieldValue>> group_main_cache_dic = candle_pack.group_main_series_cache_dic;
                        if (group_main_cache_dic == null || group_main_cache_dic.Count <= 0)
                        {
                            return;
                        }
                        if (group_main_cache_dic != null && group_main_cache_dic.Any())
                        {
                            var all_date_list = group_main_cache_dic.Keys.ToList();
                            all_date_list.Sort();
                            if (all_date_list.Count > 1)
                            {
                                var time = all_date_list[all_date_list.Count - 1];
                                lastest_price = group_main_cache_dic[time][QuoteFields.close].ValueAsDouble();
                            }
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Records what to show and where, then restarts the 300 ms timer; repeated calls keep
        /// pushing the tip back until the mouse rests.
        /// </summary>
        public void show_tip_delay(string type, double[] list_price, Rect rc, bool show_btn_reset = false, bool auto_hide = true)
        {
            last_type = type;
            last_list_price = list_price;
            last_show_btn_reset = show_btn_reset;
            last_auto_hide = auto_hide;
            last_rect = rc;
            last_position = Mouse.GetPosition(drawline_instance.get_instance().get_cur_page_DrawingCanvas());
            tip_delay_timer.Stop();
            tip_delay_timer.Start();
        }

        /// <summary>
        /// Fills and opens the line tip at the cursor. type picks the layout: 价格 shows one price;
        /// 撑压分析支撑 or 撑压分析压力 show support list_price[0] and pressure list_price[1]; 黄金分割线 shows one
        /// tile per price. An exception while building content is ignored and the popup still
        /// opens.
        /// </summary>
        public void show_tip(string type, double[] list_price, bool show_btn_reset = false, bool auto_hide = true, WarnData warnData = null)
        {
            if (line_tip_popup == null)
            {
                init_line_popup();
            }

            // An auto-hiding tip that is already tracked is just reopened and pinned, without
            // rebuilding its content.
            if (auto_hide)
            {
                if (line_tip_rect.X != -1 || line_tip_rect.Y != -1)
                {
                    line_tip_popup.IsOpen = true;
                    line_tip_popup.StaysOpen = true;
                    return;
                }
            }
            // Default width 347; the price tip sizes to content and the golden tip uses 380.
            double width = 347;
            try
            {
                if (type == "价格")
                {
                    width = double.NaN;
                    System.Windows.Controls.TextBlock text = new TextBlock() { Text = (Theme.Languages.GetCurrentLanguageText("价格：" + list_price[0].ToString("F2"))) };
                    text.SetFontSizeKey(FontKeys.Normal);
                    text.Margin = new Thickness(8, 2, 8, 2);
                    text.SetBackgroundKey(BrushKeys.F3);
                    text.SetForegroundKey(BrushKeys.C2);
                    line_tip_panel.Children.Clear();
                    line_tip_panel.Children.Add(text);
                }
                else if (type == "撑压分析支撑" || type == "撑压分析压力")
                {
                    line_tip_panel.Children.Clear();
                    line_tip_panel.Children.Add(panel_title);
                    line_tip_panel.Children.Add(panel_button);
                    line_tip_panel.Children.Add(panel_text);

                    text_title.set_ui_text("drawline_Widget.CYFX.Title");
                    panel_button.Children.Clear();

                    panel_button.Margin = new Thickness(8, 2, 0, 0);
                    TextBlock text_yali = new TextBlock();
                    text_yali.SetForegroundKey(BrushKeys.C2);
                    text_yali.Text = (Theme.Languages.GetCurrentLanguageText("压力位(元) \r\n    " + list_price[1].ToString("F2")));
                    text_yali.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    text_yali.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    text_yali.SetBackgroundKey(BrushKeys.F4);
                    text_yali.SetBackgroundKey(BrushKeys.F4);
                    Border text_yali_border = new Border() { Child = text_yali, Width = 158, Height = 40 };
                    text_yali_border.SetBackgroundKey(BrushKeys.F4);
                    text_yali_border.Margin = new Thickness(4, 2, 8, 2);
                    panel_button.Children.Add(text_yali_border);

                    TextBlock text_zhicheng = new TextBlock();
                    text_zhicheng.SetForegroundKey(BrushKeys.C2);
                    text_zhicheng.Text = (Theme.Languages.GetCurrentLanguageText("支撑位(元) \r\n    " + list_price[0].ToString("F2")));
                    text_zhicheng.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    text_zhicheng.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    text_zhicheng.SetBackgroundKey(BrushKeys.F4);
                    Border text_zhicheng_border = new Border() { Child = text_zhicheng, Width = 158, Height = 40 };
                    text_zhicheng_border.SetBackgroundKey(BrushKeys.F4);
                    text_zhicheng_border.Margin = new Thickness(0, 2, 0, 2);
                    panel_button.Children.Add(text_zhicheng_border);
                    // The pressure tile selects index 2 on the page's 撑压 analysis graphic and the
                    // support tile selects 1; because the loop returns, e.Handled is set only when
                    // no such graphic exists.
                    text_yali_border.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                    {
                        text_yali_border.BorderThickness = new Thickness(2);
                        text_yali_border.BorderBrush = System.Windows.Media.Brushes.Yellow;
                        text_zhicheng_border.BorderThickness = ThickNessHelper.zero;

                        change_shuoming_text("撑压分析压力", list_price, show_btn_reset);

                        foreach (var item in drawline_instance.get_instance().get_cur_page_DrawingCanvas().GraphicsList)
                        {
                            if (item is GraphicsChengYaAnalysis)
                            {
                                (item as GraphicsChengYaAnalysis).sel_index = 2;
                                (item as GraphicsChengYaAnalysis).RefreshDrawing();
                                return;
                            }
                        }
                        e.Handled = true;
                    };

                    text_zhicheng_border.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                    {
                        text_zhicheng_border.BorderThickness = new Thickness(2);
                        text_zhicheng_border.BorderBrush = System.Windows.Media.Brushes.Yellow;
                        text_yali_border.BorderThickness = ThickNessHelper.zero;
                        change_shuoming_text("撑压分析支撑", list_price, show_btn_reset);

                        foreach (var item in drawline_instance.get_instance().get_cur_page_DrawingCanvas().GraphicsList)
                        {
                            if (item is GraphicsChengYaAnalysis)
                            {
                                (item as GraphicsChengYaAnalysis).sel_index = 1;
                                (item as GraphicsChengYaAnalysis).RefreshDrawing();
                                return;
                            }
                        }
                        e.Handled = true;
                    };

                    // The initial highlight follows the requested type.
                    if (type == "撑压分析支撑")
                    {
                        text_zhicheng_border.BorderThickness = new Thickness(2);
                        text_zhicheng_border.BorderBrush = System.Windows.Media.Brushes.Yellow;
                        text_yali_border.BorderThickness = ThickNessHelper.zero;
                    }
                    else
                    {
                        text_yali_border.BorderThickness = new Thickness(2);
                        text_yali_border.BorderBrush = System.Windows.Media.Brushes.Yellow;
                        text_zhicheng_border.BorderThickness = ThickNessHelper.zero;
                    }
                    change_shuoming_text(type, list_price, show_btn_reset);
                }
                else if (type == "黄金分割线")
                {
                    width = 380;
                    line_tip_panel.Children.Clear();
                    line_tip_panel.Children.Add(panel_title);
                    line_tip_panel.Children.Add(panel_button);
                    line_tip_panel.Children.Add(panel_text);

                    line_tip_popup.Child = line_tip_panel;

                    text_title.Text = "黄金分割线分析";
                    panel_button.Children.Clear();
                    list_border.Clear();

                    panel_button.Margin = new Thickness(3, 2, 0, 0);
                    int i = 0;
                    foreach (var price in list_price)
                    {
                        System.Windows.Controls.TextBlock text = new System.Windows.Controls.TextBlock();
                        string value = "";
                        // Tiles are numbered ⑴ to ⑺; a seventh or later price reuses ⑺.
                        switch (i)
                        {
                            case 0:
                                value = "⑴";
                                break;
                            case 1:
                                value = "⑵";
                                break;
                            case 2:
                                value = "⑶";
                                break;
                            case 3:
                                value = "⑷";
                                break;
                            case 4:
                                value = "⑸";
                                break;
                            case 5:
                                value = "⑹";
                                break;
                            case 6:
                                value = "⑺";
                                break;
                            default:
                                value = "⑺";
                                break;
                        }
                        text.Text = ("  " + value + "\r\n" + list_price[i].ToString("F2"));
                        text.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                        text.VerticalAlignment = System.Windows.VerticalAlignment.Center;

                        text.SetBackgroundKey(BrushKeys.F4);
                        // DataContext carries the tile index, which a click copies into the golden
                        // analysis graphic's sel_index.
                        var border = new Border() { DataContext = i, Child = text, Width = 50, Height = 40 };
                        border.SetBackgroundKey(BrushKeys.F4);
                        border.Margin = new Thickness(2, 2, 2, 2);
                        panel_button.Children.Add(border);
                        list_border.Add(border);
                        border.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                        {
                            (sender as Border).BorderThickness = new Thickness(2);
                            (sender as Border).BorderBrush = System.Windows.Media.Brushes.Yellow;
                            foreach (var other_border in list_border)
                            {
                                if (other_border != (sender as Border))
                                {
                                    other_border.BorderThickness = ThickNessHelper.zero;
                                }
                            }
                            foreach (var item in drawline_instance.get_instance().get_cur_page_DrawingCanvas().GraphicsList)
                            {
                                if (item is GraphicsGoldenAnalysis)
                                {
                                    (item as GraphicsGoldenAnalysis).sel_index = (int)(sender as Border).DataContext;
                                    (item as GraphicsGoldenAnalysis).RefreshDrawing();
                                    return;
                                }
                            }
                            e.Handled = true;
                        };
                        // The first tile starts highlighted.
                        if (i == 0)
                        {
                            border.BorderThickness = new Thickness(2);
                            border.BorderBrush = System.Windows.Media.Brushes.Yellow;
                        }
                        i++;
                    }
                    change_shuoming_text(type, list_price, show_btn_reset);
                }
                panel_reset.Children.Clear();
                if (show_btn_reset)
                {
                    // The reset button replaces the page's analysis graphic with a fresh automatic
                    // one from the matching tool; the loop returns right after Remove, so it never
                    // continues over the changed list.
                    var reset_btn = new System.Windows.Controls.Button() { Height = 20, Content = "恢复系统智能画线" };
                    panel_reset.Children.Add(reset_btn);
                    panel_reset.Width = width;
                    panel_reset.Height = 20;
                    DockPanel.SetDock(reset_btn, Dock.Bottom);
                    line_tip_panel.Children.Add(panel_reset);
                    reset_btn.Click += (System.Object sender, RoutedEventArgs e) =>
                    {
                        DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;
                        if (type == "撑压分析支撑" || type == "撑压分析压力")
                        {
                            DrawingCanvas drawingCanvas = drawline_instance.get_instance().get_cur_page_DrawingCanvas();
                            foreach (var item in drawingCanvas.GraphicsList)
                            {
                                if (item is GraphicsChengYaAnalysis)
                                {
                                    drawingCanvas.GraphicsList.Remove(item);
                                    drawingCanvas.GetToolByType(ToolType.ChengYa_Analysis).Add_Atuo_DrawLine(drawingCanvas);
                                    return;
                                }
                            }
                            return;
                        }
                        else if (type == "黄金分割线")
                        {
                            DrawingCanvas drawingCanvas = drawline_instance.get_instance().get_cur_page_DrawingCanvas();
                            foreach (var item in drawingCanvas.GraphicsList)
                            {
                                if (item is GraphicsGoldenAnalysis)
                                {
                                    drawingCanvas.GraphicsList.Remove(item);
                                    drawingCanvas.GetToolByType(ToolType.GoldenLine_Analysis).Add_Atuo_DrawLine(drawingCanvas);
                                    return;
                                }
                            }
                        }
                    };
                }
                else
                {
                    // Without a reset button the reset panel takes no height.
                    panel_reset.Height = 0;
                }
            }
            catch (Exception) { }
            this.line_tip_popup.Width = width;
            WinApi.POINT p = new WinApi.POINT();
            // Placed at the cursor's screen position; if GetCursorPos fails the tip is not opened.
            if (WinApi.GetCursorPos(ref p))
            {
                line_tip_popup.Placement = PlacementMode.MousePoint;
                line_tip_popup.PlacementRectangle = new Rect((double)p.x, (double)p.y, 100, 0);
                line_tip_popup.PlacementTarget = null;
            }
            else
            {
                return;
            }
            // Auto-hiding tips rely on the 500 ms watch; others are pinned for 1.5 s.
            line_tip_timer.Stop();
            if (auto_hide)
            {
                line_tip_timer.Start();
            }
            else
            {
                line_tip_timer_stays_open.Stop();
                line_tip_popup.StaysOpen = true;
                line_tip_timer_stays_open.Start();
            }
            line_tip_popup.IsOpen = true;
            // Tracking starts from the rect saved by show_tip_delay, so a direct call reuses
            // whatever rect was last stored.
            line_tip_rect = last_rect;
        }

        /// <summary>
        /// Rewrites text_shuoming as a bold heading, a fixed description for the type, a bold
        /// advice heading and one advice sentence chosen from list_price and the latest close.
        /// </summary>
        private void change_shuoming_text(string type, double[] list_price, bool show_btn_reset = false)
        {
            double lastest_price = 0;
            drawline_instance.get_instance()._Widget.get_cur_kline_lastest_price(ref lastest_price);
            // Setting Text to empty clears the previous inlines.
            text_shuoming.Text = "";
            text_shuoming.Inlines.Add(MakeRun("指标说明: ", FontWeights.Bold));
            if (type == "撑压分析支撑" || type == "撑压分析压力")
            {
                if (type == "撑压分析支撑")
                {
                    var r = MakeRun("根据股价历史走势，对前期谷点的判断结合筹码和波浪理论研发而成。 近期股价下跌可能达到前期反弹的起点支撑，易形成止跌回稳。\r\n\r\n");
                    r.SetForegroundKey(BrushKeys.C2);
                    text_shuoming.Inlines.Add(r);
                    text_shuoming.Inlines.Add(MakeRun("投顾分析: ", FontWeights.Bold));
                }
                else if (type == "撑压分析压力")
                {
                    var r = MakeRun("根据股价历史走势，对前期峰点的判断结合筹码和波浪理论研发而成。 近期股价上升时可能遇到前期走势的压力，易引起反转下跌。\r\n\r\n");
                    r.SetForegroundKey(BrushKeys.C2);
                    text_shuoming.Inlines.Add(r);
                    text_shuoming.Inlines.Add(MakeRun("投顾分析: ", FontWeights.Bold));
                }

                // Drawings not made automatically get a fixed no-advice sentence.
                if (show_btn_reset)
                {
                    var r = MakeRun("非系统自动生成的画线无法进行相应的投顾分析\r\n");
                    r.SetForegroundKey(BrushKeys.C2);
                    text_shuoming.Inlines.Add(r);
                }
                else if (list_price[1] < lastest_price)
                {
                    var r = MakeRun("该股目前压力位在（" + list_price[1].ToString("F2") + "元）附近，近期股价整体在压力位上方运行，意味着该股突破压制，当前正处于较为强势的格局，短期建议可持乐观态度。\r\n");
                    r.SetForegroundKey(BrushKeys.C2);
                    text_shuoming.Inlines.Add(r);
                }
                else if (list_price[0] > lastest_price)
                {
                    var r = MakeRun("该股目前支撑位在（" + list_price[0].ToString("F2") + "元）附近，但近期股价跌破支撑位，意味着短期进入弱势格局，支撑位（" + list_price[0].ToString("F2") + "元）附近将逐步转变为压力，如不能有效站回此价位，后期应当持谨慎态度对待。\r\n");
                    r.SetForegroundKey(BrushKeys.C2);
                    text_shuoming.Inlines.Add(r);
                }
                else
                {
                    // Percent distance from the latest close: close 10, pressure 11 and support
                    // 9.5 give +10 and -5; since 10 >= 5 the upside message is chosen.
                    double zone_up = 100 * (list_price[1] - lastest_price) / lastest_price;
                    double zone_down = 100 * (list_price[0] - lastest_price) / lastest_price;
                    if (Math.Abs(zone_up) >= Math.Abs(zone_down))
                    {
                        var r = MakeRun("该股距压力位（" + list_price[1].ToString("F2") + "元）有+" + zone_up.ToString("F2") + "% 的上涨空间，距支撑位（" + list_price[0].ToString("F2") + "元）有" + zone_down.ToString("F2") + "% 的下跌空间。上涨空间大于下跌空间，持股的投资者建议在没有触及止损位的前提下，耐心持股；持币的投资者在盘中可以逢低积极参与，在止损位上方耐心持有。\r\n");
                        r.SetForegroundKey(BrushKeys.C2);
                        text_shuoming.Inlines.Add(r);
                    }
                    else
                    {
                        var r = MakeRun("该股距压力位（" + list_price[1].ToString("F2") + "元）有+" + zone_up.ToString("F2") + "% 的上涨空间，距支撑位（" + list_price[0].ToString("F2") + "元）有" + zone_down.ToString("F2") + "% 的下跌空间。上涨空间小于下跌空间，持股的投资者建议注意及时止盈，锁定收益；持币的投资者在此位置不建议建仓，避免在高位套牢的风险。\r\n");
                        r.SetForegroundKey(BrushKeys.C2);
                        text_shuoming.Inlines.Add(r);
                    }
                }
            }
            else if (type == "黄金分割线")
            {

                var r = MakeRun("利用黄金分割比率的画法，以近期走势中重要的高点和低点之间的涨跌额作为计量的基数，将原涨跌幅按0.191、0.382、0.5、0.618、0.809分割为5个黄金点，股价在反转后的走势将可能在这些黄金分割点上遇到暂时的压力或支撑。\r\n\r\n");
                r.SetForegroundKey(BrushKeys.C2);
                text_shuoming.Inlines.Add(r);
                text_shuoming.Inlines.Add(MakeRun("投顾分析: ", FontWeights.Bold));

                // find_price treats list_price as descending; when the close lies outside all
                // levels, both values fall back to list_price[0] (close above it) or
                // list_price[6].
                double zhicheng = 0;
                double yali = 0;
                if (find_price(list_price, lastest_price, ref zhicheng, ref yali) == false)
                {
                    if (lastest_price > list_price[0])
                    {
                        zhicheng = list_price[0];
                        yali = list_price[0];
                    }
                    else
                    {
                        zhicheng = list_price[6];
                        yali = list_price[6];
                    }
                }

                double zone_up = 100 * (yali - lastest_price) / lastest_price;
                double zone_down = 100 * (zhicheng - lastest_price) / lastest_price;
                if (show_btn_reset)
                {
                    var r1 = MakeRun("非系统自动生成的画线无法进行相应的投顾分析\r\n");
                    r1.SetForegroundKey(BrushKeys.C2);
                    text_shuoming.Inlines.Add(r1);
                }
                else if (list_price[0] < lastest_price)
                {
                    // Close above the top level: only the support and its distance are reported.
                    var r1 = MakeRun("该股刚创出阶段历史新高，中期来看打开上升空间，暂无明显的压力位。上涨节奏寻找支撑，遇到有效支撑可以逢低关注。根据黄金比例分割线，目前支撑位在（" + zhicheng.ToString("F2") + "元）附近，距离支撑位还有" + zone_down.ToString("F2") + "%的空间。\r\n");
                    r1.SetForegroundKey(BrushKeys.C2);
                    text_shuoming.Inlines.Add(r1);
                }
                else if (list_price[6] > lastest_price)
                {
                    // Close below the bottom level: support and pressure are quoted with the
                    // distance up to the pressure.
                    var r1 = MakeRun("该股刚创出阶段历史新低，中期来看存在一定风险。该股的支撑位在（" + zhicheng.ToString("F2") + "元）附近，但下跌节奏当中往往支撑位会显得格外脆弱，而压力位会更加突出，目前该股压力位在（" + yali.ToString("F2") + "元）附近，距离压力位有+" + zone_up.ToString("F2") + "%的空间，如反弹至压力位附近不能有效突破，建议保持谨慎态度。\r\n");
                    r1.SetForegroundKey(BrushKeys.C2);
                    text_shuoming.Inlines.Add(r1);
                }
                else
                {
                    var r1 = MakeRun("该股目前压力位在（" + yali.ToString("F2") + "元）附近，上行空间还有+" + zone_up.ToString("F2") + "%。该压力位附近如不能有效突破，可以考虑减仓卖出，锁定收益。而该股支撑位则在" + zhicheng.ToString("F2") + "元附近，距离支撑位有" + zone_down.ToString("F2") + "%的空间。如回落在支撑位附近可以逢低关注。\r\n");
                    r1.SetForegroundKey(BrushKeys.C2);
                    text_shuoming.Inlines.Add(r1);
                }
            }

        }

        /// <summary>
        /// Translates text through the current language; a weight is applied only when one is
        /// passed.
        /// </summary>
        private Run MakeRun(string text, FontWeight? font = default)
        {
            Run run = new Run(Theme.Languages.GetCurrentLanguageText(text));
            if (font.HasValue)
            {
                run.FontWeight = font ?? FontWeights.Normal;
            }
            return run;
        }

        /// <summary>
        /// Scans adjacent pairs 0-1 through 5-6, so at least seven prices are needed. Prices 12,
        /// 11, 10, 9.5, 9, 8.5, 8 with close 9.7 stop at pair 2-3: pressure 10, support 9.5. A
        /// close equal to a level matches the earlier pair, so 10 gives 11 and 10.
        /// </summary>
        public bool find_price(double[] list_price, double now_price, ref double zhicheng, ref double yali)
        {
            for (int i = 0; i < 6; i++)
            {
                if (list_price[i] >= now_price && list_price[i + 1] <= now_price)
                {
                    zhicheng = list_price[i + 1];
                    yali = list_price[i];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Closes every warn window, detaching the shared menu first, and empties the map.
        /// </summary>
        public void ClearWarnPop()
        {
            foreach (var pair in warnPopDic)
            {
                var win = pair.Value;
                win.ContextMenu = null;
                win.Close();
            }
            warnPopDic.Clear();
        }

        /// <summary>
        /// Closes and forgets the window for one warn; null or unknown warns are ignored.
        /// </summary>
        public void DelWarnPop(WarnData warnData)
        {
            if (warnData == null)
            {
                return;
            }
            if (warnPopDic.ContainsKey(warnData))
            {
                var win = warnPopDic[warnData];
                win.ContextMenu = null;
                win.Close();
                warnPopDic.Remove(warnData);
            }
        }

        /// <summary>
        /// One borderless window per WarnData, created on demand by showWarnTip.
        /// </summary>
        Dictionary<WarnData, Window> warnPopDic = new Dictionary<WarnData, Window>();

        /// <summary>
        /// Shows or updates the floating tip for a warn line beside its price. The window is built
        /// once per WarnData with hover and right-click behaviour; each call refreshes its panel
        /// and moves it to the price.
        /// </summary>
        public void showWarnTip(bool showWholeTip, WarnData warnData, bool isMove = false, double movePrice = 0)
        {
            if (warnData == null)
            {
                return;
            }

            if (!warnPopDic.ContainsKey(warnData))
                warnPopDic.Add(warnData, null);

            Window win = warnPopDic[warnData];

            warning_panel panel = null;
            if (win == null)
            {
                win = new Window();
                // Not focusable and shown without activation, so the chart keeps focus.
                win.Focusable = false;
                win.ShowActivated = false;

                win.SetResourceReference(Border.BackgroundProperty, Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F2, OpacityKeys.Opacity7));
                win.ShowInTaskbar = false;
                win.WindowStyle = WindowStyle.None;
                win.AllowsTransparency = true;
                panel = new warning_panel();
                win.Content = panel;
                warnPopDic[warnData] = win;

                // Hover widens the tip to its full text and leaving shrinks it, moving it
                // horizontally only so it stays on its price line.
                win.MouseEnter += (sender, e) =>
                {
                    var temp_win = sender as Window;
                    var temp_panel = (sender as Window).Content as warning_panel;
                    if (temp_win != null)
                    {
                        if (!temp_panel._lastShowWhole)
                        {
                            temp_panel.Refresh(temp_panel._warnData, true, false);
                            SetWarnPopPosition(temp_win, false);
                            temp_win.Width = temp_panel.Width;
                        }
                    }
                    e.Handled = true;
                };

                win.MouseLeave += (sender, e) =>
                {
                    var temp_win = sender as Window;
                    var temp_panel = (sender as Window).Content as warning_panel;
                    if (temp_win != null)
                    {
                        if (temp_panel._lastShowWhole)
                        {
                            temp_panel.Refresh(temp_panel._warnData, false, false);
                            SetWarnPopPosition(temp_win, false);
                            temp_win.Width = temp_panel.Width;
                        }
                    }
                    e.Handled = true;
                };
                // A right click finds this window's WarnData by value in the map and opens the
                // shared warn menu for it.
                win.MouseRightButtonDown += (sender, e) =>
                {
                    var temp_win = sender as Window;
                    WarnData clicked_warn_data = null;
                    foreach (var kv in warnPopDic)
                    {
                        if (kv.Value == temp_win)
                        {
                            clicked_warn_data = kv.Key;
                        }
                    }

                    if (clicked_warn_data == null)
                    {
                        return;
                    }

                    BeforeShowWarnMenu(clicked_warn_data);

                    if (temp_win.ContextMenu == null)
                    {
                        SetWarnContextMenu(temp_win);
                    }
                    temp_win.ContextMenu.IsOpen = true;
                    e.Handled = true;
                };
            }
            else
            {
                panel = win.Content as warning_panel;
            }

            panel.Refresh(warnData, showWholeTip, isMove, movePrice);

            double price = 0;
            // While moving, the given price is used; otherwise the stored value text, with 0 if it
            // does not parse.
            if (isMove)
            {
                price = movePrice;
            }
            else
            {
                double.TryParse(warnData.value, out price);
            }
            SetWarnPopPosition(win, true, price);
            win.Width = panel.Width;
            // Fixed 16-px height; width follows the panel.
            win.Height = 16;
            win.Owner = System.Windows.Application.Current.MainWindow;

            win.Show();
        }

        /// <summary>
        /// Places a warn window in screen coordinates over the main chart's plot area.
        /// </summary>
        void SetWarnPopPosition(Window warnWin, bool setTop, double warnPrice = 0)
        {
            var area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            var warnPoint = drawline_instance.get_instance().get_cur_main_chart_widget().TranslatePoint(new Point(0, 0), System.Windows.Application.Current.MainWindow);
            // The chart origin in main-window coordinates becomes screen coordinates by adding the
            // working-area origin of the cursor's screen when maximised, or the window's Left and
            // Top otherwise.
            if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
            {
                var screen = System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position);
                warnPoint.X = warnPoint.X + screen.WorkingArea.X;
                warnPoint.Y = warnPoint.Y + screen.WorkingArea.Y;
            }
            else
            {
                warnPoint.X = warnPoint.X + Application.Current.MainWindow.Left;
                warnPoint.Y = warnPoint.Y + Application.Current.MainWindow.Top;
            }

            // For stock charts the flag is true only when the current time is after 11:30 and not
            // after 15:00 today; other families always use true. True places the tip at the left
            // of the plot, false at the right edge minus its width and 6 px.
            bool isMorning = true;
            if ((drawline_instance.get_instance().get_cur_main_chart_widget() as IChartFamilySettable).family == chart_family.Stock)
            {
                var nowTime = Convert.ToDateTime("11:30");
                var now = Convert.ToDateTime("15:00");
                isMorning = (nowTime.CompareTo(DateTime.Now) < 0) && !(now.CompareTo(DateTime.Now) < 0);
            }

            warnPoint.X = isMorning ? warnPoint.X + area.Left + 2 : warnPoint.X + area.Right - (warnWin.Content as warning_panel).Width - 6;
            warnWin.Left = warnPoint.X;
            if (setTop)
            {
                // The window starts 7 px above the price line, so the 16-px window straddles it.
                var warnY = drawline_instance.get_instance()._Widget.get_point_y_from_price(warnPrice);
                warnPoint.Y = warnPoint.Y + area.Top + warnY - 7;
                // A position outside the Int32 range is replaced by -1.
                if (warnPoint.Y > Int32.MaxValue || warnPoint.Y < Int32.MinValue)
                {
                    warnWin.Top = -1;
                }
                else
                {
                    warnWin.Top = warnPoint.Y;
                }
            }

        }

        /// <summary>
        /// Opens the shared warn menu on this widget for warnData.
        /// </summary>
        public void ShowWarnMenu(WarnData warnData)
        {
            if (warnData == null)
            {
                return;
            }
            BeforeShowWarnMenu(warnData);
            if (this.ContextMenu == null)
            {
                SetWarnContextMenu(this);
            }
            this.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Records the warn the menu acts on and its security's decimal count.
        /// </summary>
        void BeforeShowWarnMenu(WarnData warnData)
        {
            market_price_decimal = (int)collection_profile.GetCodeDecimal(warnData.Security);
            _selectWarnData = warnData;
        }

        /// <summary>
        /// Builds the shared menu on first use and detaches it from this widget and every warn
        /// window before attaching it to the target, so it belongs to one element at a time.
        /// </summary>
        void SetWarnContextMenu(FrameworkElement frameworkElement)
        {
            if (_contextMenu == null)
            {
                _contextMenu = MakeWarnLineMenu();
            }

            this.ContextMenu = null;
            foreach (var pair in warnPopDic)
            {
                pair.Value.ContextMenu = null;
            }
            frameworkElement.ContextMenu = _contextMenu;
        }

        /// <summary>
        /// Three items act on _selectWarnData: edit price, notice settings and delete.
        /// </summary>
        ContextMenu MakeWarnLineMenu()
        {
            ContextMenu contextMenu = new ContextMenu();

            var editPriceMenu = new MenuItem();
            contextMenu.Items.Add(editPriceMenu);
            editPriceMenu.Header = "编辑价格";
            editPriceMenu.Click += (sender, e) =>
            {
                if (editWarnPricePop == null)
                {
                    MakeEditWarnPricePop();
                }
                // Opens the price editor over the main chart at X 400 and 60 px below the warn's
                // Y.
                editWarnPricePop.PlacementTarget = drawline_instance.get_instance().get_cur_main_chart();
                double temp = 0;
                double.TryParse(_selectWarnData.value, out temp);
                var y = drawline_instance.get_instance()._Widget.get_point_y_from_price(temp);
                editWarnPricePop.PlacementRectangle = new System.Windows.Rect(400, y + 60, 141, 36);
                editWarnPricePop.IsOpen = true;
                _warnPriceBlock.Focus();
            };

            var editNoticeMenu = new MenuItem();
            contextMenu.Items.Add(editNoticeMenu);
            editNoticeMenu.Header = "预警方式设置";
            editNoticeMenu.Click += (sender, e) =>
            {
                // Opens the warn settings window for the security, then refreshes the message of
                // every line bound to this warn.
                new Weldalio.Sdk.StockWarn.StockWarnWindow() { Security = _selectWarnData.Security, SelectedIndex = 0 }.Show();
                var tempList = drawline_instance.get_instance().get_cur_page_DrawingCanvas().GraphicsList;
                foreach (var item in tempList)
                {
                    if (item is GraphicsWarnLine)
                    {
                        var line = item as GraphicsWarnLine;
                        if (line._warnData == _selectWarnData)
                        {
                            line.UpdateWarnMessage(false);
                        }
                    }
                }
            };

            var delMenu = new MenuItem();
            contextMenu.Items.Add(delMenu);
            delMenu.Header = "删除";
            delMenu.Click += (sender, e) =>
            {
                // Lines are matched by reference to the selected WarnData; the match is removed
                // after the loop so the list is not changed while it is enumerated.
                GraphicsWarnLine delGraphicsWarnLine = null;
                var drawingCanvas = drawline_instance.get_instance().get_cur_page_DrawingCanvas();
                foreach (var item in drawingCanvas.GraphicsList)
                {
                    if (item is GraphicsWarnLine)
                    {
                        var line = item as GraphicsWarnLine;
                        if (line._warnData == _selectWarnData)
                        {
                            line.DelWarnMessage();
                            delGraphicsWarnLine = line;
                        }
                    }
                }
                if (delGraphicsWarnLine != null)
                {
                    drawingCanvas.GraphicsList.Remove(delGraphicsWarnLine);
                }
            };
            contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
            // Once hidden, the menu is detached from every element, so it shows again only through
            // SetWarnContextMenu.
            contextMenu.IsVisibleChanged += (sender, e) =>
            {
                if (contextMenu.IsVisible)
                {
                    contextMenu.UpdateDefaultStyle();
                }
                else
                {
                    this.ContextMenu = null;
                    foreach (var pair in warnPopDic)
                    {
                        pair.Value.ContextMenu = null;
                    }
                }
            };
            return contextMenu;
        }

        /// <summary>
        /// Builds the small price editor popup; its Closed event, not Enter, applies the edit
        /// through MotifyPrice.
        /// </summary>
        void MakeEditWarnPricePop()
        {
            editWarnPricePop = new System.Windows.Controls.Primitives.Popup
            {
                Width = 141,
                Height = 35,
                AllowsTransparency = true,
                Placement = PlacementMode.Top,
                StaysOpen = false,
            };

            Grid frame = new Grid();
            frame.SetBackgroundKey(BrushKeys.Transparent);

            WeldalioIconConst weldalioIconConst = new WeldalioIconConst("DrawingGroup.TradingLayoutBorder");
            weldalioIconConst.Stretch = Stretch.Fill;
            weldalioIconConst.SizePattern = IconSizePattern.Other;

            var warnStackPannel = new StackPanel() { Orientation = Orientation.Horizontal, Width = 141, Height = 28, VerticalAlignment = VerticalAlignment.Bottom };
            var tip = new Label
            {
                Content = "预警价格",
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(8, 0, 0, 0),
                Width = 52,
                Height = 17,
                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
            };

            _warnPriceBlock = new TextBox
            {
                MaxLength = 10,
                Margin = new Thickness(0, 0, 0, 0),
                Width = 69,
                Height = 20,
                VerticalAlignment = VerticalAlignment.Center
            };

            // Space is swallowed; Enter closes the popup only when the text parses as a number.
            _warnPriceBlock.KeyDown += (senfer, e) =>
            {
                if (e.Key == Key.Space)
                {
                    e.Handled = true;
                }
                if (e.Key == Key.Enter)
                {
                    if (string.IsNullOrWhiteSpace(_warnPriceBlock.Text) || !double.TryParse(_warnPriceBlock.Text, out var warnPrice))
                    {
                        return;
                    }
                    editWarnPricePop.IsOpen = false;
                    e.Handled = true;
                }
            };

            // Input filter: at most one decimal point, digits only, and no more decimals than the
            // security allows. With 2 allowed, typing 5 after 12.34 forms 12.345 and is rejected.
            // The insertion is simulated at the caret without removing selected text.
            _warnPriceBlock.PreviewTextInput += (sender, e) =>
            {
                var textBox = sender as TextBox;
                if (e.Text == ".")
                {
                    if (textBox!.Text.IndexOf('.') >= 0)
                    {
                        e.Handled = true;
                    }
                    return;
                }
                if (!Sdk.Misc.formulas.isNumberic(e.Text))
                {
                    e.Handled = true;
                    return;
                }

                int decNum = (int)collection_profile.GetCodeDecimal(_selectWarnData.Security);
                var fullInput = textBox!.Text.Insert(textBox.SelectionStart, e.Text);
                var indexOf = fullInput.IndexOf('.');
                if (indexOf >= 0 && fullInput.Length - indexOf - 1 > decNum)
                {
                    e.Handled = true;
                    return;
                }
            };

            warnStackPannel.Children.Add(tip);
            warnStackPannel.Children.Add(_warnPriceBlock);

            frame.Children.Add(weldalioIconConst);
            frame.Children.Add(warnStackPannel);
            editWarnPricePop.Child = frame;
            // Escape marks the popup with Tag ESC before closing, so MotifyPrice skips the change.
            editWarnPricePop.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    (sender as System.Windows.Controls.Primitives.Popup).Tag = "ESC";
                    var pop = sender as System.Windows.Controls.Primitives.Popup;
                    e.Handled = true;
                    pop.StaysOpen = false;
                    pop.IsOpen = false;
                }
            };
            // Each opening clears the mark, loads the current value with the caret at its end and
            // ties the editor to the warn it was opened for, so later menu openings do not
            // redirect this edit.
            editWarnPricePop.Opened += (sender, e) =>
            {
                (sender as System.Windows.Controls.Primitives.Popup).Tag = "";
                _warnPriceBlock.Focus();
                _warnPriceBlock.Text = _selectWarnData.value;
                _warnPriceBlock.Select(_warnPriceBlock.Text.Length, 0);
                _warnPriceBlock.Tag = _selectWarnData;
            };
            editWarnPricePop.Closed += MotifyPrice;
        }

        /// <summary>
        /// Applies the edited price on close unless the text is empty, not a number or the popup
        /// was closed with Escape; closing by an outside click does apply it.
        /// </summary>
        private void MotifyPrice(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(_warnPriceBlock.Text) || !double.TryParse(_warnPriceBlock.Text, out var warnPrice))
            {
                return;
            }
            if ((sender as System.Windows.Controls.Primitives.Popup).Tag.ToString() == "ESC")
            {
                return;
            }

            var warnData = _warnPriceBlock.Tag as WarnData;
            var tempList = drawline_instance.get_instance().get_cur_page_DrawingCanvas().GraphicsList;
            foreach (var item in tempList)
            {
                if (item is GraphicsWarnLine)
                {
                    var line = item as GraphicsWarnLine;
                    // Compared as text after double.ToString: typing 12.50 for a stored 12.5 gives
                    // 12.5 and changes nothing; a real change reopens the warn and refreshes the
                    // line's message.
                    if (line._warnData == warnData && warnData.value != warnPrice.ToString())
                    {
                        warnData.value = warnPrice.ToString();
                        warnData.WarnStatus = WarnStatus.Open;
                        line.UpdateWarnMessage(false);
                    }
                }
            }
        }

        /// <summary>
        /// Created on first use of the edit-price menu item.
        /// </summary>
        public System.Windows.Controls.Primitives.Popup editWarnPricePop;
        private TextBox _warnPriceBlock;
        /// <summary>
        /// Set by BeforeShowWarnMenu from the selected warn's security.
        /// </summary>
        int market_price_decimal = 2;
        /// <summary>
        /// Warn the menu and editor act on; set by BeforeShowWarnMenu.
        /// </summary>
        WarnData _selectWarnData;
        ContextMenu _contextMenu;

        /// <summary>
        /// No action here on market change or on data feed start and stop.
        /// </summary>
        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }
    }
}
