/*
 * A WPF control that lists stock warning messages grouped by security, with a search box,
 * read-state filter buttons, a sort combo box and a read-all button. The message groups live in
 * WarnController.Instance, and MainData reads and replaces that list directly. Each search, filter
 * or sort change runs MessageListDataFilter, which builds filtered copies of the groups.
 * MakeBiglistBox then fetches quote data for the group headers and queues the rows onto the
 * dispatcher. Visibility drives the lifecycle: on show, controller events are attached, the
 * read-state list is loaded from a per-user JSON file and a refresh is requested; on hide, the
 * events are detached, the list is written back and the search text is cleared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Logger = Weldalio.Core.Protocols.Logger;

namespace Weldalio.Sdk.StockWarn
{
    /// <summary>
    /// The rendered list has one row per group header (row index -1) and then one row per message
    /// in that group.
    /// </summary>
    internal class WarnMessageWidget : UserControl
    {
        private ListBox BigListBox;
        private DockPanel listPanel;
        private ComboBox comboBox;
        private WeldalioSearchTextBox searchBox;
        private Label readAllButton;

        /// <summary>
        /// Each MakeBiglistBox call cancels the previous source, so rows still queued from an older
        /// render stop being added once a newer render begins.
        /// </summary>
        private CancellationTokenSource CancellationTokenSource = null;

        /// <summary>
        /// Sorting assigns a new ordered list through this setter, so the controller's list is
        /// replaced rather than reordered in place.
        /// </summary>
        private List<StockWarnMessageSecurityListData> MainData
        {
            get => WarnController.Instance.WarnMsgList;

            set => WarnController.Instance.WarnMsgList = value;
        }

        public List<StockWarnMessageData> CloudWarnResultDataList => WarnController.Instance.CloudWarnResultDataList;

        public List<ListBox> ListBoxList { get; set; } = new List<ListBox>();

        private readonly ScrollViewerNonSpace scrollViewer = new ScrollViewerNonSpace
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            BorderThickness = new Thickness(0, 1, 0, 0),
        };

        /// <summary>
        /// Holds a MessageReadFilterEnum value as an int, set from a filter button's Tag of 0, 1 or
        /// 2; the same values index the counts list.
        /// </summary>
        private int messageReadFilter = (int)MessageReadFilterEnum.Not_Read;

        /// <summary>
        /// Buttons are added in the order All, Not_Read, Has_Read, and RefreshMessageListUI indexes
        /// this list by show type, so that order must match the enum values.
        /// </summary>
        private readonly List<WeldalioRadioButton> FilterButtons = new List<WeldalioRadioButton>();

        public WarnMessageWidget()
        {
            var dockPanel = new DockPanel();
            dockPanel.AddChild(InitTopPanel(), Dock.Top);
            InitListPanel();
            dockPanel.AddChild(this.listPanel, Dock.Bottom);
            this.Content = dockPanel;
            IsVisibleChanged += WarnMessageWidgetIsVisibleChanged;
            // Controller events are attached only while visible, so a hidden widget ignores
            // refresh and count notifications; the first event is static and the second is per
            // instance.
            IsVisibleChanged += delegate
            {
                if (IsVisible)
                {
                    WarnController.OnWarnMsgListUIRefresh += WarnController_UIReStartDataFeed;
                    WarnController.Instance.OnWarnMsgListCountRefresh += ReFreshAllTypeWarnMessageListCount;
                }
                else
                {
                    WarnController.OnWarnMsgListUIRefresh -= WarnController_UIReStartDataFeed;
                    WarnController.Instance.OnWarnMsgListCountRefresh -= ReFreshAllTypeWarnMessageListCount;
                }
            };
        }

        private void WarnController_UIReStartDataFeed()
        {
            // Runs on the UI thread because the controller event may be raised elsewhere; clearing
            // the search text fires TextChanged, which filters once, and RefreshMessageListUI then
            // re-sorts and filters again.
            Dispatcher.Invoke(() =>
            {
                this.searchBox.Text = "";
                if (IsVisible)
                {
                    RefreshMessageListUI();
                }
            });
        }

        private void WarnMessageWidgetIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The read-state cache sits under the application base directory in users/<current
            // user name>/.
            var cachedMessageWarnInfo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "CloudWarnResultDataList.json");
            try
            {
                // When shown, OpenOrCreate with read access leaves an empty file if none exists;
                // when hidden, Create truncates the file before it is rewritten.
                using (Stream localStorage = new FileStream(cachedMessageWarnInfo, IsVisible ? FileMode.OpenOrCreate : FileMode.Create, IsVisible ? FileAccess.Read : FileAccess.ReadWrite))
                {
                    if (!IsVisible)
                    {
                        // Clones are serialized; if the controller list is null, the conditional
                        // chain yields null and the JSON literal null is written.
                        string cloudWarnResultDataList = JsonSerializer.Serialize(
                            WarnController.Instance.CloudWarnResultDataList
                                ?.Select(t => t.Clone()).ToList(), (JsonSerializerOptions)null);
                        StreamWriter viewinfoWriter = new StreamWriter(localStorage);
                        viewinfoWriter.WriteLine(cloudWarnResultDataList);
                        viewinfoWriter.Close();
                    }
                    else
                    {
                        // An empty (newly created) file leaves the in-memory list unchanged.
                        if (localStorage.Length < 1)
                        {
                            return;
                        }

                        StreamReader viewinfoReader = new StreamReader(localStorage);
                        var cloudWarnResultDataList = viewinfoReader.ReadToEnd();
                        viewinfoReader.Close();
                        // Replaces the controller's list wholesale with what was last saved.
                        WarnController.Instance.CloudWarnResultDataList = JsonSerializer.Deserialize<List<StockWarnMessageData>>(cloudWarnResultDataList, (JsonSerializerOptions)null);
                    }
                }
            }
            catch (Exception exception)
            {
                // The log and APM entry record whether the read or the write failed; the exception
                // is swallowed, so a bad cache never interrupts the visibility change.
                var action = IsVisible ? "读取" : "存储";
                Logger.Prompt($"预警消息状态本地存储失败:{action}---异常原因:{exception}");
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo(nameof(WarnMessageWidget), nameof(WarnMessageWidgetIsVisibleChanged), $"预警消息状态本地存储失败 {action}"), exception);
            }
        }

        private DockPanel InitTopPanel()
        {
            var topPanel = new DockPanel() { LastChildFill = false };
            topPanel.Margin = new Thickness(10, 10, 0, 0);
            this.readAllButton = new StockWarnButton() { Content = "一键已读" };
            this.readAllButton.MouseLeftButtonDown += (sender, e) => this.ReadAllMessage();
            this.searchBox = new WeldalioSearchTextBox() { Width = 150, PreviewText = "代码/名称/条件" };
            // Every keystroke filters with textChanged set to true, so even an empty box goes
            // through the matching pass instead of reusing MainData directly.
            this.searchBox.TextChanged += (sender, e) =>
            {
                string val = this.searchBox.Text.Trim();
                this.MessageListDataFilter(val, true);
            };
            topPanel.AddChild(this.searchBox, Dock.Left);
            topPanel.AddChild(this.readAllButton, Dock.Right);
            return topPanel;
        }

       
        /// <summary>
        /// Computes the pinyin initials of the name once and caches them on the item; if the
        /// conversion returns null, it is retried on the next call and the item does not match.
        /// </summary>
        private bool NameFirstSpellContains(StockWarnMessageSecurityListData data, string val)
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
        /// Works in two passes. The first keeps a whole group when its code, its name or, for
        /// letter-only input, its pinyin initials contain the text. Otherwise it keeps a copy
        /// holding only messages whose TouchText contains the text. Counts are taken from this
        /// result, and the second pass applies the read filter. Because string.Contains("") is
        /// true, an empty search keeps every group whole.
        /// </summary>
        private void MessageListDataFilter(string val, bool textChanged = false)
        {
            List<StockWarnMessageSecurityListData> filterData = new List<StockWarnMessageSecurityListData>();
            if (!textChanged && string.IsNullOrEmpty(val))
            {
                // Here filterData is the controller's own list rather than a copy, which is fine
                // because the read-filter pass below builds new group objects.
                filterData = this.MainData;
            }
            else
            {
                bool isEnch = WarnController.StringIsAllEnch(val);
                filterData = this.MainData?.Aggregate(filterData,
                    (des, next) =>
                    {
                        if (next.Security.Code.ToString().Contains(val) ||
                            next.Name.Contains(val) ||
                            (isEnch && NameFirstSpellContains(next, val)))
                        {
                            des.Add(next);
                        }
                        else
                        {
                            var tempData = next.StockWarnMessageDataList
                                ?.Where(t => t.TouchText.Contains(val))
                                .Select(t => t).ToList();
                            if (tempData != null && tempData.Count > 0)
                            {
                                des.Add(new StockWarnMessageSecurityListData()
                                {
                                    Security = next.Security,
                                    Name = next.Name,
                                    StockWarnMessageDataList = tempData,
                                    DataDto = next.DataDto
                                });
                            }
                        }

                        return des;
                    });
            }

            // Counts cover every search-matched message before the read filter, so button labels
            // follow the search but not the selected read state.
            var allDataFilter = filterData?.SelectMany(i => i.StockWarnMessageDataList);
            var totleMessageCount = allDataFilter.Count();
            var readMessageCount = allDataFilter.Count(i => i.IsRead);
            var notReadMessageCount = allDataFilter.Count(i => !i.IsRead);
            // The list order is total, unread, read, matching the All, Not_Read and Has_Read
            // indices that ReFreshAllTypeWarnMessageListCount reads.
            this.ReFreshAllTypeWarnMessageListCount(new List<int>() { totleMessageCount, notReadMessageCount, readMessageCount });


            var resultDate = new List<StockWarnMessageSecurityListData>();
            // Groups with no message passing FilterCondition are dropped, so no header is drawn
            // without rows beneath it.
            resultDate = filterData?.Aggregate(resultDate, (des, next) =>
            {
                var tempData = next.StockWarnMessageDataList?.Where(t => this.FilterCondition(t)).ToList();
                if (tempData?.Count > 0)
                {
                    des.Add(new StockWarnMessageSecurityListData()
                    {
                        Security = next.Security,
                        Name = next.Name,
                        StockWarnMessageDataList = tempData,
                        DataDto = next.DataDto
                    });
                }

                return des;
            });
            this.MakeBiglistBox(resultDate);
        }

        /// <summary>
        /// All lets every message through; otherwise a message passes when its unread state equals
        /// whether the filter is Not_Read. Example: with Has_Read and IsRead true, !true == false
        /// gives true.
        /// </summary>
        private bool FilterCondition(StockWarnMessageData stockWarnMessageData)
        {
            return this.messageReadFilter == (int)MessageReadFilterEnum.All ||
                   (!stockWarnMessageData.IsRead == (this.messageReadFilter == (int)MessageReadFilterEnum.Not_Read));
        }

        private WeldalioRadioButton MakeFilterButton(string content, int tag)
        {
            WeldalioRadioButton filterButton = new WeldalioRadioButton()
            {
                GroupName = "NewStockWarnMessageListFilterButton",
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(8, 0, 8, 0),
                Margin = new Thickness(0, 4, 0, 4),
                Tag = tag
            };
            filterButton.SetFontSizeKey(FontKeys.Smaller);
            filterButton.Checked += Button_Checked;
            filterButton.Content = content;
            this.FilterButtons.Add(filterButton);
            return filterButton;
        }

        private void Button_Checked(object sender, RoutedEventArgs e)
        {
            var tempButton = sender as WeldalioRadioButton;
            // GetHashCode of a boxed int is the int itself, so only Tags 0 to 2 are accepted; the
            // current search text is then re-applied under the new filter.
            if (tempButton?.Tag.GetHashCode() >= 0 && tempButton?.Tag.GetHashCode() < 3)
            {
                this.messageReadFilter = tempButton.Tag.GetHashCode();
                var val = this.searchBox.Text.Trim();
                this.MessageListDataFilter(val);
            }
        }

        private void ReFreshAllTypeWarnMessageListCount(List<int> counts)
        {
            // The read-all button is hidden whenever the unread count is zero; a button whose Tag
            // is outside 0 to 2 shows "--".
            this.readAllButton.Visibility = counts[1] == 0 ? Visibility.Collapsed : Visibility.Visible;
            this.FilterButtons.ForEach(button =>
            {
                switch (button.Tag)
                {
                    case (int)MessageReadFilterEnum.All:
                        button.Content = $"{Languages.GetCurrentLanguageText("全部")}（{counts[(int)MessageReadFilterEnum.All]}）";
                        break;
                    case (int)MessageReadFilterEnum.Not_Read:
                        button.Content = $"{Languages.GetCurrentLanguageText("未读")}（{counts[(int)MessageReadFilterEnum.Not_Read]}）";
                        break;
                    case (int)MessageReadFilterEnum.Has_Read:
                        button.Content = $"{Languages.GetCurrentLanguageText("已读")}（{counts[(int)MessageReadFilterEnum.Has_Read]}）";
                        break;
                    default:
                        button.Content = "--";
                        break;
                }
            });
        }

        private void InitListPanel()
        {
            this.listPanel = new DockPanel();
            this.listPanel.AddChild(this.MakeListTopPanel(), Dock.Top);
            this.listPanel.AddChild(scrollViewer, Dock.Bottom);
            scrollViewer.SetBorderBrushKey(BrushKeys.L2);
            BigListBox = new ListBox() { HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch, Margin = new Thickness(-1, -3, 0, 0) };
            scrollViewer.Content = this.BigListBox;
            // The wheel event is re-raised with the list box as its source, so it bubbles from the
            // list box to its ancestors, such as the outer scrollViewer.
            this.BigListBox.PreviewMouseWheel += (sender, e) =>
            {
                MouseWheelEventArgs mouseWheelEventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                mouseWheelEventArg.RoutedEvent = MouseWheelEvent;
                mouseWheelEventArg.Source = sender;

                (sender as ListBox).RaiseEvent(mouseWheelEventArg);
            };
            this.listPanel.IsVisibleChanged += ListPanelIsVisibleChanged;
            this.BigListBox.SetBackgroundKey(BrushKeys.F2);
        }

        private void ListPanelIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                // Queued without waiting for the result; the refreshed data arrives later through
                // the controller events attached in the constructor.
                this.Dispatcher.BeginInvoke(new Action(async () => await WarnController.Instance.RefreshWarnMsgList().ConfigureAwait(false)));
            }
            else
            {
                // Clearing the text fires TextChanged, but MakeBiglistBox returns at once while
                // the widget is hidden.
                this.searchBox.Text = "";
            }
        }

        private DockPanel MakeListTopPanel()
        {
            var topPanel = new DockPanel() { LastChildFill = false };
            topPanel.Margin = new Thickness(2, 7, 16, 2);
            this.comboBox = new WeldalioTextComboBox();
            this.comboBox.SelectionChanged += this.ComboBoxSelectionChanged;
            // The option order matches SortMessageList: 0 by time, 1 by name, 2 by code.
            StockWarnComboBoxPanel comboBoxPanel = new StockWarnComboBoxPanel(new List<string> { "StockWarn.OrderByTime", "StockWarn.OrderByName", "StockWarn.OrderByCode" }, this.comboBox, "");
            // Restores the saved sort; the resulting SelectionChanged is ignored while the control
            // is not visible.
            this.comboBox.SelectedIndex = WarnController.Instance.WarnMessageSortIndex;
            // Tags 0, 1 and 2 must equal the MessageReadFilterEnum values used by FilterCondition
            // and the count labels.
            topPanel.AddChild(this.MakeFilterButton("全部", 0), Dock.Left);
            topPanel.AddChild(new StockWarnSplitLine(), Dock.Left);
            topPanel.AddChild(this.MakeFilterButton("未读", 1), Dock.Left);
            topPanel.AddChild(new StockWarnSplitLine(), Dock.Left);
            topPanel.AddChild(this.MakeFilterButton("已读", 2), Dock.Left);
            topPanel.AddChild(comboBoxPanel, Dock.Right);
            return topPanel;
        }

        private void ComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!this.IsVisible)
            {
                return;
            }

            var index = (sender as ComboBox).SelectedIndex;
            // The chosen index is stored on the controller so it survives the widget being
            // rebuilt, and is also read back by RefreshMessageListUI.
            WarnController.Instance.WarnMessageSortIndex = index;
            SortMessageList(index);
            var val = this.searchBox.Text.Trim();
            this.MessageListDataFilter(val);
        }

        private void ReadAllMessage()
        {
            // Only rows holding a WarnMessageListItem inside a StockWarnMessageSecurityListItem
            // are updated in place; all other rows are skipped.
            foreach (var listItem in this.BigListBox.Items)
            {
                if (!(listItem is ListBoxItem item))
                {
                    continue;
                }

                if (!(item.Content is StockWarnMessageSecurityListItem listBoxItems))
                {
                    continue;
                }

                if (!(listBoxItems.Content is WarnMessageListItem listItemContent))
                {
                    continue;
                }

                if (listItemContent.Data.IsRead)
                {
                    continue;
                }

                listItemContent.Data.IsRead = true;
                listItemContent.ReadSet();
            }

            // The unread securities are captured with ToList before every entry is marked read, so
            // the loop below still knows which ones to raise temporary alerts for.
            var notReadSecs = WarnController.Instance.CloudWarnResultIsNotReadSecurities.ToList();
            WarnController.Instance.CloudWarnResultDataList.ForEach(i => { i.IsRead = true; });
            foreach (var sec in notReadSecs)
            {
                WarnController.Instance.WarnTriggered?.Invoke(new AlertEventArgs(sec, ImageType.Temporary_Img));
            }

            // The overall alert image becomes Has_Img if any configured warning still has an
            // active status, otherwise Normal_Img.
            if (WarnController.Instance.WarnSecurityList.SelectMany(i => i.StockWarnSingleDataList).Any(i => i.WarnStatus))
            {
                WarnController.Instance.WarnTriggered?.Invoke(new AlertEventArgs(Security.BadSecurity, ImageType.Has_Img));
            }
            else
            {
                WarnController.Instance.WarnTriggered?.Invoke(new AlertEventArgs(Security.BadSecurity, ImageType.Normal_Img));
            }


            WarnController.Instance.WarnFlashingTimer.Stop();
            // Counts are set from the full cloud list (total, zero unread, all read), not from the
            // current search result.
            this.ReFreshAllTypeWarnMessageListCount(new List<int>() { WarnController.Instance.CloudWarnResultDataList.Count, 0, WarnController.Instance.CloudWarnResultDataList.Count });
        }

        /// <summary>
        /// One dispatcher operation is queued per row. The first 15 rows use Send priority and the
        /// rest Background, so the top of the list appears at once while the remainder fills in
        /// behind user input. Example: groups with 3 and 2 messages give 4 + 3 = 7 rows, all at
        /// Send.
        /// </summary>
        private async void MakeBiglistBox(List<StockWarnMessageSecurityListData> dataList = null)
        {
            if (!this.IsVisible)
            {
                return;
            }

            this.CancellationTokenSource?.Cancel();
            this.CancellationTokenSource = new CancellationTokenSource();
            // Each queued row captures this local source, so it checks its own render's
            // cancellation and not the field a later call replaces.
            var tokenSource = this.CancellationTokenSource;
            dataList ??= this.MainData;
            // This await has no ConfigureAwait, so execution resumes on the UI thread before the
            // list box is touched.
            var quoteReplyData = await this.RequestListQuotionData(dataList);
            var data = quoteReplyData;
            // If a newer render started during the quote request, this one stops before clearing
            // the list.
            if (tokenSource.IsCancellationRequested)
            {
                return;
            }

            this.BigListBox.Items.Clear();
            int index = 0;
            var dispatchPriorityNormal = DispatcherPriority.Background;
            foreach (var itemData in dataList)
            {
                for (int showIndex = -1; showIndex <= itemData.StockWarnMessageDataList.Count - 1; showIndex++)
                {
                    int rowIndex = showIndex;
                    var dispatchPriority = dispatchPriorityNormal;
                    if (index < 15)
                    {
                        dispatchPriority = DispatcherPriority.Send;
                    }

                    this.Dispatcher.BeginInvoke(dispatchPriority, new Action(() =>
                    {
                        // Checked again after building the row, because a newer render or hiding
                        // may happen between operations.
                        if (!this.IsVisible || tokenSource is { IsCancellationRequested: true })
                        {
                            return;
                        }

                        var rowItem = this.MakeListBoxItem(itemData, rowIndex, data);
                        if (!this.IsVisible || tokenSource is { IsCancellationRequested: true })
                        {
                            return;
                        }

                        this.BigListBox.Items.Add(rowItem);
                    }));
                    index++;
                }
            }

            // Runs before the queued rows are added, so the view starts at the top as they arrive.
            this.scrollViewer.ScrollToTop();
        }

        private ListBoxItem MakeListBoxItem(StockWarnMessageSecurityListData itemData, int index, Dictionary<Weldalio.Core.Security, Dictionary<Field, object>> data)
        {
            ListBoxItem listBoxItem = new ListBoxItem();
            StockWarnMessageSecurityListItem listItem = new StockWarnMessageSecurityListItem(itemData, index);
            // Index -1 is the group header: it takes no hits and has a top border, and its label
            // is filled with that security's quote fields or, if none were returned, with an empty
            // dictionary.
            if (index == -1)
            {
                listBoxItem.BorderThickness = new Thickness(0, 1, 0, 0);
                listBoxItem.Margin = new Thickness(10, 1, 10, 2);
                listBoxItem.Content = listItem;
                listBoxItem.IsHitTestVisible = false;
                if (data.TryGetValue(listItem.StockWarnMessageSecurityListItemHeaderLab?.Security, out var quoteFields))
                {
                    listItem.StockWarnMessageSecurityListItemHeaderLab?.UpdateData(quoteFields);
                }
                else
                {
                    Logger.Prompt("行情数据可能出现异常，采用兜底方案加载securityTag");
                    listItem.StockWarnMessageSecurityListItemHeaderLab?.UpdateData(new Dictionary<Field, dynamic>());
                }
            }
            else
            {
                listBoxItem.Content = listItem;
                listBoxItem.BorderThickness = new Thickness(0, 0, 0, 0);
                listBoxItem.Margin = new Thickness(10, 1, 10, 1);
            }

            listBoxItem.SetBorderBrushKey(BrushKeys.L2);

            return listBoxItem;
        }

        /// <summary>
        /// 0 puts the newest TouchTime first, 1 sorts by name, and 2 sorts the code as a string, so
        /// ordering is lexical; any other value leaves the list unchanged.
        /// </summary>
        private void SortMessageList(int v)
        {
            if (v == 0)
            {
                this.MainData = this.MainData.OrderByDescending(i => i.TouchTime).ToList();
            }
            else if (v == 1)
            {
                this.MainData = this.MainData.OrderBy(i => i.Name).ToList();
            }
            else if (v == 2)
            {
                this.MainData = this.MainData.OrderBy(i => i.Security.Code.ToString()).ToList();
            }
        }

        private void RefreshMessageListUI()
        {
            this.SortMessageList(this.comboBox.SelectedIndex);
            var index = WarnController.Instance.GetWarnMessageShowType();
            // Checking an unchecked button raises Button_Checked, which filters; an already
            // checked button raises nothing, so the filter is run directly.
            if (!this.FilterButtons[index].IsChecked.Value)
            {
                this.FilterButtons[index].IsChecked = true;
            }
            else
            {
                var val = this.searchBox.Text.Trim();
                this.MessageListDataFilter(val);
            }
        }


        /// <summary>
        /// Requests quotes for the distinct securities of the given groups, or of the whole cloud
        /// result list when none are given. An empty set returns an empty dictionary without making
        /// a request.
        /// </summary>
        private async Task<Dictionary<Weldalio.Core.Security, Dictionary<Field, dynamic>>> RequestListQuotionData(List<StockWarnMessageSecurityListData> dataList = null)
        {
            List<Weldalio.Core.Security> totalSecurities;
            if (dataList != null && dataList.Any())
            {
                totalSecurities = dataList.Select(cw => cw.Security).Distinct().ToList();
            }
            else
            {
                totalSecurities = this.CloudWarnResultDataList.Select(cw => cw.Security).Distinct().ToList();
            }

            Dictionary<Weldalio.Core.Security, Dictionary<Field, dynamic>> replyData = new Dictionary<Weldalio.Core.Security, Dictionary<Field, dynamic>>();
            if (!totalSecurities.Any())
            {
                return replyData;
            }

            try
            {
                // Header config fields are cast with as, so any field that is not a QuoteField
                // enters the request as null.
                List<QuoteField> requestFields = StockWarnMessageSecurityListItem.StockWarnMessageSecurityListItemHeaderConfigs.Select(config => config.Field as QuoteField)
                    .ToList();
                RealtimeReplyDataWithCache reply = new RealtimeReplyDataWithCache(
                    await NewProtocol.DataCenter.RequestRealTimeV2WithCache(totalSecurities,
                        requestFields).ConfigureAwait(false), requestFields);
                replyData = reply.Data;
            }
            catch (Exception e)
            {
                // On failure an empty dictionary is returned, and MakeListBoxItem falls back to
                // empty header data.
                Logger.Warning("预警消息列表股票头数据请求失败" + e.StackTrace);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo(nameof(WarnMessageWidget),
                        nameof(WarnMessageWidget.RequestListQuotionData), "预警消息列表股票头数据请求失败"),
                    e);
            }

            return replyData;
        }
    }
}
