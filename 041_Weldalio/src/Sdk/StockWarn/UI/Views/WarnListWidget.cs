/*
 * Shows the warning list: a search box and a clear button, three status tabs (all, enabled,
 * disabled) with counts, a sort combo, and a scroll viewer holding one StockWarnSecurityListItem
 * per group. Every refresh goes through FilterWarnListData. It sorts the module's groups, narrows
 * them by search text, updates the counts, narrows again by status, and rebuilds the list. The
 * widget listens to RulesChanged only while visible. The list is built in dispatcher callbacks,
 * and a cancellation token lets a newer build abandon the callbacks of an older one.
 * _itemsPanelListBoxList keeps selection to one row across all blocks.
 */
using Weldalio.Core;
using Weldalio.Sdk.Util;
using Weldalio.Sdk.StockWarn.App;
using Weldalio.Sdk.StockWarn.Core.Model;
using Weldalio.Sdk.StockWarn.UI.Presentation;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Weldalio.Sdk.StockWarn.UI.Views
{
    public class WarnListWidget : UserControl, System.IDisposable
    {
        // 列表组件

        Weldalio.UI.Controls.WeldalioSearchTextBox _searchBox;
        Label _clearAllButton;
        ComboBox _comboBox;
        DockPanel _listPanel;

        /// <summary>
        /// Sort mode: 0 keeps module order, 1 sorts by group name, 2 by security code, matching the
        /// combo's item order.
        /// </summary>
        int _sortIndex;
        readonly List<ListBox> _itemsPanelListBoxList = new List<ListBox>();
        readonly ScrollViewerNonSpace _scrollViewer = new ScrollViewerNonSpace()
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            BorderThickness = new Thickness(0, 1, 0, 0),
        };
        System.Threading.CancellationTokenSource _cancellationTokenSource;
        readonly List<WeldalioRadioButton> _filterButtons = new List<WeldalioRadioButton>();
        /// <summary>
        /// Status tab: 0 all, 1 enabled, 2 disabled. It indexes the counts array in ChangeCountUI,
        /// matches the radio button Tags, and starts on enabled.
        /// </summary>
        private int _warnStatusFilter = 1;

        public WarnListWidget()
        {
            DockPanel root = new System.Windows.Controls.DockPanel();
            root.AddChild(InitTopPanel(), Dock.Top);
            InitListPanel();
            root.AddChild(_listPanel, Dock.Bottom);

            Content = root;

            // Subscribe and unsubscribe each wrap OnRulesChanged in a new delegate. Removal still
            // works because delegates with the same target and method compare equal. Clearing the
            // text on hide fires TextChanged, which refreshes the counts, but MakeBigListBox
            // returns early while hidden.
            IsVisibleChanged += new DependencyPropertyChangedEventHandler((sender, e) =>
            {
                if (IsVisible)
                {
                    StockWarnModule.Warn.RulesChanged += new System.EventHandler<WarnRulesChangedEventArgs>(OnRulesChanged);
                    RefreshWarnList();
                }
                else
                {
                    StockWarnModule.Warn.RulesChanged -= new System.EventHandler<WarnRulesChangedEventArgs>(OnRulesChanged);
                    _searchBox.Text = "";
                }
            });
        }

        void OnRulesChanged(object sender, WarnRulesChangedEventArgs e)
        {
            // Keeps the current search text, sort and status tab when the rules change.
            FilterWarnListData(_searchBox.Text.Trim());
        }

        DockPanel InitTopPanel()
        {
            DockPanel dockPanel = new DockPanel()
            {
                LastChildFill = false,
                Margin = new Thickness(10, 10, 0, 0),
            };

            // 清空按钮
            _clearAllButton = new StockWarnButton()
            {
                Content = Languages.GetCurrentLanguageText("一键清空"),
            };
            // Asks for confirmation first, then clears using the current status tab mapped by
            // ToFilter.
            _clearAllButton.MouseLeftButtonDown += async (sender, e) =>
            {
                if (WarnConstants.ShowWarnPopWindowWithResult(Languages.GetCurrentLanguageText("是否清空当前列表所有预警？")))
                {
                    await StockWarnModule.Warn.ClearRulesAsync(ToFilter(_warnStatusFilter));
                }
            };

            // 搜索框
            _searchBox = new WeldalioSearchTextBox()
            {
                Width = 150,
                PreviewText = Languages.GetCurrentLanguageText("代码/名称/条件"),
            };
            // textChanged: true makes FilterWarnListData run its matching pass for every edit,
            // including one that leaves the box empty.
            _searchBox.TextChanged += (sender, e) =>
            {
                FilterWarnListData(_searchBox.Text.Trim(), textChanged: true);
            };
            dockPanel.AddChild(_searchBox, Dock.Left);
            dockPanel.AddChild(_clearAllButton, Dock.Right);

            return dockPanel;
        }

        void InitListPanel()
        {
            _listPanel = new System.Windows.Controls.DockPanel();
            _listPanel.AddChild(this.MakeListTopPanel(), Dock.Top);

            _listPanel.AddChild(_scrollViewer, Dock.Bottom);
            _scrollViewer.SetBorderBrushKey("Brush.L2");
        }

        DockPanel MakeListTopPanel()
        {
            DockPanel p = new System.Windows.Controls.DockPanel()
            {
                LastChildFill = false,
                Margin = new System.Windows.Thickness(2, 7, 16, 2),
            };

            // The handler is attached before SelectedIndex is set, but ComboBoxSelectionChanged
            // returns while the widget is not visible, so construction does not filter.
            _comboBox = new WeldalioTextComboBox();
            _comboBox.SelectionChanged += ComboBoxSelectionChanged;
            StockWarnComboBoxPanel comboBoxPanel = new StockWarnComboBoxPanel(
                new List<string> { "StockWarn.OrderByDefault", "StockWarn.OrderByName", "StockWarn.OrderByCode" },
                _comboBox
            );
            _comboBox.SelectedIndex = _sortIndex;

            // Tags 0, 1 and 2 match _warnStatusFilter values. Buttons are added to _filterButtons
            // in this order, so RefreshWarnList can index them as all = 0 and enabled = 1.
            p.AddChild(this.MakeFilterButton("全部", 0), Dock.Left);
            p.AddChild(new StockWarnSplitLine(), Dock.Left);
            p.AddChild(this.MakeFilterButton("启用", 1), Dock.Left);
            p.AddChild(new StockWarnSplitLine(), Dock.Left);
            p.AddChild(this.MakeFilterButton("停用", 2), Dock.Left);
            p.AddChild(comboBoxPanel, Dock.Right);

            return p;
        }

        WeldalioRadioButton MakeFilterButton(string content, int tag)
        {
            // A shared GroupName makes the three tabs mutually exclusive; only a Checked event
            // changes the filter.
            WeldalioRadioButton rb = new WeldalioRadioButton()
            {
                GroupName = "NewStockWarnListFilterButton",
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new System.Windows.Thickness(8, 0, 8, 0),
                Margin = new System.Windows.Thickness(0, 4, 0, 4),
                Tag = tag,
            };
            rb.SetFontSizeKey("FontSize.Smaller");
            rb.Checked += FilterButton_Checked;
            rb.Content = Languages.GetCurrentLanguageText(content);
            _filterButtons.Add(rb);
            return rb;
        }

        void FilterButton_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Tags that are not ints or fall outside 0–2 are ignored, so counts[_warnStatusFilter]
            // in ChangeCountUI stays in range.
            if (sender is WeldalioRadioButton button && button.Tag is int warnStatusFilter)
            {
                if (warnStatusFilter >= 0 && warnStatusFilter < 3)
                {
                    _warnStatusFilter = warnStatusFilter;
                    FilterWarnListData(_searchBox.Text.Trim());
                }
            }
        }

        void ComboBoxSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Sort changes made while hidden are not recorded in _sortIndex.
            if (!IsVisible)
            {
                return;
            }
            _sortIndex = _comboBox.SelectedIndex;
            FilterWarnListData(_searchBox.Text.Trim());
        }

        /// <summary>
        /// 过滤预警条目，isNeedRefreshListUI代表是否需要实际刷新UI，批量操作时只刷新数据源统计，不刷新列表UI
        /// </summary>
        void FilterWarnListData(string val, bool textChanged = false, bool isNeedRefreshListUI = true)
        {
            // Two passes. Search narrows the groups, the counts are taken, then the status tab
            // narrows them again. So the tab counts reflect the search but not the current tab.
            // Example: group A's code matches (3 rules, 2 enabled); group B does not match, but 1
            // of its 4 rules has a matching condition and is disabled. allGroups is A plus a
            // one-rule clone of B, and the counts are 4 all, 2 enabled, 2 disabled.
            var groups = GetSortedGroups();
            List<WarnRuleGroup> allGroups;
            if (textChanged || !string.IsNullOrEmpty(val))
            {
                allGroups = new List<WarnRuleGroup>();
                foreach (WarnRuleGroup group in groups)
                {
                    // A match on the security code, the name, or the name's first-letter pinyin
                    // keeps the whole group with all its rules.
                    bool groupMatched = WarnSearch.GroupMatches(val,
                        group.Security.Code.ToString(),
                        group.Name,
                        PingYinHelpers.GetTotalPingYin(group.Name, ConvertMethod.First));
                    if (groupMatched)
                    {
                        allGroups.Add(group);
                    }
                    else
                    {
                        // Otherwise only rules with a condition whose IndexText matches are kept,
                        // in a clone, so the module's group is left unchanged.
                        var matchedRules = group.Rules.Where(r => RuleTextMatches(r, val)).ToList();
                        if (matchedRules.Count > 0)
                        {
                            allGroups.Add(CloneGroup(group, matchedRules));
                        }
                    }
                }
            }
            else
            {
                allGroups = groups;
            }
            var allRules = allGroups.SelectMany(i => i.Rules).ToList();
            int allCount = allRules.Count;
            int enableCount = allRules.Count(r => r.Enabled);
            int disableCount = allRules.Count(r => !r.Enabled);
            ChangeCountUI(allCount, enableCount, disableCount);
            // With isNeedRefreshListUI false, only the tab counts and the clear button are
            // updated.
            if (!isNeedRefreshListUI)
            {
                return;
            }
            // 实际过滤条目
            var showList = new List<WarnRuleGroup>();
            foreach (WarnRuleGroup group in allGroups)
            {
                // Groups left with no rules for the current status are dropped from the list
                // entirely.
                var filteredRules = group.Rules.Where(FilterCondition).ToList();
                if (filteredRules.Count > 0)
                {
                    showList.Add(CloneGroup(group, filteredRules));
                }
            }
            // 生成表格UI
            MakeBigListBox(val, showList);
        }

        /// <summary>
        /// A rule matches if any one of its conditions' IndexText matches.
        /// </summary>
        static bool RuleTextMatches(WarnRule rule, string val) =>
            rule.Conditions.Any(c => WarnSearch.TextMatches(val, c.IndexText));

        /// <summary>
        /// Tab 0 keeps every rule, tab 1 keeps Enabled rules, and tab 2 keeps disabled ones.
        /// </summary>
        bool FilterCondition(WarnRule rule)
        {
            if (_warnStatusFilter == 0)
            {
                return true;
            }
            return rule.Enabled == (_warnStatusFilter == 1);
        }

        List<WarnRuleGroup> GetSortedGroups()
        {
            // A null Rules collection is treated as empty. OrderBy is stable, so groups with equal
            // keys keep module order. Every branch returns a new list.
            var source = StockWarnModule.Warn.Rules ?? new List<WarnRuleGroup>();
            switch (_sortIndex)
            {
                case 1:
                    return source.OrderBy(g => g.Name).ToList();
                case 2:
                    return source.OrderBy(g => g.Security.Code.ToString()).ToList();
                default:
                    return source.ToList();
            }
        }

        /// <summary>
        /// The new group shares Security and Name with the original but holds only the given subset
        /// of rules.
        /// </summary>
        static WarnRuleGroup CloneGroup(WarnRuleGroup g, IReadOnlyList<WarnRule> rules) =>
            new WarnRuleGroup { Security = g.Security, Name = g.Name, Rules = rules };

        void ChangeCountUI(int allCount, int enableCount, int disableCount)
        {
            // The clear button is hidden when the current tab has nothing to clear. Example: on
            // the disabled tab with counts {5, 5, 0}, counts[2] is 0, so it collapses.
            int[] counts = new int[] { allCount, enableCount, disableCount };
            _clearAllButton.Visibility = (counts[_warnStatusFilter] == 0) ? Visibility.Collapsed : Visibility.Visible;
            foreach (var btn in _filterButtons)
            {
                if (btn.Tag is int filterType)
                {
                    switch (filterType)
                    {
                        case 0:
                            // Each tab's label is rebuilt as its localized name plus the count in
                            // full-width parentheses.
                            btn.Content = $"{Languages.GetCurrentLanguageText("全部")}（{counts[0]}）";
                            break;
                        case 1:
                            btn.Content = $"{Languages.GetCurrentLanguageText("启用")}（{counts[1]}）";
                            break;
                        case 2:
                            btn.Content = $"{Languages.GetCurrentLanguageText("停用")}（{counts[2]}）";
                            break;
                        // A tab whose Tag is outside 0–2, or is not an int, shows "--".
                        default:
                            btn.Content = "--";
                            break;
                    }
                }
                else
                {
                    btn.Content = "--";
                }
            }
        }

        /// <summary>
        /// 每次显示窗口时，先提取缓存数据并表格化显示
        /// </summary>
        void RefreshWarnList(bool defaultAble = true)
        {
            FilterWarnListData(_searchBox.Text.Trim());
            if (defaultAble)
            {
                // Filters first with the tab that was already active. It then checks the enabled
                // tab if any rule anywhere is enabled, and the all tab otherwise. The check
                // triggers FilterButton_Checked, which filters again, but only if that button was
                // not already checked.
                bool anyEnabled = StockWarnModule.Warn.Rules.Any(g => g.Rules.Any(r => r.Enabled));
                _filterButtons[anyEnabled ? 1 : 0].IsChecked = true;
            }
        }

        void MakeBigListBox(string val, List<WarnRuleGroup> dataList)
        {
            // While hidden, no rows are built; the next visibility change rebuilds the list
            // through RefreshWarnList.
            if (!IsVisible)
            {
                return;
            }
            _itemsPanelListBoxList.Clear();
            // Cancelling the previous token makes callbacks still queued from an earlier build
            // return without adding rows. The new StackPanel then replaces the old content.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();
            // Each callback captures this build's token source, not the field, so it checks its
            // own build even after a newer one replaces the field.
            var cancellationTokenSource = _cancellationTokenSource;

            System.Windows.Controls.StackPanel backGroundCtrl = new System.Windows.Controls.StackPanel()
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0, -1, 0, 0)
            };
            _scrollViewer.Content = backGroundCtrl;

            int index = 0;
            foreach (var groupData in dataList)
            {
                //Render strategy
                DispatcherPriority priority = DispatcherPriority.Background;
                // index counts rules, not groups. With groups of 3, 2 and 4 rules, index is 0, 3
                // and 5 before each, so the first two groups render at Send priority and the third
                // at Background. While searching, all groups render at Background.
                if (index < 5 && string.IsNullOrEmpty(val))
                {
                    priority = DispatcherPriority.Send;
                }

                // Each group is added in its own dispatcher callback, so a long list fills in
                // gradually instead of blocking the UI thread.
                Dispatcher.BeginInvoke(priority, new System.Action(() =>
                {
                    if (!IsVisible || (cancellationTokenSource?.IsCancellationRequested ?? true))
                    {
                        return;
                    }
                    StockWarnSecurityListItem item = new StockWarnSecurityListItem(groupData);

                    // The check repeats after building the block, so a block built after hiding or
                    // cancellation is not added.
                    if (!IsVisible || (cancellationTokenSource?.IsCancellationRequested ?? true))
                    {
                        return;
                    }

                    backGroundCtrl.Children.Add(item);
                    // Registering the row ListBox lets ListboxSelectedChanged clear selection in
                    // the other blocks.
                    _itemsPanelListBoxList.Add(item.ItemsPanelListBox);
                    item.ItemsPanelListBox.SelectionChanged += ListboxSelectedChanged;
                    // The header is refreshed with an empty field dictionary right after it is
                    // added.
                    item.HeaderTag.UpdateData(new Dictionary<Field, object>());
                }));
                index += groupData.Rules.Count;
            }

            // Runs straight away, before the queued callbacks add rows, so the viewer starts at
            // the top of the new content.
            _scrollViewer.ScrollToTop();
        }

        void ListboxSelectedChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            // Setting the other lists to -1 raises their SelectionChanged too, but those calls
            // stop at the -1 check, so there is no recursion.
            if (sender is ListBox listBox && listBox.SelectedIndex != -1)
            {
                foreach (var list in _itemsPanelListBoxList)
                {
                    if (list != listBox)
                    {
                        list.SelectedIndex = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Maps the status tab to the module's filter: 2 to Disabled, 1 to Enabled, and anything
        /// else, including 0, to All.
        /// </summary>
        static WarnRuleFilter ToFilter(int statusFilter) => statusFilter switch
        {
            2 => WarnRuleFilter.Disabled,
            1 => WarnRuleFilter.Enabled,
            _ => WarnRuleFilter.All,
        };

        /// <summary>
        /// Disposes only the current build's token source; the RulesChanged handler is removed only
        /// when the widget becomes hidden.
        /// </summary>
        public void Dispose()
        {
            _cancellationTokenSource?.Dispose();
        }
    }
}
