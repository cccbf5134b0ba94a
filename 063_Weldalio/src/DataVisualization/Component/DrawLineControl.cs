/*
 * A floating drawing-tool bar: a top row of button groups (intelligent analysis, user-chosen
 * "custom" drawing tools, an expand arrow, and utility tools) and a collapsible panel listing
 * every drawing tool by category, where ticking a tool adds it to the custom group. The
 * constructor builds the grid and makes sure a per-user config.ini exists. The Loaded handler then
 * reads the saved custom list from that file, builds the buttons and sizes the host window and its
 * caption. Button clicks set the tool type, colour and mode flags on the shared DrawlineWindow
 * instance. Changes to the custom list are written back under the "ToolBarBtn2" key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Resources;
using Weldalio.Sdk;
using Weldalio.Core.Common;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.Theming;
using Weldalio.Sdk.Tip;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// Most state lives in the shared DrawlineWindow.GetInstance(); this control keeps only its
    /// button lists, the custom tool keys and the expanded/collapsed flag.
    /// </summary>
    public class DrawLineControl : UserControl
    {
        /// <summary>
        /// Prefix for every icon path; a tool key such as "circle" becomes this prefix plus
        /// "circle.png", plus "circle_over.png" for hover, and plus "circle_dis.png" for the
        /// disabled look of the intelligent-analysis buttons.
        /// </summary>
        private const string ResourceLoaction = @"Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool.DrawLineResources.";

        //顶部菜单栏按钮
        readonly Label IntelligentAnalysisLabel = new Label { HorizontalContentAlignment = HorizontalAlignment.Center };
        /// <summary>
        /// Caption label above the custom group; its width is recomputed each time the custom
        /// button count changes, so it stays over columns 1 and 2.
        /// </summary>
        readonly Label selfAnalysisLabel = new Label { HorizontalContentAlignment = HorizontalAlignment.Center };
        /// <summary>
        /// Single arrow glyph that toggles the expanded panel; its ActualWidth feeds every width
        /// sum, so those sums need it to have been measured first.
        /// </summary>
        TextBlock expandTextBlock = new TextBlock();
        /// <summary>
        /// True while the category panel is shown; it blocks intelligent-analysis clicks and makes
        /// custom-button clicks and focus loss collapse the panel first.
        /// </summary>
        bool isExpandLines = false;

        /// <summary>
        /// Every top-row button is sized in 30-pixel steps; the close button takes 23 of the tools
        /// column, so with 5 tools the tools label gets 5*30-23 = 127 and the label plus close
        /// button fill the 150-pixel column.
        /// </summary>
        private const double closeBtnWidth = 23;
        private const double ImageToolBtnWidth = 30;
        private double ToolsWidth = 137;
        private double IntelligentAnalysisWidth = 68;

        /// <summary>
        /// Row 0 holds the four 28-pixel-high groups in columns 0 to 3; row 1 holds the expanded
        /// panel and has zero height while collapsed.
        /// </summary>
        readonly Grid MainGrid = new Grid();

        /// <summary>
        /// Created once and reused; its child panel is built lazily on the first expand.
        /// </summary>
        readonly Border ExpandBorder = new Border();//展开时的主界面
        DockPanel ExpandLinePanel;//竖线、图形等主要界面
        WrapPanel panel_expand_xiantiao;//线条模块
        WrapPanel panel_expand_tuxing;//图形模块
        WrapPanel panel_expand_shikong;//时空模块
        WrapPanel panel_expand_biaozhu;//标注模块


        /// <summary>
        /// LastChildFill is off so buttons docked in the group keep their own width instead of the
        /// last one stretching.
        /// </summary>
        readonly DockPanel panel_intelligent_group = new DockPanel() { LastChildFill = false };
        readonly DockPanel panel_lines_group = new DockPanel() { LastChildFill = false };
        readonly DockPanel panel_tools_group = new DockPanel() { LastChildFill = false };

        /// <summary>
        /// Buttons currently in the custom group, rebuilt from lines_name on every change; the
        /// expand panel counts them to keep at least three.
        /// </summary>
        readonly List<ImageToolButton> btn_zizhu_list = new List<ImageToolButton>();//自主按钮数组
        /// <summary>
        /// Holds every tools-group button except "画线颜色", so resets and Delete lookups never touch
        /// the colour button.
        /// </summary>
        readonly List<ImageToolButton> btn_tool_bar_list = new List<ImageToolButton>();//工具栏按钮数组
        readonly List<ImageToolButton> wencai_btn_list = new List<ImageToolButton>();//问财工具按钮数组
        /// <summary>
        /// Resource keys (for example "chengya") of the custom buttons, in display order; this is
        /// the list persisted as a comma-joined string.
        /// </summary>
        List<string> lines_name = new List<string>();//自主按钮名字数组

        /// <summary>
        /// These category maps go from display name to icon key; the display name becomes the
        /// button Name that the click handlers match on, and the key is what lines_name stores.
        /// </summary>
        readonly Dictionary<string, string> list_all_wencai_tools = new Dictionary<string, string>() { { "撑压分析", "chengya_anly" },{ "黄金分析", "golden" } };
        readonly Dictionary<string, string> list_all_xiantiao = new Dictionary<string, string>() { { "直线", "chengya" },{"射线","halfline" },{ "线段", "xianduan" },{ "箭头线段", "arrow" },
            { "水平线", "shuiping" },{ "垂直线", "chuizhi" },{ "平行线", "pingxing" },{ "通道线", "channel" },
        };
        readonly Dictionary<string,string> list_all_tuxing = new Dictionary<string, string>() { { "矩形", "rectangel" }, { "圆", "circle" } };
        readonly Dictionary<string, string> list_all_shikong = new Dictionary<string, string>() { { "等周期线", "period" }, { "斐波那契周期线", "fib_period" },{ "黄金分割", "golden_line" },{ "江恩角度线", "jiang_en" }
            ,{ "三浪线", "3lang" },{ "五浪线", "5lang" }, { "八浪线", "8lang" },{ "幅度尺", "amplitudeRuler" }, {"时间尺", "timeRuler" },{ "波浪尺", "waveRuler" },
            {"速阻线","speed" }
        };
        readonly Dictionary<string, string> list_all_biaozhu = new Dictionary<string, string>() { { "文本", "texticon" } };

        /// <summary>
        /// Insertion order here is the order of the tools group; the names are compared literally
        /// in ToolBtn_MouseLeftButtonDown and in the reset loops.
        /// </summary>
        readonly Dictionary<string, string> all_tools = new Dictionary<string, string>() { {"删除","eraser" },{ "清屏", "delete" }, { "画线颜色", "color" },{ "连续画线", "lianxu" } ,{ "画线节点自动吸附", "cixi" }};//工具栏数组
        /// <summary>
        /// Reverse map from icon key to display name, used to label rebuilt custom buttons and as
        /// the whitelist of keys accepted from config.ini.
        /// </summary>
        readonly Dictionary<string, string> dic_all_name = new Dictionary<string, string>() 
        {   {"chengya_anly","撑压分析"},{"golden","黄金分析"},
            {"chengya","直线"},{ "halfline", "射线" }, { "xianduan", "线段" }, {"arrow","箭头线段" },{ "shuiping", "水平线" }, { "chuizhi", "垂直线" }, { "pingxing", "平行线" },
            {"rectangel","矩形"},{ "circle", "圆" },{ "period", "等周期线" }, { "fib_period", "斐波那契周期线" }
            ,{ "3lang", "三浪线" },{ "5lang", "五浪线" }, { "8lang", "八浪线" },{ "golden_line", "黄金分割" }, { "jiang_en", "江恩角度线" }, { "amplitudeRuler", "幅度尺" }
            ,{ "timeRuler", "时间尺" },{ "waveRuler", "波浪尺" },{"speed","速阻线" },{ "channel", "通道线" },{ "texticon", "文本" }
            , { "eraser", "删除" },{ "delete", "清屏" }
        };

        /// <summary>
        /// Keys pick which category WrapPanel a row gets in InitExpandLineButton; values are text
        /// resource keys for the row titles.
        /// </summary>
        readonly Dictionary<string, string> _ExpandNameResourcePairs = new Dictionary<string, string>() { { "线条", "drawline_Widget.TypeLine" },
         { "图形", "drawline_Widget.TypeShape" },{ "时空", "drawline_Widget.TypeTime" },{ "标注", "drawline_Widget.TypeNote" } };

        public DrawLineControl()
        {
            // The layout is built before anything touches the host window, which is only reachable
            // after Loaded.
            this.Content = CreateDefaultLayout();
            // The per-user folder and ini must exist here because SaveToolbarInfo writes only when
            // the file already exists.
            CreateXmlFile();
            this.SetBorderBrushKey(BrushKeys.L2);
            this.Loaded += DrawLineControl_Loaded;
        }

        /// <summary>
        /// The caption bar can only be restyled once the control has a host window. If the host is
        /// not a WeldalioWindow, nothing here runs.
        /// </summary>
        private void DrawLineControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Uses the sender's window rather than this.Parent, so the control can sit anywhere
            // inside a WeldalioWindow.
            var parent_window = Window.GetWindow(sender as DependencyObject) as WeldalioWindow;//根节点窗口
            if (parent_window != null)
            {
                DockPanel line_title_bar = parent_window.CaptionBar.dock_panel;//画线窗口title
                parent_window.CaptionBar.BorderThickness = new Thickness(1, 1, 1, 0);
                parent_window.CaptionBar.SetBorderBrushKey(BrushKeys.L2);
                parent_window.SetBackgroundKey(BrushKeys.F2);

                // Losing keyboard focus collapses the expanded panel, see
                // Parent_window_LostKeyboardFocus.
                parent_window.LostKeyboardFocus += Parent_window_LostKeyboardFocus;

                // Removes the default caption content so that only the four section labels and the
                // close button remain.
                line_title_bar.Children.Clear();

                // Must run before the width sums below, because it fills btn_zizhu_list, whose
                // count drives column 1 and the window width.
                LoadLinePanelButton();

                var closeBtnImage = new WeldalioIcon("DrawingGroup.Window.Close") { SizePattern = IconSizePattern.Size_12 };
                var closeBtn = new Button { BorderThickness = ThickNessHelper.zero, Content = closeBtnImage, Width = closeBtnWidth, Height = 18, Focusable = false,Padding = ThickNessHelper.zero };
                closeBtn.SetBackgroundKey(BrushKeys.F2);
                // Marks the close button as clickable inside the caption area, which otherwise
                // handles mouse input for the window.
                WeldalioWindow.SetCanHitInTitle(closeBtn);

                //显示顶部菜单
                double selfAnalysisWidth = btn_zizhu_list.Count * ImageToolBtnWidth + expandTextBlock.ActualWidth + 1;
                // With the five default tools: 5*30 - 23 = 127, and with two intelligent tools the
                // next line gives 60.
                ToolsWidth = (all_tools.Count * ImageToolBtnWidth) - closeBtnWidth;
                IntelligentAnalysisWidth = wencai_btn_list.Count * ImageToolBtnWidth;

                // Grid columns mirror the caption labels: with 7 custom buttons the columns are
                // 60, 210, the arrow's width and 150, and the window becomes 60 + (210 + arrow +
                // 1) + 127 + 23 + 2 = 423 + arrow width.
                this.MainGrid.ColumnDefinitions[0].Width = new GridLength(wencai_btn_list.Count*ImageToolBtnWidth);
                this.MainGrid.ColumnDefinitions[1].Width = new GridLength(btn_zizhu_list.Count * ImageToolBtnWidth);
                this.MainGrid.ColumnDefinitions[2].Width = new GridLength(expandTextBlock.ActualWidth);
                this.MainGrid.ColumnDefinitions[3].Width = new GridLength(all_tools.Count * ImageToolBtnWidth);
                parent_window.Width = IntelligentAnalysisWidth + selfAnalysisWidth + ToolsWidth + closeBtnWidth + 2;

                // Caption and its dock panel are both pinned to 20 pixels so the labels line up
                // with the 28-pixel tool row below.
                line_title_bar.Height = 20;
                parent_window.CaptionBar.Height = 20;

                line_title_bar.LastChildFill = false;

                IntelligentAnalysisLabel.Width = IntelligentAnalysisWidth;
                IntelligentAnalysisLabel.BorderThickness = new Thickness(0,0,1,0);
                IntelligentAnalysisLabel.SetBackgroundKey(BrushKeys.F2);
                IntelligentAnalysisLabel.set_ui_text("drawline_Widget.IntelligentAnalysis");
                IntelligentAnalysisLabel.FontSize = Theme.Fonts.Small;
                IntelligentAnalysisLabel.SetForegroundKey(BrushKeys.C2);
                IntelligentAnalysisLabel.SetBorderBrushKey(BrushKeys.L2);

                selfAnalysisLabel.Width = selfAnalysisWidth;
                selfAnalysisLabel.BorderThickness = new Thickness(0, 0, 1, 0);
                selfAnalysisLabel.SetBackgroundKey(BrushKeys.F2);
                selfAnalysisLabel.set_ui_text("drawline_Widget.SelfAnalysis");
                selfAnalysisLabel.FontSize = Theme.Fonts.Small;
                selfAnalysisLabel.SetForegroundKey(BrushKeys.C2);
                selfAnalysisLabel.SetBorderBrushKey(BrushKeys.L2);

                var tool_bar_label = new Label() { Width = ToolsWidth, HorizontalContentAlignment = HorizontalAlignment.Center, 
                    Padding = ThickNessHelper.zero, Margin = ThickNessHelper.zero ,};
                tool_bar_label.set_ui_text("drawline_Widget.Tool");
                tool_bar_label.FontSize = Theme.Fonts.Small;
                tool_bar_label.SetForegroundKey(BrushKeys.C2);
                tool_bar_label.SetBackgroundKey(BrushKeys.F2);

                line_title_bar.Children.Add(IntelligentAnalysisLabel);
                line_title_bar.Children.Add(selfAnalysisLabel);
                line_title_bar.Children.Add(tool_bar_label);
                line_title_bar.Children.Add(closeBtn);

                // All four children dock left in insertion order, so they sit above grid columns
                // 0, 1 to 2, and 3 left to right.
                DockPanel.SetDock(IntelligentAnalysisLabel, Dock.Left);
                DockPanel.SetDock(selfAnalysisLabel, Dock.Left);
                DockPanel.SetDock(tool_bar_label, Dock.Left);
                DockPanel.SetDock(closeBtn, Dock.Left);

                closeBtn.Click += CloseButton_Click;
            }
        }

        public Grid CreateDefaultLayout()
        {
            // Builds only the window-independent part; the custom group stays empty until
            // LoadLinePanelButton runs in Loaded.
            this.MainGrid.SetBackgroundKey(BrushKeys.F1);
            this.MainGrid.RowDefinitions.Add(new RowDefinition());
            this.MainGrid.RowDefinitions.Add(new RowDefinition());

            this.MainGrid.ColumnDefinitions.Add(new ColumnDefinition());
            this.MainGrid.ColumnDefinitions.Add(new ColumnDefinition());
            this.MainGrid.ColumnDefinitions.Add(new ColumnDefinition());
            this.MainGrid.ColumnDefinitions.Add(new ColumnDefinition());

            this.MainGrid.RowDefinitions[0].Height = new GridLength(28);
            // Row 1 starts at zero height and its border starts collapsed, so the control first
            // shows only the tool row.
            this.MainGrid.RowDefinitions[1].Height = new GridLength(0);
            this.ExpandBorder.Visibility = Visibility.Collapsed;

            // Both groups fill their panels here, before the panels are wrapped in borders below.
            init_wencai_tools_icon();
            InitToolBarIcon();
            Border IntelligentAnalysis = GreateBorder(panel_intelligent_group, new Thickness(1, 0, 1, 1));
            Border customLine = GreateBorder(panel_lines_group, new Thickness(0, 0, 0, 1));
            Border expand = GreateBorder(expandTextBlock, new Thickness(0, 0, 0, 1)); 
            Border tools = GreateBorder(panel_tools_group, new Thickness(1, 0, 1, 1));

            // Hooks the arrow's click handler and sets its initial "▼" glyph.
            InitExpandTextBlock();

            this.MainGrid.AddElement(IntelligentAnalysis, 0, 0, 1, 1);
            this.MainGrid.AddElement(customLine, 1, 0, 1, 1);
            this.MainGrid.AddElement(expand, 2, 0, 1, 1);
            this.MainGrid.AddElement(tools, 3, 0, 1, 1);
            // The expand border goes in row 1 and spans all four columns, while each group takes
            // one column in row 0.
            this.MainGrid.AddElement(ExpandBorder, 0, 1, 4, 1);
            return MainGrid;
        }
        private void ReLoadLineBtnGouup(List<string> lines_name)
        {
            // An empty list leaves the existing buttons untouched, so the custom group never ends
            // up empty.
            if (lines_name.Count <= 0)
            {
                return;
            }
            this.panel_lines_group.Children.Clear();
            // Old buttons are unhooked before the list is cleared so discarded buttons no longer
            // call ImgBtn_MouseLeftButtonDown.
            foreach (var item in btn_zizhu_list)
            {
                item.MouseLeftButtonDown -= ImgBtn_MouseLeftButtonDown;
            }
            btn_zizhu_list.Clear();
            int count = 0;

            foreach (var item in lines_name)//重载自主工具栏按钮
            {
                string normal = DrawLineControl.ResourceLoaction + item + ".png";
                string over = DrawLineControl.ResourceLoaction + item + "_over.png";
                string name;
                // The Name comes from dic_all_name, so it is the display name OnLinesButtonClick
                // switches on; a key missing from that map leaves name null.
                dic_all_name.TryGetValue(item,out name);
                ImageToolButton btn = new ImageToolButton(normal, over, name,"");
                btn_zizhu_list.Add(btn);
                btn.Name = name;
                this.panel_lines_group.Children.Add(btn);
                btn.MouseLeftButtonDown += ImgBtn_MouseLeftButtonDown;
                count++;
            }

            //显示顶部菜单
            double selfAnalysisWidth = btn_zizhu_list.Count * ImageToolBtnWidth + expandTextBlock.ActualWidth + 1;
            var parent_window = Window.GetWindow(this) as WeldalioWindow;
            if (parent_window != null)
            {
                parent_window.Width = IntelligentAnalysisWidth + selfAnalysisWidth + ToolsWidth + closeBtnWidth + 2;
                selfAnalysisLabel.Width = selfAnalysisWidth;
                this.MainGrid.ColumnDefinitions[1].Width = new GridLength(btn_zizhu_list.Count * ImageToolBtnWidth);
            }
        }

        private void init_wencai_tools_icon()
        {
            // Each button gets a disabled image because EnabledIntelligent can switch these
            // buttons off.
            foreach (var item in list_all_wencai_tools)
            {
                string normal = DrawLineControl.ResourceLoaction + item.Value + ".png";
                string over = DrawLineControl.ResourceLoaction + item.Value + "_over.png";
                string dis = DrawLineControl.ResourceLoaction + item.Value + "_dis.png";
                ImageToolButton btn = new ImageToolButton(normal, over, item.Key, dis);

                wencai_btn_list.Add(btn);
                btn.Name = item.Key;
                this.panel_intelligent_group.Children.Add(btn);
                btn.MouseLeftButtonDown += WencaiBtn_MouseLeftButtonDown;
            }
        }
        private void WencaiBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Analysis tools are ignored while the category panel is open.
            if(isExpandLines)
            {
                return;
            }
            ImageToolButton btn = sender as ImageToolButton;
            if (btn != null)
            {
                // Acts only when the clicked button reports itself checked; other tool buttons are
                // unchecked first so only one tool looks active.
                if (btn.ischeck)
                {
                    foreach(var item in this.wencai_btn_list)
                    {
                        if (item != btn)
                        {
                            item.ischeck = false;
                        }
                    }
                    foreach (var temp in this.btn_zizhu_list)
                    {
                        temp.ischeck = false;
                    }
                    foreach (var tempBtn in btn_tool_bar_list)
                    {
                        // Continuous-draw and auto-snap are on/off modes, not tools, so a tool
                        // switch keeps their state.
                        if (tempBtn.Name != "连续画线" && tempBtn.Name != "画线节点自动吸附")
                        {
                            tempBtn.ischeck = false;
                        }
                    }
                    //点击新工具显示缩放和删除按钮
                    foreach(var graphics in DrawlineWindow.GetInstance().drawLineChartFunctions)
                    {
                        if (graphics.Containers.GetElementMask().AsCanvas().IsVisible)
                        {
                            graphics.GraphicsList.ForEach(item => { item.IsSelected = false; });
                        }
                    }
                    switch(btn.Name)
                    {
                        case "撑压分析":
                            DrawlineWindow.GetInstance().currentFunc.AddAtuoDrawLine(ToolType.ChengYa_Analysis);
                            break;
                        case "黄金分析":
                            DrawlineWindow.GetInstance().currentFunc.AddAtuoDrawLine(ToolType.GoldenLine_Analysis);
                            break;
                    }
                    // Unchecked straight away, so an analysis button acts as a one-shot command
                    // rather than a lasting mode.
                    btn.ischeck = false;
                }
            }
        }

        private void InitToolBarIcon()
        {
            // Every tools-group button shares ToolBtn_MouseLeftButtonDown, which branches on the
            // button Name.
            foreach(var item in all_tools)
            {
                string normal = DrawLineControl.ResourceLoaction + item.Value + ".png";
                string over = DrawLineControl.ResourceLoaction + item.Value + "_over.png";
                ImageToolButton btn = new ImageToolButton(normal, over, item.Key,"");
                btn.Name = item.Key;
                this.panel_tools_group.Children.Add(btn);
                if (btn.Name != "画线颜色")
                {
                    btn_tool_bar_list.Add(btn);
                }
                else
                {
                    // The colour button opens a dialog instead of toggling; turning off check
                    // changes keeps it unselected.
                    btn._is_enable_check_change = false;//画线颜色 始终处于未选择状态
                }
                btn.MouseLeftButtonDown += ToolBtn_MouseLeftButtonDown;
            }
        }
        //展开
        private void ExpandDrawlintTools(object sender, MouseButtonEventArgs e)
        {
            // Toggles first, so every branch below reads the new state; collapse is also triggered
            // with null arguments from OnLinesButtonClick and the focus handler.
            isExpandLines = !isExpandLines;
            double selfAnalysisWidth = btn_zizhu_list.Count * ImageToolBtnWidth + expandTextBlock.ActualWidth + 1;

            if (isExpandLines)
            {

                // While expanded, the buttons in the custom and tools groups cannot change their
                // checked state; the collapse branch turns this back on.
                ResetBtnState();//取消工具按钮选中状态
                EnableToolBtnChangeState(false);
                this.ExpandBorder.Visibility = Visibility.Visible;
                // The category panel is built only on the first expand; later expands reuse it
                // along with the checked marks set when it was built.
                if (ExpandLinePanel == null)
                {
                    ExpandLinePanel = new DockPanel();
                    ExpandBorder.Child = ExpandLinePanel;

                    ExpandBorder.BorderThickness = new Thickness(1, 0, 1, 1);
                    ExpandBorder.SetBorderBrushKey(BrushKeys.L2);
                    ExpandBorder.SetBackgroundKey(BrushKeys.F1);

                    InitExpandLineButton();//生成内部展开面板数据

                    ExpandLinePanel.SetBackgroundKey(BrushKeys.F1);
                }
                var parent_window = Window.GetWindow(this) as WeldalioWindow;
                if (parent_window != null)
                {
                    // Rows are 28 pixels and a 240-wide WrapPanel fits eight 30-pixel buttons: the
                    // 8 line tools give 1 row, the 11 time tools 11/8 = 1, so Ceiling(1.375) = 2
                    // rows, and 2 shapes give 1, so the panel needs 5 rows = 140 pixels.
                    int xiantiao_row = (panel_expand_xiantiao.Children.Count / 8) <= 0 ? 1 : (int)Math.Ceiling(panel_expand_xiantiao.Children.Count / 8.0);
                    this.panel_expand_xiantiao.Height = xiantiao_row * 28;
                    int biaozhu_row = (panel_expand_biaozhu.Children.Count / 8) <= 0 ? 1 : (int)Math.Ceiling(panel_expand_biaozhu.Children.Count / 8.0);
                    this.panel_expand_biaozhu.Height = biaozhu_row * 28;
                    int shikong_row = (panel_expand_shikong.Children.Count / 8) <= 0 ? 1 : (int)Math.Ceiling(panel_expand_shikong.Children.Count / 8.0);
                    this.panel_expand_shikong.Height = shikong_row * 28;
                    int tuxing_row = (panel_expand_tuxing.Children.Count / 8) <= 0 ? 1 : (int)Math.Ceiling(panel_expand_tuxing.Children.Count / 8.0);
                    this.panel_expand_tuxing.Height = tuxing_row * 28;

                    MainGrid.RowDefinitions[1].Height = new GridLength((xiantiao_row + biaozhu_row + shikong_row + tuxing_row) * 28);
                    // Height grows relative to its current value, while collapsing sets it back to
                    // a fixed value.
                    parent_window.Height += (xiantiao_row + biaozhu_row + shikong_row + tuxing_row) * 28;

                    parent_window.Width = IntelligentAnalysisWidth + selfAnalysisWidth + ToolsWidth + closeBtnWidth + 2;
                }

                expandTextBlock.Text = "▲";
            }
            else
            {
                EnableToolBtnChangeState(true);

                this.MainGrid.ColumnDefinitions[1].Width = new GridLength(btn_zizhu_list.Count * ImageToolBtnWidth);

                var parent_window = Window.GetWindow(this) as WeldalioWindow;
                if (parent_window != null)
                {
                    // Collapsed height is fixed at 28 for the tool row plus 23.
                    parent_window.Height = 28 + 23;
                    parent_window.Width = IntelligentAnalysisWidth + selfAnalysisWidth + ToolsWidth + closeBtnWidth + 2;
                }

                this.MainGrid.RowDefinitions[1].Height = new GridLength(0);
                this.ExpandBorder.Visibility = Visibility.Collapsed;
                expandTextBlock.Text = "▼";
            }
            selfAnalysisLabel.Width = selfAnalysisWidth;
        }
        //读取Panel
        private void LoadLinePanelButton()
        {
            // Rebuilds lines_name from config.ini, falling back to a seven-tool default, then
            // recreates the custom buttons.
            lines_name.Clear();

            string last_choose_line = "";
            try
            {
                String UserAccount = NewProtocol.CurrentToken.Info.Account;
                String ini_filePath = AppDomain.CurrentDomain.BaseDirectory + "users\\" + UserAccount + "\\DrawLine_New\\config.ini";

                if (System.IO.File.Exists(ini_filePath))
                {
                    // Reads the "ToolBarBtn2" value from the [config] section; an empty or missing
                    // value falls through to the default list.
                    last_choose_line = ini_file.GetPrivateProfileString("config", "ToolBarBtn2", "", ini_filePath);
                }
                if (!string.IsNullOrEmpty(last_choose_line))
                {
                    // Saved values end with a comma, so "chengya,circle," splits into "chengya",
                    // "circle" and an empty string, and the empty string fails the dic_all_name
                    // lookup and is dropped.
                    string[] all_btn_names = last_choose_line.Split(',');
                    foreach (string name in all_btn_names)
                    {
                        string value;
                        if (dic_all_name.TryGetValue(name, out value))
                        {
                            lines_name.Add(name);
                        }
                    }
                }
                if (lines_name.Count <= 0)
                {
                    // Reached when the saved string is empty or holds only unknown keys.
                    lines_name = new List<string>() { "chengya", "xianduan", "rectangel", "circle", "golden_line", "period","texticon" };
                }
            }
            catch (Exception)
            {
                // Any exception here, such as a failed account lookup or ini read, falls back to
                // the same default list.
                lines_name = new List<string>() { "chengya", "xianduan", "rectangel", "circle", "golden_line", "period" ,"texticon" };
            }
            // Reached on every path, with a non-empty list, so the early return in
            // ReLoadLineBtnGouup never fires from here.
            ReLoadLineBtnGouup(lines_name);
        }

        private void InitExpandLineButton()
        {
            // Each category gets a top-docked row with a title label and a 240-wide WrapPanel; the
            // four panel fields are set only here and ExpandDrawlintTools sizes them afterwards.
            foreach (var item in _ExpandNameResourcePairs)
            {
                DockPanel line_dock_panel = new DockPanel() { LastChildFill=false };
                this.ExpandLinePanel.Children.Add(line_dock_panel);

                DockPanel.SetDock(line_dock_panel, Dock.Top);


                Label line_title = new Label();
                // The title uses the resource key from _ExpandNameResourcePairs, while the Chinese
                // key only picks the WrapPanel.
                line_title.set_ui_text(item.Value);
                line_title.SetFontSizeKey("FontSize.Small");
                line_title.Width = ImageToolBtnWidth;
                line_title.Margin = new Thickness(4, 3, 0, 0);

                line_dock_panel.Children.Add(line_title);
                DockPanel.SetDock(line_title, Dock.Left);


                if (item.Key == "线条")
                {
                    panel_expand_xiantiao = new WrapPanel { Width = 240 };
                    line_dock_panel.Children.Add(panel_expand_xiantiao);
                    DockPanel.SetDock(panel_expand_xiantiao, Dock.Left);
                    InitExpandXiantiao(list_all_xiantiao, panel_expand_xiantiao);
                }
                if (item.Key == "图形")
                {
                    panel_expand_tuxing = new WrapPanel { Width = 240 };
                    line_dock_panel.Children.Add(panel_expand_tuxing);
                    DockPanel.SetDock(panel_expand_tuxing, Dock.Left);
                    InitExpandXiantiao(list_all_tuxing, panel_expand_tuxing);
                }
                if (item.Key == "时空")
                {
                    panel_expand_shikong = new WrapPanel { Width = 240 };
                    line_dock_panel.Children.Add(panel_expand_shikong);
                    DockPanel.SetDock(panel_expand_shikong, Dock.Left);
                    InitExpandXiantiao(list_all_shikong, panel_expand_shikong);
                }
                if (item.Key == "标注")
                {
                    panel_expand_biaozhu = new WrapPanel { Width = 240 };

                    line_dock_panel.Children.Add(panel_expand_biaozhu);
                    DockPanel.SetDock(panel_expand_biaozhu, Dock.Left);
                    InitExpandXiantiao(list_all_biaozhu, panel_expand_biaozhu);
                }
            }
        }

        private void InitExpandXiantiao(Dictionary<string,string> list_string,WrapPanel wrap_panel)
        {
            foreach (var item in list_string)
            {
                var line_pair = item;
                var normal = ResourceLoaction + line_pair.Value + ".png";
                // Expand buttons take the display name as their Name and label; only the icon key
                // in line_pair.Value goes to the custom list.
                ExpandToolButton btn = new ExpandToolButton(normal, line_pair.Key) { Name = line_pair.Key };
                wrap_panel.Children.Add(btn);

                // A tool already in the custom group starts checked, by matching each custom
                // button's _show_text against the display name.
                foreach (var exit_btn in btn_zizhu_list)
                {
                    if (exit_btn._show_text == line_pair.Key)
                    {
                        btn.ischeck = true;
                        break;
                    }
                }
                // The lambda captures btn and line_pair per iteration, so each button adds or
                // removes its own key.
                btn.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                {
                    if (!btn.ischeck)
                    {
                        AddBtnToZizhuList(line_pair.Value);
                        btn.ischeck = true;
                    }
                    else
                    {
                        // Removing fails once the custom group is down to three buttons; the
                        // button stays checked and a tip appears above this control.
                        if (DelBtnToolZizhuList(line_pair.Value))
                        {
                            btn.ischeck = false;
                        }
                        else
                        {
                            TippBox.Show("Common.TipBox.Helpful3ZiZhu", this, PlacementMode.Top, 1);
                        }
                    }
                };
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // The tool window is hidden, not closed, so it can be shown again with its state kept;
            // IsHide records this on the shared instance.
            DrawlineWindow.GetInstance().drawLineToolWindow.Hide();
            DrawlineWindow.GetInstance().IsHide = true;
            DrawlineWindow.GetInstance().drawLineToolWindow.Cursor = HelperFunctions.DefaultCursor;
        }

        //添加按钮到自主按钮数组
        private void AddBtnToZizhuList(string name)
        {
            // The key is appended, so a new tool appears at the right end of the custom group, and
            // the window widens by 30 pixels.
            this.lines_name.Add(name);
            this.ReLoadLineBtnGouup(lines_name);
            this.SaveToolbarInfo();
        }
        //删除图标数组中的自主按钮
        private bool DelBtnToolZizhuList(string name)
        {
            // More than three buttons are needed before a removal, so the custom group never drops
            // below three.
            if (this.btn_zizhu_list.Count > 3)
            {
                this.lines_name.Remove(name);
                this.ReLoadLineBtnGouup(lines_name);
                this.SaveToolbarInfo();
                return true;
            }
            return false;
        }
        private void EnableToolBtnChangeState(bool is_can)
        {
            // Only ImageToolButton children are touched.
            foreach(var item in this.panel_lines_group.Children)
            {
                if (item is ImageToolButton)
                {
                    (item as ImageToolButton)._is_enable_check_change = is_can;
                }
            }
            foreach (var item in this.panel_tools_group.Children)
            {
                if (item is ImageToolButton)
                {
                    (item as ImageToolButton)._is_enable_check_change = is_can;
                }
            }
        }
        private void InitExpandTextBlock()
        {
            // The glyph shows the action state: "▼" while collapsed, "▲" while expanded.
            expandTextBlock.Text = "▼";
            expandTextBlock.FontSize = 10;
            expandTextBlock.Padding = new Thickness(0, 4, 4, 0);
            expandTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
            // Uses the preview event, so the toggle runs before the TextBlock or its parents
            // handle the click.
            expandTextBlock.PreviewMouseLeftButtonDown += ExpandDrawlintTools;
        }

        //取消按钮持续勾选
        public void UnCheckButton()
        {
            // Stops after the first checked button; OnLinesButtonClick unchecks the others, so at
            // most one is normally checked.
            foreach (ImageToolButton btn in btn_zizhu_list)
            {
                if (btn.ischeck == true)
                {
                    btn.ischeck = false;
                    break;
                }
            }
        }
        /// <summary>
        /// 自主按钮中是否有选中的按钮
        /// </summary>
        public bool CheckButtonStatus()
        {
            // Only custom buttons count; the intelligent and tools groups are not checked.
            foreach(ImageToolButton btn in btn_zizhu_list)
            {
                if (btn.ischeck == true)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 由于画图工具触发问财撑压分析工具结束，取消删除工具选中状态
        /// </summary>
        public void UnCheckDeleteButton(bool state = true)
        {
            // With state false the Delete button is forced off; with the default true its checked
            // state is flipped.
            foreach (ImageToolButton btn in btn_tool_bar_list)
            {
                if (btn.Name.CompareTo("删除") == 0)
                {
                    if(!state)
                    {
                        btn.ischeck = false;               
                    }
                    else
                    {
                        btn.ischeck = !btn.ischeck;
                    }
                }
            }
        }
        private void ImgBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The sender is cast without a null check; only ImageToolButtons in the custom group
            // subscribe to this handler.
            OnLinesButtonClick(sender as ImageToolButton);
        }
        private void OnLinesButtonClick(ImageToolButton btn)
        {
            // Picking a custom tool collapses the category panel first and turns button check
            // changes back on.
            if (isExpandLines)
            {
                ExpandDrawlintTools(null, null);
            }
            // Pointer is the result for an unchecked button or a Name with no branch below, so
            // unchecking a tool returns to plain pointing.
            ToolType type = ToolType.Pointer;
            if (btn.ischeck == true)
            {
                foreach (ImageToolButton others in btn_zizhu_list)
                {
                    if (others != btn)
                    {
                        others.ischeck = false;
                    }
                }
                foreach (ImageToolButton others in btn_tool_bar_list)
                {
                    if (others.Name != "连续画线" && others.Name != "画线节点自动吸附")
                    {
                        others.ischeck = false;
                    }
                }
                // Names compared here are the display names set from dic_all_name in
                // ReLoadLineBtnGouup, so they must match its values exactly.
                if (btn.Name.CompareTo("直线") == 0)
                {
                    type = ToolType.StraightLine;
                }
                else if (btn.Name.CompareTo("线段") == 0)
                {
                    type = ToolType.Line;
                }
                else if (btn.Name.CompareTo("射线") == 0)
                {
                    type = ToolType.HalfLine;
                }
                else if (btn.Name.CompareTo("平行线") == 0)
                {
                    type = ToolType.ParallelLine;
                }
                else if(btn.Name.CompareTo("箭头线段") == 0)
                {
                    type = ToolType.ArrowLine;
                }
                else if (btn.Name.CompareTo("黄金分割") == 0)
                {
                    type = ToolType.GoldenSectionLine;
                }
                else if (btn.Name.CompareTo("水平线") == 0)
                {
                    type = ToolType.HorizonLine;
                }
                else if (btn.Name.CompareTo("垂直线") == 0)
                {
                    type = ToolType.VerticalLine;
                }
                else if (btn.Name.CompareTo("等周期线") == 0)
                {
                    type = ToolType.PeriodLine;
                }
                else if (btn.Name.CompareTo("斐波那契周期线") == 0)
                {
                    type = ToolType.FibPeriodLine;
                }
                else if (btn.Name.CompareTo("三浪线") == 0)
                {
                    type = ToolType.Lang3Line;
                }
                else if (btn.Name.CompareTo("五浪线") == 0)
                {
                    type = ToolType.Lang5Line;
                }
                else if (btn.Name.CompareTo("八浪线") == 0)
                {
                    type = ToolType.Lang8Line;
                }
                else if (btn.Name.CompareTo("江恩角度线") == 0)
                {
                    type = ToolType.JiangEnAngleLine;
                }
                else if (btn.Name.CompareTo("矩形") == 0)
                {
                    type = ToolType.Rectangle;
                }
                else if (btn.Name.CompareTo("圆") == 0)
                {
                    type = ToolType.Ellipse;
                }
                else if (btn.Name.CompareTo("幅度尺") == 0)
                {
                    type = ToolType.AmplitudeRuler;
                }
                else if (btn.Name.CompareTo("时间尺") == 0)
                {
                    type = ToolType.TimeRuler;
                }
                else if (btn.Name.CompareTo("波浪尺") == 0)
                {
                    type = ToolType.WaveRuler;
                }
                else if (btn.Name.CompareTo("通道线") == 0)
                {
                    type = ToolType.ChannelLine;
                }
                else if (btn.Name.CompareTo("速阻线") == 0)
                {
                    type = ToolType.SpeedResistance;
                }
                else if (btn.Name.CompareTo("文本") == 0)
                {
                    type = ToolType.Text;
                }
                // The chosen tool is set once on the shared instance and every chart function
                // reads it from there.
                DrawlineWindow.GetInstance().toolType = type;

                //把所有画线的状态都置为未开始
                DrawlineWindow.GetInstance().drawLineChartFunctions.ForEach(fun => fun.CurrentState = DrawLineState.ButtonClickNotStart);

                //点击新工具显示缩放和删除按钮
                foreach (var graphics in DrawlineWindow.GetInstance().drawLineChartFunctions)
                {
                    if (graphics.Containers.GetElementMask().AsCanvas().IsVisible)
                    {
                        graphics.GraphicsList.ForEach(item => { item.IsSelected = false; });
                    }
                }
            }
            else
            {
                DrawlineWindow.GetInstance().toolType = type;
            }
        }
        private void ToolBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handles the five tools-group buttons by display name; the sender is used without a
            // null check.
            ImageToolButton btn = sender as ImageToolButton;
            if (btn.Name.CompareTo("画线颜色") == 0)
            {
                System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
                if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {

                    System.Drawing.Color color = colorDialog.Color;
                    // The WinForms colour is copied channel by channel into a WPF Color with full
                    // opacity, since the dialog gives no alpha.
                    Color temp = new Color();
                    temp.R = color.R;
                    temp.G = color.G;
                    temp.B = color.B;
                    temp.A = 255;
                    // The frozen brush on the button's palette swatch shows the current drawing
                    // colour.
                    btn.pa_palette.Fill = Factory.CreateFrozenSolidColorBrush(temp);

                    String UserAccount = NewProtocol.CurrentToken.Info.Account;
                    String ini_filePath = AppDomain.CurrentDomain.BaseDirectory + "users\\" + UserAccount + "\\DrawLine_New\\config.ini";

                    // Saved as the WPF Color text form (#AARRGGBB) under the "color" key of the
                    // same per-user ini.
                    WinApi.WritePrivateProfileString("config", "color", temp.ToString(), ini_filePath);
                    DrawlineWindow.GetInstance().CurrentColor = temp;
                }
            }
            else if (btn.Name.CompareTo("连续画线") == 0)
            {
                // Toggled on the shared instance; turning continuous drawing off also deselects
                // every graphic on the current chart.
                DrawlineWindow.GetInstance().isContinueState = !DrawlineWindow.GetInstance().isContinueState;
                if (!DrawlineWindow.GetInstance().isContinueState)
                {
                    DrawlineWindow.GetInstance().currentFunc.GraphicsList.ForEach(item => { item.IsSelected = false; });
                }
            }
            else if (btn.Name.CompareTo("画线节点自动吸附") == 0)
            {
                DrawlineWindow.GetInstance().isCixiState = !DrawlineWindow.GetInstance().isCixiState;
            }
            else if (btn.Name.CompareTo("清屏") == 0)
            {
                // Clear-screen asks for a yes/no confirmation in a modal WeldalioWindow before
                // deleting anything.
                var con = new Weldalio.Sdk.Controls.MessageBoxControl("是否删除当前页面所有画线？", message_box_button_type.yes_no);
                var win = new WeldalioWindow(false, false)
                {
                    Content = con,
                    Width = 310,
                    Height = 170,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                win.Focus();
                win.Loaded += this.ClearAllLineBtnWindowLoaded;
                var result = new bool();
                // ShowDialog's nullable result is read through .Value.
                result = win.ShowDialog().Value;
                if (result)
                {
                    win.Loaded -= this.ClearAllLineBtnWindowLoaded;
                    if (DrawlineWindow.GetInstance().currentFunc != null)
                    {
                        GraphicsBase graphic_cixi = null;
                        // Only the current chart is cleared, and only when its mask canvas is
                        // visible.
                        if (DrawlineWindow.GetInstance().currentFunc.Containers.GetElementMask().AsCanvas().IsVisible)
                        {
                            foreach (var street in DrawlineWindow.GetInstance().currentFunc.GraphicsList)
                            {
                                // Auto-snap (GraphicsCixi) graphics survive the clear: their
                                // visual is not removed and the object is added back after the
                                // list is emptied.
                                if (street is GraphicsCixi)
                                {
                                    graphic_cixi = street;
                                    continue;
                                }
                                DrawlineWindow.GetInstance().currentFunc.Containers.AdjustVisuals(street, Interface.VisualType.Chart_matrix, Interface.CurdType.Del);
                            }
                            DrawlineWindow.GetInstance().currentFunc.GraphicsList.Clear();
                            bool cixi_record = DrawlineWindow.GetInstance().isCixiState;
                            DrawlineWindow.GetInstance().isCixiState = cixi_record;

                            if (graphic_cixi != null)
                            {
                                DrawlineWindow.GetInstance().currentFunc.GraphicsList.Add(graphic_cixi);
                            }

                            // Persists the cleared list; the loop below reloads every other
                            // visible chart with the same candle flag and period as the current
                            // one, so they show the same cleared data.
                            DrawlineWindow.GetInstance().currentFunc.SaveClearAllData();//保存清屏后的数据

                            foreach (var chart_func in DrawlineWindow.GetInstance().drawLineChartFunctions)//重新加载K线周期同级的图表
                            {
                                if (chart_func != DrawlineWindow.GetInstance().currentFunc)
                                {
                                    if (chart_func.Containers.GetElementMask().AsCanvas().IsVisible && chart_func.isCandle() == DrawlineWindow.GetInstance().currentFunc.isCandle()
                                        && DrawlineWindow.GetInstance().currentFunc.GetPeriod() == chart_func.GetPeriod())
                                    {
                                        chart_func.LoadXmlDataDraw();
                                    }
                                }
                            }
                        }
                    }
                }
                // Clear-screen is a one-shot action, so its button is unchecked in every case.
                btn.ischeck = false;
            }
            else if (btn.Name.CompareTo("删除") == 0)
            {
                // Delete toggles the shared tool type between Delete and Pointer instead of
                // relying on the button's checked state.
                if (DrawlineWindow.GetInstance().toolType == ToolType.Delete)
                {
                    DrawlineWindow.GetInstance().toolType = ToolType.Pointer;
                }
                else
                {
                    DrawlineWindow.GetInstance().toolType = ToolType.Delete;
                }
            }
        }

        private void ClearAllLineBtnWindowLoaded(object sender, RoutedEventArgs e)
        {
            (sender as WeldalioWindow).SetTitleContent("提示信息");
            // Sets the confirmation window's title and hides its maximise and minimise buttons
            // once it is loaded.
            var win = sender as WeldalioWindow;
            win.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
            win.MaximizeButton.Visibility = Visibility.Collapsed;
            win.MinimizeButton.Visibility = Visibility.Collapsed;
        }
        //取消所有按钮持续勾选状态
        public void ResetBtnState()
        {
            // Same reset the tool handlers do, except that no button is spared; only the two mode
            // toggles in the tools group keep their state.
            foreach (ImageToolButton btn in btn_zizhu_list)
            {
                btn.ischeck = false;
            }
            foreach (ImageToolButton btn in btn_tool_bar_list)
            {
                if (btn.Name != "连续画线" && btn.Name != "画线节点自动吸附")
                {
                    btn.ischeck = false;
                }
            }
        }
        static Border GreateBorder(FrameworkElement control, Thickness thickness)
        {
            // Every section border uses the L2 border brush, and the caller picks which sides are
            // drawn.
            Border border = new Border { BorderThickness = thickness, Child = control};
            border.SetBorderBrushKey(BrushKeys.L2);
            return border;
        }

        //保存左上角按钮列表
        private void SaveToolbarInfo()
        {
            // Joins lines_name with a trailing comma after each key, for example
            // "chengya,circle,"; LoadLinePanelButton drops the empty entry that comma leaves.
            StringBuilder toolbarInfo = new StringBuilder();
            foreach (var str in lines_name)
            {
                toolbarInfo.Append(str);
                toolbarInfo.Append(',');
            }
            String UserAccount = NewProtocol.CurrentToken.Info.Account;
            String ini_filePath = AppDomain.CurrentDomain.BaseDirectory + "users\\" + UserAccount + "\\DrawLine_New\\config.ini";

            // Nothing is written unless the ini exists; CreateXmlFile creates it in the
            // constructor.
            if (System.IO.File.Exists(ini_filePath))
            {
                WinApi.WritePrivateProfileString("config", "ToolBarBtn2", toolbarInfo.ToString(), ini_filePath);
            }
        }
        private static void CreateXmlFile()
        {
            string UserAccount = NewProtocol.CurrentToken.Info.Account;
            string ini_filePath = AppDomain.CurrentDomain.BaseDirectory + "users\\" + UserAccount + "\\DrawLine_New\\config.ini";
            string folderPath = AppDomain.CurrentDomain.BaseDirectory + "users\\" + UserAccount + "\\DrawLine_New\\";

            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            if (!File.Exists(ini_filePath))
            {
                // File.Create returns an open stream, which is disposed at once so later ini reads
                // and writes can open the file.
                File.Create(ini_filePath).Dispose();
            }
        }

        private void Parent_window_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Collapses the category panel when the host window loses keyboard focus.
            if (isExpandLines)
            {
                ExpandDrawlintTools(null, null);
            }
        }
        public void EnabledIntelligent(bool IsEnabled)
        {
            // Applies to the intelligent-analysis buttons only; ImageToolButton was given their
            // "_dis.png" image for the disabled look.
            foreach(var btn in wencai_btn_list)
            {
                btn.IsEnabled = IsEnabled;
            }
        }
    }
}
