/*
 * Hosts an indicator-script editor: four expanders on the left list the user's indicator list,
 * built-in system indicators, user-written scripts and demo scripts, and opening one adds a tag
 * button with its own AvalonEdit editor, up to eight tags at once. An embedded candle chart group
 * runs the selected script through its CandleFormulaPack: Test copies the editor text into that
 * pack and restarts its data feed, while UpdateTestState and HandleErrorMessage show the outcome
 * in the collapsible result row and status text. The open tags are tracked by list_tagbutton,
 * list_editor and two dictionaries keyed by TagButton, plus CurSelectedButton and
 * CurSelectedEditor. OpenNewTag, CheckTagButton and OnCloseImageClick must keep all of these in
 * step. The expanders are built in the constructor, and the first Loaded event places them in the
 * left panel and creates the chart group, so chart-dependent calls only work after that first
 * load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System.IO;
using System.Windows.Threading;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Markup;
using System.Text;
using System.Xml;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using ICSharpCode.AvalonEdit;
using System.Reflection;
using System.Windows.Controls.Primitives;
using Weldalio.UI.Controls;

namespace Module.Charting
{
    public partial class FuncEditor : UserControl
    {
        /// <summary>
        /// Created in the first Loaded handler, so it is null before then. GetFormulaPack and
        /// GetCandlePack search its chart_grid, and both return null while it is unset.
        /// </summary>
        private Widget CandleChartGroup;
        /// <summary>
        /// Passed to every WeldalioExpander this control builds, and to ReStoreDefaultIndicators
        /// when the user list is reset.
        /// </summary>
        public string _page_name = "";

        private WeldalioExpander zhutu_expander;
        private WeldalioExpander melvinex_expander;
        private WeldalioExpander system_expander;
        private WeldalioExpander diy_expander;
        private WeldalioExpander test_expander;
        /// <summary>
        /// Shared editor shown for system_BaseIndx tags instead of a per-tag script editor. It is
        /// disabled, and one instance can be mapped from several tags in dic_btn_to_editor, so
        /// closing a tag never removes it from grid.
        /// </summary>
        public TextEditor TipEditor = new TextEditor();
        /// <summary>
        /// Overlay that sits above the editors and holds the CanNotSee icon and its caption. Hit
        /// testing is off, so it shades an editor without taking its mouse input.
        /// </summary>
        private Canvas can = new Canvas();
        /// <summary>
        /// Panel of help images, shown when no tag is open and hidden as soon as OpenNewTag runs.
        /// </summary>
        private Canvas tip_canvas = new Canvas();
        WeldalioIcon CanNotSee = new WeldalioIcon("DrawingGroup.CanNotSee") { Width = 220, Height = 220, Foreground = new SolidColorBrush(Color.FromRgb(150, 144, 130)) };
        private TextBlock tb_cannotsee = new TextBlock() { Text = "抱歉，您暂无权查看" };
        Grid grid = new Grid();
        Dictionary<string, WeldalioExpanderItem> dic_packname_expanderitem = new Dictionary<string, WeldalioExpanderItem>();
        /// <summary>
        /// One-shot timer, one second, started in the first Loaded. It reselects the first item of
        /// the user list after layout has settled, then stops itself.
        /// </summary>
        DispatcherTimer tip_delay_timer = new DispatcherTimer();
        /// <summary>
        /// Holds the last DataTable passed to UpdateTestState. The same instance becomes the
        /// content of the result window each time that window opens.
        /// </summary>
        DataGrid gridbox = new DataGrid();

        UserControl br_tip1 = new UserControl();
        UserControl br_tip2 = new UserControl();
        UserControl br_tip3 = new UserControl();
        UserControl br_tip4 = new UserControl();
        /// <summary>
        /// The outer chart group that owns this editor. Update, Apply and the restore-default
        /// action send indicator additions, removals and resets to it.
        /// </summary>
        chart_group_Widget parent_widget;

        public List<string> IndicatorKeys = new List<string>();
        public List<string> RemoveIndicatorKeys = new List<string>();
        /// <summary>
        /// Tracks whether the result row (row0) is open at 200 pixels or closed at 0. The closepad
        /// toggle, CloseClosePad and UpdateTestState each set it together with row0.Height.
        /// </summary>
        bool is_row0_open;
        /// <summary>
        /// Set true by the Test and Apply buttons. It is public and is only ever set true, never
        /// reset, in this class.
        /// </summary>
        public bool is_btn_click;
        /// <summary>
        /// Open tags in the order they were created; this is not the panel order, since drag and
        /// drop reorders only panel_tag. btnAdd and OpenNewTag cap it at eight, and
        /// OnCloseImageClick uses positions in it to pick which tag to select next.
        /// </summary>
        List<TagButton> list_tagbutton = new List<TagButton>();
        /// <summary>
        /// Every editor that a collapse loop should hide, including TipEditor. Each new script
        /// editor is appended here, and a closing tag removes its editor.
        /// </summary>
        List<TextEditor> list_editor = new List<TextEditor>();
        /// <summary>
        /// Maps each open tag to the editor it shows. For system_BaseIndx tags the value is
        /// TipEditor.
        /// </summary>
        Dictionary<TagButton, TextEditor> dic_btn_to_editor = new Dictionary<TagButton, TextEditor>();
        /// <summary>
        /// The tag whose editor is visible. Save, Apply, Ctrl+S and TestPack all act on it.
        /// </summary>
        public TagButton CurSelectedButton;
        /// <summary>
        /// Editor of CurSelectedButton. SetEditorCanOrNotSee marks it read-only for demo items, so
        /// it must be assigned before that call.
        /// </summary>
        TextEditor CurSelectedEditor;
        /// <summary>
        /// Non-null only while a tag drag is in progress, so QueryContinueDrag can redraw the
        /// adorner.
        /// </summary>
        private AdornerLayer mAdornerLayer;
        public WeldalioExpanderItem LastSeletionItem;
        /// <summary>
        /// Maps each open tag to the list item it was opened from. Its _type decides which buttons
        /// are enabled and how saving behaves.
        /// </summary>
        Dictionary<TagButton, WeldalioExpanderItem> dic_btn_to_expanderitem = new Dictionary<TagButton, WeldalioExpanderItem>();
        /// <summary>
        /// Closes the tip popup two seconds after show_error_tip last ran.
        /// </summary>
        DispatcherTimer m_tip_timer = new DispatcherTimer();

        /// <summary>
        /// Windows shell call used only to open the help document when the third help image is
        /// clicked; showcommand 5 shows the opened window normally.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("shell32.dll", EntryPoint = "ShellExecute")]
        static extern IntPtr ShellExecute(IntPtr hwnd, string IpOperation, string IpFile, string IpParameters, string IpDirectory, int showcommand);
        /// <summary>
        /// Created lazily on the first show_error_tip call and reused for every later tip.
        /// </summary>
        Popup m_tip_popup;
        Label tip_label;

        /// <summary>
        /// Starter script placed into the editor of a script newly added through btnAdd. Almost all
        /// of its lines are commented out, so the file it produces runs as an empty loop until the
        /// user edits it.
        /// </summary>
        public static string str_tip = "#新手用户可以直接在基础样例模板空白处填写代码, 老用户请Ctrl+A删除模板\r\n\r\n#变量初始化区域\r\n#收盘价列表=[]\r\n#昨收价列表=[]\r\n#涨幅列表=[]\r\n\r\n\r\n#取数据区域\r\nfor i in range(0, total):\r\n    pass  #请忽略这行代码, 它并不影响你写的其他代码\r\n    #收盘价=get(\"收盘价\", i)\r\n    #昨收价=get(\"昨收价\", i)\r\n\r\n\r\n    #收盘价列表.append(收盘价)\r\n    #昨收价列表.append(昨收价)\r\n\r\n\r\n\r\n#计算数据区域\r\nfor i in range(0, total):\r\n    pass  #请忽略这行代码, 它并不影响你写的其他代码\r\n    #涨幅=(收盘价列表[i]-昨收价列表[i])/昨收价列表[i]\r\n\r\n\r\n    #save(\"涨幅\", 涨幅, i)\r\n\r\n\r\n\r\n#画线区域\r\n#draw.curve(\"涨幅\")\r\n#set.coordinate_axis(\"涨幅\", \"%\")\r\n\r\n";

        /// <summary>
        /// Builds the editor chrome and the four expanders, and wires every button. The Loaded
        /// handler then uses those expanders, so they must exist before the first load. The parent
        /// is stored first because ReloadItems and SetItems hand it to each expander.
        /// </summary>
        public FuncEditor(string page_name, List<PackInfo> list_zhutu_name, List<PackInfo> list_melvinex_name, chart_group_Widget parent)
        {
            parent_widget = parent;
            _page_name = page_name;
            InitializeComponent();
            // The one-pixel border wraps grid, which stacks TipEditor, the per-tag editors, the
            // overlay and the help canvas in the same cell.
            Border x_border = new Border() { BorderThickness = new Thickness(1) };
            x_border.SetResourceReference(Control.BorderBrushProperty, "BaseBrush.029");
            x_border.Child = grid;

            // TipEditor is added to list_editor as well as grid, so the collapse-all loops in
            // OpenNewTag and CheckTagButton also hide it.
            grid.Children.Add(TipEditor);
            TipEditor.IsEnabled = false;
            TipEditor.Visibility = System.Windows.Visibility.Collapsed;
            list_editor.Add(TipEditor);

            can.Children.Add(CanNotSee);
            can.Children.Add(tb_cannotsee);
            // TipEditor gets z-index 9900 and the overlay 9901, while editors added later keep the
            // default 0. This keeps the placeholder above any real editor and the overlay above
            // everything.
            Panel.SetZIndex(TipEditor, 9900);
            Panel.SetZIndex(can, 9901);  
            CanNotSee.Visibility = System.Windows.Visibility.Collapsed;
            tb_cannotsee.Visibility = System.Windows.Visibility.Collapsed;
            can.IsHitTestVisible = false;
            // Semi-transparent white (alpha 0x82) for the initial state. SetEditorCanOrNotSee
            // replaces this brush each time a tag is shown.
            can.Background = new SolidColorBrush(Color.FromArgb(0x82, 0xff, 0xff, 0xff));
            tb_cannotsee.Foreground = new SolidColorBrush(Color.FromRgb(150, 144, 130));

            grid.Children.Add(can);
            Editor.Child = x_border;       
            this.SetResourceReference(Control.BackgroundProperty, "BaseBrush.009");
            // Captured by the Loaded closure. Loaded can fire again when the control re-enters the
            // visual tree, and later firings only reselect the first user-list item.
            bool is_first = true;
            this.Loaded += delegate(object loaded_sender, RoutedEventArgs loaded_e)
            {
                if (!is_first)
                {
                    // ignore_selection is raised around the programmatic SelectedIndex change, so
                    // OnItemSelChange skips ClearSeletionState for this selection. The same
                    // four-step pattern recurs after load, in the timer and after a tag closes.
                    if (melvinex_expander.DataPanel.Items.Count > 0)
                    {
                        melvinex_expander.ignore_selection = true;
                        (melvinex_expander.DataPanel as UIElement).Focus();
                        (melvinex_expander.DataPanel as Selector).SelectedIndex = 0;
                        melvinex_expander.ignore_selection = false;
                    }
                    return;
                }
                is_first = false;
                // The left panel is filled top to bottom with a caption, the user list, a second
                // caption, then the system, demo and user-written expanders. Each expander has its
                // handlers attached before it is shown.
                TextBlock tb;
                tb = new TextBlock()
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(10, 4, 0, 6)
                };
                tb.SetResourceReference(Control.ForegroundProperty, "BaseBrush.013");
                tb.Text = "我的指标列表";
                LeftPanel.Children.Add(tb);
                AddHandlerToExpander(melvinex_expander);
                LeftPanel.Children.Add(melvinex_expander);

                Border bor = new Border();
                tb = new TextBlock()
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(10, 4, 0, 7)
                };
                tb.Text = "指标库";
                tb.SetResourceReference(Control.ForegroundProperty, "BaseBrush.013");
                bor.Child = tb;
                LeftPanel.Children.Add(bor);

                AddHandlerToExpander(system_expander);
                LeftPanel.Children.Add(system_expander);

                // Each library expander receives the same list_melvinex_name that the user list
                // was built from.
                system_expander.SetShowIndex(list_melvinex_name);

                AddHandlerToExpander(test_expander);
                LeftPanel.Children.Add(test_expander);
                test_expander.SetShowIndex(list_melvinex_name);

                AddHandlerToExpander(diy_expander);
                LeftPanel.Children.Add(diy_expander);
                diy_expander.SetShowIndex(list_melvinex_name);

                if (melvinex_expander.DataPanel.Items.Count > 0)
                {
                    melvinex_expander.ignore_selection = true;
                    (melvinex_expander.DataPanel as UIElement).Focus();
                    (melvinex_expander.DataPanel as Selector).SelectedIndex = 0;
                    melvinex_expander.ignore_selection = false;
                }
                // Adds a new user-written script. The first free name of the form "test" plus a
                // number is taken, checked by IsNameRepeat against the user-written and system
                // lists. For example, if test1 and test2 exist, the loop tries 1, then 2, and
                // settles on test3.
                btnAdd.Click += delegate(object sender, RoutedEventArgs e)
                {
                    // Same eight-tag cap as OpenNewTag. Checking it before the name and file are
                    // created stops an extra script being made when no tag could show it.
                    if (list_tagbutton.Count >= 8)
                    {
                        this.show_error_tip("已达最大标签数量\r\n可关闭部分标签后重试", false);
                        return;
                    }
                    int index = 1;
                    string caption = "test" + index;
                    while (true)
                    {
                        if (IsNameRepeat(caption) == false)
                        {
                            break;
                        }
                        index++;
                        caption = "test" + index;
                    }
                    // The item is appended to the user-written expander, and both lists scroll to
                    // the end so the new entry is visible.
                    WeldalioExpanderItem expanditem = diy_expander.add(caption, caption, WeldalioExpanderItemType.system_Diy);
                    diy_expander.viewer.ScrollToEnd();
                    system_expander.viewer.ScrollToEnd();

                    // An empty file is created right away so the script exists on disk. Creation
                    // errors are swallowed. The file stays empty until a save writes the starter
                    // text or the user's edits.
                    string new_path = Helpers.GetFormulaPythonPath(caption, true, false, new Period(0, ""));
                    if (!string.IsNullOrEmpty(new_path))
                    {
                        try
                        {
                            FileStream client = File.Create(new_path);
                            client.Dispose();
                        }
                        catch(Exception)
                        {

                        }
                    }
                    // is_new_add puts str_tip in the editor and marks the tag unsaved, so closing
                    // it without saving prompts the user.
                    OpenNewTag(caption, caption, expanditem, true);                

                    loaded_e.Handled = true;
                };

                // The embedded chart is a candle chart group with candle, moving-average and
                // function packs. Its tags, deputy bar, info bar and double-click actions are
                // turned off, and it is fixed to one security. Its function pack is switched into
                // test mode right after creation.
                CandleChartGroup = ModuleHost.GetViewableModule(InternalKeys.ChartGroup).CreateWidget();
                CandleChartGroup.CastGroup = WidgetGroups.InLayout;
                (CandleChartGroup as IChartGroupConfigurable).chart_style_type = ChartGroupType.CandleChart;
                (CandleChartGroup as IChartFamilySettable).family = chart_family.candle;
                (CandleChartGroup as i_indictorKeys_settable).indicatorKeys = new HashSet<string>(
                  new string[] { indictorskeys.CandlePack, indictorskeys.CandleMaPack, indictorskeys.CandleFunctionPack });
                (CandleChartGroup as IChartGroupConfigurable).is_can_be_foucs = true;
                (CandleChartGroup as IChartGroupConfigurable).show_tag = false;
                (CandleChartGroup as IChartGroupConfigurable).is_candle_db_click = false;
                (CandleChartGroup as IChartGroupConfigurable).menu_is_show_info_mine_bar = false;
                (CandleChartGroup as IChartGroupConfigurable).is_show_deputy_bar = false;
                (CandleChartGroup as IChartGroupConfigurable).is_quotation_chart_group = false;
                (CandleChartGroup as IChartGroupConfigurable).menu_is_show_cross_line = true;
                (CandleChartGroup as ISecuritySettable).security = new Security("USZA", "300033");
                (CandleChartGroup as Control).BorderThickness = new Thickness(1);
                CandleChartGroup.SetResourceReference(Control.BorderBrushProperty, "BaseBrush.029");
                this.GetFormulaPack().is_test_mode = true;

                // The chart docks at the top of grid_header, above the editor area.
                grid_header.Children.Add(CandleChartGroup);
                DockPanel.SetDock(CandleChartGroup, Dock.Top);

                // The timer gives the freshly filled expanders a second before the first user-list
                // item is selected.
                tip_delay_timer.Interval = new TimeSpan(0, 0, 1);
                tip_delay_timer.Tick += delegate(object sender_, EventArgs e_)
                {
                    tip_delay_timer.Stop();
                    if (melvinex_expander.DataPanel.Items.Count > 0)
                    {
                        melvinex_expander.ignore_selection = true;
                        (melvinex_expander.DataPanel as UIElement).Focus();
                        (melvinex_expander.DataPanel as Selector).SelectedIndex = 0;
                        melvinex_expander.ignore_selection = false;
                    }
                };
                tip_delay_timer.Start();

                // m_tip_timer is one-shot: each tick hides the popup and stops the timer until
                // show_error_tip restarts it.
                m_tip_timer.Tick += delegate(object mouse_sender, EventArgs mouse_e)
                {
                    m_tip_popup.IsOpen = false;
                    m_tip_timer.Stop();
                };
                // Drag handlers go on panel_tag only during the first load, so they are never
                // attached twice.
                InitTagDrop();
            };
            //加载指标列表
            system_expander = ReloadItems("系统指标", false, WeldalioExpanderType.system_BaseIndx, parent_widget);
            melvinex_expander = SetItems("副图指标", list_melvinex_name, parent_widget);

            // candleindicator is the default user list applied by the restore action below. The
            // Level-2 variant has 25 keys and the other has 23: the fund-bargain-hunting and
            // capital-warehouse packs appear only for Level-2, and the order differs slightly.
            bool isLowVip = NewProtocol.CurrentToken.Passport.IsLevel2;
            List<string> candleindicator = null;
            if (isLowVip)
            {
                candleindicator = new List<string>() {
                indictorskeys.candle_volume_pack,
                indictorskeys.candle_amount_pack,
                indictorskeys.CandleMaPack,
                indictorskeys.CandleMacdPack,
                indictorskeys.CandleKdjPack,
                indictorskeys.CandleBollPack,
                indictorskeys.Candle9ZhuanPack,
                indictorskeys.CandleBbiPack,                  
                indictorskeys.CandleDkxPack,                  
                indictorskeys.CandleFundBarginHuntingPack,
                indictorskeys.CandleCapitalWarehousePack,
                indictorskeys.CandleLgtMoneyPack,
                indictorskeys.CandleLgtPositionPack,
                indictorskeys.CandleRZRQPack,      
                indictorskeys.CandleMainPack,
                indictorskeys.CandleRsiPack,
                indictorskeys.CandleBiasPack,
                indictorskeys.CandleExpmaPack,
                indictorskeys.CandleWrPack,
                indictorskeys.CandleAsiPack,
                indictorskeys.CandleVrPack,
                indictorskeys.CandleCciPack,       
                indictorskeys.CandleEnePack,
                indictorskeys.CandleDmiPack,
                indictorskeys.CandleOBV_Pack,
                };
            }
            else
            {
                candleindicator = new List<string>() {
                indictorskeys.candle_volume_pack,
                indictorskeys.candle_amount_pack,
                indictorskeys.CandleMaPack,
                indictorskeys.CandleMacdPack,
                indictorskeys.CandleKdjPack,
                indictorskeys.CandleBollPack,
                indictorskeys.Candle9ZhuanPack,
                indictorskeys.CandleBbiPack,                  
                indictorskeys.CandleDkxPack,                    
                indictorskeys.CandleMainPack,
                indictorskeys.CandleLgtMoneyPack,
                indictorskeys.CandleLgtPositionPack,
                indictorskeys.CandleRZRQPack,    
                indictorskeys.CandleRsiPack,
                indictorskeys.CandleBiasPack,
                indictorskeys.CandleExpmaPack,
                indictorskeys.CandleWrPack,
                indictorskeys.CandleAsiPack,
                indictorskeys.CandleVrPack,
                indictorskeys.CandleCciPack,       
                indictorskeys.CandleEnePack,
                indictorskeys.CandleDmiPack,
                indictorskeys.CandleOBV_Pack,
                };
            }

            // Restore default, after confirmation. Keys that map to a main-chart pack in
            // DicKeyToMainPackName are left out of the list rebuilt here, but the full
            // candleindicator list still goes to the parent. The user list is then re-initialised
            // from the filtered list, and the three library expanders receive it too.
            if (melvinex_expander.RecoverImgLable != null)
            {
                melvinex_expander.RecoverImgLable.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(delegate(object s1, MouseButtonEventArgs e1)
                {
                    if (MakeNotifyBox("确定要恢复默认状态吗？\r\n恢复默认的指标列表后，自定义添加的指标需要重新手动添加。",
                        "Common.DialogOK", "Common.DialogCancel").ShowDialog().Value)
                    {
                        List<PackInfo> list_remvoe_packInfo = new List<PackInfo>();
                        foreach (string key in candleindicator)
                        {
                            string str_main_pack_name = "";
                            if (!system_variable_instance.instance.DicKeyToMainPackName.TryGetValue(key, out str_main_pack_name))
                            {
                                list_remvoe_packInfo.Add(new PackInfo(key, WeldalioExpanderItemType.system_BaseIndx));
                            }
                        }
                        parent_widget.ReStoreDefaultIndicators(candleindicator,page_name);
                        melvinex_expander.InitDataItems(list_remvoe_packInfo, true);
                        system_expander.SetShowIndex(list_remvoe_packInfo);
                        diy_expander.SetShowIndex(list_remvoe_packInfo);
                        test_expander.SetShowIndex(list_remvoe_packInfo);  
                    }
                    // The press is marked handled whether or not the user confirmed, so it goes no
                    // further.
                    e1.Handled = true;
                });
            }
            // Order matters here. The user-written expander is built before the demo one, because
            // loading demo files calls IsNameRepeat, which reads diy_expander and system_expander.
            // A demo file whose name matches one in either list is skipped.
            diy_expander = ReloadItems("自编指标", true, WeldalioExpanderType.system_Diy, parent_widget);

            test_expander = ReloadItems("演示指标(测试)", true, WeldalioExpanderType.system_Test, parent_widget);

            
            // The four expanders share the height left after 80 pixels are reserved for the two
            // captions. For example, a height of 680 gives each a MaxHeight of (680 - 80) / 4 =
            // 150.
            this.SizeChanged += new SizeChangedEventHandler(delegate(object s1, SizeChangedEventArgs e1)
            {
                double space = e1.NewSize.Height - 40 - 40;
                int count = 4;
                system_expander.MaxHeight = space / count;
                diy_expander.MaxHeight = space / count;
                melvinex_expander.MaxHeight = space / count;
                test_expander.MaxHeight = space / count;
            });

            // The result row starts closed. Its toggle and result button stay hidden until a test
            // succeeds.
            closepad.Visibility = Visibility.Collapsed;
            btn_result.Visibility = Visibility.Collapsed;
            grid_spliter.Visibility = Visibility.Collapsed;
            row0.Height = new GridLength(0);
            is_row0_open = false;
            // Toggles the result row. When open it closes through CloseClosePad; when closed it
            // expands row0 to 200 pixels and shows the splitter.
            closepad.Click += new RoutedEventHandler(delegate(object sender, RoutedEventArgs e)
            {
                if (is_row0_open)
                {
                    CloseClosePad();
                    return;
                }
                closepad.Visibility = Visibility.Visible;
                grid_spliter.Visibility = Visibility.Visible;
                row1.Height = new GridLength(1);
                closepad.Content = "关闭测试";
                row0.Height = new GridLength(200);
                is_row0_open = true;
            });

            // The result window is held in the closure so the second click can close it. The
            // button caption doubles as the open or closed state.
            WeldalioWindow test_window = null;
            btn_result.Click += new RoutedEventHandler(delegate(object sender, RoutedEventArgs e)
            {
                if (btn_result.Content.ToString() == "查看计算结果")
                {
                    btn_result.Content = "关闭计算结果";
                    // gridbox is moved into a new window on each open. The Unloaded handler clears
                    // Content so gridbox is free to become the content of the next window.
                    test_window = new WeldalioWindow(true, true);
                    test_window.Content = gridbox;
                    test_window.Owner = WeldalioWindow.GetParentWindow(this);
                    test_window.Width = 510;
                    test_window.Height = 720;
                    test_window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    test_window.Focus();
                    test_window.ResizeMode = ResizeMode.CanResize;
                    test_window.Loaded += delegate(object sender4, RoutedEventArgs e4)
                    {
                        test_window.SetTitleContent("计算结果");
                        test_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                        test_window.MaximizeButton.Visibility = Visibility.Collapsed;
                        test_window.MinimizeButton.Visibility = Visibility.Collapsed;
                        test_window.CaptionBar.logo_image_box.Visibility = Visibility.Collapsed;
                        // Double-clicks on the caption bar are swallowed, so they do nothing.
                        test_window.CaptionBar.PreviewMouseDoubleClick += delegate(object sender2, MouseButtonEventArgs e2)
                        {
                            e2.Handled = true;
                        };
                    };

                    // Closing the window by any route resets the button caption, which keeps
                    // caption and window state in step.
                    test_window.Unloaded += delegate(object sender3, RoutedEventArgs e3)
                    {
                        test_window.Content = null;
                        btn_result.Content = "查看计算结果";
                    };
                    test_window.ShowInTaskbar = false;
                    test_window.Show();
                }
                else
                {
                    btn_result.Content = "查看计算结果";
                    if (test_window != null)
                    {
                        test_window.Close();
                    }
                }

            });

            // Runs the selected editor's text. The formula pack is told to reload Python
            // (is_loaded_python false), is pointed at this editor and has is_run_finish cleared;
            // then the candle pack's feed restarts. Only exceptions thrown during this setup reach
            // HandleErrorMessage.
            btnTest.Click += new RoutedEventHandler(delegate(object sender, RoutedEventArgs e)
            {
                is_btn_click = true;

                try
                {
                    CandlePack candle_pack = this.GetCandlePack();
                    CandleFormulaPack x_pack = this.GetFormulaPack();
                    if (candle_pack != null && x_pack != null && CurSelectedEditor != null)
                    {
                        x_pack.is_loaded_python = false;
                        x_pack.CurFuncEditor = this;
                        x_pack.EditorPythonCode = CurSelectedEditor.Text;
                        x_pack.is_run_finish = false;
                        candle_pack.RestartDataFeed();
                    }
                }
                catch (Exception ex)
                {
                    this.HandleErrorMessage(ex.Message);
                }
            });
            // Apply saves silently first, then recompiles the script with
            // UpdateSeriseFromMainSeries. If the item is not yet in the user list (IsMinsImge
            // false), a synthetic left-press on its ImgLab is raised to add it. A compile failure
            // shows a dialog and returns before the success message and the parent update.
            btnApply.Click += new RoutedEventHandler(delegate(object sender, RoutedEventArgs e)
                {
                    is_btn_click = true;

                    WeldalioExpanderItem expanditem = null;
                    // If CurSelectedButton has no mapped item, for example when no tag is open,
                    // nothing happens.
                    if (!dic_btn_to_expanderitem.TryGetValue(CurSelectedButton, out expanditem)) return;
                    if (expanditem != null)
                    {
                        string new_caption = expanditem._show_name;
                        // The empty message makes this first save silent. For items that are not
                        // user-written, SaveIndicator only clears the unsaved flag.
                        this.SaveIndicator(CurSelectedButton, "", false);

                        // The path is built for a user-written script even when a demo tag is
                        // applied. An empty path stops Apply before the compile.
                        string new_path = Helpers.GetFormulaPythonPath(new_caption, true, false, new Period(0, ""));
                        if (string.IsNullOrEmpty(new_path))
                            return;

                        CandleFormulaPack x_pack = this.GetFormulaPack();
                        if (x_pack != null && CurSelectedEditor != null)
                        {
                            x_pack.EditorPythonCode = CurSelectedEditor.Text;
                            try
                            {
                                x_pack.UpdateSeriseFromMainSeries(false, true);

                                TextState.Text = "测试成功";
                                TextState.ToolTip = null;
                                if (expanditem.IsMinsImge == false)
                                {
                                    MouseButtonEventArgs click_e =
                                        new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left) { RoutedEvent = UIElement.PreviewMouseLeftButtonDownEvent };
                                    expanditem.ImgLab.RaiseEvent(click_e);
                                }
                            }
                            catch (Exception ex)
                            {
                                this.HandleErrorMessage(ex.Message);
                                this.BanTip("应用失败。\r\n公式编译错误。", WeldalioWindow.GetParentWindow(this));
                                return;
                            }
                        }
                        // Second save shows the combined saved-and-added message. The parent then
                        // refreshes its list of sub-chart indicators.
                        this.SaveIndicator(CurSelectedButton, "保存并应用成功。\r\n已将该指标添加至我的指标列表。", false);

                        //更新副图指标
                        parent_widget.UpdateMelvinexIndex();
                    }
                });

            // Saves only when a tag is selected. For user-written items, success shows the tip
            // popup centred over the editor.
            btnSave.Click += new RoutedEventHandler(delegate(object sender, RoutedEventArgs e)
            {
                if (CurSelectedButton == null)
                    return;
                this.SaveIndicator(CurSelectedButton, "保存成功");
            });

            // Ctrl+S is handled at preview time so it reaches this control before the focused
            // editor. Either Ctrl key together with S saves the current tag.
            this.PreviewKeyDown += delegate(object sender, KeyEventArgs e)
            {
                if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) || e.KeyboardDevice.IsKeyDown(Key.RightCtrl))
                {
                    if (e.KeyboardDevice.IsKeyDown(Key.S))
                    {
                        if (CurSelectedButton == null)
                            return;
                        this.SaveIndicator(CurSelectedButton, "保存成功", true);
                        e.Handled = true;
                    }
                }
            };
            //帮助文档图片
            try
            {
                BitmapImage tip1_image = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory
                  + "res/FuncEditor/Tip1.png"));
                Image img1 = new Image() { Source = tip1_image };
                br_tip1.Content = img1;
                br_tip1.Background = new SolidColorBrush(Color.FromRgb(247, 244, 237));
                tip_canvas.Children.Add(br_tip1);

                BitmapImage tip2_image = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory
                  + "res/FuncEditor/Tip2.png"));
                Image img2 = new Image() { Source = tip2_image };
                br_tip2.Content = img2;
                br_tip2.Background = new SolidColorBrush(Color.FromRgb(247, 244, 237));
                tip_canvas.Children.Add(br_tip2);

                BitmapImage tip3_image = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory
                  + "res/FuncEditor/Tip3.png"));
                Image img3 = new Image() { Source = tip3_image };
                br_tip3.Content = img3;
                br_tip3.Background = new SolidColorBrush(Color.FromRgb(247, 244, 237));
                tip_canvas.Children.Add(br_tip3);
                // Clicking the third help image opens the formula help document through
                // ShellExecute "open". Entering and leaving the image switch the control's cursor
                // to a hand and back.
                br_tip3.MouseLeftButtonDown += delegate(object sender, MouseButtonEventArgs e)
                {
                    // 打开公式说明文档 
                    ShellExecute(IntPtr.Zero, "open", "http://quant.10jqka.com.cn/platform/html/help-api-yuan.html?t=-10#843/0", null, null, 5);               
                };
                br_tip3.MouseEnter += delegate(object sender, System.Windows.Input.MouseEventArgs e)
                {
                    this.Cursor = Cursors.Hand;
                };

                br_tip3.MouseLeave += delegate(object sender, System.Windows.Input.MouseEventArgs e)
                {
                    this.Cursor = Cursors.Arrow;
                };

                BitmapImage tip4_image = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory
                  + "res/FuncEditor/Tip4.png"));
                Image img4 = new Image() { Source = tip4_image };
                br_tip4.Content = img4;
                br_tip4.Background = new SolidColorBrush(Color.FromRgb(247, 244, 237));
                tip_canvas.Children.Add(br_tip4);
                grid.Children.Add(tip_canvas);
                tip_canvas.Background = new SolidColorBrush(Color.FromRgb(247, 244, 237));
                // The four images are pinned at x 85 and y 127, 170, 235 and 300, and they are
                // re-placed on every resize of the help canvas.
                tip_canvas.SizeChanged += new SizeChangedEventHandler(delegate(object sender, SizeChangedEventArgs e)
                {
                    try
                    {
                        Canvas.SetLeft(br_tip1, 85);
                        Canvas.SetTop(br_tip1, 127);

                        Canvas.SetLeft(br_tip2, 85);
                        Canvas.SetTop(br_tip2, 170);

                        Canvas.SetLeft(br_tip3, 85);
                        Canvas.SetTop(br_tip3, 235);

                        Canvas.SetLeft(br_tip4, 85);
                        Canvas.SetTop(br_tip4, 300);
                    }
                    catch (Exception)
                    {
                    }

                });

                // The overlay is hidden, not collapsed, until a tag calls SetEditorCanOrNotSee.
                can.Visibility = Visibility.Hidden;
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Shows a test run's outcome. The table is always bound to gridbox, and a timeout is
        /// reported when the pack has not set is_run_finish while the editor holds text. Otherwise
        /// the result row opens and the result button appears. is_run_finish is cleared at the end
        /// so the next run starts unfinished. CurSelectedEditor must be set when this is called.
        /// </summary>
        public void UpdateTestState(System.Data.DataTable data_table)
        {
            CandleFormulaPack pack = this.GetFormulaPack();
            gridbox.ItemsSource = data_table.DefaultView;            

            //判断变量是否设置成功
            if (!pack.is_run_finish && !string.IsNullOrEmpty(CurSelectedEditor.Text))
            {
                TextState.Text = "指标运行超时！";
                TextState.ToolTip = null;
                return;
            }
            TextState.Text = "测试成功";
            TextState.ToolTip = null;
            closepad.Visibility = Visibility.Visible;
            btn_result.Visibility = Visibility.Visible;
            closepad.Content = "关闭测试";
            if (!is_row0_open)
            {
                row0.Height = new GridLength(200);
                is_row0_open = true;
            }
            row1.Height = new GridLength(1);
            grid_spliter.Visibility = Visibility.Visible;
            pack.is_run_finish = false;
        }

        /// <summary>
        /// Only system_Diy items are written to disk, and their IsUnSave is cleared only after a
        /// successful write. For other types it is always cleared, so test and system tags stop
        /// prompting even though nothing is written. An empty str_show_text saves silently.
        /// </summary>
        private void SaveIndicator(TagButton tagButton, string str_show_text, bool IsShowPopup = false)
        {
            if (tagButton == null)
                return;
            WeldalioExpanderItem expanditem = null;
            TextEditor editor = null;
            // Both mappings are required; a tag missing from either dictionary is ignored without
            // a message.
            if (!dic_btn_to_expanderitem.TryGetValue(tagButton, out expanditem)) return; 
            if (!dic_btn_to_editor.TryGetValue(tagButton, out editor)) return;
            
            if (tagButton.IsUnSave == true && expanditem._type != WeldalioExpanderItemType.system_Diy)
            {
                tagButton.IsUnSave = false;
            }
            if (expanditem._type == WeldalioExpanderItemType.system_Diy)
            {
                string new_caption = expanditem._show_name;
                string new_path = Helpers.GetFormulaPythonPath(new_caption, true, false, new Period(0, ""));
                if (string.IsNullOrEmpty(new_path))
                    return;
                try
                {
                    // FileMode.Create truncates the existing script, and the text is written as
                    // UTF-8 with a byte-order mark. IsUnSave is cleared only after the write
                    // completes, so a failed save shows the dialog and keeps the tag marked
                    // unsaved.
                    using (var stream = new FileStream(new_path, FileMode.Create))
                    {
                        using (StreamWriter write = new StreamWriter(stream, System.Text.Encoding.UTF8))
                        {
                            write.Write(editor.Text);
                            write.Close();
                            write.Dispose();
                        }
                    }
                    tagButton.IsUnSave = false;
                    if (!string.IsNullOrEmpty(str_show_text))
                    {
                        this.show_error_tip(str_show_text, true);
                    }
                }
                catch (Exception)
                {
                    this.BanTip("保存失败！", WeldalioWindow.GetParentWindow(this));
                }
            }
        }

        /// <summary>
        /// Walks every open tag before the editor goes away. Choosing save writes the tag, and
        /// choosing not to save moves on. If the dialog was closed with its close button, judged by
        /// the mouse being over that button when ShowDialog returns, the result is false so the
        /// caller can cancel. Returns true once every unsaved tag is dealt with or none exist.
        /// </summary>
        public bool CheckHasUnSave()
        {
            foreach (TagButton tag in list_tagbutton)
            {
                if (tag.IsUnSave == true)
                {
                    WeldalioWindow notify = MakeNotifyBox(
                        "是否要保存对指标\"" + tag.text + "\"的修改？\r\n如果不保存，更改的内容将丢失",
                        "Common.DialogSave", "Common.DialogNotSave");
                    if (notify.ShowDialog().Value)
                    {
                        this.SaveIndicator(tag, "保存成功");
                    }
                    else if (notify.CloseButton.IsMouseOver == true)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The same five handlers are attached to each of the four expanders, so selection,
        /// double-click, update, delete and test requests from any list reach one place here.
        /// </summary>
        private void AddHandlerToExpander(WeldalioExpander expand)
        {
            expand.SelChangeHandler += new System.Windows.RoutedEventHandler(this.OnItemSelChange);
            expand.DoubleClickHandler += new System.Windows.RoutedEventHandler(this.OnItemDoubleClick);
            expand.UpdateHandler += new System.Windows.RoutedEventHandler(this.Update);
            expand.DeleteHandler += new System.Windows.RoutedEventHandler(this.OnItemDelete);
            expand.TestPackHandler += new System.Windows.RoutedEventHandler(this.TestPack);
        }

        /// <summary>
        /// sender's ToString() is taken as the pack name to run. The pack's state is reset the same
        /// way as btnTest before the feed restarts. Exceptions are shown through HandleErrorMessage
        /// and rethrown to the expander that raised the request. When the current editor supplied
        /// the code, it is saved after the run starts.
        /// </summary>
        public void TestPack(object sender, System.Windows.RoutedEventArgs e)
        {
            bool is_need_save = false;


            try
            {
                string str_packname = sender.ToString();

                CandleFormulaPack pack = this.GetFormulaPack();
                pack.is_run_finish = false;

                WeldalioExpanderItem selected_item = null;
                // When the running pack is the one open in the current tag, the unsaved editor
                // text is used and saved after the run. Otherwise the script is read from its
                // day-period file on disk.
                if (pack != null && CurSelectedEditor != null && dic_btn_to_expanderitem.TryGetValue(CurSelectedButton, out selected_item))
                {
                    if (selected_item != null)
                    {
                        string _pack_name = selected_item._pack_name;
                        if (str_packname == _pack_name)
                        {
                            pack.EditorPythonCode = CurSelectedEditor.Text;
                            is_need_save = true;
                        }
                    }
                }
                if (!is_need_save)
                {
                    // The on-disk script is read with the system default encoding.
                    // FileShare.ReadWrite lets it open even while another stream has the file open
                    // for writing.
                    using (FileStream stream = new FileStream(Helpers.GetFormulaPythonFile(str_packname, true, Periods.day), FileMode.Open,
                   FileAccess.Read, FileShare.ReadWrite))
                    {
                        using (StreamReader read = new StreamReader(stream, System.Text.Encoding.Default))
                        {
                            string _afl_code = read.ReadToEnd();
                            pack.EditorPythonCode = _afl_code;
                        }
                    }
                }
                try
                {
                    if (pack != null)
                    {

                        pack.is_loaded_python = false;
                        pack.CurFuncEditor = this;
                        pack.is_run_finish = false;
                        pack.RestartDataFeed();
                        TextState.ToolTip = null;
                    }
                }
                catch (Exception ex)
                {
                    this.HandleErrorMessage(ex.Message);
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (is_need_save)
            {
                this.SaveIndicator(CurSelectedButton, "保存成功");
            }

        }

        /// <summary>
        /// 在函数内生成新的TagButton 用以区分不同的指标 并记录对应专家指标
        /// </summary>
        /// <param name="packname"></param>
        /// <param name="showName"></param>
        /// <param name="expandItem"></param>
        /// <param name="is_new_add"></param>
        public void OpenNewTag(string packname, string showName, WeldalioExpanderItem expandItem, bool is_new_add = false)
        {
            TagButton tag;
            tag = null;
            // Tags are matched by show name, not pack name. Every other tag is unchecked in the
            // same pass.
            foreach (TagButton tb in list_tagbutton)
            {
                if (tb.text == showName)
                {
                    tag = tb;
                }
                else
                {
                    tb.IsChecked = false;
                }
            }
            // All editors and the help canvas are hidden first, so exactly one editor is visible
            // when the method finishes.
            foreach (TextEditor editor in list_editor)
            {
                editor.Visibility = System.Windows.Visibility.Collapsed;
            }
            TipEditor.Visibility = Visibility.Collapsed;
            tip_canvas.Visibility = System.Windows.Visibility.Collapsed;

            // Reusing a tag updates the current selection and pushes the editor text into the
            // formula pack. Buttons are then enabled by item type: none for system items, Test and
            // Apply for demo items, all three otherwise.
            if (tag != null)
            {
                TextEditor editor;
                if (dic_btn_to_editor.TryGetValue(tag, out editor))
                {
                    CurSelectedButton = tag;

                    CurSelectedEditor = editor;
                  
                    GetFormulaPack()._python_code = editor.Text;
                    editor.Visibility = System.Windows.Visibility.Visible;
                    SetEditorCanOrNotSee(expandItem);
                    tag.IsChecked = true;
                    editor.TextArea.Focus();
                    if (expandItem._type == WeldalioExpanderItemType.system_BaseIndx)
                    {
                        btnTest.IsEnabled = false;
                        btnApply.IsEnabled = false;
                        btnSave.IsEnabled = false;
                    }
                    else if (expandItem._type == WeldalioExpanderItemType.Test_Pack)
                    {
                        btnTest.IsEnabled = true;
                        btnApply.IsEnabled = true;
                        btnSave.IsEnabled = false;
                    }
                    else
                    {
                        btnTest.IsEnabled = true;
                        btnApply.IsEnabled = true;
                        btnSave.IsEnabled = true;
                    }
                    CloseClosePad();
                    return;
                }
            }
            // The eight-tag cap is checked only after the search, so reopening an already open
            // script still works at the cap. At the cap the previously current editor and tag are
            // restored, because the loops above hid and unchecked them.
            if (list_tagbutton.Count >= 8)
            {
                CurSelectedEditor.Visibility = System.Windows.Visibility.Visible;
                CurSelectedButton.IsChecked = true;
                this.show_error_tip("已达最大标签数量\r\n可关闭部分标签后重试", false);
                return;
            }
            TagButton tag1 = null;
            tag1 = new TagButton(showName);
            tag1.Width = 82;
            tag1.Height = 26;
            tag1.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;      
            // A press that does not hit the close image is consumed. If the tag is not yet
            // checked, it becomes the current tag, and line highlighting is cleared with -1 so a
            // previous error mark does not linger.
            tag1.PreviewMouseDown += delegate(object sender2, MouseButtonEventArgs e2)
            {
                if (tag1 == null || tag1.close_image == null || tag1.close_image.IsMouseOver == true)
                    return;
                e2.Handled = true;
                if (!tag1.IsChecked.Value)
                {
                    TagButton tmp_tag = sender2 as TagButton;
                    if (tmp_tag == null)
                        return;
                    CheckTagButton(tmp_tag, expandItem);
                    //清除保存上次测试结果的行
                    TextEditor editor;
                    if (dic_btn_to_editor.TryGetValue(tmp_tag, out editor))
                    {
                        editor.highlight_line_background(-1);
                    }
                }


            };
            // The close image handles its own press, and OnCloseImageClick runs with every
            // exception swallowed.
            tag1.close_image.PreviewMouseDown += delegate(object sender2, MouseButtonEventArgs e2)
            {
                e2.Handled = true;
                try
                {
                    this.OnCloseImageClick(tag1);
                }
                catch (Exception)
                {
                }
            };
            //添加TagButton，并选中
            tag1.IsChecked = true;
            // The new tag is added to both the panel and list_tagbutton. Any open result row is
            // closed because it belongs to the previous script.
            CurSelectedButton = tag1;  
            panel_tag.Children.Add(tag1);
            list_tagbutton.Add(tag1);
            CloseClosePad();
            if (expandItem._type == WeldalioExpanderItemType.system_BaseIndx)
            {
                btnTest.IsEnabled = false;
                btnApply.IsEnabled = false;
                btnSave.IsEnabled = false;
            }
            else if (expandItem._type == WeldalioExpanderItemType.Test_Pack)
            {
                btnTest.IsEnabled = true;
                btnApply.IsEnabled = true;
                btnSave.IsEnabled = false;
            }
            else
            {
                btnTest.IsEnabled = true;
                btnApply.IsEnabled = true;
                btnSave.IsEnabled = true;
            }

            // System items get no script editor. They share TipEditor, the overlay shows the
            // no-access icon, and the formula pack's code is cleared.
            if (expandItem._type == WeldalioExpanderItemType.system_BaseIndx)
            {
                TipEditor.Visibility = System.Windows.Visibility.Visible;
                CurSelectedEditor = TipEditor;
                dic_btn_to_editor[tag1] = TipEditor;
                SetEditorCanOrNotSee(expandItem);
                dic_btn_to_expanderitem[tag1] = expandItem;
                GetFormulaPack()._python_code = "";
                TipEditor.Focus();
            }
            else
            {
                // Each script editor loads its syntax highlighting from an embedded .xshd
                // resource. A missing resource throws InvalidOperationException out of OpenNewTag.
                TextEditor new_editor = new TextEditor();
                using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("Weldalio.Widgets.Charting.SeriesPacks.CustomHighlighting.xshd"))
                {
                    if (s == null) throw new InvalidOperationException("Could not find embedded resource");
                    using (XmlReader reader = new XmlTextReader(s))
                    {
                        IHighlightingDefinition monkeyC =
                            HighlightingLoader.Load(reader, HighlightingManager.Instance);
                    
                        new_editor.SyntaxHighlighting = monkeyC;
                    }
                }
                new_editor.ShowLineNumbers = true;
                new_editor.FontFamily = new FontFamily("Consolas");
                grid.Children.Add(new_editor);
                list_editor.Add(new_editor);
                // The item mapping is stored before the file is loaded, and the editor mapping
                // after it.
                dic_btn_to_expanderitem[tag1] = expandItem;
                CurSelectedEditor = new_editor;
                // Content is loaded before the TextChanged handler is attached, so filling the
                // editor from disk does not mark the tag unsaved. Only is_new_add marks a fresh
                // tag unsaved.
                LoadEditorContent(packname, showName, new_editor, expandItem);
                dic_btn_to_editor[tag1] = new_editor;
                if (is_new_add)
                {
                    new_editor.Text = str_tip;
                    tag1.IsUnSave = true;
                }
                // The formula pack always receives the text the new editor ends up showing: the
                // file's content, or the starter script for a new item.
                GetFormulaPack()._python_code = new_editor.Text;
                new_editor.Loaded += delegate(object sender, RoutedEventArgs e)
                       {
                           new_editor.TextArea.Focus();
                       };
                new_editor.TextChanged += new EventHandler(delegate(object sender, EventArgs e)
                {
                    tag1.IsUnSave = true;
                });
                tag1.SetFocusItem(new_editor);
            }
        }

        /// <summary>
        /// 当tag标签关闭时执行
        /// </summary>
        /// <param name="tag1"></param>
        private void OnCloseImageClick(TagButton tag1)
        {
            if (tag1 == null || list_tagbutton == null)
                return;
            if (tag1.IsUnSave)
            {
                WeldalioWindow notify = MakeNotifyBox(
                    "是否要保存对指标\"" + tag1.text + "\"的修改？\r\n如果不保存，更改的内容将丢失",
                        "Common.DialogSave", "Common.DialogNotSave");
                if (notify.ShowDialog().Value)
                {
                    this.SaveIndicator(tag1, "保存成功");
                }
                else if (notify.CloseButton.IsMouseOver == true)
                {
                    return;
                }
            }
            // An open result row is closed by raising Click on closepad. Its handler sees
            // is_row0_open true and calls CloseClosePad.
            if (row0.Height != new GridLength(0))
            {
                MouseButtonEventArgs click_e =
                  new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left) { RoutedEvent = Button.ClickEvent };
                closepad.RaiseEvent(click_e);
            }

            // The index is read before removal so a neighbour can be chosen afterwards.
            int index = list_tagbutton.IndexOf(tag1);
            list_tagbutton.Remove(tag1);
            panel_tag.Children.Remove(tag1);

            // The editor is hidden and dropped from list_editor; a script editor also leaves grid,
            // while the shared TipEditor stays.
            TextEditor editor = null;
            if (dic_btn_to_editor.TryGetValue(tag1, out editor))
            {
                editor.Visibility = System.Windows.Visibility.Collapsed;
                list_editor.Remove(editor);
                if (editor != TipEditor)
                    grid.Children.Remove(editor);
                editor = null;
            }
            dic_btn_to_editor.Remove(tag1);
            dic_btn_to_expanderitem.Remove(tag1);
            tag1 = null;
            if (melvinex_expander.DataPanel.Items.Count > 0)
            {
                melvinex_expander.ignore_selection = true;
                (melvinex_expander.DataPanel as UIElement).Focus();
                (melvinex_expander.DataPanel as Selector).SelectedIndex = 0;
                melvinex_expander.ignore_selection = false;
            }

            // With no tags left, the buttons are disabled, the overlay and status text are
            // cleared, and the help images come back.
            if (list_tagbutton.Count <= 0)
            {
                TipEditor.Visibility = System.Windows.Visibility.Collapsed;
                btnTest.IsEnabled = false;
                btnApply.IsEnabled = false;
                btnSave.IsEnabled = false;
                tb_cannotsee.Visibility = System.Windows.Visibility.Collapsed;
                can.Visibility = System.Windows.Visibility.Collapsed;
                TextState.Text = "";
                TextState.ToolTip = null;
                tip_canvas.Visibility = System.Windows.Visibility.Visible;
                return;
            }

            // The neighbour is taken from list_tagbutton. If the closed tag was last in that list,
            // the new last tag is selected; otherwise the tag that moved into its index is. For
            // example, with A, B, C open, closing C (index 2) selects B, and closing A (index 0)
            // also selects B, which is now at index 0.
            if (index + 1 > list_tagbutton.Count && list_tagbutton.Count - 1 >= 0 && list_tagbutton.Count - 1 < list_tagbutton.Count)  //关闭最后一个标签时 其左边标签保持选中
            {
                TagButton btn = list_tagbutton[list_tagbutton.Count - 1];
                WeldalioExpanderItem item = null;
                if (dic_btn_to_expanderitem.TryGetValue(btn, out item))
                {
                    this.CheckTagButton(btn, item);
                    return;
                }
            }
            else if (index >= 0 && index < list_tagbutton.Count)                              
            {
                TagButton btn = list_tagbutton[index];
                WeldalioExpanderItem item = null;
                if (dic_btn_to_expanderitem.TryGetValue(btn, out item))
                {
                    this.CheckTagButton(btn, item);
                }
            }
        }

        /// <summary>
        /// Tag页签生成时 添加拖动事件
        /// </summary>
        private void InitTagDrop()
        {
            panel_tag.AllowDrop = true;
            panel_tag.PreviewMouseMove += new MouseEventHandler(delegate(object sender, MouseEventArgs e)
            {
                // Every child of panel_tag is treated as a TagButton. The one under the mouse
                // starts the drag.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    Point pos = e.GetPosition(panel_tag);
                    HitTestResult result = VisualTreeHelper.HitTest(panel_tag, pos);
                    if (result == null)
                        return;
                    //筛选出目标 Tagbutton
                    foreach (var o in panel_tag.Children)
                    {
                        TagButton tag = o as TagButton;
                        if (tag.IsMouseOver == true)
                        {
                            DragDropAdorner adorner = new DragDropAdorner(o as TagButton);
                            mAdornerLayer = AdornerLayer.GetAdornerLayer(panel_tag);
                            mAdornerLayer.Add(adorner);
                            DataObject dataObject = new DataObject(o as TagButton);
                            // DoDragDrop blocks until the drag ends, so the adorner is removed and
                            // mAdornerLayer cleared only after the drop or cancel.
                            DragDrop.DoDragDrop(panel_tag, dataObject, DragDropEffects.Move);
                            mAdornerLayer.Remove(adorner);
                            mAdornerLayer = null;
                            break;
                        }
                    }
                }
            });

            // Called repeatedly during the drag; redrawing the adorner layer keeps the adorner
            // following the mouse.
            panel_tag.QueryContinueDrag += new QueryContinueDragEventHandler(delegate(object sender, QueryContinueDragEventArgs e)
            {
                if (mAdornerLayer != null)
                    mAdornerLayer.Update();
            });

            panel_tag.Drop += new DragEventHandler(delegate(object sender, DragEventArgs e)
            {
                Point mouseUpPos = e.GetPosition(panel_tag);

                HitTestResult result = VisualTreeHelper.HitTest(panel_tag, mouseUpPos);
                if (result == null)
                    return;
                // The drop data should be a TabButton
                TagButton tabItemToMove = e.Data.GetData(typeof(TagButton)) as TagButton;
                if (tabItemToMove == null)
                    return;
                // Move the tab to a new location
                TagButton tabItemTarget = this.FindVisualParent<TagButton>(result.VisualHit);
                if (tabItemTarget == null || panel_tag.Children.IndexOf(tabItemTarget) < 0)
                    return;

                if (tabItemTarget.Content as TagButton == tabItemToMove)
                    return;

                try
                {
                    // Remove then insert at the target's old index. For example, tags A, B, C with
                    // A dropped on C: the target index is 2, removal leaves B, C, and inserting at
                    // 2 gives B, C, A. Dropping C on A gives C, A, B.
                    int nIndex = panel_tag.Children.IndexOf(tabItemTarget);
                    if (nIndex < 0)
                        return;
                    panel_tag.Children.Remove(tabItemToMove);
                    panel_tag.Children.Insert(nIndex, tabItemToMove);
                }
                catch (Exception)
                {

                }
            });
        }

        /// <summary>
        /// Walks up from obj itself through VisualTreeHelper parents and returns the first object
        /// of type T. Returns null once it passes the root.
        /// </summary>
        public T FindVisualParent<T>(DependencyObject obj) where T : class
        {           
            while (obj != null)
            {
                if (obj is T)
                    return obj as T;

                obj = VisualTreeHelper.GetParent(obj);
            }
            return null;
        }
        //选择的时候
        private void CheckTagButton(TagButton tagbtn, WeldalioExpanderItem expandItem)
        {
            foreach (TagButton tagButton in list_tagbutton)
            {
                if (tagButton != tagbtn)
                {
                    tagButton.IsChecked = false;                   
                }
            }

            TextEditor editor = null;
            if (dic_btn_to_editor.TryGetValue(tagbtn, out editor))
            {
                foreach (TextEditor theditor in list_editor)
                {
                    theditor.Visibility = System.Windows.Visibility.Collapsed;
                }
                TipEditor.Visibility = System.Windows.Visibility.Collapsed;
                CurSelectedButton = tagbtn;
                CurSelectedEditor = editor;
                editor.Visibility = System.Windows.Visibility.Visible;
                
                SetEditorCanOrNotSee(expandItem);
                GetFormulaPack()._python_code = editor.Text;
                tagbtn.IsChecked = true;
                editor.TextArea.Focus();
                CloseClosePad();
            }
        }

        /// <summary>
        /// Collapses the result row and resets the toggle caption. It runs on every tag switch and
        /// open, so results from one script are never shown under another.
        /// </summary>
        private void CloseClosePad()
        {
            closepad.Visibility = Visibility.Collapsed;
            btn_result.Visibility = Visibility.Collapsed;
            Editor.Visibility = Visibility.Visible;
            closepad.Content = "打开测试";
            this.row0.Height = new GridLength(0);
            is_row0_open = false;
        }
        /// <summary>
        /// 设置Editor是否可写
        /// </summary>
        /// <param name="expandItem"></param>
        private void SetEditorCanOrNotSee(WeldalioExpanderItem expandItem)
        {
            //判断是否可写
            can.Background = new SolidColorBrush(Color.FromArgb(0x6e, 0xff, 0xff, 0xff));
            btnApply.IsEnabled = true;
            btnTest.IsEnabled = true;
            btnSave.IsEnabled = true;

            if (expandItem._type == WeldalioExpanderItemType.Test_Pack)
            {
                TextState.ToolTip = null;
                TextState.Text = "演示指标无法修改";
                btnApply.IsEnabled = true;
                btnTest.IsEnabled = true;
                btnSave.IsEnabled = false;
                tb_cannotsee.Visibility = Visibility.Collapsed;
                CanNotSee.Visibility = System.Windows.Visibility.Collapsed;
                can.Visibility = System.Windows.Visibility.Visible;
                TipEditor.Visibility = Visibility.Collapsed;
                if (CurSelectedEditor != null)
                {
                    CurSelectedEditor.IsReadOnly = true;
                }
            }
            else if (expandItem._type == WeldalioExpanderItemType.system_BaseIndx)
            {
                TextState.ToolTip = null;
                TextState.Text = "系统指标无法查看";
                can.Visibility = System.Windows.Visibility.Visible;
                can.Background = new SolidColorBrush(Color.FromArgb(0x01, 0xff, 0xff, 0xff));

                CanNotSee.Visibility = System.Windows.Visibility.Visible;
                tb_cannotsee.Visibility = System.Windows.Visibility.Visible;
                TipEditor.Visibility = Visibility.Visible;
                btnApply.IsEnabled = false;
                btnTest.IsEnabled = false;
                btnSave.IsEnabled = false;
                try
                {
                    // The icon and caption are centred in the overlay's current actual size. With
                    // an 800 by 600 overlay, the icon lands at ((800 - 225) / 2, (600 - 225) / 2)
                    // = (287.5, 187.5). The caption lands at ((800 - 138) / 2, 187.5 + 260) =
                    // (331, 447.5).
                    Canvas.SetLeft(CanNotSee, (can.ActualWidth - 225) / 2);
                    Canvas.SetTop(CanNotSee, (can.ActualHeight - 225) / 2);
                    Canvas.SetLeft(tb_cannotsee, (can.ActualWidth - 138) / 2);
                    Canvas.SetTop(tb_cannotsee, (can.ActualHeight - 225) / 2 + 260);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                tb_cannotsee.Visibility = Visibility.Collapsed;
                can.Visibility = System.Windows.Visibility.Collapsed;
                TipEditor.Visibility = Visibility.Collapsed;
                TextState.Text = "";
                TextState.ToolTip = null;
            }
        }

        /// <summary>
        /// Fills edi with the item's script. Demo scripts come from the test folder under the
        /// application directory, and other items from Helpers.GetFormulaPythonPath. Within this
        /// branch the system flag passed to it is always false. A missing directory is created
        /// first. A missing or unreadable file leaves the editor empty rather than failing.
        /// </summary>
        private void LoadEditorContent(string packname, string show_name, TextEditor edi, WeldalioExpanderItem ExpandItem)
        {
            SetEditorCanOrNotSee(ExpandItem);

            if (ExpandItem._type != WeldalioExpanderItemType.system_BaseIndx)
            {

                string path = "";
                if (ExpandItem._type == WeldalioExpanderItemType.Test_Pack)
                {

                    string str_op_pack_name = "modules\\function\\candle\\test\\" + show_name + ".py";
                    path = AppDomain.CurrentDomain.BaseDirectory + str_op_pack_name;
                }
                else
                {
                    path = Helpers.GetFormulaPythonPath(show_name, true, ExpandItem._type == WeldalioExpanderItemType.system_BaseIndx, new Period(0, ""));
                }
                if (string.IsNullOrEmpty(path))
                    return;
                try
                {
                    string directory = Path.GetDirectoryName(path);
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                  
                    // FileMode.Open throws when the file does not exist, and the catch below then
                    // sets the text to empty.
                    using (FileStream read = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {

                        using (StreamReader stream = new StreamReader(read, System.Text.Encoding.Default))
                        {
                            string s = stream.ReadToEnd();
                            edi.Text = s;
                        }
                    }
                }
                catch
                {
                    edi.Text = "";
                }
            }
        }

        /// <summary>
        /// 解析异常信息
        /// </summary>
        /// <param name="message"></param>
        public void HandleErrorMessage(string message)
        {
            TextState.Text = "";
            TextState.ToolTip = null;
            if (message.IndexOf('@') >= 0)
            {
                string[] messages = message.Split('@');
                if (messages.Length >= 1)
                {
                    if (messages[0].Substring(0, 1) == ("\n"))
                    {
                        TextState.Text = "编译错误：请鼠标移入此处，查看Tip详情";
                    }
                    else
                    {
                        TextState.Text = "编译错误：" + messages[0];
                    }
                    TextState.ToolTip = "编译错误：" + messages[0];
                    ToolTipService.SetShowDuration(TextState, 30000);
                    ToolTipService.SetInitialShowDelay(TextState, 100);
                }
                if (messages.Length >= 2)
                {
                    TextState.Text += "\r\n错误行数:第" + messages[1] + "行";
                    try
                    {
                        // A line part that is not a number is ignored, leaving just the status
                        // text.
                        int parsed_value = Convert.ToInt32(messages[1]);
                        if (CurSelectedEditor != null)
                        {
                            CurSelectedEditor.highlight_line_background(parsed_value);
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            else
            {
                TextState.Text = "程序异常：" + message;
                TextState.ToolTip = "程序异常：" + message;
            }
        }
        /// <summary>
        /// 判断指标名是否重复
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool IsNameRepeat(string name)
        {
            name = name.ToLower();
            foreach (WeldalioExpanderItem expderItem in diy_expander.DiyItemPanleList)
            {
                if (expderItem._pack_name == name)
                {
                    return true;
                }
            }
            foreach (WeldalioExpanderItem expderItem in system_expander.DiyItemPanleList)
            {
                if (expderItem._pack_name == name)
                {
                    return true;
                }
            }
            Label x = null;
            try
            {
                x = new Label();
                x.Name = name;
            }
            catch (Exception)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnItemDelete(object sender, System.Windows.RoutedEventArgs e)
        {
            WeldalioExpanderItem expanditem = sender as WeldalioExpanderItem;
            if (expanditem != null)
            {               

                string new_caption = expanditem._show_name;
                expanditem._type = WeldalioExpanderItemType.deletestrat;
                string new_path = Helpers.GetFormulaPythonPath(new_caption, true, false, new Period(0, ""));
                if (string.IsNullOrEmpty(new_path))
                    return;
                try
                {


                    if (File.Exists(new_path))
                    {
                        try
                        {
                            File.Delete(new_path);
                            //关闭指标编辑窗口
                            TagButton _tag = null;
                            foreach (TagButton _t in list_tagbutton)
                            {
                                if (_t.text == new_caption)
                                {
                                    _tag = _t;
                                    break;
                                }
                            }
                            if (_tag != null)
                            {
                                _tag.IsUnSave = false;
                                this.OnCloseImageClick(_tag);
                            }
                        }
                        catch (Exception)
                        {
                            this.BanTip("删除失败！", WeldalioWindow.GetParentWindow(this));
                        }
                    }
                }
                catch
                {

                }

            }
        }

        //当鼠标离开时清除选中效果
        public void ClearSeletionState()
        {
                             
            if (!system_expander.IsMouseOver && system_expander.ActualWidth > 0)
            {
                system_expander.clear_selection_state();
            }
            if (!diy_expander.IsMouseOver && !btnAdd.IsMouseOver)
            {
                diy_expander.clear_selection_state();
            }
            if (!test_expander.IsMouseOver)
            {
                test_expander.clear_selection_state();
            }
            if (!melvinex_expander.IsMouseOver && system_expander.ActualWidth > 0)
            {
                melvinex_expander.clear_selection_state();
            }
        }

        /// <summary>
        /// Selections made by code are skipped, because their callers raise ignore_selection around
        /// them.
        /// </summary>
        public void OnItemSelChange(object sender, System.Windows.RoutedEventArgs e)
        {
            WeldalioExpander expander = sender as WeldalioExpander;
            if (expander == null) return;
            if (!expander.ignore_selection)
            {

                this.ClearSeletionState();
                expander.ignore_selection = false;
            }

        }

        /// <summary>
        /// Opens, or reselects, the tag for the double-clicked item by its pack and show names.
        /// </summary>
        public void OnItemDoubleClick(object sender, System.Windows.RoutedEventArgs e)
        {
            WeldalioExpanderItem expanditem = sender as WeldalioExpanderItem;
            if (expanditem == null) return;
            string new_pack_name = expanditem._pack_name;
            string new_caption = expanditem._show_name;
            this.OpenNewTag(new_pack_name, new_caption, expanditem);
        }

        /// <summary>
        /// Syncs one item's state across the lists. Every expander except the one under the mouse
        /// gets UpdateShowIndex, and the user list only for keys with no main-chart pack. The
        /// parent then removes the key when the item is not in the user list or was deleted.
        /// Otherwise it adds the key, flagged true for system items.
        /// </summary>
        public void Update(object sender, System.Windows.RoutedEventArgs e)
        {
            WeldalioExpanderItem expanditem = sender as WeldalioExpanderItem;
            if (expanditem != null)
            {
                string new_pack_name = expanditem._pack_name;
                string new_caption = expanditem._show_name;
                bool IsMinsImg = expanditem.IsMinsImge;
                WeldalioExpanderItemType type = expanditem._type;
                if (!system_expander.IsMouseOver)
                {
                    system_expander.UpdateShowIndex(new_pack_name, new_caption, IsMinsImg, type,expanditem._type == WeldalioExpanderItemType.deletestrat);
                }
                if (!diy_expander.IsMouseOver)
                {
                    diy_expander.UpdateShowIndex(new_pack_name, new_caption, IsMinsImg, type,expanditem._type == WeldalioExpanderItemType.deletestrat);
                }
                if (!test_expander.IsMouseOver)
                {
                    test_expander.UpdateShowIndex(new_pack_name, new_caption, IsMinsImg, type, expanditem._type == WeldalioExpanderItemType.deletestrat);
                }
                if (!melvinex_expander.IsMouseOver)
                {
                    string str_main_pack_name = "";
                    if (!system_variable_instance.instance.DicKeyToMainPackName.TryGetValue(new_pack_name, out str_main_pack_name))
                    {
                        melvinex_expander.UpdateShowIndex(new_pack_name, new_caption, IsMinsImg, type, expanditem._type == WeldalioExpanderItemType.deletestrat);
                    }
                }
                if (IsMinsImg == false)
                {        
                    parent_widget.RemoveIndicatorKeys(new_pack_name,expanditem._type);
                    return;
                }
                if (expanditem._type == WeldalioExpanderItemType.deletestrat)
                {
                    parent_widget.RemoveIndicatorKeys(new_pack_name, expanditem._type);                   
                }
                else if (expanditem._type == WeldalioExpanderItemType.system_BaseIndx)
                {
                    parent_widget.AddIndicatorKeys(new_pack_name, true);
                }
                else
                {
                    parent_widget.AddIndicatorKeys(new_pack_name, false);
                }
            }
        }

        /// <summary>
        /// Builds, but does not show, a small notify window of 310 by 140 centred on the
        /// application's main window. An empty resource key hides that button. The caller decides
        /// how to show it and reads ShowDialog's result.
        /// </summary>
        private WeldalioWindow MakeNotifyBox(string showText, string left, string right)
        {
            NotifyBox scroll = new NotifyBox();
            scroll.Mode = NotifyType.Ordinary;
            scroll.MessageContent.Text = showText;
            scroll.MessageContent.TextWrapping = TextWrapping.Wrap;
            scroll.MessageTitle.Visibility = Visibility.Collapsed;
            if (string.IsNullOrEmpty(left))
            {
                scroll.LeftButton.Visibility = Visibility.Collapsed;
            }
            if (string.IsNullOrEmpty(right))
            {
                scroll.RightButton.Visibility = Visibility.Collapsed;
            }
            ContentControlExtension.SetContentKey(scroll.LeftButton, left);
            ContentControlExtension.SetContentKey(scroll.RightButton, right);
            WeldalioIcon img = new WeldalioIcon("DrawingGroup.About");
            scroll.ImageLabel.Content = img;
            scroll.ImageLabel.Visibility = System.Windows.Visibility.Visible;
            img.Width = 30;
            img.Height = 30;
            scroll.ImageLabel.VerticalContentAlignment = VerticalAlignment.Center;
            scroll.ImageLabel.HorizontalContentAlignment = HorizontalAlignment.Left;
            WeldalioWindow module_window = scroll.MakeNotifyWindow(scroll, 310, 140, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "提示");
            module_window.Loaded += delegate(object sender3, RoutedEventArgs e3)
            {
                module_window.CaptionBar.logo_image_box.Visibility = Visibility.Collapsed;
            };
            module_window.ShowInTaskbar = false;
            return module_window;
        }

        /// <summary>
        /// Shows a modal message with one OK button, owned by parentWindow.
        /// </summary>
        public void BanTip(string tips, WeldalioWindow parentWindow)
        {
            Window dialog = this.MakeNotifyBox(
                tips, "Common.DialogOK", "");
            dialog.Owner = parentWindow;
            dialog.ShowDialog();
        }

        /// <summary>
        /// 展示Tip提示 如保存成功等
        /// </summary>
        /// <param name="str_tip"></param>
        /// <param name="IsShowInMiddle"></param>
        public void show_error_tip(string str_tip, bool IsShowInMiddle)
        {
            if (m_tip_popup == null)
            {
                m_tip_popup = new Popup();
                m_tip_popup.Focusable = true;
                m_tip_popup.Width = Double.NaN;
                m_tip_popup.Height = Double.NaN;
                m_tip_popup.AllowsTransparency = true;
            }
            if (tip_label == null)
            {
                Border board = new Border();
                board.CornerRadius = new CornerRadius(3);
                BorderExtension.SetBackgroundKey(board, "BaseBrush.003");
                tip_label = new Label();
                tip_label.Padding = new Thickness(7);
                ContentControlExtension.SetForegroundKey(tip_label, "BaseBrush.012");
                board.Child = tip_label;
                m_tip_popup.Child = board;
                tip_label.HorizontalContentAlignment = HorizontalAlignment.Center;
                tip_label.VerticalContentAlignment = VerticalAlignment.Center;
            }

            tip_label.Content = str_tip;
            tip_label.FontFamily = new FontFamily("宋体");
            if (IsShowInMiddle)
            {
                m_tip_popup.PlacementTarget = CurSelectedEditor;
                m_tip_popup.Placement = PlacementMode.Top;
                m_tip_popup.VerticalOffset = 40;
                m_tip_popup.HorizontalOffset = (CurSelectedEditor.ActualWidth - 220) / 2;
            }
            else
            {
                m_tip_popup.PlacementTarget = null;
                m_tip_popup.VerticalOffset = 0;
                m_tip_popup.HorizontalOffset = 0;
                m_tip_popup.Placement = PlacementMode.MousePoint;

            }
            m_tip_popup.StaysOpen = true;
            m_tip_popup.IsOpen = true;
            m_tip_timer.Stop();
            m_tip_timer.Interval = new TimeSpan(0, 0, 2);
            m_tip_timer.Start();
        }


        /// <summary>
        /// Returns the first chart widget's series pack that is a CandleFormulaPack, or null before
        /// the chart group exists or when none is found.
        /// </summary>
        public CandleFormulaPack GetFormulaPack()
        {
            if (CandleChartGroup != null && CandleChartGroup is chart_group_Widget)
            {
                foreach (ChartWidget widget in (CandleChartGroup as chart_group_Widget).chart_grid.Children)
                {
                    if (widget.series_pack is CandleFormulaPack)
                        return widget.series_pack as CandleFormulaPack;
                }

            }
            return null;
        }

        /// <summary>
        /// Same search as GetFormulaPack, matching CandlePack instead.
        /// </summary>
        public CandlePack GetCandlePack()
        {
            if (CandleChartGroup != null && CandleChartGroup is chart_group_Widget)
            {
                foreach (ChartWidget widget in (CandleChartGroup as chart_group_Widget).chart_grid.Children)
                {
                    if (widget.series_pack is CandlePack)
                        return widget.series_pack as CandlePack;
                }

            }
            return null;
        }

        /// <summary>
        /// 生成待编译的指标列表
        /// </summary>
        /// <param name="name"></param>
        /// <param name="list_pack_name"></param>
        /// <param name="parent_widget"></param>
        /// <returns></returns>
        public WeldalioExpander SetItems(string name, List<PackInfo> list_pack_name, chart_group_Widget parent_widget)
        {
            WeldalioExpander expanditem = new WeldalioExpander(name, _page_name, list_pack_name, WeldalioExpanderType.Melvinex_Indx, true);
            expanditem._parent_widget = parent_widget;
            return expanditem;
        }

        /// <summary>
        /// 生成待编译的指标列表
        /// </summary>
        /// <param name="name"></param>
        /// <param name="IsUsers">是否是本地文件夹</param>
        /// <param name="type"></param>
        /// <param name="parent_widget"></param>
        /// <returns></returns>
        public WeldalioExpander ReloadItems(string name, bool IsUsers, WeldalioExpanderType type, chart_group_Widget parent_widget)
        {
            List<string> indicatoryKes = new List<string>();

            //演示指标
            if (type == WeldalioExpanderType.system_Test)
            {
                List<PackInfo> list_AttentionStock = new List<PackInfo>();
                string str = "modules\\function\\candle\\test\\";
                string path = AppDomain.CurrentDomain.BaseDirectory + str;
                List<string> names = new List<string>();
                // A missing test folder gives an empty demo list rather than an error.
                if (!Directory.Exists(path))
                {
                    WeldalioExpander expanditem_no = new WeldalioExpander(name, _page_name, list_AttentionStock, type, false);
                    expanditem_no._parent_widget = parent_widget;
                    return expanditem_no;
                }
                foreach (string filePath in Directory.GetFiles(path))
                {
                    //指标名
                    if (Path.GetExtension(filePath) != ".py")
                        continue;
                    string file = Path.GetFileNameWithoutExtension(filePath);
                    // Demo files whose names are already used, or are not valid identifiers, are
                    // left out.
                    if (IsNameRepeat(file) == false)
                    {
                        names.Add(file);
                    }
                }
                foreach (string stock in names)
                {
                    list_AttentionStock.Add(new PackInfo(stock, WeldalioExpanderItemType.Test_Pack));
                }
                WeldalioExpander expanditem_test_no = new WeldalioExpander(name, _page_name, list_AttentionStock, type, false);
                expanditem_test_no._parent_widget = parent_widget;
                return expanditem_test_no;
            }
            //自编指标 
            if (type == WeldalioExpanderType.system_Diy)
            {
                List<PackInfo> list_attentionStock = new List<PackInfo>();
                List<string> user_expert_names = Helpers.GetFormulaPythonPathFiles(true, false, false);
                user_expert_names.Sort(compare);
                foreach (string stock in user_expert_names)
                {
                    list_attentionStock.Add(new PackInfo(stock, WeldalioExpanderItemType.system_Diy));
                }

                WeldalioExpander expanditem_no = new WeldalioExpander(name, _page_name, list_attentionStock, type, false);
                expanditem_no._parent_widget = parent_widget;
                return expanditem_no;
            }
            //指标过滤
            if (IsUsers == false)
            {
                bool isLowVip = NewProtocol.CurrentToken.Passport.IsLevel2;
                if (isLowVip)
                {
                    indicatoryKes = new List<string>() {              
                    indictorskeys.candle_volume_pack,
                    indictorskeys.candle_amount_pack,
                    indictorskeys.CandleMacdPack,
                    indictorskeys.CandleKdjPack,                              
                    indictorskeys.CandleFundBarginHuntingPack,
                    indictorskeys.CandleCapitalWarehousePack,   
                    indictorskeys.CandleLgtMoneyPack,
                    indictorskeys.CandleLgtPositionPack,
                    indictorskeys.CandleRZRQPack,      
                    indictorskeys.CandleMainPack,
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleWrPack,  
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleDmiPack,    
                    indictorskeys.CandleOBV_Pack
                    };
                }
                else
                {
                    indicatoryKes = new List<string>() {
                    indictorskeys.candle_volume_pack,
                    indictorskeys.candle_amount_pack,
                    indictorskeys.CandleMacdPack,
                    indictorskeys.CandleKdjPack,
                    indictorskeys.CandleMainPack,
                    indictorskeys.CandleLgtMoneyPack,
                    indictorskeys.CandleLgtPositionPack,
                    indictorskeys.CandleRZRQPack,
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleDmiPack,
                    indictorskeys.CandleOBV_Pack
                    };
                }
            }
            // Overwritten by each call that reaches this point; of the constructor's calls, only
            // the system one does.
            ListSystemPackName = indicatoryKes;
            List<PackInfo> list_PackInfo = new List<PackInfo>();
            foreach (string indictorKey in indicatoryKes)
            {
                list_PackInfo.Add(new PackInfo(indictorKey, WeldalioExpanderItemType.system_BaseIndx));
            }
            WeldalioExpander expanditem = new WeldalioExpander(name, _page_name, list_PackInfo, type, false);
            expanditem._parent_widget = parent_widget;
            return expanditem;
        }
        /// <summary>
        /// Orders by length first, then by culture-sensitive string comparison. This keeps numbered
        /// names in numeric order: test2 comes before test9, and test9 before test10, because the
        /// shorter name sorts first.
        /// </summary>
        public int compare(string o1, string o2)
        {
            if (o1 == null || o2 == null)
                return -1;
            if (o1.Length > o2.Length)
                return 1;
            if (o1.Length < o2.Length)
                return -1;

            if (o1.CompareTo(o2) > 0)
            {
                return 1;
            }
            else if (o1.CompareTo(o2) < 0)
            {
                return -1;
            }
            else
            {
                return 0;
            }

        }
        /// <summary>
        /// XAML toggle handler; it only makes the chart group visible, so it needs the first Loaded
        /// to have created it.
        /// </summary>
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            CandleChartGroup.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Receives the system key list the last time ReloadItems builds a system expander.
        /// </summary>
        private List<string> ListSystemPackName = new List<string>();
    }
}
