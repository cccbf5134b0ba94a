/*
 * Shows stock warnings grouped by security in a scrolling list, with a search box, three status
 * filter buttons (all, enabled, disabled), a sort combo box and a one-click clear button. The data
 * lives in NewStockWarnListDataInit.Instance, whose list this control reads through MainData and
 * reorders in place when sorting. While visible, the control handles that singleton's events; a
 * restart clears the search, reapplies the sort and checks the enabled filter. Every search,
 * filter or sort change goes through ListDataFilter, which recounts warnings for the button labels
 * and, when asked, rebuilds the rows through MakeBiglistBox, which queues row creation on the
 * dispatcher.
 */
using CefSharp.DevTools.Fetch;
using Weldalio.Api;
using Weldalio.Api.Message;
using Weldalio.Api.Service;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk
{
    public class NewStockWarnListWidget : UserControl
    {
        private DockPanel listPanel;
        private TextBlock listTopLeftLabel;
        private ComboBox comboBox;
        /// <summary>
        /// List boxes of the rows rendered so far, used to keep one selected row across all
        /// securities; emptied on every rebuild.
        /// </summary>
        private readonly List<ListBox> itemsPanelListBoxList = new List<ListBox>();
        /// <summary>
        /// Set after MainData is sorted by name or code, so DataOrder knows that returning to the
        /// default order needs a reload through DataInit.
        /// </summary>
        private bool isneedRestartDataFeed;
        private StockWarnSearchTextBox searchBox;
        /// <summary>
        /// Belongs to the latest MakeBiglistBox run; it is cancelled and replaced on each rebuild
        /// so row actions still queued from an earlier run return early.
        /// </summary>
        private CancellationTokenSource CancellationTokenSource;
        private Label clearAllButton;

        private readonly ScrollViewerNonSpace scrollViewer = new(){
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            BorderThickness = new Thickness(0, 1, 0, 0),
        };
        /// <summary>
        /// Reads and writes the singleton's list, so the sorts in DataOrder change the order for
        /// every user of NewStockWarnListDataInit.Instance.
        /// </summary>
        private List<StockWarnSecurityListData> MainData
        {
            set => NewStockWarnListDataInit.Instance.mainData = value;
            get => NewStockWarnListDataInit.Instance.mainData;
        }
        private List<StockWarnListData> CloudWarnAddDataList => NewStockWarnListDataInit.Instance.CloudWarnAddDataList;
        private readonly List<WeldalioRadioButton> FilterButtons = new List<WeldalioRadioButton>();
        /// <summary>
        /// Used both as the index into the counts list and as the tag of the checked filter button;
        /// starts at 1 to match the enabled button that ListUIRefresh checks.
        /// </summary>
        private int warnStatusFilter = 1;//0：全部 1：激活 2..未激活
        public NewStockWarnListWidget()
        {
            BorderThickness = new Thickness(1, 0, 0, 0);
            this.SetBorderBrushKey(BrushKeys.L2);

            // The top panel is built first, so searchBox exists before any filter button can raise
            // Button_Checked, which reads it.
            DockPanel container = new DockPanel();
            container.AddChild(InitTopPanel(), Dock.Top);
            InitListPanel();
            container.AddChild(listPanel, Dock.Bottom);
            Content = container;

            // The singleton's events are attached only while the control is visible and detached
            // on hide, and each show asks the singleton to restart its feed.
            IsVisibleChanged += (sender, e) =>
            {
                if (this.IsVisible)
                {
                    NewStockWarnListDataInit.Instance.UIReStartDataFeed += NewStockWarnListDataInit_UIReStartDataFeed;
                    NewStockWarnListDataInit.Instance.RemoveWarnSecurityItemUIEvent += RemoveWarnSecurityItemUI;
                    NewStockWarnListDataInit.Instance.ReFreshAllTypeWarnListCount += ReFreshAllTypeWarnListCount;
                    NewStockWarnListDataInit.Instance.ReStartDataFeed();

                }
                else
                {
                    NewStockWarnListDataInit.Instance.UIReStartDataFeed -= NewStockWarnListDataInit_UIReStartDataFeed;
                    NewStockWarnListDataInit.Instance.RemoveWarnSecurityItemUIEvent -= RemoveWarnSecurityItemUI;
                    NewStockWarnListDataInit.Instance.ReFreshAllTypeWarnListCount -= ReFreshAllTypeWarnListCount;

                    // On hide the search text is cleared, so the next show starts unfiltered, and
                    // Warn's two ToJson update methods are called.
                    StopDataFeed();
                    Warn.UpdateWarnDataListToJson();
                    Warn.UpdateResultDataListToJson();
                }
            };
        }

        private void ReFreshAllTypeWarnListCount(List<int> counts)
        {
             // The counts are recomputed by ListDataFilter from the shared data and the current
             // search text, with isNeedRefreshListUI false, so the rows are left as they are.
             var searchStr = searchBox.InputBox.Text.Trim();

            ListDataFilter(searchStr, false, false);
        }

        /// <summary>
        /// counts holds total, enabled and disabled in that order, matching button tags 0, 1 and 2.
        /// The clear button shows only when the active filter has something to clear: counts
        /// {3,2,1} with filter 2 show it, {3,3,0} with filter 2 hide it.
        /// </summary>
        private void ChangeCountUI(List<int> counts)
        {
            if (counts[warnStatusFilter] == 0)
            {
                clearAllButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                clearAllButton.Visibility = Visibility.Visible;
            }
            // Each label is the localized status name plus its count in full-width parentheses; a
            // tag that is not an int from 0 to 2 gives "--".
            FilterButtons.ForEach(button =>
            {
                var buttonTag = button.Tag;
                if (buttonTag is int buttonTagInt)
                {
                    switch (buttonTagInt)
                    {
                        case 0: //全部
                            button.Content = $"{Languages.GetCurrentLanguageText("全部")}（{counts[0]}）";
                            break;
                        case 1: //激活
                           button.Content = $"{Languages.GetCurrentLanguageText("启用")}（{counts[1]}）";
                            break;
                        case 2: //停用
                            button.Content = $"{Languages.GetCurrentLanguageText("停用")}（{counts[2]}）";
                            break;
                        default:
                            button.Content = "--";
                            break;
                    };
                    
                }
                else
                {
                    button.Content = "--";
                }
            });


        }

        private void RemoveWarnSecurityItemUI(StockWarnSecurityListItem warnSecurityListItem)
        {
            // Only the panel currently shown is searched, so an item from an earlier render that
            // has already been replaced is ignored.
            var stockWarnSecurityListItemsPanel = scrollViewer.Content as StackPanel;
           
            if (stockWarnSecurityListItemsPanel != null && stockWarnSecurityListItemsPanel.Children.Contains(warnSecurityListItem))
            {
                stockWarnSecurityListItemsPanel.Children.Remove(warnSecurityListItem);
            }
        }
        /// <summary>
        /// An async void adapter that lets the singleton's parameterless event start the
        /// Task-returning restart.
        /// </summary>
        private async void NewStockWarnListDataInit_UIReStartDataFeed()
        {
            await ReStartDataFeed();
        }
        private DockPanel InitTopPanel()
        {
            DockPanel topPanel = new DockPanel
            {
                LastChildFill = false,
                Margin = new Thickness(10, 10, 0, 0)
            };

            clearAllButton = StockOther.MakeStockWarnButton();
            clearAllButton.set_ui_text("StockWarn.OneClickClear");
            // After the user confirms, the current status filter is passed to ClearAllStockWarn,
            // and then the singleton's feed is restarted.
            clearAllButton.MouseLeftButtonDown += async (sender, e)  =>
            {
                var confirmYesNo= StockOther.ShowWarnPopWindowWithResult("是否清空当前列表所有预警？");
                if(confirmYesNo)
                {
                    await NewStockWarnListDataInit.Instance.ClearAllStockWarn(warnStatusFilter);
                    NewStockWarnListDataInit.Instance.ReStartDataFeed();
                }
            };


            searchBox = new StockWarnSearchTextBox
            {
                Width = 150,
                PopTip = "代码/名称/条件",
                Height = 24
            };

            // Every edit refilters with textChanged true, so even an empty search goes through the
            // matching path and the rows are rebuilt.
            searchBox.InputBox.TextChanged += (sender, e) =>
            {
                var val = searchBox.InputBox.Text.Trim();
                ListDataFilter(val, true, true);
            };
            topPanel.AddChild(searchBox, Dock.Left);
            topPanel.AddChild(clearAllButton, Dock.Right);
            return topPanel;
        }

        /// <summary>
        /// Computes the name's first spell with PingYinHelper on first use and caches it on the
        /// data object, so later searches reuse it.
        /// </summary>
        private bool NameFirstSpellContains(StockWarnSecurityListData data, string val)
        {
            if (string.IsNullOrEmpty(data.NameFirstSpell))
                data.NameFirstSpell = PingYinHelper.GetFirstSpell(data.Name);
            return data.NameFirstSpell.Contains(val);
        }

        /// <summary>
        /// Filters by search text first. With textChanged false and an empty search, MainData
        /// itself is used. Otherwise a security is kept whole if its code or name contains the
        /// text, or its first spell does when StringIsAllEnch returns true. If none of these match,
        /// it is reduced to a copy holding only the warnings whose IndexText contains the text.
        /// </summary>
        private void ListDataFilter(string val, bool textChanged = false, bool isNeedRefreshListUI = true)
        {
            List<StockWarnSecurityListData> showStockWarnData = new List<StockWarnSecurityListData>();

            //不搜索的时候就拿全部
            if (!textChanged && string.IsNullOrEmpty(val))
            {
                showStockWarnData = MainData;
            }
            else
            {
                var isEnch = NewStockWarnController.Instance.StringIsAllEnch(val);
                showStockWarnData = MainData?.Aggregate(showStockWarnData, (des, next) =>
                {
                    if (next.Security.Code.ToString().Contains(val) || next.Name.Contains(val) ||
                        (isEnch && NameFirstSpellContains(next, val)))
                    {
                        des.Add(next);
                        return des;
                    }

                    var showData = next.StockWarnSingleDataList?.Where(t => t.IndexText.Contains(val))
                        .Select(t => t).ToList();
                    if (showData?.Count <= 0) return des;
                    des.Add(new StockWarnSecurityListData
                    {
                        Security = next.Security,
                        Name = next.Name,
                        DataDto = next.DataDto,
                        StockWarnSingleDataList = showData
                    });
                    return des;
                });
            }

            // Counts are taken after the search but before the status filter, so each label shows
            // how many warnings of that status match the search: 3 matches with 2 enabled give {3,
            // 2, 1}.
            var selectMany = showStockWarnData.SelectMany(x => x.StockWarnSingleDataList);

            var alltCount = selectMany.Count();
            var allEnableCount = selectMany.Count(i => i.WarnStatus);
            var allDisenableCount = selectMany.Count(i => !i.WarnStatus);
            ChangeCountUI(new List<int>() { alltCount, allEnableCount, allDisenableCount });
            // Callers that need only the labels refreshed stop here.
            if (!isNeedRefreshListUI) return;
            var resultDataList = new List<StockWarnSecurityListData>();

            // Each security keeps only the warnings that pass FilterCondition and is dropped when
            // none pass; new objects are built, so MainData's entries keep their full lists.
            resultDataList = showStockWarnData?.Aggregate(resultDataList, (des, next) =>
            {
                var res = next.StockWarnSingleDataList?.ToList( )
                    .Where(t => FilterCondition(t)).ToList();
                if (res?.Count <= 0) return des;
                des.Add(new StockWarnSecurityListData
                {
                    Security = next.Security,
                    Name = next.Name,
                    DataDto = next.DataDto,
                    StockWarnSingleDataList = res
                });
                return des;
            });
            MakeBiglistBox(resultDataList);
        }

        /// <summary>
        /// 0 keeps everything, 1 keeps enabled warnings, and any other value keeps disabled ones.
        /// </summary>
        private bool FilterCondition(StockWarnListData stockWarnListData)//筛选所有
        {
            return warnStatusFilter switch
            {
                0 => true,
                1 => stockWarnListData.WarnStatus,
                _ => !stockWarnListData.WarnStatus
            };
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
            DockPanel topPanel = new DockPanel
            {
                LastChildFill = false,
                Margin = new Thickness(2, 7, 16, 2)
            };

            comboBox = new ComboBox
            {
                BorderThickness = new Thickness(0),
                Padding = new Thickness(5, 2, 0, 0),
            };

            comboBox.SelectionChanged += ComboBoxSelectionChanged;
            // Combo index 0, 1 and 2 follow the order of these keys and map to the default, name
            // and code branches of DataOrder.
            var spfitPanel = StockOther.MakeComboxPanel(new List<string> { "StockWarn.OrderByDefault", "StockWarn.OrderByName", "StockWarn.OrderByCode" }, comboBox);
            topPanel.AddChild(MakeFilterButton("全部",0), Dock.Left);
            topPanel.AddChild(StockOther.MakeSplitLine(12), Dock.Left);
            topPanel.AddChild(MakeFilterButton("启用",1), Dock.Left);
            topPanel.AddChild(StockOther.MakeSplitLine(12), Dock.Left);
            topPanel.AddChild(MakeFilterButton("停用",2), Dock.Left);
             topPanel.AddChild(spfitPanel, Dock.Right);
            return topPanel;
        }

        /// <summary>
        /// All buttons share one GroupName, so checking one unchecks the others. They are stored in
        /// FilterButtons in creation order, which is why index 1 is the enabled button used by
        /// ListUIRefresh.
        /// </summary>
        private WeldalioRadioButton MakeFilterButton(string content, int tag)
        {

            var button = new WeldalioRadioButton
            {
                GroupName = "NewStockWarnListFilterButton",
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(8, 0, 8, 0),
                Margin = new Thickness(0, 4, 0, 4),
                Tag = tag
            };
            button.SetFontSizeKey(FontKeys.Smaller);
            button.Checked += Button_Checked;




            button.Content = Languages.GetCurrentLanguageText(content);
            FilterButtons.Add(button);
            return button;
        }

        private void Button_Checked(object sender, RoutedEventArgs e)
        {
            // An int's hash code is the value itself, so tags 0 to 2 pass and become the new
            // filter before the list is refiltered with the current search text.
            if (sender is WeldalioRadioButton button && ((int)button.Tag).GetHashCode() is >= 0 and < 3)
            {
                warnStatusFilter = ((int)button.Tag).GetHashCode();
                var searchStr = searchBox.InputBox.Text.Trim();
                ListDataFilter(searchStr);
            }
        }
        private async void ComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignored while hidden; StartDataFeed reapplies the selected order on the next
            // restart.
            if (!IsVisible) return;
            var v = (sender as ComboBox).SelectedIndex;
            await DataOrder(v);
            //按排序筛选
            var searchStr = searchBox.InputBox.Text.Trim();
            ListDataFilter(searchStr, textChanged: false);
        }

        private void MakeBiglistBox(List<StockWarnSecurityListData> dataList = null)
        {
            // Nothing is built while hidden. The actions queued by each run capture their own
            // tokenSource, so cancelling the field's old source stops only that run's pending
            // rows.
            if (!this.IsVisible) return;
            itemsPanelListBoxList.Clear();
            CancellationTokenSource?.Cancel(); // 取消之前的任务
            CancellationTokenSource = new CancellationTokenSource(); // 初始化新的 CancellationTokenSource
            var tokenSource = CancellationTokenSource;
            // A null argument renders a copy of MainData.
            dataList ??= MainData.ToList();

            StackPanel stockWarnSecurityListItemsPanel = new StackPanel
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0, -1, 0, 0),
            };
            scrollViewer.Content = stockWarnSecurityListItemsPanel;

            //前15条优先渲染 其余以后台优先级异步渲染
            var i = 0;
            foreach (var itemData in dataList)
            {
                var priority = System.Windows.Threading.DispatcherPriority.Background;
                if (i < 15)
                {
                    priority = System.Windows.Threading.DispatcherPriority.Send;
                }
                // 异步渲染界面
                Dispatcher.BeginInvoke(priority, new Action(() =>
                {

                    // Checked again after the item is built, so a row for a hidden control or
                    // cancelled run is not added or registered.
                    if (!IsVisible || tokenSource?.IsCancellationRequested == true)
                    {
                        return;
                    }
                    var listItem = new StockWarnSecurityListItem(itemData);
                    if (!IsVisible || tokenSource?.IsCancellationRequested == true)
                    {
                        return;
                    }
                    stockWarnSecurityListItemsPanel.Children.Add(listItem);
                    itemsPanelListBoxList.Add(listItem.itemsPanelListBox);
                    // Each row's list box joins the single-selection group handled by
                    // ListboxSelectedChanged.
                    listItem.itemsPanelListBox.SelectionChanged += ListboxSelectedChanged;
                    listItem.StockWarnSecurityListItemHeaderLab.UpdateData(new Dictionary<Field, object>());
                }));
                i++;
            }
            // Runs at once, before the Background-priority rows arrive.
            scrollViewer.ScrollToTop();

        }

        private void StockWarnSecurityListLoaded()
        {
            foreach (var itemsPanelListBox in itemsPanelListBoxList)
            {
                itemsPanelListBox.SelectionChanged += ListboxSelectedChanged;
            }
        }
        /// <summary>
        /// When one list box gains a selection, every other rendered list box is cleared. Clearing
        /// raises their SelectionChanged with index -1, which the check skips, so the handler does
        /// not loop.
        /// </summary>
        private void ListboxSelectedChanged(object sender, RoutedEventArgs e)
        {
            if ((sender as ListBox).SelectedIndex != -1)
            {
                foreach (var itemsPanelListBox in itemsPanelListBoxList)
                {
                    if (!itemsPanelListBox.Equals(sender as ListBox))//不相等取消
                        itemsPanelListBox.SelectedIndex = -1;
                }
            }
        }

        //开启数据流
        private async Task StartDataFeed()
        {
            // A restart while hidden does nothing; the next show restarts the feed again.
            if (this.IsVisible == false)
            {
                return;
            }
            await ListUIRefresh();
        }
        //停止数据流
        private void StopDataFeed()
        {
            // Clearing the search box is all that stopping does, so the next filter runs on empty
            // text.
            this.searchBox.InputBox.Text = "";
        }
        private async Task ListUIRefresh()
        {
            // Reapplies the current sort, then makes sure the enabled filter is active. If it is
            // already checked, the list is refiltered here; otherwise checking it raises
            // Button_Checked, which sets the filter to 1 and refilters. Either way the rows are
            // rebuilt once.
            await DataOrder(comboBox.SelectedIndex);
            if (FilterButtons[1].IsChecked.Value)
            {
                var searchStr = searchBox.InputBox.Text.Trim();
                ListDataFilter(searchStr);
            }
            else
            {
                FilterButtons[1].IsChecked = true;
            }
        }

        /// <summary>
        /// Any index other than 0, 1 or 2, such as -1 when nothing is selected, leaves the data as
        /// it is.
        /// </summary>
        private async Task DataOrder(int v)
        {
            //根据combobox的值更新数据并重新创建界面
            if (v == 0) //按添加顺序
            {
                // A sorted list cannot give back the insertion order, so the data is reloaded once
                // after a sort; choosing the default order again without a sort in between skips
                // the reload.
                if (isneedRestartDataFeed)
                {
                    isneedRestartDataFeed = false;
                    await NewStockWarnListDataInit.Instance.DataInit();
                }
            }
            else if (v == 1) //名称
            {
                MainData =
                    MainData.OrderBy(i => i.Name)
                        .ToList();
                isneedRestartDataFeed = true;
            }

            else if (v == 2) //代码
            {
                MainData =
                    MainData.OrderBy(i => $"{i.Security.Code}")
                        .ToList();
                isneedRestartDataFeed = true;
            }
        }

        
        //重启数据流
        private async Task ReStartDataFeed()
        {
            // The search is cleared first, so StartDataFeed refilters with empty text.
            StopDataFeed();
            await StartDataFeed();
        }
    }
}
