/*
 * Shows warning messages grouped by security: a toolbar with a search box and a mark-all-read
 * button, a row of all/unread/read filter buttons with a sort combo box, and a scrolling list of
 * groups. While the panel is visible it listens to StockWarnModule.Warn.MessagesChanged. A full
 * refresh sorts the groups, narrows them by the search text, updates the three counts, keeps only
 * messages matching the read filter and then rebuilds the list. A rebuild awaits a quote request
 * for the group securities, then queues one row per header and per message on the dispatcher. A
 * newer rebuild cancels an older one through the shared token source.
 */
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Sdk.Util;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.StockWarn.Core;
using Weldalio.Sdk.StockWarn.Core.Model;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Sdk.StockWarn.UI.Presentation;

namespace Weldalio.Sdk.StockWarn.UI.Views
{
    /// <summary>
    /// 消息面板 - 预警消息列表宽面板
    /// </summary>
    public class WarnMessageWidget : UserControl, IDisposable
    {
        private ListBox _bigListBox;
        private DockPanel _listPanel;
        private readonly ScrollViewerNonSpace _scrollViewer = new ScrollViewerNonSpace
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            BorderThickness = new Thickness(0, 1, 0, 0)
        };
        private WeldalioSearchTextBox _searchBox;
        private Label _readAllButton;
        private ComboBox _comboBox;
        /// <summary>
        /// Matches the combo box entries: 0 sorts by latest touch time descending, 1 by name and 2
        /// by code; any other value falls back to time.
        /// </summary>
        private int _sortIndex = 0;
        /// <summary>
        /// Belongs to the most recent MakeBigListBox run and is replaced on every rebuild, so
        /// queued row adds from an older run stop once a newer run starts.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        // 筛选按钮
        private readonly List<WeldalioRadioButton> _filterButtons = new();
        /// <summary>
        /// Matches the filter button tags: 0 is all, 1 is unread and 2 is read.
        /// </summary>
        private int _messageReadFilter = 1; // 默认未读

        public WarnMessageWidget()
        {
            var rootPanel = new DockPanel();
            rootPanel.AddChild(InitTopPanel(), Dock.Top);
            InitListPanel();
            rootPanel.AddChild(_listPanel, Dock.Bottom);

            Content = rootPanel;
            // The subscription follows visibility, so the handler is attached only while the panel
            // is shown. Clearing the search box on hide raises TextChanged, which still updates
            // the counts, but MakeBigListBox returns early because IsVisible is already false.
            IsVisibleChanged += (_, _) =>
            {
                if (IsVisible)
                {
                    StockWarnModule.Warn.MessagesChanged += OnMessagesChanged;
                    RefreshMessageListUI();
                }
                else
                {
                    StockWarnModule.Warn.MessagesChanged -= OnMessagesChanged;
                    _searchBox.Text = "";
                }
            };
        }

        #region ⚙️ 数据绑定

        private void OnMessagesChanged(object sender, WarnMessagesChangedEventArgs e)
        {
            // Read-state changes keep the current rows and scroll position, but the counts must
            // still follow the new read states.
            if (e.ReadStatusOnly)
            {
                RefreshCountsOnly();
                return;
            }

            // textChanged keeps its default of false here, so an empty search skips matching and
            // uses every sorted group.
            MessageListDataFilter(_searchBox.Text.Trim());
        }

        /// <summary>
        /// 已读/未读动作触发的"只刷新计数"轻量刷新:
        /// 不重排序、不重绘 bigListBox，保留组列表 & 滚动位置。
        /// </summary>
        private void RefreshCountsOnly()
        {
            // Counts come from the search result before the read filter, so each tab shows its own
            // size; for example 5 matching messages with 2 read give 5, 3 and 2.
            var messages = SearchFilteredGroups(_searchBox.Text.Trim(), false).SelectMany(g => g.Messages).ToList();
            ReFreshAllTypeWarnMessageListCount(messages.Count, messages.Count(m => !m.IsRead), messages.Count(m => m.IsRead));
        }

        #endregion

        #region 📜 上部工具栏：🟢 消息查找框 + 一键已读

        /// <summary>
        /// 创建头部工具面板，包含消息查找框和一键已读按钮
        /// </summary>
        /// <returns>配置好的 DockPanel 控件</returns>
        private DockPanel InitTopPanel()
        {
            var topPanel = new DockPanel
            {
                LastChildFill = false,
                Margin = new Thickness( 10 , 10 , 0 , 0 )
            };

            _readAllButton = new StockWarnButton();
            _readAllButton.set_ui_text("StockWarn.OneClickRead");

            // The handler updates nothing itself; rows and counts change only if a MessagesChanged
            // event reaches OnMessagesChanged.
            _readAllButton.MouseLeftButtonDown += async (_, _) =>
            {
                await StockWarnModule.Warn.MarkAllReadAsync();
            };

            _searchBox = new WeldalioSearchTextBox
            {
                Width = 150,
                PreviewText = Languages.GetCurrentLanguageText( "代码/名称/条件" , true ) // 可以翻译化
            };
            // Passing true sends the text through the WarnSearch matching loop even when the
            // trimmed text is empty.
            _searchBox.TextChanged += (_ , _) => { MessageListDataFilter( _searchBox.Text.Trim() , true ); };

            topPanel.AddChild( _searchBox ,Dock.Left);
            topPanel.AddChild( _readAllButton , Dock.Right );
            return topPanel;
        }

        #endregion

        #region 📜 下部列表面板：🟢 排序规则选择框 + 预警消息列表

        void InitListPanel()
        {
            _listPanel = new DockPanel();
            _listPanel.AddChild(MakeListTopPanel(), Dock.Top);
            _listPanel.AddChild(_scrollViewer, Dock.Bottom);
            _scrollViewer.SetBorderBrushKey("Brush.L2");
            _bigListBox = new ListBox
            {
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Margin = new Thickness(-1, -3, 0, 0)
            };
            _scrollViewer.Content = _bigListBox;
            // The wheel event is copied and raised as a bubbling MouseWheel event from the list
            // box itself, so it travels up through the list box's ancestors, including
            // _scrollViewer.
            _bigListBox.PreviewMouseWheel += (s, e) =>
            {
                var e2 = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = s
                };
                (s as ListBox)?.RaiseEvent(e2);
            };

            _bigListBox.SetBackgroundKey("Brush.F2");
        }

        /// <summary>
        /// 创建列表的顶部面板，包含排序规则选择框
        /// </summary>
        private DockPanel MakeListTopPanel()
        {
            var topPanel = new DockPanel
            {
                LastChildFill = false,
                Margin = new Thickness(2, 7, 16, 2)
            };

            // 排序下拉框
            _comboBox = new WeldalioTextComboBox();
            // The handler is attached before SelectedIndex is set below; any SelectionChanged
            // raised during construction is skipped by the handler's IsVisible guard, so
            // _sortIndex stays 0.
            _comboBox.SelectionChanged += ComboBoxSelectionChanged;
            var comboBoxPanel = new StockWarnComboBoxPanel(new List<string>
            {
                "StockWarn.OrderByTime",
                "StockWarn.OrderByName",
                "StockWarn.OrderByCode"
            }, _comboBox);
            _comboBox.SelectedIndex = _sortIndex;


            // 中间：全部 | 未读 | 已读
            topPanel.AddChild(MakeFilterButton("全部", 0), Dock.Left);
            topPanel.AddChild(new StockWarnSplitLine(), Dock.Left);
            topPanel.AddChild(MakeFilterButton("未读", 1), Dock.Left);
            topPanel.AddChild(new StockWarnSplitLine(), Dock.Left);
            topPanel.AddChild(MakeFilterButton("已读", 2), Dock.Left);
            
            topPanel.AddChild(comboBoxPanel, Dock.Right);

            return topPanel;
        }

        /// <summary>
        /// The shared GroupName makes the three buttons mutually exclusive, so Checked fires only
        /// on the button that becomes selected.
        /// </summary>
        private WeldalioRadioButton MakeFilterButton(string content, int tag)
        {
            var button = new WeldalioRadioButton
            {
                GroupName = "NewStockWarnMessageListFilterButton",
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(8, 0, 8, 0),
                Margin = new Thickness(0, 4, 0, 4),
                Tag = tag
            };
            button.SetFontSizeKey("FontSize.Smaller");
            button.Checked += FilterButton_Checked;
            button.Content = Languages.GetCurrentLanguageText( content, true);//翻译
            _filterButtons.Add(button);
            return button;
        }

        private void FilterButton_Checked(object sender, RoutedEventArgs e)
        {
            // A tag outside 0–2 leaves the current filter and list unchanged.
            if (sender is WeldalioRadioButton btn && btn.Tag is int tag && tag is >= 0 and < 3)
            {
                _messageReadFilter = tag;
                MessageListDataFilter(_searchBox.Text.Trim());
            }
        }

        private void ComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection made while the panel is hidden is ignored, and _sortIndex keeps its old
            // value.
            if (!IsVisible)
            {
                return;
            }
            _sortIndex = _comboBox.SelectedIndex;
            MessageListDataFilter(_searchBox.Text.Trim());
        }

        /// <summary>
        /// 消息列表数据过滤
        /// </summary>
        private void MessageListDataFilter(string val, bool textChanged = false)
        {
            // The steps run in a fixed order: sort, search, count, read filter, rebuild.
            var filteredGroups = SearchFilteredGroups(val, textChanged);

            // 更新计数
            var msgs = filteredGroups.SelectMany(i => i.Messages).ToList();
            var totalCount = msgs.Count;
            var unreadCount = msgs.Count(m => !m.IsRead);
            var markedCount = msgs.Count(m => m.IsRead);
            ReFreshAllTypeWarnMessageListCount(totalCount, unreadCount, markedCount);
            // 按消息种类筛选消息内容（按组收集，避免跨组盲选同 index 误伤）
            var filteredMessageLists = new List<WarnMessageGroup>();
            foreach (var g in filteredGroups)
            {
                // The read filter is applied per group, and groups left empty are dropped so no
                // header appears without messages. Kept messages go into a clone, which leaves the
                // stored group untouched.
                var kept = g.Messages.Where(FilterCondition).ToList();
                if (kept.Count > 0)
                {
                    filteredMessageLists.Add(CloneGroup(g, kept));
                }
            }

            MakeBigListBox(filteredMessageLists);
        }

        /// <summary>
        /// 搜索过滤（代码/名称/消息内容）。
        /// 优先按组命中（可选拼音首字母）；组名没命中才回落匹配组内消息内容，
        /// 并只保留匹配到的消息，避免"命中组后反而刷出组里全部消息"的噪声。
        /// 返回仍保持按时间倒序的不可变组列表。
        /// </summary>
        private List<WarnMessageGroup> SearchFilteredGroups(string val, bool textChanged)
        {
            var groups = GetSortedGroups();
            // Only an empty search without a text change returns the sorted groups directly. With
            // textChanged set, an empty value still runs the loop, and the result depends on
            // WarnSearch.
            if (!textChanged && string.IsNullOrEmpty(val))
            {
                return groups;
            }

            var result = new List<WarnMessageGroup>();
            foreach (var g in groups)
            {
                // A hit on the code, the name or the name's pinyin initials keeps the whole group.
                // Otherwise only messages whose TouchText matches are kept in a clone; for
                // example, one matching message out of four yields a group holding just that one.
                if (WarnSearch.GroupMatches(val, g.Security.Code.ToString(), g.Name, PingYinHelpers.GetTotalPingYin(g.Name, ConvertMethod.First)))
                {
                    result.Add(g);
                    continue;
                }

                var msgs = g.Messages.Where(m => WarnSearch.TextMatches(val, m.TouchText)).ToList();
                if (msgs.Count > 0)
                {
                    result.Add(CloneGroup(g, msgs));
                }
            }
            return result;
        }

        // filter
        // bool类型过滤条件（只保留匹配项）
        private bool FilterCondition(WarnMessageItem msg)
        {
            // With filter 1, IsRead must equal false; with filter 2 it must equal true; with
            // filter 0 every message passes.
            return _messageReadFilter == 0 // 全部
                   || msg.IsRead == (_messageReadFilter == 2); // 已读或未读
        }

        /// <summary>
        /// 按当前排序规则排序后的组列表。
        /// </summary>
        private List<WarnMessageGroup> GetSortedGroups()
        {
            // A null message list is treated as empty. OrderBy is stable, so groups with equal
            // names or codes keep the module's order.
            var groups = StockWarnModule.Warn.Messages ?? new List<WarnMessageGroup>();
            return _sortIndex switch
            {
                1 => groups.OrderBy(g => g.Name).ToList(),
                2 => groups.OrderBy(g => g.Security.Code.ToString()).ToList(),
                _ => groups.OrderByDescending(g => g.LatestTouchTime).ToList()
            };
        }

        /// <summary>
        /// 内容变了就替换 messages，别在旧组上就地改
        /// </summary>
        private static WarnMessageGroup CloneGroup(WarnMessageGroup g, IReadOnlyList<WarnMessageItem> msgs)
        {
            // The clone shares Security, Name and LatestTouchTime with the source but holds the
            // given list, so filtering never alters the module's groups.
            return new WarnMessageGroup
            {
                Security = g.Security,
                Name = g.Name,
                LatestTouchTime = g.LatestTouchTime,
                Messages = msgs
            };
        }

        private void ReFreshAllTypeWarnMessageListCount(int allCount, int unreadCount, int readCount)
        {
            // The slot order matches the button tags, so current[tag] is each button's count.
            var current = new[] { allCount, unreadCount, readCount };
            // 未读为 0 时隐藏"一键已读"
            _readAllButton.Visibility = current[1] == 0 ? Visibility.Collapsed : Visibility.Visible;

            foreach (var button in _filterButtons)
            {
                // Tag is boxed, so only int values 0–2 hit a case; anything else shows "--".
                switch (button.Tag)
                {
                    case 0:
                        button.Content = $"{Languages.GetCurrentLanguageText( "全部" , true )}（{current[0]}）";
                        break;
                    case 1:
                        button.Content = $"{Languages.GetCurrentLanguageText( "未读",true)}（{current[1]}）";
                        break;
                    case 2:
                        button.Content = $"{Languages.GetCurrentLanguageText( "已读" , true )}（{current[2]}）";
                        break;
                    default:
                        button.Content = "--";
                        break;
                }
            }
        }
        
        /// <summary>
        /// 消息列表更新，通常情况下是类型未知或者新增消息收到时触发
        /// </summary>
        private void RefreshMessageListUI()
        {
            // Chooses the unread tab when unread messages exist, otherwise the all tab. This
            // overrides the user's tab each time the panel is shown.
            var hasUnread = StockWarnModule.Warn.UnreadCount > 0;
            var targetIndex = 0;
            if (hasUnread)
                targetIndex = 1;

            // If the target button is already checked, Checked will not fire again, so the list is
            // rebuilt directly; otherwise checking it raises FilterButton_Checked, which rebuilds.
            if (_filterButtons.Count > targetIndex && _filterButtons[targetIndex].IsChecked == true)
                MessageListDataFilter(_searchBox.Text.Trim());
            else if (_filterButtons.Count > targetIndex)
                _filterButtons[targetIndex].IsChecked = true;
        }

        private async void MakeBigListBox( List<WarnMessageGroup> dataList)
        {
            // A hidden panel skips the rebuild, and the next show rebuilds through
            // RefreshMessageListUI.
            if (!IsVisible) return;

            // The previous run is cancelled before the await, so a slower earlier quote request
            // finds its token cancelled and leaves the list alone.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();
            // The local copy lets each closure test this run's token even after the field has been
            // replaced.
            var tokenSource = _cancellationTokenSource;

            // 耗时操作异步执行，不阻塞 UI 线程
            var quoteData = await RequestListQuotionData(dataList); 
            if (tokenSource.IsCancellationRequested) return;
            // Clearing happens only after the quotes arrive and the token is checked, so old rows
            // stay visible until then.
            _bigListBox.Items.Clear();

            var globalIndex = 0;
            foreach (var groupData in dataList)
            {
                // 每个组的头部与组内消息
                for (var index = -1; index <= groupData.Messages.Count - 1; index++)
                {
                    var currentIndex = index;
                    // 前 15 行优先显示
                    var priority = globalIndex < 15 ? DispatcherPriority.Send : DispatcherPriority.Background;

                    // Rows are added after this method returns, so the ScrollToTop below runs
                    // before they exist. Cancellation and visibility are checked both before and
                    // after building each row.
                    Dispatcher.BeginInvoke(priority, new Action(() =>
                    {
                        if (!IsVisible || tokenSource is null || tokenSource.IsCancellationRequested)
                            return;

                        var listItem = MakeListBoxItem(groupData, currentIndex, quoteData);

                        if (!IsVisible || tokenSource is null || tokenSource.IsCancellationRequested)
                            return;

                        _bigListBox.Items.Add(listItem);
                    }));

                    globalIndex++;
                }
            }

            _scrollViewer.ScrollToTop(); 
        }

        /// <summary>
        /// 把一条预警消息包装成一个列表项
        /// <para>index = -1 表示这是组标题行，内嵌对应标的头行情</para>
        /// </summary>
        private ListBoxItem MakeListBoxItem(WarnMessageGroup groupData, int index, Dictionary<Security, Dictionary<Field, object>> quoteData)
        {
            // Header rows get a top border and are not hit-testable. Message rows get no border
            // and stay clickable.
            var listItem = new ListBoxItem();
            var contentItem = new StockWarnMessageSecurityListItem(groupData, index);
            if (index == -1)//组头行
            {
                listItem.BorderThickness = new Thickness(0, 1, 0, 0);
                listItem.Margin = new Thickness(10, 1, 10, 2);
                listItem.Content = contentItem;
                listItem.IsHitTestVisible = false;
                // 填充标的头行情数据
                if (contentItem.HeaderTag is { } securityTag)
                {
                    // A security can be missing when the quote request failed or returned nothing
                    // for it; the header is then filled with an empty field map instead.
                    if (quoteData.TryGetValue(securityTag.Security, out var data))
                    {
                        securityTag.UpdateData(data);
                    }
                    else
                    {
                        Logger.Prompt("行情数据可能出现异常，采用兜底方案加载securityTag", true);
                        securityTag.UpdateData(new Dictionary<Field, object>());
                    }
                }
            }
            else
            {
                listItem.Content = contentItem;
                listItem.BorderThickness = new Thickness(0, 0, 0, 0);
                listItem.Margin = new Thickness(10, 1, 10, 1);
                listItem.IsHitTestVisible = true;
            }

            listItem.SetBorderBrushKey("Brush.L2");
            return listItem;
        }

        //列表可视化部分，开始请求预警消息标的的股票行情
        private async Task<Dictionary<Security, Dictionary<Field, object>>> RequestListQuotionData(List<WarnMessageGroup> dataList)
        {
            var replyData = new Dictionary<Security, Dictionary<Field, object>>(); //回报数据：<证券标识，<字段，值>>
            // 组头涉及的证券（去重）
            var securityList = (dataList ?? new List<WarnMessageGroup>()).Select(g => g.Security).Distinct()
                .ToList();
            if (securityList.Count == 0)
            {
                return replyData;
            }

            try
            {
                // Only header fields that are QuoteField values are requested.
                var requestFields = StockWarnMessageSecurityListItem.HeaderConfigs
                    .Select(c => c.Field)
                    .OfType<QuoteField>()
                    .ToList();
                var quoteData = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(securityList, requestFields), requestFields);
                replyData = quoteData.Data;
            }
            catch (Exception e)
            {
                Logger.Warning("预警消息列表股票头数据请求失败" + e.StackTrace, true);
            }

            return replyData;
        }

        #endregion

        #region Dispose

        public void Dispose()
        {
            // Releases only the token source of the latest rebuild; the MessagesChanged
            // subscription is managed by the visibility handler instead.
            _cancellationTokenSource?.Dispose();
        }

        #endregion
    }

}
