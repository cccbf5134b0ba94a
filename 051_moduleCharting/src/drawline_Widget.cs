/*
 * Builds the charting module's drawing-tool toolbar as a WPF widget. CreateDefaultLayout lays out
 * an eight-column grid with the wencai buttons, the user-chosen zizhu drawing buttons and the
 * tool-bar buttons, plus a collapsible grid_expand panel where the zizhu set is edited. The Loaded
 * handler rebuilds the hosting window's caption bar into three titled sections whose widths are
 * computed from the same button counts. Each button click unchecks the other groups and passes a
 * ToolType to the shared drawline_instance, whose current page DrawingCanvas does the drawing. The
 * notify_reload setter reacts to period, security and bar-size changes and reloads that page's
 * lines from per-user XML files, while the toolbar choice is kept in a per-user config.ini. Helper
 * methods convert between canvas x/y and chart time/price using candle_info from candle_instance,
 * and popups show error tips and analysis text for auto-drawn lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using Weldalio;
using Module.Charting;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.Misc;
using System.Windows.Input;
using Weldalio.UI.Controls;
using Weldalio.Core;


namespace Module.Charting
{
    /// <summary>
    /// Keeps all toolbar state in its own fields. The constructor registers the instance as
    /// drawline_instance's _Widget, which is how other code (and get_y_open_price_from_point here)
    /// reaches candle_group_id and the helper methods.
    /// </summary>
    public class drawline_Widget : Widget, IDrawlingConfigurable, ISecuritySettable
    {
        /// <summary>
        /// True while grid_expand is visible. While it is true, the three click handlers return at
        /// once, so no tool can be started while the zizhu set is being edited.
        /// </summary>
        private bool _is_expand_bar = false;
        /// <summary>
        /// Created lazily on the first expand and reused afterwards, so the expand rows are built
        /// only once.
        /// </summary>
        private DockPanel panel_expand_line_group;
        /// <summary>
        /// The four wrap panels are created in init_expand_lines_tools_icon, each 210 wide.
        /// expand_drawlint_tools derives each row height from their child counts.
        /// </summary>
        private WrapPanel panel_expand_xiantiao;
        private WrapPanel panel_expand_tuxing;
        private WrapPanel panel_expand_shikong;
        private WrapPanel panel_expand_biaozhu;

        // 使用字母,便于查询，前缀作用: ch - chart_group_Widget
        // chart_group
        public int candle_group_id = -1;

        /// <summary>
        /// The three caption-bar header pieces must match the widths of grid columns 1, 3+4 and 6,
        /// so both the Loaded handler and expand_drawlint_tools set them. The third is a Canvas so
        /// the close button and text can be placed at absolute x offsets.
        /// </summary>
        Label title_label_1 = new Label();
        Label title_label_2 = new Label();
        Canvas title_label_3 = new Canvas();

        public ViewableModule _parent_module;

        public Security _security;

        /// <summary>
        /// Built lazily by show_error_tip and closed by m_tip_timer.
        /// </summary>
        private Popup m_tip_popup;
        private Label tip_label;
        /// <summary>
        /// The last_* fields hold the arguments of the latest show_tip_delay call so that
        /// tip_delay_timer can replay them into show_tip after the delay.
        /// </summary>
        private string last_type;
        private double[] last_list_price;
        private bool last_show_btn_reset;
        private Point last_position;
        /// <summary>
        /// Created by init_line_popup on the first show_tip call and reused for all later line
        /// tips.
        /// </summary>
        public Popup line_tip_popup;

        /// <summary>
        /// Win32 GetCursorPos fills the POINT with the cursor position in screen pixels. show_tip
        /// uses that position to place the line tip popup.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetCursorPos")]
        public static extern bool GetCursorPos(ref POINT pt);

        /// <summary>
        /// Snapshot taken at the end of each notify_reload. Comparing against it decides whether
        /// the active tool must be cancelled.
        /// </summary>
        private Period last_period = Periods.trend;
        /// <summary>
        /// -1 means no bar width has been recorded yet, so the first notify_reload skips the width
        /// and interval comparisons.
        /// </summary>
        private double last_kline_width = -1;
        private double last_kline_internal = -1;
        private DispatcherTimer m_tip_timer = new DispatcherTimer();
        private bool last_auto_hide = true;
        /// <summary>
        /// X and Y of -1 mark "no line tip shown". line_tip_timer checks the mouse against the
        /// rectangle only when neither is -1, and show_tip with auto_hide only reopens the popup
        /// when one of them is set.
        /// </summary>
        public Rect last_rect = new Rect(-1, -1, 0, 0);
        public Rect line_tip_rect = new Rect(-1, -1, 0, 0);
        /// <summary>
        /// Borders of the golden-ratio value boxes in the current tip, so that a click on one box
        /// can clear the highlight on all the others.
        /// </summary>
        private List<Border> list_border = new List<Border>();
        public DispatcherTimer line_tip_timer = new DispatcherTimer();
        /// <summary>
        /// Separate timer for tips opened with auto_hide false. It drops StaysOpen after 1.5 s
        /// rather than closing the popup itself.
        /// </summary>
        public DispatcherTimer line_tip_timer_stays_open = new DispatcherTimer();
        private DockPanel line_tip_panel = new DockPanel();
        private DockPanel panel_button = new DockPanel();
        private DockPanel panel_title = new DockPanel();
        private DockPanel panel_text = new DockPanel();
        private DockPanel panel_reset = new DockPanel();
        public TextBlock text_title = new TextBlock();
        public TextBlock text_shuoming = new TextBlock();
        public Dictionary<ToolType, bool> _line_type_to_is_first_add = new Dictionary<ToolType, bool>();
        /// <summary>
        /// Debounce timer for show_tip_delay (set to 300 ms in the constructor).
        /// </summary>
        public DispatcherTimer tip_delay_timer = new DispatcherTimer();

        // panel_total
        DockPanel panel_total = new DockPanel();
        /// <summary>
        /// Main toolbar row. Columns 0, 2, 5 and 7 are 1-pixel separators, 1 holds the wencai
        /// group, 3 holds the zizhu group, 4 holds the 14-wide expand arrow and 6 holds the
        /// tool-bar group.
        /// </summary>
        Grid grid = new Grid();
        /// <summary>
        /// Expand area shown under the main row. Its five columns line up with the main row's
        /// groups, and only column 2 gets content.
        /// </summary>
        Grid grid_expand = new Grid();
        TextBlock tb_expand = new TextBlock();
        /// <summary>
        /// Row labels of the expand panel, in display order. init_expand_lines_tools_icon compares
        /// each label to pick which dictionary fills that row.
        /// </summary>
        List<string> list_expand_name = new List<string> { "线条", "图形", "时空", "标注" };

        /// <summary>
        /// Keys of the zizhu buttons currently chosen, in the order they were added. These are keys
        /// of dic_all_index, not display labels. The list is saved as a comma list under
        /// ToolBarBtn2.
        /// </summary>
        List<string> list_toolbar_name = new List<string>();

        //按钮
        DockPanel panel_wencai_group = new DockPanel();
        DockPanel panel_lines_group = new DockPanel();
        DockPanel panel_other_func_group = new DockPanel();
        /// <summary>
        /// Assigned in init_tool_bar_icon when the "连续画线" button is built. on_tool_bar_button_click
        /// and reset_tool_btn_state_with_lianxu read its ischeck, so they depend on that assignment
        /// having happened.
        /// </summary>
        public image_tool_button lianxu_btn;

        /// <summary>
        /// Buttons of the three groups. The click handlers and reset_* methods uncheck across these
        /// lists to keep a single active tool.
        /// </summary>
        List<image_tool_button> wencai_btn_list = new List<image_tool_button>();
        List<image_tool_button> btn_zizhu_list = new List<image_tool_button>();
        /// <summary>
        /// Filled by init_tool_bar_icon with every tool-bar button except "画线颜色", so the reset
        /// loops never touch the colour button.
        /// </summary>
        List<image_tool_button> btn_tool_bar_list = new List<image_tool_button>();

        /// <summary>
        /// Maps a display label to a resource base name for the icons. Its count sets the first
        /// section width: 2 * 30 + 8 = 68.
        /// </summary>
        Dictionary<string, string> list_all_wencai_tools = new Dictionary<string, string>
        {
            { "撑压分析" , "chengya_anly"},
            { "黄金分析" , "golden"}
        };

        /// <summary>
        /// The four dictionaries from here on fill the expand rows. The key is shown as the button
        /// label and matched against zizhu button text, and the value builds the icon name and is
        /// what gets added to list_toolbar_name.
        /// </summary>
        Dictionary<string, string> list_all_xiantiao = new Dictionary<string, string>
        {
            { "直线" , "chengya"},
            { "射线" , "halfline"},
            { "线段" , "xianduan"},
            { "箭头线段" , "arrow"},
            { "水平线" , "shuiping"},
            { "垂直线" , "chuizhi"},
            { "平行线" , "pingxing"},
            { "通道线" , "channel"}
        };

        Dictionary<string, string> list_all_tuxing = new Dictionary<string, string>
        {
            { "矩形", "rectangel" },
            { "圆", "circle" }
        };

        Dictionary<string, string> list_all_shikong = new Dictionary<string, string>
        {
            { "等周期线", "period" },
            { "斐波那契周期线", "fib_period" },
            { "黄金分割", "golden_line" },
            { "江恩角度线", "jiang_en" },
            { "三浪线", "3lang" },
            { "五浪线", "5lang" },
            { "八浪线", "8lang" },
            { "幅度尺", "amplitudeRuler" },
            { "时间尺", "timeRuler" },
            { "波浪尺", "waveRuler" },
            { "速阻线", "speed" }
        };

        Dictionary<string, string> list_all_biaozhu = new Dictionary<string, string>
        {
            { "文本" , "texticon"}
        };

        /// <summary>
        /// Five entries give the tool section width 5 * 30 + 8 = 158, which equals the fixed 158
        /// used for the expanded layout.
        /// </summary>
        Dictionary<string, string> list_all_tool_bar = new Dictionary<string, string>
        {
            { "删除" , "eraser"},
            { "清屏" , "delete"},
            { "画线颜色" , "color"},
            { "连续画线" , "lianxu"},
            { "画线节点自动吸附" , "cixi"}
        };
        #region 所有工具属性的字典

        /// <summary>
        /// Maps a key to its display label. load_cur_uesr_toolbar_info uses it to drop unknown
        /// keys, and zizhu buttons take this label as Name, which on_tools_button_click compares. A
        /// key here with no dic_all_index entry passes the load filter but gets no button in
        /// reload_panel_line_gouup.
        /// </summary>
        Dictionary<string, string> dic_all_name = new Dictionary<string, string>
        {
            { "chengya_anly" , "撑压分析"},
            { "golden" , "黄金分析"},
            {"chengya" , "直线"},
            {"halfline" , "射线"},
            {"xianduan" , "线段"},
            {"arrow" , "箭头线段"},
            {"shuiping" , "水平线"},
            {"chuizhi" , "垂直线"},
            {"pingxing" , "平行线"},
            {"rectangel" , "矩形"},
            {"circle" , "圆"},
            {"period" , "等周期线"},
            {"fib_period" , "斐波那契周期线"},
            {"3lang" , "三浪线"},
            {"5lang" , "五浪线"},
            {"8lang" , "八浪线"},
            {"golden_line" , "黄金分割"},
            {"jiang_en" , "江恩角度线"},
            {"amplitudeRuler" , "幅度尺"},
            {"timeRuler" , "时间尺"},
            {"waveRuler" , "波浪尺"},
            {"speed" , "速阻线"},
            {"channel" , "通道线"},
            {"texticon" , "文本"},
            {"eraser" , "删除"},
            {"delete" , "清屏"}
        };

        /// <summary>
        /// Sort position for each zizhu key. reload_panel_line_gouup orders buttons by these
        /// numbers, not by the order in which they were chosen. For example, chosen ["circle",
        /// "chengya"] gives 22 and 1, which sort to 1 and 22, so chengya is shown first.
        /// </summary>
        Dictionary<string, int> dic_all_index = new Dictionary<string, int>
        {
            {"chengya" , 1},
            {"halfline" , 2},
            {"xianduan" , 3},
            {"arrow" , 4},
            {"shuiping" , 5},
            {"chuizhi" , 6},
            {"pingxing" , 7},
            {"rectangel" , 21},
            {"circle" , 22},
            {"channel" , 23},
            {"period" , 31},
            {"golden_line" , 32},
            {"jiang_en" , 33},
            {"fib_period" , 34},
            {"3lang" , 35},
            {"5lang" , 36},
            {"8lang" , 37},
            {"amplitudeRuler" , 38},
            {"timeRuler" , 39},
            {"waveRuler" , 40},
            {"speed" , 42},
            {"texticon" , 41},
        };

        /// <summary>
        /// Reverse of dic_all_index. reload_panel_line_gouup converts the sorted numbers back
        /// through this map, so the two must list the same pairs or a button silently disappears.
        /// </summary>
        Dictionary<int, string> dic_all_index_to_name = new Dictionary<int, string>
        {
            {1 , "chengya"},
            {2 , "halfline"},
            {3 , "xianduan"},
            {4 , "arrow"},
            {5 , "shuiping"},
            {6 , "chuizhi"},
            {7 , "pingxing"},
            {21 , "rectangel"},
            {22 , "circle"},
            {23 , "channel"},
            {31 , "period"},
            {32 , "golden_line"},
            {33 , "jiang_en"},
            {34 , "fib_period"},
            {35 , "3lang"},
            {36 , "5lang"},
            {37 , "8lang"},
            {38 , "amplitudeRuler"},
            {39 , "timeRuler"},
            {40 , "waveRuler"},
            {42 , "speed"},
            {41 , "texticon"},
        };
        #endregion
        /// <summary>
        /// Wires the Loaded handler and the three timers. The visual tree itself is built in
        /// CreateDefaultLayout.
        /// </summary>
        public drawline_Widget(ViewableModule parent_module) : base(parent_module)
        {
            Background = Brushes.Transparent;
            _parent_module = parent_module;


            // Makes this instance reachable through the shared singleton. change_shuoming_text and
            // get_y_open_price_from_point call back into it through _Widget.
            drawline_instance.get_instance()._Widget = this;

            Loaded += ((sender, e) =>
            {
                // The widget only gets its hosting WeldalioWindow after Loaded, so all caption-bar
                // rework has to wait until then.
                WeldalioWindow window = Window.GetWindow(sender as System.Windows.DependencyObject) as WeldalioWindow;
                if (window != null)
                {
                    // The caption dock panel's children are cleared further down. The close button
                    // is looked up first so it can be moved into title_label_3 instead of being
                    // lost.
                    DockPanel captionbar_panel = window.CaptionBar.dock_panel;

                    window.CaptionBar.BorderThickness = new System.Windows.Thickness(1, 1, 1, 0);
                    window.CaptionBar.SetBorderBrushKey("Brush.Border");

                    window.Background = Brushes.Transparent;

                    // 获取一个右上角关闭按钮
                    Button close_button = null;



                    // Scans the caption bar for a Button named "close_button". If more than one
                    // matches, the last one wins.
                    foreach (var v in captionbar_panel.Children)
                    {
                        if (v is Button)
                        {
                            if ((v as Button).Name == "close_button")
                            {
                                close_button = (v as Button);
                            }
                        }
                    }

                    // Losing keyboard focus collapses the expand panel. The check matters because
                    // expand_drawlint_tools toggles, so calling it while collapsed would open the
                    // panel.
                    window.LostKeyboardFocus += ((sender2, e2) =>
                    {
                        // 如果当前是展开状态，则进行关闭
                        if (_is_expand_bar)
                        {
                            expand_drawlint_tools();
                        }
                    });

                    // Removes the original caption content. close_button keeps its reference and
                    // is re-added to title_label_3 below.
                    captionbar_panel.Children.Clear();

                    //加载用户工具栏信息
                    load_cur_uesr_toolbar_info();


                    //撑压分析...前 可以改变的区域宽度，
                    int click_area_pre_width = list_all_wencai_tools.Count * (30) + 8;
                    //画线工具.... 里面 可以改变的区域宽度，
                    int click_area_middle_width = btn_zizhu_list.Count * (30) + 4;
                    //删除 ... 后 可以改变的区域宽度，
                    int click_area_next_width = list_all_tool_bar.Count * (30) + 8;

                    // Recomputed after loading because the number of zizhu buttons is only known
                    // now. CreateDefaultLayout used a placeholder of five. With the default seven
                    // buttons this is 7 * 30 + 4 = 214.
                    grid.ColumnDefinitions[3].Width = new GridLength(click_area_middle_width);
            

                    //画线区域的自动宽度，分割线的的宽度放在后面算吧 4+
                    int click_area_width = click_area_pre_width + click_area_middle_width + click_area_next_width + 14;
                    // Window width is the sum of the sections plus 4. For example, with 68 + 214 +
                    // 158 + 14 = 454, the window is 458 wide.
                    window.Width = click_area_width + 4;
                  
                    //设置高度，
                    captionbar_panel.Height = 20;
                    // Height 20 matches the 20-high separator borders added below.
                    window.CaptionBar.Height = 20;
                    captionbar_panel.LastChildFill = false;

                    // ***************图层调整开始***********************///
                    title_label_1.Width = click_area_pre_width;
                    // Adds 14 so the middle header also spans the expand arrow column 4.
                    title_label_2.Width = click_area_middle_width + 14;
                    title_label_3.Width = click_area_next_width;

                    title_label_1.SetBackgroundKey("Brush.Window");
                    title_label_2.SetBackgroundKey("Brush.Window");
                    title_label_3.SetBackgroundKey("Brush.Window");

                    Border border1 = new Border();
                    Border border2 = new Border();

                    border1.Width = 1;
                    border1.Height = 20;
                    border2.Width = 1;
                    border2.Height = 20;

                    border1.SetBackgroundKey("Brush.Border");
                    border2.SetBackgroundKey("Brush.Border");


                    DockPanel.SetDock(title_label_1, Dock.Left);
                    DockPanel.SetDock(title_label_2, Dock.Left);
                    DockPanel.SetDock(title_label_3, Dock.Left);
                    DockPanel.SetDock(border1, Dock.Left);
                    DockPanel.SetDock(border2, Dock.Left);

                    // Every piece docks Left and LastChildFill is off, so the order of these Add
                    // calls is the left-to-right order on screen.
                    captionbar_panel.Children.Add(title_label_1);
                    captionbar_panel.Children.Add(border1);
                    captionbar_panel.Children.Add(title_label_2);
                    captionbar_panel.Children.Add(border2);
                    captionbar_panel.Children.Add(title_label_3);


                    TextBlock texblock_1 = new TextBlock() { Text = "智能分析" };
                    texblock_1.SetFontSizeKey("FontSize.Smallest");
                    texblock_1.SetForegroundKey("Label.Static.Foreground");
                    title_label_1.HorizontalContentAlignment = HorizontalAlignment.Center;
                    title_label_1.VerticalContentAlignment = VerticalAlignment.Center;
                    title_label_1.Content = texblock_1;


                    TextBlock texblock_2 = new TextBlock() { Text = "自主分析" };
                    texblock_2.SetFontSizeKey("FontSize.Smallest");
                    texblock_2.SetForegroundKey("Label.Static.Foreground");
                    title_label_2.HorizontalContentAlignment = HorizontalAlignment.Center;
                    title_label_2.VerticalContentAlignment = VerticalAlignment.Center;
                    title_label_2.Content = texblock_2;

                    TextBlock texblock_3 = new TextBlock() { Text = "工具" };
                    texblock_3.SetFontSizeKey("FontSize.Smallest");
                    texblock_3.SetForegroundKey("Label.Static.Foreground");
                    title_label_3.Children.Add(texblock_3);
                    // Roughly centres the title in the tool section with integer arithmetic. For
                    // width 158: (158 - 24) / 2 - 3 = 64.
                    Canvas.SetLeft(texblock_3, (click_area_next_width - 24) / 2 - 3);
                    Canvas.SetTop(texblock_3, 2);


                    // The reused close button gets one more Click handler added with +=, which
                    // resets the cursor and toolbar state.
                    if (close_button != null)
                    {
                        title_label_3.Children.Add(close_button);
                        // Right-aligns the 13-wide button with a 4-pixel gap: 158 - 13 - 4 = 141.
                        Canvas.SetLeft(close_button, click_area_next_width - 13 - 4);
                        Canvas.SetTop(close_button, 2);


                        // 为原有关闭绑定新的事件
                        close_button.Click += ((sender1, e1) =>
                        {
                            Cursor = HelperFunctions.DefaultCursor;                  //关闭模块，鼠标变为默认样式
                            drawline_instance.get_instance().set_Cursor(HelperFunctions.DefaultCursor);

                            // 关因子窗口前，按钮置为鼠标
                            this.reset_tool_bar_state();

                            return;
                        });

                    }
                    else
                    {
                        //没获取到关闭按钮
                        //步骤：创建一个实体按钮放入工具栏最后，设置位置，设置事件（隐藏本window，在工具栏的状态为鼠标）
                        WeldalioIcon weldalio_icon = new WeldalioIcon("DrawingGroup.Window.Close");
                        // Fallback close button for when no close_button was found. Its click
                        // hides the window rather than closing it, then sets the Pointer tool and
                        // the default cursor.
                        Button btn_close = new Button() { Background = Brushes.Transparent, BorderThickness = new Thickness(0), Content = weldalio_icon, Width = 13, Height = 13, Focusable = false, Margin = new Thickness(0, 2, 3, 0) };
                        btn_close.Click += ((sender1, e1) =>
                        {
                            WeldalioWindow weldalioWindow = Window.GetWindow(sender as System.Windows.DependencyObject) as WeldalioWindow;

                            if (weldalioWindow != null)
                            {
                                weldalioWindow.Hide();
                            }

                            drawline_instance.get_instance().set_tool_type(ToolType.Pointer);  //设置为鼠标状态！

                            this.Cursor = HelperFunctions.DefaultCursor;
                            drawline_instance.get_instance().set_Cursor(HelperFunctions.DefaultCursor);
                        });

                        title_label_3.Children.Add(btn_close);
                        Canvas.SetLeft(btn_close, click_area_next_width - 13 - 4);
                        Canvas.SetTop(btn_close, 2);
                    }


                    //展示弹出框
                    try
                    {
                        // The first-guide flag is kept in the per-user config.ini under the
                        // application's base directory, in users\<account>\DrawLine_New. Any
                        // exception here is swallowed, so a missing account or an IO error only
                        // skips the guide.
                        string open_key = Weldalio.Sdk.DataService.Current.auth_info.UserAccount;

                        string inifile = AppDomain.CurrentDomain.BaseDirectory + @"users\" + open_key + @"\DrawLine_New" + @"\config.ini";
                        if (File.Exists(inifile))
                        {
                            StringBuilder str_2 = new StringBuilder(30);
                            // A missing key reads as "0", so an existing ini without the key shows
                            // the guide once and then records "1".
                            ini_file.GetPrivateProfileString("config", "first_guide_tip", "0", str_2, 30, inifile);


                            if (str_2.ToString() == "0")
                            {
                                show_first_guide_tip(panel_wencai_group);
                                ini_file.WritePrivateProfileString("config", "first_guide_tip", "1", inifile);
                            }

                        }
                        else
                        {
                            // When config.ini is absent, the directory is created and the flag is
                            // written, which also creates the file. save_toolbar_info writes only
                            // when this file exists, so saving zizhu choices depends on this step.
                            string dir = AppDomain.CurrentDomain.BaseDirectory + @"users\" + open_key + @"\DrawLine_New" + @"\";
                            if (!Directory.Exists(dir))
                            {
                                Directory.CreateDirectory(dir);
                            }
                            ini_file.WritePrivateProfileString("config", "first_guide_tip", "1", inifile);
                            show_first_guide_tip(panel_wencai_group);
                        }

                    }

                    catch (Exception)
                    {
                        // 出错处理
                    }
                }
            });


            // Closes the error tip. Its interval is set on each show_error_tip call.
            m_tip_timer.Tick += ((sender1, e1) =>
            {
                m_tip_popup.IsOpen = false;
                m_tip_timer.Stop();

            });

            //画线工具弹出框的时钟
            line_tip_timer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            // Every 500 ms, once a line tip is tracked, closes the tip when the mouse is neither
            // inside the line's rectangle (in drawing canvas coordinates) nor over the popup
            // panel. It then resets the rectangle to -1 and stops itself.
            line_tip_timer.Tick += (sender1, e1) =>
            {
                if ((line_tip_rect.Left != -1) && (line_tip_rect.Top != -1))
                {
                    Point mPt = Mouse.GetPosition(drawline_instance.get_instance().get_cur_page_DrawingCanvas());
                    if (!line_tip_rect.Contains(mPt) && !line_tip_panel.IsMouseOver)
                    {
                        line_tip_popup.IsOpen = false;
                        line_tip_popup.StaysOpen = false;
                        line_tip_rect.X = -1;
                        line_tip_rect.Y = -1;
                        line_tip_timer.Stop();
                    }
                }
            };

            //鼠标移动到线条上时，弹出提示框的内部时钟,保证1.5s后提示框关闭.
            line_tip_timer_stays_open.Interval = new TimeSpan(0, 0, 0, 0, 1500);
            // Ends the stay-open period: clears the tracked rectangle and lets the popup close on
            // the next outside click.
            line_tip_timer_stays_open.Tick += (sender1, e1) =>
            {
                line_tip_timer_stays_open.Stop();
                line_tip_rect.X = -1;
                line_tip_rect.Y = -1;
                line_tip_popup.StaysOpen = false;
            };




            tip_delay_timer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            // Shows the delayed tip only if the mouse is at exactly the point recorded by
            // show_tip_delay. Any movement during the 300 ms cancels it.
            tip_delay_timer.Tick += (sender1, e1) =>
            {
                tip_delay_timer.Stop();

                Point mPt = Mouse.GetPosition(drawline_instance.get_instance().get_cur_page_DrawingCanvas());
                if (last_position == mPt)
                {
                    show_tip(last_type, last_list_price, last_show_btn_reset, last_auto_hide);
                }
            };
        }

        /// <summary>
        /// Builds panel_total: the toolbar grid on top, a 1-pixel border, and grid_expand docked at
        /// the bottom and collapsed. The Loaded handler writes grid.ColumnDefinitions[3], so these
        /// columns must exist before it runs.
        /// </summary>
        public override Weldalio.Sdk.ModuleModel.WidgetLayout CreateDefaultLayout()
        {
            WidgetLayout widgetLayout = new WidgetLayout();
            panel_total.Children.Add(grid);

            grid.SetBackgroundKey("Brush.Sunken");

            DockPanel.SetDock(grid, Dock.Top);

            Border border = new Border() { Height = 1 };
            border.SetBackgroundKey("Brush.Border");
            panel_total.Children.Add(border);
            DockPanel.SetDock(border, Dock.Top);
            panel_total.Children.Add(grid_expand);
            DockPanel.SetDock(grid_expand, Dock.Bottom);
            grid_expand.Visibility = System.Windows.Visibility.Collapsed;

            panel_total.LastChildFill = false;
            panel_lines_group.LastChildFill = false;

            //设置布局，分成三个分割区
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());

            grid.Height = 28;

            //设置每个区域的宽度
            int click_area_pre_width = list_all_wencai_tools.Count * (30) + 8;
            // Placeholder of five buttons (5 * 30 + 4 = 154) until the Loaded handler has loaded
            // the user's buttons and widens column 3.
            int click_area_middle_width = 5 * 30 + 4;
            int click_area_next_width = list_all_tool_bar.Count * (30) + 8;

            // The same 4-pixel left inset for each group keeps the first button off the separator.
            panel_wencai_group.Margin = new Thickness(4, 0, 0, 0);
            panel_lines_group.Margin = new Thickness(4, 0, 0, 0);
            panel_other_func_group.Margin = new Thickness(4, 0, 0, 0);

            //加载按钮.
            init_wencai_tools_icon(panel_wencai_group);
            // The zizhu group is not filled here. load_cur_uesr_toolbar_info fills it from the
            // Loaded handler.
            init_tool_bar_icon(panel_other_func_group);

            //添加布局分割线
            Border sep1 = new Border();
            Border sep2 = new Border();
            Border sep3 = new Border();
            Border sep4 = new Border();
            sep1.Width = 1;
            sep1.Height = 28;
            sep2.Width = 1;
            sep2.Height = 28;
            sep3.Width = 1;
            sep3.Height = 28;
            sep4.Width = 1;
            sep4.Height = 28;

            sep1.SetBackgroundKey("Brush.Border");
            sep2.SetBackgroundKey("Brush.Border");
            sep3.SetBackgroundKey("Brush.Border");
            sep4.SetBackgroundKey("Brush.Border");

            //布局
            grid.Children.Add(sep1);
            // Children are assigned to columns by Grid.SetColumn below, so the order of the Add
            // calls does not matter for position.
            grid.Children.Add(panel_wencai_group);
            grid.Children.Add(sep2);
            grid.Children.Add(panel_lines_group);
            //添加空白分割区
            Label label_space = new Label();
            // Empty label in column 4 that becomes the expand arrow toggle further down.
            grid.Children.Add(label_space);
            grid.Children.Add(sep3);
            grid.Children.Add(panel_other_func_group);
            grid.Children.Add(sep4);

            Grid.SetColumn(sep1, 0);
            Grid.SetColumn(panel_wencai_group, 1);
            Grid.SetColumn(sep2, 2);
            Grid.SetColumn(panel_lines_group, 3);
            Grid.SetColumn(label_space, 4);
            Grid.SetColumn(sep3, 5);
            Grid.SetColumn(panel_other_func_group, 6);
            Grid.SetColumn(sep4, 7);



            // Resulting widths: 1, 68, 1, 154, 14, 1, 158, 1.
            grid.ColumnDefinitions[0].Width = new GridLength(1);
            grid.ColumnDefinitions[1].Width = new GridLength(click_area_pre_width);
            grid.ColumnDefinitions[2].Width = new GridLength(1);
            grid.ColumnDefinitions[3].Width = new GridLength(click_area_middle_width);
            grid.ColumnDefinitions[4].Width = new GridLength(14);
            grid.ColumnDefinitions[5].Width = new GridLength(1);
            grid.ColumnDefinitions[6].Width = new GridLength(click_area_next_width);
            grid.ColumnDefinitions[7].Width = new GridLength(1);



            #region [加载其他功能界面]
            widgetLayout.Content = panel_total;                   //加载panel

            // Five expand columns: under wencai, separator, zizhu editor, separator, under the
            // tool bar.
            grid_expand.ColumnDefinitions.Add(new ColumnDefinition());
            grid_expand.ColumnDefinitions.Add(new ColumnDefinition());
            grid_expand.ColumnDefinitions.Add(new ColumnDefinition());
            grid_expand.ColumnDefinitions.Add(new ColumnDefinition());
            grid_expand.ColumnDefinitions.Add(new ColumnDefinition());

            Border sep1_expand = new Border();
            Border sep2_expand = new Border();

            sep1_expand.Width = 1;
            // Separators are made 1000 high and are cut to whatever height grid_expand gets.
            sep1_expand.Height = 1000;
            sep2_expand.Width = 1;
            sep2_expand.Height = 1000;

            sep1_expand.SetBackgroundKey("Brush.Border");
            sep2_expand.SetBackgroundKey("Brush.Border");

            grid_expand.Children.Add(sep1_expand);
            grid_expand.Children.Add(sep2_expand);

            Grid.SetColumn(sep1_expand, 1);
            Grid.SetColumn(sep2_expand, 3);

            grid_expand.ColumnDefinitions[0].Width = new GridLength(click_area_pre_width);
            grid_expand.ColumnDefinitions[1].Width = new GridLength(1);
            grid_expand.ColumnDefinitions[2].Width = new GridLength(click_area_middle_width);
            grid_expand.ColumnDefinitions[3].Width = new GridLength(1);
            grid_expand.ColumnDefinitions[4].Width = new GridLength(click_area_next_width);

            tb_expand.Text = ("▼");
            tb_expand.FontSize = 10;

            // The arrow text flips between ▼ and ▲ in expand_drawlint_tools to show the current
            // state.
            label_space.Content = tb_expand;
            label_space.HorizontalContentAlignment = HorizontalAlignment.Center;
            label_space.VerticalContentAlignment = VerticalAlignment.Center;

            label_space.MouseLeftButtonDown += ((sender, e) =>
            {
                expand_drawlint_tools();
            }); 
            #endregion

            return widgetLayout;
        }


        /// <summary>
        /// Toggles the expand panel. Expanded, the sections use fixed widths 68, 244 (8 * 30 + 4,
        /// room for eight buttons) and 158, and the window grows to fit the expand rows. Collapsed,
        /// widths are recomputed from the button counts and the window returns to height 51.
        /// </summary>
        private void expand_drawlint_tools()
            {
                _is_expand_bar = !_is_expand_bar;

                //设置每个区域的宽度
                int click_area_pre_width_ex = 68;
                int click_area_middle_width_ex = 244;
                int click_area_next_width_ex = 158;
                if (_is_expand_bar)
                {
                    // Any active tool is cancelled before expanding, because while expanded the
                    // click handlers ignore input and a running tool could not be switched off
                    // from the toolbar.
                    reset_tool_bar_state();

                    Cursor = HelperFunctions.DefaultCursor;                  //关闭模块，鼠标变为默认样式
                    drawline_instance.get_instance().set_Cursor(HelperFunctions.DefaultCursor);

                    // Freezes check-state changes on all toolbar buttons while the editor is open.
                    this.enable_tool_btn_change_state(false);

                    grid_expand.Visibility = System.Windows.Visibility.Visible;
                    grid.ColumnDefinitions[1].Width = new GridLength(click_area_pre_width_ex);
                    // Adds 1 so expand column 0 covers the main row's separator plus the wencai
                    // column (1 + 68).
                    grid_expand.ColumnDefinitions[0].Width = new GridLength(click_area_pre_width_ex + 1);
                    grid.ColumnDefinitions[3].Width = new GridLength(click_area_middle_width_ex);
                    // Adds 14 so the editor spans the zizhu column and the arrow column: 244 + 14
                    // = 258.
                    grid_expand.ColumnDefinitions[2].Width = new GridLength(click_area_middle_width_ex + 14);

                    // 使用空白的按钮填充当前区域
                    for (int i = panel_lines_group.Children.Count; i < 9; ++i)
                    {
                        // reload_panel_line_gouup leaves eight cells (buttons plus blanks). This
                        // pads the panel up to nine children while expanded.
                        add_blank_btn_to_panel(panel_lines_group);
                    }

                    // Built once. Later expands reuse the same rows, and their checked marks are
                    // kept up to date by the click handler in init_expand_xiantiao.
                    if (panel_expand_line_group == null)
                    {
                        Border border_expand_line_group = new Border();
                        panel_expand_line_group = new DockPanel();
                        border_expand_line_group.Child = panel_expand_line_group;
                        border_expand_line_group.BorderThickness = new Thickness(0, 0, 0, 1);
                        border_expand_line_group.SetBorderBrushKey("Brush.Border");
                        init_expand_lines_tools_icon(panel_expand_line_group);
                        grid_expand.Children.Add(border_expand_line_group);
                        panel_expand_line_group.SetBackgroundKey("Brush.Module");
                        Grid.SetColumn(border_expand_line_group, 2);

                    }
                    WeldalioWindow window = Window.GetWindow(this) as WeldalioWindow;
                    if (window != null)
                    {
                        // Rows per group, seven buttons to a row: a count below 7 gives one row,
                        // otherwise ceil(count / 7). For example, 11 shikong items give 2 rows (56
                        // px), 8 xiantiao items give 2, tuxing (2) and biaozhu (1) give 1 each.
                        int hei_line = (panel_expand_xiantiao.Children.Count / 7 <= 0 ? 1 : (int)Math.Ceiling(panel_expand_xiantiao.Children.Count / 7.0));
                        panel_expand_xiantiao.Height = hei_line * 28;

                        int hei_biaozhu = (panel_expand_biaozhu.Children.Count / 7 <= 0 ? 1 : (int)Math.Ceiling(panel_expand_biaozhu.Children.Count / 7.0));
                        panel_expand_biaozhu.Height = hei_biaozhu * 28;

                        int hei_shikong = (panel_expand_shikong.Children.Count / 7 <= 0 ? 1 : (int)Math.Ceiling(panel_expand_shikong.Children.Count / 7.0));
                        panel_expand_shikong.Height = hei_shikong * 28;

                        int hei_tuxing = (panel_expand_tuxing.Children.Count / 7 <= 0 ? 1 : (int)Math.Ceiling(panel_expand_tuxing.Children.Count / 7.0));
                        panel_expand_tuxing.Height = hei_tuxing * 28;

                        // With the counts above there are 6 rows, so grid_expand is 168,
                        // panel_total is 1 + 28 + 168 = 197 and the window is 21 + 28 + 168 = 217.
                        grid_expand.Height = (hei_line + hei_biaozhu + hei_shikong + hei_tuxing) * 28;
                        panel_total.Height = 1 + 28 + (hei_line + hei_biaozhu + hei_shikong + hei_tuxing) * 28;
                        window.Height = 21 + 28 + (hei_line + hei_biaozhu + hei_shikong + hei_tuxing) * 28;
                        // 68 + 244 + 158 + 14 + 4 = 488.
                        window.Width = click_area_pre_width_ex + click_area_middle_width_ex + click_area_next_width_ex + 14 + 4;
                    }


                    tb_expand.Text = ("▲");

                }
                else
                {

                    // Collapse path: re-allows check changes, then rebuilds the wencai buttons
                    // from scratch so no leftover check or disabled look survives.
                    this.enable_tool_btn_change_state(true);
                    //去掉所有工具状态为灰色，进入正常状态
                    panel_wencai_group.Children.Clear();
                    // Cleared together with the panel because init_wencai_tools_icon appends to
                    // wencai_btn_list. Otherwise the list would also hold the removed buttons.
                    wencai_btn_list.Clear();
                    init_wencai_tools_icon(panel_wencai_group);
                    // The wencai buttons are enabled only when the current period is day, the same
                    // rule load_cur_securtiy_and_period_draw_line applies.
                    if (drawline_instance.get_instance().get_cur_period() == Periods.day)
                    {
                        foreach (var v in wencai_btn_list)
                        {
                            v.IsEnabled = true;
                        }
                    }
                    else
                    {
                        foreach (var v in wencai_btn_list)
                        {
                            v.IsEnabled = false;
                        }
                    }

                    click_area_pre_width_ex = list_all_wencai_tools.Count * (30) + 8;
                    click_area_middle_width_ex = btn_zizhu_list.Count * (30) + 4;
                    click_area_next_width_ex = list_all_tool_bar.Count * (30) + 8;
                    grid.ColumnDefinitions[1].Width = new GridLength(click_area_pre_width_ex);
                    grid.ColumnDefinitions[3].Width = new GridLength(click_area_middle_width_ex);
                    grid.ColumnDefinitions[6].Width = new GridLength(click_area_next_width_ex);

                    WeldalioWindow window = Window.GetWindow(this) as WeldalioWindow;
                    if (window != null)
                    {
                        // Fixed collapsed height. panel_total is set to 35 just below.
                        window.Height = 51;
                        int click_area_width = click_area_pre_width_ex + click_area_middle_width_ex + click_area_next_width_ex + 14;
                        window.Width = click_area_width + 4;
                    }

                    panel_total.Height = 35;
                    grid_expand.Visibility = System.Windows.Visibility.Collapsed;
                    tb_expand.Text = ("▼");
                }


                // Runs for both branches, so the caption headers always follow the last computed
                // widths.
                title_label_1.Width = click_area_pre_width_ex;
                title_label_2.Width = click_area_middle_width_ex + 14;
                title_label_3.Width = click_area_next_width_ex;

            }

        /// <summary>
        /// Adds a 30 x 28 placeholder cell with a 22 x 22 dashed-looking border. It keeps the zizhu
        /// area a fixed number of cells wide. The blank cell is a DockPanel, so the type checks on
        /// image_tool_button skip it.
        /// </summary>
        private void add_blank_btn_to_panel(DockPanel panel)
        {
            DockPanel dock_tem = new DockPanel() { Margin = new Thickness(0, 2, 0, 0) };
            Border border_tem = new Border();
            dock_tem.Children.Add(border_tem);
            border_tem.BorderThickness = new Thickness(1);
            dock_tem.Margin = new Thickness(0, 3, 0, 0);
            border_tem.Width = 22;
            border_tem.Height = 22;

            dock_tem.Width = 30;
            dock_tem.Height = 28;

            // The absolute-mapped gradient runs from (0,5) to (5,0) and repeats. Its stops switch
            // between the border colour and transparent every 0.2, producing short diagonal
            // stripes that read as a dashed border.
            var linearGradientBrush = new LinearGradientBrush
            {
                SpreadMethod = GradientSpreadMethod.Repeat,
                StartPoint = new Point(0, 5),
                EndPoint = new Point(5, 0),
                MappingMode = BrushMappingMode.Absolute
            };
            // The cast requires QuickBrushes.ModuleBorder to be a SolidColorBrush; any other brush
            // type would throw here.
            var color = ((SolidColorBrush)(QuickBrushes.ModuleBorder)).Color;
            linearGradientBrush.GradientStops.Add(new GradientStop(color, 0));
            linearGradientBrush.GradientStops.Add(new GradientStop(color, 0.2));
            linearGradientBrush.GradientStops.Add(new GradientStop(Colors.Transparent, 0.2));
            linearGradientBrush.GradientStops.Add(new GradientStop(Colors.Transparent, 0.4));
            linearGradientBrush.GradientStops.Add(new GradientStop(color, 0.4));
            linearGradientBrush.GradientStops.Add(new GradientStop(color, 0.6));
            linearGradientBrush.GradientStops.Add(new GradientStop(Colors.Transparent, 0.6));
            linearGradientBrush.GradientStops.Add(new GradientStop(Colors.Transparent, 0.8));
            linearGradientBrush.GradientStops.Add(new GradientStop(color, 0.8));
            linearGradientBrush.GradientStops.Add(new GradientStop(color, 1));

            border_tem.BorderBrush = linearGradientBrush;
            panel.Children.Add(dock_tem);
            DockPanel.SetDock(border_tem, Dock.Top);
            dock_tem.LastChildFill = false;




        }

        //增加这一个功能，当工具处于绘图状态时，禁用所有得功能时间.
        private void enable_tool_btn_change_state(bool is_can)
        {
            // Sets _is_enable_check_change on every image_tool_button in the three group panels.
            // Blank cells are skipped by the type test.
            foreach (var v in panel_lines_group.Children)
            {
                if (v is image_tool_button)
                {
                    (v as image_tool_button)._is_enable_check_change = is_can;
                }
            }
            foreach (var v in panel_wencai_group.Children)
            {
                if (v is image_tool_button)
                {
                    (v as image_tool_button)._is_enable_check_change = is_can;
                }
            }
            foreach (var v in panel_other_func_group.Children)
            {
                if (v is image_tool_button)
                {
                    (v as image_tool_button)._is_enable_check_change = is_can;
                }
            }
        }



        /// <summary>
        /// Creates one docked row per label in list_expand_name: a 30-wide caption and a 210-wide
        /// wrap panel filled from the matching dictionary.
        /// </summary>
        private void init_expand_lines_tools_icon(DockPanel panel_group)
        {
            foreach (var line_name in list_expand_name)
            {
                DockPanel panel_2 = new DockPanel() { LastChildFill = false };
                panel_group.Children.Add(panel_2);
                DockPanel.SetDock(panel_2, Dock.Top);
                Label labelx = new Label() { Content = line_name };
                labelx.SetFontSizeKey("FontSize.Smallest");
                labelx.Width = 30;
                labelx.Margin = new Thickness(4, 3, 0, 0);
                panel_2.Children.Add(labelx);
                DockPanel.SetDock(labelx, Dock.Left);

                if (line_name == "线条")
                {
                    panel_expand_xiantiao = new WrapPanel()
                    {
                        Width = 210
                    };
                    panel_2.Children.Add(panel_expand_xiantiao);
                    DockPanel.SetDock(panel_expand_xiantiao, Dock.Left);
                    init_expand_xiantiao(list_all_xiantiao, panel_expand_xiantiao);

                }

                if (line_name == "图形")
                {
                    panel_expand_tuxing = new WrapPanel()
                    {
                        Width = 210
                    };
                    panel_2.Children.Add(panel_expand_tuxing);
                    DockPanel.SetDock(panel_expand_tuxing, Dock.Left);
                    init_expand_xiantiao(list_all_tuxing, panel_expand_tuxing);
                }

                if (line_name == "时空")
                {
                    panel_expand_shikong = new WrapPanel()
                    {
                        Width = 210
                    };
                    panel_2.Children.Add(panel_expand_shikong);
                    DockPanel.SetDock(panel_expand_shikong, Dock.Left);
                    init_expand_xiantiao(list_all_shikong, panel_expand_shikong);
                }

                if (line_name == "标注")
                {
                    panel_expand_biaozhu = new WrapPanel()
                    {
                        Width = 210
                    };
                    panel_2.Children.Add(panel_expand_biaozhu);
                    DockPanel.SetDock(panel_expand_biaozhu, Dock.Left);
                    init_expand_xiantiao(list_all_biaozhu, panel_expand_biaozhu);
                }
            }
        }


        /// <summary>
        /// Creates one expand_tool_button per dictionary entry, with the icon
        /// "Module.Charting.Resources.&lt;value&gt;.png" and the label as Name. A button starts
        /// checked when a current zizhu button shows the same label.
        /// </summary>
        private void init_expand_xiantiao(Dictionary<string, string> list_string, WrapPanel wrap_panel)
        {
            foreach (var line_pair in list_string)
            {
                string str_icon = "Module.Charting.Resources." + line_pair.Value + ".png";
                expand_tool_button btn = new expand_tool_button(str_icon, line_pair.Key)
                {
                    Name = line_pair.Key
                };
                wrap_panel.Children.Add(btn);

                // Matches on the zizhu button's _show_text. Zizhu buttons take their text from
                // dic_all_name, so labels here must equal dic_all_name's labels for the marks to
                // line up.
                foreach (var v in btn_zizhu_list)
                {
                    if (v._show_text == line_pair.Key)
                    {
                        btn.ischeck = true;
                        break;
                    }
                }
                // A click toggles membership. The check mark flips only when add or delete
                // succeeds; otherwise an error tip explains the 8-button maximum or 3-button
                // minimum.
                btn.MouseLeftButtonDown += ((sender, e) =>
                {
                    if (btn.ischeck == false)
                    {
                        if (add_btn_to_zizhu_list(line_pair.Value))
                        {
                            btn.ischeck = true;
                        }
                        else
                        {
                            show_error_tip("最大仅支持添加8个自主分析按钮");
                        }
                    }
                    else
                    {
                        if (del_btn_to_zizhu_list(line_pair.Value))
                        {
                            btn.ischeck = false;
                        }
                        else
                        {
                            show_error_tip("至少选3个自主分析能更好帮助您");
                        }
                    }

                });

            }
        }

        /// <summary>
        /// Adds when fewer than 8 zizhu buttons exist, so at most 8. It then rebuilds the zizhu
        /// group and persists the list. The count tested is btn_zizhu_list, the built buttons, not
        /// list_toolbar_name.
        /// </summary>
        private bool add_btn_to_zizhu_list(string name)
        {
            if (btn_zizhu_list.Count < 8)
            {
                list_toolbar_name.Add(name);
                reload_panel_line_gouup(list_toolbar_name);

                //保存当前内容到用户工具栏中
                save_toolbar_info();

                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes only when more than 3 buttons exist, so at least 3 remain. List.Remove drops the
        /// first matching key, then the group is rebuilt and saved.
        /// </summary>
        private bool del_btn_to_zizhu_list(string name)
        {
            if (btn_zizhu_list.Count > 3)
            {
                list_toolbar_name.Remove(name);
                reload_panel_line_gouup(list_toolbar_name);

                //保存当前内容到用户工具栏中
                save_toolbar_info();

                return true;
            }
            return false;
        }
 

        
        //每查询一次用户的工具栏
        void load_cur_uesr_toolbar_info()
        {
            // Reads ToolBarBtn2 (up to 1024 characters) and keeps only keys known to dic_all_name.
            // The trailing comma written by save_toolbar_info yields an empty last item, which
            // fails the lookup and is dropped.
            list_toolbar_name.Clear();
            string line_str = "";
            try
            {
                string open_key = Weldalio.Sdk.DataService.Current.auth_info.UserAccount;

                string inifile = AppDomain.CurrentDomain.BaseDirectory + @"users\" + open_key + @"\DrawLine_New" + @"\config.ini";
                if (File.Exists(inifile))
                {
                    StringBuilder str_2 = new StringBuilder(1024);
                    ini_file.GetPrivateProfileString("config", "ToolBarBtn2", "", str_2, 1024, inifile);

                    line_str = str_2.ToString();
                }

                //对字符串进行处理
                if (!string.IsNullOrEmpty(line_str))
                {
                    string[] str_group = line_str.Split(',');
                    foreach (string str_temp in str_group)
                    {

                        string name_temp = "";
                        if (dic_all_name.TryGetValue(str_temp, out name_temp))
                        {
                            list_toolbar_name.Add(str_temp);

                        }
                    }

                }

                //如果为空，那么把默认值添加进去
                if (list_toolbar_name.Count <= 0)
                {
                    // Nothing valid stored: the seven default keys are used instead.
                    list_toolbar_name = new List<string>() { "chengya", "xianduan", "rectangel", "circle", "golden_line", "period", "texticon" };
                }

                // Tops the list up to three keys, taking dic_all_index keys in enumeration order
                // and skipping ones already present. For example, ["circle"] becomes ["circle",
                // "chengya", "halfline"].
                if (list_toolbar_name.Count < 3)
                {
                    foreach (var v in dic_all_index)   //v.Key
                    {
                        if (list_toolbar_name.Count >= 3)
                        {
                            break;
                        }

                        if (list_toolbar_name.IndexOf(v.Key) < 0)
                        {
                            list_toolbar_name.Add(v.Key);
                        }
                    }
                }

                //重新加载画布区域
                reload_panel_line_gouup(list_toolbar_name);
            }
            catch (Exception)
            {
                //出错处理
            }

        }

        /// <summary>
        /// Rebuilds the zizhu group from the given keys. An empty list leaves the existing buttons
        /// untouched. Keys are sorted by their dic_all_index number, each becomes an
        /// image_tool_button, and blanks fill the row to eight cells.
        /// </summary>
        void reload_panel_line_gouup(List<string> list_toolbar_name)
        {
            if (list_toolbar_name.Count > 0)
            {
                panel_lines_group.Children.Clear();
                btn_zizhu_list.Clear();


                //根据名字获取所有的序列位置，再重新排序
                List<int> list_pos = new List<int>();
                int pos_tem;
                foreach (var v in list_toolbar_name)
                {

                    // Keys without a dic_all_index entry are skipped here and so get no button.
                    if (dic_all_index.TryGetValue(v, out pos_tem))
                    {
                        if (pos_tem >= 0)
                        {
                            list_pos.Add(pos_tem);
                        }
                    }

                }

                //升序排序
                list_pos.Sort();
                List<string> list_name_tem = new List<string>();
                string name_tem;
                foreach (var v in list_pos)
                {
                    name_tem = "";
                    if (dic_all_index_to_name.TryGetValue(v, out name_tem))
                    {
                        list_name_tem.Add(name_tem);

                    }
                }

                //开始赋值吧

                int list_name_temCount = 0;
                foreach (var v in list_name_tem)
                {
                    string icon_key = "Module.Charting.Resources." + v + ".png";
                    string icon_key_over = "Module.Charting.Resources." + v + "_over.png";

                    string name_ch = "";
                    dic_all_name.TryGetValue(v, out name_ch);

                    // The button label and Name are the display label from dic_all_name.
                    // on_tools_button_click picks the ToolType by comparing that Name.
                    image_tool_button btn = new image_tool_button(icon_key, icon_key_over, name_ch);

                    btn_zizhu_list.Add(btn);
                    btn.Name = name_ch;
                    panel_lines_group.Children.Add(btn);

                    // The click is hooked on both the button and its img so a press on either one
                    // reaches on_tools_button_click.
                    btn.MouseLeftButtonDown += ((sender, e) =>
                    {
                        this.on_tools_button_click(btn);
                    });

                    btn.img.MouseLeftButtonDown += ((sender, e) =>
                    {
                        this.on_tools_button_click(btn);
                    });
                    list_name_temCount++;
                }

                //添加空白分割块
                for (; list_name_temCount <= 7; ++list_name_temCount)
                {
                    // Pads with blanks until the row has eight cells. For example, five buttons
                    // get three blanks.
                    add_blank_btn_to_panel(panel_lines_group);
                }
            }
        }

        /// <summary>
        /// Builds the wencai buttons with normal, hover and disabled icons (_over and _dis
        /// suffixes). It appends to wencai_btn_list, so callers clear that list first when
        /// rebuilding.
        /// </summary>
        private void init_wencai_tools_icon(DockPanel panel_group)
        {
            panel_group.LastChildFill = false;

            foreach (var wencai_pair in list_all_wencai_tools)
            {
                string str_icon = "Module.Charting.Resources." + wencai_pair.Value + ".png";
                string str_icon_over = "Module.Charting.Resources." + wencai_pair.Value + "_over.png";
                string str_icon_dis = "Module.Charting.Resources." + wencai_pair.Value + "_dis.png";
                image_tool_button btn = new image_tool_button(str_icon, str_icon_over, wencai_pair.Key, str_icon_dis);
                wencai_btn_list.Add(btn);

                btn.Name = wencai_pair.Key;
                panel_group.Children.Add(btn);

                // The tooltip is set on both the button and its image so it shows wherever the
                // pointer rests.
                if (btn.Name.CompareTo("撑压分析") == 0)
                {
                    btn.ToolTip = "智能撑压分析，也可试试直接键入“CYFX” 或“70”自动绘制功能";
                    btn.img.ToolTip = "智能撑压分析，也可试试直接键入“CYFX” 或“70”自动绘制功能";
                }
                else if (btn.Name.CompareTo("黄金分析") == 0)
                {
                    btn.ToolTip = "智能黄金分割，也可试试直接键入“HJFG” 或“71”自动绘制功能";
                    btn.img.ToolTip = "智能黄金分割，也可试试直接键入“HJFG” 或“71”自动绘制功能";
                }

                btn.MouseLeftButtonDown += ((sender, e) =>
                {
                    this.on_wencai_tools_button_click(btn);
                });

                btn.img.MouseLeftButtonDown += ((sender, e) =>
                {
                    this.on_wencai_tools_button_click(btn);
                });
            }
        }

        /// <summary>
        /// A checked wencai button triggers its analysis and is unchecked at once. set_tool_type
        /// gets the analysis type and then Pointer right away, so the toolbar never stays in that
        /// mode. Clicks are ignored while the editor is expanded.
        /// </summary>
        private void on_wencai_tools_button_click(image_tool_button btn)
        {
            if (_is_expand_bar)
            {
                return;
            }
            if (btn.ischeck)
            {
                //设置所有的按钮状态...
                foreach (var v in wencai_btn_list)
                {
                    if (v != btn)
                    {
                        v.ischeck = false;
                    }
                }
                foreach (var v in btn_zizhu_list)
                {
                    v.ischeck = false;
                }
                // The "连续画线" and "画线节点自动吸附" toggles keep their state through every reset in this
                // class.
                foreach (var v in btn_tool_bar_list)
                {
                    //永久连续画线除。。外
                    if ((v.Name != "连续画线") && (v.Name != "画线节点自动吸附"))
                    {
                        v.ischeck = false;
                    }
                }

                if (btn.Name.CompareTo("撑压分析") == 0)
                {
                    //执行自动绘图函数
                    drawline_instance.get_instance().set_tool_type(ToolType.ChengYa_Analysis);
                }
                else if (btn.Name.CompareTo("黄金分析") == 0)
                {
                    drawline_instance.get_instance().set_tool_type(ToolType.GoldenLine_Analysis);
                }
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



        //点击事件
        private void on_tools_button_click(image_tool_button btn)
        {
            if (_is_expand_bar)
            {
                return;
            }
            // Leaves any in-progress drawing state before a new tool is chosen.
            DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;
            //字典转换变量
            ToolType toolType = ToolType.Pointer;
            // Starts from Pointer, so an unchecked button, or a Name not in the chain below, ends
            // in Pointer mode.
            if (btn.ischeck)
            {
                //设置所有的按钮状态...
                foreach (var v in wencai_btn_list)
                {
                    v.ischeck = false;
                }
                foreach (var v in btn_zizhu_list)
                {
                    if (v != btn)
                    {
                        v.ischeck = false;
                    }
                }
                foreach (var v in btn_tool_bar_list)
                {
                    //永久连续画线除。。外
                    if ((v.Name != "连续画线") && (v.Name != "画线节点自动吸附"))
                    {
                        v.ischeck = false;
                    }
                }


                //控制有变位置
                drawline_instance.get_instance()._is_add_drawline = true;

                // Maps the button's display Name to a ToolType. The labels must match the
                // dic_all_name labels exactly, because the comparison is an ordinal-style
                // CompareTo on the string.
                if (btn.Name.CompareTo("直线") == 0)
                {
                    toolType = ToolType.SegLine;
                }
                else if (btn.Name.CompareTo("线段") == 0)
                {
                    toolType = ToolType.Line;
                }
                else if (btn.Name.CompareTo("射线") == 0)
                {
                    toolType = ToolType.HalfLine;
                }
                else if (btn.Name.CompareTo("平行线") == 0)
                {
                    toolType = ToolType.ParallelLine;
                }
                else if (btn.Name.CompareTo("箭头线段") == 0)
                {
                    toolType = ToolType.ArrowLine;
                }
                else if (btn.Name.CompareTo("黄金分割") == 0)
                {
                    toolType = ToolType.FibonacciLine;
                }
                else if (btn.Name.CompareTo("水平线") == 0)
                {
                    toolType = ToolType.HorizonLine;
                }
                else if (btn.Name.CompareTo("垂直线") == 0)
                {
                    toolType = ToolType.VerticalLine;
                }
                else if (btn.Name.CompareTo("等周期线") == 0)
                {
                    toolType = ToolType.PeriodLine;
                }
                else if (btn.Name.CompareTo("斐波那契周期线") == 0)
                {
                    toolType = ToolType.FibPeriodLine;
                }
                else if (btn.Name.CompareTo("三浪线") == 0)
                {
                    toolType = ToolType.Lang3Line;
                }
                else if (btn.Name.CompareTo("五浪线") == 0)
                {
                    toolType = ToolType.Lang5Line;
                }
                else if (btn.Name.CompareTo("八浪线") == 0)
                {
                    toolType = ToolType.Lang8Line;
                }
                else if (btn.Name.CompareTo("江恩角度线") == 0)
                {
                    toolType = ToolType.GannLine;
                }
                else if (btn.Name.CompareTo("矩形") == 0)
                {
                    toolType = ToolType.Rectangle;
                }
                else if (btn.Name.CompareTo("圆") == 0)
                {
                    toolType = ToolType.Ellipse;
                }
                else if (btn.Name.CompareTo("幅度尺") == 0)
                {
                    toolType = ToolType.AmplitudeRuler;
                }
                else if (btn.Name.CompareTo("时间尺") == 0)
                {
                    toolType = ToolType.TimeRuler;
                }
                else if (btn.Name.CompareTo("波浪尺") == 0)
                {
                    toolType = ToolType.WaveRuler;
                }
                else if (btn.Name.CompareTo("通道线") == 0)
                {
                    toolType = ToolType.ChannelLine;
                }
                else if (btn.Name.CompareTo("速阻线") == 0)
                {
                    toolType = ToolType.SpeedResistance;
                }
                else if (btn.Name.CompareTo("文本") == 0)
                {
                    toolType = ToolType.Text;
                    // The text tool clears the save flag set above, so placing text does not by
                    // itself mark the page for saving.
                    drawline_instance.get_instance()._is_add_drawline = false;
                }


                // Cross cursor while a drawing tool is armed. The else branch restores the arrow.
                drawline_instance.get_instance().get_cur_main_chart().Cursor = Cursors.Cross;
            }
            else
            {
                drawline_instance.get_instance().get_cur_main_chart().Cursor = Cursors.Arrow;
            }

            drawline_instance.get_instance().set_tool_type(toolType);
        }

        /// <summary>
        /// Builds the tool-bar buttons, stopping after eight. The five current entries are all
        /// built. Each button gets a handler that fits its role: colour picker, continuous toggle,
        /// snap toggle, or on_tool_bar_button_click for erase and clear.
        /// </summary>
        private void init_tool_bar_icon(DockPanel panel_group)
        {
            panel_group.LastChildFill = false;

            int i_count = 0;
            foreach (var tool_var in list_all_tool_bar)
            {
                if (i_count >= 8)
                {
                    return;
                }
                image_tool_button btn = null;
                if (tool_var.Value == "cixi")
                {
                     btn = new image_tool_button("Module.Charting.Resources." + tool_var.Value + ".png", "Module.Charting.Resources." + tool_var.Value + "_over.png", tool_var.Key);
                    btn.img.ToolTip = "画线节点自动吸附";
                }
                else
                {
                    string str_icon = "Module.Charting.Resources." + tool_var.Value + ".png";
                    string str_icon_over = "Module.Charting.Resources." + tool_var.Value + "_over.png";
                    btn = new image_tool_button(str_icon, str_icon_over, tool_var.Key);
                }

                btn.Name = tool_var.Key;
                panel_group.Children.Add(btn);

                // The colour button is left out of btn_tool_bar_list and has check changes
                // disabled, so it acts as a plain button that never looks selected.
                if (btn.Name.CompareTo("画线颜色") != 0)
                {
                    btn_tool_bar_list.Add(btn);
                }
                

                if (btn.Name.CompareTo("画线颜色") == 0)
                {
                    btn._is_enable_check_change = false;
                    btn.MouseLeftButtonDown += ((sender, e) =>
                    {
                        //选择画线的颜色
                        System.Windows.Forms.ColorDialog color_dialog = new System.Windows.Forms.ColorDialog();
                        // Opens the Windows Forms colour dialog modally. Only RGB is copied and
                        // alpha is forced to 255, so the chosen colour is always opaque.
                        if (color_dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            System.Drawing.Color color_tem = color_dialog.Color;

                            Color selected_color = new Color();

                            selected_color.R = color_tem.R;
                            selected_color.G = color_tem.G;
                            selected_color.B = color_tem.B;
                            selected_color.A = 255;

                            // 改变當前的按鈕
                            btn.pa_palette.Fill = new SolidColorBrush(selected_color);
                            // 保存當前的颜色到用户文件
                            string open_key = Weldalio.Sdk.DataService.Current.auth_info.UserAccount;

                            string inifile = AppDomain.CurrentDomain.BaseDirectory + @"users\" + open_key + @"\DrawLine_New" + @"\config.ini";
                            // The colour is stored in its Color.ToString() text form under "color"
                            // in the user's config.ini and then handed to the drawing canvas as
                            // ObjectColor.
                            ini_file.WritePrivateProfileString("config", "color", selected_color.ToString(), inifile);

                            // 发通知给画线层，设置颜色
                            DrawingCanvas_instance.get_instance().ObjectColor = selected_color;
                        }
                    });
                }
                else if (btn.Name.CompareTo("连续画线") == 0)
                {
                    lianxu_btn = btn;
                    // Flips the canvas's is_continue_when_draw_finish. When it turns off, the
                    // button is unchecked here; turning it on leaves the button's own check
                    // handling alone. The img handler also clears _is_add_drawline.
                    btn.MouseLeftButtonDown += (sender, e) =>
                    {
                    DrawingCanvas_instance.get_instance().is_continue_when_draw_finish = !DrawingCanvas_instance.get_instance().is_continue_when_draw_finish;

                    if (!DrawingCanvas_instance.get_instance().is_continue_when_draw_finish)
                    {
                        btn.ischeck = false;
                    }
                    };

                    btn.img.MouseLeftButtonDown += (sender, e) =>
                    {
                        DrawingCanvas_instance.get_instance().is_continue_when_draw_finish = !DrawingCanvas_instance.get_instance().is_continue_when_draw_finish;
                        drawline_instance.get_instance()._is_add_drawline = false;
                        if (!DrawingCanvas_instance.get_instance().is_continue_when_draw_finish)
                        {
                            btn.ischeck = false;
                        }
                    };


                }
                else if (btn.Name.CompareTo("画线节点自动吸附") == 0)
                {
        
                    // Flips the canvas's _is_ci_xi_state. Only the button itself, not its img, is
                    // hooked here.
                    btn.MouseLeftButtonDown += (sender, e) =>
                    {
                        DrawingCanvas_instance.get_instance()._is_ci_xi_state = !DrawingCanvas_instance.get_instance()._is_ci_xi_state;
                    };


                }
                else
                {
                    // The remaining entries ("删除" and "清屏") route to on_tool_bar_button_click.
                    // They are hooked only when the button has an img.
                    if (btn.img != null)
                    {
                        btn.MouseLeftButtonDown += ((sender, e) =>
                        {
                            this.on_tool_bar_button_click(btn);
                        });

                        btn.img.MouseLeftButtonDown += ((sender, e) =>
                        {
                            this.on_tool_bar_button_click(btn);
                        });
                    }
                }

                i_count++;
            }
        }

        //tool bar按钮点击事件
        private void on_tool_bar_button_click(image_tool_button btn)
        {
            if (_is_expand_bar)
            {
                return;
            }
            if (btn.ischeck)
            {
                //设置所有的按钮状态...
                foreach (var v in wencai_btn_list)
                {
                    v.ischeck = false;
                }
                // With continuous drawing on, the selected zizhu tool keeps its check so drawing
                // can resume after the erase or clear.
                if (!lianxu_btn.ischeck)
                {
                    foreach (var v in btn_zizhu_list)
                    {
                        v.ischeck = false;
                    }
                }
                foreach (var v in btn_tool_bar_list)
                {
                    if ( (v != btn) && (v.Name != "连续画线") && (v.Name != "画线节点自动吸附"))
                    {
                        v.ischeck = false;
                    }
                }

                //控制有变位置
                drawline_instance.get_instance()._is_add_drawline = true;

                if (btn.Name.CompareTo("清屏") == 0)
                {
                    // Asks for confirmation in a modal window. DeleteAll(true) runs only when
                    // ShowDialog returns true, and the clear button is unchecked again either way,
                    // so it acts as a one-shot action.
                    MessageBoxControl msgEx = new MessageBoxControl("是否删除当前页面所有画线？", message_box_button_type.OK_CANCEL);
                    WeldalioWindow module_window = new WeldalioWindow(false, false) { Content = msgEx, Width = 310, Height = 170, WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen };
                    module_window.Focus();
                    module_window.Loaded += delegate
                    {
                        module_window.SetTitleContent("提示信息");
                        module_window.CaptionBar.Title.Margin = new System.Windows.Thickness(5, 0, 0, 0);
                        module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                        module_window.MinimizeButton.Visibility = Visibility.Collapsed;
                    };

                    if (module_window.ShowDialog().Value)
                    {
                        drawline_instance.get_instance().get_cur_page_DrawingCanvas().DeleteAll(true);

                    }
                    btn.ischeck = false;
                }
                else
                {
                    //绘图状态
                    foreach (var v in btn_tool_bar_list)
                    {
                        if ((v != btn) && (v.Name != "连续画线") && (v.Name != "画线节点自动吸附"))
                        {
                            v.ischeck = false;
                        }
                    }

                    if (btn.Name.CompareTo("删除") == 0)
                    {


                        //绘图状态表示删除操作
                        drawline_instance.get_instance().set_tool_type(ToolType.eraser);

                    }



                }

                drawline_instance.get_instance().get_cur_main_chart().Cursor = Cursors.Cross;
            }
            else
            {

                drawline_instance.get_instance().get_cur_main_chart().Cursor = Cursors.Arrow;
                drawline_instance.get_instance().set_tool_type(ToolType.Pointer);
            }
        }

        //*****************模块接口实现与等*******************

        public Security security
        {
            #region get;
            get { return _security; }
            #endregion
            #region set;
            // An unchanged security is ignored. A new one clears list_auto_drawline_has_requested
            // so auto-drawn lines can be requested again for it.
            set
            {
                //判断是否相同
                if (_security.CompareTo(value) == 0)
                {
                    return;
                }
                _security = value;
                list_auto_drawline_has_requested.Clear();
            }
            #endregion
        }

        //通知重新加载画线
        public int notify_reload
        {
            // Reload entry point. -1 only re-zooms the candles. Any other value cancels the active
            // tool when the period, security, bar width or bar interval changed since the last
            // call, clips the drawing canvas to the plot area, refreshes candle_group_id and
            // reloads this page's lines.
            set
            {
                if (drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas() == null)
                {
                    return;
                }

                if (value == -1)
                {
                    this.zoom_kline();
                    return;
                }
                double cur_klines_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_width;
                double cur_klines_interval = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_interval;

                // The width and interval tests are skipped while their snapshots are still -1, so
                // the first call only reacts to period or security. last_security starts as
                // Security.bad_value, so the first call does see a security change.
                if (last_period != drawline_instance.get_instance().get_cur_period() ||
                    last_security != drawline_instance.get_instance().get_cur_security() ||
                    (last_kline_width >= 0 && last_kline_width != cur_klines_width) ||
                    (last_kline_internal >= 0 && last_kline_internal != cur_klines_interval))
                {
                    this.reset_tool_bar_state();                   //取消按钮状态
                    Cursor = HelperFunctions.DefaultCursor;                  //关闭模块，鼠标变为默认样式
                    drawline_instance.get_instance().set_Cursor(HelperFunctions.DefaultCursor);
                    drawline_instance.get_instance().set_tool_type(ToolType.Pointer);
                    // Releases mouse capture so a drawing left half done on the old view does not
                    // keep receiving mouse input.
                    drawline_instance.get_instance().get_cur_page_DrawingCanvas().ReleaseMouseCapture();                     // 释放鼠标控制
                    DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;                             //状态失效，执行隐藏弹出框等操作
                }


                Rect rect_tem = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
                // Clipping to plot_area keeps lines from painting over the axes.
                drawline_instance.get_instance().get_cur_page_DrawingCanvas().Clip = new RectangleGeometry(rect_tem);

                //更新
                if (drawline_instance.get_instance().get_cur_period() != Weldalio.Sdk.Periods.trend)
                {
                    // For the trend period candle_group_id keeps its previous value.
                    chart_group_Widget w = Weldalio.Sdk.Helpers.get_nearest_logical_parent_with_type<chart_group_Widget>(drawline_instance.get_instance().get_cur_page_DrawingCanvas());
                    candle_group_id = w != null ? w.group_id : -1;
                }

                last_period = drawline_instance.get_instance().get_cur_period();
                last_security = drawline_instance.get_instance().get_cur_security();
                last_kline_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_width;
                last_kline_internal = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_interval;
                // The snapshot is taken before loading, so the next call compares against the view
                // the lines were loaded for.
                this.load_cur_securtiy_and_period_draw_line();
            }
        }

        public bool has_closed_expand
        {
            // Cancels one thing per read and reports it. An active non-pointer tool is reset
            // first; otherwise an open expand panel is collapsed. Returns false when there was
            // nothing to close.
            get
            {
                //设置鼠标状态
                if (drawline_instance.get_instance().get_cur_page_DrawingCanvas().Tool != ToolType.none && drawline_instance.get_instance().get_cur_page_DrawingCanvas().Tool != ToolType.Pointer)
                {
                    drawline_instance.get_instance().set_tool_type(ToolType.Pointer);
                    drawline_instance.get_instance().set_Cursor(HelperFunctions.DefaultCursor);
                    drawline_instance.get_instance().get_cur_main_chart().Cursor = Cursors.Arrow;
                    drawline_instance.get_instance().get_cur_page_DrawingCanvas().ReleaseMouseCapture();
                    drawline_instance.get_instance()._is_add_drawline = false;
                    this.reset_tool_bar_state();
                    return true;
                }
                else if (_is_expand_bar)
                {
                    this.expand_drawlint_tools();
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        //如果撑压分析，自主分析中的任一点击按下， 返回true
        public bool has_zizhu_btn_checked
        {
            // Reports whether any zizhu button was checked and then resets the whole toolbar to
            // Pointer with an arrow cursor, whatever the result. Reading the property therefore
            // changes state.
            get
            {
                bool _has_checked = false;
                foreach (var v in btn_zizhu_list)
                {
                    if (v.ischeck)
                    {
                        _has_checked = true;
                    }
                }

                this.reset_tool_bar_state();
                drawline_instance.get_instance().get_cur_main_chart().Cursor = Cursors.Arrow;

                return _has_checked;
            }

            // The assigned value is not used. Any assignment resets the toolbar and the cursor.
            set
            {
                    this.reset_tool_bar_state();
                drawline_instance.get_instance().get_cur_main_chart().Cursor = Cursors.Arrow;
            }
        }

        //添加撑压分析
        public int add_drawline
        {

            // 1 runs the support/resistance analysis, 2 runs the golden analysis, and -1 shows the
            // "only day candles" tip. Runs happen only while the candle canvas is visible and only
            // when that analysis is not already in the page's GraphicsList. Setting the analysis
            // type and then Pointer right away makes it a one-shot action.
            set
            {
                if (drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
                {
                    if (value == 1)
                    {
                        foreach (var v in drawline_instance.get_instance().get_cur_page_DrawingCanvas().GraphicsList)
                        {
                            if (v is GraphicsChengYaAnalysis)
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
                        foreach (var v in drawline_instance.get_instance().get_cur_page_DrawingCanvas().GraphicsList)
                        {
                            if (v is GraphicsGoldenAnalysis)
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
                        this.show_error_tip("目前只支持(沪深市场)前复权日线下的自动画线，\r\n          可以通过右键进行复权状态的更改。");
                    }


                }
                else if (value == -1)
                {
                    this.show_error_tip("目前只支持(沪深市场)前复权日线下的自动画线，\r\n          可以通过右键进行复权状态的更改。");
                }
            }
        }





        #region [left_line]信息工具的封装

        /// <summary>
        /// Shows a centred message over the main chart canvas for 2 seconds. The popup and label
        /// are built on the first call. Stopping and restarting the timer means a new message gets
        /// a full 2 seconds even if an earlier one was still showing.
        /// </summary>
        public void show_error_tip(string str_tip)
        {
            if (m_tip_popup == null)
            {
                m_tip_popup = new Popup()
                {
                    Focusable = true,
                    Width = double.NaN,
                    Height = double.NaN,
                    AllowsTransparency = true
                };
            }
            if (tip_label == null)
            {
                Border boder = new Border()
                {
                    CornerRadius = new CornerRadius(3)
                };
                boder.SetBackgroundKey("Brush.Border");
                tip_label = new Label()
                {
                    Padding = new Thickness(5, 2, 5, 2)
                };
                boder.Child = tip_label;
                m_tip_popup.Child = boder;

                tip_label.Width = double.NaN;
                tip_label.MaxWidth = 450;
                tip_label.MinHeight = 40;
                tip_label.SetFontSizeKey("FontSize.Biggest");
                tip_label.HorizontalContentAlignment = HorizontalAlignment.Center;
                tip_label.VerticalContentAlignment = VerticalAlignment.Center;
            }
            tip_label.Content = (object)str_tip;
            m_tip_popup.Placement = PlacementMode.Center;
            m_tip_popup.StaysOpen = true;
            m_tip_popup.PlacementTarget = drawline_instance.get_instance().get_cur_main_chart().canvas;
            m_tip_popup.IsOpen = true;
            m_tip_timer.Stop();
            m_tip_timer.Interval = new TimeSpan(0, 0, 2);
            m_tip_timer.Start();         
        }

        /// <summary>
        /// Right edge of the bar area. When candles are hidden it is plot_area.Right; otherwise it
        /// is the visible bars' span plus axis offsets. For example, 100 bars with interval 2 and
        /// point 6 give 800 + axis_y_area.Width - jihe_area.Width + default_margin_x - 3.
        /// </summary>
        public double get_real_width()
        {
            ChartCanvas cur_canvas = drawline_instance.get_instance().get_cur_main_chart().canvas;
            if (!drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
            {
                return cur_canvas.plot_area.Right;
            }


            //check whether the time region is right[ K线 and 画线 的X轴显示不一样！！！]
            candle_info info = candle_instance.get_instance().get_candle_info(candle_group_id);
            double kline_width = info.m_visble_kline_count * (info.interval_width + info.point_width) + cur_canvas.axis_y_area.Width - cur_canvas.jihe_area.Width + cur_canvas.default_margin_x - info.point_width / 2;

            return kline_width;
        }

        /// <summary>
        /// Converts a canvas x to a time via axis_x.ratio_to_value. When candles are visible and
        /// the bars are narrower than the plot area, the ratio is taken over the bar span after
        /// axis_y_area and jihe_area. For example, x 460, axis 60, jihe 0 and span 800 give 0.5.
        /// Otherwise the ratio is taken over plot_area.
        /// </summary>
        public DateTime get_x_time_from_point(double pt_x, bool is_left_point)
        {
            //set time, considering that widget->plotarea.width > candlepack->plotarea.width
            ChartCanvas cur_canvas = drawline_instance.get_instance().get_cur_main_chart().canvas;
            candle_info info = candle_instance.get_instance().get_candle_info(candle_group_id);
            //求得K线的长度
            double kline_width = info.m_visble_kline_count * (info.interval_width + info.point_width);
            double pos = 0;
            //check whether the time region is right
            if (drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible && kline_width > 0 &&
                (kline_width < cur_canvas.plot_area.Width && info.m_visble_kline_count > 0)) /*完成K线区域的映射 K==H*/
            {

                pos = (pt_x - cur_canvas.axis_y_area.Width - cur_canvas.jihe_area.Width) / kline_width;

                // Beyond the last bar, a left end point is pinned to ratio 1, while a right end
                // point returns DateTime(1,1,1) as the "no time" result.
                if (pos > 1) //left drag
                {
                    if (is_left_point == true) //left end
                    {
                        pos = 1;
                    }
                    else //right end, it is invalid
                    {
                        return new DateTime(1, 1, 1);
                    }
                }
            }
            else
            {
                pos = (pt_x - cur_canvas.plot_area.Left) / cur_canvas.plot_area.Width;
            }

            return drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.ratio_to_value(pos);
        }

        /// <summary>
        /// Same mapping as get_x_time_from_point. When the axis gives a year-1 time and candles are
        /// visible, the result is instead the cached bar that lies distance - 1 bars after
        /// first_time, clamped to the cache. For example, first_time at index 10 with distance 3
        /// gives index 12; past the end gives the last bar, and a negative index gives 0.
        /// </summary>
        public DateTime get_x_time_from_point_ex(double pt_x, bool is_left_point, int distance, DateTime first_time)
        {
            //set time, considering that widget->plotarea.width > candlepack->plotarea.width
            ChartCanvas cur_canvas = drawline_instance.get_instance().get_cur_main_chart().canvas;
            candle_info info = candle_instance.get_instance().get_candle_info(candle_group_id);
            double kline_width = info.m_visble_kline_count * (info.interval_width + info.point_width);
            double pos = 0;
            //check whether the time region is right
            if (drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible && kline_width > 0 &&
                (kline_width < cur_canvas.plot_area.Width && info.m_visble_kline_count > 0))
            {
                pos = (pt_x - cur_canvas.axis_y_area.Width - cur_canvas.jihe_area.Width) / kline_width;

                if (pos > 1) //left drag
                {
                    if (is_left_point == true) //left end
                    {
                        pos = 1;
                    }
                    else //right end, it is invalid
                    {
                        return new DateTime(1, 1, 1);
                    }
                }
            }
            else
            {
                pos = (pt_x - cur_canvas.plot_area.Left) / cur_canvas.plot_area.Width;
            }
            DateTime time = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.ratio_to_value(pos);

            //二分法查找对应的日期。
            if (time.Year == 1 && drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
            {
                Widget widget = drawline_instance.get_instance().get_cur_main_chart_widget();
                if (widget != null && widget is chart_group_Widget)
                {
                    // Only the first CandlePack chart with more than one cached bar decides the
                    // result. An empty cache returns the axis time unchanged.
                    foreach (ChartWidget chart in (widget as chart_group_Widget).chart_grid.Children)
                    {
                        if ((chart.series_pack) is CandlePack)
                        {
                            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> tem_dic = (chart.series_pack as CandlePack).group_main_series_cache_dic;

                            if (tem_dic == null || tem_dic.Count <= 0)
                            {
                                return time;
                            }

                            //check min/max//draw widget, don't care it.[has data]
                            if (tem_dic != null && tem_dic.Any())   //has data
                            {
                                List<DateTime> tem_dic_alltime = tem_dic.Keys.ToList();
                                tem_dic_alltime.Sort();

                                if (tem_dic_alltime.Count > 1)
                                {
                                    int index_temx = tem_dic_alltime.BinarySearch(first_time, new date_compare());
                                    // A BinarySearch miss gives the complement of the insertion
                                    // position; the result is clamped to the cached bars.
                                    if (index_temx < 0) index_temx = ~index_temx;
                                    return tem_dic_alltime[Math.Min(((index_temx + distance - 1) > 0) ? (index_temx + distance - 1) : 0, tem_dic_alltime.Count - 1)];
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
        private bool is_inter_day()
        {
            if (drawline_instance.get_instance().get_cur_security().market == Markets.ShangHaiGold)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converts a time to a canvas x. With candles visible and the bar span narrower than the
        /// plot area, the span (plus the margin) replaces plot_area.Width as the scale.
        /// value_to_ratio gives the ratio, and x = scale * ratio + plot left + margin + half a bar.
        /// </summary>
        public double get_point_x_from_datetime(DateTime time)
        {
            //set time, considering that widget->plotarea.width > candlepack->plotarea.width
            ChartCanvas cur_canvas = drawline_instance.get_instance().get_cur_main_chart().canvas;
            candle_info info = candle_instance.get_instance().get_candle_info(candle_group_id);
            double kline_width = cur_canvas.plot_area.Width;
            bool flag = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible;

            //check whether the time region is right
            if (flag)
            {//candle_visible
                double kline_width_temp = (cur_canvas.default_margin_x - info.point_width / 2) + info.m_visble_kline_count * (info.interval_width + info.point_width);

                if (kline_width_temp > 0 && kline_width > 0 && info.m_visble_kline_count > 0 && kline_width_temp < cur_canvas.plot_area.Width)
                {
                    kline_width = kline_width_temp;
                }
            }

            //根据日期获取坐标
            double  pos = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.value_to_ratio(time, -1);


            //解决不再点上问题的bug
            if (pos < 0 && flag)
            {

                Widget widget = drawline_instance.get_instance().get_cur_main_chart_widget();
                if (widget != null && widget is chart_group_Widget)
                {
                    foreach (ChartWidget chart in (widget as chart_group_Widget).chart_grid.Children)
                    {
                        if ((chart.series_pack) is CandlePack)
                        {
                            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> tem_dic
                                    = (chart.series_pack as CandlePack).group_main_series_cache_dic;

                            if (tem_dic == null || tem_dic.Count <= 0)
                            {
                                return kline_width * pos + cur_canvas.axis_y_area.Width + cur_canvas.jihe_area.Width + info.point_width / 2 + cur_canvas.default_margin_x;
                            }

                            //check min/max
                            //draw widget, don't care it.[has data]
                            if (tem_dic != null && tem_dic.Any())
                            {
                                List<DateTime> tem_dic_alltime = tem_dic.Keys.ToList();
                                tem_dic_alltime.Sort();
                                if (tem_dic_alltime.Count > 1)
                                {
                                    int distance = 0;
                                    // The bar index is measured from m_plot_start_index, the first
                                    // plotted bar. The x is then that bar's x plus distance bar
                                    // widths. For example, distance 5 with point 6 and interval 2
                                    // gives +40.
                                    int firstindex = info.m_plot_start_index;

                                    int index_temx = tem_dic_alltime.BinarySearch(time, new date_compare());
                                    // This falls back to the close-price list whenever the search
                                    // misses, meaning the time is not a cached bar.
                                    if (index_temx < 0)
                                    {
                                        //在收盘价字典中查寻
                                        List<DateTime> tem_dic_alltime2 = (chart.series_pack as CandlePack).dic_time_to_close_price.Keys.ToList();
                                        // Times missing from the bar cache are looked up in
                                        // dic_time_to_close_price instead, and the distance is
                                        // measured between positions in that list. A miss there
                                        // too falls back to the ratio formula.
                                        index_temx = tem_dic_alltime2.BinarySearch(time, new date_compare());

                                        if (index_temx < 0)
                                        {
                                            return kline_width * pos + cur_canvas.axis_y_area.Width + cur_canvas.jihe_area.Width + info.point_width / 2 + cur_canvas.default_margin_x;//index min false
                                        }
                                        else
                                        {
                                            int index_temx_2 = tem_dic_alltime2.BinarySearch(tem_dic_alltime[firstindex], new date_compare());
                                            distance = index_temx - index_temx_2;
                                        }

                                    }
                                    else
                                    {
                                        distance = index_temx - firstindex;
                                    }

                                    candle_instance.get_instance().get_candle_info((chart.series_pack as CandlePack).m_group_manager_id);

                                    //首点坐标
                                    return (get_point_x_from_datetime(tem_dic_alltime[firstindex]) + distance * ((info.point_width + info.interval_width)));
                                }
                            }
                        }
                    }
                }
            }

            double retX = 0;
            if (flag)
            {
                // Candles visible: offset from the plot's top-left plus margin and half a bar.
                // Hidden: offset from the axis and jihe widths plus 2.
                retX = kline_width * pos + cur_canvas.plot_area.TopLeft.X + cur_canvas.default_margin_x + info.point_width / 2;
            }
            else
            {
                retX = kline_width * pos + cur_canvas.axis_y_area.Width + cur_canvas.jihe_area.Width + 2;
            }

            return retX;
        }

        /// <summary>
        /// Converts a canvas y to a price. ratio = 1 - (y - top) / height, so the top of the plot
        /// is 1. For example, top 10, height 200 and y 60 give 0.75, which axis_y.ratio_to_price
        /// turns into a price.
        /// </summary>
        public double get_y_price_from_point(double pt_y)
        {
            ChartCanvas cur_canvas = drawline_instance.get_instance().get_cur_main_chart().canvas;

            //按照日期获取实际价格
            double ratio = 1 - (pt_y - cur_canvas.axis_y_area.Top) / cur_canvas.plot_area.Height;

            return drawline_instance.get_instance().get_cur_main_chart().canvas.axis_y.ratio_to_price(ratio);
        }

        //获取指定日期的开盘价
        public double get_y_open_price_from_point(DateTime time)
        {
            double dou_val = -1;
            if (drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)//candle_visible
            {

                //set time, considering that widget->plotarea.width > candlepack->plotarea.width
                int candle_group_id = drawline_instance.get_instance()._Widget.candle_group_id;
                candle_info info = candle_instance.get_instance().get_candle_info(candle_group_id);


                Widget widget = drawline_instance.get_instance().get_cur_main_chart_widget();
                if (widget != null && widget is chart_group_Widget)
                {
                    foreach (ChartWidget chart in (widget as chart_group_Widget).chart_grid.Children)
                    {
                        if ((chart.series_pack) is CandlePack)
                        {
                            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> tem_dic
                                    = (chart.series_pack as CandlePack).group_main_series_cache_dic;

                            if (tem_dic == null || tem_dic.Count <= 0)
                            {
                                return -1;
                            }

                            //check min/max
                            //draw widget, don't care it.[has data]
                            if (tem_dic != null && tem_dic.Any())
                            {
                                Dictionary<Field, FieldValue> now_value = null;

                                if (!tem_dic.TryGetValue(time, out now_value))
                                {
                                    break;
                                }

                                return now_value[QuoteFields.open].ValueAs<double>();
                            }
                        }
                    }
                }
            }

            return dou_val;
        }

        /// <summary>
        /// Same ratio as get_y_price_from_point, but the price is returned as the axis's own
        /// display text.
        /// </summary>
        public string get_y_price_from_point_to_string(double pt_y)
        {
            ChartCanvas cur_canvas = drawline_instance.get_instance().get_cur_main_chart().canvas;
            double ratio = 1 - (pt_y - cur_canvas.axis_y_area.Top) / cur_canvas.plot_area.Height;
            double val = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_y.ratio_to_price(ratio);

            return drawline_instance.get_instance().get_cur_main_chart().canvas.axis_y.value_to_text(val, true);
        }

        /// <summary>
        /// Converts a price to a canvas y. Inside the axis range it uses price_to_ratio. Outside it
        /// extrapolates linearly from the top: y = top - (price - max) * height / (max - min). For
        /// a linear axis with max 20, min 10 and height 200 that is 20 px per unit, so price 25
        /// lands 100 px above the top.
        /// </summary>
        public double get_point_y_from_price(double price)
        {
            ChartCanvas cur_canvas = drawline_instance.get_instance().get_cur_main_chart().canvas;

            if (!cur_canvas.axis_y.is_in_range(price))
            {
                if (cur_canvas.axis_y.show_type == axis_type.log_axis)//axis_type == log
                {
                    // On a log axis the price is converted with Log10 and compared directly with
                    // the axis max/min values. On a linear axis get_price converts the axis bounds
                    // first.
                    price = Math.Log10(price);
                    double max_pos = cur_canvas.axis_y.get_max_value();
                    double min_pos = cur_canvas.axis_y.get_min_value();
                    double height = cur_canvas.plot_area.Height / (max_pos - min_pos);
                    return (cur_canvas.axis_y_area.Top - (price - max_pos) * height);
                }
                else
                {
                    double max_pos = cur_canvas.axis_y.get_price(cur_canvas.axis_y.get_max_value());
                    double min_pos = cur_canvas.axis_y.get_price(cur_canvas.axis_y.get_min_value());
                    double height = cur_canvas.plot_area.Height / (max_pos - min_pos);
                    return (cur_canvas.axis_y_area.Top - (price - max_pos) * height);
                }
            }

            //按照价格，获取实际位置
            double pos = cur_canvas.axis_y.price_to_ratio(price);

            double v1 = 1 - pos;
            double val = v1 * cur_canvas.plot_area.Height;

            return (val + cur_canvas.axis_y_area.Top);
        }

        #region 函数：save_del_draw_line_to_xml()
        //功能：删除所有画线工具并删除本地xml存档
        public void save_del_draw_line_to_xml()
        {
            //保存状态
            if (drawline_instance.get_instance().get_cur_page_DrawingCanvas().Count <= 0)
            {
                string open_key = Weldalio.Sdk.DataService.Current.auth_info.UserAccount;

                string path = AppDomain.CurrentDomain.BaseDirectory + @"users\" + open_key + @"\DrawLine_New" + @"\" + drawline_instance.get_instance().get_cur_security().ToString() + @"\";

                string filename_2 = "";
                candle_instance.get_instance().get_candle_info(candle_group_id);
                if (drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)//candle_visible
                {
                    // The file name depends on whether candles are visible: the period's real id
                    // plus a fixed suffix, or a fixed name. Save, delete and load build the name
                    // the same way.
                    filename_2 = drawline_instance.get_instance().get_cur_period().GetRealId().ToString() + "_C09C8.xml";
                }
                else
                {
                    filename_2 = "8192_109C8.xml";
                }

                filename_2 = path + filename_2;
                if (File.Exists(filename_2))
                {
                    File.Delete(filename_2);
                }
            }
            else
            {
                drawline_instance.get_instance()._is_delete_line = true;
                save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
            }


        }

        /// <summary>
        /// Cleared whenever the security setter receives a different security.
        /// </summary>
        public HashSet<ToolType> list_auto_drawline_has_requested = new HashSet<ToolType>();

        /// <summary>
        /// bad_value as the start value ensures the first notify_reload sees a security change.
        /// </summary>
        Security last_security = Security.bad_value;
        #endregion
        #region 函数：save_draw_line_to_xml()
        //功能：保存所有的画线到本地文件中，只有画线有变化才保存.
        public void save_draw_line_to_xml(Security line_security, Period period)
        {
            if (!drawline_instance.get_instance()._is_delete_line)
            {
                if (!drawline_instance.get_instance()._is_add_drawline || drawline_instance.get_instance().get_cur_page_DrawingCanvas().Count <= 0)
                {
                    return;
                }
            }

            try
            {
                string open_key = Weldalio.Sdk.DataService.Current.auth_info.UserAccount;

                string path = AppDomain.CurrentDomain.BaseDirectory + @"users\" + open_key + @"\DrawLine_New" + @"\" + line_security.ToString() + @"\";

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                string filename_2 = "";
                candle_instance.get_instance().get_candle_info(candle_group_id);
                if (drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)//candle_visible
                {
                    filename_2 = period.GetRealId().ToString() + "_C09C8.xml";
                }
                else
                {
                    filename_2 = "8192_109C8.xml";
                }


                filename_2 = path + filename_2;

                //保存某一页面存档
                drawline_instance.get_instance().get_cur_page_DrawingCanvas().Save(filename_2);

                //恢复相应的参数
                if(!DrawingCanvas_instance.get_instance().is_continue_when_draw_finish)
                {
                    drawline_instance.get_instance()._is_add_drawline = false;
                    drawline_instance.get_instance()._is_delete_line = false;
                }
            
            }
            catch (Exception)
            {
                // On any failure both flags are cleared, so a failed save is not retried
                // automatically.
                drawline_instance.get_instance()._is_add_drawline = false;
                drawline_instance.get_instance()._is_delete_line = false;
            }
        }
        #endregion
        #region 函数：load_cur_securtiy_and_period_draw_line()
        //功能：恢复所有画线
        public void load_cur_securtiy_and_period_draw_line()
        {

            drawline_instance.get_instance().get_cur_page_DrawingCanvas().Clear();

            // In continuous mode the add flag survives the reload so the tool keeps saving new
            // lines.
            if (!DrawingCanvas_instance.get_instance().is_continue_when_draw_finish)                      //绘图恢复
            {
                drawline_instance.get_instance()._is_add_drawline = false;
            }

            try
            {
                string open_key = Weldalio.Sdk.DataService.Current.auth_info.UserAccount;
                string path = AppDomain.CurrentDomain.BaseDirectory + @"users\" + open_key + @"\DrawLine_New" + @"\" + drawline_instance.get_instance().get_cur_security().ToString() + @"\";

                if (drawline_instance.get_instance().get_cur_period() == Periods.day)
                {
                    foreach (var v in wencai_btn_list)
                    {
                        v.IsEnabled = true;
                    }
                }
                else
                {
                    foreach (var v in wencai_btn_list)
                    {
                        v.IsEnabled = false;
                    }
                }

                string filename_2 = "";
                candle_instance.get_instance().get_candle_info(candle_group_id);
                if (drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)//candle_visible
                {
                    filename_2 = drawline_instance.get_instance().get_cur_period().GetRealId().ToString() + "_C09C8.xml";
                }
                else
                {
                    filename_2 = "8192_109c8.xml";
                }

                filename_2 = path + filename_2;
                if (File.Exists(filename_2))
                {
                    drawline_instance.get_instance().get_cur_page_DrawingCanvas().Load(filename_2);
                }
                else
                {
                    //非【日周月...】级别的数据：绘制固定位置的线.
                    drawline_instance.get_instance().get_cur_page_DrawingCanvas().load_position_line();
                }

                drawline_instance.get_instance().get_cur_page_DrawingCanvas().stay_statistic = false;

            }
            catch (Exception)
            {
                //出错处理..
            }
        }
        #endregion

        /// <summary>
        /// For the first visible CandlePack chart of a day-period chart group, resets candle_info's
        /// start index to -1 and the zoom date to DateTime(1,1,1), then calls zoom_out.
        /// </summary>
        public void zoom_kline()
        {
            Widget widget = drawline_instance.get_instance().get_cur_main_chart_widget();
            if (widget != null && widget is chart_group_Widget)
            {
                foreach (ChartWidget chart in (widget as chart_group_Widget).chart_grid.Children)
                {
                    if (chart.IsVisible && (chart.series_pack) is CandlePack && (widget as IPeriodSettable).module_period == Periods.day)
                    {
                        candle_info info = candle_instance.get_instance().get_candle_info(candle_group_id);
                        info.m_plot_start_index = -1;
                        info.m_zoom_in_out_sel_date = new DateTime(1, 1, 1);

                        (chart.series_pack as CandlePack).zoom_out(false, "");


                        return;
                    }
                }
            }

        }

        #region 自动弹出工具条

        /// <summary>
        /// Fills text_shuoming with a bold heading, a description and advice for the analysis type.
        /// cur_price is the last cached close from get_cur_kline_lastest_price and stays 0 when no
        /// close is found. In reset mode only a note follows the description, with no computed
        /// numbers.
        /// </summary>
        private void change_shuoming_text(string type, double[] list_price, bool show_btn_reset = false)
        {
            double cur_price = 0;
            drawline_instance.get_instance()._Widget.get_cur_kline_lastest_price(ref cur_price);
            text_shuoming.Text = "";
            text_shuoming.Inlines.Add(new Run("指标说明: ") { FontWeight = FontWeights.Bold });
            if ((type == "撑压分析支撑") || (type == "撑压分析压力"))
            {
                if (type == "撑压分析支撑")
                {
                    text_shuoming.Inlines.Add(new Run("根据股价历史走势，对前期谷点的判断结合筹码和波浪理论研发而成。 近期股价下跌可能达到前期反弹的起点支撑，易形成止跌回稳。\r\n\r\n") { Foreground = QuickBrushes.LabelForeground });
                    text_shuoming.Inlines.Add(new Run("投顾分析: ") { FontWeight = FontWeights.Bold });
                }
                else
                {
                    text_shuoming.Inlines.Add(new Run("根据股价历史走势，对前期峰点的判断结合筹码和波浪理论研发而成。 近期股价上升时可能遇到前期走势的压力，易引起反转下跌。\r\n\r\n") { Foreground = QuickBrushes.LabelForeground });
                    text_shuoming.Inlines.Add(new Run("投顾分析: ") { FontWeight = FontWeights.Bold });
                }

                if (show_btn_reset)
                {
                    text_shuoming.Inlines.Add(new Run("非系统自动生成的画线无法进行相应的投顾分析\r\n") { Foreground = QuickBrushes.LabelForeground });
                    return;
                }

                // For support/resistance, list_price[0] is support and [1] is resistance.
                // Resistance below the price and support above the price each get their own text.
                // Otherwise percentages are compared: cur 10, resistance 12, support 9 give
                // +20.00% and -10.00%, and since 20 >= 10 the first text is used.
                if (list_price[1] < cur_price)        //如压力位最近，那么哪能涨了
                {
                    text_shuoming.Inlines.Add(new Run("该股目前压力位在（" + list_price[1].ToString("F2") + "元）附近，近期股价整体在压力位上方运行，意味着该股突破压制，当前正处于较为强势的格局，短期建议可持乐观态度。\r\n") { Foreground = QuickBrushes.LabelForeground });
                }
                else if (list_price[0] > cur_price)   //如果支撑位最近，更容易跌
                {
                    text_shuoming.Inlines.Add(new Run("该股目前支撑位在（" + list_price[0].ToString("F2") + "元）附近，但近期股价跌破支撑位，意味着短期进入弱势格局，支撑位（" + list_price[0].ToString("F2") + "元）附近将逐步转变为压力，如不能有效站回此价位，后期应当持谨慎态度对待。\r\n") { Foreground = QuickBrushes.LabelForeground });
                }
                else
                {
                    double value_1 = (list_price[1] - cur_price) / cur_price * 100;
                    double value_2 = (list_price[0] - cur_price) / cur_price * 100;
                    if (Math.Abs(value_1) >= Math.Abs(value_2))
                    {
                        text_shuoming.Inlines.Add(new Run("该股距压力位（" + list_price[1].ToString("F2") + "元）有+" + value_1.ToString("F2") + "% 的上涨空间，距支撑位（" + list_price[0].ToString("F2") + "元）有" + value_2.ToString("F2") + "% 的下跌空间。上涨空间大于下跌空间，持股的投资者建议在没有触及止损位的前提下，耐心持股；持币的投资者在盘中可以逢低积极参与，在止损位上方耐心持有。\r\n") { Foreground = QuickBrushes.LabelForeground });
                    }
                    else
                    {
                        text_shuoming.Inlines.Add(new Run("该股距压力位（" + list_price[1].ToString("F2") + "元）有+" + value_1.ToString("F2") + "% 的上涨空间，距支撑位（" + list_price[0].ToString("F2") + "元）有" + value_2.ToString("F2") + "% 的下跌空间。上涨空间小于下跌空间，持股的投资者建议注意及时止盈，锁定收益；持币的投资者在此位置不建议建仓，避免在高位套牢的风险。\r\n") { Foreground = QuickBrushes.LabelForeground });
                    }
                }
            }
            else if (type == "黄金分割线")
            {
                text_shuoming.Inlines.Add(new Run("利用黄金分割比率的画法，以近期走势中重要的高点和低点之间的涨跌额作为计量的基数，将原涨跌幅按0.191、0.382、0.5、0.618、0.809分割为5个黄金点，股价在反转后的走势将可能在这些黄金分割点上遇到暂时的压力或支撑。\r\n\r\n") { Foreground = QuickBrushes.LabelForeground });
                text_shuoming.Inlines.Add(new Run("投顾分析: ") { FontWeight = FontWeights.Bold });

                double dou_yali_tem = 0;
                double dou_zhicheng_tem = 0;

                // Golden prices are read as descending, with [0] highest and [6] lowest. When no
                // pair brackets the price, support and resistance both take the nearer end.
                if (find_price(list_price, cur_price, ref dou_zhicheng_tem, ref dou_yali_tem) == false)
                {
                    if (cur_price > list_price[0])
                    {
                        dou_zhicheng_tem = list_price[0];
                        dou_yali_tem = list_price[0];
                    }
                    else
                    {
                        dou_zhicheng_tem = list_price[6];
                        dou_yali_tem = list_price[6];
                    }
                }

                double value_1 = (dou_yali_tem - cur_price) / cur_price * 100;
                double value_2 = (dou_zhicheng_tem - cur_price) / cur_price * 100;

                if (show_btn_reset)
                {
                    text_shuoming.Inlines.Add(new Run("非系统自动生成的画线无法进行相应的投顾分析\r\n") { Foreground = QuickBrushes.LabelForeground });
                    return;
                }

                // A price above [0] gets the new-high text and a price below [6] gets the new-low
                // text. Otherwise the bracketing pair from find_price is reported.
                if (list_price[0] < cur_price) //创新高
                {
                    text_shuoming.Inlines.Add(new Run("该股刚创出阶段历史新高，中期来看打开上升空间，暂无明显的压力位。上涨节奏寻找支撑，遇到有效支撑可以逢低关注。根据黄金比例分割线，目前支撑位在（" + dou_zhicheng_tem.ToString("F2") + "元）附近，距离支撑位还有" + value_2.ToString("F2") + "%的空间。\r\n") { Foreground = QuickBrushes.LabelForeground });
                }
                else if (list_price[6] > cur_price)
                {
                    text_shuoming.Inlines.Add(new Run("该股刚创出阶段历史新低，中期来看存在一定风险。该股的支撑位在（" + dou_zhicheng_tem.ToString("F2") + "元）附近，但下跌节奏当中往往支撑位会显得格外脆弱，而压力位会更加突出，目前该股压力位在（" + dou_yali_tem.ToString("F2") + "元）附近，距离压力位有+" + value_1.ToString("F2") + "%的空间，如反弹至压力位附近不能有效突破，建议保持谨慎态度。\r\n") { Foreground = QuickBrushes.LabelForeground });
                }
                else
                {
                    text_shuoming.Inlines.Add(new Run("该股目前压力位在（" + dou_yali_tem.ToString("F2") + "元）附近，上行空间还有+" + value_1.ToString("F2") + "%。该压力位附近如不能有效突破，可以考虑减仓卖出，锁定收益。而该股支撑位则在" + dou_zhicheng_tem.ToString("F2") + "元附近，距离支撑位有" + value_2.ToString("F2") + "%的空间。如回落在支撑位附近可以逢低关注。\r\n") { Foreground = QuickBrushes.LabelForeground });
                }
            }
        }

        /// <summary>
        /// Scans the adjacent pairs of a descending list of at least seven prices for the first
        /// pair with upper &gt;= price &gt;= lower. For [12,11,10,9,8,7,6] and price 9.5, the pair
        /// at 2 gives resistance 10 and support 9. For price 10 the pair at 1 matches first, giving
        /// resistance 11 and support 10.
        /// </summary>
        public bool find_price(double[] list_price, double now_price, ref double zhicheng, ref double yali)
        {
            for (int ii = 0; ii < 6; ++ii)
            {
                if ((list_price[ii] >= now_price) && (list_price[ii + 1] <= now_price))
                {
                    zhicheng = list_price[ii + 1];
                    yali = list_price[ii];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the close of the newest cached bar from the first visible CandlePack chart of a
        /// day-period group. With fewer than two cached bars, or none, lastest_price keeps the
        /// caller's value.
        /// </summary>
        public void get_cur_kline_lastest_price(ref double lastest_price)
        {
            Widget widget = drawline_instance.get_instance().get_cur_main_chart_widget();
            if (widget != null && widget is chart_group_Widget)
            {
                foreach (ChartWidget chart in (widget as chart_group_Widget).chart_grid.Children)
                {
                    if (chart.IsVisible && (chart.series_pack) is CandlePack && (widget as IPeriodSettable).module_period == Periods.day)
                    {
                        SortedDictionary<DateTime, Dictionary<Field, FieldValue>> tem_dic = (chart.series_pack as CandlePack).group_main_series_cache_dic;
                        if (tem_dic == null || tem_dic.Count <= 0)
                        {
                            return;
                        }

                        //check min/max//draw widget, don't care it.[has data]
                        if (tem_dic != null && tem_dic.Any())
                        {
                            List<DateTime> tem_dic_alltime = tem_dic.Keys.ToList();
                            tem_dic_alltime.Sort();

                            if (tem_dic_alltime.Count > 1)
                            {
                                DateTime lasttime = tem_dic_alltime[tem_dic_alltime.Count - 1];

                                lastest_price = (tem_dic[lasttime][QuoteFields.close]).ValueAs<double>();
                            }
                        }
                        return;
                    }
                }
            }
        }

        //延迟展示弹出框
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
        /// Shows the line tip at the cursor. With auto_hide and a line already tracked, it only
        /// reopens the existing tip. Otherwise it rebuilds the panel for "价格", the
        /// support/resistance types or "黄金分割线", adds a reset button when requested, picks the
        /// auto-hide or stay-open timer, and finally tracks last_rect.
        /// </summary>
        public void show_tip(string type, double[] list_price, bool show_btn_reset = false, bool auto_hide = true)
        {
            if (line_tip_popup == null)
            {
                init_line_popup();
            }

            if (auto_hide)
            {
                if (line_tip_rect.X != -1 || line_tip_rect.Y != -1)
                {
                    line_tip_popup.IsOpen = true;
                    line_tip_popup.StaysOpen = true;
                    return;
                }
            }

            // Default width 347. "价格" switches to NaN (size to content) and the golden tip uses
            // 380. The reset row takes the same width.
            double dou_width = 347;
            POINT panPoint;
            try
            {
                if (type == "价格")
                {
                    dou_width = double.NaN;
                    TextBlock block_tem = new TextBlock()
                    {
                        Text = "价格：" + list_price[0].ToString("F2")
                    };

                    block_tem.SetFontSizeKey("FontSize.Normal");
                    block_tem.Margin = new Thickness(8, 2, 8, 2);
                    block_tem.SetBackgroundKey("Drawline_Tools_Tip.Background");
                    block_tem.SetForegroundKey("Brush.Text");
                    line_tip_panel.Children.Clear();
                    line_tip_panel.Children.Add(block_tem);
                }
                else if (type == "撑压分析支撑" || type == "撑压分析压力")
                {
                    line_tip_panel.Children.Clear();
                    line_tip_panel.Children.Add(panel_title);
                    line_tip_panel.Children.Add(panel_button);
                    line_tip_panel.Children.Add(panel_text);

                    text_title.Text = "支撑位压力位分析";
                    panel_button.Children.Clear();
                    panel_button.Margin = new Thickness(8, 2, 0, 0);

                    TextBlock text_yali = new TextBlock();
                    text_yali.SetForegroundKey("Brush.Text");
                    text_yali.Text = "压力位(元) \r\n    " + list_price[1].ToString("F2");
                    text_yali.HorizontalAlignment = HorizontalAlignment.Center;
                    text_yali.VerticalAlignment = VerticalAlignment.Center;
                    text_yali.SetBackgroundKey("Drawline_Tools_Tip_Button.Background");
                    text_yali.SetBackgroundKey("Drawline_Tools_Tip_Button.Background");
                    Border text_yali_border = new Border()
                    {
                        Child = text_yali,
                        Width = 158,
                        Height = 40
                    };
                    text_yali_border.SetBackgroundKey("Drawline_Tools_Tip_Button.Background");
                    text_yali_border.Margin = new Thickness(4, 2, 8, 2);
                    panel_button.Children.Add(text_yali_border);

                    TextBlock text_zhicheng = new TextBlock();
                    text_zhicheng.SetForegroundKey("Brush.Text");
                    text_zhicheng.Text = "支撑位(元) \r\n    " + list_price[0].ToString("F2");
                    text_zhicheng.HorizontalAlignment = HorizontalAlignment.Center;
                    text_zhicheng.VerticalAlignment = VerticalAlignment.Center;
                    text_zhicheng.SetBackgroundKey("Drawline_Tools_Tip_Button.Background");
                    Border text_zhicheng_border = new Border()
                    {
                        Child = text_zhicheng,
                        Width = 158,
                        Height = 40,
                        Margin = new Thickness(0, 2, 0, 2)
                    };
                    text_zhicheng_border.SetBackgroundKey("Drawline_Tools_Tip_Button.Background");
                    panel_button.Children.Add(text_zhicheng_border);

                    // Clicking the resistance box highlights it, rewrites the advice and sets
                    // sel_index 2 on the first support/resistance graphic on the page. The support
                    // box below does the same with sel_index 1.
                    text_yali_border.MouseLeftButtonDown += ((sender, e) =>
                    {
                        text_yali_border.BorderThickness = new Thickness(2);
                        text_yali_border.BorderBrush = Brushes.Yellow;
                        text_zhicheng_border.BorderThickness = new Thickness(0);
                        change_shuoming_text("撑压分析压力", list_price, show_btn_reset);

                        foreach (var v in drawline_instance.get_instance().get_cur_page_DrawingCanvas().GraphicsList)
                        {
                            if (v is GraphicsChengYaAnalysis)
                            {
                                (v as GraphicsChengYaAnalysis).sel_index = 2;
                                (v as GraphicsChengYaAnalysis).RefreshDrawing();
                                return;
                            }
                        }
                        e.Handled = true;
                    });

                    text_zhicheng_border.MouseLeftButtonDown += ((sender, e) =>
                    {
                        text_zhicheng_border.BorderThickness = new Thickness(2);
                        text_zhicheng_border.BorderBrush = Brushes.Yellow;
                        text_yali_border.BorderThickness = new Thickness(0);
                        change_shuoming_text("撑压分析支撑", list_price, show_btn_reset);

                        foreach (var v in drawline_instance.get_instance().get_cur_page_DrawingCanvas().GraphicsList)
                        {
                            if (v is GraphicsChengYaAnalysis)
                            {
                                (v as GraphicsChengYaAnalysis).sel_index = 1;
                                (v as GraphicsChengYaAnalysis).RefreshDrawing();
                                return;
                            }
                        }
                        e.Handled = true;
                    });

                    // The initial highlight follows the type the tip was opened for.
                    if (type == "撑压分析支撑")
                    {
                        text_zhicheng_border.BorderThickness = new Thickness(2);
                        text_zhicheng_border.BorderBrush = Brushes.Yellow;
                        text_yali_border.BorderThickness = new Thickness(0);
                    }
                    else
                    {
                        text_yali_border.BorderThickness = new Thickness(2);
                        text_yali_border.BorderBrush = Brushes.Yellow;
                        text_zhicheng_border.BorderThickness = new Thickness(0);
                    }

                    change_shuoming_text(type, list_price, show_btn_reset);
                }
                else if (type == "黄金分割线")
                {
                    dou_width = 380;
                    line_tip_panel.Children.Clear();
                    line_tip_panel.Children.Add(panel_title);
                    line_tip_panel.Children.Add(panel_button);
                    line_tip_panel.Children.Add(panel_text);
                    // Sets the popup child again, since the golden tip is also rebuilt when the
                    // popup is reused.
                    line_tip_popup.Child = line_tip_panel;

                    text_title.Text = "黄金分割线分析";
                    panel_button.Children.Clear();
                    list_border.Clear();
                    panel_button.Margin = new Thickness(3, 2, 0, 0);

                    int i_tem = 0;
                    // One 50-wide box per price. The first seven get the markers ⑴ to ⑺ and any
                    // further box gets no marker.
                    foreach (double dou_tem in list_price)
                    {
                        TextBlock text_tem = new TextBlock();
                        string str = "";
                        switch (i_tem)
                        {
                            case 0:
                                str = "⑴";
                                break;
                            case 1:
                                str = "⑵";
                                break;
                            case 2:
                                str = "⑶";
                                break;
                            case 3:
                                str = "⑷";
                                break;
                            case 4:
                                str = "⑸";
                                break;
                            case 5:
                                str = "⑹";
                                break;
                            case 6:
                                str = "⑺";
                                break;
                            default:
                                break;
                        }

                        text_tem.Text = "  " + str + "\r\n" + list_price[i_tem].ToString("F2");
                        text_tem.HorizontalAlignment = HorizontalAlignment.Center;
                        text_tem.VerticalAlignment = VerticalAlignment.Center;
                        text_tem.SetBackgroundKey("Drawline_Tools_Tip_Button.Background");
                        // DataContext carries the box index, which the click handler copies into
                        // the golden graphic's sel_index.
                        Border tem_border = new Border()
                        {
                            DataContext = i_tem,
                            Child = text_tem,
                            Width = 50,
                            Height = 40,
                        };

                        tem_border.SetBackgroundKey("Drawline_Tools_Tip_Button.Background");
                        tem_border.Margin = new Thickness(2, 2, 2, 2);
                        panel_button.Children.Add(tem_border);
                        list_border.Add(tem_border);

                        tem_border.MouseLeftButtonDown += ((sender, e) =>
                        {
                            (sender as Border).BorderThickness = new Thickness(2);
                            (sender as Border).BorderBrush = Brushes.Yellow;

                            foreach (Border border in list_border)
                            {
                                if (border != (sender as Border))
                                {
                                    border.BorderThickness = new Thickness(0);
                                }
                            }

                            foreach (var v in drawline_instance.get_instance().get_cur_page_DrawingCanvas().GraphicsList)
                            {
                                if (v is GraphicsGoldenAnalysis)
                                {
                                    (v as GraphicsGoldenAnalysis).sel_index = (int)(sender as Border).DataContext;
                                    (v as GraphicsGoldenAnalysis).RefreshDrawing();
                                    return;
                                }
                            }
                            e.Handled = true;
                        });

                        //默认情况选中第一个值      
                        if (i_tem == 0)
                        {
                            tem_border.BorderThickness = new Thickness(2);
                            tem_border.BorderBrush = Brushes.Yellow;
                        }
                        i_tem++;
                    }

                    change_shuoming_text(type, list_price, show_btn_reset);
                }

                panel_reset.Children.Clear();
                // The reset button removes the first matching analysis graphic and asks the canvas
                // tool at index 2 (support/resistance) or 4 (golden) to draw it again. The return
                // right after Remove stops the foreach before the modified list is enumerated
                // further.
                if (show_btn_reset)
                {
                    Button btn_reset = new Button()
                    {
                        Height = 20,
                        Content = "恢复系统智能画线"
                    };

                    panel_reset.Children.Add(btn_reset);
                    panel_reset.Width = dou_width;
                    panel_reset.Height = 20;
                    DockPanel.SetDock(btn_reset, Dock.Right);
                    line_tip_panel.Children.Add(panel_reset);

                    btn_reset.Click += ((sender, e) =>
                    {
                        //让自动恢复功能能起效果
                        DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;
                        if ((type == "撑压分析支撑") || (type == "撑压分析压力"))
                        {
                            DrawingCanvas now_canvas = drawline_instance.get_instance().get_cur_page_DrawingCanvas();
                            foreach (Visual v in now_canvas.GraphicsList)
                            {
                                if (v is GraphicsChengYaAnalysis)
                                {
                                    now_canvas.GraphicsList.Remove(v);
                                    now_canvas.tools[2].Add_Atuo_DrawLine(now_canvas);
                                    return;
                                }
                            }
                        }
                        else if (type == "黄金分割线")
                        {
                            DrawingCanvas now_canvas = drawline_instance.get_instance().get_cur_page_DrawingCanvas();
                            foreach (Visual v in now_canvas.GraphicsList)
                            {
                                if (v is GraphicsGoldenAnalysis)
                                {
                                    now_canvas.GraphicsList.Remove(v);
                                    now_canvas.tools[4].Add_Atuo_DrawLine(now_canvas);
                                    return;
                                }
                            }
                        }
                    });
                }
                else
                {
                    // Without a reset button the reset row is collapsed to height 0.
                    panel_reset.Height = 0;
                }
            }
            catch (Exception)
            {
                //出错处理
            }

            panPoint = new POINT();

            // The popup is placed at the cursor's screen position only when GetCursorPos succeeds;
            // otherwise the tip content is rebuilt but not opened.
            if (GetCursorPos(ref panPoint))
            {
                line_tip_popup.Width = dou_width;
                line_tip_popup.PlacementRectangle = new Rect(panPoint.X, panPoint.Y, 100, 0);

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
            }

            // Tracked after opening, so line_tip_timer measures the mouse against the line this
            // tip belongs to.
            line_tip_rect = last_rect; // 获取当前线条的位置
        }
        #endregion


        #endregion
        public void reset_wencai_btn_state()
        {
            foreach (var v in wencai_btn_list)
            {
                v.ischeck = false;
            }
        }

        public void reset_zizhu_btn_state()
        {
            foreach (var v in btn_zizhu_list)
            {
                v.ischeck = false;
            }
        }

        public void reset_tool_btn_state()
        {
            foreach (var v in btn_tool_bar_list)
            {
                //永久连续画线除。。外
                if ((v.Name != "连续画线") && (v.Name != "画线节点自动吸附"))
                {
                    v.ischeck = false;
                }
            }
        }

        /// <summary>
        /// Unchecks zizhu buttons, except that a checked one stays checked while continuous drawing
        /// is on.
        /// </summary>
        public void reset_tool_btn_state_with_lianxu()
        {
            foreach (var v in btn_zizhu_list)
            {
                //永久连续画线除。。外
                if ((!this.lianxu_btn.ischeck) || (!v.ischeck))
                {
                    v.ischeck = false;
                }
            }
        }

        /// <summary>
        /// Unchecks the wencai, zizhu and tool-bar groups (except the continuous and snap toggles)
        /// and returns to Pointer. Most cancel paths in this class go through here.
        /// </summary>
        public void reset_tool_bar_state()
        {
            reset_wencai_btn_state();
            reset_zizhu_btn_state();
            reset_tool_btn_state();
            drawline_instance.get_instance().set_tool_type(ToolType.Pointer);
        }

        /// <summary>
        /// Builds the line tip popup and its fixed parts: a title row with a feedback link and a
        /// disclaimer tooltip, the button row and the description text. show_tip calls it only
        /// while line_tip_popup is null, so it runs once. A second call would re-add text_title and
        /// text_shuoming, which already have parents.
        /// </summary>
        public void init_line_popup()
        {
            //使用popup实现
            line_tip_popup = new Popup()
            {
                Focusable = true,
                Height = double.NaN,
                AllowsTransparency = true,
                Placement = PlacementMode.Mouse,
                StaysOpen = false,
                Child = line_tip_panel
            };

            //弹出窗口中的布局设置
            line_tip_panel.SetBackgroundKey("Brush.Window");

            DockPanel.SetDock(panel_title, Dock.Top);
            DockPanel.SetDock(panel_button, Dock.Top);
            DockPanel.SetDock(panel_text, Dock.Top);

            //标题
            panel_title.LastChildFill = false;
            panel_title.Children.Add(text_title);
            text_title.SetForegroundKey("Brush.Text");
            text_title.FontWeight = FontWeights.Bold;
            text_title.Margin = new Thickness(8, 8, 0, 0);

            //按钮
            panel_button.Margin = new Thickness(8, 2, 0, 0);
            panel_button.LastChildFill = false;

            DockPanel.SetDock(text_title, Dock.Left);
            TextBlock text_feedback = new TextBlock() { Text = "反馈" };
            // Opens a modal feedback window. It has six toggles, four on the first row and two on
            // the second. Checking one appends "name," to the text box and unchecking removes that
            // text. Submit is enabled only while the box is not empty.
            text_feedback.MouseLeftButtonDown += (sender, e) =>
            {
                //反馈处理
                WeldalioWindow window_tem = new WeldalioWindow(false, false)
                {
                    Title = "反馈",
                    Owner = Application.Current.MainWindow,
                    Width = 400,
                    Height = 295,
                    ShowInTaskbar = false,
                    ResizeMode = ResizeMode.NoResize,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                window_tem.EnableDragging();
                DockPanel panel_tem = new DockPanel();
                window_tem.Content = panel_tem;
                panel_tem.Margin = new Thickness(10, 5, 10, 5);
                window_tem.Loaded += delegate
                {
                    window_tem.SetTitleContent("反馈");
                    window_tem.MinimizeButton.Visibility = Visibility.Collapsed;
                    window_tem.MaximizeButton.Visibility = Visibility.Collapsed;
                };

                TextBlock text1 = new TextBlock()
                {
                    Text = "您想吐槽的原因是:",
                    Height = 25,
                };
                panel_tem.Children.Add(text1);
                panel_tem.LastChildFill = false;
                DockPanel.SetDock(text1, Dock.Top);

                DockPanel panel1 = new DockPanel();
                DockPanel.SetDock(panel1, Dock.Top);
                DockPanel panel2 = new DockPanel();
                DockPanel.SetDock(panel2, Dock.Top);
                string[] str_array = new string[] { "画线不精准", "数据有问题", "点评不够好", "功能不好用", "界面不好看", "支持线型太少" };

                TextBox input_box = new TextBox()
                {
                    TextWrapping = TextWrapping.Wrap,
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                    VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                    AcceptsReturn = true
                };
                int _int = 0;
                foreach (string name in str_array)
                {
                    ToggleButton button = new ToggleButton()
                    {
                        Width = 90,
                        Height = 32,
                        Margin = new Thickness(3, 2, 2, 2),
                        Content = name
                    };

                    if (_int <= 3)
                        panel1.Children.Add(button);
                    else
                        panel2.Children.Add(button);
                    _int += 1;
                    button.Checked += delegate
                    {
                        input_box.Text += name;
                        input_box.Text += ",";
                    };
                    button.Unchecked += delegate
                    {
                        input_box.Text = input_box.Text.Replace(name + ",", "");
                    };
                }
                panel1.Height = 36;
                panel1.LastChildFill = false;
                panel_tem.Children.Add(panel1);
                panel2.Height = 36;
                panel2.LastChildFill = false;
                panel_tem.Children.Add(panel2);
                TextBlock text2 = new TextBlock()
                {
                    Text = "再说点什么:",
                    Height = 25,
                };
                panel_tem.Children.Add(text2);
                DockPanel.SetDock(text2, Dock.Top);
                input_box.Height = 90;
                input_box.CharacterCasing = CharacterCasing.Normal;
                panel_tem.Children.Add(input_box);
                DockPanel.SetDock(input_box, Dock.Top);

                DockPanel panel3 = new DockPanel()
                {
                    Width = 379
                };
                Button send = new Button()
                {
                    Margin = new Thickness(0, 5, 3, 2),
                    IsEnabled = false,
                    Content = "提交反馈",
                    Width = 70,
                    Height = 30,
                };
                panel3.Children.Add(send);
                panel3.LastChildFill = false;
                DockPanel.SetDock(send, Dock.Right);
                panel_tem.Children.Add(panel3);

                input_box.TextChanged += delegate(Object s1, TextChangedEventArgs e1)//绑定text变化事件
                {
                    if (String.IsNullOrEmpty(input_box.Text))
                    {
                        send.IsEnabled = false;
                    }
                    else
                    {
                        send.IsEnabled = true;
                    }
                }; 
                // Sends the escaped text with a millisecond timestamp computed as ticks since the
                // local-time 1970 epoch divided by 10000. On reply it closes the window and shows
                // a thank-you tip; errors in the reply handler are swallowed.
                send.Click += (s2, e2) =>
                {
                    string url = "http://feedback.example/liuyan/message/save/?callback=callback&type=68&content=" + Uri.EscapeDataString(input_box.Text) + "&_=";
                    DateTime startTime = DateTime.Now;
                    DateTime starttime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0));
                    long time_tem = (startTime.Ticks - starttime.Ticks) / 10000;
                    var requestArgs = new http_RequestArgs(url + time_tem, http_request.current_cookie);
                    DataService.Current.Provider.SendRequest(requestArgs).DoneUI(
                        (requestor, reply) =>
                        {
                            try
                            {
                                GC_Timer_Instance.GetInstance().AddNewRequest(requestor);
                                if (window_tem != null)
                                { 
                                    window_tem.Close();
                                    window_tem = null;
                                }
                                this.show_error_tip("提交成功,感谢您的反馈！");
                            }
                            catch
                            { 
                            }
                        }
                    );
                };
                window_tem.ShowDialog();
            };
            text_feedback.Foreground = Brushes.LightBlue;
            panel_title.Children.Add(text_feedback);
            DockPanel.SetDock(text_feedback, Dock.Right);
            TextBlock text_shuoming1 = new TextBlock() { Text = "免责声明", Margin = new Thickness(0, 0, 5, 0) ,Foreground = QuickBrushes.DataWhite};
            panel_title.Children.Add(text_shuoming1);
            DockPanel.SetDock(text_shuoming1, Dock.Right);

            // Tooltip body for the disclaimer link, shown after 100 ms and kept for 15 s.
            TextBlock text_tips_general = new TextBlock();
            ToolTipService.SetShowDuration(text_shuoming1, 15000);
            ToolTipService.SetInitialShowDelay(text_shuoming1, 100);
            text_shuoming1.ToolTip = text_tips_general;

            //内容指示
            text_shuoming.SetForegroundKey("Brush.Text");
            text_tips_general.TextWrapping = TextWrapping.Wrap;
            text_tips_general.Foreground = Brushes.White;
            text_tips_general.Text = "【数据基于历史，画线基于模型与测试，\r\n需要投资者根据不同行情合理运用、独立\r\n判断、控制风险】\r\n示例信息技术有限公司©版权所有\r\nSample Info Tech \r\nco.,LTD.All rights reserved.\r\n证券咨询服务提供：示例信息技术有限\r\n公司[编号：zx0000]";
            text_shuoming.Margin = new Thickness(8, 8, 8, 0);
            text_shuoming.TextWrapping = TextWrapping.Wrap;
            panel_text.Children.Add(text_shuoming);
            DockPanel.SetDock(text_shuoming, Dock.Top);
        }

        //展示第一次需要的弹出框.
        public void show_first_guide_tip(DockPanel panel1)
        {
            Popup tip = new Popup() { AllowsTransparency = true };

            System.Windows.Shapes.Path path = new System.Windows.Shapes.Path();
            Geometry sanjiao = Application.Current.Resources["sanjiao"] as Geometry;
            path.Height = 5;
            path.Width = 20;
            path.Fill = Brushes.White;
            path.Data = sanjiao;


            DockPanel panel1_tem = new DockPanel();
            tip.Child = panel1_tem;

            TextBlock block1 = new TextBlock()
            {
                Text = "点击可以进行相应功能的自动画线，同时也能通\r\n过键入相应功能的首字母（如“CYFX”）直接自\r\n动画线。",
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(8, 0, 8, 0),
                Background = Brushes.White,
                Foreground = Brushes.Black
            };
            path.HorizontalAlignment = HorizontalAlignment.Left;
            path.Margin = new Thickness(20, 0, 0, 0);
            panel1_tem.Children.Add(path);
            DockPanel.SetDock(path, Dock.Top);

            DockPanel panel2_tem = new DockPanel();
            panel2_tem.Children.Add(block1);
            DockPanel.SetDock(block1, Dock.Top);

            Border bord1 = new Border();
            TextBlock block2 = new TextBlock();
            bord1.Child = block2;
            bord1.SetBorderBrushKey("Brush.Border");
            bord1.BorderThickness = new Thickness(1);
            block2.Text = "我知道了";
            block2.Background = Brushes.White;
            block2.Foreground = Brushes.Black;
            bord1.Width = 62;
            bord1.Margin = new Thickness(8, 2, 8, 4);
            bord1.HorizontalAlignment = HorizontalAlignment.Right;
            block2.HorizontalAlignment = HorizontalAlignment.Center;
            block2.MouseLeftButtonDown += ((sender, e) =>
            {
                tip.IsOpen = false;
            });

            panel2_tem.Children.Add(bord1);
            panel1_tem.Children.Add(panel2_tem);
            DockPanel.SetDock(bord1, Dock.Bottom);

            tip.PlacementTarget = panel1;
            tip.IsOpen = true;
            tip.StaysOpen = false;
        }
        /// <summary>
        /// Saves list_toolbar_name as a comma list with a trailing comma, for example
        /// "chengya,circle,". Nothing is written when config.ini does not exist yet.
        /// </summary>
        public void save_toolbar_info()
        {
            string str_tem = "";

            foreach (var v in list_toolbar_name)
            {
                str_tem += v + ",";
            }


            string open_key = Weldalio.Sdk.DataService.Current.auth_info.UserAccount;

            string inifile = AppDomain.CurrentDomain.BaseDirectory + @"users\" + open_key + @"\DrawLine_New" + @"\config.ini";
            if (File.Exists(inifile))
            {
                ini_file.WritePrivateProfileString("config", "ToolBarBtn2", str_tem, inifile);
            }
        }

        /// <summary>
        /// Required overrides with no work to do here.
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

        /// <summary>
        /// Two-int layout matching the Win32 POINT that GetCursorPos fills by reference.
        /// </summary>
        public struct POINT
        {
            public int X;
            public int Y;

            public POINT(int x, int y)
            {
                X = x;
                Y = y;
            }
        }
    }
}
