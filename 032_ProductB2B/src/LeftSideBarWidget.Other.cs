/*
 * Builds a left side bar in two parts: a narrow column of three-state buttons read from an
 * embedded JSON config, and a tab control beside it. The tab control holds a favourites list tab,
 * a list tab for other blocks, and docking pages opened from the buttons. Page switches, settings
 * changes and security double clicks all arrive through the LeftSideBarChangeCommand handler,
 * which routes them to OnPageSwitch, AutoOpenOrHideWhenGoToPage or OnDoubleClickSecurity. These
 * methods share the selected button, the last placed tab, the list of known tabs, the expand flag
 * and the saved width of column 0 of the layout grid. They resize that column directly.
 */
using Weldalio.Util;
using Weldalio.Core;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.LayoutManager;
using Weldalio.LayoutManager.Layout;
using Weldalio.LayoutManager.Model;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Service.WatchAssist;
using Weldalio.Sdk.Util;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core.DataModel;
using System.IO;

namespace Product.B2B
{
    public class LeftSideBarWidget : Widget
    {
        /// <summary>
        /// The tab most recently placed by ReplaceTabItem for a button; when a different button tab
        /// is placed, this one is removed from the container.
        /// </summary>
        private UniformGridTabItem _lastTabItem;
        /// <summary>
        /// List tab for blocks other than favourites. It is created once with a real list widget,
        /// and its header and block are rewritten on each double click that targets it.
        /// </summary>
        private UniformGridTabItem _lastListTag;
        /// <summary>
        /// Starts with a placeholder FrameworkElement. OnSecondColumnTabChange swaps in a real list
        /// widget the first time the tab is selected.
        /// </summary>
        private UniformGridTabItem _favouriteListTag;
        public Action<bool> UpdateSplitterStateAction;
        /// <summary>
        /// Starts at the favourites page, matching the AutoOpenOrHideWhenGoToPage call in the
        /// constructor.
        /// </summary>
        public string CurPageName = PageNames.FavouritesPage;

        public bool EnableTableSideBar { get; set; } = true;
        public bool EnableQuotationSideBar { get; set; } = true;

        /// <summary>
        /// Buttons in config order. CreateDefaultLayout gives index 0 a larger top margin, so the
        /// config needs at least one entry.
        /// </summary>
        private List<ThreeStatesButton> ListLeftSideButtons = new List<ThreeStatesButton>();
        /// <summary>
        /// Tabs that FindTabItem searches and whose widgets receive the security in
        /// QuotationPageSecurityChanged. A tab removed from the container but kept here can be
        /// reused later.
        /// </summary>
        private List<UniformGridTabItem> _listDragTabItems = new List<UniformGridTabItem>();
        /// <summary>
        /// Any selection change raised while the favourite tab is removed and re-added is ignored
        /// while this is set.
        /// </summary>
        private bool _isSettingTabControl; //设置tab,防止重复创建
        private Grid LayoutGrid;

        private StackPanel _buttonPanel;
        /// <summary>
        /// Width restored to column 0 when the bar shows again. It starts at 36 px, which is the
        /// button column alone.
        /// </summary>
        private GridLength _lastTableWidth = new GridLength(_firstColumnWidth, GridUnitType.Pixel);
        /// <summary>
        /// Equal to _firstColumnWidth; column 0 gets this width whenever the second column is
        /// collapsed.
        /// </summary>
        private static readonly GridLength _gridMinWidth = new GridLength(36, GridUnitType.Pixel);
        private UniformGridTabControl _leftContainer;
        private ThreeStatesButton _currentSelectedButton;
        /// <summary>
        /// Whether the second column should open on the quotation page. LoadConfig overwrites it,
        /// and the collapse button persists it.
        /// </summary>
        private bool _isExpand = true;

        /// <summary>
        /// Keeps every docking page that CreateCustomPage builds.
        /// </summary>
        private readonly List<PluginDockingManager> _dockingManagers = new List<PluginDockingManager>();
        private WeldalioIconButton _voiceButton;
        private const double _firstColumnWidth = 36;
        /// <summary>
        /// Order matters here: CreateDefaultLayout creates _leftContainer, which the later calls
        /// use. The splitter callback is assigned after the first collapse, so that collapse skips
        /// it through the null-conditional call.
        /// </summary>
        public LeftSideBarWidget(ViewableModule parent, Grid layoutGrid, Action<bool> updateSplitterStateAction) : base(parent)
        {
            LayoutGrid = layoutGrid;
            CreateDefaultLayout();
            // Passing false leaves _isExpand alone; LoadConfig sets it from the stored setting two
            // lines later.
            CollapseLeftSecondColumn(false);
            UpdateSplitterStateAction = updateSplitterStateAction;
            LoadConfig();
            AutoOpenOrHideWhenGoToPage(PageNames.FavouritesPage);
            ConsoleCommands.LeftSideBarChangeCommand.command_binding.Executed += Command_binding_Executed;
            Loaded += LeftSideBarWidget_loaded;
        }

        private void LeftSideBarWidget_loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first makes the icon query and the event subscription happen once,
            // even if Loaded is raised again.
            Loaded -= LeftSideBarWidget_loaded;
            // The service query runs on a pool thread so the UI thread is not blocked while the
            // load completes.
            Task.Run(async () => { await UpdateVoiceButtonIcon(); });
            AggregatorInstance.EventAggregator?.Subscribe<VoiceSettingEvent>(VoiceSettingChanged);
        }

        private void VoiceSettingChanged(VoiceSettingEvent argEvent)
        {
            UpdateVoiceButtonIcon();
        }

        private async Task UpdateVoiceButtonIcon()
        {
            var isOpen = WatchAssistService.Instance.GetManager().IsOpen();
            var iconKey = isOpen ? "DrawingGroup.LeftSideBar.VoiceOpen" : "DrawingGroup.LeftSideBar.VoiceClose";
            // _voiceButton is a WPF control and must be touched on its own thread. The update is
            // queued at idle priority, after pending layout and input work.
            await Dispatcher.InvokeAsync(() =>
            {
                _voiceButton.GeometryKey = iconKey;
            }, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }

        private void LoadConfig()
        {
            // Each flag is true only when the stored text equals "true" ignoring case. For
            // example, "True" gives true, while "1" or "yes" gives false.
            EnableTableSideBar = personal_center.instance.GetValue("LeftSideBar/EnableTable").ToLower().Equals("true");
            EnableQuotationSideBar = personal_center.instance.GetValue("LeftSideBar/EnableQuotation").ToLower().Equals("true");
            _isExpand = personal_center.instance.GetValue("LeftSideBar/EnableExpand").ToLower().Equals("true");
        }

        /// <summary>
        /// Acts on the state the button holds when called. AlwaysDown makes it the only selected
        /// button and shows its page. Normal unselects it and removes its tab. Down shows its page
        /// without resetting the previous button.
        /// </summary>
        public void OnFirstColumnButtonClick(ThreeStatesButton button)
        {
            switch (button.CurrentState)
            {
                case ThreeStatesButton.ButtonState.AlwaysDown:
                    if (_currentSelectedButton != null)
                    {
                        _currentSelectedButton.CurrentState = ThreeStatesButton.ButtonState.Normal;
                    }
                    _currentSelectedButton = button;
                    SelectTabItem(button);
                    break;
                case ThreeStatesButton.ButtonState.Normal:
                    UnSelectButton();
                    // When no tab is left, the bar shrinks to the button column. The stored width
                    // then equals the 36 px that CollapseLeftSecondColumn just set.
                    if (_leftContainer.GetItemsCount() == 0)
                    {
                        CollapseLeftSecondColumn(false);
                        _lastTableWidth = LayoutGrid.ColumnDefinitions[0].Width;
                    }
                    break;
                case ThreeStatesButton.ButtonState.Down:
                    _currentSelectedButton = button;
                    SelectTabItem(button);
                    break;
            }
        }

        /// <summary>
        /// Resets the selected button, then removes its tab from the container by the config's
        /// TabHeaderKey. The tab stays in _listDragTabItems, so a later click can reuse it.
        /// </summary>
        private void UnSelectButton()
        {
            if(_currentSelectedButton == null)
            {
                return;
            }
            var config = _currentSelectedButton.Tag as LeftSideBarConfigItem;
            if (_currentSelectedButton != null)
            {
                _currentSelectedButton.CurrentState = ThreeStatesButton.ButtonState.Normal;
            }
            _currentSelectedButton = null;
            if (config != null)
            {
                var item = FindTabItem(config.TabHeaderKey);
                if (item != null)
                {
                    _leftContainer.RemoveItem(item);
                }
            }
        }

        /// <summary>
        /// CastGroup InLayout lets QuotationPageSecurityChanged push securities into the new
        /// widget.
        /// </summary>
        private void CreateFavouriteList()
        {
            var widget = ModuleHost.CreateWidget(WidgetKeys.SecurityListContainer);
            widget.CastGroup = WidgetGroups.InLayout;
            _favouriteListTag = new UniformGridTabItem("Product.SecurityListContainer", widget);
        }

        /// <summary>
        /// Runs on every selection change of the tab control. It builds the favourites widget on
        /// first use, sends an action for the chosen tab, and syncs the first-column buttons with
        /// the chosen tab.
        /// </summary>
        public void OnSecondColumnTabChange(object sender, EventArgs e)
        {
            var selectedItem = _leftContainer.SelectedItem;
            if (selectedItem == null || _isSettingTabControl)
            {
                return;
            }
            if (selectedItem == _favouriteListTag)
            {
                // The placeholder is still in place. The tab is rebuilt with a real widget under
                // the guard flag and then selected again. That selection re-enters this method and
                // takes the else branch, because Control is now a Widget.
                if (!(_favouriteListTag.Control is Widget))
                {
                    _isSettingTabControl = true;
                    _leftContainer.RemoveItem(_favouriteListTag);
                    CreateFavouriteList();
                    _leftContainer.AddItem(_favouriteListTag);
                    _isSettingTabControl = false;
                    _leftContainer.SelectedItem = _favouriteListTag;
                    return;
                }
                else
                {
                    WeldalioBratenor.Current.SendActionNew(28417, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "边栏内容", "自选股" });
                }
            }
            else if (selectedItem == _lastListTag)
            {
                WeldalioBratenor.Current.SendActionNew(28418, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "边栏内容", (_lastListTag.Button.Content as TextBlock)?.Text });
            }
            // The button whose config ButtonKey equals the selected tab's Tag becomes AlwaysDown.
            // For example, if a button page is open and the user picks the favourites tab, no
            // button matches, so the open button falls back to Down.
            var isSetTag = false;
            foreach (var button in ListLeftSideButtons)
            {
                // The cast relies on AddButtonFromConfig storing a LeftSideBarConfigItem in every
                // button's Tag.
                var tag = button.Tag as LeftSideBarConfigItem;
                if (tag.ButtonKey == selectedItem?.Tag?.ToString())
                {
                    button.CurrentState = ThreeStatesButton.ButtonState.AlwaysDown;
                    isSetTag = true;
                    WeldalioBratenor.Current.SendActionNew(28419, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "边栏内容", (selectedItem.Button.Content as TextBlock)?.Text });
                    break;
                }
            }
            if (!isSetTag && _currentSelectedButton != null)
            {
                _currentSelectedButton.CurrentState = ThreeStatesButton.ButtonState.Down;
            }
        }


        /// <summary>
        /// The quotation page shows the collapse button and the favourites tab. Any other page
        /// hides the button and drops both list tabs. The side bar settings are then applied for
        /// the new page.
        /// </summary>
        public void OnPageSwitch(string newPageName)
        {
            if (newPageName == PageNames.QuotationPage)
            {
                _collapsedButton.Visibility = Visibility.Visible;
                // The check keeps the favourites tab from being added twice when the quotation
                // page is entered again.
                if (!_leftContainer.ContainsItem(_favouriteListTag))
                {
                    _leftContainer.AddItem(_favouriteListTag);
                }
                // Favourites open automatically only if the stored preference is to expand and no
                // button page is selected.
                if (_isExpand && _currentSelectedButton == null)
                {
                    _leftContainer.SelectedItem = _favouriteListTag;
                    ExpandLeftSecondColumn();
                }
            }
            else
            {
                // Hidden rather than Collapsed keeps the button's 16 px slot in the stack panel,
                // so the buttons below stay in place.
                _collapsedButton.Visibility = Visibility.Hidden;
                RemoveFavouriteListTag();
                RemoveLastListTag();
            }
            AutoOpenOrHideWhenGoToPage(newPageName);
            CurPageName = newPageName;

        }

        /// <summary>
        /// Removing the tab from both the list and the container keeps FindTabItem and the security
        /// push limited to tabs that are shown.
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
        /// Same double removal as for the favourites tab, applied to the block list tab.
        /// </summary>
        private void RemoveLastListTag()
        {
            if (_leftContainer.ContainsItem(_lastListTag))
            {
                _listDragTabItems.Remove(_lastListTag);
                _leftContainer.RemoveItem(_lastListTag);
            }
        }


        /// <summary>
        /// Tabs change only on the quotation page. The key event always goes to DefaultCastor,
        /// which keeps its previous value on other pages.
        /// </summary>
        public void OnDoubleClickSecurity(KeyboardElfResultCastArgs preArgs, object sender)
        {
            if (CurPageName == PageNames.QuotationPage)
            {

                // For these sources the current list stays as it is. The favourites tab is used if
                // its control is visible; otherwise the block list tab is used.
                bool isOpenBadList = preArgs.block == Blocks.bad || preArgs.from_type == where_from_type.until_ok || preArgs.from_type == where_from_type.like_help || preArgs.from_type == where_from_type.reguess;
                if (isOpenBadList)
                {
                    var item = _favouriteListTag?.Control?.IsVisible == true ? _favouriteListTag : _lastListTag;
                    DefaultCastor = (item?.Control as IWidgetSettable)?.MainWidget as ISecurityCastable;
                }
                else
                {
                    //点自选或操作从自选 不要影响tag index，切换前tag位置
                    if (preArgs.block == Blocks.my_favourite || preArgs.from_type == where_from_type.after_add_favourite || preArgs.from_type == where_from_type.like_from_favourite)
                    {
                        RemoveLastListTag();
                        // Inside this branch !isOpenBadList is always true. As a result,
                        // favourites are selected unless a tab is already selected and the source
                        // is like_from_favourite, which keeps the current tab.
                        if (_leftContainer.SelectedItem == null || (!isOpenBadList && preArgs.from_type != where_from_type.like_from_favourite))
                        {
                            _leftContainer.SelectedItem = _favouriteListTag;
                        }
                        DefaultCastor = (_favouriteListTag.Control as IWidgetSettable)?.MainWidget as ISecurityCastable;
                    }
                    else
                    {
                        if (!_leftContainer.ContainsItem(_lastListTag))
                        {
                            // Appending at the end leaves the other tabs in their places.
                            _leftContainer.InsertItem(_leftContainer.GetItemsCount(), _lastListTag);
                            _listDragTabItems.Add(_lastListTag);
                        }
                        _leftContainer.SelectedItem = _lastListTag;
                        // The header uses the block's ShowKey when it has one; otherwise it uses
                        // the block name translated into the current language.
                        if (!string.IsNullOrEmpty(preArgs.block.ShowKey))
                        {
                            _lastListTag.SetHeaderKey(preArgs.block.ShowKey);
                        }
                        else
                        {
                            _lastListTag.SetHeaderText(Languages.GetCurrentLanguageText(preArgs.block.name, true));
                        }
                        ((_lastListTag.Control as IWidgetSettable)?.MainWidget as IBlockSettable).block = preArgs.block;
                        // Industry blocks also need the linked security set on the list widget.
                        if (preArgs.block == Blocks.industry_type)
                        {
                            ((_lastListTag.Control as IWidgetSettable)?.MainWidget as ILinkSecuritySettable).link_security = preArgs.link_security;
                        }
                        DefaultCastor = (_lastListTag.Control as IWidgetSettable)?.MainWidget as ISecurityCastable;
                    }
                }
                // The icon shows Expand while the column is collapsed and Collapse while it is
                // open.
                SetExpandButtonSate(!_isExpand);
                // Pushes the new security into the in-layout widgets of every known tab.
                QuotationPageSecurityChanged(preArgs.new_security);
            }
            (DefaultCastor as IkeyboardHandle)?.OnkeyboardHandle(sender, preArgs);
        }
        /// <summary>
        /// The list widget that last handled a double click on the quotation page. Key events are
        /// forwarded to it.
        /// </summary>
        public ISecurityCastable DefaultCastor { get; set; }

        /// <summary>
        /// Handles three cases in priority order: a settings update, a jump to a different page,
        /// and otherwise a security double click carried in PreArgs.
        /// </summary>
        private void Command_binding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is LeftSideBarChangeEventArgs argument)
            {
                if (argument.UpdateSetting) //修改设置的时候
                {
                    LoadConfig();
                    AutoOpenOrHideWhenGoToPage(CurPageName);
                }
                else if (!string.IsNullOrEmpty(argument.GoToPageName) && CurPageName != argument.GoToPageName)// 这种操作是来自跳转的事件，切换到此页面后不再执行跳转页面的操作
                {
                    OnPageSwitch(argument.GoToPageName);
                }
                else
                {
                    var preArgs = argument.PreArgs;
                    if (preArgs != null)
                    {
                        OnDoubleClickSecurity(preArgs, sender);
                    }
                }
            }

        }
        /// <summary>
        /// Each page kind follows its own setting. When the setting is on, the button column is
        /// shown and column 0 gets its saved width; when it is off, the whole bar is collapsed to 0
        /// px.
        /// </summary>
        public void AutoOpenOrHideWhenGoToPage(string curPageName)
        {
            //对应设置根据工具自动展开和隐藏
            if (curPageName == PageNames.QuotationPage)
            {
                if (EnableQuotationSideBar)
                {
                    ExpandLeftFirstColumn();
                    _leftContainer.Visibility = Visibility.Visible;
                    LayoutGrid.ColumnDefinitions[0].Width = _lastTableWidth;
                }
                else
                {
                    //工具关闭第一列
                    CollapseLeftFirstColumn();
                }
            }
            else
            {
                if (EnableTableSideBar)
                {
                    ExpandLeftFirstColumn();
                    // With no tab selected on a table page, column 0 shrinks to the 36 px button
                    // column and the splitter is disabled.
                    if (_leftContainer.SelectedItem == null)
                    {
                        LayoutGrid.ColumnDefinitions[0].Width = _gridMinWidth;
                        _lastTableWidth = _gridMinWidth;
                        UpdateSplitterStateAction?.Invoke(false);

                    }
                    else
                    {
                        LayoutGrid.ColumnDefinitions[0].Width = _lastTableWidth;
                    }
                    _leftContainer.Visibility = Visibility.Visible;
                    // When the saved width is exactly the button column width, MinWidth is pinned
                    // to it so the column cannot become narrower than the buttons.
                    if (_lastTableWidth.GridUnitType == GridUnitType.Pixel && _lastTableWidth.Value == _firstColumnWidth)
                    {
                        LayoutGrid.ColumnDefinitions[0].MinWidth = _firstColumnWidth;
                    }
                }
                else
                {
                    //工具关闭第一列
                    CollapseLeftFirstColumn();
                }
            }
        }


        /// <summary>
        /// Builds the visual tree: a bordered button column docked left, with the voice button at
        /// its bottom, and the tab control filling the rest. It also creates both list tabs and
        /// sets the widget width.
        /// </summary>
        public void CreateDefaultLayout()
        {
            DockPanel leftDockPanel = new DockPanel() { LastChildFill = true };
            leftDockPanel.SetBackgroundKey("Brush.F2");

            //第二列dock
            DockPanel dockOuter = new DockPanel();

            _buttonPanel = new StackPanel
            {
                Margin = new Thickness(0, 4, 0, 0),
                Orientation = System.Windows.Controls.Orientation.Vertical,
                Width = _firstColumnWidth
            };
            DockPanel dockButtonHeader = new DockPanel();
            // The bottom dock is added before the top one, so the voice button takes the bottom
            // and the button panel takes the remaining height.
            dockOuter.AddChild(dockButtonHeader, Dock.Bottom);
            dockOuter.AddChild(_buttonPanel, Dock.Top);

            _voiceButton = MakeVoiceButton("DrawingGroup.LeftSideBar.VoiceOpen");
            dockButtonHeader.Children.Add(_voiceButton);

            Border bottomBorder = new Border() { BorderThickness = new Thickness(0, 1, 0, 0) };
            bottomBorder.SetBorderBrushKey("Brush.L2");
            bottomBorder.Child = dockOuter;
            leftDockPanel.AddChild(bottomBorder, Dock.Left);

            MakeCollapsedButton();
            _buttonPanel.Children.Add(_collapsedButton);
            AddButtonFromConfig();
            ListLeftSideButtons[0].Margin = new Thickness(0, 16, 0, 0);
            _leftContainer = new UniformGridTabControl();

            // LastChildFill is true, so the tab control, as the last child, fills the space right
            // of the button column.
            leftDockPanel.AddChild(_leftContainer, Dock.Right);

            _leftContainer.SelectedItemChanged += OnSecondColumnTabChange;
            _leftContainer.Visibility = Visibility.Visible;
            _leftContainer.InitTipIcon("DrawingGroup.NormalTip", "LeftSideBar.Tip");

            // A placeholder only; the real widget is created on first selection.
            _favouriteListTag = new UniformGridTabItem("Product.SecurityListContainer", new FrameworkElement());

            // The default is 300. A stored value below 150 is raised to 150. For example, "120"
            // gives 150, "abc" gives 300, and "bad_value" is skipped.
            var nWidthDefault = 300;
            string strWidth = WeldalioFunctionManager.instance.GetValue("LeftSideBarWidth");
            if (!string.IsNullOrEmpty(strWidth) && !string.IsNullOrWhiteSpace(strWidth) && !strWidth.Equals("bad_value"))
            {
                if (int.TryParse(strWidth, out int nWidthResult))
                {
                    if (nWidthResult < 150)
                        nWidthResult = 150;
                    nWidthDefault = nWidthResult;
                }
            }
            Width = nWidthDefault;

            var widget = ModuleHost.CreateWidget(WidgetKeys.SecurityListContainer);
            // Unlike favourites, this tab gets its real list widget at once.
            _lastListTag = new UniformGridTabItem("TitleTag.ShanghaiShenzhen", widget);
            Child = leftDockPanel;
        }

        /// <summary>
        /// The click opens the settings dialog on the help tab, whichever icon is shown.
        /// </summary>
        private static WeldalioIconButton MakeVoiceButton(string key)
        {
            var btn = new WeldalioIconButton { Margin = new Thickness(8) };
            btn.GeometryKey = key;
            btn.Click += (_, _) => ShowHelpWindow();
            return btn;
        }

        /// <summary>
        /// Shows the settings window as a modal dialog centred on screen; when it closes,
        /// ModuleHost.apply_settings runs.
        /// </summary>
        private static void ShowHelpWindow()
        {
            SystemSetTabControl window = new SystemSetTabControl();

            WeldalioWindow weldalioWindow = new WeldalioWindow
            {
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ShowInTaskbar = true,
                Owner = Application.Current.MainWindow,
                WindowStyle = WindowStyle.None,
                SizeToContent = SizeToContent.WidthAndHeight
            };

            weldalioWindow.Closed += (sendere, e1) =>
            {
                ModuleHost.apply_settings();
            };
            weldalioWindow.EnableEscapeQuit();
            weldalioWindow.HideMaxAndMinBtn();
            weldalioWindow.SetTitleContentByKey("Setting.Setting");

            weldalioWindow.Content = window;
            window.SetDefaultSelectedTab(SystemSetTabType.HelpSet);
            weldalioWindow.ShowDialog();
        }

        /// <summary>
        /// One three-state button per config entry, in file order. The entry itself is kept in Tag,
        /// and later code reads ButtonKey, TabHeaderKey, CustomPageName and BratenorID from it.
        /// </summary>
        private void AddButtonFromConfig()
        {
            // The name must match the embedded resource. A wrong name makes the stream null, and
            // the StreamReader constructor then throws.
            var resourcePath = "Product.B2B.B2BComm.LeftSideBar.config.LeftSideBarConfig.json";
            using (Stream stream = typeof(LeftSideBarWidget).Assembly.GetManifestResourceStream(resourcePath))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    var json = reader.ReadToEnd();
                    LeftSideBarConfig config = JsonConvert.DeserializeObject<LeftSideBarConfig>(json);
                    foreach (var item in config.Config)
                    {
                        ThreeStatesButton button = new ThreeStatesButton(item.ButtonSvgKey, "Brush.T4", "Brush.C2", "Brush.T2");
                        button.Height = 24;
                        button.Width = 24;
                        button.Margin = new Thickness(0, 24, 0, 0);
                        var content = new TextBlock();
                        content.set_ui_text(item.ButtonKey);
                        button.ToolTip = content;
                        button.Tag = item;
                        _buttonPanel.Children.Add(button);
                        ListLeftSideButtons.Add(button);
                        InitButtonClick(button);
                    }
                }
            }
        }

        /// <summary>
        /// OnFirstColumnButtonClick runs first. The action then sends a label for the quotation
        /// page or the table page, plus the button's text looked up by ButtonKey.
        /// </summary>
        private void InitButtonClick(ThreeStatesButton button)
        {
            button.MouseLeftButtonUp += (sender, e) =>
            {
                ThreeStatesButton tmpButton = sender as ThreeStatesButton;
                OnFirstColumnButtonClick(tmpButton);
                var config = tmpButton.Tag as LeftSideBarConfigItem;
                WeldalioBratenor.Current.SendActionNew(config.BratenorID, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[]{CurPageName == PageNames.QuotationPage ? "个股页边栏" : "表格页边栏", Strings[config.ButtonKey]});
            };
        }

        /// <summary>
        /// MinWidth is raised to 36 px only from 0, so a larger minimum, such as the 200 px set by
        /// ExpandLeftSecondColumn, is kept.
        /// </summary>
        public void ExpandLeftFirstColumn()
        {
            Visibility = Visibility.Visible;
            if (LayoutGrid.ColumnDefinitions[0].MinWidth == 0)
            {
                LayoutGrid.ColumnDefinitions[0].MinWidth = _firstColumnWidth;
            }
            UpdateSplitterStateAction?.Invoke(true);
        }


        /// <summary>
        /// MinWidth must go to 0 as well, because the column can never be narrower than its
        /// MinWidth, even with Width set to 0.
        /// </summary>
        public void CollapseLeftFirstColumn()
        {
            Visibility = Visibility.Collapsed;
            LayoutGrid.ColumnDefinitions[0].MinWidth = 0;
            LayoutGrid.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Pixel);
            UpdateSplitterStateAction?.Invoke(false);
        }

        /// <summary>
        /// With a 200 px minimum and Auto width, the column sizes to its content. The saved width
        /// becomes Auto, so a later restore also uses Auto.
        /// </summary>
        public void ExpandLeftSecondColumn()
        {
            _leftContainer.Visibility = Visibility.Visible;
            LayoutGrid.ColumnDefinitions[0].MinWidth = 200;
            LayoutGrid.ColumnDefinitions[0].Width = GridLength.Auto;
            UpdateSplitterStateAction?.Invoke(true);
            _lastTableWidth = LayoutGrid.ColumnDefinitions[0].Width;
            _isExpand = true;
        }


        /// <summary>
        /// Shrinks column 0 to the button column. Only the expand button passes true, so collapses
        /// caused by pages or clicks keep the stored preference.
        /// </summary>
        public void CollapseLeftSecondColumn(bool closeFromExpandButton)
        {
            _leftContainer.Visibility = Visibility.Collapsed;
            LayoutGrid.ColumnDefinitions[0].MinWidth = _firstColumnWidth;
            LayoutGrid.ColumnDefinitions[0].Width = _gridMinWidth;
            _lastTableWidth = _gridMinWidth;
            UpdateSplitterStateAction?.Invoke(false);
            if (closeFromExpandButton)
            {
                _isExpand = false;
            }
        }


        /// <summary>
        /// Opens the page for a button. A tab already known by TabHeaderKey is reused; otherwise a
        /// docking page is built, inserted at index 0 and recorded for later lookups.
        /// </summary>
        private void SelectTabItem(ThreeStatesButton button)
        {
            ExpandLeftSecondColumn();
            if (CurPageName == PageNames.QuotationPage)
            {
                SetExpandButtonSate(false);
            }
            _lastTableWidth = LayoutGrid.ColumnDefinitions[0].Width;

            var config = button.Tag as LeftSideBarConfigItem;
            if (config != null)
            {
                var item = FindTabItem(config.TabHeaderKey);
                if (item != null)
                {
                    ReplaceTabItem(item);
                }
                else
                {
                    var tmpControl = CreateCustomPage(config.CustomPageName);
                    var tabItem = new UniformGridTabItem(config.ButtonKey, tmpControl);
                    _listDragTabItems.Add(tabItem);
                    // Because the tab is inserted here, ReplaceTabItem finds it already contained
                    // and does not insert it again.
                    _leftContainer.InsertItem(0, tabItem);
                    ReplaceTabItem(tabItem);
                }
            }
        }

        /// <summary>
        /// Linear search that returns the first tab whose Tag text equals the key, or null.
        /// </summary>
        private UniformGridTabItem FindTabItem(string headerKey)
        {
            foreach (var item in _listDragTabItems)
            {
                if (item.Tag?.ToString() == headerKey)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Ensures the tab is in the container and selects it, then removes the previous button tab
        /// if it differs. For example, going from page A to page B leaves only B.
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

        /// <summary>
        /// The page is editable only when a file named leftsidebar.edit exists in the application
        /// base directory; otherwise it is read-only.
        /// </summary>
        private DockingManager CreateCustomPage(string CustomPageName)
        {
            var layout = new PluginDockingManager(CustomPageName);
            var exeFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "leftsidebar.edit");
            if (!File.Exists(exeFile))
            {
                layout.DisplayMode = DisplayModel.ReadOnly;
            }
            layout.SystemConfigPath = Singleton<CustomPageManager>.GetInstance().GetSystemDockingTemplate(CustomPageName);

            // The factory supplies the default layout: one horizontal panel set to 100* in both
            // directions, so it fills the page.
            layout.Init(CreateDefaultFavoriteDockingManager, Helpers._Security);
            _dockingManagers.Add(layout);
            return layout;
        }

        private static LayoutPanel CreateDefaultFavoriteDockingManager()
        {
            LayoutPanel controlGroup = new LayoutPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
            controlGroup.DockWidth = new GridLength(100, GridUnitType.Star);
            controlGroup.DockHeight = new System.Windows.GridLength(100, GridUnitType.Star);
            return controlGroup;
        }

        #region 折叠扩展的button

        private Label _collapsedButton;
        private WeldalioIcon _iconExpand;
        private WeldalioIcon _iconCollapse;
        /// <summary>
        /// The button has two MouseLeftButtonDown handlers. The one added in MakeExpandButton runs
        /// first and flips the icon, then this one reads the new icon's Name.
        /// </summary>
        public void MakeCollapsedButton()
        {
            _collapsedButton = MakeExpandButton();
            _collapsedButton.Visibility = Visibility.Hidden;
            _collapsedButton.MouseLeftButtonDown += (sender2, e2) =>
            {
                var button = _collapsedButton.Content as WeldalioIcon;
                // After the flip, "Expand" means the Collapse icon was showing when clicked. The
                // column is therefore collapsed, the selection cleared and the preference stored
                // as false.
                if (button.Name == "Expand") //翻转了按钮
                {
                    CollapseLeftSecondColumn(true);
                    ClearSelectItem();
                    personal_center.instance.SetValue("LeftSideBar/EnableExpand", "false", true);
                    WeldalioBratenor.Current.SendActionNew(28422, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股页边栏", "收起" });
                }
                else
                {
                    _isExpand = true;
                    ExpandLeftSecondColumn();
                    // When expanding with nothing selected, the favourites tab is shown.
                    if (_leftContainer.SelectedItem == null && _favouriteListTag != null)
                    {
                        _leftContainer.SelectedItem = _favouriteListTag;
                    }
                    personal_center.instance.SetValue("LeftSideBar/EnableExpand", "true", true);
                    WeldalioBratenor.Current.SendActionNew(28423, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股页边栏", "展开" });
                }
            };
        }

        /// <summary>
        /// Collects every Widget under each known tab and sets the security on those in the
        /// InLayout group, skipping this widget itself.
        /// </summary>
        private void QuotationPageSecurityChanged(Security security)
        {
            var children = _listDragTabItems.SelectMany(item => item.Control.FindLogicChildren<Widget>()).ToList();
            if (children == null || children.ToList().Count() == 0)
            {
                return;
            }
            foreach (var control in children)
            {
                if (control is ISecuritySettable setter && control.CastGroup == WidgetGroups.InLayout && control != this)
                {
                    setter.Security = security;
                }
            }
        }

        /// <summary>
        /// The selection is cleared first, then the button is reset and its tab removed.
        /// </summary>
        private void ClearSelectItem()
        {
            _leftContainer.SelectedItem = null;
            UnSelectButton();
        }
        /// <summary>
        /// Builds both icons once; their Name values are what the collapse handler reads. The
        /// handler added here swaps between the two icons on each click.
        /// </summary>
        private Label MakeExpandButton()
        {
            _iconExpand = MakeIcon("DrawingGroup.LeftSideBar.Right", "Expand");
            _iconCollapse = MakeIcon("DrawingGroup.LeftSideBar.Left", "Collapse");

            WeldalioIcon MakeIcon(string key, string tagName)
            {
                return new WeldalioIcon(key)
                {
                    Name = tagName,
                    SizePattern = IconSizePattern.Button,
                    IconStretch = System.Windows.Media.Stretch.None
                };
            }

            Label labelButton = new Label
            {
                Width = 16,
                Height = 16,
                Background = Brushes.Transparent,
                Focusable = false,
                Content = _isExpand ? _iconCollapse : _iconExpand,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            labelButton.MouseLeftButtonDown += (a, b) =>
            {
                labelButton.Content = labelButton.Content == _iconExpand ? _iconCollapse : _iconExpand;
            };
            return labelButton;
        }

        /// <summary>
        /// true shows the Expand icon, false shows the Collapse icon.
        /// </summary>
        private void SetExpandButtonSate(bool isExpand)
        {
            _collapsedButton.Content = isExpand ? _iconExpand : _iconCollapse;
        }

        public override bool isLogicSealMember { get; set; }

        /// <summary>
        /// The widget has no data feed of its own, so these overrides do nothing.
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
        #endregion
    }
}
