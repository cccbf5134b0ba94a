/*
 * Builds an indicator-management panel. A left column holds four checkable tags and a
 * formula-editor button, and the right area holds overlapping pages, of which the checked tag
 * shows one. In the "常用指标" view, three WrapExpanders are built from list_zhutu_name,
 * list_melvinex_name and the full catalog from GetAllIndexs; Update routes item changes between
 * them, and SaveIndicator turns the first two into prefixed pack keys, writes them through
 * system_variable_instance and pushes them to ParentWidget. The _hasChanged flag is set by edits
 * and cleared by save, cancel or discard, and it drives the prompt in CheckHasUnSave. Install and
 * uninstall events from the other pages arrive through setUpHappended and reload the layout from
 * the user's index_show.ini.
 */
using MyLanguageEditor = Weldalio.CompositeControl.MyLanguageEditor;
using ManagerIndexType = Weldalio.Widgets.ManagerIndexType;
using IntallType = Weldalio.Widgets.IntallType;
using PageNames = Weldalio.Context.Misc.PageNames;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using Path = System.IO.Path;
using System.Diagnostics.CodeAnalysis;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using static Weldalio.Sdk.IndicatorKeys;
namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// The visual tree is built entirely in code in the constructor, but the three expanders are
    /// built later, by ReloadAll, which needs list_zhutu_name and list_melvinex_name to hold the
    /// wanted layout.
    /// </summary>
    public class IndexManager : UserControl
    {
        /// <summary>
        /// Source of AllMainToggleBtnList and AllDeputyToggleBtnList for GetPackInfoName and the
        /// target of ReStoreDefaultIndicators in ReloadIndex. It is also handed to every
        /// WrapExpander and to the formula editor. It is set once, and UpdateParentWindow does not
        /// replace it.
        /// </summary>
        private readonly IIndicatorManage ParentWidget;
        /// <summary>
        /// The save and cancel buttons close this window, and both handlers check it for null
        /// first. UpdateParentWindow replaces it, and it is the owner passed to
        /// RightWholeGridChildren and MyCreationGridChildren when they are created.
        /// </summary>
        private WeldalioWindow ParentWindow;

        #region
        public List<string> IndicatorKeys = new List<string>();
        public List<string> RemoveIndicatorKeys = new List<string>();
        /// <summary>
        /// The three expanders stay null until the first ReloadAll, and the SizeChanged handler and
        /// the cleanup at the start of ReloadAll both check for that. Each ReloadAll replaces all
        /// three with new instances.
        /// </summary>
        WrapExpander ZhutuExpander;
        WrapExpander MelvinexExpander;
        WrapExpander UnSelectedExpander;
        /// <summary>
        /// Kept so that the editor's Closed handler can check it again and return to the "常用指标"
        /// view.
        /// </summary>
        readonly WeldalioTag _myIndicatorWeldalioTag;

        /// <summary>
        /// Key into DicPageNameToIndicator and the page passed to SaveIndicatorToFile, the
        /// expanders, the editor and the combination page. Card_setUpHappended falls back to
        /// QuotationLayoutKeys.SHSZ when it is null.
        /// </summary>
        string _pageName;
        /// <summary>
        /// Appended to the futures melvinex defaults in ReloadAll, so they take part in the
        /// melvinex restore only when the current security's market is China futures.
        /// </summary>
        readonly List<string> _futuresSystemIndicators = new List<string> { CandleKDPack, CandleMTMPack, CandlePSYPack, CandleARBRPack, CandleROCPack, CandleADTMPack, CandleATRPack, CandleB3612Pack, CandleCRPack, CandleDBCDPack, CandleDDIPack, CandleMIPack, CandleMICDPack, CandleQHLSRPack, CandleRCPack, CandleRCCDPack, CandleSRDMPack, CandleZDZBPack, CandleShortLinePack, CandleLongLinePack };

        #endregion

        /// <summary>
        /// Both layout lists hold references to the caller's lists, because assignment does not
        /// copy them. GetPackInfoName clears and refills them in place, so the caller sees the
        /// change. ChangeListIndex can replace them with new list instances built by Union.
        /// </summary>
        public List<IndicatorPackInfo> list_melvinex_name;
        public List<IndicatorPackInfo> list_zhutu_name;

        private ScrollViewer viewer;
        /// <summary>
        /// Uninstall adds an indicator's display name here and install removes it again.
        /// </summary>
        private readonly List<string> setupIndex = new List<string>();
        /// <summary>
        /// Starts as Security.BadSecurity and is replaced in the constructor and in
        /// UpdateParentWindow. Restore clicks and GetAllIndexs read it for the futures and QZX
        /// checks.
        /// </summary>
        private Security _currentSecurity = Security.BadSecurity;

        /// <summary>
        /// The save/cancel bar. It is visible only while the "常用指标" view is selected.
        /// </summary>
        private readonly DockPanel right_index_edit = new DockPanel { LastChildFill = false, Margin = new Thickness(0, 0, 20, 0) };
        public WeldalioTag wholeindex;
        private readonly DockPanel left_panel = new DockPanel { Width = 200, HorizontalAlignment = HorizontalAlignment.Center, LastChildFill = false };
        /// <summary>
        /// One shared marker dot. An element can have only one visual parent, so it is added only
        /// to the "常用指标" tag. Install shows it, and checking the "常用指标" or "组合指标" tag hides it.
        /// </summary>
        private readonly Ellipse ellipse = new Ellipse { Width = 5, Height = 5, Visibility = Visibility.Collapsed };
        public bool is_btn_click;
        /// <summary>
        /// Created in ShowMyLanguageEditor and set to null in the window's Closed handler. Because
        /// of that, the reuse branch there applies only while a previous editor is still
        /// referenced.
        /// </summary>
        private MyLanguageEditor _myLanguageEditor;
        private WeldalioWindow _myLanguageEditorWindow;
        /// <summary>
        /// OnItemDelete searches this list by display text so that it can clear the IsUnSave flag
        /// of the matching button.
        /// </summary>
        private readonly List<TagButton> list_tagbutton = new List<TagButton>();
        public TagButton CurSelectedButton;

        /// <summary>
        /// Holds the three expanders inside the ScrollViewer. It stays collapsed until the "常用指标"
        /// tag is checked.
        /// </summary>
        private StackPanel right_index_manager_panel { get; } = new StackPanel();
        /// <summary>
        /// The combination page. ReloadCombinationPage feeds it the full catalog, and
        /// HasChangedHappend asks its own CheckHasUnSave when that page is current.
        /// </summary>
        private IndicatorCombinationMain RightIndexCombination { get; } = new IndicatorCombinationMain();

        /// <summary>
        /// The constructor subscribes Card_setUpHappended. RightWholeGridChildren and
        /// MyCreationGridChildren receive the delegate value at creation, and because delegates are
        /// immutable, later subscriptions or the removal in Parent_window_Closed do not change what
        /// those children hold.
        /// </summary>
        public event SetUpHappended setUpHappended;

        /// <summary>
        /// Set by each tag's Checked handler. HasChangedHappend reads it to choose which
        /// unsaved-change check to run.
        /// </summary>
        private ManagerIndexType CurrentIndexType { get; set; }

        /// <summary>
        /// Stores the lists, security, window and page, then builds the layout. The right-hand
        /// pages are created here but stay hidden or empty until a tag is checked.
        /// </summary>
        public IndexManager(WeldalioWindow parwindow, string page_name, List<IndicatorPackInfo> list_zhutu_name, List<IndicatorPackInfo> list_melvinex_name, IIndicatorManage parent, Security sec)
        {
            this.list_melvinex_name = list_melvinex_name;
            this.list_zhutu_name = list_zhutu_name;
            _currentSecurity = sec;
            ParentWindow = parwindow;
            IndicatorManagerInstance.get_instance();
            ParentWidget = parent;
            _pageName = page_name;

            // The left panel is fixed at 200 wide. The root DockPanel keeps its default
            // LastChildFill, so the right border, added last, fills the remaining space whatever
            // its dock value.
            var root = new DockPanel();
            Content = root;
            DockPanelExtension.SetBackgroundKey(left_panel, BrushKeys.F2);
            var rightBorder = new Border();
            BorderExtension.SetBackgroundKey(rightBorder, BrushKeys.F1);
            var rightDock = new DockPanel();
            rightBorder.Child = rightDock;
            DockPanelExtension.SetBackgroundKey(rightDock, BrushKeys.F1);
            root.Children.Add(left_panel);
            root.Children.Add(rightBorder);
            DockPanel.SetDock(left_panel, Dock.Left);
            DockPanel.SetDock(rightBorder, Dock.Right);

            // Hidden until the "常用指标" branch of the tag handler shows it. This keeps the empty
            // panel from appearing before the expanders exist.
            right_index_manager_panel.Visibility = Visibility.Collapsed;
            // Only vertical scrolling is offered. The expanders are set to 780 wide in ReloadAll,
            // and horizontal overflow is hidden.
            viewer = new ScrollViewer
            {
                Padding = new Thickness(0, 7, 0, 0),
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden
            };
            viewer.Content = right_index_manager_panel;

            // Two rows, a star row and an auto row. The four right-hand pages are added at the
            // same position, so they overlap, and the tag handler decides which one is visible.
            // The save/cancel bar goes to a separate position.
            var rightGrid = new Grid();
            rightGrid.AddRow(new GridLength(10, GridUnitType.Star));
            rightGrid.AddRow(GridLength.Auto);
            DockPanelExtension.AddChild(rightDock, rightGrid, Dock.Top);
            rightGrid.AddChild(viewer, 0, 0);
            rightGrid.AddChild(right_whole_grid_dock, 0, 0);
            rightGrid.AddChild(right_my_creation_dock, 0, 0);
            rightGrid.AddChild(RightIndexCombination, 0, 0);
            rightGrid.AddChild(right_index_edit, 0, 1);

            var saveButton = new Button
            {
                Content = "保存",
                Width = 72,
                Height = 31,
                Margin = new Thickness(0, 0, 8, 0)
            };
            var cancelButton = new Button
            {
                Content = "取消",
                Width = 72,
                Height = 31
            };
            // The bar's LastChildFill is false and both buttons dock right. The first child docked
            // right takes the far edge, so cancel sits rightmost with save to its left.
            right_index_edit.Height = 41;
            right_index_edit.Children.Add(cancelButton);
            right_index_edit.Children.Add(saveButton);
            DockPanel.SetDock(cancelButton, Dock.Right);
            DockPanel.SetDock(saveButton, Dock.Right);
            // Saves and pushes the layout to ParentWidget, then clears _hasChanged before closing,
            // so a later CheckHasUnSave will not prompt for the same edits.
            saveButton.Click += (se, e) =>
            {
                SaveIndicator(true);
                _hasChanged = false;
                if (ParentWindow != null)
                    ParentWindow.Close();
                WeldalioBratenor.Current.SendActionRightNow(25099, PageNames.QuotationPage, 0, 0, 0, new[] { "indexstore", "mine", "save" });
            };
            // Cancel only clears the flag. The expanders and lists are not rolled back here; the
            // next ReloadAll rebuilds the expanders from the lists, which drops unsaved expander
            // edits.
            cancelButton.Click += (se, e) =>
            {
                _hasChanged = false;
                if (ParentWindow != null)
                    ParentWindow.Close();
                WeldalioBratenor.Current.SendActionRightNow(25099, PageNames.QuotationPage, 0, 0, 0, new[] { "indexstore", "mine", "cancel" });
            };

            // Removed again in Parent_window_Closed.
            setUpHappended += Card_setUpHappended;

            // Each tag stores its ManagerIndexType in Tag, which the Checked handler reads back.
            // Docking to the top in this order fixes their order from top to bottom.
            _myIndicatorWeldalioTag = CreateMenuItem(ManagerIndexType.myIndex, new Thickness(16, 16, 16, 10), "常用指标");
            // The Checked handler is attached inside CreateMenuItem before this assignment, so if
            // the tag raises Checked here, the "常用指标" view is built at once.
            _myIndicatorWeldalioTag.IsChecked = true;
            DockPanelExtension.AddChild(left_panel, _myIndicatorWeldalioTag, Dock.Top);
            wholeindex = CreateMenuItem(ManagerIndexType.wholeIndex, new Thickness(16, 0, 16, 10), "所有指标");
            DockPanelExtension.AddChild(left_panel, wholeindex, Dock.Top);
            var myCreationTag = CreateMenuItem(ManagerIndexType.myCreation, new Thickness(16, 0, 16, 10), "我的创建");
            DockPanelExtension.AddChild(left_panel, myCreationTag, Dock.Top);
            var combinationTag = CreateMenuItem(ManagerIndexType.indexCombination, new Thickness(16, 0, 16, 10), "组合指标");
            DockPanelExtension.AddChild(left_panel, combinationTag, Dock.Top);

            // Docked to the bottom of the left panel, so it stays below the four tags whatever the
            // panel height.
            var editorButton = new Button
            {
                Width = 136,
                Margin = new Thickness(16, 0, 16, 20),
                Height = 40,
                BorderBrush = new SolidColorBrush(Color.FromRgb(77, 80, 88)),
                BorderThickness = new Thickness(1)
            };
            var editorText = new TextBlock();
            TextBlockExtension.SetTextKey(editorText, "Product.Indicator.MyLanguage.Name");
            var editorIcon = new WeldalioIcon("DrawingGroup.EditIndex")
            {
                IsEnableHoverChange = false,
                IconHoverFill = new SolidColorBrush(Color.FromRgb(77, 80, 88)),
                Margin = new Thickness(5, 0, 6, 0)
            };
            var editorContent = new WrapPanel();
            editorContent.Children.Add(editorIcon);
            editorContent.Children.Add(editorText);
            editorButton.Content = editorContent;
            left_panel.Children.Add(editorButton);
            DockPanel.SetDock(editorButton, Dock.Bottom);
            // Passing null opens the editor with no starting item.
            editorButton.Click += (sender, e) => ShowMyLanguageEditor(null);

            SetResourceReference(BackgroundProperty, BrushKeys.F3);
            // The minimum heights are applied only once all three expanders exist. Before the
            // first ReloadAll the handler does nothing.
            SizeChanged += (s1, e1) =>
            {
                if (ZhutuExpander != null && MelvinexExpander != null && UnSelectedExpander != null)
                {
                    ZhutuExpander.MinHeight = 50;
                    MelvinexExpander.MinHeight = 50;
                    UnSelectedExpander.MinHeight = 50;
                }
            };
        }

        /// <summary>
        /// Detaches Card_setUpHappended. Raising setUpHappended through this control's field
        /// afterwards no longer reaches it, but the pages given the delegate earlier still hold
        /// their own copy.
        /// </summary>
        public void Parent_window_Closed()
        {
            setUpHappended -= Card_setUpHappended;
        }

        /// <summary>
        /// Builds one left-column tag: a border with a left accent, an icon and a text. The textKey
        /// argument is assigned directly as the displayed text, not resolved as a resource key.
        /// </summary>
        private WeldalioTag CreateMenuItem(ManagerIndexType type, Thickness thic, string textKey)
        {
            var tag = new WeldalioTag
            {
                Size = WidgetSize.Large,
                Margin = thic,
                Tag = type,
                Padding = new Thickness(0),
                Width = 168
            };
            ControlExtension.SetFontSizeKey(tag, FontKeys.Normal);
            var bor = new Border
            {
                BorderThickness = new Thickness(4, 0, 0, 0),
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Width = 164
            };
            var text = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Height = 35,
                Margin = new Thickness(0, 15, 0, 0)
            };
            text.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.C1);
            text.Text = textKey;
            var content = new DockPanel { LastChildFill = false };
            bor.SetResourceReference(Border.BorderBrushProperty, BrushKeys.C4);
            var icon = new WeldalioIcon("DrawingGroup.MyIndex", BrushKeys.C4, BrushKeys.C4)
            {
                Margin = new Thickness(29, 0, 10, 0)
            };
            content.Children.Add(icon);
            content.Children.Add(text);
            bor.Child = content;
            tag.Content = bor;
            // Only the "常用指标" tag gets the shared marker dot.
            if (type == ManagerIndexType.myIndex)
            {
                ellipse.Fill = Theme.Brushes[BrushKeys.DataRise];
                content.Children.Add(ellipse);
            }
            // Once the tag has a real width, the border is resized to it, replacing the fixed 164.
            tag.Loaded += (sender, e) =>
            {
                bor.Width = (sender as WeldalioTag).ActualWidth;
            };
            // HasChangedHappend runs before the switch, so unsaved edits in the "常用指标" or
            // combination view are prompted for. Its return value is ignored here, so dismissing
            // the prompt does not cancel the switch.
            tag.Checked += (sender, e) =>
            {
                var selectedType = (sender as WeldalioTag).Tag;
                HasChangedHappend();
                CurrentIndexType = (ManagerIndexType)selectedType;
                // GetPackInfoName refills both lists from ParentWidget's visible toggle buttons,
                // and ReloadAll then rebuilds the expanders from them. Each visit therefore shows
                // what the chart currently has, not earlier unsaved expander state.
                if (CurrentIndexType == ManagerIndexType.myIndex)
                {
                    viewer.Visibility = Visibility.Visible;
                    ellipse.Visibility = Visibility.Collapsed;
                    right_index_manager_panel.Visibility = Visibility.Visible;
                    right_whole_grid_dock.Visibility = Visibility.Collapsed;
                    right_my_creation_dock.Visibility = Visibility.Collapsed;
                    right_index_edit.Visibility = Visibility.Visible;
                    RightIndexCombination.Visibility = Visibility.Collapsed;
                    GetPackInfoName(ref list_zhutu_name, ref list_melvinex_name);
                    ReloadAll();
                    WeldalioBratenor.Current.SendActionNew(25132, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new[] { "个股", "图表", "K线", "指标管理", "常用指标" });
                    return;
                }
                // The all-indicators page is created once, guarded by right_is_load. Later visits
                // only change visibility.
                if (CurrentIndexType == ManagerIndexType.wholeIndex)
                {
                    viewer.Visibility = Visibility.Collapsed;
                    right_whole_grid_dock.Visibility = Visibility.Visible;
                    right_my_creation_dock.Visibility = Visibility.Collapsed;
                    right_index_edit.Visibility = Visibility.Collapsed;
                    RightIndexCombination.Visibility = Visibility.Collapsed;
                    if (!right_is_load)
                        ReloadRightAll();
                    WeldalioBratenor.Current.SendActionNew(25133, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new[] { "个股", "图表", "K线", "指标管理", "所有指标" });
                    return;
                }
                // Built lazily once, like the all-indicators page, and guarded by
                // my_creation_is_load.
                if (CurrentIndexType == ManagerIndexType.myCreation)
                {
                    viewer.Visibility = Visibility.Collapsed;
                    right_whole_grid_dock.Visibility = Visibility.Collapsed;
                    right_my_creation_dock.Visibility = Visibility.Visible;
                    right_index_edit.Visibility = Visibility.Collapsed;
                    RightIndexCombination.Visibility = Visibility.Collapsed;
                    if (!my_creation_is_load)
                        ReloadMyCreation();
                    WeldalioBratenor.Current.SendActionNew(25135, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new[] { "个股", "图表", "K线", "指标管理", "我的创建" });
                    return;
                }
                // Unlike the two lazy pages, the combination page is fed a fresh catalog on every
                // visit.
                if (CurrentIndexType == ManagerIndexType.indexCombination)
                {
                    viewer.Visibility = Visibility.Collapsed;
                    ellipse.Visibility = Visibility.Collapsed;
                    right_index_manager_panel.Visibility = Visibility.Collapsed;
                    right_whole_grid_dock.Visibility = Visibility.Collapsed;
                    right_my_creation_dock.Visibility = Visibility.Collapsed;
                    right_index_edit.Visibility = Visibility.Collapsed;
                    RightIndexCombination.Visibility = Visibility.Visible;
                    ReloadCombinationPage();
                    WeldalioBratenor.Current.SendActionNew(25134, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new[] { "个股", "图表", "K线", "指标管理", "组合指标" });
                }
            };
            return tag;
        }

        /// <summary>
        /// Builds the catalog for the current security and hands it to the combination page
        /// together with the page name.
        /// </summary>
        private void ReloadCombinationPage()
        {
            var all_indexs = GetAllIndexs(_currentSecurity);
            RightIndexCombination.SwitchPage(_pageName, all_indexs);
        }

        #region 指标管理界面
        /// <summary>
        /// Reuses this control for another window, page or security. The lists passed in are
        /// cleared and refilled from ParentWidget before being stored, and ReloadAll then rebuilds
        /// the expanders from them.
        /// </summary>
        public void UpdateParentWindow(WeldalioWindow parentwindow, string page_name, List<IndicatorPackInfo> list_zhutu_name, List<IndicatorPackInfo> list_melvinex_name, Security sec)
        {
            ParentWindow = parentwindow;
            GetPackInfoName(ref list_zhutu_name, ref list_melvinex_name);
            this.list_melvinex_name = list_melvinex_name;
            this.list_zhutu_name = list_zhutu_name;
            _currentSecurity = sec;
            _pageName = page_name;
            ReloadAll();
        }

        /// <summary>
        /// Returns false only when CheckHasUnSave sees the prompt closed through its close button.
        /// For the other two tag types it returns true without checking. Example: the "常用指标" tag is
        /// current and _hasChanged is false, so the result is true with no dialog.
        /// </summary>
        public bool HasChangedHappend()
        {
            if (CurrentIndexType == ManagerIndexType.myIndex)
                return CheckHasUnSave();
            if (CurrentIndexType == ManagerIndexType.indexCombination)
                return RightIndexCombination.CheckHasUnSave();

            return true;
        }

        /// <summary>
        /// After confirmation, replaces the items of one expander with a default list and tells the
        /// catalog expander which names are in use. The lists and _hasChanged are not touched here;
        /// the caller sets the flag, and SaveIndicator later reads the expanders.
        /// </summary>
        private void RestoreIndex(List<string> candleindicator, bool is_zhutu)
        {
            var res = CommonPackName.MakeNotifyBox("确定要恢复默认状态吗？\r\n恢复默认的指标列表后，自定义添加的指标需要重新手动添加。", "Common.DialogOK",
                "Common.DialogCancel").ShowDialog();
            if (res != null && (bool)res)
            {
                var default_list_pack = new List<IndicatorPackInfo>();
                if (is_zhutu)
                {
                    var tempOnly = new List<IndicatorPackInfo>();
                    // Main restore: keys found in DicKeyToMainPackName become plain main items. A
                    // key starting with "MAIN_" loses those five characters, so "MAIN_X" becomes
                    // "X", and is flagged in the same argument position that GetPackInfoName uses
                    // for the Python flag. Other keys are dropped.
                    foreach (string it in candleindicator)
                    {
                        if (system_variable_instance.instance.DicKeyToMainPackName.ContainsKey(it))
                        {
                            tempOnly.Add(new IndicatorPackInfo(it, true, false, false, false, false, false, false, false));
                            default_list_pack.Add(new IndicatorPackInfo(it, true, false, false, false, false, false, false, false));

                        }
                        else if (it.IndexOf("MAIN_") == 0)
                        {
                            var pack_name = it.Substring(5);
                            tempOnly.Add(new IndicatorPackInfo(pack_name, true, false, true, false, false, false, false, false));
                            default_list_pack.Add(new IndicatorPackInfo(pack_name, true, false, true, false, false, false, false, false));
                        }
                    }
                    ZhutuExpander.InitDataItems(tempOnly, true);
                    // The catalog is told about the restored main items plus the current melvinex
                    // items, so both sides count as already in use.
                    foreach (WrapExpanderItem it in MelvinexExpander.DiyItemPanleList)
                    {
                        tempOnly.Add(new IndicatorPackInfo(it._pack_name, false, false, false, false, false, false, false, false));
                    }
                    UnSelectedExpander.SetShowIndex(tempOnly);
                }
                else
                {
                    var tempOnly = new List<IndicatorPackInfo>();
                    // Melvinex restore keeps only keys absent from DicKeyToMainPackName. The
                    // default lists include main keys such as CandleMaPack, which are dropped here
                    // if that map holds them.
                    foreach (string it in candleindicator)
                    {
                        string str;
                        if (!system_variable_instance.instance.DicKeyToMainPackName.TryGetValue(it, out str))
                        {
                            tempOnly.Add(new IndicatorPackInfo(it, false, false, false, false, false, false, false, false));
                            default_list_pack.Add(new IndicatorPackInfo(it, false, false, false, false, false, false, false, false));
                        }
                    }
                    MelvinexExpander.InitDataItems(tempOnly, true);
                    foreach (WrapExpanderItem it in ZhutuExpander.DiyItemPanleList)
                    {
                        tempOnly.Add(new IndicatorPackInfo(it._pack_name, false, false, false, false, false, false, false, false));
                    }
                    UnSelectedExpander.SetShowIndex(tempOnly);
                }
            }
        }

        /// <summary>
        /// Null until the all-indicators tag is checked for the first time.
        /// </summary>
        public RightWholeGridChildren RightWholeGrid => _rightWholeGridChildren;

        private readonly DockPanel right_whole_grid_dock = new DockPanel();
        bool right_is_load;
        bool my_creation_is_load;
        RightWholeGridChildren _rightWholeGridChildren;

        /// <summary>
        /// Sets the flag first, then creates the page with the current ParentWindow and
        /// setUpHappended delegate.
        /// </summary>
        private void ReloadRightAll()
        {
            right_is_load = true;
            _rightWholeGridChildren = new RightWholeGridChildren(ParentWindow, setUpHappended);
            right_whole_grid_dock.Children.Add(_rightWholeGridChildren);
        }

        private readonly DockPanel right_my_creation_dock = new DockPanel();
        private void ReloadMyCreation()
        {
            my_creation_is_load = true;
            var myCreationGridChildren = new MyCreationGridChildren(ParentWindow, setUpHappended);
            right_my_creation_dock.Children.Add(myCreationGridChildren);
        }

        /// <summary>
        /// Install shows the marker dot and reloads the chart from the ini file. For a strategy
        /// script, when fewer than five main indicators are selected, the strategy becomes current.
        /// Example: a count of 4 sets it and a count of 5 does not. Uninstall removes the pack from
        /// both lists and from the combinations, then reloads. Exceptions there are reported to APM
        /// and not rethrown.
        /// </summary>
        private void Card_setUpHappended(SetStruct intallType, Card card, bool isrecovery = false)
        {
            if (intallType.intallType == IntallType.Install)
            {
                ellipse.Visibility = Visibility.Visible;
                setupIndex.Remove(intallType.IndexName);

                ReloadIndicatorsFromIni();

                var main_indicator_count = IndicatorUpdateHelper.GetSelectedMainIndicatorCount(_pageName ?? QuotationLayoutKeys.SHSZ, intallType.IndexID);
                var isStrategyScript = system_variable_instance.instance.IsStrategyScriptPack(intallType.IndexID);
                if (main_indicator_count < 5 && isStrategyScript)
                {
                    // Assigning an empty value first means the final assignment differs from the
                    // previous value even when the same ID was already current.
                    CurrentStrategyContext.CurrentStrategyId = "";
                    CurrentStrategyContext.CurrentStrategyId = intallType.IndexID;

                }
            }
            else if (intallType.intallType == IntallType.Uninstall)
            {
                try
                {
                    // RemoveAll drops every entry with the pack ID, not just the first, in both
                    // lists.
                    list_melvinex_name.RemoveAll(it => it.PackName == intallType.IndexID);
                    list_zhutu_name.RemoveAll(it => it.PackName == intallType.IndexID);

                    IndexCombinationManager.Instance.DeleteIndicator(intallType.IndexID);

                    setupIndex.Add(intallType.IndexName);

                    ReloadIndicatorsFromIni();
                }
                catch (Exception ex)
                {
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "IndexManager", Business = "Card_setUpHappended" }, ex);
                }
            }
        }

        /// <summary>
        /// 下载，删除指标后 根据新建配置文件中副图主图指标布局重载column
        /// </summary>
        private void ReloadIndicatorsFromIni()
        {
            // The file is looked up per user: <base
            // directory>/users/<user>/index_setting/index_show.ini. If it is missing, nothing is
            // reloaded.
            string iniPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "index_setting", "index_show.ini");
            if (!File.Exists(iniPath))
            {
                return;
            }

            List<string> setupList = new List<string>();

            // Always reads the "Candle" key of the SHSZ section, whatever _pageName is. Empty
            // pieces are dropped, so "A,,B" gives [A, B], and a missing key gives an empty list
            // that is still passed on.
            setupList = ini_file.GetPrivateProfileString(
                WeldalioHelper.ParseIniFile(iniPath, WeldalioHelper.ParseIniFlag.UTF8), QuotationLayoutKeys.SHSZ, "Candle", string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            ReloadIndex(setupList, this._pageName);
        }

        /// <summary>
        /// 全部重新载入一遍
        /// </summary>
        private void ReloadAll()
        {
            // The old expanders are emptied before being replaced. The new ones are built from
            // list_zhutu_name and list_melvinex_name, so those lists must hold the wanted layout
            // first.
            if (this.UnSelectedExpander != null)
                this.UnSelectedExpander.DataPanel.Children.Clear();
            if (this.MelvinexExpander != null)
                this.MelvinexExpander.DataPanel.Children.Clear();
            if (this.ZhutuExpander != null)
                this.ZhutuExpander.DataPanel.Children.Clear();

            // The zhutu and melvinex expanders are built from the lists and the catalog from
            // GetAllIndexs. They are stacked top to bottom as zhutu, melvinex, catalog.
            right_index_manager_panel.Children.Clear();
            UnSelectedExpander = ReloadItems("待选指标", ExpanderType.normal, ParentWidget, _currentSecurity);
            MelvinexExpander = SetItems("副图指标", list_melvinex_name, ParentWidget);
            ZhutuExpander = SetItems("主图指标", list_zhutu_name, ParentWidget);

            right_index_manager_panel.Children.Add(ZhutuExpander);
            right_index_manager_panel.Children.Add(MelvinexExpander);
            right_index_manager_panel.Children.Add(UnSelectedExpander);
            // Handlers are attached to each new expander. The replaced ones were only emptied
            // above, not detached.
            AddHandlerToExpander(ZhutuExpander);
            AddHandlerToExpander(MelvinexExpander);
            AddHandlerToExpander(UnSelectedExpander);
            // The catalog is told every name already on either side so that it can mark them.
            var tempOnly = new List<IndicatorPackInfo>();
            tempOnly.AddRange(list_melvinex_name);
            tempOnly.AddRange(list_zhutu_name);
            UnSelectedExpander.SetShowIndex(tempOnly);


            ZhutuExpander.Width = 780;
            MelvinexExpander.Width = 780;
            UnSelectedExpander.Width = 780;
            // Level-2 access selects the larger default lists below. China futures use their own
            // defaults at click time instead.
            var is_level2 = NewProtocol.CurrentToken.AuthPassport.IsLevel2();
            List<string> candleindicator = null;
            List<string> candleindicator_melvinex = null;

            var candleIndicatorFutures_ZhuTu = new List<string>
            {
                CandleMaPack,
                CandleBollPack,
                Candle9ZhuanPack,
                CandleBbiPack,
                CandleDkxPack,
                CandleExpmaPack,
                CandleEnePack
            };

            var candleIndicatorFutures_MelviNex = new List<string>
            {
                CandlePositionPack,
                candle_volume_pack,
                candle_amount_pack, CandleBasisPack, CandleMacdPack, CandleKdjPack, CandleRsiPack, CandleBollMelviNexPack,
                CandleBiasPack, CandleWrPack, CandleAsiPack, CandleVrPack, CandleCciPack, CandleDmiPack,
            };

            // The futures melvinex defaults end with the extra system indicators held in the
            // field.
            candleIndicatorFutures_MelviNex.AddRange(_futuresSystemIndicators);
            if (is_level2)  //有行情等级权限
            {
                candleindicator = CommonPackName.listZhutuPackname.ToList();
                candleindicator_melvinex = new List<string>
                {
                    Weldalio.Sdk.IndicatorKeys.CandlePack,
                    CandleCFQSet ,
                    candle_volume_pack,
                    candle_amount_pack,
                    CandleMaPack, CandleMacdPack, CandleKdjPack,
                    CandleMagicWavePack, CandleMainCapitalPack, "主力净额", CandleBollPack, Candle9ZhuanPack, CandleWuXianPu,
                    CandleBbiPack, CandleDkxPack, CandleFundBarginHuntingPack, CandleCapitalWarehousePack, "融资融券",
                    "ARBR", "BBI", "DPO", "MTM", "TRIX", "新DMA", CandleAuctionDealPack, CandleAuctionYdRatioPack, CandleMainPack,
                    CandleRsiPack, CandleBollMelviNexPack, CandleBiasPack, CandleExpmaPack, CandleWrPack, CandleAsiPack,
                    CandleVrPack, CandleCciPack, CandleEnePack, CandleDmiPack, "DMA", "SAR", CandleOBV_Pack
                };
            }
            else
            {
                candleindicator = new List<string>
                {
                    CandleMaPack,
                    CandleBollPack,
                    Candle9ZhuanPack,
                    CandleWuXianPu,
                    CandleBbiPack,
                    CandleDkxPack,
                    CandleExpmaPack,
                    CandleEnePack
                };
                candleindicator_melvinex = new List<string>
                {
                    Weldalio.Sdk.IndicatorKeys.CandlePack,
                    CandleCFQSet ,
                    candle_volume_pack,
                    candle_amount_pack,
                    CandleMaPack, CandleMacdPack, CandleKdjPack,
                    CandleMagicWavePack, CandleMainCapitalPack, CandleBollPack, Candle9ZhuanPack, CandleWuXianPu,
                    CandleBbiPack, CandleDkxPack, CandleAuctionDealPack, CandleAuctionYdRatioPack, CandleMainPack,
                    CandleRsiPack, CandleBollMelviNexPack, CandleBiasPack, CandleExpmaPack, CandleWrPack, CandleAsiPack,
                    CandleVrPack, CandleCciPack, CandleEnePack, CandleDmiPack, "DMA", "SAR", "融资融券", "ARBR",
                    "BBI", "DPO", "MTM", "TRIX", "新DMA", CandleOBV_Pack
                };
            }


            // The restore handlers capture the default lists built above but read _currentSecurity
            // when clicked. _hasChanged is set before the confirm dialog, so it stays set even if
            // the user declines. Handled stops further processing of the mouse press.
            if (MelvinexExpander.RecoverImgLable != null)
                MelvinexExpander.RecoverImgLable.PreviewMouseLeftButtonDown += (s1, e1) =>
                {
                    this._hasChanged = true;
                    if (_currentSecurity.Market.IsChinaFutures())
                        RestoreIndex(candleIndicatorFutures_MelviNex, false);
                    else
                        RestoreIndex(candleindicator_melvinex, false);
                    e1.Handled = true;
                    WeldalioBratenor.Current.SendActionRightNow(25099, PageNames.QuotationPage, 0, 0, 0, new[] { "indexstore", "mine", "secdefault" });
                };

            if (ZhutuExpander.RecoverImgLable != null)
                ZhutuExpander.RecoverImgLable.PreviewMouseLeftButtonDown += (s1, e1) =>
                {
                    this._hasChanged = true;
                    if (_currentSecurity.Market.IsChinaFutures())
                        RestoreIndex(candleIndicatorFutures_ZhuTu, true);
                    else
                        RestoreIndex(candleindicator, true);
                    e1.Handled = true;
                    WeldalioBratenor.Current.SendActionRightNow(25099, PageNames.QuotationPage, 0, 0, 0, new[] { "indexstore", "mine", "maindefault" });
                };
        }
        #endregion


        #region 数据操作
        /// <summary>
        /// 显示指标位置变化的指标列表
        /// </summary>
        /// <param name="listChangeInfo"></param>
        private void ChangeListIndex(List<WrapItemChangeInfo> listChangeInfo)
        {
            foreach (WrapItemChangeInfo changInfo in listChangeInfo)
            {
                bool findOK = false;
                if (changInfo.is_old_zhutu)
                {
                    // For every change that starts on the main chart, the old name is dropped from
                    // the main-name map. Only a main-to-main rename adds an entry back, keyed by
                    // the new name.
                    system_variable_instance.instance.DicKeyToMainPackName.Remove(changInfo.old_name);
                    if (changInfo.is_new_zhutu)  //主图为主图
                    {
                        // Only the first match is renamed. The map entry is re-added under the new
                        // name even when no list entry matched.
                        for (var i = 0; i < list_zhutu_name.Count; i++)
                        {
                            { if (list_zhutu_name[i].PackName == changInfo.old_name)  //主图里面找到
                                {
                                    list_zhutu_name[i].PackName = changInfo.new_name;
                                    findOK = true;
                                    break;
                                }
                            }
                        }

                        system_variable_instance.instance.DicKeyToMainPackName[changInfo.new_name] = changInfo.new_name;
                    }
                    else
                    {
                        for (var i = 0; i < list_zhutu_name.Count; i++)
                        {
                            { if (list_zhutu_name[i].PackName == changInfo.old_name)  //主图里面找到
                                {
                                    // Removing inside the index loop is followed by break, so the
                                    // shifted indices are never visited.
                                    list_zhutu_name.Remove(list_zhutu_name[i]);
                                    findOK = true;
                                    break;
                                }
                            }
                        }
                        if (findOK)
                        {
                            // Union puts the new item first and keeps the existing order after it.
                            // Duplicates are dropped by IndicatorPackInfo's equality, and the
                            // result is a new list instance.
                            var temp_list = new List<IndicatorPackInfo>();
                            // The moved item is flagged as custom, and as either Python or
                            // MyLanguage according to changInfo.IsPython.
                            temp_list.Add(new IndicatorPackInfo(changInfo.new_name, false, true, changInfo.IsPython, !changInfo.IsPython, false, false, false, false));
                            list_melvinex_name = temp_list.Union(list_melvinex_name).ToList();
                        }
                    }
                }
                else
                {
                    if (!changInfo.is_new_zhutu)   //副图为副图
                    {
                        for (var i = 0; i < list_melvinex_name.Count; i++)
                        {

                            { if (list_melvinex_name[i].PackName == changInfo.old_name)  //副图里面找到
                                {
                                    list_melvinex_name[i].PackName = changInfo.new_name;
                                    findOK = true;
                                    break;
                                }
                            }
                        }
                    }
                    else //副图为主图
                    {
                        for (var i = 0; i < list_melvinex_name.Count; i++)
                        {

                            { if (list_melvinex_name[i].PackName == changInfo.old_name)  //副图里面找到
                                {
                                    list_melvinex_name.Remove(list_melvinex_name[i]);
                                    findOK = true;
                                    break;
                                }
                            }
                        }
                        if (findOK)
                        {
                            var temp_list = new List<IndicatorPackInfo>();
                            // No entry is added to DicKeyToMainPackName here. The moved item is
                            // marked main only through its first flag.
                            temp_list.Add(new IndicatorPackInfo(changInfo.new_name, true, true, changInfo.IsPython, !changInfo.IsPython, false, false, false, false));

                            list_zhutu_name = temp_list.Union(list_zhutu_name).ToList();
                        }
                    }
                }
                // The fallback renames only the first matching catalog item and sets its main flag
                // to the destination side.
                if (!findOK)  //找不到
                {
                    foreach (var child in this.UnSelectedExpander.DataPanel.Children)
                    {
                        if (child is WrapExpanderItem)
                        {
                            var data_item = child as WrapExpanderItem;
                            if (data_item._pack_name == changInfo.old_name)
                            {
                                data_item._pack_name = changInfo.new_name;
                                data_item._show_name = changInfo.new_name;
                                data_item.IsMainPack = changInfo.is_new_zhutu;
                                break;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Both actions are sent before the unsaved check, so they are recorded even when the check
        /// returns false and the editor never opens. A new window is created on each call.
        /// ShowDialog blocks, so the Closed handler has finished by the time this method returns.
        /// </summary>
        public void ShowMyLanguageEditor(WrapExpanderItem item)
        {
            WeldalioBratenor.Current.SendActionNew(25299, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new[] { "个股", "指标管理", "公式指标" });
            WeldalioBratenor.Current.SendShow(28920, new[] { "个股", "指标管理", "公式指标编辑器" });

            if (!HasChangedHappend())
                return;

            _myLanguageEditorWindow = new WeldalioWindow(true, false)
            {
                ResizeMode = ResizeMode.CanResize
            };
            if (_myLanguageEditor == null)
            {
                // A null item starts the editor without a preselected indicator.
                _myLanguageEditor = new MyLanguageEditor(item, ParentWidget, _pageName);
            }
            else
            {
                _myLanguageEditor.SetStartedOpenTabItem(item, _currentSecurity);
            }
            _myLanguageEditorWindow.Content = _myLanguageEditor;
            _myLanguageEditorWindow.Width = 940;
            _myLanguageEditorWindow.Height = 720;
            _myLanguageEditorWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            _myLanguageEditorWindow.EnableEscapeQuit();
            _myLanguageEditorWindow.HideMInBtn();
            // When this control's window is collapsed, the application's main window becomes the
            // owner. Otherwise the owner is the nearest WeldalioWindow containing this control.
            _myLanguageEditorWindow.Owner = Window.GetWindow(this).Visibility == Visibility.Collapsed ? Application.Current.MainWindow : WeldalioWindow.GetParentWindow(this);

            _myLanguageEditorWindow.Loaded += (sender2, e2) =>
            {
                _myLanguageEditorWindow.SetTitleContentByKey("Product.Indicator.MyLanguage.Name");
                _myLanguageEditorWindow.Title = "公式指标";
            };

            // Closing is refused while the window is not visible, and also while the editor
            // reports unsaved work through CheckHasSaved.
            _myLanguageEditorWindow.Closing += (sender2, e2) =>
              {
                  if (!_myLanguageEditorWindow.IsVisible)
                  {
                      e2.Cancel = true;
                  }
                  else
                  {
                      if (!_myLanguageEditor.CheckHasSaved())
                      {
                          e2.Cancel = true;
                      }
                  }
              };
            _myLanguageEditorWindow.Closed += _myLanguageEditorWindow_Closed;
            _myLanguageEditorWindow.ShowDialog();
        }

        /// <summary>
        /// Order matters: the change list and reload flag are read before RemoveUnuseIndicator
        /// clears the editor's lists. Renames are broadcast as old/new pairs, the expanders are
        /// rebuilt only if the editor asks for it, and the current expander items are then saved
        /// unconditionally. Both editor fields are set to null, so the next open builds a new
        /// editor.
        /// </summary>
        void _myLanguageEditorWindow_Closed(object sender, EventArgs e)
        {
            _myLanguageEditorWindow.HideLayer();
            _myLanguageEditor.TrySaveCustomIndicatorOrder();
            // 由于Remove函数会修改ListChangedInfo的引用 所以需要保存一份放在临时变量中
            var listChangedInfo = _myLanguageEditor.ListChangedInfo.ToList();
            bool reload = _myLanguageEditor.IsNeedReload();
            //删除掉的指标处理
            RemoveUnuseIndicator(_myLanguageEditor);


            //重命名操作
            if (listChangedInfo.Count > 0)
            {
                var args = new IndicatorRenameArgs();
                foreach (var item in listChangedInfo)
                {
                    args.listOldNameToNewName.Add(new KeyValuePair<string, string>(item.old_name, item.new_name));
                }
                ConsoleCommands.IndicatorRenameCommand.command.Execute(args, Application.Current.MainWindow);
            }

            //要先调用RemoveUnuseIndicator 等重置了IndicatorModel数据后 再重载界面
            if (reload)
            {

                ReloadAll();
                ReloadCombinationPage();
            }
            SaveIndicator(true);
            _myIndicatorWeldalioTag.IsChecked = true;
            _myLanguageEditor = null;
            _myLanguageEditorWindow = null;
        }

        /// <summary>
        /// For each removed name, drops the first match from each list, and for main items its
        /// DicKeyToMainPackName entry, then deletes it from all combinations. Renames are applied
        /// next, and both editor lists are cleared so that they are not applied twice. _hasChanged
        /// is reset.
        /// </summary>
        private void RemoveUnuseIndicator(MyLanguageEditor myLanguageEditor)
        {
            foreach (var item in myLanguageEditor.ListRemoveName)
            {
                for (int i = 0; i < list_zhutu_name.Count; i++)
                {
                    if (list_zhutu_name[i].PackName == item)
                    {
                        system_variable_instance.instance.DicKeyToMainPackName.Remove(item);
                        list_zhutu_name.Remove(list_zhutu_name[i]);
                        break;
                    }
                }

                for (int i = 0; i < list_melvinex_name.Count; i++)
                {
                    if (list_melvinex_name[i].PackName == item)
                    {
                        list_melvinex_name.Remove(list_melvinex_name[i]);
                        break;
                    }
                }
                IndexCombinationManager.Instance.DeleteIndicator(item);
            }
            //显示指标位置变化的指标列表
            ChangeListIndex(myLanguageEditor.ListChangedInfo);
            myLanguageEditor.ListRemoveName.Clear();
            myLanguageEditor.ListChangedInfo.Clear();
            _hasChanged = false;
        }

        /// <summary>
        /// 判断是否已经修改过
        /// </summary>
        private bool _hasChanged
        { get; set; }

        /// <summary>
        /// Returns true at once when nothing changed. Save writes the layout and then re-reads the
        /// lists from ParentWidget. A close through the dialog's close button returns false and
        /// leaves the edits and flag as they are. "Don't save" falls through to ReloadAll, which
        /// rebuilds the expanders from the lists and discards their edits.
        /// </summary>
        public bool CheckHasUnSave()
        {
            if (_hasChanged)
            {
                var confirm_window = CommonPackName.MakeNotifyBox("是否要保存对指标顺序的修改？\r\n如果不保存，更改的内容将丢失", "Common.DialogSave",
                "Common.DialogNotSave");
                var dialogResult = confirm_window.ShowDialog();
                if (dialogResult != null && dialogResult == true)
                {
                    this.SaveIndicator(true);
                    GetPackInfoName(ref list_zhutu_name, ref list_melvinex_name);
                }
                else if (confirm_window.CloseButton.IsMouseOver)
                {
                    return false;
                }
                ReloadAll();
                _hasChanged = false;
            }
            return true;
        }
        /// <summary>
        /// 保存设置的指标
        /// </summary>
        /// <param name="reload">是否更新界面显示 删除掉的指标保存时不需要更新</param>
        private void SaveIndicator(bool reload)
        {
            //保存主图指标
            List<string> list_pack = new List<string> { Weldalio.Sdk.IndicatorKeys.CandlePack, CandleCFQSet };
            // The list always starts with CandlePack and CandleCFQSet, followed by main items in
            // expander order. The first matching syntax wins: PineScript gets "PineScriptMain_" or
            // "PineScript_" by IsMainPack, then "StrategyMain_", "PatternMain_", "UMAIN_" (Python)
            // or "MLMAIN_" (MyLanguage). Example: a MyLanguage item "ABC" is saved as
            // "MLMAIN_ABC".
            foreach (var child in this.ZhutuExpander.DataPanel.Children)
            {
                if (child is WrapExpanderItem)
                {
                    var tempItem = child as WrapExpanderItem;
                    if (tempItem != null)
                    {
                        var packName = tempItem._pack_name;
                        var packKey = packName;
                        if (tempItem.IsPineScriptSyntax)
                        {
                            packKey = (tempItem.IsMainPack ? "PineScriptMain_" : "PineScript_") + packKey;
                        }
                        else if (tempItem.IsStrategySyntax)
                        {
                            packKey = "StrategyMain_" + packKey;
                        }
                        else if (tempItem.IsPatternSyntax)
                        {
                            packKey = "PatternMain_" + packKey;
                        }
                        else if (tempItem.IsPythonPack)
                        {
                            packKey = "UMAIN_" + packKey;
                        }
                        else if (tempItem.IsMyLanguageSyntax)
                        {
                            packKey = "MLMAIN_" + packKey;
                        }
                        else
                        {
                            packKey = tempItem._pack_name;
                        }
                        list_pack.Add(packKey);
                    }
                }
            }

            //保存副图指标
            foreach (var child in this.MelvinexExpander.DataPanel.Children)
            {
                if (child is WrapExpanderItem)
                {
                    var tempItem = child as WrapExpanderItem;
                    if (tempItem != null)
                    {
                        var packName = tempItem._pack_name;
                        var packKey = packName;
                        if (tempItem.IsPineScriptSyntax)
                        {
                            packKey = "PineScript_" + packKey;
                        }
                        else if (tempItem.IsPythonPack)
                        {
                            packKey = "UFUTU_" + packKey;
                        }
                        else if (tempItem.IsMyLanguageSyntax)
                        {
                            packKey = "MLFUTU_" + packKey;
                        }
                        else
                        {
                            packKey = tempItem._pack_name;
                        }
                        list_pack.Add(packKey);
                    }
                }
            }

            //此函数会更新指标加载的PackName。
            system_variable_instance.instance.SaveIndicatorToFile(_pageName, list_pack);

            //再更新主图副图包名映射
            foreach (var item in list_pack)
            {
                if (!system_variable_instance.instance.DicPageNameToIndicator[_pageName].Contains(item))
                    system_variable_instance.instance.DicPageNameToIndicator[_pageName].Add(item);
            }

            system_variable_instance.instance.DicPageNameToIndicator[_pageName].RemoveWhere(d => !list_pack.Contains(d));

            // Deleted indicators are saved with reload false, so ParentWidget is not asked to
            // rebuild.
            if (reload)
            {
                this.ReloadIndex(list_pack, this._pageName);
            }
        }

        /// <summary>
        /// 保存指标修改到ini文件 让指标在线程里面先加载
        /// </summary>
        /// <param name="list_pack"></param>
        private void ReloadIndex(List<string> list_pack, string page_name)
        {
            CurrentStrategyContext.IsSetting = true;
            this.ParentWidget.ReStoreDefaultIndicators(list_pack, page_name);
            CurrentStrategyContext.IsSetting = false;
        }
        /// <summary>
        /// 整体设置WrapExpander的数据（包括选择指标包的数据转换）
        /// </summary>
        /// <param name="name"></param>
        /// <param name="list_pack_name"></param>
        public WrapExpander SetItems(string name, List<IndicatorPackInfo> list_pack_name, IIndicatorManage ParentWidget)
        {
            WrapExpander expand = new WrapExpander(name, _pageName, list_pack_name, ExpanderType.remove_after_delete, true)
            {
                _parentWidget = ParentWidget
            };
            return expand;
        }

        /// <summary>
        /// Catalog order: "一目均衡表" first, flagged like a Python pack; then system main names; then
        /// level-1 or level-2 melvinex names plus the QZX pack for QZX futures; then .py packs;
        /// then user .py packs; then non-draft custom models. Nothing is deduplicated, so a name
        /// found in two sources appears twice.
        /// </summary>
        List<IndicatorPackInfo> GetAllIndexs(Security sec)
        {
            var temp_zhutu = CommonPackName.listZhutuPackname.ToList();
            var temp_melvinex = CommonPackName.Level1ListMelvinexPackname.ToList();
            var is_level2 = NewProtocol.CurrentToken.AuthPassport.IsLevel2();
            if (is_level2)   //有行情等级权限
            {
                temp_melvinex = CommonPackName.Level2ListMelvinexPackname.ToList();
            }
            // The QZX check reads the _currentSecurity field while the "融资融券" filter reads the sec
            // argument. Both callers pass _currentSecurity, so they agree.
            if (Helpers.IsQzxFuture(_currentSecurity))
            {
                temp_melvinex.Add(CandleFutureQZXPack);
            }
            var all_indexs = new List<IndicatorPackInfo>
            {
                new IndicatorPackInfo("一目均衡表", false, false, true, false, false, false, false, false)
            };
            foreach (var it in temp_zhutu)
            {
                all_indexs.Add(new IndicatorPackInfo(it, true, false, false, false, false, false, false, false));
            }
            foreach (var it in temp_melvinex)
            {
                all_indexs.Add(new IndicatorPackInfo(it, false, false, false, false, false, false, false, false));
            }

            var index_pack_list = Weldalio.Sdk.IndicatorFileManager.GetCustomIndicatorPathFilesListWithSuffix(false, ".py");

            foreach (var pack in index_pack_list)
            {
                //由于文件名重复问题，把一目均衡表改成内置指标，删除掉该用户ini中的指标。
                if (pack.PackName == "一目均衡表")
                    continue;

                if (pack.PackName == "F10演示")
                    continue;

                // Margin trading is left out for China futures, and "主力净额" only appears with
                // level-2 access.
                if (pack.PackName == "融资融券" && sec.Market.IsChinaFutures())
                    continue;

                if (pack.PackName == "主力净额" && !is_level2)
                    continue;


                all_indexs.Add(pack);
            }

            var user_custom_packs = Weldalio.Sdk.IndicatorFileManager.GetUserCustomIndicatorDicWithSuffix(".py");

            // ToList takes a snapshot of the dictionary's values before the loop.
            foreach (var pack in user_custom_packs.Values.ToList())
            {
                all_indexs.Add(pack);
            }

            var custom_packs = IndicatorConfig.GetCustomIndicatorModels();

            foreach (var pack in custom_packs)
            {
                if (pack.IsDraft)  //草稿不显示
                    continue;
                // The model's Type string selects the syntax flag: "MyLanguage", "Strategy",
                // "Pattern" or "PineScript". Drafts were skipped above, so IsTxt is false for
                // every entry built here and OnItemDelete does not skip them.
                var indexInfo = new IndicatorPackInfo(pack.Name, pack.IsMain, true, false, pack.Type == "MyLanguage", false, pack.Type == "Strategy", pack.Type == "Pattern", pack.Type == "PineScript");
                indexInfo.MyLanguageGroupName = pack.Category;
                indexInfo.IsTxt = pack.IsDraft;
                all_indexs.Add(indexInfo);
            }

            return all_indexs;
        }

        /// <summary>
        /// 创建WrapExpander
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private WrapExpander ReloadItems(string name, ExpanderType type, IIndicatorManage ParentWidget, Security sec)
        {
            var list_pack_name = GetAllIndexs(sec);
            WrapExpander expand = new WrapExpander(name, _pageName, list_pack_name, type, false)
            {
                _parentWidget = ParentWidget
            };
            return expand;
        }

        /// <summary>
        /// Each rebuilt expander reports double clicks, item changes and deletions back to this
        /// control.
        /// </summary>
        private void AddHandlerToExpander(WrapExpander expand)
        {
            expand.DoubleClickHandler += OnItemDoubleClick;
            expand.UpdateHandler += Update;
            expand.DeleteHandler += OnItemDelete;
        }

        /// <summary>
        /// Text items are ignored. Otherwise the item is marked deleted before the path lookup, so
        /// it stays marked even when no path is found. With a path, the first matching list entry
        /// is removed, the file is deleted if present, and any downloaded tag button with the same
        /// display text loses its unsaved mark. A failure shows a notice and is reported to APM.
        /// </summary>
        public void OnItemDelete(object sender, RoutedEventArgs e)
        {
            WrapExpanderItem _sender_item = sender as WrapExpanderItem;
            if (_sender_item != null)
            {
                string _sender_item_pack_name = _sender_item._pack_name;
                string _sender_item_show_name = _sender_item._show_name;
                if (_sender_item.IsTxt)
                {
                    return;
                }
                _sender_item.IsDeleted = true;

                string path = IndicatorFileManager.GetFormulaIndicatorPath(_sender_item_pack_name, true, false, _sender_item.IsMainPack, _sender_item.IsTxt, _sender_item.IsMyLanguageSyntax, false);

                if (string.IsNullOrEmpty(path))
                    return;

                if (_sender_item.IsMainPack)
                {
                    for (int i = 0; i < list_zhutu_name.Count; i++)
                    {
                        if (list_zhutu_name[i].PackName == _sender_item_pack_name)
                        {
                            list_zhutu_name.Remove(list_zhutu_name[i]);
                            break;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < list_melvinex_name.Count; i++)
                    {
                        if (list_melvinex_name[i].PackName == _sender_item_pack_name)
                        {
                            list_melvinex_name.Remove(list_melvinex_name[i]);
                            break;
                        }
                    }
                }
                if (File.Exists(path))   //删除掉文件
                {
                    try
                    {
                        File.Delete(path);
                        //删除之前下载的指标  
                        TagButton temp_button = null;  //删除已下载的
                        foreach (var item in list_tagbutton)
                        {
                            if (item.text == _sender_item_show_name)
                            {
                                temp_button = item;
                                break;
                            }
                        }
                        if (temp_button != null)
                            temp_button.IsUnSave = false;
                    }
                    catch (Exception ex)
                    {
                        BanTip("删除失败！", WeldalioWindow.GetParentWindow(this));
                        StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "IndexManager", Business = "OnItemDelete" }, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Shows a modal notice with only an OK button, owned by the given window.
        /// </summary>
        public static void BanTip(string tips, WeldalioWindow parentWindow)
        {
            WeldalioWindow notifyWindow = CommonPackName.MakeNotifyBox(tips, "Common.DialogOK", "");
            notifyWindow.Owner = parentWindow;
            notifyWindow.ShowDialog();
        }
        /// <summary>
        /// The action is sent for every item before the type check. MyLanguage items open the
        /// formula editor, PineScript or strategy items open the quote page's right-hand editor by
        /// pack name, and other items do nothing more.
        /// </summary>
        public void OnItemDoubleClick(object sender, RoutedEventArgs e)
        {
            var item = sender as WrapExpanderItem;
            if (item == null)
                return;
            WeldalioBratenor.Current.SendActionRightNow(25099, PageNames.QuotationPage, 0, 0, 0, new[] { "indexstore", "mine", "edit", "success" });
            if (item.IsMyLanguageSyntax)
            {
                ShowMyLanguageEditor(item);
            }
            else if (item.IsPineScriptSyntax || item.IsStrategySyntax)
            {
                OpenQuotePageRightEventArgs args = new OpenQuotePageRightEventArgs()
                {
                    Operation = OpenQuotePageRightEventArgs.Action.Edit,
                    UniqueId = item._pack_name,
                };
                ConsoleCommands.OpenQuotePageRightPageCommand.command.Execute(args, Application.Current.MainWindow);
            }
        }
        /// <summary>
        /// Marks the layout changed and forwards the item's state to each expander that is not
        /// under the mouse pointer. The zhutu and melvinex conditions are exact opposites: a name
        /// known to DicKeyToMainPackName or an item marked main goes to zhutu, anything else goes
        /// to melvinex.
        /// </summary>
        public void Update(object sender, RoutedEventArgs e)
        {
            _hasChanged = true;
            var item = sender as WrapExpanderItem;
            if (item != null)
            {
                string pack_name = item._pack_name;
                string show_name = item._show_name;
                bool minshow = item.IsMinsImge;
                bool sys_pack = !item.IsDiyPack;
                bool python_pack = item.IsPythonPack;
                bool zhutu = item.IsMainPack;
                bool is_from_index_market = item.IsFromIndexMarket;
                bool isMyLanguage = item.IsMyLanguageSyntax;
                bool isStrategyScript = item.IsStrategySyntax;
                bool isPatternPack = item.IsPatternSyntax;
                bool isPineScript = item.IsPineScriptSyntax;

                if (!UnSelectedExpander.IsMouseOver)
                {
                    UnSelectedExpander.UpdateShowIndex(pack_name, show_name, minshow, sys_pack, zhutu, python_pack, item.IsDeleted,
                        is_from_index_market, isMyLanguage, isStrategyScript, isPatternPack, isPineScript);
                }
                if (!ZhutuExpander.IsMouseOver)
                {
                    string str;
                    if (system_variable_instance.instance.DicKeyToMainPackName.TryGetValue(pack_name, out str) || item.IsMainPack)
                    {
                        ZhutuExpander.UpdateShowIndex(pack_name, show_name, minshow, sys_pack, zhutu, python_pack, item.IsDeleted,
                        is_from_index_market, isMyLanguage, isStrategyScript, isPatternPack, isPineScript);
                    }
                }
                if (!MelvinexExpander.IsMouseOver)
                {
                    string str;
                    if (!system_variable_instance.instance.DicKeyToMainPackName.TryGetValue(pack_name, out str) && !item.IsMainPack)
                    {
                        MelvinexExpander.UpdateShowIndex(pack_name, show_name, minshow, sys_pack, zhutu, python_pack, item.IsDeleted,
                        is_from_index_market, isMyLanguage, isStrategyScript, isPatternPack, isPineScript);
                    }
                }
            }
        }
        /// <summary>
        /// Clears both lists in place and rebuilds them from ParentWidget's toggle buttons. A
        /// button counts unless it is Collapsed, and its Tag must be an IndicatorInfo for the cast
        /// to work. The lists are only cleared and appended to, never reassigned, so the caller
        /// keeps the same list objects.
        /// </summary>
        public void GetPackInfoName(ref List<IndicatorPackInfo> list_zhutu_name, ref List<IndicatorPackInfo> list_melvinex_name)
        {
            list_zhutu_name.Clear();
            list_melvinex_name.Clear();
            foreach (var item in ParentWidget.AllMainToggleBtnList)
            {
                if (item.Visibility != Visibility.Collapsed)
                {
                    var packKey = ((IndicatorInfo)item.Tag).PackKey;
                    var isSystemPack = system_variable_instance.instance.IsSystemPack(packKey);
                    var isMyLanguagePack = system_variable_instance.instance.IsMyLanguagePack(packKey);
                    var isPythonPack = system_variable_instance.instance.IsPythonPack(packKey);
                    var isStrategyScript = system_variable_instance.instance.IsStrategyScriptPack(packKey);
                    var isPatternPack = system_variable_instance.instance.IsPatternScriptPack(packKey);
                    var isPineScript = system_variable_instance.instance.IsPineScriptPack(packKey);

                    // The custom flag is the inverse of IsSystemPack. Each script kind is looked
                    // up separately from system_variable_instance.
                    var temp = new IndicatorPackInfo(packKey, true, !isSystemPack, isPythonPack, isMyLanguagePack, false, isStrategyScript, isPatternPack, isPineScript);
                    list_zhutu_name.Add(temp);
                }

            }
            foreach (var item in ParentWidget.AllDeputyToggleBtnList)
            {
                if (item.Visibility != Visibility.Collapsed)
                {
                    var packKey = ((IndicatorInfo)item.Tag).PackKey;
                    var isSystemPack = system_variable_instance.instance.IsSystemPack(packKey);
                    var isMyLanguagePack = system_variable_instance.instance.IsMyLanguagePack(packKey);
                    var isPythonPack = system_variable_instance.instance.IsPythonPack(packKey);
                    var isStrategyScript = system_variable_instance.instance.IsStrategyScriptPack(packKey);
                    var isPatternPack = system_variable_instance.instance.IsPatternScriptPack(packKey);
                    var isPineScript = system_variable_instance.instance.IsPineScriptPack(packKey);

                    var temp = new IndicatorPackInfo(packKey, false, !isSystemPack, isPythonPack, isMyLanguagePack, false, isStrategyScript, isPatternPack, isPineScript);

                    list_melvinex_name.Add(temp);
                }
            }
        }
        #endregion
    }
}
