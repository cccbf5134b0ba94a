/*
 * Builds a two-column left sidebar: a narrow first column of icon buttons, and a second column of
 * tabs that holds either a docking page for the chosen button or a security list. The buttons come
 * from a JSON resource embedded in the assembly. Clicks, tab changes, page switches and security
 * double-clicks all pass through shared state: the selected button, the last shown button page,
 * the favourite and last-list tabs, and the expanded flag. That flag is stored under
 * "LeftSideBar/EnableExpand". Each resize is applied to column 0 of the top layout grid and
 * reported through UpdateSplitterStateAction. Page switches and double-clicks reach the widget
 * only through the LeftSideBarChangeCommand binding.
 */
using Weldalio.Util;
using Weldalio.Core;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.LayoutManager;
using Weldalio.LayoutManager.Layout;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Model;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Service.WatchAssist;
using Weldalio.Sdk.Util;
using Weldalio.NanoApps.LegacyPages;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Core.DataModel;

namespace Product.B2B
{
    public class LeftSideBarWidget : Widget
    {
        #region 系统预置选项卡
        /// <summary>
        /// Compared with PageNames.QuotationPage to decide whether double-clicks manage the list
        /// tabs and which label the button actions send. OnPageSwitch updates it only after
        /// AutoOpenOrHideWhenGoToPage has run.
        /// </summary>
        public string CurPageName = PageNames.FavouritesPage;
        /// <summary>
        /// Button page most recently shown by ReplaceTabItem. When a different page is shown, this
        /// one is removed from the tab control but stays in _listDragTabItems, so FindTabItem can
        /// reuse it later.
        /// </summary>
        private UniformGridTabItem _lastTabItem = null;
        /// <summary>
        /// Security list tab for blocks other than favourites. It is created eagerly with a real
        /// widget, and OnDoubleClickSecurity changes its header and block for each block it shows.
        /// </summary>
        private UniformGridTabItem _lastListTag = null;
        /// <summary>
        /// Starts as a placeholder around a bare FrameworkElement. OnSecondColumnTabChange swaps it
        /// for a real security list widget the first time it is selected.
        /// </summary>
        private UniformGridTabItem _favouriteListTag = null;
        /// <summary>
        /// Registry of tabs this widget has created, searched by FindTabItem and scanned by
        /// QuotationPageSecurityChanged. The list tags are added and removed here together with the
        /// tab control. Button pages stay here even after they leave the control.
        /// </summary>
        private List<UniformGridTabItem> _listDragTabItems = new List<UniformGridTabItem>();
        /// <summary>
        /// Receives true when the first or second column is opened and false when the sidebar
        /// shrinks to the button column or disappears.
        /// </summary>
        public Action<bool> UpdateSplitterStateAction = null;
        /// <summary>
        /// Backing field for IsExpanded. CreateDefaultLayout loads it directly from the stored
        /// setting, which skips the setter's icon change and save.
        /// </summary>
        private bool _isExpand = false;
        #endregion

        #region DockingManagers
        /// <summary>
        /// Set while the favourite tab is rebuilt, so the SelectedItemChanged events raised by the
        /// remove and add calls are ignored by OnSecondColumnTabChange.
        /// </summary>
        private bool _isSettingTabControl = false;
        /// <summary>
        /// Its ActualGrid column 0 hosts this widget. Whether its ChildCell_1 is visible decides
        /// IsFullScreen.
        /// </summary>
        private RecursiveLayouter _topLayout;
        /// <summary>
        /// Holds every docking manager created by CreateCustomPage; entries are only ever added.
        /// </summary>
        private readonly List<PluginDockingManager> _dockingManagers = new List<PluginDockingManager>();

        #endregion

        #region 一级菜单
        /// <summary>
        /// Vertical stack holding the collapse label, the full-screen icon and then the config
        /// buttons, in that order.
        /// </summary>
        private StackPanel _buttonPanel = null;
        /// <summary>
        /// Second column. Its SelectedItem being null is what AutoOpenOrHideWhenGoToPage treats as
        /// "nothing to show".
        /// </summary>
        private UniformGridTabControl _leftContainer = null;
        /// <summary>
        /// First-column button whose page is open, or null when none is. The click, tab-change and
        /// unselect paths all read and reset it.
        /// </summary>
        private ThreeStatesButton _currentSelectedButton = null;
        /// <summary>
        /// Bottom button. Its icon follows the watch-assist state, and clicking it opens the
        /// settings dialog on the help tab.
        /// </summary>
        private WeldalioIconButton _voiceButton = null;
        /// <summary>
        /// Config buttons in config order. Index 0 is clicked programmatically whenever the sidebar
        /// opens with no button selected.
        /// </summary>
        private List<ThreeStatesButton> ListLeftSideButtons = new List<ThreeStatesButton>();
        /// <summary>
        /// Width of the sidebar when only the button column shows, and the minimum width given to
        /// grid column 0.
        /// </summary>
        private const double _firstColumnWidth = 36;
        #endregion

        /// <summary>
        /// Hidden unless the special config check in CreateDefaultLayout passes. Its
        /// IconGeometryKey doubles as state: "DrawingGroup.FullScreenOpen" means the layout is not
        /// in full screen.
        /// </summary>
        public WeldalioIcon FullScreenBtn = new WeldalioIcon("DrawingGroup.FullScreenOpen")
        {
            Visibility = Visibility.Collapsed,
            IconStretch = Stretch.None,
            SizePattern = IconSizePattern.MiniNew,
            Margin = new Thickness(0, 16, 0, 0)
        };
        /// <summary>
        /// The IsExpanded setter swaps this label's content between _iconCollapse and _iconExpand.
        /// </summary>
        private Label _collapsedButton = null;
        private WeldalioIcon _iconExpand;
        private WeldalioIcon _iconCollapse;

        /// <summary>
        /// Order matters here. CreateDefaultLayout creates _leftContainer, which
        /// AutoOpenOrHideWhenGoToPage needs. The action is assigned before that call so the first
        /// splitter notification reaches the caller. When no tab is selected, that call shrinks the
        /// sidebar to the 36-pixel button column.
        /// </summary>
        public LeftSideBarWidget(ViewableModule parent, Action<bool> updateSplitterStateAction, RecursiveLayouter topLayout) : base(parent)
        {
            _topLayout = topLayout;
            CreateDefaultLayout();
            UpdateSplitterStateAction = updateSplitterStateAction;
            AutoOpenOrHideWhenGoToPage(PageNames.FavouritesPage);
            ((ConsoleCommand)ConsoleCommands.LeftSideBarChangeCommand).command_binding.Executed += Command_binding_Executed;
            // Restoring the stored expanded state waits until Loaded, because it resizes the top
            // layout and raises synthetic clicks on the buttons.
            Loaded += LeftSideBarWidget_loaded;
        }

        /// <summary>
        /// Detaches itself first, so the restore and the event subscription happen once even if the
        /// control is loaded again.
        /// </summary>
        private void LeftSideBarWidget_loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= LeftSideBarWidget_loaded;
            // Queries the voice state on a thread-pool thread. UpdateVoiceButtonIcon marshals the
            // icon change back to the dispatcher.
            _ = Task.Run(async () =>
            {
                await UpdateVoiceButtonIcon();
            });
            AggregatorInstance.EventAggregator?.Subscribe<VoiceSettingEvent>(VoiceSettingChanged);
            // If the stored setting says expanded, reopens the second column. When no button is
            // selected, it shows the first button's page by raising the same MouseLeftButtonUp
            // event that InitButtonClick listens to.
            if (IsExpanded)
            {
                ExpandLeftSecondColumn();
                if (_currentSelectedButton == null && ListLeftSideButtons.Count > 0)
                {
                    // Synthetic event with a timestamp of 0, routed as MouseLeftButtonUp so that
                    // only the handler added in InitButtonClick reacts.
                    MouseButtonEventArgs args = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left);
                    args.RoutedEvent = UIElement.MouseLeftButtonUpEvent;
                    ListLeftSideButtons[0].RaiseEvent(args);
                }
            }
            else
            {
                CollapseLeftSecondColumn();
            }
        }

        /// <summary>
        /// The returned task is not awaited, so this handler returns before the icon has changed.
        /// </summary>
        private void VoiceSettingChanged(VoiceSettingEvent argEvent)
        {
            UpdateVoiceButtonIcon();
        }

        /// <summary>
        /// Reads IsOpen on the calling thread, then sets the open or closed icon key through the
        /// dispatcher at ApplicationIdle priority. This makes the method usable from both the
        /// thread pool and the UI thread.
        /// </summary>
        private async Task UpdateVoiceButtonIcon()
        {
            bool isVoiceAssistEnabled = WatchAssistService.Instance.GetManager().IsOpen();
            string iconKey = isVoiceAssistEnabled ? "DrawingGroup.LeftSideBar.VoiceOpen" : "DrawingGroup.LeftSideBar.VoiceClose";
            await Dispatcher.InvokeAsync(() =>
            {
                _voiceButton.GeometryKey = iconKey;
            }, DispatcherPriority.ApplicationIdle);
        }

        #region 相关状态

        /// <summary>
        /// True whenever ChildCell_1 is not Visible. That includes a null layout or cell, since
        /// null compares unequal to Visible.
        /// </summary>
        public bool IsFullScreen
        {
            get
            {
                return _topLayout?.ChildCell_1?.Visibility != Visibility.Visible;
            }
        }

        public bool IsExpanded
        {
            get
            {
                return _isExpand;
            }
            set
            {
                // Setting the current value does nothing, so the icon change and the save happen
                // only on a real change.
                if (_isExpand == value)
                {
                    return;
                }

                _isExpand = value;
                if (_collapsedButton != null)
                {
                    _collapsedButton.Content = _isExpand ? _iconCollapse : _iconExpand;
                }

                // Saves "True" or "False" from bool.ToString. CreateDefaultLayout lower-cases the
                // stored text before comparing it with "true", so both spellings read back
                // correctly.
                personal_center.instance.SetValue("LeftSideBar/EnableExpand", value.ToString(), true);
            }
        }
        #endregion

        #region 按钮状态管理

        /// <summary>
        /// Acts on the state the button reports after its own click handling. In the Selected case,
        /// the previous button is cleared, and this button's page opens and expands the sidebar. In
        /// the Unselected case, the page is removed, and the second column collapses once no tabs
        /// remain. In the Actived case, the page reopens without touching the previous button.
        /// </summary>
        public void OnFirstColumnButtonClick(ThreeStatesButton button)
        {
            switch (button.CurrentState)
            {
                // 未选中 -> 激活
                case ThreeStatesButton.ButtonState.Selected:
                    {
                        // 取消上一按钮的辅助色
                        if (_currentSelectedButton != null)
                        {
                            _currentSelectedButton.CurrentState = ThreeStatesButton.ButtonState.Unselected;
                        }

                        _currentSelectedButton = button;
                        SelectTabItem(button);
                        IsExpanded = true;
                        break;
                    }
                    
                // 激活 -> 未选中（只点第一列小按钮的时候才会）
                case ThreeStatesButton.ButtonState.Unselected:
                    {
                        // Removes only this button's page. Any list tags still in the container
                        // keep the second column open.
                        UnSelectButton();
                        // 第二列没有内容，收第二列，收到全屏的时候把树恢复为长的
                        if (_leftContainer.GetItemsCount() == 0)
                        {
                            CollapseLeftSecondColumn();

                            // 全屏
                            if (IsFullScreen)
                            {
                                // Leaving full screen with an empty second column: the hidden cell
                                // is shown again, and column 0 takes Width, which
                                // CollapseLeftSecondColumn has just set to 36. The full-screen
                                // icon is reset, so the next click enters full screen again.
                                _topLayout.RestoreChildCell_1();
                                _topLayout.ActualGrid.ColumnDefinitions[0].Width = new GridLength(Width, System.Windows.GridUnitType.Pixel);
                                FullScreenBtn.IconGeometryKey = "DrawingGroup.FullScreenOpen";
                                UiTextExtension.set_text_tooltip(FullScreenBtn, "LeftSideBar.Full");
                            }
                        }
                        break;
                    }
                    
                // 选中 -> 辅助色（只第二列Tag那边切换第二列的Tab页签的时候会出现这个状态）
                case ThreeStatesButton.ButtonState.Actived:
                    {
                        _currentSelectedButton = button;
                        SelectTabItem(button);
                        IsExpanded = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// The config is read from Tag before the field is cleared, because it is needed to find
        /// the tab. The tab leaves the container but stays in _listDragTabItems, so reselecting the
        /// button reuses the same docking page.
        /// </summary>
        private void UnSelectButton()
        {
            if (_currentSelectedButton == null)
            {
                return;
            }

            LeftSideBarConfigItem config = _currentSelectedButton.Tag as LeftSideBarConfigItem;
            
            if (_currentSelectedButton != null)
            {
                _currentSelectedButton.CurrentState = ThreeStatesButton.ButtonState.Unselected;
            }
            
            _currentSelectedButton = null;
            if (config != null)
            {
                // 第二列移除
                UniformGridTabItem tabItem = FindTabItem(config.ButtonKey);
                if (tabItem != null)
                {
                    _leftContainer.RemoveItem(tabItem);
                }
            }
        }

        /// <summary>
        /// The new widget is put in the InLayout group so that QuotationPageSecurityChanged pushes
        /// securities to it. Callers must add the replaced tag to the container and to
        /// _listDragTabItems themselves.
        /// </summary>
        private void CreateFavouriteList()
        {
            Widget security_list = ModuleHost.CreateWidget(WidgetKeys.SecurityListContainer);
            security_list.CastGroup = WidgetGroups.InLayout;
            _favouriteListTag = new UniformGridTabItem("Product.SecurityListContainer", security_list);
        }
        # endregion

        #region LeftContainer
        /// <summary>
        /// Keeps the button states in step with the selected tab. If the selected tab's Tag matches
        /// a button's ButtonKey, that button becomes Selected. Otherwise the current button is
        /// marked Actived while a list tab is showing.
        /// </summary>
        public void OnSecondColumnTabChange(object sender, EventArgs e)
        {
            UniformGridTabItem selectItem = _leftContainer.SelectedItem;
            if (selectItem == null || _isSettingTabControl)
            {
                return;
            }

            if (selectItem == _favouriteListTag)
            {
                // The favourite tag still holds the placeholder, so it is replaced by a real
                // widget while the guard is set, and then selected again.
                if (!(_favouriteListTag.Control is Widget))
                {
                    _isSettingTabControl = true;
                    RemoveFavouriteListTag();
                    CreateFavouriteList();
                    _leftContainer.AddItem(_favouriteListTag);
                    _listDragTabItems.Add(_favouriteListTag);
                    _isSettingTabControl = false;
                    // Set after the guard is cleared, so this selection raises a handled change.
                    // That second pass finds a Widget and takes the else branch.
                    _leftContainer.SelectedItem = _favouriteListTag;
                    return;
                }
                else
                {
                    // Sends action 28417 with the sidebar-content and favourites labels when the
                    // real favourite list is selected.
                    WeldalioBratenor.Current.SendActionNew(28417, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "边栏内容", "自选股" });
                }
            }
            else if (selectItem == _lastListTag)
            {
                // Sends action 28418 with the current header text of the last-list tab.
                WeldalioBratenor.Current.SendActionNew(28418, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] {"边栏内容" , (_lastListTag.Button.Content as TextBlock)?.Text });
            }

            bool isFind = false;
            foreach (ThreeStatesButton button in ListLeftSideButtons)
            {
                // The cast assumes every button's Tag is a LeftSideBarConfigItem, which
                // AddButtonFromConfig guarantees. Matching uses the same Tag-string comparison as
                // FindTabItem.
                if ((button.Tag as LeftSideBarConfigItem).ButtonKey == selectItem?.Tag?.ToString())
                {
                    button.CurrentState = ThreeStatesButton.ButtonState.Selected;
                    isFind = true;
                    WeldalioBratenor.Current.SendActionNew(28419, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "边栏内容", (selectItem.Button.Content as TextBlock)?.Text });
                    break;
                }
            }

            // Reached for the favourite and last-list tabs. The button stays current but shows the
            // Actived colour, and OnFirstColumnButtonClick treats a later click on it as a
            // reselect.
            if (!isFind && _currentSelectedButton != null)
            {
                _currentSelectedButton.CurrentState = ThreeStatesButton.ButtonState.Actived;
            }
        }
        #endregion

        #region 左边栏行为控制
        /// <summary>
        /// On the quotation page, makes sure the favourite tab exists, and auto-selects it if the
        /// sidebar is expanded with no button open. On any other page, both list tags are removed.
        /// The visibility and width are then recomputed from whatever remains selected.
        /// </summary>
        public void OnPageSwitch(string newPageName)
        {
            if (newPageName == PageNames.QuotationPage)
            {
                if (!_leftContainer.ContainsItem(_favouriteListTag))
                {
                    _leftContainer.AddItem(_favouriteListTag);
                    _listDragTabItems.Add(_favouriteListTag);
                }

                if (_currentSelectedButton == null && IsExpanded)
                {
                    // Selecting the placeholder triggers OnSecondColumnTabChange, which builds the
                    // real favourite list widget.
                    _leftContainer.SelectedItem = _favouriteListTag;
                    ExpandLeftSecondColumn();
                }
            }
            else
            {
                RemoveFavouriteListTag();
                RemoveLastListTag();
            }

            AutoOpenOrHideWhenGoToPage(newPageName);
            CurPageName = newPageName;
        }

        /// <summary>
        /// The Contains check keeps a second call from removing twice. The registry and the
        /// container change together.
        /// </summary>
        private void RemoveFavouriteListTag()
        {
            if (_leftContainer.ContainsItem(_favouriteListTag))
            {
                _listDragTabItems.Remove(_favouriteListTag);
                _leftContainer.RemoveItem(_favouriteListTag);
            }
        }

        /// <summary>
        /// Same paired removal for the last-list tag.
        /// </summary>
        private void RemoveLastListTag()
        {
            if (_leftContainer.ContainsItem(_lastListTag))
            {
                _listDragTabItems.Remove(_lastListTag);
                _leftContainer.RemoveItem(_lastListTag);
            }
        }
        #endregion

        #region 双击后弹出逻辑
        /// <summary>
        /// 根据preArgs.from_type判断双击行情表时激活窗口
        /// </summary>
        /// <param name="preArgs"></param>
        /// <param name="sender"></param>
        public void OnDoubleClickSecurity(KeyboardElfResultCastArgs preArgs, object sender)
        {
            // List tabs are managed only on the quotation page. On other pages, only the keyboard
            // is forwarded to the DefaultCastor chosen earlier.
            if (CurPageName == PageNames.QuotationPage)
            {
                // The bad block and the IndexConst, LinkUpdate and Locate sources leave the tabs
                // as they are. They only pick the castor from whichever list tab is showing:
                // favourites if its control is visible, otherwise the last list.
                var isAddToList = preArgs.block == Blocks.bad || preArgs.from_type == where_from_type.IndexConst || preArgs.from_type == where_from_type.LinkUpdate || preArgs.from_type == where_from_type.Locate;
                if(isAddToList)
                {
                    UniformGridTabItem active_tab_item = _favouriteListTag?.Control?.IsVisible == true ? _favouriteListTag : _lastListTag;
                    DefaultCastor = (active_tab_item?.Control as IWidgetSettable)?.MainWidget as ISecurityCastable;
                }
                else if (preArgs.block == Blocks.my_favourite || preArgs.from_type == where_from_type.LocalEdit || preArgs.from_type == where_from_type.Component)// 本地编辑保留与其他PageName中的逻辑不同
                {
                    // Favourite block, LocalEdit or Component: the last list is dropped. Here
                    // !isAddToList is always true, so favourites are selected unless the source is
                    // LocalEdit and a tab is already selected. In that case the current selection
                    // stays.
                    RemoveLastListTag();
                    if (_leftContainer.SelectedItem == null || (!isAddToList && preArgs.from_type != where_from_type.LocalEdit))
                    {
                        _leftContainer.SelectedItem = _favouriteListTag;
                    }

                    DefaultCastor = (_favouriteListTag.Control as IWidgetSettable)?.MainWidget as ISecurityCastable;
                }
                else
                {
                    // Any other block goes to the last-list tab. It is appended at index
                    // GetItemsCount(), after the button pages, which are inserted at 0.
                    if (!_leftContainer.ContainsItem(_lastListTag))
                    {
                        _leftContainer.InsertItem(_leftContainer.GetItemsCount(), _lastListTag);
                        _listDragTabItems.Add(_lastListTag);
                    }
                    
                    _leftContainer.SelectedItem = _lastListTag;
                    if (!string.IsNullOrEmpty(preArgs.block.ShowKey))
                    {
                        // A ShowKey is preferred as a header key. Without one, the block name is
                        // translated and set as literal header text.
                        _lastListTag.SetHeaderKey(preArgs.block.ShowKey);
                    }
                    else
                    {
                        _lastListTag.SetHeaderText(Languages.GetCurrentLanguageText(preArgs.block.name, true));
                    }
                    
                    // The castor and the block both come from the last list's main widget. For
                    // industry_type blocks, the linked security is passed on as well.
                    DefaultCastor = (_lastListTag.Control as IWidgetSettable)?.MainWidget as ISecurityCastable;
                    ((_lastListTag.Control as IWidgetSettable)?.MainWidget as IBlockSettable).block = preArgs.block;
                    if (preArgs.block == Blocks.industry_type)
                    {
                        ((_lastListTag.Control as IWidgetSettable)?.MainWidget as ILinkSecuritySettable).link_security = preArgs.link_security;
                    }
                }

                // After the tabs are settled, the security is pushed to every in-layout widget in
                // the registered tabs.
                QuotationPageSecurityChanged(preArgs.new_security);
            }

            (DefaultCastor as IkeyboardHandle)?.OnkeyboardHandle(sender, preArgs);
        }

        /// <summary>
        /// Holds the last castor chosen on the quotation page. Double-clicks on other pages still
        /// forward keyboard input to it.
        /// </summary>
        public ISecurityCastable DefaultCastor { get; set; }
        #endregion

        #region 事件
        /// <summary>
        /// Ignores parameters that are not LeftSideBarChangeEventArgs. Only one branch runs per
        /// call, in priority order: settings update, then a page change to a different page, then a
        /// security double-click.
        /// </summary>
        private void Command_binding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            LeftSideBarChangeEventArgs args = e.Parameter as LeftSideBarChangeEventArgs;
            if (args != null)
            {
                if (args.UpdateSetting)
                {
                    AutoOpenOrHideWhenGoToPage(CurPageName);
                    IsExpanded = _isExpand;
                }
                else if (!String.IsNullOrEmpty(args.GoToPageName) && CurPageName != args.GoToPageName)
                {
                    OnPageSwitch(args.GoToPageName);
                }
                else if (args.PreArgs != null)
                {
                    OnDoubleClickSecurity(args.PreArgs, sender);
                }
            }
        }
        #endregion

        #region 自动弹左侧窗口
        public void AutoOpenOrHideWhenGoToPage(string curPageName)
        {
            // The button column is always reopened first. Only the second column depends on
            // whether a tab is selected.
            ExpandLeftFirstColumn();
            if (_leftContainer.SelectedItem == null)
            {
                // With nothing selected, the sidebar becomes just the 36-pixel button column. In
                // full screen, the grid column is left alone.
                _leftContainer.Visibility = Visibility.Collapsed;
                if (!IsFullScreen)
                {
                    _topLayout.ActualGrid.ColumnDefinitions[0].Width = _gridMinWidth;
                }
                
                UpdateSplitterStateAction?.Invoke(false);
                Width = _firstColumnWidth;
                return;
            }

            _leftContainer.Visibility = Visibility.Visible;
            if (!IsFullScreen)
            {
                // In full screen, the widget and column widths are left as they are. Otherwise
                // both take the configured width.
                var width = GetConfigWidth();
                _topLayout.ActualGrid.ColumnDefinitions[0].Width = new GridLength(width, System.Windows.GridUnitType.Pixel);
                Width = width;
            }
        }
        #endregion

        #region 创建默认布局
        //创建默认布局
        public void CreateDefaultLayout()
        {
            // Reads the stored flag directly into the field. The comparison is case-insensitive,
            // so the "True" written by the setter counts as expanded.
            _isExpand = personal_center.instance.GetValue("LeftSideBar/EnableExpand").ToLower() == "true";

            // The left dock holds the buttons and the voice button. The tab control is added last,
            // so LastChildFill gives it the remaining width.
            DockPanel mainDock = new DockPanel { LastChildFill = true };
            mainDock.SetBackgroundKey("Brush.F2");

            // 填充颜色
            DockPanel fullContainer = new DockPanel { };

            // 按钮
            _buttonPanel = new StackPanel
            {
                Margin = new Thickness(0, 4, 0, 0),
                Orientation = Orientation.Vertical,
                Width = _firstColumnWidth,
            };

            // Docked Bottom before the button stack is added, so the stack, as the last child,
            // fills the space above the voice button.
            DockPanel buttonGroupContainer = new DockPanel();
            fullContainer.AddChild(buttonGroupContainer, Dock.Bottom);

            fullContainer.AddChild(_buttonPanel, Dock.Top);

            // Starts with the open icon. UpdateVoiceButtonIcon sets the real state after Loaded.
            _voiceButton = MakeVoiceButton("DrawingGroup.LeftSideBar.VoiceOpen");
            // Must run after _isExpand is loaded, because MakeExpandButton chooses the label's
            // first icon from IsExpanded.
            MakeCollapsedButton();

            buttonGroupContainer.AddChild(_voiceButton, Dock.Bottom);
            Border voiceBorder = new Border { BorderThickness = new Thickness(0, 1, 0, 0) };
            voiceBorder.SetBorderBrushKey("Brush.L2");
            voiceBorder.Child = fullContainer;

            mainDock.AddChild(voiceBorder, Dock.Left);

            // The collapse label and the full-screen icon come first, then the config buttons.
            _buttonPanel.Children.Add(_collapsedButton);
            _buttonPanel.Children.Add(FullScreenBtn);
            AddButtonFromConfig();
            // Needs at least one config button, since indexing an empty list throws. The first
            // button gets a 16-pixel top margin instead of the 24 the others get.
            ListLeftSideButtons[0].Margin = new Thickness(0, 16, 0, 0);

            _leftContainer = new UniformGridTabControl();
            mainDock.AddChild(_leftContainer, Dock.Right);

            // Every selection change, including the ones this class makes in code, goes through
            // OnSecondColumnTabChange.
            _leftContainer.SelectedItemChanged += new EventHandler(this.OnSecondColumnTabChange);
            _leftContainer.Visibility = Visibility.Visible;
            _leftContainer.InitTipIcon("DrawingGroup.NormalTip", "LeftSideBar.Tip");

            // A plain FrameworkElement rather than a Widget, so the first selection triggers the
            // rebuild in OnSecondColumnTabChange.
            _favouriteListTag = new UniformGridTabItem("Product.SecurityListContainer", new FrameworkElement());
            // Provisional width. The constructor's AutoOpenOrHideWhenGoToPage call sets the width
            // again.
            Width = GetConfigWidth();

            Widget security_list = ModuleHost.CreateWidget(WidgetKeys.SecurityListContainer);
            _lastListTag = new UniformGridTabItem("TitleTag.ShanghaiShenzhen", (Widget)security_list);

            UiTextExtension.set_text_tooltip(FullScreenBtn, "LeftSideBar.Full");
            // The full-screen icon is shown only when this special config check returns true.
            if(Helpers.GetSpecialConfig((Functions)76, false))
            {
                FullScreenBtn.Visibility = Visibility.Visible;
            }

            this.Child = mainDock;
        }

        /// <summary>
        /// Static, with no instance state: the click only opens the settings dialog.
        /// </summary>
        private static WeldalioIconButton MakeVoiceButton(string key)
        {
            WeldalioIconButton button = new WeldalioIconButton { Margin = new Thickness(8) };
            button.GeometryKey = key;
            button.Click += (sender, e) => ShowHelpWindow();
            return button;
        }

        /// <summary>
        /// Opens a modal, non-resizable settings window over the main window with the help tab
        /// preselected. ShowDialog blocks until the window closes, and closing it applies the
        /// settings.
        /// </summary>
        private static void ShowHelpWindow()
        {
            SystemSetTabControl tab = new SystemSetTabControl();
            WeldalioWindow window = new WeldalioWindow
            {
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ShowInTaskbar = true,
                Owner = Application.Current.MainWindow,
                WindowStyle = WindowStyle.None,
                SizeToContent = SizeToContent.WidthAndHeight
            };
            window.Closed += (sendere, e1) =>
            {
                ModuleHost.apply_settings();
            };
            window.EnableEscapeQuit();
            window.HideMaxAndMinBtn();
            window.SetTitleContentByKey("Setting.Setting");
            window.Content = tab;
            tab.SetDefaultSelectedTab(SystemSetTabType.help);
            window.ShowDialog();
        }
        #endregion

        #region AddButtonFromConfig
        /// <summary>
        /// The resource name must match the embedded JSON's path in the assembly. If no such
        /// resource exists, the stream is null and the StreamReader constructor throws.
        /// </summary>
        private void AddButtonFromConfig()
        {
            string configFilePath = "Product.B2B.B2BComm.LeftSideBar.config.LeftSideBarConfig.json";
            using (var stream = typeof(LeftSideBarWidget).Assembly.GetManifestResourceStream(configFilePath))
            using (var reader = new StreamReader(stream))
            {
                string fileContent = reader.ReadToEnd();
                LeftSideBarConfig cfg = JsonConvert.DeserializeObject<LeftSideBarConfig>(fileContent);
                
                foreach (LeftSideBarConfigItem config in cfg.Config)
                {
                    // The AIME entry is skipped unless its special config check returns true, so
                    // ListLeftSideButtons can be shorter than the config.
                    if (config.ButtonKey == "LeftSideBar.AIME" && !Helpers.GetSpecialConfig((Functions)75, false))
                        continue;
                    ThreeStatesButton createButton = new ThreeStatesButton(config.ButtonSvgKey, "Brush.T4", "Brush.C2", "Brush.T2")
                    {
                        Height = 24,
                        Width = 24,
                        Margin = new Thickness(0, 24, 0, 0),
                    };

                    TextBlock tb = new TextBlock();
                    UiTextExtension.set_ui_text(tb, config.ButtonKey);
                    createButton.ToolTip = tb;
                    // Every reader of a button — the click handler, OnSecondColumnTabChange,
                    // UnSelectButton and SelectTabItem — gets its config from this Tag.
                    createButton.Tag = config;
                    _buttonPanel.Children.Add(createButton);
                    ListLeftSideButtons.Add(createButton);

                    //按钮点击事件
                    InitButtonClick(createButton);
                }
            }
        }


        /// <summary>
        /// On mouse-up, the state logic runs first. Then an action is sent with the config's
        /// BratenorID, a page-dependent label and the button text looked up in Strings by
        /// ButtonKey.
        /// </summary>
        private void InitButtonClick(ThreeStatesButton button)
        {
            button.MouseLeftButtonUp += (object sender, MouseButtonEventArgs e) => 
            {
                ThreeStatesButton threeButton = sender as ThreeStatesButton;
                OnFirstColumnButtonClick(threeButton);

                LeftSideBarConfigItem config = threeButton.Tag as LeftSideBarConfigItem;
                // 打点
                WeldalioBratenor.Current.SendActionNew(config.BratenorID, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { CurPageName == PageNames.QuotationPage ? "个股页边栏" : "表格页边栏", Strings[config.ButtonKey] });// 功能性按钮
            };
        }
        #endregion

        #region 控制窗口展开和关闭
        /// <summary>
        /// Restores the 36-pixel minimum only when it is 0, which is what CollapseLeftFirstColumn
        /// leaves. A minimum already set elsewhere is kept.
        /// </summary>
        public void ExpandLeftFirstColumn()
        {
            Visibility = Visibility.Visible;
            if(_topLayout.ActualGrid.ColumnDefinitions[0].MinWidth == 0)
            {
                _topLayout.ActualGrid.ColumnDefinitions[0].MinWidth = _firstColumnWidth;
            }
            UpdateSplitterStateAction?.Invoke(true);
        }

        /// <summary>
        /// Hides the whole sidebar: the column minimum and width both drop to 0, and the splitter
        /// is told false.
        /// </summary>
        public void CollapseLeftFirstColumn()
        {
            Visibility = Visibility.Collapsed;
            _topLayout.ActualGrid.ColumnDefinitions[0].MinWidth = 0;
            _topLayout.ActualGrid.ColumnDefinitions[0].Width = new GridLength(0, System.Windows.GridUnitType.Pixel);
            UpdateSplitterStateAction?.Invoke(false);
        }

        //获取配置文件中的宽度信息
        private double GetConfigWidth()
        {
            // Worked examples: "120" is raised to 150, "280" is returned as is, and empty, blank,
            // "bad_value" or non-numeric text gives 300.
            string width = WeldalioFunctionManager.instance.GetValue("LeftSideBarWidth");
            int intWidth;
            if (!string.IsNullOrEmpty(width) && !string.IsNullOrWhiteSpace(width) && width != "bad_value" && int.TryParse(width, out intWidth))
            {
                if (intWidth < 150)
                {
                    intWidth = 150;
                }
                return intWidth;
            }
            return 300;
        }

        /// <summary>
        /// In full screen, Width is left alone, because the full-screen handler set it to NaN so it
        /// stretches. The expanded flag is set, and that also saves it.
        /// </summary>
        public void ExpandLeftSecondColumn()
        {
            _leftContainer.Visibility = Visibility.Visible;

            var width = GetConfigWidth();
            if (!IsFullScreen)
            {
                Width = width;
                _topLayout.ActualGrid.ColumnDefinitions[0].Width = new GridLength(width, System.Windows.GridUnitType.Pixel);
            }

            UpdateSplitterStateAction?.Invoke(true);
            IsExpanded = true;
        }

        /// <summary>
        /// Shrinks to the button column: the minimum, the Width and, outside full screen, the grid
        /// column all become 36. Setting the flag saves false.
        /// </summary>
        public void CollapseLeftSecondColumn()
        {
            _leftContainer.Visibility = Visibility.Collapsed;
            _topLayout.ActualGrid.ColumnDefinitions[0].MinWidth = _firstColumnWidth;
            UpdateSplitterStateAction?.Invoke(false);
            Width = _firstColumnWidth;
            
            if (!IsFullScreen)
            {
                _topLayout.ActualGrid.ColumnDefinitions[0].Width = _gridMinWidth;
            }
            
            IsExpanded = false;
        }

        /// <summary>
        /// Expands first, then shows the button's page. An existing tab is found by ButtonKey and
        /// reused. Otherwise a docking page is built, registered and inserted at the front.
        /// </summary>
        private void SelectTabItem(ThreeStatesButton button)
        {
            ExpandLeftSecondColumn();
            
            LeftSideBarConfigItem config = button.Tag as LeftSideBarConfigItem;
            if (config != null)
            {
                UniformGridTabItem tabItem = FindTabItem(config.ButtonKey);
                if (tabItem != null)
                {
                    ReplaceTabItem(tabItem);
                }
                else
                {
                    DockingManager dockingManager = CreateCustomPage(config.CustomPageName);
                    UniformGridTabItem gridTabItem = new UniformGridTabItem(config.ButtonKey, dockingManager);
                    _listDragTabItems.Add(gridTabItem);
                    // ReplaceTabItem then finds the tab already present and only selects it and
                    // drops the previous page.
                    _leftContainer.InsertItem(0, gridTabItem);
                    ReplaceTabItem(gridTabItem);
                }
            }
        }

        /// <summary>
        /// Linear search that returns the first registered tab whose Tag string equals the key, or
        /// null. It also finds tabs that are no longer in the container.
        /// </summary>
        private UniformGridTabItem FindTabItem(string headerKey)
        {
            foreach (UniformGridTabItem item in _listDragTabItems)
            {
                if (item.Tag?.ToString() == headerKey)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Selection moves to the new tab before the old page is removed, so the removed tab is
        /// never the selected one at that moment.
        /// </summary>
        private void ReplaceTabItem(UniformGridTabItem tabItem)
        {
            if (!_leftContainer.ContainsItem(tabItem))
            {
                _leftContainer.InsertItem(0, tabItem);
            }

            _leftContainer.SelectedItem = tabItem;
            if (_lastTabItem != null && tabItem != _lastTabItem)
            {
                _leftContainer.RemoveItem(_lastTabItem);
            }

            _lastTabItem = tabItem;
        }
        #endregion

        #region 自定义管理器
        /// <summary>
        /// Creates a docking page from the named custom page template. Unless a "leftsidebar.edit"
        /// file exists in the application base directory, the page is set to Play mode.
        /// </summary>
        private DockingManager CreateCustomPage(string CustomPageName)
        {
            PluginDockingManager dockingManager = new PluginDockingManager(CustomPageName);

            // 正常情况下产品关闭编辑模式
            if (!File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "leftsidebar.edit")))
            {
                dockingManager.DisplayMode = Weldalio.LayoutManager.Model.DisplayModel.Play;
            }

            // The system template path comes from the CustomPageManager singleton for the same
            // page name. Init also receives the layout factory below.
            dockingManager.SystemConfigPath = Singleton<CustomPageManager>.GetInstance().GetSystemDockingTemplate(CustomPageName);
            dockingManager.Init(CreateDefaultFavoriteDockingManager, Helpers._Security);
            _dockingManagers.Add(dockingManager);
            return dockingManager;
        }

        /// <summary>
        /// Handed to Init as a delegate that builds a horizontal LayoutPanel taking 100 star units
        /// in both directions.
        /// </summary>
        private static LayoutPanel CreateDefaultFavoriteDockingManager()
        {
            return new LayoutPanel
            {
                Orientation = Orientation.Horizontal,
                DockWidth = new GridLength(100, System.Windows.GridUnitType.Star),
                DockHeight = new GridLength(100, System.Windows.GridUnitType.Star)
            };
        }
        #endregion

        /// <summary>
        /// Wires both top controls. The label toggles the second column, and the full-screen icon
        /// switches ChildCell_1 on and off. It runs from CreateDefaultLayout before the label is
        /// added to the panel.
        /// </summary>
        public void MakeCollapsedButton()
        {
            _collapsedButton = MakeExpandButton();
            //树的顶部： 折叠按钮
            _collapsedButton.MouseLeftButtonDown += ((sender2, e2) =>
            {
                // Collapsing leaves full screen first, so the collapsed 36-pixel width applies to
                // a normal layout. It then clears the selection, which removes the open button's
                // page.
                if (IsExpanded)
                {
                    if (IsFullScreen)
                    {
                        _topLayout.RestoreChildCell_1();
                        FullScreenBtn.IconGeometryKey = "DrawingGroup.FullScreenOpen";
                        UiTextExtension.set_text_tooltip(FullScreenBtn, "LeftSideBar.Full");
                    }
                    CollapseLeftSecondColumn();
                    ClearSelectItem();
                    personal_center.instance.SetValue("LeftSideBar/EnableExpand", "false", true);
                    WeldalioBratenor.Current.SendActionNew(28422, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股页边栏", "收起" }); // 功能性按钮
                }
                else
                {
                    // Expanding reapplies the configured width and opens the first button's page
                    // if none is selected, so the second column is never shown empty.
                    ExpandLeftSecondColumn();
                    Width = GetConfigWidth();

                    if (_currentSelectedButton == null && ListLeftSideButtons.Count > 0)
                    {
                        MouseButtonEventArgs args = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left);
                        args.RoutedEvent = UIElement.MouseLeftButtonUpEvent;
                        ListLeftSideButtons[0].RaiseEvent(args);
                    }

                    personal_center.instance.SetValue("LeftSideBar/EnableExpand", "true", true);
                    WeldalioBratenor.Current.SendActionNew(28423, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股页边栏", "展开" }); // 功能性按钮
                }
            }
            );

            //树的顶部： 按钮
            FullScreenBtn.PreviewMouseLeftButtonDown += ((sender2, e2) =>
            {
                // The icon key is the state. Any key other than FullScreenOpen means the layout is
                // in full screen and the click restores it. FullScreenOpen means the click enters
                // full screen.
                if (sender2 is WeldalioIcon button)
                {
                    if (button.IconGeometryKey != "DrawingGroup.FullScreenOpen")
                    {
                        _topLayout.RestoreChildCell_1();

                        // On restore, the configured width is taken back from NaN and applied to
                        // grid column 0 as well.
                        Width = GetConfigWidth();
                        button.IconGeometryKey = "DrawingGroup.FullScreenOpen";
                        UiTextExtension.set_text_tooltip(button, "LeftSideBar.Full");
                        _topLayout.ActualGrid.ColumnDefinitions[0].Width = new GridLength(Width, System.Windows.GridUnitType.Pixel);
                    }
                    else
                    {
                        // Before entering full screen, the first button's page is opened if
                        // nothing is selected, so the stretched sidebar has content.
                        if (_currentSelectedButton == null && ListLeftSideButtons.Count > 0)
                        {
                            MouseButtonEventArgs args = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left);
                            args.RoutedEvent = UIElement.MouseLeftButtonUpEvent;
                            ListLeftSideButtons[0].RaiseEvent(args);
                        }

                        // NaN lets the widget stretch while ChildCell_1 is collapsed, and that
                        // collapse is what makes IsFullScreen true.
                        Width = double.NaN;
                        button.IconGeometryKey = "DrawingGroup.FullScreenClose";
                        UiTextExtension.set_text_tooltip(button, "LeftSideBar.Restore");
                        _topLayout.CollapseChildCell_1();
                    }
                }
            }
            );
        }

        #region 行情联动
        /// <summary>
        /// Walks the logical trees of every registered tab, including button pages already removed
        /// from the container. It sets the security on each settable widget in the InLayout group
        /// except this one.
        /// </summary>
        private void QuotationPageSecurityChanged(Weldalio.Core.Security security)
        {
            //inquiry TabList 找到对应的WidgetList，wigetlist重新set
            List<Widget> listWidget = _listDragTabItems.SelectMany(item => LogicTreeHelpers.FindLogicChildren<Widget>(item.Control)).ToList();
            if (listWidget == null || listWidget.ToList().Count == 0)
                return;
            
            foreach (Widget widget in listWidget)
            {
                if (widget is ISecuritySettable securitySetable && widget.CastGroup == WidgetGroups.InLayout && widget != this)
                {
                    securitySetable.Security = security;
                }
            }
        }
        #endregion

        #region 行为控制
        /// <summary>
        /// The selection is cleared first, then UnSelectButton removes the open button's page and
        /// resets its state.
        /// </summary>
        private void ClearSelectItem()
        {
            _leftContainer.SelectedItem = null;
            UnSelectButton();
        }
        #endregion

        /// <summary>
        /// Builds both icons once. The label's first content uses IsExpanded, so _isExpand must
        /// already be loaded when this runs.
        /// </summary>
        private Label MakeExpandButton()
        {
            WeldalioIcon MakeIcon(string key)
            {
                return new WeldalioIcon(key)
                {
                    SizePattern = IconSizePattern.MiniNew,
                    IconStretch = Stretch.None,
                };
            }

            _iconExpand = MakeIcon("DrawingGroup.LeftSideBar.Right");
            _iconCollapse = MakeIcon("DrawingGroup.LeftSideBar.Left");

            Label button = new Label
            {
                Width = 16,
                Height = 16,
                Background = Brushes.Transparent,
                Focusable = false,
                Content = IsExpanded ? _iconCollapse : _iconExpand,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
            };

            return button;
        }

        /// <summary>
        /// Pixel GridLength of 36, used as the grid column width whenever only the button column
        /// shows.
        /// </summary>
        static readonly GridLength _gridMinWidth = new GridLength(_firstColumnWidth, System.Windows.GridUnitType.Pixel);

        public override bool isLogicSealMember { get; set; }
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
