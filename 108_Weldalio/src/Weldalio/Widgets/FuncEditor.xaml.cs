/*
 * Hosts a tabbed editor for Python indicator scripts. The left panel lists built-in and
 * user-written indicators in two expanders, and the right side pairs each open tab (a TagButton)
 * with an AvalonEdit editor stacked in one shared grid. Three shared structures (list_tagbutton,
 * dic_btn_to_editor, dic_btn_to_expanderitem) tie each tab to its editor and list item, and
 * CurSelectedButton and CurSelectedEditor mark the active pair. Test and Apply hand the active
 * editor's text to a formula pack inside an embedded preview chart. The outcome is reported
 * through UpdateTestState or HandleErrorMessage. Saves write UTF-8 files at paths from
 * Helpers.GetFormulaPythonPath and then rebuild the matching entry in the user list. Each tab
 * tracks unsaved edits with IsUnSave, which is checked before the tab closes.
 */
using PageNames = Weldalio.Context.Misc.PageNames;
using NotifyType = Weldalio.Sdk.NotifyType;
using TagButton = Weldalio.CompositeControl.TagButton;
using Weldalio.DataModel.Business;
using Weldalio.Core.Auth.V1;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Tip;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.Theming;

namespace Weldalio.Widgets
{
    /// <summary>
    /// FuncEditor.xaml 的交互逻辑
    /// </summary>
    public partial class FuncEditor : UserControl
    {
        /// <summary>
        /// Shared read-only editor for built-in packs. Every system tab maps to this one instance
        /// in dic_btn_to_editor. It stays in the grid when such a tab closes, because the
        /// constructor placed it there and later system tabs reuse it.
        /// </summary>
        public ICSharpCode.AvalonEdit.TextEditor TipEditor = new ICSharpCode.AvalonEdit.TextEditor();

        /// <summary>
        /// Preview chart created in the Loaded handler. Until then GetFormulaPack and GetCandlePack
        /// return null.
        /// </summary>
        private Widget CandleChartGroup;

        public List<String> IndicatorKeys = new List<String>();
        public List<String> RemoveIndicatorKeys = new List<String>();

        /// <summary>
        /// Built-in indicator list. It is created in the constructor and only added to LeftPanel on
        /// first load, and only when the technical-indicators config check passes.
        /// </summary>
        WeldalioExpander system_expander;
        /// <summary>
        /// User-written indicator list. Saves, renames and deletes rebuild its DataPanel items and
        /// DiyItemPanleList entries by matching _pack_name.
        /// </summary>
        WeldalioExpander diy_expander;
        public string _page_name = "";

        /// <summary>
        /// Overlay placed above the editors in the shared grid. It carries the lock icon and text
        /// shown for built-in packs and has hit testing turned off, so it never takes mouse input.
        /// </summary>
        Canvas can = new Canvas();

        /// <summary>
        /// Welcome panel holding four help images. It is shown when no tab is open and collapsed by
        /// OpenNewTag.
        /// </summary>
        Canvas tip_canvas = new Canvas();

        WeldalioIcon CanNotSee = new WeldalioIcon("DrawingGroup.CanNotSee") { SizePattern = IconSizePattern.SP_96X96, Foreground = Factory.CreateFrozenSolidColorBrush(Color.FromRgb(150, 144, 130)) };
        TextBlock tb_cannotsee = new TextBlock();
        ChartGroupWidget parent_widget = null;

        private Grid grid = new Grid();

        Dictionary<string, WeldalioExpanderItem> dic_packname_expanderitem = new Dictionary<string, WeldalioExpanderItem>();
        DispatcherTimer tip_delay_timer = new DispatcherTimer();
        Security security;

        /// <summary>
        /// Set from outside before the control loads or becomes visible. LoadOpenTag opens it as a
        /// tab and then clears it, so each value is opened once.
        /// </summary>
        public WeldalioWrapExpanderItem open_when_start_up_item;
        /// <summary>
        /// Grid of test results, bound to the DataTable passed to UpdateTestState and shown as the
        /// content of the result window.
        /// </summary>
        private DataGrid gridbox = new DataGrid();
        /// <summary>
        /// Tracks whether the test pane row (row0) is expanded. The closepad handler reads it to
        /// decide whether to open or close the pane.
        /// </summary>
        private bool is_row0_open;
        /// <summary>
        /// Set to true by the Test and Apply buttons; nothing in this control resets it.
        /// </summary>
        public bool is_btn_click;
        /// <summary>
        /// Pack names collected when an item is deleted from the list or replaced after a save;
        /// entries are only ever appended here.
        /// </summary>
        public List<string> list_remove_name = new List<string>();
        /// <summary>
        /// One record per rename or main/sub change made in the edit dialog, holding the old and
        /// new name and attribute.
        /// </summary>
        public List<WrapItemChangeInfo> list_changeinfo = new List<WrapItemChangeInfo>();
        private UserControl br_tip1 = new UserControl();
        private UserControl br_tip2 = new UserControl();
        private UserControl br_tip3 = new UserControl();
        private UserControl br_tip4 = new UserControl();
        /// <summary>
        /// Tabs in the order they were opened. Drag-and-drop reorders only panel_tag.Children, so
        /// after a drag this order and the on-screen order can differ.
        /// </summary>
        private List<TagButton> list_tagbutton = new List<TagButton>();
        /// <summary>
        /// Every editor that OpenNewTag may need to hide when it switches tabs. It starts with
        /// TipEditor, and each opened user pack adds one more.
        /// </summary>
        private List<ICSharpCode.AvalonEdit.TextEditor> list_editor = new List<ICSharpCode.AvalonEdit.TextEditor>();
        public TagButton CurSelectedButton;
        private ICSharpCode.AvalonEdit.TextEditor CurSelectedEditor;
        /// <summary>
        /// Maps each open tab to its editor. Tabs for built-in packs all map to TipEditor.
        /// </summary>
        private Dictionary<TagButton, ICSharpCode.AvalonEdit.TextEditor> dic_btn_to_editor = new Dictionary<TagButton, ICSharpCode.AvalonEdit.TextEditor>();
        /// <summary>
        /// Maps each open tab to the list item it was opened from. The item decides whether Save,
        /// Test and Apply apply and which file path is used.
        /// </summary>
        private Dictionary<TagButton, WeldalioExpanderItem> dic_btn_to_expanderitem = new Dictionary<TagButton, WeldalioExpanderItem>();
        /// <summary>
        /// Non-null only while DoDragDrop runs, so QueryContinueDrag can refresh the drag adorner.
        /// </summary>
        private System.Windows.Documents.AdornerLayer mAdornerLayer;
        /// <summary>
        /// The add/edit dialog currently open. The OK and Cancel handlers close it through this
        /// field.
        /// </summary>
        private WeldalioWindow module_window;
        private TextBlock tb_error;

        /// <summary>
        /// Starter template placed into a newly added indicator. The template-writing SaveIndicator
        /// overload writes it to disk unchanged.
        /// </summary>
        public static string str_tip = "#新手用户可以直接在基础样例模板空白处填写代码, 老用户请Ctrl+A删除模板\r\n\r\n#变量初始化区域\r\n#收盘价列表=[]\r\n#昨收价列表=[]\r\n#涨幅列表=[]\r\n\r\n\r\n#取数据区域\r\nfor i in range(0, total):\r\n    pass  #请忽略这行代码, 它并不影响你写的其他代码\r\n    #收盘价=get(\"收盘价\", i)\r\n    #昨收价=get(\"昨收价\", i)\r\n\r\n\r\n    #收盘价列表.append(收盘价)\r\n    #昨收价列表.append(昨收价)\r\n\r\n\r\n\r\n#计算数据区域\r\nfor i in range(0, total):\r\n    pass  #请忽略这行代码, 它并不影响你写的其他代码\r\n    #涨幅=(收盘价列表[i]-昨收价列表[i])/昨收价列表[i]\r\n\r\n\r\n    #save(\"涨幅\", 涨幅, i)\r\n\r\n\r\n\r\n#画线区域\r\n#draw.curve(\"涨幅\")\r\n#set.coordinate_axis(\"涨幅\", \"%\")\r\n\r\n";

        /// <summary>
        /// InitializeComponent must run first, because the steps below use markup elements such as
        /// Editor, LeftPanel and the buttons. Most layout that depends on the left panel and the
        /// preview chart is deferred to the first Loaded event.
        /// </summary>
        public FuncEditor(String page_name, ChartGroupWidget parent)
        {
            _page_name = page_name;
            parent_widget = parent;
            InitializeComponent();

            Border ge = new Border() { BorderThickness = new Thickness(1) };
            ge.SetResourceReference(Border.BorderBrushProperty, BrushKeys.L2);
            ge.Child = grid;
            // TipEditor, the overlay, the welcome canvas and every per-tab editor are children of
            // this one grid. Which one shows depends only on their Visibility and z-order.
            grid.Children.Add(TipEditor);
            TipEditor.IsEnabled = false;
            TipEditor.Visibility = Visibility.Collapsed;
            list_editor.Add(this.TipEditor);

            can.Children.Add(CanNotSee);
            can.Children.Add(tb_cannotsee);

            // Panel.ZIndex applies to any Panel, so these calls order children in the grid: the
            // overlay (9901) draws above TipEditor (9900).
            Canvas.SetZIndex(TipEditor, 9900);
            Canvas.SetZIndex(can, 9901);

            CanNotSee.Visibility = Visibility.Collapsed;
            tb_cannotsee.Visibility = Visibility.Collapsed;
            can.IsHitTestVisible = false;


            // Semi-transparent white wash. SetEditorCanOrNotSee later replaces it with a nearly
            // transparent brush.
            can.Background = Factory.CreateFrozenSolidColorBrush(Color.FromArgb(130, 255, 255, 255));


            tb_cannotsee.set_ui_text("IndexManager.NoPermissionTips");
            tb_cannotsee.Foreground = Factory.CreateFrozenSolidColorBrush(Color.FromRgb(150, 144, 130));

            grid.Children.Add(can);

            Editor.Child = ge;
            SetResourceReference(BackgroundProperty, BrushKeys.F3);

            // Loaded can fire again whenever the control is re-attached to the visual tree. This
            // flag keeps the panel building and chart creation to the first time only.
            bool is_first = true;
            Loaded += (sender, e) =>
            {
                if (!is_first)
                    return;
                is_first = false;


                Border bin_left = new Border();
                TextBlock tb_left_show = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(10, 4, 0, 7) };
                tb_left_show.set_ui_text("IndexManager.IndexLibrary");
                tb_left_show.SetForegroundKey(BrushKeys.DataUnchanged);
                bin_left.Child = tb_left_show;
                LeftPanel.Children.Add(bin_left);

                List<string> white_list = new List<string>();
                white_list.Add("KLINE");
                // The built-in list gets handlers and a header only when this config check returns
                // true. Otherwise it is never added to LeftPanel.
                if (Helpers.GetSpecialConfig(Weldalio.Sdk.Functions.TechnicalIndicators,true))
                {
                    AddHandlerToExpander(this.system_expander);

                    tb_left_show = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(6, 4, 0, 7) };
                    tb_left_show.set_ui_text("IndexManager.SystemIndex");
                    tb_left_show.SetForegroundKey(BrushKeys.DataUnchanged);
                    LeftPanel.Children.Add(tb_left_show);
                    LeftPanel.Children.Add(system_expander);
                }

                // The user list is always wired. Clicks, image clicks, updates and deletes are
                // routed to OnItemClick, OnItemImageClick, Update and OnItemDelete.
                AddHandlerToExpander(this.diy_expander);

                DockPanel dp = new DockPanel();

                TextBlock tb_del = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(6, 4, 0, 7), IsEnabled = false };
                tb_del.set_ui_text("Common.Delete");
                tb_del.SetForegroundKey(BrushKeys.C3);
                dp.Children.Add(tb_del);
                DockPanel.SetDock(tb_del, Dock.Right);

                // The Delete label is enabled and recoloured only while the user list has a
                // selected item.
                diy_expander.DataPanel.SelectionChanged += new SelectionChangedEventHandler((sender1, e1) =>
                {
                    if (diy_expander.DataPanel.SelectedItem != null)
                    {
                        tb_del.IsEnabled = true;
                        tb_del.SetForegroundKey(BrushKeys.C4);
                    }
                    else
                    {
                        tb_del.IsEnabled = false;
                        tb_del.SetForegroundKey(BrushKeys.C3);
                    }
                });
                // Deleting calls ItemDelete on the selected entry. The pack is recorded in
                // list_remove_name and a success popup shown only when the item reports IsDeleted,
                // but the action report below is sent either way.
                tb_del.MouseLeftButtonDown += (s1, e1) =>
                {
                    if (tb_del.IsEnabled)
                    {
                        object o = diy_expander.DataPanel.SelectedItem;
                        if (o != null && o is ListBoxItem)
                        {
                            WeldalioExpanderItem item = (o as ListBoxItem).Content as WeldalioExpanderItem;
                            item.ItemDelete();
                            if (item.IsDeleted)
                            {
                                list_remove_name.Add(item._pack_name);
                                show_error_tip("IndexManager.DeleteSuccess", false);
                            }
                            WeldalioBratenor.Current.SendActionRightNow(25100, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, "indexstore", "edit", "my", item._show_name, "remove");

                        }
                    }

                };

                TextBlock tb_add = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(6, 4, 0, 7) };
                tb_add.set_ui_text("Common.NewAdd");
                tb_add.SetForegroundKey(BrushKeys.C4);
                dp.Children.Add(tb_add);
                DockPanel.SetDock(tb_add, Dock.Right);
                // New opens the add dialog with an empty name and is_add set; the dialog itself
                // creates the tab and the file.
                tb_add.MouseLeftButtonDown += (s1, e1) =>
                {
                    OpenZhuFuDialog("IndexManager.AddNewIndex", "", true, null);
                    WeldalioBratenor.Current.SendActionRightNow(25100, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, "indexstore", "edit", "add");
                };

                tb_left_show = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(6, 4, 0, 7) };
                tb_left_show.set_ui_text("IndexManager.DiyIndex");
                tb_left_show.SetForegroundKey(BrushKeys.DataUnchanged);
                dp.Children.Add(tb_left_show);
                DockPanel.SetDock(tb_left_show, Dock.Left);
                LeftPanel.Children.Add(dp);

                LeftPanel.Children.Add(diy_expander);

                // The preview chart is configured through interface casts. It runs one row with a
                // candle pack, a moving-average pack and a formula pack, bound to a fixed
                // security.
                CandleChartGroup = ModuleHost.CreateWidget(WidgetKeys.ChartGroup);

                CandleChartGroup.CastGroup = WidgetGroups.InLayout;
                (CandleChartGroup as IChartGroupConfigurable).chart_style_type = ChartGroupType.one_row;

                (CandleChartGroup as IChartFamilySettable).family = Weldalio.Sdk.chart_family.stock;
                (CandleChartGroup as i_indictorKeys_settable).indicatorKeys = new HashSet<string> { 
			        indictorskeys.CandlePack, 
                    indictorskeys.CandleMaPack, 
                    indictorskeys.CandleFunctionPack
                };
                (CandleChartGroup as IChartGroupConfigurable).is_can_be_foucs = true;
                (CandleChartGroup as IChartGroupConfigurable).show_tag = false;
                (CandleChartGroup as IChartGroupConfigurable).is_candle_db_click = false;
                (CandleChartGroup as IChartGroupConfigurable).menu_is_show_info_mine_bar = false;
                (CandleChartGroup as IChartGroupConfigurable).is_show_deputy_bar = false;
                (CandleChartGroup as IChartGroupConfigurable).is_quotation_chart_group = false;
                (CandleChartGroup as IChartGroupConfigurable).menu_is_show_cross_line = true;


                (CandleChartGroup as ISecuritySettable).Security = new Security("USZA", "300033");
                CandleChartGroup.BorderThickness = new Thickness(1);
                CandleChartGroup.SetResourceReference(Border.BorderBrushProperty, BrushKeys.L2);



                // Test mode is set on whichever CandleFormulaPack the chart holds at this point.
                GetFormulaPack().is_test_mode = true;//测试版

                Border btn_open = new Border() { BorderThickness = new Thickness(1) };
                btn_open.SetResourceReference(Border.BorderBrushProperty, BrushKeys.L2);
                grid_header.Children.Add(CandleChartGroup);
                DockPanel.SetDock(CandleChartGroup, Dock.Top);

                // Closes the popup from show_error_tip once the interval set there has elapsed.
                m_tip_timer.Tick += (sender1, e1) =>
                {
                    m_tip_popup.IsOpen = false;
                    m_tip_timer.Stop();
                };

                // Drag support is set up before LoadOpenTag so that the first tab it may create is
                // already draggable.
                InitTagDrop();

                LoadOpenTag();

            };
            // Covers a startup item assigned after the first load. When the control becomes
            // visible again, LoadOpenTag opens it; before loading, the Loaded handler does this
            // instead.
            IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    if (this.IsLoaded)
                        LoadOpenTag();
                }
            };

            // Both lists are built here, before Loaded, so the Loaded handler can attach handlers
            // and add them to LeftPanel.
            system_expander = ReloadItems("系统指标", false, WeldalioExpanderType.System, parent);
            diy_expander = ReloadItems("自编指标", true, WeldalioExpanderType.DIY, parent);


            // Splits the height left after 80 px of headers between the two lists. For example, a
            // height of 680 leaves 600, giving the built-in list 300 and the user list 284 (16
            // less for the header row with New and Delete).
            this.SizeChanged += (s1, e1) =>
            {
                double dd = e1.NewSize.Height - 40 - 40;
                int jj = 2;
                system_expander.MaxHeight = dd / jj;
                diy_expander.MaxHeight = dd / jj - 16;
            };

            // The test pane and its buttons start hidden; UpdateTestState reveals them after a
            // successful run.
            closepad.Visibility = System.Windows.Visibility.Collapsed;
            btn_result.Visibility = System.Windows.Visibility.Collapsed;
            grid_spliter.Visibility = System.Windows.Visibility.Collapsed;
            row0.Height = new GridLength(0);
            is_row0_open = false;

            // Toggles the test pane. When it is open, CloseClosePad collapses it; otherwise row0
            // is set to 200 px and the splitter shown. Either way, a close action is then reported
            // using the first TextBlock in the current tab's header, so CurSelectedButton must be
            // set.
            closepad.Click += (object sender, RoutedEventArgs e) =>
        {


            if (is_row0_open)
            {


                CloseClosePad();
            }
            else
            {
                closepad.Visibility = System.Windows.Visibility.Visible;

                grid_spliter.Visibility = System.Windows.Visibility.Visible;
                row1.Height = new GridLength(1);
                closepad.Content = "关闭测试";

                row0.Height = new GridLength(200);
                is_row0_open = true;
            }


            TextBlock test_block = Helpers.find_logic_children<TextBlock>(CurSelectedButton.Content as DockPanel).FirstOrDefault();
            if (test_block != null)
                WeldalioBratenor.Current.SendActionRightNow(25100, PageNames.QuotationPage,  BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, "indexstore", "edit", "my", test_block.Text, "test", "close");
        };
            // Shared by both branches below, so a second click on the result button can close the
            // window the first click opened.
            WeldalioWindow test_window = null;
            btn_result.Click += (object sender, RoutedEventArgs e) =>
            {

                // The button's caption is the state. The window's Unloaded handler restores the
                // caption, so closing the window from its title bar also returns the button to its
                // first state.
                if (btn_result.Content.ToString() == "查看计算结果")
                {
                    btn_result.Content = "关闭计算结果";


                    // A new result window is built on each open, with gridbox as its content. This
                    // local shadows the module_window field.
                    WeldalioWindow module_window = new WeldalioWindow(true, true)
                    {
                        Content = gridbox,
                        Owner = WeldalioWindow.GetParentWindow(this),
                        Width = 510,
                        Height = 720,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    };

                    test_window = module_window;
                    test_window.Focus();
                    test_window.ResizeMode = System.Windows.ResizeMode.CanResize;
                    test_window.Loaded += (sender4, e4) =>
                    {
                        test_window.SetTitleContent("计算结果");
                        test_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                        test_window.MaximizeButton.Visibility = Visibility.Collapsed;
                        test_window.MinimizeButton.Visibility = Visibility.Collapsed;
                        test_window.CaptionBar.logo_image_box.Visibility = Visibility.Collapsed;
                        (test_window.CaptionBar as Control).PreviewMouseDoubleClick += (sender2, e2) =>
                        {
                            e2.Handled = true;
                        };
                    };
                    test_window.Unloaded += (sender3, e3) =>
                    {

                        // A WPF element can have only one logical parent. Detaching gridbox here
                        // lets the next result window take it as content.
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
            };

            // Runs the current editor's code. The formula pack is marked as not loaded and not
            // finished, given this control and the code, and the candle feed is restarted.
            // Exceptions thrown while starting are shown through HandleErrorMessage.
            btnTest.Click += (object sender, RoutedEventArgs e) =>
            {

                is_btn_click = true;
                try
                {
                    var candle_pack = GetCandlePack();
                    var forumal_pack = GetFormulaPack();
                    if (candle_pack != null && forumal_pack != null && CurSelectedEditor != null)
                    {
                        forumal_pack.is_loaded_python = false;
                        forumal_pack.CurFuncEditor = this;
                        forumal_pack.EditorPythonCode = CurSelectedEditor.Text;

                        forumal_pack.is_run_finish = false;
                        candle_pack.RestartDataFeed();
                    }
                }
                catch (Exception ex)
                {
                    HandleErrorMessage(ex.Message);
                }
            };

            // Apply needs the current tab to have a list item. It feeds the code to the formula
            // pack as Test does, but refreshes from the main series of the fixed security instead
            // of restarting the feed.
            btnApplyZhuTu.Click += (object sender, RoutedEventArgs e) =>
            {
                is_btn_click = true;

                WeldalioExpanderItem item = null;
                if (!dic_btn_to_expanderitem.TryGetValue(CurSelectedButton, out item))
                    return;
                if (item != null)
                {
                    String show_name = item._show_name;

                    try
                    {
                        var candle_pack = GetCandlePack();
                        var forumal_pack = GetFormulaPack();
                        if (candle_pack != null && forumal_pack != null && CurSelectedEditor != null)
                        {
                            forumal_pack.is_loaded_python = false;
                            forumal_pack.CurFuncEditor = this;
                            forumal_pack.EditorPythonCode = CurSelectedEditor.Text;

                            forumal_pack.is_run_finish = false;



                            forumal_pack.UpdateSeriseFromMainSeries(new Security("USZA", "300033"), false, true);
                        }
                        WeldalioBratenor.Current.SendActionRightNow(25100, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, "indexstore", "edit", "my", show_name, "apply");
                    }
                    catch (Exception ex)
                    {
                        HandleErrorMessage(ex.Message);
                    }



                    // Saves only when the status line is empty or shows the test-success text. For
                    // example, after a test that left a compile error on the status line, Apply
                    // runs the code but writes nothing. The save uses save_txt false, so the .py
                    // path is written and any .txt copy is removed.
                    if (String.IsNullOrEmpty(TextState.Text) || TextState.Text == "测试成功")
                    {
                        SaveIndicator(CurSelectedButton, "应用成功。\r\n已将该指标添加至我的指标列表。", false, false);
                        parent_widget.UpdateMelvinexIndex();
                        

                    }

                }


            };

            // The Save button and Ctrl+S both save with save_txt true, so the pack is written to
            // its .txt path and the .py variants are removed by RemoveOldFile.
            btnSave.Click += (object sender, RoutedEventArgs e) =>
            {
                if (CurSelectedButton == null)
                    return;
                SaveIndicator(CurSelectedButton, "保存成功", true);
            };
            // Both Ctrl keys are checked. The event is marked handled only when a save is
            // attempted, which stops the focused editor from also acting on Ctrl+S.
            this.PreviewKeyDown += (object sender, KeyEventArgs e) =>
            {
                if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) || e.KeyboardDevice.IsKeyDown(Key.RightCtrl))
                {
                    if ((e.KeyboardDevice.IsKeyDown(Key.S)))
                    {
                        if (CurSelectedButton == null)
                            return;
                        SaveIndicator(CurSelectedButton, "保存成功", true);
                        e.Handled = true;
                    }
                }
            };

            // Builds the welcome panel from images under res/FuncEditor in the application
            // directory. Tip1 and Tip3 switch to their _Futures versions when the Chart config
            // check is true. Any failure, such as a missing image, skips the rest of this block,
            // including hiding the overlay.
            try
            {
                string tip_path = AppDomain.CurrentDomain.BaseDirectory + @"res/FuncEditor/Tip1.png";
                if (Helpers.GetSpecialConfig(Weldalio.Sdk.Functions.Chart, false))
                {
                    tip_path = AppDomain.CurrentDomain.BaseDirectory + @"res/FuncEditor/Tip1_Futures.png";
                }
                BitmapImage bitmap = new BitmapImage(new Uri(tip_path));
                Image image = new Image { Source = bitmap };
                br_tip1.Content = image;
                br_tip1.Background = Factory.CreateFrozenSolidColorBrush(Color.FromRgb(247, 244, 237));

                tip_canvas.Children.Add(br_tip1);

                tip_path = AppDomain.CurrentDomain.BaseDirectory + @"res/FuncEditor/Tip2.png";
                bitmap = new BitmapImage(new Uri(tip_path));
                image = new Image { Source = bitmap };
                br_tip2.Content = image;
                br_tip2.Background = Factory.CreateFrozenSolidColorBrush(Color.FromRgb(247, 244, 237));

                tip_canvas.Children.Add(br_tip2);

                tip_path = AppDomain.CurrentDomain.BaseDirectory + @"res/FuncEditor/Tip3.png";
                if (Helpers.GetSpecialConfig(Weldalio.Sdk.Functions.Chart, false))
                {
                    tip_path = AppDomain.CurrentDomain.BaseDirectory + @"res/FuncEditor/Tip3_Futures.png";
                }
                bitmap = new BitmapImage(new Uri(tip_path));
                image = new Image { Source = bitmap };
                br_tip3.Content = image;
                br_tip3.Background = Factory.CreateFrozenSolidColorBrush(Color.FromRgb(247, 244, 237));
                tip_canvas.Children.Add(br_tip3);
                // Clicking the third image opens the help page in the default browser through
                // ShellExecute and reports the action; the hand cursor set on enter marks it as
                // clickable.
                br_tip3.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                {
                    WinApi.ShellExecute(IntPtr.Zero, "open", "http://help.example/platform/html/help-api-yuan.html?t=-10#843/0", null, null, 5);
                    WeldalioBratenor.Current.SendActionRightNow(25100, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, "indexstore", "edit", "help");
                };
                br_tip3.MouseEnter += (object sender, MouseEventArgs e) =>
                {

                    this.Cursor = System.Windows.Input.Cursors.Hand;
                };

                br_tip3.MouseLeave += (object sender, MouseEventArgs e) =>
                {
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                };

                tip_path = AppDomain.CurrentDomain.BaseDirectory + @"res/FuncEditor/Tip4.png";
                bitmap = new BitmapImage(new Uri(tip_path));
                image = new Image { Source = bitmap };
                br_tip4.Content = image;
                br_tip4.Background = Factory.CreateFrozenSolidColorBrush(Color.FromRgb(247, 244, 237));
                tip_canvas.Children.Add(br_tip4);

                grid.Children.Add(tip_canvas);

                tip_canvas.Background = Factory.CreateFrozenSolidColorBrush(Color.FromRgb(247, 244, 237));


                // Positions are fixed rather than derived from the new size: all four images sit
                // at x = 85, at y = 127, 170, 235 and 300.
                tip_canvas.SizeChanged += (object sender, SizeChangedEventArgs e) =>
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
                    catch (Exception eee)
                    {

                    }
                };

                // The overlay stays hidden until a tab for a built-in pack calls
                // SetEditorCanOrNotSee.
                can.Visibility = Visibility.Hidden;

            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Wraps GetFileInfoList in a new expander. The expander is given the page name and the
        /// parent chart group so it can act on that widget.
        /// </summary>
        public WeldalioExpander ReloadItems(String name, bool IsUsers, WeldalioExpanderType type, ChartGroupWidget parent_widget)
        {
            List<PackInfo> path_list = GetFileInfoList(type, IsUsers);


            WeldalioExpander temp_expander = new WeldalioExpander(name, _page_name, path_list, type);
            temp_expander._parent_widget = parent_widget;
            return temp_expander;
        }

        /// <summary>
        /// Builds the entries for one list. The user list returns .py files, flagged as market
        /// packs when their PackName is in the user's UserIndexConfig.xml collection, followed by
        /// .txt files flagged IsTxt. The built-in list returns fixed keys: 8 main keys, then 18 sub
        /// keys at Level-2 or 16 otherwise, followed by any .py files for IsUsers.
        /// </summary>
        public List<PackInfo> GetFileInfoList(WeldalioExpanderType type, bool IsUsers)
        {
            List<string> zhu_keys = new List<string>();
            List<string> fu_keys = new List<string>();

            if (type == WeldalioExpanderType.DIY)
            {
                List<PackInfo> diy_list = new List<PackInfo>();
                foreach (PackInfo info in Helpers.GetFormulaPythonPathFiles(true, ".py"))
                {
                    // The market collection is re-read from the config file for each .py file.
                    // Only .py entries are checked; .txt entries never get IsFromIndexMarket here.
                    if (IndexFileTools.MarketIndexCollection(System.IO.Path.Combine(IndexFileTools.BaseDir, "users", Helpers.GetCurUserName(), "UserIndexConfig.xml")).Contains(info.PackName))
                        info.IsFromIndexMarket = true;
                    diy_list.Add(info);
                }
                foreach (PackInfo info in Helpers.GetFormulaPythonPathFiles(true, ".txt"))
                {
                    info.IsTxt = true;
                    diy_list.Add(info);
                }
                return diy_list;
            }

            if (!IsUsers)
            {
                // The Level-2 list adds two sub keys (FundBarginHunting and CapitalWarehouse) and
                // places CandleMainPack later than the other list does.
                if (NewProtocol.CurrentToken.AuthPassport.IsLevel2())
                {
                    zhu_keys = new List<string> {
                        indictorskeys.CandleMaPack,
                        indictorskeys.CandleBollPack,
                        indictorskeys.Candle9ZhuanPack,
                        indictorskeys.CandleBbiPack,
                        indictorskeys.CandleDkxPack,
                        indictorskeys.CandleWuXianPu,
                        indictorskeys.CandleExpmaPack,
                        indictorskeys.CandleEnePack
                    };
                    fu_keys = new List<string> {
                        indictorskeys.candle_volume_pack,
                        indictorskeys.candle_amount_pack,
                        indictorskeys.CandleMacdPack,
                        indictorskeys.CandleKdjPack,
                        indictorskeys.CandleFundBarginHuntingPack,
                        indictorskeys.CandleCapitalWarehousePack,
                        indictorskeys.CandleLgtMoneyPack,
                        indictorskeys.CandleLgtPositionPack,
                        indictorskeys.CandleMainPack,
                        indictorskeys.CandleRsiPack,
                        indictorskeys.CandleBiasPack,
                        indictorskeys.CandleWrPack,
                        indictorskeys.CandleAsiPack,
                        indictorskeys.CandleVrPack,
                        indictorskeys.CandleCciPack,
                        indictorskeys.CandleDmiPack,
                        indictorskeys.CandleOBV_Pack,
                        indictorskeys.CandleBasisPack
                    };
                }
                else
                {
                    zhu_keys = new List<string> {
                        indictorskeys.CandleMaPack,
                        indictorskeys.CandleBollPack,
                        indictorskeys.Candle9ZhuanPack,
                        indictorskeys.CandleBbiPack,
                        indictorskeys.CandleDkxPack,
                        indictorskeys.CandleWuXianPu,
                        indictorskeys.CandleExpmaPack,
                        indictorskeys.CandleEnePack
                    };
                    fu_keys = new List<string> {
                        indictorskeys.candle_volume_pack,
                        indictorskeys.candle_amount_pack,
                        indictorskeys.CandleMacdPack,
                        indictorskeys.CandleKdjPack,
                        indictorskeys.CandleMainPack,
                        indictorskeys.CandleLgtMoneyPack,
                        indictorskeys.CandleLgtPositionPack,
                        indictorskeys.CandleRsiPack,
                        indictorskeys.CandleBiasPack,
                        indictorskeys.CandleWrPack,
                        indictorskeys.CandleAsiPack,
                        indictorskeys.CandleVrPack,
                        indictorskeys.CandleCciPack,
                        indictorskeys.CandleDmiPack,
                        indictorskeys.CandleOBV_Pack,
                        indictorskeys.CandleBasisPack
                    };
                }
            }

            List<PackInfo> path_list = new List<PackInfo>();
            // The second PackInfo argument marks main-chart keys (true) and sub-chart keys
            // (false). When IsUsers is true and the type is not DIY, both key lists stay empty and
            // only files are returned.
            foreach (string key in zhu_keys)
                path_list.Add(new PackInfo(key, true, false, false, false));
            foreach (string key in fu_keys)
                path_list.Add(new PackInfo(key, false, false, false, false));
            foreach (PackInfo info in Helpers.GetFormulaPythonPathFiles(IsUsers, ".py"))
                path_list.Add(info);
            return path_list;
        }

        /// <summary>
        /// Refills the user list from disk. It uses the same file scan as the constructor, so
        /// market and .txt flags are recomputed.
        /// </summary>
        public void Reloaditems()
        {
            if (diy_expander != null)
                diy_expander.InitDataItems(GetFileInfoList(WeldalioExpanderType.DIY, false), false);
        }

        /// <summary>
        /// Orders by length first, then by String.CompareTo. For example, "ab" sorts after "b"
        /// because it is longer. A null on either side gives -1.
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
                return 1;
            if (o1.CompareTo(o2) < 0)
                return -1;
            return 0;
        }

        /// <summary>
        /// This clears every file that may exist for the pack: main or sub, .py or .txt, except the
        /// one at keep_path. A save then leaves exactly one file, even when the attribute or format
        /// changed; a save that passes the path it just wrote clears the others only after that
        /// file is written.
        /// </summary>
        void RemoveOldFile(String pack_name, String keep_path = null)
        {
            // Tries all four path variants: main or sub, each as .py or .txt. Path comparison
            // ignores case, so a variant that differs from keep_path only in letter case is kept.
            foreach (bool is_main in new[] { true, false })
                foreach (bool txt in new[] { true, false })
                    if (!String.Equals(Helpers.GetFormulaPythonPath(pack_name, true, false, is_main, txt), keep_path, StringComparison.OrdinalIgnoreCase))
                        DeleteFile(pack_name, true, false, is_main, txt);
        }

        void DeleteFile(String pack_name, bool is_candle, bool is_system, bool is_mainpack, bool save_txt)
        {
            // The is_candle argument is not used here; the path is always built with true in that
            // position. A null or empty path or a missing file returns quietly, and delete errors
            // are swallowed.
            String path = Helpers.GetFormulaPythonPath(pack_name, true, is_system, is_mainpack, save_txt);
            if (String.IsNullOrEmpty(path))
                return;
            if (!File.Exists(path))
                return;
            try
            {
                File.Delete(path);
            }
            catch (Exception e)
            {

            }

        }
        /// <summary>
        /// Opens the pending startup item as a tab, using a copy of it with the same names and
        /// flags. !IsDiyPack is passed as the third constructor argument. It then selects and
        /// scrolls to the matching entry in the user list. The field is cleared even when nothing
        /// matched.
        /// </summary>
        void LoadOpenTag()
        {
            if (open_when_start_up_item != null)
            {
                String pack_name = open_when_start_up_item._pack_name;
                String show_name = open_when_start_up_item._show_name;
                WeldalioExpanderItem item = new WeldalioExpanderItem(pack_name, show_name, !open_when_start_up_item.IsDiyPack, open_when_start_up_item.IsMainPack, open_when_start_up_item._ExpanderType);
                item.IsTxt = open_when_start_up_item.IsTxt;
                item.IsFromIndexMarket = open_when_start_up_item.IsFromIndexMarket;
                OpenNewTag(pack_name, show_name, item);
                foreach (var s in diy_expander.DataPanel.Items)
                {
                    ListBoxItem list_item = s as ListBoxItem;
                    if (list_item.Content is WeldalioExpanderItem && (list_item.Content as WeldalioExpanderItem)._pack_name == pack_name)
                    {
                        diy_expander.DataPanel.SelectedItem = s;
                        diy_expander.DataPanel.ScrollIntoView(s);
                        break;
                    }

                }
            }
            open_when_start_up_item = null;
        }
        /// <summary>
        /// Shows test output. The table is always bound. If the pack has not flagged completion and
        /// the editor is not empty, the run is reported as timed out and the method returns.
        /// Otherwise success is shown, the test pane is opened at 200 px and the result and close
        /// buttons appear.
        /// </summary>
        public void UpdateTestState(DataTable data_table)
        {
            var forumal_pack = GetFormulaPack();
            gridbox.ItemsSource = data_table.DefaultView;
            // Depends on both GetFormulaPack and CurSelectedEditor being non-null at this point.
            if (!forumal_pack.is_run_finish && !String.IsNullOrEmpty(CurSelectedEditor.Text))
            { //超时
                TextState.Text = "指标运行超时！";
                TextState.ToolTip = null;
                return;
            }
            else
            {
                TextState.Text = "测试成功";
                TextState.ToolTip = null;
                closepad.Visibility = System.Windows.Visibility.Visible;

                btn_result.Visibility = System.Windows.Visibility.Visible;
                closepad.Content = "关闭测试";
                if (!is_row0_open)
                {
                    row0.Height = new GridLength(200);
                    is_row0_open = true;
                }


                row1.Height = new GridLength(1);

                grid_spliter.Visibility = System.Windows.Visibility.Visible;
            }

            // Resets the completion flag for the next run. Only the success path reaches this
            // line, because the timeout branch returns earlier.
            forumal_pack.is_run_finish = false;
        }
        /// <summary>
        /// Saves the code of the tab tagButton. It returns without writing when the tab has no list
        /// item or editor, when the pack came from the market, or when the editor is read-only
        /// after a failed read.
        /// </summary>
        void SaveIndicator(TagButton tagButton, string str_show_text, bool save_txt, bool IsShowPopup = false)
        {
            if (tagButton == null)
                return;
            WeldalioExpanderItem ExpandItem = null;
            ICSharpCode.AvalonEdit.TextEditor editor = null;
            if (dic_btn_to_expanderitem.TryGetValue(tagButton, out ExpandItem))
            {
                if (dic_btn_to_editor.TryGetValue(tagButton, out editor))
                {

                }
                else
                {
                    return;
                }
                // Market packs and editors whose file could not be read are left untouched by
                // save.
                if (ExpandItem.IsFromIndexMarket || editor.IsReadOnly)
                {
                    return;
                }
            }
            else
            {
                return;
            }

            // Built-in tabs have nothing to write, so their unsaved flag is simply cleared.
            if (tagButton.IsUnSave && !ExpandItem.IsDiyPack)
            {
                tagButton.IsUnSave = false;

            }

            // Only DIY packs have a file, and their tag counts as saved once it is written.
            // System packs are never written.
            if (ExpandItem.IsDiyPack)
            {
                string pack_name = ExpandItem._pack_name;

                String show_name = ExpandItem._show_name;

                WeldalioBratenor.Current.SendActionRightNow(25100, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, "indexstore", "edit", "my", pack_name, "draftsave");
                // save_txt picks the .txt or .py path, and IsMainPack picks the main or sub
                // folder. FileMode.Create below truncates any existing file.
                string path = Helpers.GetFormulaPythonPath(pack_name, true, false, ExpandItem.IsMainPack, save_txt);
                if (String.IsNullOrEmpty(path))
                    return;
                try
                {
                    String directiv = System.IO.Path.GetDirectoryName(path);
                    if (!Directory.Exists(directiv))
                    {
                        Directory.CreateDirectory(directiv);

                    }


                    using (FileStream fs = new FileStream(path, FileMode.Create))
                    {
                        using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.UTF8))
                        {
                            //开始写入
                            sw.Write(editor.Text);
                            //清空缓冲区
                            sw.Close();
                            //关闭流
                            sw.Dispose();
                        }

                    }
                    // Old variants are removed only after the new file is written, so a failed
                    // write leaves the previous file in place. IsUnSave is also cleared only after
                    // a successful write.
                    RemoveOldFile(pack_name, path);
                    tagButton.IsUnSave = false;
                    // Replaces the list entry rather than editing it. The old ListBoxItem and
                    // DiyItemPanleList entry are removed, then a new item is added whose show name
                    // equals the pack name and whose IsTxt matches the format just written.
                    ListBoxItem remove_list_item = null;
                    foreach (var s in diy_expander.DataPanel.Items)
                    {
                        ListBoxItem list_item = s as ListBoxItem;
                        if (list_item.Content is WeldalioExpanderItem && (list_item.Content as WeldalioExpanderItem)._pack_name == pack_name)
                        {
                            list_remove_name.Add(pack_name);

                            remove_list_item = list_item;
                            break;
                        }
                    }


                    if (remove_list_item != null)
                    {
                        diy_expander.DataPanel.Items.Remove(remove_list_item);
                        diy_expander.DiyItemPanleList.Remove(remove_list_item.Content as WeldalioExpanderItem);
                    }
                    var item = diy_expander.add(pack_name, pack_name, false, ExpandItem.IsMainPack,false, ExpandItem.IsFromIndexMarket);
                    item.IsTxt = save_txt;

                    if (!String.IsNullOrEmpty(str_show_text))
                        TippBox.Show("", str_show_text, CurSelectedEditor, System.Windows.Controls.Primitives.PlacementMode.Top);

                }
                catch (Exception e)
                {
                    // On any IO failure the error is logged and a modal OK box is shown. The tab
                    // keeps its unsaved state.
                    Logger.Error("Pythone指标保存失败。" + e.ToString(), true);
                    BanTip("保存失败！", WeldalioWindow.GetParentWindow(this));
                }
            }
        }
        /// <summary>
        /// Writes the starter template, not an editor's text, for a newly added pack. RemoveOldFile
        /// runs before the write with nothing to keep, so every earlier variant is gone even if the
        /// write then fails. The add dialog uses this overload when the tab limit prevented a tab
        /// from opening.
        /// </summary>
        void SaveIndicator(WeldalioExpanderItem ExpandItem, string str_show_text, bool save_txt, bool IsShowPopup = false)
        {
            if (ExpandItem.IsDiyPack)
            {
                string pack_name = ExpandItem._pack_name;
                RemoveOldFile(pack_name);
                String show_name = ExpandItem._show_name;



                string path = Helpers.GetFormulaPythonPath(pack_name, true, false, ExpandItem.IsMainPack, save_txt);
                if (String.IsNullOrEmpty(path))
                    return;

                try
                {
                    String directiv = System.IO.Path.GetDirectoryName(path);
                    if (!Directory.Exists(directiv))
                    {
                        Directory.CreateDirectory(directiv);

                    }


                    using (FileStream fs = new FileStream(path, FileMode.Create))
                    {
                        using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.UTF8))
                        {
                            //开始写入
                            sw.Write(str_tip);
                            //清空缓冲区
                            sw.Close();
                            //关闭流
                            sw.Dispose();
                        }

                    }
                    // Same list-entry replacement as the tab-based overload: the old entry is
                    // removed and a fresh item carrying the written format is added.
                    ListBoxItem remove_list_item = null;
                    foreach (var s in diy_expander.DataPanel.Items)
                    {
                        ListBoxItem list_item = s as ListBoxItem;
                        if (list_item.Content is WeldalioExpanderItem && (list_item.Content as WeldalioExpanderItem)._pack_name == pack_name)
                        {
                            list_remove_name.Add(pack_name);

                            remove_list_item = list_item;
                            break;
                        }
                    }

                    if (remove_list_item != null)
                    {
                        diy_expander.DataPanel.Items.Remove(remove_list_item);
                        diy_expander.DiyItemPanleList.Remove(remove_list_item.Content as WeldalioExpanderItem);
                    }
                    var item = diy_expander.add(pack_name, pack_name, false, ExpandItem.IsMainPack, false, ExpandItem.IsFromIndexMarket);
                    item.IsTxt = save_txt;

                    if (!String.IsNullOrEmpty(str_show_text))
                        TippBox.Show("", str_show_text, CurSelectedEditor, System.Windows.Controls.Primitives.PlacementMode.Top);

                }
                catch (Exception e)
                {
                    Logger.Error("Pythone指标保存失败。" + e.ToString(), true);
                    BanTip("保存失败！", WeldalioWindow.GetParentWindow(this));
                }
            }
        }
        //关闭Tag页事件，判断是否被修改
        //true--直接关闭;false--取消关闭
        public bool CheckHasUnSave()
        {
            // Asks about each unsaved tab in turn. Yes saves it. The dialog returns false both for
            // "don't save" and for its close button, so a hover check on the close button tells
            // the two apart, and only the close button cancels the whole close.
            foreach (TagButton btn in list_tagbutton)
            {
                if (btn.IsUnSave)
                {
                    WeldalioWindow window = MakeNotifyBox("是否要保存对指标\"" + btn.text + "\"的修改？\r\n如果不保存，更改的内容将丢失", "Common.DialogSave", "Common.DialogNotSave");
                    var da_results = window.ShowDialog();
                    if (da_results.Value)
                    {
                        //保存
                        SaveIndicator(btn, "保存成功", true);
                    }
                    else
                    {
                        if (window.CloseButton.IsMouseOver)
                            return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Connects one expander's events to this control. The built-in list is wired only when it
        /// is shown.
        /// </summary>
        void AddHandlerToExpander(WeldalioExpander expand)
        {
            expand.ClickImageHandler += OnItemImageClick;
            expand.SelChangeHandler += OnItemClick;
            expand.UpdateHandler += Update;
            expand.DeleteHandler += OnItemDelete;
        }


        /// <summary>
        /// Closes every tab whose title is in list without prompting: IsUnSave is cleared first.
        /// The loop runs backwards because OnCloseImageClick removes the tab from list_tagbutton.
        /// </summary>
        public void UpdatePanelTag(List<string> list)
        {
            for (int i = list_tagbutton.Count - 1; i >= 0; i--)
            {
                TagButton tag_button_remove = null;
                if (list.Contains(list_tagbutton[i].text))
                {
                    tag_button_remove = list_tagbutton[i];
                }
                if (tag_button_remove != null)
                {
                    tag_button_remove.IsUnSave = false;
                    OnCloseImageClick(tag_button_remove);
                }
            }
        }

        /// <summary>
        /// Closes the tab titled name without a save prompt, then drops any remaining editor
        /// mapping whose tab has that title.
        /// </summary>
        public void UpdatePyText(string name)
        {
            TagButton tag_button_remove = null;
            for (int i = 0; i < list_tagbutton.Count; i++)
            {
                if (list_tagbutton[i].text == name)
                    tag_button_remove = list_tagbutton[i];
                if (tag_button_remove != null)
                {
                    tag_button_remove.IsUnSave = false;
                    OnCloseImageClick(tag_button_remove);
                }
            }

            foreach (var tagb in dic_btn_to_editor.Keys)
            {
                if (tagb.text == name)
                {
                    tag_button_remove = tagb;
                    break;
                }
            }

            if (tag_button_remove != null && dic_btn_to_editor.ContainsKey(tag_button_remove))
            {
                dic_btn_to_editor.Remove(tag_button_remove);
            }
        }
        //打开一个新的Tag
        public void OpenNewTag(String packname, String showName, WeldalioExpanderItem expandItem, bool is_new_add = false)
        {
            TagButton find_button = null;
            // Tabs are matched by title, so two packs with the same show name share one tab.
            foreach (TagButton btn in list_tagbutton)
            {
                if (btn.text == showName)

                    find_button = btn;

                else
                    btn.IsChecked = false;
            }

            foreach (ICSharpCode.AvalonEdit.TextEditor editor in list_editor)
            {

                editor.Visibility = System.Windows.Visibility.Collapsed;
            }

            TipEditor.Visibility = Visibility.Collapsed;
            tip_canvas.Visibility = Visibility.Collapsed;



            // A new indicator keeps the Save button's current state; any other open starts with
            // Save disabled.
            if (!is_new_add)
                btnSave.IsEnabled = false;



            // Reusing a tab also re-points it to the given list item, because the item passed in
            // may be a fresh object for the same pack.
            if (find_button != null)
            {


                ICSharpCode.AvalonEdit.TextEditor editor_find = null;

                if (dic_btn_to_editor.TryGetValue(find_button, out editor_find))
                {
                    dic_btn_to_expanderitem[find_button] = expandItem;
                    CurSelectedButton = find_button;

                    CurSelectedEditor = editor_find;
                    GetFormulaPack()._python_code = editor_find.Text;
                    editor_find.Visibility = Visibility.Visible;
                    SetEditorCanOrNotSee(expandItem);



                    find_button.IsChecked = true;
                    editor_find.TextArea.Focus();
                    btnSave.IsEnabled = false;
                    if (!expandItem.IsDiyPack)
                    {
                        btnTest.IsEnabled = false;
                        btnApplyZhuTu.IsEnabled = false;
                    }
                    else
                    {
                        btnTest.IsEnabled = true;
                        btnApplyZhuTu.IsEnabled = true;
                    }
                    CloseClosePad();
                    return;
                }
            }

            // With 8 tabs open, a ninth pack is not opened. The current tab is re-shown and a tip
            // appears at the mouse. This needs CurSelectedButton and CurSelectedEditor to be set.
            if (list_tagbutton.Count >= 8)
            {
                CurSelectedEditor.Visibility = Visibility.Visible;
                CurSelectedButton.IsChecked = true;
                TippBox.Show("Common.TipBox.ReachMaxTab", null, System.Windows.Controls.Primitives.PlacementMode.MousePoint);
                return;
            }


            TagButton button_new = new TagButton(showName);

            button_new.Width = 82;
            button_new.Height = 26;
            button_new.VerticalAlignment = VerticalAlignment.Bottom;
            TagButton tag1 = button_new;
            // A click anywhere on the tab except its close image switches to it. The event is
            // handled here so the button's own toggle does not change IsChecked.
            tag1.PreviewMouseDown += (sender2, e2) =>
            {
                if (tag1 == null || tag1.close_image == null || tag1.close_image.IsMouseOver)
                    return;
                e2.Handled = true;
                if (!tag1.IsChecked.Value)
                {
                    TagButton sender_1 = sender2 as TagButton;
                    if (sender_1 == null)
                        return;
                    CheckTagButton(sender_1, expandItem);
                    ICSharpCode.AvalonEdit.TextEditor editor_2;
                    dic_btn_to_editor.TryGetValue(sender_1, out editor_2);

                }
            };
            // The close image has its own handler. It closes the tab and swallows any exception
            // raised while closing.
            tag1.close_image.PreviewMouseDown += (sender2, e2) =>
            {
                e2.Handled = true;
                try
                {
                    OnCloseImageClick(tag1);
                }
                catch (Exception e)
                {

                }

            };
            button_new.IsChecked = true;
            CurSelectedButton = button_new;
            panel_tag.Children.Add(button_new);
            list_tagbutton.Add(button_new);
            CloseClosePad();
            if (!expandItem.IsDiyPack)
            {
                btnTest.IsEnabled = false;
                btnApplyZhuTu.IsEnabled = false;
                btnSave.IsEnabled = false;
            }
            else
            {
                btnTest.IsEnabled = true;
                btnApplyZhuTu.IsEnabled = true;
            }
            // Built-in packs get no editor of their own. The shared TipEditor is mapped to the
            // tab, the overlay is shown, and the formula pack's code is cleared.
            if (!expandItem.IsDiyPack)
            {
                TipEditor.Visibility = Visibility.Visible;
                CurSelectedEditor = TipEditor;

                dic_btn_to_editor[button_new] = TipEditor;

                SetEditorCanOrNotSee(expandItem);

                dic_btn_to_expanderitem[button_new] = expandItem;
                GetFormulaPack()._python_code = "";

                TipEditor.Focus();

                return;
            }

            List<String> indexmarketOwn = IndexFileTools.MarketIndexCollection(System.IO.Path.Combine(IndexFileTools.BaseDir, "users", Helpers.GetCurUserName(), "UserIndexConfig.xml"));
            // This check matches the market list against the show name, while GetFileInfoList
            // matches it against PackName.
            if (indexmarketOwn.Contains(expandItem._show_name))
                expandItem.IsFromIndexMarket = true;
            ICSharpCode.AvalonEdit.TextEditor new_editor = new ICSharpCode.AvalonEdit.TextEditor();


            // Loads the custom highlighting definition from an embedded resource on every new tab.
            // Throws if the resource is missing, before the editor is added anywhere.
            using (Stream s = typeof(FuncEditor).Assembly.GetManifestResourceStream("Weldalio.Widgets.Charting.SeriesPacks.CustomHighlighting.xshd"))
            {
                if (s == null)
                    throw new InvalidOperationException("Could not find embedded resource");
                using (XmlReader reader = new XmlTextReader(s))
                {
                    var highlightingDefinition = ICSharpCode.AvalonEdit.Highlighting.Xshd.HighlightingLoader.Load(reader, ICSharpCode.AvalonEdit.Highlighting.HighlightingManager.Instance);
                    // and register it in the HighlightingManager
                    new_editor.SyntaxHighlighting = highlightingDefinition;

                }
            }
            new_editor.ShowLineNumbers = true;


            new_editor.FontFamily = new System.Windows.Media.FontFamily("Consolas");

            grid.Children.Add(new_editor);


            list_editor.Add(new_editor);

            dic_btn_to_expanderitem[button_new] = expandItem;
            CurSelectedEditor = new_editor;
            // Content is loaded before the TextChanged subscription below, so reading the file
            // does not mark the tab unsaved.
            LoadEditorContent(packname, showName, new_editor, expandItem, expandItem.IsTxt);

            dic_btn_to_editor[button_new] = new_editor;

            // Keeps the read-only flag set by a failed read in LoadEditorContent, and adds it for
            // market packs.
            new_editor.IsReadOnly = new_editor.IsReadOnly || expandItem.IsFromIndexMarket;
            // The template is set before TextChanged is subscribed, so IsUnSave is set directly to
            // mark the new pack as needing a save.
            if (is_new_add)
            {
                new_editor.Text = str_tip;
                button_new.IsUnSave = true;
            }
            GetFormulaPack()._python_code = new_editor.Text;

            new_editor.Loaded += (object sender, RoutedEventArgs e) =>
            {
                new_editor.TextArea.Focus();

            };
            new_editor.TextChanged += (object sender, EventArgs e) =>
            {
                //这两句代码交换一下顺序，可能会报错，所有要注意不能颠倒顺序
                button_new.IsUnSave = true;
                btnSave.IsEnabled = true;
            };

            button_new.SetFocusItem(new_editor);

        }
        //关闭某个Tag; Expand要更新
        void OnCloseImageClick(TagButton tag1)
        {
            if (tag1 == null || list_tagbutton == null)
                return;
            if (tag1.IsUnSave)
            {
                WeldalioWindow window = MakeNotifyBox("是否要保存对指标\"" + tag1.text + "\"的修改？\r\n如果不保存，更改的内容将丢失", "Common.DialogSave", "Common.DialogNotSave");
                var da_results = window.ShowDialog();
                if (da_results.Value)
                {
                    //保存
                    SaveIndicator(tag1, "保存成功", true);
                }
                else
                {
                    if (window.CloseButton.IsMouseOver)
                        return;
                }
            }

            // When the test pane is open, a Click is raised on closepad so its handler collapses
            // the pane and reports the close, as if the user had clicked it.
            if (row0.Height != new GridLength(0))
            {
                MouseButtonEventArgs args = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left) { RoutedEvent = System.Windows.Controls.Primitives.ButtonBase.ClickEvent };
                closepad.RaiseEvent(args);
            }



            int index = list_tagbutton.IndexOf(tag1);
            list_tagbutton.Remove(tag1);
            panel_tag.Children.Remove(tag1);

            ICSharpCode.AvalonEdit.TextEditor editor_find = null;
            if (dic_btn_to_editor.TryGetValue(tag1, out editor_find))
            {

                editor_find.Visibility = Visibility.Collapsed;
                list_editor.Remove(editor_find);
                // TipEditor is removed from list_editor but stays in the grid, since every
                // built-in tab shares it.
                if (editor_find != TipEditor)
                    grid.Children.Remove(editor_find);
                editor_find = null;
            }
            dic_btn_to_editor.Remove(tag1);
            dic_btn_to_expanderitem.Remove(tag1);

            tag1 = null;

            // With no tabs left, the buttons are disabled, the overlay and status text are
            // cleared, and the welcome panel is shown.
            if (list_tagbutton.Count <= 0)//显示欢迎
            {
                TipEditor.Visibility = Visibility.Collapsed;

                btnTest.IsEnabled = false;
                btnApplyZhuTu.IsEnabled = false;
                btnSave.IsEnabled = false;
                tb_cannotsee.Visibility = Visibility.Collapsed;
                can.Visibility = Visibility.Collapsed;

                TextState.Text = "";
                TextState.ToolTip = null;

                tip_canvas.Visibility = Visibility.Visible;
                return;
            }



            // Picks the tab that now holds the closed tab's index, or the last tab if the closed
            // one was last. For example, with [A, B, C], closing C (index 2) selects B, and
            // closing A (index 0) selects B, which moved into index 0.
            if (index + 1 > list_tagbutton.Count)
            {
                if (list_tagbutton.Count - 1 >= 0 && list_tagbutton.Count - 1 < list_tagbutton.Count)
                {
                    TagButton show_tag = list_tagbutton[list_tagbutton.Count - 1];
                    WeldalioExpanderItem expandItem = null;
                    if (dic_btn_to_expanderitem.TryGetValue(show_tag, out expandItem))
                    {
                        CheckTagButton(show_tag, expandItem);
                    }
                }
            }
            else
            {
                if (index >= 0 && index < list_tagbutton.Count)
                {
                    TagButton show_tag = list_tagbutton[index];
                    WeldalioExpanderItem expandItem = null;
                    if (dic_btn_to_expanderitem.TryGetValue(show_tag, out expandItem))
                    {
                        CheckTagButton(show_tag, expandItem);
                    }
                }
            }




        }
        //Tag的拖放
        void InitTagDrop()
        {


            // Lets tabs be reordered by dragging within panel_tag. Drops from elsewhere are
            // ignored unless their data is a TagButton.
            panel_tag.AllowDrop = true;
            // A move with the left button down over a tab starts the drag. DoDragDrop blocks until
            // the drop ends, so the adorner is added before it and removed right after.
            panel_tag.PreviewMouseMove += (sender, args) =>
            {
                //判断鼠标左键是否按下
                if (args.LeftButton == MouseButtonState.Pressed)
                {
                    //获取当前Panel上的鼠标坐标
                    Point current = args.GetPosition(panel_tag);
                    //根据坐标来判断是否有子元素，单靠上面的MouseLeftButtonDown事件并不能判断鼠标是不是按在了可拖放的项上
                    if (System.Windows.Media.VisualTreeHelper.HitTest(panel_tag, current) != null)
                        foreach (TagButton obj in panel_tag.Children)
                            if (((TagButton)obj).IsMouseOver)
                            {
                                //此时Mopuse位于可拖放的项上
                                //设置拖放显示
                                DragDropAdorner dropAdorner = new DragDropAdorner((TagButton)obj);
                                // The adorner layer is kept in the field only for the drag, so
                                // QueryContinueDrag can refresh it.
                                mAdornerLayer = System.Windows.Documents.AdornerLayer.GetAdornerLayer(panel_tag);
                                mAdornerLayer.Add(dropAdorner);
                                //初始化DragDrop源数据
                                DataObject dataObj = new DataObject(obj as TagButton);
                                //开始拖放
                                DragDrop.DoDragDrop(panel_tag, dataObj, DragDropEffects.Move);
                                //清除拖放显示
                                mAdornerLayer.Remove(dropAdorner);
                                mAdornerLayer = null;
                                return;
                            }
                }
            };
            panel_tag.QueryContinueDrag += (sender, args) =>
            {
                //是用adorner来固定显示内容的，根据官方说法调用Update方法可以确保外观和数据绑定的同步
                if (mAdornerLayer != null)
                    mAdornerLayer.Update();
            };



            // Moves the dragged tab to the position of the tab it was dropped on. For example,
            // with children [A, B, C], dropping A on C reads index 2, removes A to give [B, C],
            // then inserts at 2 to give [B, C, A]. list_tagbutton keeps its old order.
            panel_tag.Drop += (sender, args) =>
            {
                Point current = args.GetPosition(panel_tag);
                HitTestResult result = System.Windows.Media.VisualTreeHelper.HitTest(panel_tag, current);
                if (result == null)
                    return;
                //获取拖动的TagButton
                TagButton tag1 = args.Data.GetData(typeof(TagButton)) as TagButton;
                if (tag1 == null)
                    return;
                //可能拖动到TagButton中的子控件上，所以向上查找TagButton
                TagButton tag2 = this.FindVisualParent<TagButton>(result.VisualHit);
                if (tag2 == null || panel_tag.Children.IndexOf(tag2) < 0)
                    return;
                if ((tag2.Content as TagButton) == tag1)
                    return;




                try
                {
                    //获取目标TagButton所在容器的索引值
                    int index = panel_tag.Children.IndexOf(tag2);
                    if (index < 0)
                        return;
                    panel_tag.Children.Remove(tag1);
                    panel_tag.Children.Insert(index, tag1);
                }
                catch (Exception ex)
                {

                }
            };
        }

        /// <summary>
        /// Walks up the visual tree from obj, including obj itself, and returns the first element
        /// of type T, or null when none is found.
        /// </summary>
        public T FindVisualParent<T>(DependencyObject obj) where T : class
        {
            while (obj != null)
            {
                if (obj is T)
                    return obj as T;
                obj = System.Windows.Media.VisualTreeHelper.GetParent(obj);
            }
            return default(T);
        }

        /// <summary>
        /// Makes tagbtn the active tab. Nothing happens unless the tab has a mapped editor. The
        /// formula pack's code is set to that editor's text, the test pane is closed, and Save is
        /// enabled exactly when the tab has unsaved changes.
        /// </summary>
        private void CheckTagButton(TagButton tagbtn, WeldalioExpanderItem expandItem)
        {
            foreach (TagButton btn in list_tagbutton)
                if (btn != tagbtn)
                    btn.IsChecked = false;

            ICSharpCode.AvalonEdit.TextEditor editor = null;
            if (dic_btn_to_editor.TryGetValue(tagbtn, out editor))
            {
                foreach (ICSharpCode.AvalonEdit.TextEditor editor1 in list_editor)
                {
                    editor1.Visibility = System.Windows.Visibility.Collapsed;
                }
                TipEditor.Visibility = System.Windows.Visibility.Collapsed;


                CurSelectedButton = tagbtn;
                CurSelectedEditor = editor;

                editor.Visibility = Visibility.Visible;
                SetEditorCanOrNotSee(expandItem);
                GetFormulaPack()._python_code = editor.Text;
                tagbtn.IsChecked = true;
                editor.TextArea.Focus();
                CloseClosePad();//更改TAB的时候关闭计算窗口
                if (!tagbtn.IsUnSave)
                    btnSave.IsEnabled = false;
                else
                    btnSave.IsEnabled = true;
            }
        }

        /// <summary>
        /// Collapses the test pane row and hides its buttons. closepad is reset to the open-test
        /// caption, so the next toggle opens the pane.
        /// </summary>
        private void CloseClosePad()
        {
            closepad.Visibility = System.Windows.Visibility.Collapsed;

            btn_result.Visibility = System.Windows.Visibility.Collapsed;
            Editor.Visibility = Visibility.Visible;

            closepad.Content = "打开测试";

            row0.Height = new GridLength(0);
            is_row0_open = false;
        }

        /// <summary>
        /// Switches the overlay and buttons for the pack's kind. Test and Apply start enabled. A
        /// built-in pack shows a lock icon and message, with the three buttons disabled. A user
        /// pack hides the overlay and TipEditor and clears the status line.
        /// </summary>
        private void SetEditorCanOrNotSee(WeldalioExpanderItem expandItem)
        {
            can.Background = Factory.CreateFrozenSolidColorBrush(Color.FromArgb(110, 255, 255, 255));

            btnApplyZhuTu.IsEnabled = true;
            btnTest.IsEnabled = true;


            if (!expandItem.IsDiyPack)
            {
                TextState.ToolTip = null;
                TextState.Text = "系统指标无法查看";

                can.Visibility = Visibility.Visible;

                // An alpha of 1 replaces the visible wash, so the editor underneath shows through
                // while the lock icon and text sit on top.
                can.Background = Factory.CreateFrozenSolidColorBrush(Color.FromArgb(1, 255, 255, 255));
                CanNotSee.Visibility = Visibility.Visible;
                tb_cannotsee.Visibility = Visibility.Visible;
                TipEditor.Visibility = Visibility.Visible;
                btnApplyZhuTu.IsEnabled = false;
                btnTest.IsEnabled = false;
                btnSave.IsEnabled = false;

                try
                {
                    // Centres the 225 px icon and the roughly 138 px wide text, with the text 260
                    // px below the icon's top. For example, an 800 × 600 overlay puts the icon at
                    // (287.5, 187.5) and the text at (331, 447.5). ActualWidth and ActualHeight
                    // are 0 before the overlay is laid out.
                    Canvas.SetLeft(CanNotSee, (can.ActualWidth - 225) / 2);
                    Canvas.SetTop(CanNotSee, (can.ActualHeight - 225) / 2);

                    Canvas.SetLeft(tb_cannotsee, (can.ActualWidth - 138) / 2);
                    Canvas.SetTop(tb_cannotsee, (can.ActualHeight - 225) / 2 + 260);
                }
                catch (Exception eee)
                {

                }

            }
            else
            {
                tb_cannotsee.Visibility = Visibility.Collapsed;
                can.Visibility = Visibility.Collapsed;
                TipEditor.Visibility = Visibility.Collapsed;
                TextState.Text = "";
                TextState.ToolTip = null;
            }

        }
        /// <summary>
        /// Reads a user pack's file into edi. Built-in packs only get the overlay setup. A missing
        /// folder is created first. A missing file leaves the editor empty and writable. A file
        /// that exists but cannot be read also empties the editor, makes it read-only so it cannot
        /// be saved over, logs the error and shows a modal box.
        /// </summary>
        private void LoadEditorContent(String packname, String show_name, ICSharpCode.AvalonEdit.TextEditor edi, WeldalioExpanderItem ExpandItem, bool IsTxt)
        {

            SetEditorCanOrNotSee(ExpandItem);

            if (ExpandItem.IsDiyPack)
            {//自编指标

                string path = "";

                path = Helpers.GetFormulaPythonPath(packname, true, !ExpandItem.IsDiyPack, ExpandItem.IsMainPack, IsTxt);
                if (String.IsNullOrEmpty(path))
                    return;



                try
                {
                    String directiv = System.IO.Path.GetDirectoryName(path);
                    if (!Directory.Exists(directiv))
                    {
                        Directory.CreateDirectory(directiv);

                    }
                    using (FileStream fs = new FileStream(path, FileMode.Open))
                    {
                        // Encoding.Default is used for reading, but StreamReader still detects
                        // byte-order marks. The UTF-8 files written by the save paths here carry
                        // one, so they read back as UTF-8.
                        using (StreamReader sr = new StreamReader(fs, System.Text.Encoding.Default))
                        {
                            string code = sr.ReadToEnd();
                            edi.Text = code;
                        }
                    }



                }
                catch (Exception ex)
                {
                    edi.Text = "";
                    if (File.Exists(path))
                    {
                        Logger.Error("Pythone指标读取失败。" + ex.ToString(), true);
                        edi.IsReadOnly = true;
                        BanTip("读取失败！", WeldalioWindow.GetParentWindow(this));
                    }
                }
            }
        }
        /// <summary>
        /// Shows a run error. Text of the form "message@line" is treated as a compile error: the
        /// message goes to the status line and a 30-second tooltip, and the line number is
        /// appended. For example, "invalid syntax@12" shows the message with 第12行. Text without '@'
        /// is shown as a program exception.
        /// </summary>
        public void HandleErrorMessage(String message)
        {
            TextState.Text = "";
            TextState.ToolTip = null;

            if (message.IndexOf("@") >= 0)
            {
                String[] rets = message.Split('@');
                if (rets.Length >= 1)
                {

                    // A message that starts with a newline would be unreadable on the one-line
                    // status bar, so only a hint is shown there and the full text stays in the
                    // tooltip.
                    if (rets[0].Substring(0, 1) == "\n")
                    {
                        TextState.Text = "编译错误：请鼠标移入此处，查看Tip详情";
                    }
                    else
                    {
                        TextState.Text = "编译错误：" + rets[0];
                    }

                    TextState.ToolTip = "编译错误：" + rets[0];
                    ToolTipService.SetShowDuration(TextState, 30000);
                    ToolTipService.SetInitialShowDelay(TextState, 100);
                }

                if (rets.Length >= 2)
                {
                    TextState.Text += "\r\n错误行数:" + "第" + rets[1] + "行";


                    try
                    {
                        int hit_line = Convert.ToInt32(rets[1]);
                        var editor = CurSelectedEditor;
                        if (editor == null)
                            return;
                    }
                    catch (Exception e)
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
        /// Checks a candidate name in lower case. User packs are matched by pack name; built-in
        /// entries by pack name or show name.
        /// </summary>
        private bool IsNameRepeat(string name)
        {
            name = name.ToLower();
            foreach (WeldalioExpanderItem item in diy_expander.DiyItemPanleList)
            {
                if (item._pack_name == name)
                {
                    return true;
                }
            }

            foreach (WeldalioExpanderItem item in system_expander.DiyItemPanleList)
            {
                if (item._pack_name == name || item._show_name == name)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Deletes the item's file, using its main/sub and .py/.txt flags. When deletion succeeds,
        /// any tab with the same title is closed without a prompt. Failure to delete logs the error
        /// and shows a modal box. A missing file does nothing.
        /// </summary>
        public void OnItemDelete(object sender, RoutedEventArgs e)
        {
            WeldalioExpanderItem expand_item = sender as WeldalioExpanderItem;
            if (expand_item != null)
            {
                String pack_name = expand_item._pack_name;
                String show_name = expand_item._show_name;
                string path = Helpers.GetFormulaPythonPath(pack_name, true, false, expand_item.IsMainPack, expand_item.IsTxt);

                if (String.IsNullOrEmpty(path))
                {


                    return;
                }



                try
                {
                    if (File.Exists(path))
                    {
                        try
                        { 
                            File.Delete(path);
                            TagButton show_tag = null;
                            foreach (TagButton btn in list_tagbutton)
                            {
                                if (btn.text == show_name)
                                {
                                    show_tag = btn;
                                    break;
                                }
                            }

                            if (show_tag != null)
                            {
                                show_tag.IsUnSave = false;
                                OnCloseImageClick(show_tag);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Error("Python 指标删除失败！" + ex.ToString(), true);
                            BanTip("删除失败！", WeldalioWindow.GetParentWindow(this));
                            return;
                        }
                    }
                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// Opens or activates the tab for the clicked item. The action is then reported with a
        /// different label for main-chart and sub-chart packs.
        /// </summary>
        public void OnItemClick(object sender, RoutedEventArgs e)
        {
            WeldalioExpanderItem expand_item = sender as WeldalioExpanderItem;
            String pack_name = expand_item._pack_name;
            String show_name = expand_item._show_name;


            OpenNewTag(pack_name, show_name, expand_item);

            if (expand_item.IsMainPack)
            {
                WeldalioBratenor.Current.SendActionRightNow(25100, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, "indexstore", "edit", "sys", expand_item._show_name, "edit");
            }
            else
            {
                WeldalioBratenor.Current.SendActionRightNow(25100, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, "indexstore", "edit", "my", expand_item._show_name, "edit");
            }

        }
        //处理编辑事件的代码
        public void OnItemImageClick(object sender, RoutedEventArgs e)
        {
            if (sender is WeldalioExpanderItem)
            {
                WeldalioExpanderItem expand_item = sender as WeldalioExpanderItem;
                OpenZhuFuDialog("IndexManager.Edit", expand_item._pack_name, false, expand_item);
                Update(expand_item, null);
            }
        }

        /// <summary>
        /// Shows the modal add/edit dialog. The name is lower-cased and limited to 14 characters,
        /// and the attribute defaults to sub-chart, or to the item's attribute when editing. OK
        /// checks the name, then either renames or moves the file (edit) or creates the tab and
        /// file (add). Finally it rebuilds the list entry and closes the dialog.
        /// </summary>
        public void OpenZhuFuDialog(string str_title_key, string pack_name, bool is_add, WeldalioExpanderItem expand_item)
        {


            UserControl wu = new UserControl();
            wu.Width = 255;
            wu.Height = 120;

            DockPanel dock1 = new DockPanel() { LastChildFill = false };

            DockPanel dock2 = new DockPanel() { LastChildFill = false };
            DockPanel dock3 = new DockPanel() { LastChildFill = false, Margin = new Thickness(0, 15, 0, 0) };

            TextBlock tb_name_key = new TextBlock();
            tb_name_key.set_ui_text("IndexManager.IndexName");


            TextBox tx_name = new TextBox() { CharacterCasing = System.Windows.Controls.CharacterCasing.Lower, MaxLength = 14, Text = pack_name, Width = 169 };

            dock2.Children.Add(tb_name_key);
            dock2.Children.Add(tx_name);

            TextBlock tb_state_key = new TextBlock() { Margin = new Thickness(0, 0, 0, 0) };

            RadioButton btn_key_zhu = new RadioButton() { GroupName = "ratio", IsChecked = false, Margin = new Thickness(0, 0, 6, 0) };
            RadioButton btn_fu = new RadioButton() { GroupName = "ratio", IsChecked = true };
            tb_state_key.set_ui_text("IndexManager.IndexAttributes");
            btn_key_zhu.set_ui_text("IndexManager.MainIndex");
            btn_fu.set_ui_text("IndexManager.SubIndex");

            dock3.Children.Add(tb_state_key);
            dock3.Children.Add(btn_key_zhu);
            dock3.Children.Add(btn_fu);

            DockPanel dock4 = new DockPanel() { LastChildFill = false };

            OkButton btn_ok = new OkButton();
            btn_ok.Width = 75;

            btn_ok.Margin = new Thickness(0, 0, 10, 0);


            DialogButton btn_cancel = new DialogButton("Common.DialogCancel") { Width = 75, Margin = new Thickness(0, 0, 0, 0) };


            dock4.Children.Add(btn_cancel);
            dock4.Children.Add(btn_ok);

            DockPanel.SetDock(btn_ok, Dock.Right);
            DockPanel.SetDock(btn_cancel, Dock.Right);

            WeldalioWindow owner_window = Helpers.get_nearest_parent_with_type<WeldalioWindow>(this);

            dock1.Children.Add(dock4);
            dock1.Children.Add(dock2);





            // Kept in a field so the OK handler can write error messages under the name box.
            tb_error = new TextBlock() { Text = "", Margin = new Thickness(74, 0, 0, 0), FontSize = 11 };
            tb_error.SetForegroundKey(BrushKeys.DataRise);
            dock1.Children.Add(tb_error);
            dock1.Children.Add(dock3);


            DockPanel.SetDock(dock2, Dock.Top);
            DockPanel.SetDock(dock3, Dock.Top);
            DockPanel.SetDock(tb_error, Dock.Top);
            DockPanel.SetDock(dock4, Dock.Bottom);



            wu.Content = dock1;

            module_window = new WeldalioWindow(false, false)
            {
                Content = wu,
                Width = 325,
                Height = 203,
                WindowStartupLocation = WindowStartupLocation.CenterOwner//出现在父窗口中央  
            };


            btn_cancel.Click += (object s, RoutedEventArgs e) =>
            {
                module_window.Close();
            };
            if (!is_add)
            {
                if (expand_item.IsMainPack)
                    btn_key_zhu.IsChecked = true;
                else
                    btn_fu.IsChecked = true;

            }

            Label lb = new Label();
            btn_ok.Click += (object s, RoutedEventArgs e) =>
            {



                String new_name = tx_name.Text;
                // Validation runs only when the name is empty or differs from the original.
                // Keeping the old name while changing only the attribute skips the duplicate
                // check, which would otherwise match the pack itself.
                if (String.IsNullOrEmpty(new_name) || pack_name != new_name)
                {

                    if (String.IsNullOrEmpty(new_name))
                    {
                        tb_error.Text = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("请输入指标名称");
                        return;
                    }
                    if (IsNameRepeat(new_name))
                    {
                        tb_error.Text = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("已存在该指标");
                        return;
                    }

                    try
                    {
                        // FrameworkElement.Name accepts only identifier-like names and throws for
                        // anything else. Assigning to a throwaway Label is how the name's
                        // characters are checked.
                        lb.Name = new_name;
                    }
                    catch (Exception expc)
                    {
                        tb_error.Text = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("名字里不能含有符号,必须以字母开始");
                        return;
                    }
                }

                bool is_zhufu = true;
                if ((bool)btn_fu.IsChecked)
                {
                    is_zhufu = false;
                }



                bool is_txt = false;
                if (!is_add)
                {
                    ListBoxItem remove_list_item = null;
                    foreach (var obj in diy_expander.DataPanel.Items)
                    {
                        ListBoxItem list_item = obj as ListBoxItem;
                        if (list_item.Content is WeldalioExpanderItem && (list_item.Content as WeldalioExpanderItem)._pack_name == pack_name)
                        {
                            remove_list_item = list_item;
                            is_txt = (list_item.Content as WeldalioExpanderItem).IsTxt;
                            break;
                        }
                    }
                    //主副图改变了
                    bool is_old_zhutu = expand_item.IsMainPack;
                    // A rename or a main/sub change copies the file. It is read from the old path,
                    // written in the same format to the new path, and the old file is then
                    // deleted. Tabs and their list items are updated to the new name and attribute
                    // in place.
                    if (pack_name != new_name || is_zhufu != expand_item.IsMainPack)
                    {
                        string old_path = Helpers.GetFormulaPythonPath(pack_name, true, false, expand_item.IsMainPack, expand_item.IsTxt);
                        if (String.IsNullOrEmpty(old_path))
                            return;
                        String python_cord = "";
                        try
                        {
                            String directiv = System.IO.Path.GetDirectoryName(old_path);
                            if (!Directory.Exists(directiv))
                            {
                                Directory.CreateDirectory(directiv);

                            }


                            using (FileStream fs = new FileStream(old_path, FileMode.Open))
                            {
                                using (StreamReader sr = new StreamReader(fs, System.Text.Encoding.Default))
                                {
                                    python_cord = sr.ReadToEnd();
                                }
                            }

                            string new_path = Helpers.GetFormulaPythonPath(new_name, true, false, is_zhufu, expand_item.IsTxt);
                            if (String.IsNullOrEmpty(new_path))
                                return;



                            String new_directiv = System.IO.Path.GetDirectoryName(new_path);
                            if (!Directory.Exists(new_directiv))
                            {
                                Directory.CreateDirectory(new_directiv);

                            }


                            using (FileStream fs = new FileStream(new_path, FileMode.Create))
                            {
                                using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.UTF8))
                                {
                                    //开始写入
                                    sw.Write(python_cord);
                                    //清空缓冲区
                                    sw.Close();
                                    //关闭流
                                    sw.Dispose();
                                }

                            }
                            // The old file is deleted only after the new one is written, so a
                            // failure while copying leaves the original in place.
                            File.Delete(old_path);
                            show_error_tip("IndexManager.DeleteSuccess", false);
                            //更改名字了，删除旧的，创建新的
                            for (int i = 0; i < diy_expander.DiyItemPanleList.Count; i++)
                            {
                                WeldalioExpanderItem item = diy_expander.DiyItemPanleList[i];
                                if (item._pack_name == pack_name)
                                {
                                    diy_expander.DiyItemPanleList.Remove(item);
                                    break;
                                }
                            }

                            WrapItemChangeInfo itemchange = new WrapItemChangeInfo();
                            itemchange.old_name = pack_name;
                            itemchange.new_name = new_name;
                            itemchange.is_old_zhutu = is_old_zhutu;
                            itemchange.is_new_zhutu = is_zhufu;
                            list_changeinfo.Add(itemchange);
                            WeldalioExpanderItem find_old_item = null;
                            TagButton find_tag_btn = null;
                            // Renames the open tab for this pack, if any, and updates its list
                            // item's name and attribute, so later saves go to the new path.
                            foreach (var tab in dic_btn_to_expanderitem)
                            {
                                if (tab.Key.text == pack_name)
                                {
                                    find_tag_btn = tab.Key;
                                    find_tag_btn.text = new_name;
                                    find_old_item = tab.Value;
                                    find_old_item._pack_name = new_name;
                                    find_old_item.IsMainPack = is_zhufu;
                                    find_old_item.IsFromIndexMarket = tab.Value.IsFromIndexMarket;
                                    break;
                                }
                            }




                            foreach (var tab1 in list_tagbutton)
                            {
                                if (tab1.text == pack_name)
                                {
                                    tab1.text = new_name;
                                    break;
                                }
                            }

                            if (find_old_item != null && find_tag_btn != null)
                            {
                                dic_btn_to_expanderitem[find_tag_btn] = find_old_item;
                            }


                        }
                        catch (Exception ex)
                        {
                            Logger.Error("Python 指标重命名失败！" + ex.ToString(), true);
                            BanTip("保存失败！", WeldalioWindow.GetParentWindow(this));
                            return;
                        }
                    }

                    if (remove_list_item != null)
                    {
                        diy_expander.DataPanel.Items.Remove(remove_list_item);
                    }
                }
                // The replacement entry uses the new name as both pack and show name, and keeps
                // the old file format when editing. For an add it is .py at this point, but the
                // save below then marks it .txt.
                var new_ite = diy_expander.add(new_name, new_name, false, is_zhufu, false);

                new_ite.IsTxt = is_txt;
                if (is_add)
                {
                    // OpenNewTag refuses a ninth tab. In that case the template is written through
                    // the item overload. Otherwise the new tab is current and is saved with the
                    // template text already in its editor.
                    int tab_count = list_tagbutton.Count;
                    OpenNewTag(new_name, new_name, new_ite, is_add);
                    if (tab_count >= 8)
                        SaveIndicator(new_ite, "添加成功", true);
                    else
                        SaveIndicator(CurSelectedButton, "添加成功", true);
                }



                e.Handled = true;
                module_window.Close();
            };
            module_window.Focus();
            module_window.ResizeMode = System.Windows.ResizeMode.NoResize;
            module_window.Loaded += (object sender, RoutedEventArgs e) =>
            {
                module_window.SetTitleContentByKey(str_title_key);
                module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                module_window.MinimizeButton.Visibility = Visibility.Collapsed;
                (module_window.CaptionBar as Control).PreviewMouseDoubleClick += (sender2, e2) =>
                {
                    e2.Handled = true;
                };
            };
            module_window.Owner = owner_window;
            module_window.ShowInTaskbar = false;
            // ShowDialog blocks until the dialog closes, so a caller such as OnItemImageClick
            // continues only after the edit is done.
            var da = module_window.ShowDialog();//窗体没关闭的时候持续执行事件，非事件队列函数
            if (da.HasValue)
            {
                bool result = da.Value;
            }

        }

        /// <summary>
        /// Refreshes the list entry's display for the item. The call is skipped while the mouse is
        /// over the user list.
        /// </summary>
        public void Update(object sender, System.Windows.RoutedEventArgs e)
        {
            WeldalioExpanderItem expand_item = sender as WeldalioExpanderItem;
            if (expand_item != null)
            {
                String pack_name = expand_item._pack_name;
                String show_name = expand_item._show_name;
                if (!diy_expander.IsMouseOver)
                    diy_expander.UpdateShowIndex(pack_name, show_name, !expand_item.IsDiyPack,false);
            }
        }




        /// <summary>
        /// Builds a two-button notice window centred on the parent window, without showing it. An
        /// empty left or right key hides that button, and the caller chooses how to show it.
        /// </summary>
        private WeldalioWindow MakeNotifyBox(string showText, string left, string right)
        {
            NotifyBox notifybox = new NotifyBox();
            notifybox.Mode = NotifyType.OkCancel;

            notifybox.MessageContent.Text = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(showText);
            notifybox.MessageContent.TextWrapping = TextWrapping.Wrap;//强制换行
            notifybox.MessageTitle.Visibility = Visibility.Collapsed;

            if (String.IsNullOrEmpty(left))
                notifybox.LeftButton.Visibility = Visibility.Collapsed;
            if (String.IsNullOrEmpty(right))
                notifybox.RightButton.Visibility = Visibility.Collapsed;

            notifybox.LeftButton.SetContentKey(left);
            notifybox.RightButton.SetContentKey(right);
            var icon = new WeldalioIcon("DrawingGroup.About") { SizePattern = IconSizePattern.SP_32X32 };
            notifybox.ImageLabel.Content = icon;
            notifybox.ImageLabel.Visibility = Visibility.Visible;
            notifybox.ImageLabel.VerticalContentAlignment = VerticalAlignment.Center;
            notifybox.ImageLabel.HorizontalContentAlignment = HorizontalAlignment.Left;


            WeldalioWindow module_window1 = notifybox.MakeNotifyWindow(notifybox, 310, 140, WindowStartupLocation.CenterOwner, WeldalioWindow.GetParentWindow(this), "提示");
            module_window1.Loaded += (sender3, e3) =>
            {

                module_window1.CaptionBar.logo_image_box.Visibility = Visibility.Collapsed;

            };
            module_window1.ShowInTaskbar = false;
            return module_window1;
        }


        /// <summary>
        /// A modal notice with a single OK button.
        /// </summary>
        public void BanTip(String tips, WeldalioWindow parentWindow)
        {
            WeldalioWindow module_window1 = MakeNotifyBox(tips, "Common.DialogOK", "");

            module_window1.Owner = parentWindow;
            module_window1.ShowDialog();

        }


        #region error_tip
        System.Windows.Threading.DispatcherTimer m_tip_timer = new DispatcherTimer();
        System.Windows.Controls.Primitives.Popup m_tip_popup;
        Label tip_label;
        /// <summary>
        /// Shows a short message popup. The popup and label are created once and reused. The timer
        /// is restarted on each call, so the latest message stays about 2 seconds. Middle mode
        /// places the popup above the current editor, centred for a width of about 220 px; for
        /// example, an editor 620 px wide gives an offset of 200.
        /// </summary>
        public void show_error_tip(string str_tip_key, bool IsShowInMiddle)
        {
            if (m_tip_popup == null)
            {
                m_tip_popup = new System.Windows.Controls.Primitives.Popup();
                m_tip_popup.Focusable = true;
                m_tip_popup.Width = double.NaN;
                m_tip_popup.Height = double.NaN;
                m_tip_popup.AllowsTransparency = true;
            }
            if (tip_label == null)
            {
                Border bin = new Border();
                bin.CornerRadius = new CornerRadius(3);
                bin.SetBackgroundKey(BrushKeys.T3);
                tip_label = new Label();
                tip_label.Padding = new Thickness(7, 7, 7, 7);
                tip_label.SetForegroundKey(BrushKeys.C2);
                bin.Child = tip_label;
                m_tip_popup.Child = bin;
                tip_label.HorizontalContentAlignment = HorizontalAlignment.Center;
                tip_label.VerticalContentAlignment = VerticalAlignment.Center;
            }

            tip_label.set_ui_text(str_tip_key);
            tip_label.FontFamily = new System.Windows.Media.FontFamily("宋体");

            if (IsShowInMiddle)
            {
                m_tip_popup.PlacementTarget = CurSelectedEditor;
                m_tip_popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
                m_tip_popup.VerticalOffset = 40;
                m_tip_popup.HorizontalOffset = (CurSelectedEditor.ActualWidth - 220) / 2;
            }
            else
            {
                m_tip_popup.PlacementTarget = null;
                m_tip_popup.VerticalOffset = 0;
                m_tip_popup.HorizontalOffset = 0;
                m_tip_popup.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
            }



            m_tip_popup.StaysOpen = true;
            m_tip_popup.IsOpen = true;
            m_tip_timer.Stop();
            m_tip_timer.Interval = new TimeSpan(0, 0, 2);
            m_tip_timer.Start();
        }
        #endregion


        /// <summary>
        /// Returns the first chart in the preview group whose series pack is a CandleFormulaPack.
        /// The result is null before the Loaded handler has created the group, or when no chart
        /// holds such a pack.
        /// </summary>
        public CandleFormulaPack GetFormulaPack()//当前选中的formulapack
        {
            CandleFormulaPack formulapack = null;
            if (CandleChartGroup != null && (CandleChartGroup) is ChartGroupWidget)
            {
                foreach (ChartWidget widget in ((CandleChartGroup) as ChartGroupWidget).chart_grid.Children)
                {
                    if (widget.series_pack is CandleFormulaPack)
                    {
                        return widget.series_pack as CandleFormulaPack;
                    };
                }
            }
            return formulapack;
        }

        /// <summary>
        /// Returns the first chart's series pack that is a CandlePack, searched in child order, or
        /// null under the same conditions as GetFormulaPack.
        /// </summary>
        public CandlePack GetCandlePack()
        {
            CandlePack candle_pack = null;
            if (CandleChartGroup != null && (CandleChartGroup) is ChartGroupWidget)
            {
                foreach (ChartWidget widget in ((CandleChartGroup) as ChartGroupWidget).chart_grid.Children)
                {
                    if (widget.series_pack is CandlePack)
                    {
                        return widget.series_pack as CandlePack;
                    };
                }
            }
            return candle_pack;
        }

        /// <summary>
        /// Makes the preview chart visible again. CandleChartGroup must already exist.
        /// </summary>
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            CandleChartGroup.Visibility = Visibility.Visible;
        }
    }
}
