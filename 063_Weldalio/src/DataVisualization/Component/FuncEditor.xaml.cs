/*
 * Runs an indicator editor: a left panel lists system and user-written indicator packs, and
 * opening one adds a tab (TagButton) paired with an AvalonEdit TextEditor. A candle chart group,
 * built on the first Loaded event, runs the current editor's code for testing. GetFileInfoList
 * builds the pack lists by merging built-in pack-name lists with .py and .txt files that
 * IndicatorFileManager finds. Opening, switching, closing and renaming tabs keep list_tagbutton,
 * list_editor, dic_btn_to_editor and dic_btn_to_expanderitem in step, and CurSelectedButton and
 * CurSelectedEditor point at the visible pair. Test and apply copy the editor text into the chart
 * group's formula pack and await DoCandlePlot; UpdateTestState or HandlePlotResult then fill
 * TextState. Saving deletes every path variant of a pack, rewrites the file and re-adds its entry,
 * and removals and renames are recorded in the public list_remove_name and list_changeinfo.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.DrawLine;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using Microsoft.Xaml.Behaviors.Media;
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
using System.Windows.Media.Imaging;



namespace Weldalio.DataVisualization.Component
{
    public partial class FuncEditor : UserControl, IFuncEditor
    {
	    #region 变量
        /// <summary>
        /// Page name passed to every Expander that ReloadItems builds.
        /// </summary>
        public string _page_name = "";
        /// <summary>
        /// Created by the first Loaded event. Until then GetFormulaPack returns null and
        /// DoCandlePlot does nothing, so test and apply depend on that event having run.
        /// </summary>
        Weldalio.Sdk.ModuleModel.Widget candleChartGroup;
        /// <summary>
        /// Python template that OpenNewTag puts into the editor of a newly added indicator, and
        /// that the ExpanderItem overload of SaveIndicator writes to disk. Lines starting with #
        /// are Python comments. Each loop keeps a bare pass so its body is still valid Python while
        /// the sample lines stay commented out. The template uses names such as total, get, save,
        /// draw and set without defining them itself.
        /// </summary>
        public static readonly string str_tip = @"#新手用户可以直接在基础样例模板空白处填写代码, 老用户请Ctrl+A删除模板

#变量初始化区域
#收盘价列表=[]
#昨收价列表=[]
#涨幅列表=[]


#取数据区域
for i in range(0, total):
    pass  #请忽略这行代码, 它并不影响你写的其他代码
    #收盘价=get(""收盘价"", i)
    #昨收价=get(""昨收价"", i)


    #收盘价列表.append(收盘价)
    #昨收价列表.append(昨收价)



#计算数据区域
for i in range(0, total):
    pass  #请忽略这行代码, 它并不影响你写的其他代码
    #涨幅=(收盘价列表[i]-昨收价列表[i])/昨收价列表[i]


    #save(""涨幅"", 涨幅, i)



#画线区域
#draw.curve(""涨幅"")
#set.coordinate_axis(""涨幅"", ""%"")

";
        /// <summary>
        /// Single shared editor used for every non-diy (system) tab. It is disabled, sits at
        /// Z-index 9900 just under the overlay canvas, and is never removed from grid when a tab
        /// closes.
        /// </summary>
        public TextEditor TipEditor = new TextEditor();
        public List<string> IndicatorKeys = new List<string>();
        public List<string> RemoveIndicatorKeys = new List<string>();
        /// <summary>
        /// Both expanders are built in the constructor before Loaded fires, and the Loaded handler
        /// relies on them already being non-null.
        /// </summary>
        Expander system_expander = null;
        Expander diy_expander = null;
        /// <summary>
        /// Overlay above TipEditor (Z-index 9901) that holds the "cannot view" icon and text for
        /// system packs. It ignores hit testing, so it only covers the editor visually.
        /// </summary>
        Canvas can = new Canvas();
        /// <summary>
        /// Tutorial canvas holding br_tip1 to br_tip4. It is shown when no tab is open and hidden
        /// whenever a tab opens.
        /// </summary>
        Canvas tip_canvas = new Canvas();
        WeldalioIcon CanNotSee = new WeldalioIcon("DrawingGroup.CanNotSee") { SizePattern = IconSizePattern.W20H20, Foreground = Factory.CreateFrozenSolidColorBrush(Color.FromRgb(150, 144, 130)) };
        TextBlock tb_cannotsee = new TextBlock() { Text = "抱歉，您暂无权查看" };
        IIndicatorManage parent_widget = null;
        /// <summary>
        /// Host for all editors, the overlay and the tutorial canvas. It is wrapped in border1 and
        /// placed into the Editor element from the markup.
        /// </summary>
        Grid grid = new Grid();
        /// <summary>
        /// Set from outside. LoadOpenTag opens it as a tab on the next Loaded event and then clears
        /// it, so it is consumed only once.
        /// </summary>
        public WrapExpanderItem open_when_start_up_item = null;
        /// <summary>
        /// Shows the DataTable passed to UpdateTestState, and is hosted in the result window that
        /// btn_result opens.
        /// </summary>
        DataGrid gridbox = new DataGrid();

        /// <summary>
        /// Tracks whether the test row (row0) is expanded to 200 or collapsed to 0. The closepad
        /// handler uses it to decide whether to open or close that row.
        /// </summary>
        private bool is_row0_open;
        /// <summary>
        /// Pack names whose list entries were deleted or replaced; entries are added on deletion
        /// and on every save that re-adds an item.
        /// </summary>
        public List<string> list_remove_name = new List<string>();
        /// <summary>
        /// One record per rename or main/sub-chart change made in the edit dialog, holding the old
        /// and new name and both chart flags.
        /// </summary>
        public List<WrapItemChangeInfo> list_changeinfo = new List<WrapItemChangeInfo>();
        /// <summary>
        /// Hosts for the tutorial images. Their positions on tip_canvas are fixed in its
        /// SizeChanged handler.
        /// </summary>
        UserControl br_tip1 = new UserControl();
        UserControl br_tip2 = new UserControl();
        UserControl br_tip3 = new UserControl();
        UserControl br_tip4 = new UserControl();

        /// <summary>
        /// 放进去的TagButton
        /// </summary>
        private List<TagButton> list_tagbutton = new List<TagButton>();
        /// <summary>
        /// 放进去的TextEditor
        /// </summary>
        private List<ICSharpCode.AvalonEdit.TextEditor> list_editor = new List<ICSharpCode.AvalonEdit.TextEditor>();
        /// <summary>
        /// Tab currently checked. It is null until the first tab opens, and both the save paths and
        /// apply read it.
        /// </summary>
        public TagButton CurSelectedButton;        //当前选中的按钮
        /// <summary>
        /// Editor shown for CurSelectedButton. Test, apply, save and the unsaved prompts read its
        /// Text for the content security check.
        /// </summary>
        private ICSharpCode.AvalonEdit.TextEditor CurSelectedEditor { get; set; }	//当前选中的编辑器
        /// <summary>
        /// Maps each tab to its editor. Every system tab maps to the shared TipEditor, and every
        /// diy tab maps to its own editor.
        /// </summary>
        private Dictionary<TagButton, TextEditor> dic_btn_to_editor = new Dictionary<TagButton, TextEditor>();
        /// <summary>
        /// Maps each tab to the ExpanderItem whose flags (IsDiyPack, IsMainPack, IsTxt,
        /// IsFromIndexMarket) drive saving and button states.
        /// </summary>
        private Dictionary<TagButton, ExpanderItem> dic_btn_to_expanderitem = new Dictionary<TagButton, ExpanderItem>();
        /// <summary>
        /// Non-null only while a tab drag is in progress, so QueryContinueDrag can refresh the drag
        /// adorner.
        /// </summary>
        private System.Windows.Documents.AdornerLayer mAdornerLayer;
        /// <summary>
        /// The add/edit dialog that OpenZhuFuDialog most recently built. Its Cancel and OK handlers
        /// close it.
        /// </summary>
        WeldalioWindow module_window = null;
        /// <summary>
        /// Validation message line inside the add/edit dialog. It is replaced each time the dialog
        /// is built.
        /// </summary>
        TextBlock tb_error = null;
        /// <summary>
        /// Closes the show_error_tip popup two seconds after the last call. Its Tick handler is
        /// attached during the first Loaded event.
        /// </summary>
        System.Windows.Threading.DispatcherTimer m_tip_timer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Popup and label are created lazily on the first show_error_tip call and reused
        /// afterwards.
        /// </summary>
        Popup m_tip_popup = null;
        Label tip_label = null;
        #endregion 变量

        

        /// <summary>
        /// Builds an Expander over the pack list from GetFileInfoList and attaches the owning
        /// widget to it. The constructor uses this to create both the system and the user
        /// expanders.
        /// </summary>
        public Expander ReloadItems(string name, bool IsUsers, ExpanderType type, IIndicatorManage parent_widget)
        {
            System.Collections.Generic.List<IndicatorPackInfo> list = GetFileInfoList(type, IsUsers);
            Expander expand = new Expander(name, _page_name, list, type, false);
            expand._parent_widget = parent_widget;
            return expand;
        }

        /// <summary>
        /// On success nothing changes here. On failure the message goes to HandleErrorMessage,
        /// which takes the error line from the message text rather than from errorLineNumber.
        /// </summary>
        public void HandlePlotResult(bool isSuccess, string errMessage, int errorLineNumber)
        {
            if (isSuccess)
            {
                return;
            }

            HandleErrorMessage(errMessage);
        }

        /// <summary>
        /// 从本地文件读取指标列表，结合系统内部指定的列表，做相应处理返回
        /// </summary>
        public static System.Collections.Generic.List<IndicatorPackInfo> GetFileInfoList(ExpanderType type, bool IsUsers)
        {
           // Starts as an empty list; for user lists (IsUsers true) it stays empty, so only the
           // main-pack names and files are returned.
           System.Collections.Immutable.ImmutableList<string> list = System.Collections.Immutable.ImmutableList.Create<string>();

            // For the diy branch IsUsers is ignored: the .py and then the .txt files from the
            // custom indicator folder are returned, in that order.
            if (type == ExpanderType.diy_type)
            {
                System.Collections.Generic.List<IndicatorPackInfo> retList = new System.Collections.Generic.List<IndicatorPackInfo>();
                foreach (var item in IndicatorFileManager.GetCustomIndicatorPathFilesListWithSuffix(true, ".py"))
                {
                    // A .py pack is flagged as coming from the index market when its PackName
                    // appears in the current user's UserIndexConfig.xml collection. The .txt loop
                    // below does not do this check.
                    if (IndicatorFileManager.MarketIndexCollection(System.IO.Path.Combine(IndicatorFileManager.BaseDir,
                        "users", Weldalio.Sdk.Helpers.GetCurUserName(), "UserIndexConfig.xml")).Contains(item.PackName))
                    {
                        item.IsFromIndexMarket = true;
                    }
                    retList.Add(item);
                }

                foreach(var item in IndicatorFileManager.GetCustomIndicatorPathFilesListWithSuffix(true, ".txt"))
                {
                    // Marks text-format packs so later path lookups and saves use the txt variant.
                    item.IsTxt = true;
                    retList.Add(item);
                }
                return retList;
            }
            // Main-chart pack names always come first and are wrapped with the second constructor
            // argument set to true, while the list entries below get false.
            System.Collections.Immutable.ImmutableList<string> zhutu_list = CommonPackName.listZhutuPackname;
            if (IsUsers == false)
            {
                // For the system list, the Level2 or Level1 name list is chosen by checking the
                // current token's auth passport with IsLevel2ExHS.
                list = Weldalio.Core.Auth.V1.AuthTokenExtension.IsLevel2ExHS(Weldalio.Sdk.NewProtocol.CurrentToken.AuthPassport) ? CommonPackName.Level2ListMelvinexPackname : CommonPackName.Level1ListMelvinexPackname;
            }

            // Result order: main-chart names, then the chosen level list, then the custom .py
            // files for the given IsUsers flag.
            System.Collections.Generic.List<IndicatorPackInfo> retlist = new System.Collections.Generic.List<IndicatorPackInfo>();
            foreach (string item in zhutu_list)
            {
                retlist.Add(new IndicatorPackInfo(item, true));
            }
            foreach (string item in list)
            {
                retlist.Add(new IndicatorPackInfo(item, false));
            }
            foreach (IndicatorPackInfo info in IndicatorFileManager.GetCustomIndicatorPathFilesListWithSuffix(IsUsers, ".py"))
            {
                retlist.Add(info);
            }

            return retlist;
        }

        /// <summary>
        /// Refreshes only the user (diy) expander from disk. The false argument has no effect
        /// because the diy_type branch of GetFileInfoList ignores IsUsers.
        /// </summary>
        public void Reloaditems()
        {
            if(diy_expander != null)
                diy_expander.InitDataItems(GetFileInfoList(ExpanderType.diy_type, false));
        }

        /// <summary>
        /// Orders strings by length first and only compares text for equal lengths. For example,
        /// "b" against "ab" gives -1 because it is shorter, and "ab" against "ac" falls through to
        /// CompareTo and gives -1. If either side is null it returns -1, whichever side that is.
        /// </summary>
        public static System.Int32 compare(string o1, string o2)
        {
            if (o1 == null || o2 == null)
                return -1;
            if (o1.Length > o2.Length)
                return 1;
            else if (o1.Length < o2.Length)
                return -1;
            if (o1.CompareTo(o2) > 0)
                return 1;
            else if (o1.CompareTo(o2) < 0)
                return -1;
            else
                return 0;
        }



        /// <summary>
        /// Order matters here. The Loaded handler is attached first, but both expanders are created
        /// further down, before Loaded can fire. The handler then adds them to LeftPanel and wires
        /// their events.
        /// </summary>
        public FuncEditor(string page_name, IIndicatorManage parent)
        {
            _page_name = page_name;
            parent_widget = parent;
            this.InitializeComponent();

            // One-pixel border around grid, with the brush key L2, so the editor area is framed.
            Border border1 = new Border() { BorderThickness = new Thickness(1) };
            BorderExtension.SetBorderBrushKey(border1, BrushKeys.L2);
            border1.Child = grid;

            grid.Children.Add(this.TipEditor);
            this.TipEditor.IsEnabled = false;
            this.TipEditor.Visibility = System.Windows.Visibility.Collapsed;
            // TipEditor joins list_editor, so the hide-all loops in OpenNewTag and CheckTagButton
            // cover it until a system tab closing removes it.
            list_editor.Add(TipEditor);

			can.Children.Add(CanNotSee);
            can.Children.Add(tb_cannotsee);
            System.Windows.Controls.Panel.SetZIndex(this.TipEditor, 9900);
            System.Windows.Controls.Panel.SetZIndex(can, 9901);
            CanNotSee.Visibility = System.Windows.Visibility.Collapsed;
            tb_cannotsee.Visibility = System.Windows.Visibility.Collapsed;
            can.IsHitTestVisible = false;
            // Semi-transparent white (alpha 130) at start. SetEditorCanOrNotSee later switches it
            // to alpha 110 or alpha 1.
            can.Background = Factory.CreateFrozenSolidColorBrush(Color.FromArgb(130, 255, 255, 255));
            tb_cannotsee.Foreground = Factory.CreateFrozenSolidColorBrush(Color.FromRgb(150, 144, 130));
            grid.Children.Add(can);

            Editor.Child = border1;

            SetResourceReference(UserControl.BackgroundProperty, BrushKeys.F3);

            // Captured by the Loaded handler. The first Loaded builds the left panel, the chart
            // group and the drag support. Any later Loaded, such as after the control is put back
            // into a visual tree, only opens a pending open_when_start_up_item tab.
            bool is_first = true;
            this.Loaded += delegate (object sender, RoutedEventArgs e)
            {
                if (!is_first)
                {
                    LoadOpenTag();
                    return;
                }

                is_first = false;
                Border b = new Border();
                TextBlock tb = new TextBlock()
                {
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Margin = new Thickness(10, 4, 0, 7),
                };
                tb.Text = "指标库";
                TextBlockExtension.SetForegroundKey(tb, BrushKeys.DataUnchanged);
                b.Child = tb;
                this.LeftPanel.Children.Add(b);
                // Handlers are wired before the expander is placed in the panel, so clicks on its
                // items reach OnItemClick, OnItemImageClick, Update and OnItemDelete.
                this.AddHandlerToExpander(system_expander);

                tb = new TextBlock()
                {
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Margin = new Thickness(6, 4, 0, 7),
                };
                tb.Text = "系统指标：";
                TextBlockExtension.SetForegroundKey(tb, BrushKeys.DataUnchanged);
                this.LeftPanel.Children.Add(tb);
                this.LeftPanel.Children.Add(system_expander);

                this.AddHandlerToExpander(diy_expander);

                DockPanel dp = new DockPanel();
                TextBlock tb_del = new TextBlock()
                {
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Margin = new Thickness(6, 4, 0, 7),
                    IsEnabled=false,
                    
                };
                tb_del.Text = "删除";
                TextBlockExtension.SetForegroundKey(tb_del, BrushKeys.C3);
                dp.Children.Add(tb_del);
                DockPanel.SetDock(tb_del, Dock.Right);

                // The Delete label is enabled only while an entry is selected in the user list,
                // and its brush changes from C3 to C4 to show that.
                diy_expander.DataPanel.SelectionChanged += delegate (object sender1, SelectionChangedEventArgs e1)
                {
                    if (diy_expander.DataPanel.SelectedItem != null)
                    {
                        tb_del.IsEnabled = true;
                        TextBlockExtension.SetForegroundKey(tb_del, BrushKeys.C4);
                    }
                    else{
                        tb_del.IsEnabled = false;
                        TextBlockExtension.SetForegroundKey(tb_del, BrushKeys.C3);
                    }
                    return;
                };
             
                // Deleting goes through ExpanderItem.ItemDelete. Only when the item reports
                // IsDeleted is its pack name recorded and a success tip shown. The click is
                // reported through SendActionRightNow in either case.
                tb_del.MouseLeftButtonDown += delegate (object s1, System.Windows.Input.MouseButtonEventArgs e1)
                {
                    if (tb_del.IsEnabled)
                    {
                        object obj = diy_expander.DataPanel.SelectedItem;
                        if (obj != null && obj is ListBoxItem)
                        {
                            ExpanderItem expanderItem = ((obj as ListBoxItem).Content) as ExpanderItem;
                            expanderItem.ItemDelete();
                            if (expanderItem.IsDeleted)
                            {
                                this.list_remove_name.Add(expanderItem._pack_name);
                                show_error_tip("指标删除成功", false);
                            }                            
                            WeldalioBratenor.Current.SendActionRightNow(25100, PageNames.QuotationPage,
                                BratenorInputDevice.MouseInput, BratenorUserInput.Clicked, BratenorBurying.Multi_bury,
                                     "indexstore", "edit", "my", expanderItem._show_name, "remove");
                        }
                    }
                };


               TextBlock  tb1= new TextBlock()
                {
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Margin = new Thickness(6, 4, 0, 7),
                };
                tb1.Text = "新增";
                TextBlockExtension.SetForegroundKey(tb1, BrushKeys.C4);
                dp.Children.Add(tb1);
                DockPanel.SetDock(tb1, Dock.Right);
                // Opens the add dialog with an empty name and is_add set to true, so a confirmed
                // name becomes a new tab filled with str_tip.
                tb1.MouseLeftButtonDown += delegate (object s1, System.Windows.Input.MouseButtonEventArgs e1)
                {
                    OpenZhuFuDialog("新增指标","",true,null);
                    WeldalioBratenor.Current.SendActionRightNow(25100, PageNames.QuotationPage,
                                    BratenorInputDevice.MouseInput, BratenorUserInput.Clicked, BratenorBurying.Multi_bury,
                                    "indexstore", "edit", "add"); //指标商城-新增
                };

                tb = new TextBlock()
                {
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Margin = new Thickness(6, 4, 0, 7),
                };
                tb.Text = "自编指标：";
                TextBlockExtension.SetForegroundKey(tb, BrushKeys.DataUnchanged);
                dp.Children.Add(tb);
                DockPanel.SetDock(tb, Dock.Left);

                this.LeftPanel.Children.Add(dp);
                this.LeftPanel.Children.Add(diy_expander);

                
                // The chart group is obtained from the module host as a chart agent and asked for
                // a candle family group. It is then set up with a cross line, a fixed set of
                // indicator keys and no indicator panel.
                Weldalio.DataVisualization.Interface.IChartGroupAgent candle_chart_agent = Weldalio.Sdk.ModuleModel.ModuleHost.CreateWidget(Weldalio.Sdk.ModuleModel.WidgetKeys.RefactoryChartGroup) as Weldalio.DataVisualization.Interface.IChartGroupAgent;
                this.candleChartGroup = candle_chart_agent.MakeChartGroup(ChartFamily.candle) as Weldalio.Sdk.ModuleModel.Widget;
                this.candleChartGroup.CastGroup = Weldalio.Sdk.ModuleModel.WidgetGroups.InLayout;
                       
                (this.candleChartGroup as IRefactoryChartGroup).is_have_cross_line = true;
                (this.candleChartGroup as IRefactoryChartGroup).InitializeLayout();

                (this.candleChartGroup as IRefactoryChartGroup).AllIndicatorKeys = new HashSet<string>() { IndicatorKeys.CandlePack, IndicatorKeys.CandleMaPack, IndicatorKeys.CandleFunctionPack };
                (this.candleChartGroup as IRefactoryChartGroup).ShowIndicatorKeys = new HashSet<string>() { IndicatorKeys.CandleFunctionPack, IndicatorKeys.CandleMaPack };

                (this.candleChartGroup as IRefactoryChartGroup).menu_is_show_cross_line = true;
                (this.candleChartGroup as IRefactoryChartGroup).ShowIndicatorPanel = false;
                
                (this.candleChartGroup as ICandleAxisSettable).YAxisRow = 4;

                // Puts the group's formula pack into test mode before any code is handed to it.
                GetFormulaPack().IsTestMode = true;
               
                (this.candleChartGroup as ISecuritySettable).Security = new Security("USZA", "300033");

                this.candleChartGroup.BorderThickness = new Thickness(1);
                BorderExtension.SetBorderBrushKey(this.candleChartGroup, BrushKeys.L2);

                // The chart sits in grid_header and is revealed by expanding row0 through
                // ShowCandleChartGroup or UpdateTestState.
                this.grid_header.Children.Add(this.candleChartGroup);
                DockPanel.SetDock(this.candleChartGroup, Dock.Top);


                // Closes the tip popup and stops the timer, so each show_error_tip call shows for
                // one interval only.
                m_tip_timer.Tick += delegate (object sender1, EventArgs e1)
                {
                    m_tip_popup.IsOpen = false;
                    m_tip_timer.Stop();
                };


                // Drag support is attached once. Then a tab requested before the first load is
                // opened.
                InitTagDrop();
                LoadOpenTag();
            };
            
            // System list (IsUsers false, normal type) and user list (IsUsers true, diy type) are
            // built here, before the control loads.
            system_expander = ReloadItems("系统指标", false, ExpanderType.normal, parent_widget);
            diy_expander = ReloadItems("自编指标", true, ExpanderType.diy_type, parent_widget);

            // Subtracts 80 pixels of headers from the new height and splits the rest evenly
            // between the two lists, with 16 pixels less for the user list. For example, a height
            // of 680 gives 600, so the system list gets 300 and the user list gets 284.
            SizeChanged += delegate (object s1, SizeChangedEventArgs e1)
            {
                double all_height = e1.NewSize.Height - 40 - 40 ;
                int count = 2;
                system_expander.MaxHeight = all_height / count;
                diy_expander.MaxHeight = all_height / count - 16;
                return;
            };

            // The test controls start hidden and row0 collapsed. They appear only after a test run
            // or an explicit open.
            closepad.Visibility = System.Windows.Visibility.Collapsed;
            btn_result.Visibility = System.Windows.Visibility.Collapsed;
            this.grid_spliter.Visibility = System.Windows.Visibility.Collapsed;

            this.row0.Height = new GridLength(0);
            this.is_row0_open = false;
            // Toggles the test row using is_row0_open, then reports the click with the current
            // tab's first TextBlock text when one exists. OnCloseImageClick also raises this Click
            // to collapse the row.
            closepad.Click += delegate (object sender, RoutedEventArgs e)
            {
                if (is_row0_open)
                {
                    CloseClosePad();
                }
                else
                {
                    ShowCandleChartGroup();
                }

                TextBlock text=Weldalio.Sdk.Util.LogicTreeHelpers.FindLogicChildren<TextBlock>(CurSelectedButton).FirstOrDefault();
                if(text!=null)
                {
                    WeldalioBratenor.Current.SendActionRightNow(25100, PageNames.QuotationPage,
                                    BratenorInputDevice.MouseInput, BratenorUserInput.Clicked, BratenorBurying.Multi_bury,
                                    "indexstore", "edit", "my", text.Text, "test", "close");
                }
            };

            WeldalioWindow test_window = null;
            // Toggles by comparing the button's caption. Opening hosts gridbox in a new resizable
            // window owned by this control's window, and closing calls Close on that window.
            btn_result.Click += delegate (object sender, RoutedEventArgs e)
            {
                if (btn_result.Content.ToString() == "查看计算结果")
                {
                    btn_result.Content = "关闭计算结果";
                    test_window = new WeldalioWindow(true, true)
                    {
                        Content = this.gridbox,
                        Owner = WeldalioWindow.GetParentWindow(this),
                        Width = 510,
                        Height = 720,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    };
                    test_window.Focus();
                    test_window.ResizeMode = ResizeMode.CanResize;
                    test_window.Loaded += delegate (object sender4, RoutedEventArgs e4)
                    {
                        test_window.SetTitleContent("计算结果");
                        test_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                        test_window.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
                        test_window.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;
                        test_window.CaptionBar.logo_image_box.Visibility = System.Windows.Visibility.Collapsed;
                        // Double clicks on the caption bar are swallowed.
                        test_window.CaptionBar.PreviewMouseDoubleClick += delegate (object sender2, System.Windows.Input.MouseButtonEventArgs e2)
                        {
                            e2.Handled = true;
                        };
                    };
                    // Unloading detaches gridbox so it can be hosted again next time, and resets
                    // the caption so the next click opens a new window.
                    test_window.Unloaded += delegate (object sender3, RoutedEventArgs e3)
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
                        test_window.Close();
                }
            };

            // IsBtnClick is a guard shared with the apply handler, so a second click while one run
            // is awaiting is ignored. Every return path resets the guard, including a failed
            // content security check.
            btnTest.Click += async (sender, e) =>
            {
                if (IsBtnClick)
                {
                    return;
                }
                IsBtnClick = true;
                if (!await Weldalio.Sdk.ContentSecurity.ContentSecurityTip.ContentSecurityTipAsync(Weldalio.Sdk.ContentSecurity.SecurityAppId.DIY_INDCETOR,
                    CurSelectedEditor.Text, CurSelectedEditor))
                {
                    IsBtnClick = false;
                    return;
                }
                try
                {
                    // The test row is opened before plotting, so the chart is visible while the
                    // run happens.
                    ShowCandleChartGroup();
                    var package = GetFormulaPack();
                    if (package != null && CurSelectedEditor != null)
                    {
                        package.isLoadedPythonCode = false;
                        package.CurFuncEditor = this;
                        package.EditorPythonCode = CurSelectedEditor.Text;

                        await DoCandlePlot();
                    }
                      
                }
                catch (Exception ex)
                {
                    HandleErrorMessage(ex.Message);
                }
                finally
                {
                    IsBtnClick = false;
                }
            };

            // Apply needs a mapping for the current tab. It runs the same plot as Test, but also
            // resets isRunFinish first, and reports the apply through SendActionRightNow.
            this.btnApplyZhuTu.Click += async (sender, e) =>
            {
                if (IsBtnClick)
                {
                    return;
                }
                IsBtnClick = true;

                ExpanderItem ExpandItem;
                if (!this.dic_btn_to_expanderitem.TryGetValue(this.CurSelectedButton, out ExpandItem))
                {
                    IsBtnClick = false;
                    return;
                }
                if (ExpandItem != null)
                {
                    if (!await Weldalio.Sdk.ContentSecurity.ContentSecurityTip.ContentSecurityTipAsync(Weldalio.Sdk.ContentSecurity.SecurityAppId.DIY_INDCETOR,
                        CurSelectedEditor.Text, CurSelectedEditor))
                    {
                        IsBtnClick = false;
                        return;
                    }
                    string show_name = ExpandItem._show_name;

                    try
                    {
                        var package = GetFormulaPack();
                        if (package != null && CurSelectedEditor != null)
                        {
                            package.isLoadedPythonCode = false;
                            package.CurFuncEditor = this;
                            package.EditorPythonCode = CurSelectedEditor.Text;
                            package.isRunFinish = false;
                            await DoCandlePlot();
                        }
                        WeldalioBratenor.Current.SendActionRightNow(25100, PageNames.QuotationPage,
                                BratenorInputDevice.MouseInput, BratenorUserInput.Clicked, BratenorBurying.Multi_bury,
                                "indexstore", "edit", "my", show_name, "apply");
                    }
                    catch (Exception ex)
                    {
                        HandleErrorMessage(ex.Message);
                    }
                    finally
                    {
                        IsBtnClick = false;
                    }
                    // Saving happens only when the run left TextState empty or at the test-success
                    // text, so compile errors and the timeout message skip it. save_txt is false
                    // here, so the non-txt path is written and the pack name is registered in
                    // UserCustomPythonPackNameList.
                    if (string.IsNullOrEmpty(TextState.Text) || TextState.Text == "测试成功")
                    {
                        this.SaveIndicator(this.CurSelectedButton, "应用成功。\r\n已将该指标添加至我的指标列表。", false);
                    }
                }
            };

            // Unlike test and apply, this handler has no IsBtnClick guard. It passes the security
            // check and then saves through the txt path (save_txt true).
            btnSave.Click += async (sender, e) =>
            {
                if (this.CurSelectedButton == null)
                {
                    return;
                }

                if (!await Weldalio.Sdk.ContentSecurity.ContentSecurityTip.ContentSecurityTipAsync(Weldalio.Sdk.ContentSecurity.SecurityAppId.DIY_INDCETOR,
                    CurSelectedEditor.Text, CurSelectedEditor))
                {
                    return;
                }

                SaveIndicator(this.CurSelectedButton,"保存成功", true);
            };


            // Ctrl+S saves the current tab the same way as the save button but without the content
            // security step. Marking it handled in the preview phase stops the keystroke from
            // reaching the editor.
            this.PreviewKeyDown += delegate (object sender, System.Windows.Input.KeyEventArgs e)
            {
                if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) || e.KeyboardDevice.IsKeyDown(Key.RightCtrl))
                {
                    if (e.KeyboardDevice.IsKeyDown(Key.S))
                    {
                        if (this.CurSelectedButton == null)
                        {
                            return;
                        }
                        SaveIndicator(this.CurSelectedButton, "保存成功", true);
                        e.Handled = true;
                    }
                }
            };


            //教程
            try
            {
                BitmapImage logo = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "res/FuncEditor/Tip1.png"));
                System.Windows.Controls.Image img1 = new System.Windows.Controls.Image();
                img1.Source = logo;
                br_tip1.Content = img1;
                br_tip1.Background = Factory.CreateFrozenSolidColorBrush(Color.FromRgb(247, 244, 237));
                tip_canvas.Children.Add(br_tip1);

                logo = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "res/FuncEditor/Tip2.png"));
                System.Windows.Controls.Image img11 = new System.Windows.Controls.Image();
                img11.Source = logo;
                br_tip2.Content = img11;
                br_tip2.Background = Factory.CreateFrozenSolidColorBrush(Color.FromRgb(247, 244, 237));
                tip_canvas.Children.Add(br_tip2);

                logo = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "res/FuncEditor/Tip3.png"));
                System.Windows.Controls.Image img2 = new System.Windows.Controls.Image();
                img2.Source = logo;
                br_tip3.Content = img2;
                br_tip3.Background = Factory.CreateFrozenSolidColorBrush(Color.FromRgb(247, 244, 237));
                tip_canvas.Children.Add(br_tip3);
                // Clicking the third tutorial image opens a help page in the browser and reports
                // that click.
                br_tip3.MouseLeftButtonDown += delegate (object sender, MouseButtonEventArgs e)
                {
                    ExplorerHelper.OpenHttp(@"http://help.example/platform/html/help-api-yuan.html?t=-10#843/0");
                    WeldalioBratenor.Current.SendActionRightNow(25100, PageNames.QuotationPage,
                                    BratenorInputDevice.MouseInput, BratenorUserInput.Clicked, BratenorBurying.Multi_bury,
                                    "indexstore", "edit", "help"); //指标商城-帮助文档入口
                };
                br_tip3.MouseEnter += delegate (object sender, MouseEventArgs e)
                {
                    this.Cursor = System.Windows.Input.Cursors.Hand;
                };
                br_tip3.MouseLeave += delegate (object sender, MouseEventArgs e)
                {
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                };

                //删除指标教程的图
               
                logo = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "res/FuncEditor/Tip4.png"));
                   // br_tip4 is added to the canvas before its image is assigned. Its content is
                   // set a few lines below.
                   this.tip_canvas.Children.Add(br_tip4);

                System.Windows.Controls.Image image_tip4 = new System.Windows.Controls.Image();
                image_tip4.Source = logo;
                br_tip4.Content = image_tip4;
                br_tip4.Background = Factory.CreateFrozenSolidColorBrush(Color.FromRgb(247, 244, 237));
              

                //放到Grid中
                grid.Children.Add(this.tip_canvas);
                tip_canvas.Background = Factory.CreateFrozenSolidColorBrush(Color.FromRgb(247, 244, 237));
                // Positions are fixed at x = 85 with tops of 127, 170, 235 and 300, reapplied
                // whenever the canvas resizes.
                tip_canvas.SizeChanged += delegate (object sender, SizeChangedEventArgs e)
                {
                    Canvas.SetLeft(br_tip1, 85);
                    Canvas.SetTop(br_tip1, 127);
                    Canvas.SetLeft(br_tip2, 85);
                    Canvas.SetTop(br_tip2, 170);
                    Canvas.SetLeft(br_tip3, 85);
                    Canvas.SetTop(br_tip3, 235);

                    //删除指标教程
                    Canvas.SetLeft(br_tip4, 85);
                    Canvas.SetTop(br_tip4, 300);
                };
                can.Visibility = System.Windows.Visibility.Hidden;

            }
            catch (Exception e) //捕获该线程的异常
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = "FuncEditor",
                    Business = "FuncEditor",
                }, e);
            }
        }

        /// <summary>
        /// Makes the embedded chart group visible when the toggle is checked.
        /// </summary>
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            this.candleChartGroup.Visibility = System.Windows.Visibility.Visible;
        }


        /// <summary>
        /// Opens the test area: row0 grows to 200, row1 becomes a 1-pixel splitter row, and
        /// closepad switches to its "close test" caption.
        /// </summary>
        private void ShowCandleChartGroup()
        {
            this.closepad.Visibility = System.Windows.Visibility.Visible;
            this.grid_spliter.Visibility = System.Windows.Visibility.Visible;
            this.row1.Height = new GridLength(1);
            this.closepad.Content = "关闭测试";
            this.row0.Height = new GridLength(200);
            this.is_row0_open = true;
        }

        /// <summary>
        /// Deletes every variant path of a user pack before a save rewrites it. Counts i from 0 to
        /// 7, turns each value into three bits (is_mainpack, save_txt, isMyLanguage) and deletes
        /// that non-system path. For example, i = 5 gives "101", so main pack is true, txt is false
        /// and my-language is true.
        /// </summary>
        private static void RemoveOldFile(string pack_name)
        {
            int bit_count = 3;
            for (int i = 0; i < Math.Pow(2, bit_count); i++)
            {
                bool[] args = ConvertStrToBoolArr(Convert.ToString(i, 2).PadLeft(bit_count, '0'), bit_count);
                DeleteFile(pack_name, false, args[0], args[1], args[2]);
            }
        }

        /// <summary>
        /// Maps each character to a bool, with '0' as false and anything else as true. The string
        /// must not be longer than paramCount; RemoveOldFile's PadLeft gives exactly three
        /// characters for values below 8.
        /// </summary>
        static bool[] ConvertStrToBoolArr(string str, int paramCount)
        {
            bool[] boolArr = new bool[paramCount];
            int cur = 0;
            foreach (char item in str)
            {
                boolArr[cur++] = (item != '0');
            }
            return boolArr;
        }
        /// <summary>
        /// Resolves the path for one combination of flags and deletes it. An empty path means there
        /// is nothing to remove.
        /// </summary>
        static void DeleteFile(string pack_name, bool is_system, bool is_mainpack, bool save_txt, bool isMyLanguage)
        {
            string old_path = IndicatorFileManager.GetFormulaIndicatorPath
                   (pack_name, true, is_system, is_mainpack, save_txt, isMyLanguage);

            if (string.IsNullOrEmpty(old_path))
            {
                return;
            }

            Weldalio.Util.WeldalioFileHelper.Delete(old_path);
        }

        /// <summary>
        /// Copies the pending item's flags into a new ExpanderItem, opens it as a tab, then selects
        /// and scrolls to the matching entry in the user list. The field is cleared at the end even
        /// when it was already null.
        /// </summary>
        private void LoadOpenTag()
        {
            if (this.open_when_start_up_item != null)
            {
                string packname = this.open_when_start_up_item._pack_name;
                string showName = this.open_when_start_up_item._show_name;
                ExpanderItem expandItem = new ExpanderItem(packname, showName, !(this.open_when_start_up_item.IsDiyPack),
                    this.open_when_start_up_item.IsMainPack, this.open_when_start_up_item._ExpanderType);

                expandItem.IsTxt = this.open_when_start_up_item.IsTxt;
                expandItem.IsFromIndexMarket = this.open_when_start_up_item.IsFromIndexMarket;
                OpenNewTag(packname, showName, expandItem);
                foreach (var item in this.diy_expander.DataPanel.Items)
                {
                    // Assumes every entry of the user list is a ListBoxItem.
                    ListBoxItem list = item as ListBoxItem;
                    if (list.Content is ExpanderItem && (list.Content as ExpanderItem)._pack_name == packname)
                    {
                        this.diy_expander.DataPanel.SelectedItem = item;
                        this.diy_expander.DataPanel.ScrollIntoView(item);
                        break;
                    }
                }
            }
            this.open_when_start_up_item = null;
        }

        /// <summary>
        /// Set while a test or apply run is awaiting, so neither handler starts a second run.
        /// </summary>
        public bool IsBtnClick { get; set; }

        /// <summary>
        /// Called with the run's result table. If the pack's isRunFinish is still false and the
        /// editor has text, the run is reported as timed out. Otherwise it reports success, opens
        /// the test row and result button, and resets isRunFinish so the next run starts
        /// unfinished.
        /// </summary>
        public void UpdateTestState(System.Data.DataTable data_table)
        {
            Weldalio.DataVisualization.Interface.IFormulaGettable formulaPackage = GetFormulaPack();
            this.gridbox.ItemsSource = data_table.DefaultView;
            if (!formulaPackage.isRunFinish && !string.IsNullOrEmpty(CurSelectedEditor.Text))
            {
                this.TextState.Text = "指标运行超时！";
                this.TextState.ToolTip = null;
            }
            else
            {
                this.TextState.Text = "测试成功";
                this.TextState.ToolTip = null;
                this.closepad.Visibility = System.Windows.Visibility.Visible;
                this.btn_result.Visibility = System.Windows.Visibility.Visible;
                this.closepad.Content = "关闭测试";
                if (!this.is_row0_open)
                {
                    this.row0.Height = new GridLength(200);
                    this.is_row0_open = true;
                }
                this.row1.Height = new GridLength(1);
                this.grid_spliter.Visibility = System.Windows.Visibility.Visible;

                formulaPackage.isRunFinish = false;
            }
        }

        /// <summary>
        /// Writes the tab's editor text to disk. Market indicators, read-only editors and tabs with
        /// no mapping are skipped. The unsaved mark is cleared only after the write succeeds.
        /// </summary>
        private void SaveIndicator(TagButton tagButton, string str_show_text, bool save_txt)
        {
            // A null tab, or a tab missing from either dictionary, returns at once.
            if (tagButton == null)
            {
                return;
            }

            ExpanderItem expandItem;
            TextEditor editor;
            if (this.dic_btn_to_expanderitem.TryGetValue(tagButton, out expandItem) &&
                this.dic_btn_to_editor.TryGetValue(tagButton, out editor))
            {
                if (expandItem.IsFromIndexMarket || editor.IsReadOnly)
                    return;
            }
            else
                return;

            // Only user (diy) packs are written. Every old variant path is deleted first, so the
            // pack exists under exactly one file name.
            if (expandItem.IsDiyPack)
            {
                string pack_name = expandItem._pack_name;
                RemoveOldFile(pack_name);

                WeldalioBratenor.Current.SendActionRightNow(25100, PageNames.QuotationPage,
                    BratenorInputDevice.MouseInput, BratenorUserInput.Clicked, BratenorBurying.Multi_bury,
                   "indexstore", "edit", "my", pack_name, "draftsave");

                // The target path depends on IsMainPack, save_txt and the language flag. For
                // example, Save writes the txt variant, while apply writes the non-txt one.
                string coustomPath =IndicatorFileManager.GetFormulaIndicatorPath
                    (pack_name, true, false, expandItem.IsMainPack, save_txt, expandItem.IsMyLanguageSyntax);

                if (string.IsNullOrEmpty(coustomPath))
                {
                    return;
                }

                try
                {
                    string path_only = Path.GetDirectoryName(coustomPath);
                    if (!Directory.Exists(path_only))
                    {
                        Directory.CreateDirectory(path_only);
                    }
                    // FileMode.Create truncates an existing file. The text is written as UTF-8
                    // through StreamWriter, which adds a byte order mark.
                    using (FileStream fs = new FileStream(coustomPath, FileMode.Create))
                    {
                        using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.UTF8))
                        {
                            sw.Write(editor.Text);
                            sw.Close();
                        }
                    }
                    if (tagButton.IsUnSave)
                    {
                        tagButton.IsUnSave = false;
                    }
                    // The list entry for this pack is removed and re-added through
                    // diy_expander.Add, so it carries the current IsTxt and chart flags. Its name
                    // is recorded in list_remove_name.
                    ListBoxItem remove_item = null;
                    foreach (var item in this.diy_expander.DataPanel.Items)
                    {
                        ListBoxItem list = item as ListBoxItem;

                        if (list.Content is ExpanderItem && (list.Content as ExpanderItem)._pack_name == pack_name)
                        {
                            this.list_remove_name.Add(pack_name);
                            remove_item = list;
                            break;
                        }
                    }
                    if (remove_item != null)
                    {
                        this.diy_expander.DataPanel.Items.Remove(remove_item);
                        this.diy_expander.DiyItemPanleList.Remove(remove_item.Content as ExpanderItem);
                    }
                    ExpanderItem new_expand = this.diy_expander.Add(pack_name, pack_name, false, expandItem.IsMainPack, false, expandItem.IsFromIndexMarket, expandItem.IsMyLanguageSyntax);
                    new_expand.IsTxt = save_txt;

                    // Only non-txt saves register the pack name, and a name already in
                    // UserCustomPythonPackNameList is not added twice.
                    if (!save_txt && !system_variable_instance.instance.UserCustomPythonPackNameList.Contains(pack_name))
                    {
                        system_variable_instance.instance.UserCustomPythonPackNameList.Add(pack_name);
                    }

                    // An empty message suppresses the confirmation tip, which is otherwise
                    // anchored above CurSelectedEditor.
                    if (string.IsNullOrEmpty(str_show_text))
                    {
                        return;
                    }
                    Weldalio.Sdk.Tip.TippBox.Show("", str_show_text, CurSelectedEditor, PlacementMode.Top);
                }
                catch (Exception e)
                {
                    Weldalio.Core.Protocols.Logger.Error("Pythone指标保存失败。" + e.ToString(), true);
                    BanTip("保存失败！", WeldalioWindow.GetParentWindow(this));
                }
            }
        }

        /// <summary>
        /// Variant of the save used by the add dialog when the new indicator has no tab of its own
        /// to save from. It writes the str_tip template rather than editor text. It skips the
        /// market and read-only checks and touches no tab's unsaved mark.
        /// </summary>
        private void SaveIndicator(ExpanderItem expandItem, string str_show_text, bool save_txt)
        {
            if (expandItem.IsDiyPack)
            {
                string pack_name = expandItem._pack_name;
                RemoveOldFile(pack_name);

                string coustomPath = IndicatorFileManager.GetFormulaIndicatorPath
                    (pack_name, true, false, expandItem.IsMainPack, save_txt, expandItem.IsMyLanguageSyntax);

                if (string.IsNullOrEmpty(coustomPath))
                {
                    return;
                }

                try
                {
                    string path_only = Path.GetDirectoryName(coustomPath);
                    if (!Directory.Exists(path_only))
                    {
                        Directory.CreateDirectory(path_only);
                    }
                    using (FileStream fs = new FileStream(coustomPath, FileMode.Create))
                    {
                        using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.UTF8))
                        {
                            sw.Write(str_tip);
                            sw.Close();
                        }
                    }
                    ListBoxItem remove_item = null;
                    foreach (var item in this.diy_expander.DataPanel.Items)
                    {
                        ListBoxItem list = item as ListBoxItem;
                        if (list.Content is ExpanderItem && (list.Content as ExpanderItem)._pack_name == pack_name)
                        {
                            this.list_remove_name.Add(pack_name);

                            remove_item = list;
                            break;
                        }
                    }
                    if (remove_item != null)
                    {
                        this.diy_expander.DataPanel.Items.Remove(remove_item);
                        this.diy_expander.DiyItemPanleList.Remove(remove_item.Content as ExpanderItem);
                    }
                    ExpanderItem new_expand = this.diy_expander.Add(pack_name, pack_name, false, expandItem.IsMainPack, false, expandItem.IsFromIndexMarket, expandItem.IsMyLanguageSyntax);
                    new_expand.IsTxt = save_txt;

                    if (!save_txt && !system_variable_instance.instance.UserCustomPythonPackNameList.Contains(pack_name))
                    {
                        system_variable_instance.instance.UserCustomPythonPackNameList.Add(pack_name);
                    }

                    if (string.IsNullOrEmpty(str_show_text))
                    {
                        return;
                    }
                    Weldalio.Sdk.Tip.TippBox.Show("", str_show_text, CurSelectedEditor, PlacementMode.Top);
                }
                catch (Exception e)
                {
                    Weldalio.Core.Protocols.Logger.Error("Pythone指标保存失败。" + e.ToString(), true);
                    BanTip("保存失败！", WeldalioWindow.GetParentWindow(this));
                }
            }
        }

        /// <summary>
        /// Prompts once for each tab with unsaved changes. Choosing Save runs the security check on
        /// CurSelectedEditor's text and then saves that tab through the txt path. Declining
        /// continues, but closing the prompt with its close button, or failing the check, returns
        /// false to cancel. It returns true once every tab is resolved.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> CheckHasUnSave()
        {
            foreach (var item in this.list_tagbutton)
            {
                if (item.IsUnSave)
                {
                    WeldalioWindow notifyBox = CommonPackName.MakeNotifyBox(
                        "是否要保存对指标\"" + item.text + "\"的修改？\r\n如果不保存，更改的内容将丢失", 
                        "Common.DialogSave", 
                        "Common.DialogNotSave");
                    bool? result = notifyBox.ShowDialog();
                    if (result.Value == true)
                    {//保存
                        if (!await Weldalio.Sdk.ContentSecurity.ContentSecurityTip.ContentSecurityTipAsync(Weldalio.Sdk.ContentSecurity.SecurityAppId.DIY_INDCETOR,
                            CurSelectedEditor.Text, CurSelectedEditor))
                        {
                            return false;
                        }
                        this.SaveIndicator(item, "保存成功", true);
                    }
                    else
                    {
                        if (notifyBox.CloseButton.IsMouseOver)
                        {//右上角关闭，不保存
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Connects an expander's image click, selection, update and delete events to this
        /// control's handlers. The Loaded handler calls it for both lists.
        /// </summary>
        private void AddHandlerToExpander(Expander expand)
        {
            expand.ClickImageHandler += new RoutedEventHandler(this.OnItemImageClick);
            expand.SelChangeHandler += new RoutedEventHandler(this.OnItemClick);
            expand.UpdateHandler += new RoutedEventHandler(this.Update);
            expand.DeleteHandler += new RoutedEventHandler(this.OnItemDelete);
        }

        /// <summary>
        /// 加载指标时关闭
        /// </summary>
        /// <param name="list"></param>
        public void UpdatePanelTag(List<string> list)
        {
            // Closes every tab whose name is in list without the save prompt. OnCloseImageClick
            // reaches no await when IsUnSave is false, so the tab is already gone on return, and
            // i-- recheck the index that the next tab moved into. For example, tabs [a, b, c] with
            // list {a, b}: closing a at 0 moves b to 0, so it is checked next.
            for(int i=0;i<list_tagbutton.Count;i++)
            {
                TagButton temp = null;
                if (list.Contains(list_tagbutton[i].text))
                    temp = list_tagbutton[i];
                if (temp != null)
                {
                    temp.IsUnSave = false; //否则关闭窗口时会触发保存提示
                    OnCloseImageClick(temp);
                    if (!list_tagbutton.Contains(temp))
                        i--;
                }
            }
        }

        //重命名的时候要改掉原来panel里面的名子
        public void UpdatePyText(string name)
        {
            // Closes any tab named name without prompting, then drops any remaining editor mapping
            // whose tab has that name.
            TagButton temp = null;
            for (int i = 0; i < list_tagbutton.Count; i++)
            {
                if (list_tagbutton[i].text == name)
                    temp = list_tagbutton[i];
                if (temp != null)
                {
                    temp.IsUnSave = false; //否则关闭窗口时会触发保存提示
                    OnCloseImageClick(temp);
                }
            }

            foreach (var item in this.dic_btn_to_editor.Keys)
            {
                if (item.text == name)
                {
                    temp = item;
                    break;
                }
            }
            if (temp != null && this.dic_btn_to_editor.ContainsKey(temp))
            {
                this.dic_btn_to_editor.Remove(temp);
            }
        }


        /// <summary>
        /// Reuses an existing tab when one has the same show name. Otherwise it adds a tab, up to
        /// eight. System packs share TipEditor, while each diy pack gets a new highlighted editor
        /// loaded from disk. Every path hides all editors and the tutorial canvas first and
        /// collapses the test row.
        /// </summary>
        public void OpenNewTag(string packname, string showName, ExpanderItem expandItem, bool is_new_add = false)
        {
            //所有控件置为未选中
            //先看看panel里面是否已包含了这个编辑器
            TagButton same_button = null;
            foreach (var item in this.list_tagbutton)
            {
                if (item.text == showName)
                {
                    same_button = item;
                }
                else
                {
                    item.IsChecked = false;
                }
            }
            //把所有编辑器设置为不可见
            foreach (var item in this.list_editor)
            {
                item.Visibility = System.Windows.Visibility.Collapsed;
            }
            this.TipEditor.Visibility = System.Windows.Visibility.Collapsed;
            tip_canvas.Visibility = System.Windows.Visibility.Collapsed;

            // Save stays enabled only for a newly added indicator, whose template text is unsaved
            // from the start.
            if(!is_new_add)
                this.btnSave.IsEnabled = false;

            // Existing tab: its ExpanderItem is replaced with the new one, it becomes current, and
            // its text is pushed into the pack's pythonCode. Test and apply are enabled only for
            // diy packs, overriding what SetEditorCanOrNotSee set.
            if (same_button != null)
            {
                TextEditor value = null;
                if (this.dic_btn_to_editor.TryGetValue(same_button, out value))
                {
                    //替换掉当前指标的完整信息
                    this.dic_btn_to_expanderitem[same_button] = expandItem;

                  

                    this.CurSelectedButton = same_button;
                    this.CurSelectedEditor = value;
                    var package = GetFormulaPack();
                    package.pythonCode = value.Text;
                    value.Visibility = System.Windows.Visibility.Visible;
                    SetEditorCanOrNotSee(expandItem);
                    same_button.IsChecked = true;
                    value.TextArea.Focus();
                    this.btnSave.IsEnabled = false;//切换编辑器后不需要再编辑。

                   
                    if (!expandItem.IsDiyPack)
                    {
                        this.btnTest.IsEnabled = false;
                        this.btnApplyZhuTu.IsEnabled = false;
                    }
                    else
                    {
                        this.btnTest.IsEnabled = true;
                        this.btnApplyZhuTu.IsEnabled = true;
                    }
                    CloseClosePad();

                    return;
                }
            }
            // The limit is eight tabs. Because every editor was just hidden, the current editor
            // and tab are shown and checked again before the limit tip appears.
            if (this.list_tagbutton.Count >= 8)
            {
                this.CurSelectedEditor.Visibility = System.Windows.Visibility.Visible;
                this.CurSelectedButton.IsChecked = true;
                Weldalio.Sdk.Tip.TippBox.Show("Common.TipBox.ReachMaxTab", null, PlacementMode.MousePoint);//盘口最多可以开启8个指标，已达到最大数量
                return;
            }
            TagButton tag1 = new TagButton(showName)
            {
                Width = 82,
                Height = 26,
                VerticalAlignment= System.Windows.VerticalAlignment.Bottom
            };

            // Presses on the close image are left to that image's own handler. Other presses
            // switch to this tab if it is not already checked and clear any error-line highlight
            // (-1) in its editor.
            tag1.PreviewMouseDown += delegate (object sender2, MouseButtonEventArgs e2)
            {
                if (tag1 == null || tag1.close_image == null || tag1.close_image.IsMouseOver)
                {
                    return;
                }
                e2.Handled = true;
                if (!tag1.IsChecked)
                {
                    TagButton btn = sender2 as TagButton;
                    if (btn == null)
                        return;
                    CheckTagButton(btn, expandItem);
                      
                    TextEditor edi = null;
                    if (this.dic_btn_to_editor.TryGetValue(btn, out edi))
                    {
                        edi.HighLightErrLine(-1);
                    }
                }
            };

            // Closing runs through OnCloseImageClick. Exceptions from it are reported to the APM
            // center rather than thrown out of the event.
            tag1.close_image.PreviewMouseDown += delegate (object sender2, MouseButtonEventArgs e2)
            {
                e2.Handled = true;
                try
                {
                    OnCloseImageClick(tag1);      
                }
                catch (Exception e) //捕获该线程的异常
                {
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                    {
                        WidgetName = "FuncEditor",
                        Business = "PreviewMouseDown",
                        Message = "tag1.close_image.PreviewMouseDown"
                    }, e);
                }
            };

            tag1.IsChecked = true;
            this.CurSelectedButton = tag1;
            this.panel_tag.Children.Add(tag1);
            this.list_tagbutton.Add(tag1);

            CloseClosePad();

            if (!expandItem.IsDiyPack)
            {
                this.btnTest.IsEnabled = false;
                this.btnApplyZhuTu.IsEnabled = false;
                this.btnSave.IsEnabled = false;
            }
            else
            {
                this.btnTest.IsEnabled = true;
                this.btnApplyZhuTu.IsEnabled = true;
            }

            // System packs show the shared TipEditor under the overlay, and the pack's pythonCode
            // is cleared.
            if (!expandItem.IsDiyPack)
            {
                this.TipEditor.Visibility = System.Windows.Visibility.Visible;
                this.CurSelectedEditor = this.TipEditor;
                this.dic_btn_to_editor[tag1] = this.TipEditor;
                SetEditorCanOrNotSee(expandItem);
                this.dic_btn_to_expanderitem[tag1] = expandItem;
                GetFormulaPack().pythonCode = "";
                this.TipEditor.Focus();
            }
            else
            {
                // A diy pack whose show name is in the user's market config is flagged as
                // market-sourced, and its editor is made read-only below.
                if(IndicatorFileManager.MarketIndexCollection(System.IO.Path.Combine(IndicatorFileManager.BaseDir,
                        "users", Weldalio.Sdk.Helpers.GetCurUserName(), "UserIndexConfig.xml")).Contains(expandItem._show_name))
                {
                    expandItem.IsFromIndexMarket = true;
                }

                // Highlighting comes from the embedded
                // IndicatorManager.PythonCustomHighlighting.xshd resource. If the stream is
                // missing, InvalidOperationException is thrown out of this method after the tab
                // was already added.
                TextEditor new_editor = new TextEditor();
                new_editor.IsUpper = false;
                using (Stream s = typeof(FuncEditor).Assembly.
                        GetManifestResourceStream(typeof(FuncEditor), "IndicatorManager.PythonCustomHighlighting.xshd"))
                {
                    if (s == null)
                        throw new InvalidOperationException("Could not find embedded resource");
                    using (System.Xml.XmlReader reader = new System.Xml.XmlTextReader(s))
                    {
                        IHighlightingDefinition ihd = HighlightingLoader.Load(reader,
                            (ICSharpCode.AvalonEdit.Highlighting.IHighlightingDefinitionReferenceResolver)HighlightingManager.Instance);
                        new_editor.SyntaxHighlighting = ihd;
                    }
                }
                new_editor.ShowLineNumbers = true;
                new_editor.FontFamily = new FontFamily("Consolas");
                new_editor.Background = new SolidColorBrush(Color.FromRgb(247, 244, 237));
                this.grid.Children.Add(new_editor);
                this.list_editor.Add(new_editor);
                this.dic_btn_to_expanderitem[tag1] = expandItem;
                //加载当前编辑器
                this.CurSelectedEditor = new_editor;
                LoadEditorContent(packname, new_editor, expandItem, expandItem.IsTxt);
                this.dic_btn_to_editor[tag1] = new_editor;

                // Keeps read-only if LoadEditorContent set it after a read failure, and adds
                // read-only for market packs. SaveIndicator skips read-only editors.
                new_editor.IsReadOnly = new_editor.IsReadOnly || expandItem.IsFromIndexMarket;
               

                // A new indicator replaces the loaded text with the template and is marked unsaved
                // explicitly, because TextChanged is not yet subscribed.
                if (is_new_add)
                {
                    new_editor.Text = str_tip;
                    tag1.IsUnSave = true;
                }
                 this.GetFormulaPack().pythonCode = new_editor.Text;
                new_editor.Loaded += delegate (object sender, RoutedEventArgs e)
                {
                    new_editor.TextArea.Focus();
                };

                // From now on any edit marks the tab unsaved and enables Save.
                new_editor.TextChanged += delegate (object sender, EventArgs e)
                {
                    tag1.IsUnSave = true;
                    this.btnSave.IsEnabled = true;
                };

            }
        }

        /// <summary>
        /// Asks about unsaved changes as CheckHasUnSave does. Saving first requires the security
        /// check on CurSelectedEditor. Closing the prompt with its close button, or a failed check,
        /// leaves the tab open.
        /// </summary>
        private async void OnCloseImageClick(TagButton tag1)
        {
            if (tag1 == null || list_tagbutton == null)
            {
                return;
            }

            if (tag1.IsUnSave)
            {
                WeldalioWindow notifyBox = CommonPackName.MakeNotifyBox(
                    "是否要保存对指标\"" + tag1.text + "\"的修改？\r\n如果不保存，更改的内容将丢失",
                    "Common.DialogSave",
                    "Common.DialogNotSave");
                bool? result = notifyBox.ShowDialog();
                if (result.Value == true)
                {//保存
                    if (!await Weldalio.Sdk.ContentSecurity.ContentSecurityTip.ContentSecurityTipAsync(Weldalio.Sdk.ContentSecurity.SecurityAppId.DIY_INDCETOR,
                        CurSelectedEditor.Text, CurSelectedEditor))
                    {
                        return;
                    }

                    this.SaveIndicator(tag1, "保存成功", true);
                }
                else
                {
                    if (notifyBox.CloseButton.IsMouseOver)
                    {//右上角关闭，不保存
                        return;
                    }
                }
            }
            // If the test row is open, a Click is raised on closepad. Its handler collapses the
            // row and reports the close.
            if (this.row0.Height != new GridLength(0))
            {
                MouseButtonEventArgs args = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
                {
                    RoutedEvent = ButtonBase.ClickEvent
                };
                closepad.RaiseEvent(args);
            }

            // The index is taken before removal so a neighbouring tab can be selected afterwards.
            int remove_index = this.list_tagbutton.IndexOf(tag1);
            this.list_tagbutton.Remove(tag1);
            this.panel_tag.Children.Remove(tag1);

            TextEditor edi = null;
            // The tab's editor leaves list_editor, and only a diy editor leaves grid, since
            // TipEditor is shared. The hide steps elsewhere collapse TipEditor directly, so it
            // still hides after leaving the list.
            if (this.dic_btn_to_editor.TryGetValue(tag1, out edi))
            {
                edi.Visibility = System.Windows.Visibility.Collapsed;
                this.list_editor.Remove(edi);
                if (edi != this.TipEditor)
                    this.grid.Children.Remove(edi);
                edi = null;
            }
            this.dic_btn_to_editor.Remove(tag1);
            this.dic_btn_to_expanderitem.Remove(tag1);
            tag1 = null;

            // With no tabs left the buttons, overlay and status are reset and the tutorial canvas
            // shows again.
            if (this.list_tagbutton.Count <= 0)
            {
                this.TipEditor.Visibility = System.Windows.Visibility.Collapsed;
                this.btnTest.IsEnabled = false;
                this.btnApplyZhuTu.IsEnabled = false;
                this.btnSave.IsEnabled = false;
                tb_cannotsee.Visibility = System.Windows.Visibility.Collapsed;
                can.Visibility = System.Windows.Visibility.Collapsed;
                this.TextState.Text = "";
                this.TextState.ToolTip = null;
                this.tip_canvas.Visibility = System.Windows.Visibility.Visible;
                return;
            }

            // Picks the tab to show next. If the closed tab was last, the new last tab is chosen;
            // otherwise it is the tab that moved into its index. For example, closing c in [a, b,
            // c] selects b, and closing a selects b as well.
            if (remove_index + 1 > this.list_tagbutton.Count && (this.list_tagbutton.Count - 1 >= 0 && this.list_tagbutton.Count - 1 < this.list_tagbutton.Count))
            {
                TagButton before_tag = this.list_tagbutton[this.list_tagbutton.Count - 1];
                ExpanderItem expandItem = null;

                if (this.dic_btn_to_expanderitem.TryGetValue(before_tag, out expandItem))
                {
                    this.CheckTagButton(before_tag, expandItem);
                }
            }
            else if (remove_index >= 0 && remove_index < this.list_tagbutton.Count)
            {
                TagButton after_tag = this.list_tagbutton[remove_index];

                ExpanderItem expandItem = null;
                if (this.dic_btn_to_expanderitem.TryGetValue(after_tag, out expandItem))
                {
                    this.CheckTagButton(after_tag, expandItem);
                }
            }
        }

        /// <summary>
        /// Lets tabs be reordered by dragging. Dragging only changes panel_tag.Children;
        /// list_tagbutton keeps opening order, and that order decides which tab is selected after a
        /// close.
        /// </summary>
        private void InitTagDrop()
        {
            this.panel_tag.AllowDrop = true;
            this.panel_tag.PreviewMouseMove += delegate (object sender, System.Windows.Input.MouseEventArgs e)
            {
                if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                {
                    // A drag starts only when the press is over a child that reports IsMouseOver.
                    // Every child is assumed to be a TagButton.
                    Point p = e.GetPosition(this.panel_tag);
                    if (System.Windows.Media.VisualTreeHelper.HitTest(this.panel_tag, p) == null)
                        return;
                    foreach (var item in this.panel_tag.Children)
                    {
                        if ((item as TagButton).IsMouseOver)
                        {
                            DragDropAdorner adoner = new DragDropAdorner(item as TagButton);
                            mAdornerLayer = System.Windows.Documents.AdornerLayer.GetAdornerLayer(this.panel_tag);
                            mAdornerLayer.Add(adoner);
                            DataObject dataObj = new DataObject((item as TagButton));
                            // DoDragDrop blocks until the drop or cancel, so the adorner is
                            // removed and the layer cleared as soon as it returns.
                            DragDrop.DoDragDrop(this.panel_tag, dataObj, DragDropEffects.Move);
                            mAdornerLayer.Remove(adoner);
                            mAdornerLayer = null;
                            return;
                        }
                    }
                }
            };
            this.panel_tag.QueryContinueDrag += delegate (object sender, QueryContinueDragEventArgs e)
            {
                if (mAdornerLayer != null)
                {
                    mAdornerLayer.Update();
                }
            };
            // The dragged tab is moved to the position of the tab under the drop point. Drops on
            // empty space or on the dragged tab itself are ignored.
            this.panel_tag.Drop += delegate (object sender, System.Windows.DragEventArgs e)
            {
                Point p = e.GetPosition(this.panel_tag);
                System.Windows.Media.HitTestResult result = System.Windows.Media.VisualTreeHelper.HitTest(this.panel_tag, p);
                if (result == null)
                    return;
                TagButton data = e.Data.GetData(typeof(TagButton)) as TagButton;
                if (data == null)
                    return;

                TagButton btn = CommonPackName.FindVisualParent<TagButton>(result.VisualHit);

                if (btn == null || this.panel_tag.Children.IndexOf(btn) < 0)

                    return;

                if (btn == data)
                    return;

                try
                {
                    int new_index = this.panel_tag.Children.IndexOf(btn);
                    if (new_index < 0)
                        return;
                    this.panel_tag.Children.Remove(data);
                    this.panel_tag.Children.Insert(new_index, data);
                }
                catch (Exception e1) //捕获该线程的异常
                {
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                    {
                        WidgetName = "FuncEditor",
                        Business = "InitTagDrop"
                    }, e1);
                }
            };
        }

        /// <summary>
        /// Unchecks every other tab. It switches only when the tab has an editor mapping: it shows
        /// that editor, updates the overlay, pushes the text to pythonCode and closes the test row.
        /// Save is enabled exactly when the tab has unsaved changes.
        /// </summary>
        private void CheckTagButton(TagButton tagbtn, ExpanderItem expandItem)
        {
            TextEditor value;
            foreach (var item in this.list_tagbutton)
            {
                if (item != tagbtn)
                {
                    item.IsChecked = false;
                }
            }
            if (this.dic_btn_to_editor.TryGetValue(tagbtn, out value))
            {
                foreach (var item in this.list_editor)
                {
                    item.Visibility = System.Windows.Visibility.Collapsed;
                }
                this.TipEditor.Visibility = System.Windows.Visibility.Collapsed;
                this.CurSelectedButton = tagbtn;
                this.CurSelectedEditor = value;
                value.Visibility = System.Windows.Visibility.Visible;
                SetEditorCanOrNotSee(expandItem);
                GetFormulaPack().pythonCode = value.Text;
                tagbtn.IsChecked = true;
                value.TextArea.Focus();
                CloseClosePad();
                this.btnSave.IsEnabled = tagbtn.IsUnSave;
            }
        }

        /// <summary>
        /// Collapses the test row and its buttons, keeps the editor visible and sets closepad's
        /// caption back to "open test". Tab switches call it so a test view never carries over to
        /// another tab.
        /// </summary>
        private void CloseClosePad()
        {
            this.closepad.Visibility = System.Windows.Visibility.Collapsed;
            this.btn_result.Visibility = System.Windows.Visibility.Collapsed;
            this.Editor.Visibility = System.Windows.Visibility.Visible;
            this.closepad.Content = "打开测试";
            this.row0.Height = new GridLength(0);
            this.is_row0_open = false;
        }

        /// <summary>
        /// 点击相应的指标，如果是系统指标，则不能修改，不能重命名
        /// </summary>
        /// <param name="expandItem"></param>
        private void SetEditorCanOrNotSee(ExpanderItem expandItem)
        {
            // The overlay goes back to alpha 110 and test and apply are enabled, and the system
            // branch below undoes both.
            this.can.Background = Factory.CreateFrozenSolidColorBrush(Color.FromArgb(110, 255, 255, 255));
            this.btnApplyZhuTu.IsEnabled = true;
            this.btnTest.IsEnabled = true;
            // System pack: the overlay and the "cannot view" icon and text cover the shared
            // TipEditor, and test, apply and save are disabled. The icon is centred assuming 225
            // pixels per side and the text 138 pixels wide, 260 below the icon's top. For example,
            // a 600-wide canvas puts the icon at (600 - 225) / 2 = 187.5.
            if (!expandItem.IsDiyPack)
            {
                this.TextState.ToolTip = null;
                this.TextState.Text = "系统指标无法查看";
                this.can.Visibility = System.Windows.Visibility.Visible;
                this.can.Background = Factory.CreateFrozenSolidColorBrush(Color.FromArgb(1, 255, 255, 255));
                this.CanNotSee.Visibility = System.Windows.Visibility.Visible;
                this.tb_cannotsee.Visibility = System.Windows.Visibility.Visible;
                this.TipEditor.Visibility = System.Windows.Visibility.Visible;
                this.btnApplyZhuTu.IsEnabled = false;
                this.btnTest.IsEnabled = false;
                this.btnSave.IsEnabled = false;
                Canvas.SetLeft(this.CanNotSee, (this.can.ActualWidth - 225) / 2);
                Canvas.SetTop(this.CanNotSee, (this.can.ActualHeight - 225) / 2);
                Canvas.SetLeft(this.tb_cannotsee, (this.can.ActualWidth - 138) / 2);
                Canvas.SetTop(this.tb_cannotsee, (this.can.ActualHeight - 225) / 2 + 260);
            }
            else
            {
                // The diy branch hides the canvas itself, which also hides the icon it contains,
                // and clears the status text.
                this.tb_cannotsee.Visibility = System.Windows.Visibility.Collapsed;
                this.can.Visibility = System.Windows.Visibility.Collapsed;
                this.TipEditor.Visibility = System.Windows.Visibility.Collapsed;
                this.TextState.Text = "";
                this.TextState.ToolTip = null;
            }
        }

        /// <summary>
        /// Only diy packs load from disk; system packs just get the overlay. The path is built from
        /// the item's flags with IsTxt supplied by the caller. The file is decoded as GB2312.
        /// </summary>
        private void LoadEditorContent(string packname, TextEditor edi, ExpanderItem ExpandItem, bool IsTxt)
        {
            SetEditorCanOrNotSee(ExpandItem);
            if (ExpandItem.IsDiyPack)
            {
                string filename = IndicatorFileManager.GetFormulaIndicatorPath
                    (packname, true, !ExpandItem.IsDiyPack, ExpandItem.IsMainPack, IsTxt, ExpandItem.IsMyLanguageSyntax);

                if (string.IsNullOrEmpty(filename))
                {
                    return;
                }

                try
                {
                    string path_only = Path.GetDirectoryName(filename);
                    if (!Directory.Exists(path_only))
                    {
                        Directory.CreateDirectory(path_only);
                    }
                    // FileMode.Open throws when the file is missing, and the catch then leaves an
                    // empty editor. Only when the file does exist is it treated as a read failure:
                    // the error is logged, the editor is made read-only and a modal notice is
                    // shown.
                    using (FileStream fs = new FileStream(filename, FileMode.Open))
                    {
                        using (StreamReader sr = new StreamReader(fs, Encoding.GetEncoding("GB2312")))
                        {
                            string text = sr.ReadToEnd();
                            edi.Text = text;
                        }
                    }
                }
                catch (Exception ex)
                {
                    edi.Text = "";
                    if (File.Exists(filename))
                    {
                        Weldalio.Core.Protocols.Logger.Error("Pythone指标读取失败。" + ex.ToString(), true);
                        edi.IsReadOnly = true;
                        BanTip("读取失败！", WeldalioWindow.GetParentWindow(this));
                    }
                }
            }
        }


        public void HandleErrorMessage(string message)
        {
            this.TextState.Text = "";
            this.TextState.ToolTip = null;
            if (message.Contains("@"))
            {
                var msgArray = message.Split('@');
                if (msgArray.Length >= 1)
                {
                    // A first part that starts with a newline is multi-line, so the status only
                    // points to the tooltip, which holds the full text.
                    if (msgArray[0].Substring(0, 1) == "\n")
                    {
                        this.TextState.Text = "编译错误：请鼠标移入此处，查看Tip详情";
                    }
                    else
                    {
                        this.TextState.Text = "编译错误：" + msgArray[0];
                    }
                    this.TextState.ToolTip = "编译错误：" + msgArray[0];
                    System.Windows.Controls.ToolTipService.SetShowDuration(this.TextState, 30000);
                    System.Windows.Controls.ToolTipService.SetInitialShowDelay(this.TextState, 100);
                }
                if(msgArray.Length >= 2)
                {
                    this.TextState.Text += "\r\n错误行数:第" + msgArray[1] + "行";
                    try
                    {
                        // A part after @ that is not numeric is still appended to the status. The
                        // conversion failure is reported to the APM center, and no line is
                        // highlighted.
                        int errorRow = System.Convert.ToInt32(msgArray[1]);
                        if (CurSelectedEditor != null)
                            CurSelectedEditor.HighLightErrLine(errorRow);
                    }
                    catch (Exception e)
                    {
                        StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                        {
                            WidgetName = "FuncEditor",
                            Business = "HandleErrorMessage",
                        }, e);
                    }

                }
            }
            else
            {
                this.TextState.Text = "程序异常：" + message;
                this.TextState.ToolTip = "程序异常：" + message;
            }
        }

        /// <summary>
        /// 如果存在相同的名字，返回true
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool IsNameRepeat(string name)
        {
            // Lowercases the name before comparing. User packs match on pack name only, while
            // system packs match on pack name or show name. The dialog's name box already forces
            // lower case.
            name = name.ToLower();
            foreach (var item in this.diy_expander.DiyItemPanleList)
            {
                if (item._pack_name == name)
                {
                    return true;
                }
            }
            foreach (var item in system_expander.DiyItemPanleList)
            {
                if (item._pack_name == name || item._show_name == name)
                {
                    return true;
                }
            }

            return false;
        }

        public void OnItemDelete(object sender, RoutedEventArgs e)
        {
            // The file path is built from the item's flags, and nothing happens if no file exists
            // there. After deletion, any tab with the same show name is closed without a prompt,
            // and the pack name is removed from UserCustomPythonPackNameList.
            ExpanderItem expandItem = sender as ExpanderItem;
            if (expandItem != null)
            {
                string packname = expandItem._pack_name;
                string showName = expandItem._show_name;
                string filename = IndicatorFileManager.GetFormulaIndicatorPath
                    (packname, true, false, expandItem.IsMainPack, expandItem.IsTxt, expandItem.IsMyLanguageSyntax);

                if (string.IsNullOrEmpty(filename))
                {
                    return;
                }

                if (File.Exists(filename))
                {
                    try
                    {
                        File.Delete(filename);
                        TagButton tag = null;
                        foreach (var item in this.list_tagbutton)
                        {
                            if (item.text == showName)
                            {
                                tag = item;
                                break;
                            }
                        }
                        if (tag != null)
                        {
                            tag.IsUnSave = false;
                            OnCloseImageClick(tag);
                        }
                        system_variable_instance.instance.UserCustomPythonPackNameList.Remove(packname);
                    }
                    catch (Exception ex)
                    {
                        Weldalio.Core.Protocols.Logger.Error("Python 指标删除失败！" + ex.ToString(), true);
                        BanTip("删除失败！", WeldalioWindow.GetParentWindow(this));
                    }
                }
            }
        }


        public void OnItemClick(object sender, RoutedEventArgs e)
        {
            // Opens or switches to the clicked pack's tab. The click is reported as "sys" or "my"
            // according to IsMainPack.
            ExpanderItem expandItem = sender as ExpanderItem;

            string packname = expandItem._pack_name;
            string showName = expandItem._show_name;
            this.OpenNewTag(packname, showName, expandItem,false);

            if (expandItem.IsMainPack)
                WeldalioBratenor.Current.SendActionRightNow(25100, PageNames.QuotationPage,
                    BratenorInputDevice.MouseInput, BratenorUserInput.Clicked, BratenorBurying.Multi_bury,
                        "indexstore", "edit", "sys", expandItem._show_name, "edit");
            else
                WeldalioBratenor.Current.SendActionRightNow(25100, PageNames.QuotationPage,
                    BratenorInputDevice.MouseInput, BratenorUserInput.Clicked, BratenorBurying.Multi_bury,
                        "indexstore", "edit", "my", expandItem._show_name, "edit");

        }

        /// <summary>
        /// Opens the edit dialog for the item, which blocks until it closes, then passes the item
        /// to Update.
        /// </summary>
        public void OnItemImageClick(object sender, RoutedEventArgs e)
        {
            if (sender is ExpanderItem)
            {
                var wrapItem = sender as ExpanderItem;
                OpenZhuFuDialog("编辑",wrapItem._pack_name,false,wrapItem);
                Update(wrapItem, null);
            }
        }

        //添加到指标库 修改指标库 dialog
        public void OpenZhuFuDialog(string str_title,string pack_name,bool is_add,ExpanderItem expand_item)
        {
            // Builds the add/edit dialog: a name box limited to 14 lowercase characters,
            // main/sub-chart radio buttons with sub-chart as default, an error line, and
            // OK/Cancel. When editing, the radios start from the item's IsMainPack.
            UserControl uc_name = new UserControl() { Width = 255, Height = 120 };

            DockPanel dp_main = new DockPanel() { LastChildFill = false };//主体
            DockPanel dp_name = new DockPanel() { LastChildFill = false };
            DockPanel dp_system = new DockPanel() { LastChildFill = false,Margin = new Thickness(0, 15, 0, 0) };
            TextBlock tx_tip = new TextBlock() { Text="指标名称：" };
            TextBox tx_name = new TextBox() { Width=169, CharacterCasing = CharacterCasing.Lower,MaxLength = 14, Text = pack_name };//指标名称输入框
            dp_name.Children.Add(tx_tip);
            dp_name.Children.Add(tx_name);


            TextBlock tx_tip1 = new TextBlock() { Text = "指标属性：",Margin = new Thickness(0, 0, 0, 0)};
            RadioButton btn_zhutu = new RadioButton() { Content = "主图指标", GroupName = "ratio", IsChecked = false, Margin = new Thickness(0, 0, 6, 0) };
            RadioButton btn_fu = new RadioButton() { Content = "副图指标", GroupName = "ratio", IsChecked = true };
            dp_system.Children.Add(tx_tip1);
            dp_system.Children.Add(btn_zhutu);
            dp_system.Children.Add(btn_fu);

            //添加到指标库 修改指标库
            DockPanel dp_last = new DockPanel() { LastChildFill = false };
            WeldalioPrimaryButton btn_sure = new WeldalioPrimaryButton() { Margin = new Thickness(0, 0, 10, 0) };
            Button btn_cancel = new WeldalioSecondaryButton() { ContentKey = "Common.DialogCancel" };
            dp_last.Children.Add(btn_cancel);
            dp_last.Children.Add(btn_sure);
            DockPanel.SetDock(btn_sure,Dock.Right);
            DockPanel.SetDock(btn_cancel, Dock.Right);

            WeldalioWindow parentWindow = Weldalio.Sdk.Helpers.get_nearest_parent_with_type<WeldalioWindow>(this);
                
                
            //整体框架布局
            dp_main.Children.Add(dp_last);
            dp_main.Children.Add(dp_name);


            //error
            tb_error = new TextBlock() { Text="", Margin = new Thickness(74,0,0,0) ,FontSize = 11};
            TextBlockExtension.SetForegroundKey(tb_error, BrushKeys.DataRise);
            dp_main.Children.Add(tb_error);

            dp_main.Children.Add(dp_system);
            DockPanel.SetDock(dp_name, Dock.Top);
            DockPanel.SetDock(dp_system, Dock.Top);
            DockPanel.SetDock(tb_error, Dock.Top);
            DockPanel.SetDock(dp_last, Dock.Bottom);
            uc_name.Content = dp_main;
            module_window = new WeldalioWindow(false, false)
            {
                Content = uc_name,
                Width = 325,
                Height = 203,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
            };

            btn_cancel.Click += delegate (object s, RoutedEventArgs e)
            {
                module_window.Close();
            };

            if(!is_add)
            {
                if(expand_item.IsMainPack)
                    btn_zhutu.IsChecked = true;
                else 
                    btn_fu.IsChecked = true;
            }
            Label lb = new Label();
            btn_sure.Click += async delegate (object s, RoutedEventArgs e)
            {
                
                //名字
                string name = tx_name.Text;
                // An unchanged, non-empty name skips validation. A new name must be non-empty,
                // must not repeat an existing pack, and must pass the content security check.
                if (!string.IsNullOrEmpty(name) &&  pack_name == name)
                 {
                     //名字相同的话 那跟之前的一样，不重写
                 }
                else
                {
                    if (string.IsNullOrEmpty(name))
                    {
                        tb_error.Text = "请输入指标名称";
                        return;
                    }
                    else if (IsNameRepeat(name))
                    {
                        tb_error.Text = "已存在该指标";
                        return;
                    }
                    else if (!await Weldalio.Sdk.ContentSecurity.ContentSecurityTip.ContentSecurityTipAsync(Weldalio.Sdk.ContentSecurity.SecurityAppId.DIY_INDCETOR,
                        name, tx_name))
                    {
                        return;
                    }
                    try
                    {
                        // The name is assigned to a throwaway Label's Name property to test it.
                        // That property rejects strings that are not valid element names, and the
                        // failure becomes the "symbols not allowed, must start with a letter"
                        // message.
                        lb.Name = name;
                    }
                    catch (Exception)
                    {
                        tb_error.Text = "名字里不能含有符号,必须以字母开始"; 
                        return;
                    }

                }

                // Checking the sub-chart radio means not main chart.
                bool zhutu = !(bool)btn_fu.IsChecked;

                bool txt =false;

                //先将之前的主副图移除
                if(!is_add)
                {
                    ListBoxItem remove_item = null;
                    foreach (var item in this.diy_expander.DataPanel.Items)
                    {
                        ListBoxItem list = item as ListBoxItem;

                        if (list.Content is ExpanderItem && (list.Content as ExpanderItem)._pack_name == pack_name)
                        {                          
                            remove_item = list;
                            txt = (list.Content as ExpanderItem).IsTxt;
                            break;
                        }
                    }
                    bool is_old_zhutu = expand_item.IsMainPack;

                    if (pack_name != name || zhutu != expand_item.IsMainPack)
                    {
                        string   old_path = IndicatorFileManager.GetFormulaIndicatorPath
                            (pack_name,true,false,expand_item.IsMainPack,expand_item.IsTxt,expand_item.IsMyLanguageSyntax);



                        if (string.IsNullOrEmpty(old_path))
                        {
                            return;
                        }

                        string str0 = "";
                        string path_only = Path.GetDirectoryName(old_path);
                        if (!Directory.Exists(path_only))
                        {
                            Directory.CreateDirectory(path_only);
                        }
                        using (FileStream fs = new FileStream(old_path, FileMode.Open))
                        {
                            using (StreamReader sr = new StreamReader(fs, Encoding.GetEncoding("GB2312")))
                            {
                                str0 = sr.ReadToEnd();
                            }
                        }

                        string new_path = IndicatorFileManager.GetFormulaIndicatorPath
                            (name, true, false, zhutu, expand_item.IsTxt, expand_item.IsMyLanguageSyntax);

                        if (string.IsNullOrEmpty(new_path))
                        {
                            return;
                        }

                        string path_only1 = Path.GetDirectoryName(new_path);
                        if (!Directory.Exists(path_only1))
                        {
                            Directory.CreateDirectory(path_only1);
                        }
                        using (FileStream fs = new FileStream(new_path, FileMode.Create))
                        {
                            using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.UTF8))
                            {
                                sw.Write(str0);
                                sw.Close();
                            }
                        }
                        Weldalio.Util.WeldalioFileHelper.Delete(old_path);
                        show_error_tip("指标修改成功", false);

                        //把itempanel中对应的移走
                        for (int i = 0; i < diy_expander.DiyItemPanleList.Count; i++)
                        {
                           var item = diy_expander.DiyItemPanleList[i];
                            if (item._pack_name == pack_name)
                            {
                               diy_expander.DiyItemPanleList.Remove(item);
                                break;
                            }
                        }
                        WrapItemChangeInfo changeInfo = new WrapItemChangeInfo();
                        changeInfo.old_name = pack_name;
                        changeInfo.new_name = name;
                        changeInfo.is_old_zhutu = is_old_zhutu;
                        changeInfo.is_new_zhutu = zhutu;
                        changeInfo.IsPython = true;
                        this.list_changeinfo.Add(changeInfo);


                        // An open tab with the old name is renamed in place. Its ExpanderItem
                        // takes the new pack name and chart flag, so later saves target the new
                        // path.
                        ExpanderItem new_item = null;
                        TagButton new_tag = null;
                        foreach (var item in this.dic_btn_to_expanderitem)
                        {
                            if (item.Key.text == pack_name)
                            {
                                new_tag = item.Key;
                                new_tag.text = name;
                                new_item = item.Value;
                                new_item._pack_name = name;
                                new_item.IsMainPack = zhutu;
                                new_item.IsFromIndexMarket = item.Value.IsFromIndexMarket;
                                break;
                            }
                        }
                        foreach (var item in this.list_tagbutton)
                        {
                            if(item.text == pack_name)
                            {
                                item.text = name;
                                break;
                            }
                        }
                        if(new_item != null && new_tag != null)
                        {
                            this.dic_btn_to_expanderitem[new_tag] = new_item;
                        }
                    }

                    if (remove_item != null)//删掉原来
                    {
                        this.diy_expander.DataPanel.Items.Remove(remove_item);
                    }

                }

                // A fresh entry is always added with the new name and chart flag, with the market
                // and my-language flags false and IsTxt taken from the old entry (false when
                // adding).
                ExpanderItem new_expand =this.diy_expander.Add(name, name, false, zhutu,false,false,false);
                new_expand.IsTxt = txt;
                // Adding opens a new tab filled with str_tip and saves it at once. The count is
                // checked after OpenNewTag, so it is 8 both when no tab could be added and when
                // the new tab was the eighth. Either way the ExpanderItem overload writes the
                // template; otherwise the new current tab is saved.
                if(is_add)
                {
                    OpenNewTag(name, name, new_expand,is_add);//替换当前指标
                    if (this.list_tagbutton.Count >= 8)
                        SaveIndicator(new_expand, "添加成功", true);
                    else
                        SaveIndicator(CurSelectedButton, "添加成功", true);
                }
              
                e.Handled = true;
                this.module_window.Close();
            };

            // The dialog cannot be resized and its title is set once loaded. It is owned by the
            // nearest parent window and shown modally, so callers such as OnItemImageClick
            // continue only after it closes.
            module_window.Focus();
            module_window.ResizeMode = System.Windows.ResizeMode.NoResize;
            module_window.Loaded += delegate (object sender, RoutedEventArgs e)
            {
                module_window.SetTitleContent(str_title);
                module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                module_window.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
                module_window.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;

                module_window.CaptionBar.PreviewMouseDoubleClick += delegate (object sender2, System.Windows.Input.MouseButtonEventArgs e2)
                {
                    e2.Handled = true;
                };
            };

            module_window.Owner = parentWindow;
            module_window.ShowInTaskbar = false;
            module_window.ShowDialog();
        }

        /// <summary>
        /// Skipped while the mouse is over the user list. Otherwise the item's pack name, show name
        /// and inverted IsDiyPack are passed to UpdateShowIndex.
        /// </summary>
        public void Update(object sender, RoutedEventArgs e)
        {
            ExpanderItem expandItem = sender as ExpanderItem;
            if (expandItem != null)
            {
                string packname = expandItem._pack_name;
                string showName = expandItem._show_name;
                if (!diy_expander.IsMouseOver)
                {
                    diy_expander.UpdateShowIndex(packname, showName, !(expandItem.IsDiyPack), false, false);
                }
            }
        }

        /// <summary>
        /// Modal notice with only an OK button, owned by the given window.
        /// </summary>
        public static void BanTip(string tips, Window parentWindow)
        {
            WeldalioWindow notifyBox = CommonPackName.MakeNotifyBox(tips, "Common.DialogOK", "");
            notifyBox.Owner = parentWindow;
            notifyBox.ShowDialog();
        }

        /// <summary>
        /// Reuses one popup. It is either centred above the current editor (offset 40 down,
        /// assuming a 220-pixel tip, so a 620-wide editor gives an offset of 200) or placed at the
        /// mouse. Restarting the timer on every call means each new tip gets a full two seconds.
        /// </summary>
        public void show_error_tip(string str_tip, bool IsShowInMiddle)
        {
            if (m_tip_popup == null)
            {
                m_tip_popup = new Popup() { Focusable = true, Width = System.Double.NaN, Height = System.Double.NaN, AllowsTransparency = true };
            }
            if (tip_label == null)
            {
                Border border = new Border() { CornerRadius = new CornerRadius(3) };
                BorderExtension.SetBackgroundKey(border, BrushKeys.T3);
                tip_label = new Label() { Padding= new Thickness(7) };
                ContentControlExtension.SetForegroundKey(tip_label, BrushKeys.C2);
                border.Child = tip_label;
                m_tip_popup.Child = border;
                tip_label.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                tip_label.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            }
            tip_label.Content = str_tip;
            tip_label.FontFamily = new System.Windows.Media.FontFamily("宋体");
            if (IsShowInMiddle)
            {
                m_tip_popup.PlacementTarget = this.CurSelectedEditor;
                m_tip_popup.Placement = PlacementMode.Top;
                m_tip_popup.VerticalOffset = 40;
                m_tip_popup.HorizontalOffset = (this.CurSelectedEditor.ActualWidth - 220) / 2;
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
        
        //下面是关于公式包和公式包类的变量与功能

        public IFormulaGettable GetFormulaPack()
        {
            // Returns null until the first Loaded has created the chart group, or when the group
            // does not implement ICandleChartGroupGettable.
            if (this.candleChartGroup != null && this.candleChartGroup is ICandleChartGroupGettable)
            {
                return (this.candleChartGroup as ICandleChartGroupGettable).GetFormulaPack();
            }
            return null;
        }

        /// <summary>
        /// Awaits the chart group's request and plot. Errors are not caught here and go back to the
        /// test or apply handler.
        /// </summary>
        public async System.Threading.Tasks.Task DoCandlePlot()
        {
            if (this.candleChartGroup != null && this.candleChartGroup is ICandleChartGroupGettable)
            {
                await (this.candleChartGroup as ICandleChartGroupGettable).DoRequestAndPlot();
            }
        }
	}
}
