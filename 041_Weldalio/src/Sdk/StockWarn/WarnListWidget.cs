/*
 * Shows the securities that have warnings set, with a search box, three status radio buttons, a
 * sort combo box and a clear-all button. Its list is the WarnController singleton's
 * WarnSecurityList, so sorting here reorders the shared data. On becoming visible it subscribes to
 * controller events and restarts the feed. The feed runs from ReStartDataFeed to StartDataFeed to
 * RefreshWarnList, then SortWarnList, then FilterWarnListData. The filter step first matches the
 * search text, then updates the button counts, then applies the status filter and hands the result
 * to MakeBiglistBox. MakeBiglistBox builds one item control per security through cancellable
 * dispatcher callbacks.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static Weldalio.UI.Theme;
using System.Windows.Threading;

namespace Weldalio.Sdk.StockWarn;

internal class WarnListWidget : UserControl
{
    private DockPanel listPanel;

    private ComboBox comboBox;

    // 用于切换首次进入 default 显示的刷新
    private bool isneedRestartDataFeed;

    private WeldalioSearchTextBox searchBox;

    #region Service parameter: list main data

    /// <summary>
    /// Reads and writes go straight to the controller, so SortWarnList's reassignment replaces the
    /// shared list for every other user of it.
    /// </summary>
    private List<WarnSecurityListData> MainData
    {
        get => WarnController.Instance.WarnSecurityList;
        set => WarnController.Instance.WarnSecurityList = value;
    }

    #endregion

    #region Ui parameter

    private readonly List<ListBox> itemsPanelListBoxList = new List<ListBox>();

    /// <summary>
    /// Owned by MakeBiglistBox; each rebuild cancels the previous source so item callbacks still
    /// queued from an older build add nothing.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSource;

    private readonly ScrollViewerNonSpace scrollViewer = new ScrollViewerNonSpace
    {
        HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled
        , VerticalScrollBarVisibility = ScrollBarVisibility.Auto
        , BorderThickness = new Thickness(0, 1, 0, 0)
    };
    
    /// <summary>
    /// Filled in tag order 0, 1, 2 by MakeListTopPanel, so a button's index in this list equals its
    /// tag; RefreshWarnList relies on that.
    /// </summary>
    private readonly List<WeldalioRadioButton> _filterButtons = new List<WeldalioRadioButton>();

    /// <summary>
    /// 0 全部，1 默认，2 指定股
    /// </summary>
    private int warnStatusFilter = 1;

    private Label clearAllButton;

    #endregion

    #region Construct

    public WarnListWidget()
    {
        var mainDockPanel = new DockPanel();
        mainDockPanel.AddChild(InitTopPanel(), Dock.Top);

        InitListPanel();
        mainDockPanel.AddChild(listPanel, Dock.Bottom);

        Content = mainDockPanel;

        // Events are attached only while visible so the singleton controller does not drive a
        // hidden widget. On hide, clearing the search text still fires TextChanged and recomputes
        // counts, but MakeBiglistBox returns early because IsVisible is already false.
        IsVisibleChanged += async (sender, e) =>
        {
            if (IsVisible)
            {
                WarnController.Instance.UIReStartDataFeed += WarnController_UIReStartDataFeed;
                WarnController.Instance.RemoveWarnSecurityItemUIEvent += RemoveWarnSecurityItemUI;
                WarnController.Instance.ReFreshAllTypeWarnListCount += ReFreshAllTypeWarnListCount;
                await WarnController.Instance.ReStartDataFeed();
            }
            else
            {
                WarnController.Instance.UIReStartDataFeed -= WarnController_UIReStartDataFeed;
                WarnController.Instance.RemoveWarnSecurityItemUIEvent -= RemoveWarnSecurityItemUI;
                WarnController.Instance.ReFreshAllTypeWarnListCount -= ReFreshAllTypeWarnListCount;
                // 切换到别的页面的时候 清空过滤条件
                searchBox.Text = "";
            }
        };
    }

    /// <summary>
    /// The counts argument is ignored; counts are recomputed from the current search text, and
    /// isNeedRefreshListUI false keeps the list controls as they are.
    /// </summary>
    private void ReFreshAllTypeWarnListCount(List<int> counts)
    {
        // 过滤数据 非UI触发 如果UI为app选股预警，那么下，这次刷新必须要把数据过滤出来
        var mainText = searchBox.Text.Trim(); // 转换全局搜索
        FilterWarnListData(mainText, false, false);
    }

    /// <summary>
    /// Expects counts in the order all, enabled, disabled, which matches the 0/1/2 values of
    /// warnStatusFilter used as the index.
    /// </summary>
    private void ChangeCountUI(List<int> counts)
    {
        // The clear button is hidden when the selected status has no entries, e.g. the filter is 2
        // and no entry is disabled.
        clearAllButton.Visibility = counts[warnStatusFilter] == 0 ? Visibility.Collapsed : Visibility.Visible;
        _filterButtons.ForEach(button =>
        {
            var tag = button.Tag;
            if (tag is int number)
                switch (number)
                {
                    case 0:
                        button.Content = $"{Weldalio.UI.Theme.Languages.GetCurrentLanguageText("全部")}（{counts[0]}）";
                        // This return leaves only the lambda, so the "--" assignment below runs
                        // just for a button whose tag is not an int from 0 to 2.
                        return;
                    case 1:
                        button.Content = $"{Weldalio.UI.Theme.Languages.GetCurrentLanguageText("启用")}（{counts[1]}）";
                        return;
                    case 2:
                        button.Content = $"{Weldalio.UI.Theme.Languages.GetCurrentLanguageText("停用")}（{counts[2]}）";
                        return;
                }
            button.Content = "--";
        });
    }

    /// <summary>
    /// Called by the controller after it drops an item; the Contains check makes a second removal
    /// of the same control, or removal during a rebuild, a no-op.
    /// </summary>
    private void RemoveWarnSecurityItemUI(StockWarnSecurityListItem warnSecurityListItem)
    {
        if (scrollViewer.Content is StackPanel stackPanel && stackPanel.Children.Contains(warnSecurityListItem))
        {
            stackPanel.Children.Remove(warnSecurityListItem);
        }
    }

    private async void WarnController_UIReStartDataFeed()
    {
        await ReStartDataFeed();
    }

    #endregion

    #region UI

    private DockPanel InitTopPanel()
    {
        var topPanel = new DockPanel { LastChildFill = false };
        topPanel.Margin = new Thickness(10, 10, 0, 0);
        clearAllButton = new StockWarnButton
        {
            Content = "一键清空",
        };
        clearAllButton.MouseLeftButtonDown += async (sender, e) =>
        {
            // The list is cleared only if the user confirms the prompt.
            if (WarnConstants.ShowWarnPopWindowWithResult("是否清空当前列表所有预警？"))
            {
                // Passes the current status filter, so the clear is scoped to the selected tab.
                await WarnController.Instance.ClearAllStockWarn(warnStatusFilter);
                await WarnController.Instance.ReStartDataFeed();
                // All is also true when CloudWarnResultDataList is empty, so the notification is
                // raised then as well.
                if (WarnController.Instance.CloudWarnResultDataList.All(i => i.IsRead))
                {
                    WarnController.Instance.WarnTriggered(new AlertEventArgs(Security.BadSecurity, ImageType.StockWarn));
                }
            }
        };

        searchBox = new WeldalioSearchTextBox { Width = 150 ,PreviewText = "代码/名称/条件" };
        // Runs on every edit, including programmatic clears. With textChanged true, even empty
        // text takes the matching branch, where Contains("") keeps every security.
        searchBox.TextChanged += (sender, e) =>
        {
            var mainText = searchBox.Text.Trim(); // 转换全局搜索
            FilterWarnListData(mainText, true);
        };
        
        topPanel.AddChild(searchBox, Dock.Left);
        topPanel.AddChild(clearAllButton, Dock.Right);

        return topPanel;
    }

    /// <summary>
    /// Computes the name initials on first use and caches them on the data object, so later
    /// searches reuse them. If the helper yields null, the security simply does not match by
    /// initials.
    /// </summary>
    private bool NameFirstSpellContains(WarnSecurityListData data, string val)
    {
        if (data.NameFirstSpellList == null)
        {
            data.NameFirstSpellList = PingYinHelpers.GetTotalPingYin(data.Name, ConvertMethod.First);
        }
        if (data.NameFirstSpellList == null)
        {
            return false;
        }

        return data.NameFirstSpellList.Any(spell => spell.Contains(val));
    }

    /// <summary>
    /// 每次刷新的时候也做一次过滤
    /// </summary>
    /// <param name="val"></param>
    /// <param name="textChanged"></param>
    private void FilterWarnListData(string val, bool textChanged = false, bool isNeedRefreshListUI = true)
    {
        List<WarnSecurityListData> mainFilterDataTemp;
        // The shared list is used directly only for a non-typing refresh with empty text; any
        // other case builds a new list.
        if ((textChanged == false) && string.IsNullOrEmpty(val))
        {
            mainFilterDataTemp = MainData;
        }
        else
        {
            //第一个过滤
            bool isEnch = WarnController.StringIsAllEnch(val);
            // Initials are checked only when StringIsAllEnch accepts the text, so other input
            // matches by code, name or condition text alone.
            mainFilterDataTemp = MainData?.Aggregate(new List<WarnSecurityListData>(),
                (des, next) =>
            {
                // A code, name or initials match keeps the whole security with all its entries.
                // For example, "60" matches code 600000 and keeps every warning under it.
                if (next.Security.Code.ToString().Contains(val)
                    || next.Name.Contains(val)
                    || (isEnch && NameFirstSpellContains(next, val)))
                {
                    des.Add(next);
                    return des;
                }

                // If the security itself does not match, a copy is kept holding only the entries
                // whose IndexText contains the text; if no entry matches, the security is dropped.
                var temp = next.StockWarnSingleDataList?.Where(t =>
                    t.IndexText.Contains(val)
                    )
                    .Select(t => t).ToList();
                if (temp?.Count <= 0)
                {
                    return des;
                }
                des.Add(new WarnSecurityListData() { Security = next.Security, Name = next.Name, DataDto = next.DataDto, StockWarnSingleDataList = temp });
                return des;
            });
        }
        //第二轮
        //防止count计算错误 他依赖于上面的过滤结果
        var allList = mainFilterDataTemp.SelectMany(i => i.StockWarnSingleDataList);
        // Counts come from the search result before the status filter, so each button shows how
        // many entries it would display for the current search.
        var allCount = allList.Count();
        var enabledCount = allList.Count(i => i.WarnStatus);
        var disabledCount = allList.Count(i => !i.WarnStatus);
        this.ChangeCountUI(new List<int>() { allCount, enabledCount, disabledCount });
        // 通知外部不需要刷新列表 不需要进行第二轮更改
        if (isNeedRefreshListUI is false)
        {
            return;
        }
        var mainFilterData = new List<WarnSecurityListData>();
        mainFilterData = mainFilterDataTemp?.Aggregate(mainFilterData,
            (des,
                next) =>
            {
                // Status filtering builds new WarnSecurityListData copies holding only the passing
                // entries, so the shared list is never trimmed.
                var temp = next.StockWarnSingleDataList?.Where(t => FilterCondition(t)).Select(t => t).ToList();
                if (temp?.Count <= 0)
                {
                    return des;
                }
                des.Add(new WarnSecurityListData() { Security = next.Security, Name = next.Name, DataDto = next.DataDto, StockWarnSingleDataList = temp });
                return des;
            });
        MakeBiglistBox(val, mainFilterData);
    }

    private bool FilterCondition(StockWarnListData stockWarnListData)
    {
        // A filter of 0 accepts every entry, 1 accepts entries with WarnStatus true, and 2 accepts
        // entries with WarnStatus false.
        return warnStatusFilter == 0 || stockWarnListData.WarnStatus == (warnStatusFilter == 1);
    }

    private void InitListPanel()
    {
        listPanel = new DockPanel();
        listPanel.AddChild(MakeListTopPanel(), Dock.Top);
        listPanel.AddChild(scrollViewer, Dock.Bottom);
        scrollViewer.SetBorderBrushKey(BrushKeys.L2);
    }

    private DockPanel MakeListTopPanel()
    {
        var topDockPanel = new DockPanel() { LastChildFill = false };
        topDockPanel.Margin = new Thickness(2, 7, 16, 2);
        comboBox = new WeldalioTextComboBox();
        comboBox.SelectionChanged += ComboBoxSelectionChanged;
        var comboBoxPanel = new StockWarnComboBoxPanel(
            new List<string> { "StockWarn.OrderByDefault", "StockWarn.OrderByName", "StockWarn.OrderByCode" },
            comboBox, "");
        // Setting the index here fires SelectionChanged during construction, but the handler
        // returns early because the control is not yet visible.
        comboBox.SelectedIndex = WarnController.Instance.WarnListSortIndex;
        topDockPanel.AddChild(MakeFilterButton("全部", 0), Dock.Left);
        topDockPanel.AddChild(new StockWarnSplitLine(), Dock.Left);
        topDockPanel.AddChild(MakeFilterButton("启用", 1), Dock.Left);
        topDockPanel.AddChild(new StockWarnSplitLine(), Dock.Left);
        topDockPanel.AddChild(MakeFilterButton("停用", 2), Dock.Left);
        topDockPanel.AddChild(comboBoxPanel, Dock.Right);
        return topDockPanel;
    }

    private WeldalioRadioButton MakeFilterButton(string content, int tag)
    {
        var button = new WeldalioRadioButton
        {
            GroupName = "NewStockWarnListFilterButton",
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            Padding = new Thickness(8,0,8,0),
            Margin = new Thickness(0,4,0,4),
            Tag = tag
        };
        button.SetFontSizeKey(FontKeys.Smaller);
        button.Checked += Button_Checked;
        button.Content = content;
        _filterButtons.Add(button);
        return button;
    }

    private void Button_Checked(object sender, RoutedEventArgs e)
    {
        // For a boxed int, GetHashCode returns the value itself, so this checks that the tag is 0,
        // 1 or 2.
        if (sender is WeldalioRadioButton button
            && button.Tag.GetHashCode() >= 0
            && button.Tag.GetHashCode() < 3)
        {
            warnStatusFilter = button.Tag.GetHashCode();
            var mainText = searchBox.Text.Trim(); //      转换全局搜索
            // Called with the default textChanged false, so empty search text reuses MainData
            // unfiltered before the status pass.
            FilterWarnListData(mainText);
        }
    }

    private async void ComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (!IsVisible) return;
        WarnController.Instance.WarnListSortIndex = comboBox.SelectedIndex;
        // Passes false so the user's chosen status button is not reset to the controller's
        // default.
        await RefreshWarnList(false);
    }

    private void MakeBiglistBox(string val, List<WarnSecurityListData> dataList = null)
    {
        if (!IsVisible) return;
        itemsPanelListBoxList.Clear();
        _cancellationTokenSource?.Cancel();
        _cancellationTokenSource = new CancellationTokenSource();
        var tokenSource = _cancellationTokenSource;
        // With no list given, a snapshot of the shared list is rendered, so later reassignment of
        // MainData does not affect this build.
        dataList ??= MainData.ToList();
        var mainStackPanel = new StackPanel
        {
            Orientation = Orientation.Vertical,
            Margin = new Thickness(0, -1, 0, 0), 
        };
        scrollViewer.Content = mainStackPanel;
        var counter = 0;
        foreach (var itemData in dataList)
        {
            var dispatcherPriority = DispatcherPriority.Background;
            // The counter sums entry counts, not securities. For example, with items of 3, 2 and 4
            // entries, the first two get Send priority at counters 0 and 3, and the third gets
            // Background at counter 5. During a search every item is queued at Background.
            if (counter < 5 && string.IsNullOrEmpty(val))
            {
                dispatcherPriority = DispatcherPriority.Send;
            }
            Dispatcher.BeginInvoke(dispatcherPriority, () =>
            {
                // Visibility and cancellation are rechecked after the control is built because
                // another rebuild or a hide can happen in between.
                if (!this.IsVisible) return;
                if (tokenSource?.IsCancellationRequested == true) return;
                var itemControl = new StockWarnSecurityListItem(itemData);
                if (!this.IsVisible) return;
                if (tokenSource?.IsCancellationRequested == true) return;
                mainStackPanel.Children.Add(itemControl);
                // Registering each inner list box lets ListboxSelectedChanged keep a single
                // selection across all securities.
                itemsPanelListBoxList.Add(itemControl.itemsPanelListBox);
                itemControl.itemsPanelListBox.SelectionChanged += ListboxSelectedChanged;
                itemControl.StockWarnSecurityListItemHeaderLab.UpdateData(new Dictionary<Field, object>()); // 只显示名称
            });
            counter += itemData.StockWarnSingleDataList.Count;
        }

        scrollViewer.ScrollToTop();
    }

    private void ListboxSelectedChanged(object sender, RoutedEventArgs e)
    {
        // Clearing the other lists sets their index to -1, which raises their SelectionChanged
        // again but fails this check, so the handler does not loop.
        if ((sender as ListBox).SelectedIndex != -1) //清空其他子表的selectItem
        {
            foreach (var lisbox in itemsPanelListBoxList)
            {
                if (!lisbox.Equals((sender as ListBox)))
                    lisbox.SelectedIndex = -1;
            }
        }
    }

    private async Task StartDataFeed()
    {
        // 避免后天没有展示时候更新
        if (!IsVisible) return;
        // Passes true so the filter button the controller reports as the default gets checked
        // after the refresh.
        await RefreshWarnList(true);
    }

    // 刷新主页面的数据
    private async Task RefreshWarnList(bool defaultAble = true)
    {
        await SortWarnList();
        var mainText = searchBox.Text.Trim(); // 转换全局搜索
        FilterWarnListData(mainText);
        if (defaultAble)
        {
            var index = WarnController.Instance.GetWarnListShowType();
            // Checking a radio button that was not already checked raises Button_Checked, which
            // filters and rebuilds the list a second time under the new status.
            _filterButtons[index].IsChecked = true;
        }
    }

    //刷新数据源
    private async Task SortWarnList()
    {
        var index = comboBox.SelectedIndex;
        // Index 0 restores the controller's own order, but only after a name or code sort has
        // reordered the shared list. DataRefresh runs once per such switch, and the flag is
        // cleared first.
        if (index == 0)
        {
            if (isneedRestartDataFeed)
            {
                isneedRestartDataFeed = false;
                await WarnController.Instance.DataRefresh();
            }
        }

        if (index == 1)
        {
            // OrderBy is stable, so securities with equal names keep their previous relative
            // order.
            MainData = MainData.OrderBy(i => i.Name).ToList();
            isneedRestartDataFeed = true;
        }
            
        if (index == 2)
        {
            // Codes are compared as strings, so the order is by text rather than by numeric value.
            MainData = MainData.OrderBy(i => i.Security.Code.ToString()).ToList();
            isneedRestartDataFeed = true;
        }
    }

    /// <summary>
    /// 各种列表页面需要ReStart DataFeed
    /// </summary>
    /// <returns></returns>
    private async Task ReStartDataFeed()
    {
        //resetUI
        searchBox.Text = "";
        // If the box held text, the clear above has already run one filter pass through
        // TextChanged; this call then sorts and filters again.
        await StartDataFeed();
    }

    #endregion
}
