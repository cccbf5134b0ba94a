/*
 * Hosts a key-statistics panel. The constructor wires a KeyStatisticsViewModel to the data cache
 * and shows its AcrossViewModel through an AcrossWrap. The security, market key, font size and
 * layout direction set on the plugin are pushed into that view model, which then rebuilds its
 * items. Font size and layout direction live in MTOptions.GeneralSettings and are saved on every
 * set. Changes travel between panels of the same plugin ID through CastMessage and
 * ReceviceMessage: field lists are matched by market key, and style changes are exchanged only by
 * panels whose PluginGuid is empty. A set of string-named actions lets a caller read the rendered
 * items and status and change style or fields, with failures returned as JSON objects carrying
 * success false.
 */
using Weldalio.Api.Quotes;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using PrefabComponent.Business;
using PrefabComponent.UI;

using DataCache = Weldalio.Sdk.TrendDetailsDataCache;
using SecurityToBlock = Weldalio.Sdk.SecurityToBlock;

namespace Weldalio.Plugins
{
    /// <summary>
    /// State lives in two private objects, _KeyStatisticsViewModel and _acrossWrap, both created in
    /// the constructor before any other member can run.
    /// </summary>
    public class KeyStatisticsMTPlugin : MTPluginBase<KeyStatisticsMTOptions, KeyStatisticsMTGeneralSettings, KeyStatisticsMTSecureSettings>, Weldalio.Sdk.ModuleModel.ISetFields, Weldalio.Sdk.ModuleModel.ISetHeaderVisibility, Weldalio.Sdk.ITradeInterface, Weldalio.LayoutManager.Interface.IFixedWidget, Weldalio.Context.ISecuritySettable, Weldalio.Context.Interface.MCP.IMcpComponentInstance, Weldalio.Context.Interface.MCP.IMcpGetDataInterface, Weldalio.Context.IClawContext, Weldalio.Context.Interface.MCP.IMcpCapabilityProvider
    {
        public KeyStatisticsMTPlugin(Weldalio.Plugin.Interface.PluginDirectorBase director)
             : base(director)
        {
            // Later code reads Director.PluginID for broadcasts and Director.DefaultSize for
            // DefaultWidth.
            Director = director;

            // The view model gets delegates rather than values. IsLoaded is wrapped in a lambda so
            // it reports the state at the moment of each call, and IsKZZ reads _security on every
            // call, so both follow later changes without the view model being rebuilt.
            _KeyStatisticsViewModel = new KeyStatisticsViewModel()
            {
                IsKZZ = IsKZZ,
                OptionChanged = OptionChanged,
                IsLoaded = () => IsLoaded,
                GetDataItem = (security, curTime, fieldList) => DataCache.instance.GetDataItem(security, curTime, fieldList),
                SendAction = SendAction
            };

            // DisplayLines on this control is later switched between 3 and int.MaxValue by the
            // fold icon created in SetFoldBtnVisibility.
            _acrossWrap = new AcrossWrap()
            {
                DataContext = _KeyStatisticsViewModel.AcrossViewModel,
                VerticalAlignment = VerticalAlignment.Top
            };
            MTPluginContent = _acrossWrap;

            // Title-bar, docking and view-model event hookups wait for Loaded; the handler
            // unsubscribes itself so this setup runs once per instance.
            Loaded += KeyStaticsMTPluginLoaded;
        }

        /// <summary>
        /// Created lazily by SetFoldBtnVisibility and kept afterwards, so its click handler and its
        /// place in the title bar are added only once.
        /// </summary>
        Weldalio.UI.Controls.WeldalioIcon downIcon;
        /// <summary>
        /// False means every line is shown; the click handler reads it to pick the new icon and
        /// line count, then flips it.
        /// </summary>
        bool isFold;
        /// <summary>
        /// Hides the icon first, then shows it again only for a panel that is neither in docking
        /// layout nor floating; a null DockingLayout counts as not floating. A floating panel
        /// therefore leaves the icon collapsed, or never creates it.
        /// </summary>
        private void SetFoldBtnVisibility()
        {
            if (downIcon != null)
            {
                downIcon.Visibility = Visibility.Collapsed;
            }

            if (!IsDockingLayout && DockingLayout?.IsFloating != true)
            {
                if (downIcon == null)
                {
                    downIcon = new Weldalio.UI.Controls.WeldalioIcon()
                    {
                        IconGeometryKey = "DrawingGroup.UpFoldDoubleArrow",
                        IconFillKey = Weldalio.UI.BrushKeys.Gray8,
                        IconStretch = Stretch.None
                    };
                    MTPluginTitleBar.AddTailElements(downIcon);
                    // Trace from the expanded state (isFold false): one click shows the down
                    // arrow, limits DisplayLines to 3 and sets isFold true; the next click
                    // restores the up arrow, int.MaxValue lines and isFold false.
                    downIcon.MouseUp += (sender, e) =>
                    {
                        downIcon.IconGeometryKey = isFold ? "DrawingGroup.UpFoldDoubleArrow" : "DrawingGroup.DownFoldDoubleArrow";
                        _acrossWrap.DisplayLines = isFold ? int.MaxValue : 3;
                        isFold = !isFold;
                    };
                }

                downIcon.Visibility = Visibility.Visible;
            }
        }

        void KeyStaticsMTPluginLoaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= KeyStaticsMTPluginLoaded;
            // Persisted settings are pushed into both view models before OnDisplayStyleChanged is
            // subscribed on the next line.
            InitViewModel();
            _KeyStatisticsViewModel.DisplayViewModel.OnDisplayStyleChanged += OnDisplayStyleChanged;

            this.MTPluginTitleBar.PreviewMouseDoubleClick += OnMouseDoubleClick;
            this.IsVisibleChanged += this.OnVisibilityChanged;

            // Placed after Loaded because it adds to MTPluginTitleBar and reads the docking state.
            SetFoldBtnVisibility();
        }

        void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.IsDockingLayout)
            {
                // Fits the dock to the wrapped content plus 25 pixels, the same allowance
                // DefaultHeight adds. Outside docking layout a double click does nothing here.
                DockingLayout.AdjustDockHeight(_acrossWrap.ActualHeight + 25d);
            }
        }

        void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the switch to visible is handled; hiding leaves all state as it is.
            if ((bool)e.NewValue)
            {
                // 又开的情况下，有可能plugin被remove掉了 需要重新读取数据
                if (string.IsNullOrEmpty(this.PluginGuid))
                {
                    this.TryLoadSettings();
                    InitViewModel();
                }
            }
        }

        /// <summary>
        /// Both view models get the persisted values: DisplayViewModel backs the style selector
        /// popup, and AcrossViewModel the content, where the layout flag is true only for Vertical.
        /// </summary>
        void InitViewModel()
        {
            _KeyStatisticsViewModel.DisplayViewModel.SetTypeSize(this.TypeSize);
            _KeyStatisticsViewModel.DisplayViewModel.SetDataDirection(this.DataDirection);
            _KeyStatisticsViewModel.AcrossViewModel.SetAcrossTypeSize(this.TypeSize);
            _KeyStatisticsViewModel.AcrossViewModel.SetAcrossLayout(this.DataDirection == DataDirection.Vertical);
        }

        private Visibility _headerVisibility;
        public Visibility HeaderVisibility
        {
            get { return _headerVisibility; }
            // The value is stored even when the title bar does not exist yet, but it reaches only
            // a title bar that exists at the time of the set.
            set
            {
                if (this.MTPluginTitleBar != null)
                {
                    this.MTPluginTitleBar.Visibility = value;
                }
                _headerVisibility = value;
            }
        }

        /// <summary>
        /// Pass-through to the view model; the plugin keeps no copy of its own, and the same holds
        /// for CurTime below.
        /// </summary>
        public bool IsDataFromSuperTradeCache
        {
            get { return _KeyStatisticsViewModel.IsDataFromSuperTradeCache; }
            set
            {
                _KeyStatisticsViewModel.IsDataFromSuperTradeCache = value;
            }
        }

        public DateTime CurTime
        {
            get { return _KeyStatisticsViewModel.CurTime; }
            set
            {
                _KeyStatisticsViewModel.CurTime = value;
            }
        }

        public GridLength DefaultHeight
        {
            // The count comes from the selected config for the market key of
            // Weldalio.Sdk.Helpers._Security, not from this panel's Security or MarketKey.
            get 
            {
                // columns = (N+1)/2, height = columns*RowHeight()+25
                var n = KeyStaticsConfigManager.KeyStaticsManagerInstance.GetUserSelectedConfig(MarketKeyHelper.GetMarketKey(Weldalio.Sdk.Helpers._Security)).Count();
                // Integer division rounds odd counts up: 7 items give (7 + 1) / 2 = 4 columns and
                // a height of 4 × RowHeight + 25, 6 items give 3 columns, and no items give 25
                // pixels.
                var columns = (n + 1) / 2;
                return new GridLength(columns * _acrossWrap.RowHeight() + 25, GridUnitType.Pixel);
            }
        }

        public GridLength DefaultWidth
        {
            // Width is the director's default width in pixels and does not depend on the content.
            get { return new GridLength(this.Director.DefaultSize.Width , GridUnitType.Pixel); }
        }

        /// <summary>
        /// Selects which market's field selection the panel shows and edits. Every
        /// KeyStaticsConfigManager lookup here uses it, and ReceviceMessage compares it with the
        /// key carried by incoming field messages.
        /// </summary>
        public string MarketKey
        {
            get
            {
                return _KeyStatisticsViewModel.MarketKey;
            }
            set
            {
                _KeyStatisticsViewModel.MarketKey = value;
            }
        }

        /// <summary>
        /// Nulls are removed before the cast, so only entries that are not KeyStaticsItem can reach
        /// the array as null.
        /// </summary>
        void OptionChanged(List<Object> availableItems, List<Object> selectedItems)
        {
            SetSelectedFields(selectedItems.Where(item => item != null).Select(item => item as KeyStaticsItem).ToArray());
        }

        /// <summary>
        /// Saves the selection for this panel's MarketKey, rebuilds the items and tells the other
        /// panels. The fields message always carries this panel's MarketKey, and receivers refresh
        /// only when their own key matches.
        /// </summary>
        private void SetSelectedFields(KeyStaticsItem[] selectedItems)
        {
            // The selection is saved under this panel's MarketKey before the items are rebuilt and
            // before other panels are told, so a receiver with the same key refreshes after the
            // save.
            KeyStaticsConfigManager.KeyStaticsManagerInstance.IndicatorChanged(selectedItems, this.MarketKey);

            // 重置初始化 然后发命令数据初始化
            _KeyStatisticsViewModel.UpdateAcrossItem();

            // Goes through the CastMessage override below, which forwards field messages whatever
            // PluginGuid is.
            this.CastMessage(new KeyStatisticsFieldsArgs(this, null) { MarketKey = this.MarketKey });
        }

        public void SetFields(string Key)
        {
            // Only the key TrendPlayback does anything; other keys leave MarketKey as it is. Key
            // must not be null, since Equals is called on it.
            if (Key.Equals("TrendPlayback"))
            {
                this.MarketKey = Key;
                this._KeyStatisticsViewModel.UpdateAcrossItem();
            }
        }

        private Core.Security _security = Core.Security.BadSecurity;
        public Core.Security Security
        {
            get { return _security; }
            set
            {
                // Null or bad securities and repeats of the current one are dropped, so the same
                // security never triggers a second rebuild.
                if (Core.Security.IsNullOrBad(value) || value == _security)
                {
                    return;
                }

                this._security = value;

                if (this._editMenuItem != null)
                {
                    // The edit item's enabled state depends on the security's market, so it is
                    // refreshed here. Before the context menu is built the field is null, and the
                    // state is computed when the item is created.
                    this._editMenuItem.IsEnabled = IsEditMenuEnable();
                }
                
                IDockingWidgetExtension.DefaultGetNameAsync(this);
                // MarketKey changes before the view model gets the security and rebuilds, so the
                // rebuild runs with the new market key.
                this.MarketKey = MarketKeyHelper.GetMarketKey(value);
                _KeyStatisticsViewModel.Security = value;
                _KeyStatisticsViewModel.UpdateAcrossItem();
            }
        }

        bool IsKZZ()
        {
            // Reads the field at call time; the view model reaches this through the delegate given
            // in the constructor.
            return SecurityToBlock.instance.IsKZZSecurity(_security);
        }

        // 市场变化
        public override void MarketChanged(string market)
        {
            if (!Core.Security.IsNullOrBad(_security))
            {
                // Matches only when market occurs at index 1 of the market text. For a market text
                // of XAB, market AB restarts the feed, while XA (found at index 0) or a missing
                // match leaves it running.
                if (this._security.Market.ToString().IndexOf(market) == 1)
                {
                    this.RestartDataFeed();
                }
            }
        }

        // PM机制 处理广播消息  发送消息
        public override void CastMessage(Weldalio.Plugin.Interface.PluginMessageArgs args)
        {
            // 发送区间关键数据的key
            if (args is KeyStatisticsFieldsArgs fieldsMsg)
            {
                // Field messages are forwarded whatever PluginGuid is, so every panel of this
                // plugin ID can compare market keys.
                Weldalio.Plugin.Interface.PluginsManagerCenter.CastToSameTypeBusinesses(Director.PluginID, fieldsMsg);
            }
            else if (string.IsNullOrEmpty(this.PluginGuid) && args is KeyStatisticsTypeSizeArgs typeSizeMsg)
            {
                // Style messages are forwarded only from a panel with an empty PluginGuid; any
                // message type other than the three checked here is not forwarded.
                Weldalio.Plugin.Interface.PluginsManagerCenter.CastToSameTypeBusinesses(Director.PluginID, typeSizeMsg);
            }
            else if (string.IsNullOrEmpty(this.PluginGuid) && args is KeyStatisticsDataDirectionArgs dataDirMsg)
            {
                Weldalio.Plugin.Interface.PluginsManagerCenter.CastToSameTypeBusinesses(Director.PluginID, dataDirMsg);
            }
        }

        // PM机制 处理广播消息  接收消息
        public override void ReceviceMessage(Weldalio.Plugin.Interface.PluginMessageArgs args)
        {
            // A security broadcast goes through the Security setter, so its bad-or-same filter and
            // the rebuild apply.
            if (args is PluginSecurityArgs securityArgs)
            {
                this.Security = securityArgs.CastSecurity;
            }
            else if (args is KeyStatisticsFieldsArgs fieldsMsg)
            {
                // Panels on another market key keep their items, since the saved selection is
                // stored per key.
                if (this.MarketKey == fieldsMsg.MarketKey)
                {
                    this._KeyStatisticsViewModel.UpdateAcrossItem();
                }
            }
            else if (string.IsNullOrEmpty(this.PluginGuid) && args is KeyStatisticsTypeSizeArgs typeSizeMsg)
            {
                // Equal values are skipped, which also avoids a needless SaveSettings. The change
                // is applied without calling CastMessage, so it is not sent on again from here.
                if (this.TypeSize != typeSizeMsg.TypeSize)
                {
                    this.TypeSize = typeSizeMsg.TypeSize;
                    _KeyStatisticsViewModel.DisplayViewModel.SetTypeSize(typeSizeMsg.TypeSize);
                    _KeyStatisticsViewModel.AcrossViewModel.SetAcrossTypeSize(typeSizeMsg.TypeSize);
                }
            }
            else if (string.IsNullOrEmpty(this.PluginGuid) && args is KeyStatisticsDataDirectionArgs dataDirMsg)
            {
                // Same pattern as type size: compare, save through the setter, then update both
                // view models, with the layout flag true only for Vertical.
                if (this.DataDirection != dataDirMsg.DataDirection)
                {
                    this.DataDirection = dataDirMsg.DataDirection;
                    _KeyStatisticsViewModel.DisplayViewModel.SetDataDirection(dataDirMsg.DataDirection);
                    _KeyStatisticsViewModel.AcrossViewModel.SetAcrossLayout(dataDirMsg.DataDirection == DataDirection.Vertical);
                }
            }
        }

        public override void StartDataFeed()
        {
            // A start request that arrives before the control is loaded is dropped by this method.
            if (this.IsLoaded)
            {
                _KeyStatisticsViewModel.Start();
            }
        }

        public override void StopDataFeed()
        {
            // Stop runs whether or not the control is loaded.
            _KeyStatisticsViewModel.Stop();
        }

        public override bool isLogicSealMember { get; set; }

        MenuItem _editMenuItem;
        MenuItem _setDisplayStyleItem;
        public override void InitMTPluginContextMenu(ContextMenu contextMenu)
        {
            // The enabled state is fixed when the item is created and is refreshed afterwards only
            // by the Security setter.
            this._editMenuItem = new MenuItem() { IsEnabled = IsEditMenuEnable() };
            Weldalio.Sdk.UiTextExtension.set_header_text(this._editMenuItem, "KeyStatistics.EditIndicator");
            _editMenuItem.Click += (s, e) =>
            {
                OnShowEditWindow();
            };
            MTPluginContextMenu.Items.Add(this._editMenuItem);

            MTPluginContextMenu.Items.Add(new Weldalio.DataVisualization.Component.SpliterMenuItem());

            _setDisplayStyleItem = new MenuItem();
            Weldalio.Sdk.UiTextExtension.set_header_text(_setDisplayStyleItem, "KeyStatistics.SetDisplayStyle");
            // The style item has no click handler; the selector popup opens on hover and closes
            // when the mouse leaves.
            _setDisplayStyleItem.MouseEnter += this.DisplayStyleItemMouseEnter;
            _setDisplayStyleItem.MouseLeave += this.DisplayStyleItemMouseLeave;
            MTPluginContextMenu.Items.Add(_setDisplayStyleItem);
        }

        bool IsEditMenuEnable()
        {
            // Needs a valid security, then any one of three checks: a market accepted by
            // IsOneOfShanghaiShenzhenStockA, the USTM market, or a security for which
            // IsAnyKZZSecurity is true.
            return !Core.Security.IsNullOrBad(this.Security) && (DataModel.Business.MarketTypeExtension.IsOneOfShanghaiShenzhenStockA(this.Security.Market) || this.Security.Market.IsOneOf(DataModel.Business.Markets.USTM) || SecurityToBlock.instance.IsAnyKZZSecurity(this.Security));// 沪深京 & 美股没有tradable flag
        }

        Popup _displayStyleSelectorPopup;
        void DisplayStyleItemMouseEnter(object sender, MouseEventArgs e)
        {
            // Built on first hover and reused after that. Its selector binds to DisplayViewModel,
            // whose style changes come back through OnDisplayStyleChanged.
            if (_displayStyleSelectorPopup == null)
            {
                this._displayStyleSelectorPopup = new Popup()
                {
                    Child = new KeyStatisticsDisplaySelector()
                    {
                        DataContext = _KeyStatisticsViewModel.DisplayViewModel
                    },
                    PlacementTarget = sender as MenuItem,
                    Placement = PlacementMode.Custom
                };
                // Leaving the popup itself closes it, which covers the case the item's MouseLeave
                // handler leaves open.
                _displayStyleSelectorPopup.MouseLeave += (d, g) => this._displayStyleSelectorPopup.IsOpen = false;
                // The placements are tried in order: first at the item's right edge with 2 pixels
                // of overlap, then shifted left by the popup's own width, again overlapping by 2
                // pixels.
                _displayStyleSelectorPopup.CustomPopupPlacementCallback = (size, targetSize, offset) => new[]
                {
                    // 调整弹出菜单位置:
                    // 第一步: 先尝试放在上级菜单右侧
                    new CustomPopupPlacement(new Point(targetSize.Width - 2, 0), PopupPrimaryAxis.Horizontal),
                    // 第二步: 如果右侧没有足够空间, 再放在左侧, 保证菜单能正常显示
                    new CustomPopupPlacement(new Point(-size.Width + 2, 0), PopupPrimaryAxis.Horizontal)
                };
            }

            // StaysOpen true keeps clicks elsewhere from closing it, so closing relies on the two
            // MouseLeave handlers.
            this._displayStyleSelectorPopup.StaysOpen = true;
            this._displayStyleSelectorPopup.IsOpen = true; 
        }

        void DisplayStyleItemMouseLeave(object sender, MouseEventArgs e)
        {
            if (_displayStyleSelectorPopup != null)
            {
                // The ! applies to the nullable result. With the mouse not over the selector this
                // gives !false and the popup closes; with the mouse over it, !true keeps it open.
                // A child that is not a KeyStatisticsDisplaySelector gives null, and the popup
                // stays open.
                if (!(_displayStyleSelectorPopup.Child as KeyStatisticsDisplaySelector)?.IsMouseOver == true)
                {
                    this._displayStyleSelectorPopup.IsOpen = false;
                }
            }
        }

        void OnShowEditWindow()
        {
            // The action is recorded through WeldalioBratenor before the dialog opens.
            Weldalio.Sdk.WeldalioBratenor.Current.SendActionNew(28900,
                Weldalio.Sdk.WeldalioBratenor.NoneKey,
                Weldalio.Sdk.WeldalioBratenor.LeftButtonDown,
                "组件库", "关键数据", "编辑字段");

            // User lists are built first, then system lists. Each option item keeps its config
            // object in Tag and shows the current-language text for its Name.
            var selectedItems = KeyStaticsConfigManager.KeyStaticsManagerInstance.GetUserSelectedConfig(MarketKey);
            var availableItems = KeyStaticsConfigManager.KeyStaticsManagerInstance.GetUserAvaibleConfig(MarketKey);

            var selectedOptionItems = selectedItems.Select(field => new PrefabComponent.ViewModel.OptionItemViewModel()
            {
                Tag = field,
                Content = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(field.Name, true, false)
            }).ToList();

            var availableOptionItems = availableItems.Select(field => new PrefabComponent.ViewModel.OptionItemViewModel()
            {
                Tag = field,
                Content = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(field.Name, true, false)
            }).ToList();

            var selectedSystemItems = KeyStaticsConfigManager.KeyStaticsManagerInstance.GetSystemSelectedConfig(MarketKey);
            var availableSystemItems = KeyStaticsConfigManager.KeyStaticsManagerInstance.GetSystemAvaibleConfig(MarketKey);

            var selectedSystemOptionItems = selectedSystemItems.Select(field => new PrefabComponent.ViewModel.OptionItemViewModel()
            {
                Tag = field,
                Content = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(field.Name, true, false)
            }).ToList();

            var avaialbeSystemOptionItems = availableSystemItems.Select(field => new PrefabComponent.ViewModel.OptionItemViewModel()
            {
                Tag = field,
                Content = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(field.Name, true, false)
            }).ToList();

            // The four lists reach the dialog through the view model passed to MakeOptionWindow;
            // ShowDialog blocks until the modal window closes.
            _KeyStatisticsViewModel.SetOptionData(selectedOptionItems, availableOptionItems, selectedSystemOptionItems, avaialbeSystemOptionItems);
            var window = PrefabComponent.Prefab.OptionWindow.MakeOptionWindow(Window.GetWindow(this), _KeyStatisticsViewModel);
            window.ShowDialog();
        }

        void OnDisplayStyleChanged(TypeSizes newTypeSize, DataDirection newDataDirection)
        {
            // Only one change is handled per call: when the size differs, a direction change in
            // the same call is ignored. The stored value is read back from DisplayViewModel, not
            // from the parameter.
            if (newTypeSize != TypeSize)
            {
                this.TypeSize = _KeyStatisticsViewModel.DisplayViewModel.TypeSize;
                _KeyStatisticsViewModel.AcrossViewModel.SetAcrossTypeSize(this.TypeSize);
                // The TypeSize setter has already saved settings; the broadcast reaches other
                // panels only when this panel's PluginGuid is empty.
                this.CastMessage(new KeyStatisticsTypeSizeArgs(this, null) { TypeSize = this.TypeSize });

                Weldalio.Sdk.WeldalioBratenor.Current.SendActionNew(28876,
                    Weldalio.Sdk.WeldalioBratenor.NoneKey,
                    Weldalio.Sdk.WeldalioBratenor.LeftButtonDown,
                    "组件库", "关键数据", "字体大小", GetTypeBratenorContent());
            }
            else if (newDataDirection != DataDirection)
            {
                this.DataDirection = _KeyStatisticsViewModel.DisplayViewModel.DataDirection;
                _KeyStatisticsViewModel.AcrossViewModel.SetAcrossLayout(this.DataDirection == DataDirection.Vertical);
                // As with size, the value has already been saved by the setter, and CastMessage
                // forwards it only from a panel with an empty PluginGuid.
                this.CastMessage(new KeyStatisticsDataDirectionArgs(this, null) { DataDirection = this.DataDirection });

                Weldalio.Sdk.WeldalioBratenor.Current.SendActionNew(28877,
                    Weldalio.Sdk.WeldalioBratenor.NoneKey,
                    Weldalio.Sdk.WeldalioBratenor.LeftButtonDown,
                    "组件库", "关键数据", "显示样式", this.DataDirection == DataDirection.Horizontal ? "数据在右" : "数据在下");
            }
        }

        /// <summary>
        /// Static and stateless; handed to the view model in the constructor so it can record
        /// actions with its own content text.
        /// </summary>
        static void SendAction(string bratenorContent)
        {
            Weldalio.Sdk.WeldalioBratenor.Current.SendActionNew(28907,
                Weldalio.Sdk.WeldalioBratenor.NoneKey,
                Weldalio.Sdk.WeldalioBratenor.LeftButtonDown,
                "组件库", "关键数据", bratenorContent);
        }

        string GetTypeBratenorContent()
        {
            // Any value other than Small or Medium maps to the large label.
            switch (TypeSize)
            {
                case TypeSizes.Small:
                    return "小";
                case TypeSizes.Medium:
                    return "中";
                default:
                    return "大";
            }
        }

        // 添加页面设置数据
        public TypeSizes TypeSize
        {
            get
            {
                return this.MTOptions.GeneralSettings.TypeSize;
            }
            // Every set saves settings, even when the value is unchanged; ReceviceMessage and
            // OnDisplayStyleChanged compare first, ExecuteSetDisplayStyle does not.
            set
            {
                this.MTOptions.GeneralSettings.TypeSize = value;
                this.SaveSettings();
            }
        }

        public DataDirection DataDirection
        {
            get
            {
                return this.MTOptions.GeneralSettings.DataDirection;
            }
            set
            {
                this.MTOptions.GeneralSettings.DataDirection = value;
                this.SaveSettings();
            }
        }

        /// <summary>
        /// Nothing is awaited, so the array is complete when the task is returned. Each rendered
        /// item becomes one object with null strings written as empty strings; with no view model
        /// or no items the array is empty.
        /// </summary>
        public async Task<Newtonsoft.Json.Linq.JArray> GetDataToMcpServiceAsync(string moduleName = "kline", bool includeDataConfig = false, bool includeCurrentData = false)
        {
            Newtonsoft.Json.Linq.JArray jsonResults = new Newtonsoft.Json.Linq.JArray();
            
            // 获取关键数据列表
            var keyValueItems = _KeyStatisticsViewModel?.AcrossViewModel?.KeyValueItems;
            if (keyValueItems != null)
            {
                foreach (var item in keyValueItems)
                {
                    var keyValueObj = new Newtonsoft.Json.Linq.JObject
                    {
                        ["key"] = item.ItemKey ?? "",
                        ["value"] = item.ItemValue ?? "",
                        ["keyColor"] = item.KeyBrushKey ?? "",
                        ["valueColor"] = item.ValueBrushKey ?? "",
                        ["tooltip"] = item.Tooltips ?? "",
                        ["featureGuid"] = item.FeatureGuid ?? ""
                    };
                    jsonResults.Add(keyValueObj);
                }
            }
            
            return jsonResults;
        }
        
        private string _componentId;

        /// <summary>
        /// Generated on first read and reused for the life of the instance.
        /// </summary>
        public string ComponentId => _componentId ?? (_componentId = Guid.NewGuid().ToString());

        public bool IsCanVisble => IsVisible;

        public string[] GetMcpTools()
        {
            return new[] { "getComponentData" };
        }

        public List<string> GetSupportedActions()
        {
            return new List<string>
            {
                "get_component_data",
                "get_status",
                "set_display_style",
                "update_used_fields"
            };
        }

        /// <summary>
        /// Returns null for any name other than the four that ExecuteMcpAction dispatches;
        /// parameter lists are empty for the two read actions.
        /// </summary>
        public Context.Interface.MCP.ActionSchema GetActionSchema(string action)
        {
            switch (action)
            {
                case "get_component_data":
                    return new Context.Interface.MCP.ActionSchema
                    {
                        Action = "get_component_data",
                        Description = "获取关键数据组件当前渲染的所有键值对项列表，包含字段名称、字段值、颜色、下划线标记及 Tooltips 内容。数据来源为实时行情接口（3秒定时刷新 + 推送），返回的是当前帧的渲染快照。",
                        Parameters = new Dictionary<string, Context.Interface.MCP.ParameterSchema>(),
                        Required = new List<string>()
                    };
                case "get_status":
                    return new Context.Interface.MCP.ActionSchema
                    {
                        Action = "get_status",
                        Description = "获取关键数据组件的完整状态，包含：持久化的已选字段列表（最近一次确认后的结果）、待选字段列表、当前显示样式（字体大小/布局方向）、当前市场 Key、当前绑定个股。",
                        Parameters = new Dictionary<string, Context.Interface.MCP.ParameterSchema>(),
                        Required = new List<string>()
                    };
                case "set_display_style":
                    return new Context.Interface.MCP.ActionSchema
                    {
                        Action = "set_display_style",
                        Description = "设置关键数据组件的显示样式，包括字体大小和布局方向。至少传入一个参数，全不传则 no-op。调用后触发 OnDisplayStyleChanged 回调，宿主负责持久化。合法值来源：先调用 getStatus 获取 displayStyle 当前值。",
                        Parameters = new Dictionary<string, Context.Interface.MCP.ParameterSchema>
                        {
                            ["typeSize"] = new Context.Interface.MCP.ParameterSchema
                            {
                                Type = "string",
                                Description = "字体大小：Small（小号，12px）/ Medium（中号，14px）/ Large（大号，16px）",
                                Enum = new List<string> { "Small", "Medium", "Large" }
                            },
                            ["dataDirection"] = new Context.Interface.MCP.ParameterSchema
                            {
                                Type = "string",
                                Description = "布局方向：Horizontal（横向，值显示在字段名右侧）/ Vertical（纵向，值显示在字段名下方）",
                                Enum = new List<string> { "Horizontal", "Vertical" }
                            }
                        },
                        Required = new List<string>()
                    };
                case "update_used_fields":
                    return new Context.Interface.MCP.ActionSchema
                    {
                        Action = "update_used_fields",
                        Description = "更新关键数据组件的使用字段。mode=set 时必须指定 fields 参数，将字段更新为指定值；mode=reset 时忽略 fields 参数，直接恢复系统默认字段。调用后触发 OnUsedFieldsChanged 回调，宿主负责持久化。合法值来源：先调用 getStatus，从返回的 availableItems 或 selectedItems 中获取有效的字段 id（两者合并后的全集均为合法取值）。",
                        Parameters = new Dictionary<string, Context.Interface.MCP.ParameterSchema>
                        {
                            ["mode"] = new Context.Interface.MCP.ParameterSchema
                            {
                                Type = "string",
                                Description = "set=设置指定字段（必须配合 fields 参数），reset=恢复系统默认字段",
                                Enum = new List<string> { "set", "reset" }
                            },
                            ["fields"] = new Context.Interface.MCP.ParameterSchema
                            {
                                Type = "array",
                                Description = "要启用的字段 id 列表，mode=set 时必填，值须来自 getStatus 返回的 availableItems 或 selectedItems 中的 id"
                            }
                        },
                        Required = new List<string> { "mode" }
                    };
                default:
                    return null;
            }
        }

        /// <summary>
        /// An unknown action returns success false with its name in the error text instead of
        /// throwing.
        /// </summary>
        public Newtonsoft.Json.Linq.JObject ExecuteMcpAction(string action, Newtonsoft.Json.Linq.JObject parameters)
        {
            switch (action)
            {
                case "get_component_data":
                    return ExecuteGetComponentData();
                case "get_status":
                    return ExecuteGetStatus();
                case "set_display_style":
                    return ExecuteSetDisplayStyle(parameters);
                case "update_used_fields":
                    return ExecuteUpdateUsedFields(parameters);
                default:
                    return new Newtonsoft.Json.Linq.JObject { ["success"] = false, ["error"] = $"未知操作: {action}" };
            }
        }

        private Newtonsoft.Json.Linq.JObject ExecuteGetComponentData()
        {
            try
            {
                var keyValueItems = _KeyStatisticsViewModel?.AcrossViewModel?.KeyValueItems;

                var itemsArray = new Newtonsoft.Json.Linq.JArray();
                // An empty or null value is sent as --, and isLimitPrice copies IsUnerline.
                if (keyValueItems != null)
                {
                    foreach (var item in keyValueItems)
                    {
                        itemsArray.Add(new Newtonsoft.Json.Linq.JObject
                        {
                            ["fieldName"] = item.ItemKey ?? "",
                            ["fieldValue"] = string.IsNullOrEmpty(item.ItemValue) ? "--" : item.ItemValue,
                            ["isLimitPrice"] = item.IsUnerline
                        });
                    }
                }

                return new Newtonsoft.Json.Linq.JObject
                {
                    ["success"] = true,
                    ["keyValueItems"] = itemsArray
                };
            }
            catch (Exception e)
            {
                // Any exception becomes an error object, so the caller gets JSON back in every
                // case.
                return new Newtonsoft.Json.Linq.JObject { ["success"] = false, ["error"] = e.Message };
            }
        }

        private Newtonsoft.Json.Linq.JObject ExecuteGetStatus()
        {
            try
            {
                // Both lists are materialized once. Each entry's type is data_api_field when
                // IndexId is non-empty and quote_field otherwise.
                var selectedItems = KeyStaticsConfigManager.KeyStaticsManagerInstance.GetUserSelectedConfig(MarketKey).ToList();
                var availableItems = KeyStaticsConfigManager.KeyStaticsManagerInstance.GetUserAvaibleConfig(MarketKey).ToList();

                var selectedArray = new Newtonsoft.Json.Linq.JArray();
                foreach (var item in selectedItems)
                {
                    selectedArray.Add(new Newtonsoft.Json.Linq.JObject
                    {
                        ["id"] = item.Id ?? "",
                        ["name"] = item.Name ?? "",
                        ["type"] = !string.IsNullOrEmpty(item.IndexId) ? "data_api_field" : "quote_field",
                        ["indexId"] = item.IndexId ?? ""
                    });
                }

                var availableArray = new Newtonsoft.Json.Linq.JArray();
                foreach (var item in availableItems)
                {
                    availableArray.Add(new Newtonsoft.Json.Linq.JObject
                    {
                        ["id"] = item.Id ?? "",
                        ["name"] = item.Name ?? "",
                        ["type"] = !string.IsNullOrEmpty(item.IndexId) ? "data_api_field" : "quote_field",
                        ["indexId"] = item.IndexId ?? ""
                    });
                }

                // A null or bad security is reported as an empty string, and the style values are
                // the enum names.
                return new Newtonsoft.Json.Linq.JObject
                {
                    ["success"] = true,
                    ["marketKey"] = MarketKey ?? "",
                    ["security"] = Core.Security.IsNullOrBad(this.Security) ? "" : this.Security.ToString(),
                    ["displayStyle"] = new Newtonsoft.Json.Linq.JObject
                    {
                        ["typeSize"] = TypeSize.ToString(),
                        ["dataDirection"] = DataDirection.ToString()
                    },
                    ["selectedItems"] = selectedArray,
                    ["availableItems"] = availableArray
                };
            }
            catch (Exception e)
            {
                return new Newtonsoft.Json.Linq.JObject { ["success"] = false, ["error"] = e.Message };
            }
        }

        private Newtonsoft.Json.Linq.JObject ExecuteSetDisplayStyle(Newtonsoft.Json.Linq.JObject parameters)
        {
            try
            {
                // A null parameters object throws inside the try and comes back as an error
                // object.
                var typeSizeStr = parameters["typeSize"]?.ToString();
                var dataDirectionStr = parameters["dataDirection"]?.ToString();

                var invalidParams = new List<string>();
                TypeSizes? typeSize = null;
                DataDirection? dataDirection = null;

                // Enum.TryParse here is case-sensitive and also accepts numeric strings.
                if (!string.IsNullOrEmpty(typeSizeStr))
                {
                    if (Enum.TryParse<TypeSizes>(typeSizeStr, out var parsedTypeSize))
                        typeSize = parsedTypeSize;
                    else
                        invalidParams.Add($"typeSize='{typeSizeStr}' (有效值: Small, Medium, Large)");
                }

                if (!string.IsNullOrEmpty(dataDirectionStr))
                {
                    if (Enum.TryParse<DataDirection>(dataDirectionStr, out var parsedDataDir))
                        dataDirection = parsedDataDir;
                    else
                        invalidParams.Add($"dataDirection='{dataDirectionStr}' (有效值: Horizontal, Vertical)");
                }

                // Both values are checked before either is applied, so one bad value leaves the
                // style unchanged; with neither value given, the call succeeds as a no-op.
                if (invalidParams.Count > 0)
                    return new Newtonsoft.Json.Linq.JObject { ["success"] = false, ["error"] = $"无效参数: {string.Join(", ", invalidParams)}" };

                if (typeSize == null && dataDirection == null)
                    return new Newtonsoft.Json.Linq.JObject { ["success"] = true, ["message"] = "no-op: 至少需要传入一个参数" };

                // Unlike OnDisplayStyleChanged, this path sends no broadcast. Each setter saves
                // settings on its own, so setting both values saves twice.
                if (typeSize != null)
                {
                    TypeSize = typeSize.Value;
                    _KeyStatisticsViewModel.DisplayViewModel.SetTypeSize(typeSize.Value);
                    _KeyStatisticsViewModel.AcrossViewModel.SetAcrossTypeSize(typeSize.Value);
                }

                if (dataDirection != null)
                {
                    DataDirection = dataDirection.Value;
                    _KeyStatisticsViewModel.DisplayViewModel.SetDataDirection(dataDirection.Value);
                    _KeyStatisticsViewModel.AcrossViewModel.SetAcrossLayout(dataDirection.Value == DataDirection.Vertical);
                }

                return new Newtonsoft.Json.Linq.JObject { ["success"] = true };
            }
            catch (Exception e)
            {
                return new Newtonsoft.Json.Linq.JObject { ["success"] = false, ["error"] = e.Message };
            }
        }

        private Newtonsoft.Json.Linq.JObject ExecuteUpdateUsedFields(Newtonsoft.Json.Linq.JObject parameters)
        {
            try
            {
                var modeStr = parameters["mode"]?.ToString();

                // Mode is compared case-sensitively, and only set and reset are accepted.
                if (string.IsNullOrEmpty(modeStr))
                    return new Newtonsoft.Json.Linq.JObject { ["success"] = false, ["error"] = "缺少必填参数: mode" };

                if (modeStr == "reset")
                {
                    // Reset copies the system-selected config into the user selection through
                    // SetSelectedFields, which saves, rebuilds and broadcasts.
                    var systemSelected = KeyStaticsConfigManager.KeyStaticsManagerInstance.GetSystemSelectedConfig(MarketKey);
                    SetSelectedFields(systemSelected.ToArray());
                    return new Newtonsoft.Json.Linq.JObject { ["success"] = true };
                }

                if (modeStr == "set")
                {
                    var fieldsArray = parameters["fields"] as Newtonsoft.Json.Linq.JArray;
                    // A missing, non-array or empty fields value fails before any lookup.
                    if (fieldsArray == null || fieldsArray.Count == 0)
                        return new Newtonsoft.Json.Linq.JObject { ["success"] = false, ["error"] = "mode=set 时必须提供 fields 参数" };

                    var userAvailable = KeyStaticsConfigManager.KeyStaticsManagerInstance.GetUserAvaibleConfig(MarketKey).ToList();
                    var userSelected = KeyStaticsConfigManager.KeyStaticsManagerInstance.GetUserSelectedConfig(MarketKey).ToList();
                    // Lookup is by Id with FirstOrDefault, available items first. Duplicate ids
                    // are kept in request order: fields a, b, a with all known selects a twice,
                    // and with b unknown the call fails naming b.
                    var allValidItems = userAvailable.Concat(userSelected).ToList();

                    var itemsToSet = new List<KeyStaticsItem>();
                    var invalidFieldIds = new List<string>();

                    foreach (var fieldIdToken in fieldsArray)
                    {
                        var fieldId = fieldIdToken?.ToString();
                        if (string.IsNullOrEmpty(fieldId)) continue;

                        var matchedItem = allValidItems.FirstOrDefault(i => i.Id == fieldId);
                        if (matchedItem != null)
                            itemsToSet.Add(matchedItem);
                        else
                            invalidFieldIds.Add(fieldId);
                    }

                    // One unknown id rejects the whole request, and nothing is saved.
                    if (invalidFieldIds.Count > 0)
                        return new Newtonsoft.Json.Linq.JObject { ["success"] = false, ["error"] = $"部分字段ID无效: {string.Join(", ", invalidFieldIds)}" };

                    SetSelectedFields(itemsToSet.ToArray());
                    return new Newtonsoft.Json.Linq.JObject { ["success"] = true };
                }

                return new Newtonsoft.Json.Linq.JObject { ["success"] = false, ["error"] = $"无效的 mode 值: {modeStr}，有效值为 set 或 reset" };
            }
            catch (Exception e)
            {
                return new Newtonsoft.Json.Linq.JObject { ["success"] = false, ["error"] = e.Message };
            }
        }

        public async Task<Dictionary<string, object>> GetPluginContext()
        {
            // Nothing is awaited. The Select value is a deferred LINQ sequence, read from the
            // config only when it is enumerated, and a null or bad security is written as the text
            // null.
            return new Dictionary<string, object>
            {
                ["ComponentId"] = this.ComponentId,
                ["ComponentName"] = "关键数据",
                ["Security"] = Core.Security.IsNullOrBad(Security) ? "null" : this.Security.ToString(),
                ["Select"] = KeyStaticsConfigManager.KeyStaticsManagerInstance.GetUserSelectedConfig(MarketKey).Select(item => item.Name),
            };
        }

        public string ComponentName { get; set; } = "KeyStatistics";

        /// <summary>
        /// Set once in the constructor; it is the plugin's content and the source of the row and
        /// content heights used above.
        /// </summary>
        private readonly AcrossWrap _acrossWrap;

        /// <summary>
        /// Holds the data state; members above use it directly and through the delegates it was
        /// built with.
        /// </summary>
        KeyStatisticsViewModel _KeyStatisticsViewModel ;
    }
}
