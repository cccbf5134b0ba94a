/*
 * This WPF control creates or edits a stock alert rule. It shows a code/name search box with a
 * results popup, a tag row with quote fields for the chosen security, tabs of condition items
 * built from a catalog fetched through StockWarnModule.Warn, and OK/Cancel buttons. The service
 * holds the current security; while visible the control listens for its changes, copies them into
 * _security and the tag, and reloads the catalog. BuildTabs fills _itemsByCategory, which both
 * Submit and the edit fill-back read. ChangeIntoModifyMode sets edit state so Submit calls
 * UpdateRuleAsync instead of AddRuleAsync, and LeaveModifyMode clears that state on hide, cancel
 * and success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.StockWarn.Core.Model;
using Weldalio.Sdk.StockWarn.UI.Presentation;
using Weldalio.Sdk.StockWarn.UI.Views;
using Weldalio.Sdk.Tip;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;

namespace Weldalio.Sdk.StockWarn.UI.Views
{
    // 新建预警Widget(widget 模式): 名称搜索框 + 股票标签行 + 条件选项卡 + 确定/取消 (P-08)。
    // 编辑态附加: FillFromRule 反填 + 修改模式(隐藏搜索框) + Submit 分流 UpdateRule。
    // 条件目录从后台(RuleCatalog)获取, 不在客户端硬编码。
    // 证券标签行: 复用自选股 widget 证券标签组件 (StockWarnSecurityTag) (P-19)。
    // 报价特例: 复用 WarnManager.GetQuoteSnapshot(P-25), 初始化/刷新/证券切换时刷新一次。
    // 修改模式: Submit 分流 UpdateRule。
    public class WarnCreateWidget : UserControl
    {
        private readonly WeldalioSearchTextBox _searchBox;
        private StockWarnSecurityTag _securityTag;
        private readonly TopMostPopup _searchPopup;
        private readonly ListBox _searchListBox;
        private readonly Label _noResultLabel;
        /// <summary>
        /// Stays true until the search box first gets focus; that first GotFocus clears the box
        /// text once and sets this to false.
        /// </summary>
        private bool _searchFirstFocus;
        private readonly WeldalioTabControl _tabs;
        private CheckBox _continuous;
        /// <summary>
        /// Holds the continuous-monitoring choice outside the checkbox, because BuildTabs makes a
        /// new checkbox on every rebuild and seeds it from this value.
        /// </summary>
        private bool _continuousChecked;
        // P-36 语义变更: 推送设置 Popup 为页面内控件; 新建本页同样出现推送设置入口。
        private StockWarnConditionPushSetPop _pushSetPopup;
        /// <summary>
        /// Maps each tab category to the condition items shown on that tab. BuildTabs rebuilds it
        /// together with the tabs, and Submit, FindCategoryForRule and FillRuleIntoItems look items
        /// up through it.
        /// </summary>
        private readonly Dictionary<int, List<WarnConditionItem>> _itemsByCategory;
        private Security _security;
        private bool _isCloudWarn;
        /// <summary>
        /// Records the security the tabs were last built for. LoadCatalog compares it with
        /// _security to skip a rebuild, and resetting it to BadSecurity forces the next load to
        /// rebuild.
        /// </summary>
        private Security _builtForSecurity;
        // 编辑模式下目标预警 id 与修改模式开关。
        private WarnRuleId _editingRuleId;
        private bool _isEditMode;
        // CAPABILITY-TABLE 能力表: 平铺签 + 菜单签。P-07。
        private const int MaxFlatTabCount = 5;
        /// <summary>
        /// Category 0 marks the local tab. CurrentCategory and FindCategoryForRule also use it as
        /// their fallback when nothing else matches.
        /// </summary>
        private const int LocalCategory = 0;

        // P-07 构造: UI 控件构造 → 页面布局 → 接线 → 仅可见态订阅证券切换。
        public WarnCreateWidget()
        {
            _searchBox = new WeldalioSearchTextBox()
            {
                Width = 150,
                PreviewText = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("代码/名称")
            };

            _searchPopup = new TopMostPopup()
            {
                IsActiovePop = false,
                Topmost = false,
                AllowsTransparency = false,
                Placement = PlacementMode.Bottom,
                StaysOpen = false
            };
            _searchListBox = new ListBox()
            {
                MaxHeight = 210,
                BorderThickness = new Thickness(1),
                VerticalAlignment = VerticalAlignment.Stretch
            };

            _noResultLabel = new Label()
            {
                Content = Languages.GetCurrentLanguageText("没有匹配到合适的股票")
            };
            _searchFirstFocus = true;
            _tabs = new WeldalioTabControl
            {
                WeldalioTabItemStyle = WeldalioTabItemStyles.StockHomeTab,
                Margin = new Thickness(10, 0, 10, 0)
            };
            // Both securities start as BadSecurity. The first LoadCatalog still builds, because
            // the tab list is empty at that point.
            _itemsByCategory = new Dictionary<int, List<WarnConditionItem>>();
            _security = Security.BadSecurity;
            _builtForSecurity = Security.BadSecurity;
            // InitSearchBox wires the popup and list before BuildContent puts the search box into
            // the top bar.
            InitSearchBox();
            Content = BuildContent();
            // Subscription follows visibility, so changes made while hidden are not seen. The
            // visible branch therefore pulls the service's current security before loading.
            IsVisibleChanged += async (_, __) =>
            {
                if (IsVisible)
                {
                    // P-36: 本 widget 仅在页面可见时订阅证券切换。
                    StockWarnModule.Warn.CurrentSecurityChanged += OnServiceSecurityChanged;
                    // Service 独立后由 Service 持有证券状态。
                    if (!Security.IsNullOrBad(StockWarnModule.Warn.CurrentSecurity) &&
                        !StockWarnModule.Warn.CurrentSecurity.Equals(_security))
                    {
                        _security = StockWarnModule.Warn.CurrentSecurity;
                        if (_securityTag != null) _securityTag.Security = _security;
                    }
                    // The catalog is only rebuilt if no tabs exist yet or the security differs
                    // from the one the tabs were built for.
                    await LoadCatalog();
                }
                else
                {
                    // This unsubscribe pairs with the subscribe in the visible branch, because
                    // IsVisibleChanged alternates between the two states.
                    StockWarnModule.Warn.CurrentSecurityChanged -= OnServiceSecurityChanged;
                    // P-36: FillFromRule 一次性编辑状态不跨次打开残留; 隐藏时退出编辑态。
                    LeaveModifyMode();
                }
            };
        }

        /// <summary>
        /// This is an async void event handler, so every exception is caught here and reported to
        /// APM instead of escaping to the dispatcher.
        /// </summary>
        private async void OnServiceSecurityChanged(Security sec)
        {
            try
            {
                // Bad or unchanged securities are ignored. This also makes the handler a no-op
                // when ChangeIntoModifyMode has already set _security before writing the same
                // value to the service.
                if (Security.IsNullOrBad(sec) || _security.Equals(sec)) return;
                _security = sec;
                if (_securityTag != null) _securityTag.Security = sec;
                // The refresh only runs while visible; a hidden control picks the change up on its
                // next show.
                if (IsVisible) await RefreshAsync();
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo { WidgetName = "WarnCreateWidget", Business = "OnServiceSecurityChanged" }, ex);
            }
        }

        // 证券切换: 统一设置到 WarnManager。
        public Security Security
        {
            get => _security;
            // The setter only writes to the service. The getter's _security changes through
            // OnServiceSecurityChanged, the show handler or ChangeIntoModifyMode, so reading right
            // after setting can return the old value.
            set => StockWarnModule.Warn.CurrentSecurity = value;
        }

        public bool IsCloudWarn
        {
            get => _isCloudWarn;
            set
            {
                _isCloudWarn = value;
                // Tab visibility is reapplied at once. BuildTabs reapplies it again after each
                // rebuild, so the order of this call against catalog loading does not matter.
                ApplyCloudVisibility(value);
            }
        }

        // P-07 页面布局: 搜索框+股票标签行 + 条件选项卡 + 底部的确定/取消。
        // 技术要点: VerticalAlignment="Center" + MinHeight=24 使搜索框与证券名称对齐, 无多余留白。
        private DockPanel BuildContent()
        {
            var topBar = new DockPanel
            {
                Margin = new Thickness(10, 10, 0, 6),
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                LastChildFill = false,
                MinHeight = 24
            };

            // 证券标签行: 复用自选股 widget 证券标签组件(同一组件, P-19)。
            _securityTag = new StockWarnSecurityTag(_security, BuildSecurityTagConfigs(), false, true, false);

            topBar.AddChild(_searchBox, Dock.Left);
            topBar.AddChild(_securityTag, Dock.Left);

            // 推送设置使用 Popup, 左键按下弹出。
            var settingLabel = new StockWarnIconLabel("DrawingGroup.StockWarn.Setting");
            _pushSetPopup = new StockWarnConditionPushSetPop
            {
                PlacementTarget = settingLabel,
                Placement = PlacementMode.Left,
                VerticalOffset = 28,
                HorizontalOffset = 18
            };
            settingLabel.MouseLeftButtonDown += (_, _) =>
            {
                WeldalioBratenor.Current.SendActionNew(25181, WeldalioBratenor.NoneKey,
                    WeldalioBratenor.LeftButtonDown, "股票预警", "新建预警.推送设置");
                // A left click toggles the popup, so a second click on the gear closes it.
                _pushSetPopup.IsOpen = !_pushSetPopup.IsOpen;
            };
            // P-36 语义变更: Popup 来源为页面内控件, 隐藏或关闭容器须关 Popup, 防止文档窗口关闭后漏显。
            settingLabel.IsVisibleChanged += (_, _) => { _pushSetPopup.IsOpen = false; };
            // Popup.StaysOpen=false 下鼠标移入 Popup 自身会触发关闭, 进入时锁定常开避免误关; 离开交回自动关闭。
            settingLabel.MouseEnter += (_, _) => { _pushSetPopup.StaysOpen = true; };
            settingLabel.MouseLeave += (_, _) => { _pushSetPopup.StaysOpen = false; };
            _tabs.RightSettingContent = settingLabel;

            var center = new Grid { Focusable = true };
            // With GridUnitType.Auto WPF ignores the numeric value, so both rows size to their
            // content; the top bar sits in row 0 and the tabs in row 1.
            center.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Auto) });
            center.RowDefinitions.Add(new RowDefinition { Height = new GridLength(290, GridUnitType.Auto) });
            Grid.SetRow(topBar, 0);
            Grid.SetRow(_tabs, 1);
            center.Children.Add(topBar);
            center.Children.Add(_tabs);

            var footer = new DockPanel { HorizontalAlignment = System.Windows.HorizontalAlignment.Right };
            var ok = new WeldalioPrimaryButton { Margin = new Thickness(0, 0, 8, 12) };
            var cancel = new WeldalioSecondaryButton { ContentKey = "Common.DialogCancel", Margin = new Thickness(8, 0, 16, 12) };
            ok.Click += async (_, __) =>
            {
                // OK stays disabled for the whole await so repeated clicks cannot submit twice.
                // The finally block re-enables it even when Submit throws.
                ok.IsEnabled = false;
                try { await Submit(); }
                finally { ok.IsEnabled = true; }
            };
            // Leaving modify mode happens before closing. If Tag does not hold a StockWarnWindow,
            // the click only clears edit state.
            cancel.Click += (_, __) =>
            {
                // 编辑模式一次性标志, 取消关闭须退出编辑态, 防下次打开残留。
                LeaveModifyMode();
                (Tag as StockWarnWindow)?.Close();
            };
            // Both buttons dock right, so the first one added ends up at the far right and OK
            // appears to the left of Cancel.
            footer.AddChild(cancel, Dock.Right);
            footer.AddChild(ok, Dock.Right);

            DockPanel content = new DockPanel() {
                LastChildFill =true,
                Focusable =true
            };
            // The footer is docked to the bottom before the centre is added, so it keeps its place
            // while LastChildFill lets the centre take the remaining space.
            content.AddChild(footer, Dock.Bottom);
            content.AddChild(center, Dock.Top);
            return content;
        }

        // P-07: 证券标签字段: 名称、代码、最新价、涨跌幅。
        private List<StockWarnTagLabelConfig> BuildSecurityTagConfigs()
        {
            // The tag fields show left to right as name, full code, latest price and change
            // percentage; the 40-unit margin separates the quote pair from the identity pair.
            return new List<StockWarnTagLabelConfig>
            {
                new StockWarnTagLabelConfig(QuoteFields.security_name,
                    FieldValueColor.NormalNoRaise, FieldValueFormat.BlackNormal) { Margin = new Thickness(12, 0, 0, 0) },
                new StockWarnTagLabelConfig(QuoteFields.full_code,
                    FieldValueColor.NormalNoRaise, FieldValueFormat.BlackNormal) { Margin = new Thickness(12, 0, 0, 0)},
                new StockWarnTagLabelConfig(QuoteFields.latest,
                    FieldValueColor.RaiseRed, FieldValueFormat.HighAll) { Margin = new Thickness(40, 0, 0, 0) },
                new StockWarnTagLabelConfig(QuoteFields.rise_percentage,
                    FieldValueColor.RaiseRed, FieldValueFormat.CtrlGDotP) { Margin = new Thickness(8, 0, 0, 0) }
            };
        }

        // T-09 目录拉取。
        private async Task LoadCatalog()
        {
            try
            {
                // 已构建且证券未变则保持。
                if (_tabs.Items.Count > 0 && _builtForSecurity.Equals(_security))
                    return;
                // 往Service的外部依赖传入数据, 由它拉取。
                if (!Security.IsNullOrBad(_security))
                {
                    // EnsureQuoteAsync is awaited first so GetQuoteSnapshot has data to read; an
                    // empty snapshot leaves the tag unchanged.
                    await StockWarnModule.Warn.EnsureQuoteAsync(_security);
                    var snap = StockWarnModule.Warn.GetQuoteSnapshot(_security);
                    if (_securityTag != null && !snap.IsEmpty)
                    {
                        // ToDictionary makes a new dictionary, so overwriting full_code below does
                        // not change the snapshot's own Raw data.
                        var raw = snap.Raw.ToDictionary(kv => kv.Key, kv => kv.Value);
                        raw[QuoteFields.full_code] = _security.Code.ToString();
                        _securityTag.UpdateData(raw);
                    }
                }
                var catalog = await StockWarnModule.Warn.GetConditionCatalogAsync();
                var tabVms = ConditionCatalogPresenter.GroupIntoTabs(catalog);
                BuildTabs(tabVms);
                // This is set only after BuildTabs returns. When fetching or building throws, the
                // next show or refresh tries again.
                _builtForSecurity = _security;
            }
            catch (Exception ex)
            {
                Logger.Error("初始化预警条件失败");
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo { WidgetName = "WarnCreateWidget", Business = "LoadCatalog" }, ex);
            }
        }

        // P-07: 按 tabVms 构建选项卡(本地签是否出现由 IsCloudWarn 单路控制)。
        // tabVms 来自后端 RuleCatalog 分组后的条件项; 本地签额外渲染「连续监控」复选框(仅本地签一份)。
        private void BuildTabs(IReadOnlyList<ConditionTabVm> tabVms)
        {
            // Both collections are cleared together so no category from an earlier catalog
            // survives in the tabs or in the lookup used by Submit.
            _tabs.Items.Clear();
            _itemsByCategory.Clear();

            foreach (var tab in tabVms)
            {
                var items = new List<WarnConditionItem>();
                var panel = new StackPanel { Orientation = Orientation.Vertical, Tag = tab.Category };

                // 1. 创建子条件项（不做类别排序，保持后端原始分组顺序）
                foreach (var it in tab.Items)
                {
                    var item = new WarnConditionItem(it) { HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch };
                    items.Add(item);
                    panel.Children.Add(item);
                }

                // 2. 本地预警专属：连续监控
                if (tab.Category == LocalCategory)
                {
                    _continuous = CreateContinuousCheck();
                    panel.Children.Add(_continuous);
                }

                // Items are stored per category, and this is the list Submit later converts into
                // inputs.
                _itemsByCategory[tab.Category] = items;

                var scroller = new ScrollViewerNonSpace
                {
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                    VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                    Padding = new Thickness(0, 3, 0, 3),
                    Margin = new Thickness(0, 4, 0, 0),
                    MaxHeight = 330,
                    MaxWidth = 580,
                    Content = panel
                };

                AddTabItem(tab, scroller);
            }

            // New tabs start out visible, so the current cloud mode is applied again to hide the
            // wrong group and select a visible tab.
            ApplyCloudVisibility(_isCloudWarn);
        }

        private CheckBox CreateContinuousCheck()
        {
            // IsChecked starts from _continuousChecked, and the two handlers write every toggle
            // back, so the choice survives a rebuild of the tabs.
            var cb = new CheckBox { Height = 25, VerticalContentAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 4, 0, 0), IsChecked = _continuousChecked };
            cb.SetFontSizeKey("FontSize.Normal");
            cb.SetContentKey("Warn.WarnMode.ContinuousMonit");
            cb.Checked += (_, __) => { _continuousChecked = true; };
            cb.Unchecked += (_, __) => { _continuousChecked = false; };
            return cb;
        }

        private void AddTabItem(ConditionTabVm tab, UIElement content)
        {
            // BuildTabs only produces Local and Flat tabs; category 0 becomes Local and every
            // other category becomes Flat.
            var isLocal = tab.Category == LocalCategory;
            var header = TabHeader(tab);
            var item = new WarnTabItem
            {
                Header = header,
                Content = content,
                Category = tab.Category,
                TabType = isLocal ? WarnTabItemType.Local : WarnTabItemType.Flat,
                MinWidth = 80
            };
            _tabs.Items.Add(item);
        }

        private object TabHeader(ConditionTabVm tab)
        {
            // A header whose text is a resource key gets a TextBlock through set_ui_text; any
            // other header is shown as the plain category string.
            if (tab.TextIsResourceKey)
            {
                var textBlock = new TextBlock();
                UiTextExtension.set_ui_text(textBlock, tab.CategoryName);
                return textBlock;
            }
            return tab.CategoryName;
        }

        private string TabHeaderTextForBratenor(WarnTabItem item)
        {
            if (item.Category == LocalCategory)
            {
                return "云股价提醒";
            }
            // Non-local tabs report the TextBlock text if there is one, then the header's
            // ToString, and finally an empty string.
            return (item.Header as TextBlock)?.Text ?? item.Header?.ToString() ?? string.Empty;
        }

        // P-36 语义变更: 云/本地 Tab 显隐与默认选中均为 Popup 切换, 归 Widget。
        private void ApplyCloudVisibility(bool isCloud)
        {
            // In cloud mode the local tab is hidden and the other non-menu tabs are shown; in
            // local mode it is the other way round. Menu tabs are left as they are. For example,
            // with tabs Local(0), Flat(1) and Flat(2), cloud mode shows 1 and 2 and selects 1,
            // while local mode shows only 0 and selects it.
            foreach (var tab in _tabs.Items.OfType<WarnTabItem>())
            {
                var local = tab.TabType == WarnTabItemType.Local;
                if (tab.TabType != WarnTabItemType.Menu)
                    tab.Visibility = isCloud ? (local ? Visibility.Collapsed : Visibility.Visible)
                                             : (local ? Visibility.Visible : Visibility.Collapsed);
            }
            // 隐藏 Tab 不可选中, 默认选中首个可见 Tab。
            var firstVisible = _tabs.Items.OfType<WarnTabItem>().FirstOrDefault(i => i.Visibility == Visibility.Visible && !(i.TabType == WarnTabItemType.Menu));
            if (firstVisible != null)
            {
                _tabs.SelectedItem = firstVisible;
            }
            // The push-setting popup is switched to the same cloud or local mode as the tabs.
            _pushSetPopup?.ApplyCloudMode(isCloud);
        }

        private async Task RefreshAsync()
        {
            await StockWarnModule.Warn.RefreshAsync();
            // Visibility is checked again after the await, because the control may have been
            // hidden while the service refreshed.
            if (IsVisible) await LoadCatalog();
        }

        // P-07 确定提交: 取当前类别条件入参。
        private async Task Submit()
        {
            // The category comes from the selected tab; CurrentCategory falls back to
            // LocalCategory.
            var category = CurrentCategory();
            // A category with no entry gives an empty input list, and the form builders judge that
            // list.
            var inputs = (_itemsByCategory.TryGetValue(category, out var items) ? items : new List<WarnConditionItem>())
                .Select(i => i.ToInput()).ToList();
            // The local path is taken only when the local tab is selected and cloud mode is off.
            // For example, category 0 with _isCloudWarn false goes to BuildLocal, while category 0
            // with _isCloudWarn true or category 2 goes to BuildRemote.
            var isLocalPage = category == LocalCategory && !_isCloudWarn;
            // Local rules use the service's default trigger mode and the continuous flag. Remote
            // rules use DeleteIfTrigger and receive the edit flag, and ShowError has a message for
            // MultiConditionInEdit.
            var result = isLocalPage
                ? WarnCreateForm.BuildLocal(_security, inputs, StockWarnModule.Warn.DefaultTriggerMode, _continuousChecked)
                : WarnCreateForm.BuildRemote(_security, inputs, WarnPushFrequency.DeleteIfTrigger, _isEditMode);
            // A validation failure shows a tip and returns before any service call, so edit state
            // and the filled items stay as they are.
            if (!result.Ok)
            {
                ShowError(result.Error);
                return;
            }
            try
            {
                // Edit mode sends the id kept by ChangeIntoModifyMode; otherwise a new rule is
                // added.
                if (_isEditMode)
                {
                    await StockWarnModule.Warn.UpdateRuleAsync(_editingRuleId, result.Draft);
                    ShowToast(Weldalio.UI.Theme.Languages.GetCurrentLanguageText("修改成功"));
                }
                else
                {
                    await StockWarnModule.Warn.AddRuleAsync(result.Draft);
                    ShowToast(Weldalio.UI.Theme.Languages.GetCurrentLanguageText("新建成功"));
                }

                // The action id and label differ between the local and the cloud confirm paths.
                WeldalioBratenor.Current.SendActionNew(isLocalPage ? 25176 : 25182, WeldalioBratenor.NoneKey,
                    WeldalioBratenor.LeftButtonDown, "股票预警", isLocalPage ? "新建预警.本地确定" : "新建预警.云确定");

                // P-36 语义变更: 修改/新建成功后退出编辑态, 住留行为交壳层。
                LeaveModifyMode();
                // 可见时才重载目录。
                if (IsVisible) await LoadCatalog();
            }
            catch (Exception ex)
            {
                // Any exception from the service call, the toast or the reload is logged and
                // reported, and the user sees the generic settings message.
                Logger.Error("提交预警失败");
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo { WidgetName = "WarnCreateWidget", Business = "Submit" }, ex);
                ShowError(CreateFormError.NoSecurity);
            }
        }

        private int CurrentCategory()
        {
            var category = (_tabs.SelectedItem as WarnTabItem)?.Category;
            // With no selected WarnTabItem, or a category of int.MaxValue, the result is
            // LocalCategory. For example, a selected tab with category 3 gives 3, and no selection
            // gives 0.
            return category.HasValue && category.Value != int.MaxValue ? category.Value : LocalCategory;
        }

        // P-07 与 CAPABILITY-TABLE.B-12: 错误文案选取 widget 侧。
        private void ShowError(CreateFormError error)
        {
            string msg;
            // Each error code maps to localized text, which ShowTip displays in the alert pop
            // window.
            switch (error)
            {
                case CreateFormError.NoSecurity:
                    msg = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("请检查预警设置后重试");
                    break;
                case CreateFormError.NoneChecked:
                case CreateFormError.CheckedButEmpty:
                case CreateFormError.FilledButUnchecked:
                    msg = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("请检查预警设置后重试");
                    break;
                // P-36 语义变更: 编辑态多条件不支持云更新。
                case CreateFormError.MultiConditionInEdit:
                    msg = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("暂不支持修改为多个条件,请检查后重试");
                    break;
                default:
                    msg = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("请检查预警设置后重试");
                    break;
            }
            ShowTip(msg);
        }
        /// <summary>
        /// The toast is anchored to this control, placed below it with horizontal offset -250 and
        /// vertical offset 240.
        /// </summary>
        private void ShowToast(string text) =>
            TippBox.Show(string.Empty, text, this, System.Windows.Controls.Primitives.PlacementMode.Bottom, -250,240,TippKind.Tip);
        private void ShowTip(string text) => WarnConstants.ShowWarnPopWindow(text);

        // ---- FillFromRule 编辑反填 (P-36 语义变更) ----

        // 进入修改模式: 云/本地 Tab 可见性无条件同步, 不再用完成标记短路。
        public async Task ChangeIntoModifyMode(WarnRule rule)
        {
            // A null rule is ignored and the current state is left unchanged.
            if (rule == null)
                return;

            // Old edit state is cleared first, so a rejected rule below cannot leave an earlier
            // rule id in place.
            LeaveModifyMode();
            var isRemote = rule.Source == WarnSource.Remote;
            if (isRemote)
            {
                // 多条件云预警: 编辑态提示不支持, 不进入编辑态。
                if (rule.Conditions.Count > 1 || rule.Frequency == WarnPushFrequency.Always)
                {
                    ShowTip(Weldalio.UI.Theme.Languages.GetCurrentLanguageText("当前版本暂不支持"));
                    return;
                }
            }

            // _security is set before the service value, so the change event this may raise finds
            // the same security and returns early.
            _security = rule.Security;
            StockWarnModule.Warn.CurrentSecurity = rule.Security;
            if (_securityTag != null) _securityTag.Security = _security;
            // 编辑态无证券查询/选择, 整行隐藏搜索框。
            _isEditMode = true;
            _editingRuleId = rule.Id;
            _searchBox.Visibility = Visibility.Collapsed;
            // Clearing the built-for marker forces LoadCatalog to rebuild the tabs, so the
            // fill-back writes into fresh items instead of values left from earlier input.
            _builtForSecurity = Security.BadSecurity;
            await LoadCatalog();
            // 云/本地 Tab 可见性: 按目标预警类型挑选选项卡, 赋值触发 ApplyCloudVisibility。
            IsCloudWarn = isRemote;
            // A remote rule's tab is found from its first condition key; local rules always use
            // the local tab.
            var category = isRemote ? FindCategoryForRule(rule) : LocalCategory;
            SelectTab(category);
            FillRuleIntoItems(rule, category);
            _pushSetPopup?.ApplyRule(rule);
            if (!isRemote)
            {
                // 本地预警编辑态反映目标预警的连续监控模式。
                _continuousChecked = (rule.TriggerMode & TriggerMode.Continuous) == TriggerMode.Continuous;
                if (_continuous != null) _continuous.IsChecked = _continuousChecked;
            }
        }

        private void LeaveModifyMode()
        {
            // Only the edit flags and search box visibility are reset. The tabs and any values
            // filled into them stay until the next rebuild.
            _isEditMode = false;
            _editingRuleId = default;
            _searchBox.Visibility = Visibility.Visible;
        }

        private int FindCategoryForRule(WarnRule rule)
        {
            // Only the first condition is used to find the tab. A rule without conditions falls
            // back to the local category.
            var key = rule.Conditions.FirstOrDefault()?.Key;
            if (key == null) return LocalCategory;
            foreach (var pair in _itemsByCategory)
            {
                // Categories are checked in dictionary enumeration order, and the first category
                // holding an item with that key wins.
                if (pair.Value.Any(i => i.Key == key)) return pair.Key;
            }
            return LocalCategory;
        }

        private void SelectTab(int category)
        {
            var tab = _tabs.Items.OfType<WarnTabItem>().FirstOrDefault(i => i.Category == category);
            // A category that has no tab leaves the current selection unchanged.
            if (tab != null) _tabs.SelectedItem = tab;
        }

        /// <summary>
        /// Conditions are matched to items on the given tab by key; conditions with no matching
        /// item are skipped.
        /// </summary>
        private void FillRuleIntoItems(WarnRule rule, int category)
        {
            if (!_itemsByCategory.TryGetValue(category, out var items))
                return;
            foreach (var cond in rule.Conditions)
            {
                // 只按后端 condition_key 定位条件项。
                var target = items.FirstOrDefault(i => i.Key == cond.Key);
                target?.FillFromRule(cond.Value);
            }
        }

        // 初始化搜索框: TextBox 样式 + 查询构建 + 弹 Popup + 切换证券 + 样式 (见 P-08)。
        private void InitSearchBox()
        {
            _noResultLabel.SetBackgroundKey("Brush.F2");
            // Input is forced to upper case before it reaches the search query.
            _searchBox.CharacterCasing = CharacterCasing.Upper;
            _searchBox.TextWrapping = TextWrapping.Wrap;
            // The list is the popup's default child; FillOptions swaps in the no-result label when
            // a search returns nothing.
            _searchPopup.Child = _searchListBox;
            _searchPopup.PlacementTarget = _searchBox;
            _searchListBox.SetBorderBrushKey("Brush.L3");
            // The first focus clears the box once; marking the event handled stops it from routing
            // further up.
            _searchBox.GotFocus += delegate (object sender, RoutedEventArgs e)
            {
                if (this._searchFirstFocus)
                {
                    this._searchBox.Text = string.Empty;
                    this._searchFirstFocus = false;
                }
                e.Handled = true;
            };
            // Text is kept while the popup is open, so moving focus into the result list does not
            // wipe the query. Clearing it triggers TextChanged, which returns early on blank text.
            _searchBox.LostFocus += delegate (object sender, RoutedEventArgs e)
            {
                if (!_searchPopup.IsOpen)
                    this._searchBox.Text = string.Empty;
            };

            this._searchBox.TextChanged += async delegate (object sender, TextChangedEventArgs e)
            {
                await OnSearchTextChanged();
            };
            this._searchBox.PreviewKeyDown += this.OnSearchKeyDown;
            // When the list loads with items, the first one is preselected so Enter in the list
            // can pick it straight away.
            _searchListBox.Loaded += delegate (object sender, RoutedEventArgs e)
            {
                if (this._searchListBox.Items.Count > 0)
                    this._searchListBox.SelectedIndex = 0;
            };
            // Enter in the list picks the selected item, but only when it wraps a
            // WarnKeyboardElfItem.
            _searchListBox.KeyDown += delegate (object sender, KeyEventArgs e)
            {
                if (e.Key == Key.Return && _searchListBox.SelectedItem is ListBoxItem item)
                {
                    if (item.Content is WarnKeyboardElfItem elf)
                        OnResultItemClick(elf);
                }
            };
        }

        private async Task OnSearchTextChanged()
        {
            // Blank or whitespace text closes the popup and sends no query.
            if (string.IsNullOrWhiteSpace(_searchBox.Text))
            {
                if (_searchPopup.IsOpen)
                    _searchPopup.IsOpen = false;
                return;
            }

            await QueryAndFillOptions(_searchBox.Text);
        }

        private async Task QueryAndFillOptions(string query)
        {
            try
            {
                var hits = await SearchSecuritiesAsync(query);
                // A reply is dropped when the text changed during the await. For example, if the
                // user types "60" and then "600", a late reply for "60" no longer matches the box
                // and is discarded.
                if (_searchBox.Text != query) return;
                FillOptions(hits);
            }
            catch (Exception ex)
            {
                Logger.Prompt(ex.Message, true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo { WidgetName = "WarnCreateWidget", Business = "QueryAndFillOptions" }, ex);
            }
        }

        /// <summary>
        /// The list is cleared every time. No hits switches the popup to the no-result label,
        /// otherwise each hit is wrapped in a list item and the first one gets a highlight
        /// background.
        /// </summary>
        private void FillOptions(IReadOnlyList<WarnSearchHit> hits)
        {
            _searchListBox.Items.Clear();
            if (hits == null || hits.Count == 0)
            {
                _searchPopup.Child = _noResultLabel;
            }
            else
            {
                _searchPopup.Child = _searchListBox;
                var first = 0;
                foreach (var guzhi in hits)
                {
                    var elf = new WarnKeyboardElfItem(this) { CodeItem = guzhi };
                    var itemx = new ListBoxItem { Content = elf };
                    if (first == 0)
                        itemx.SetBackgroundKey("Brush.T2");
                    _searchListBox.Items.Add(itemx);
                    ++first;
                }
            }

            // The popup is opened in both cases, so an empty search still shows the no-result
            // label.
            if (!_searchPopup.IsOpen)
                _searchPopup.IsOpen = true;
        }

        private void OnSearchKeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the search box always picks the first result, whatever is selected in the
            // list, and then moves focus to that item.
            if (e.Key == Key.Return && this._searchListBox.Items.Count > 0)
            {
                var listBoxItem = _searchListBox.Items[0] as ListBoxItem;
                if (listBoxItem != null)
                {
                    var elf = listBoxItem.Content as WarnKeyboardElfItem;
                    if (elf != null)
                    {
                        OnResultItemClick(elf);
                        listBoxItem.Focus();
                    }
                }
            }
            else if (e.Key == Key.Down && this._searchListBox.Items.Count > 0)
            {
                this._searchListBox.Focus();
                this._searchListBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// This is public, and each result item is built with a reference to this control. The
        /// popup closes even when the item has no code data.
        /// </summary>
        public void OnResultItemClick(WarnKeyboardElfItem elf)
        {
            _searchPopup.IsOpen = false;
            if (elf?.CodeItem == null)
                return;
            // This goes through the Security setter, so _security and the tag change only when the
            // service raises its change event while the control is subscribed.
            Security = new Weldalio.Core.Security(elf.CodeItem.MarketStr, elf.CodeItem.Code);
        }

        // 查证券把 MarketStr 作为合约 MarketStr 匹配键(如 "DCE"/"SHSE")。
        private async Task<IReadOnlyList<WarnSearchHit>> SearchSecuritiesAsync(string query)
        {
            // The query is converted with GetSimplifiedStr before the request, and each returned
            // row is mapped to a WarnSearchHit with its market, code, display code, name and
            // market display.
            var pybody = new CodeListReplyData(await
                NewProtocol.DataCenter.RequestQuerySecuritiesV2(Weldalio.UI.Theme.Languages.GetSimplifiedStr(query), "", null));
            return pybody.data.Select(c => new WarnSearchHit
            {
                MarketStr = c.market_str,
                Code = c.code,
                CodeDisplay = c.code_display,
                Name = c.name,
                MarketDisplay = c.market_display
            }).ToList();
        }
    }
}
