/*
 * Shows the saved stock warning messages in a list grouped by security, with a search box,
 * All/Unread/Read filter buttons with counts, a sort combo box and a one-click read-all button.
 * The message data lives in NewStockWarnMessageDataInit.Instance, which this control reads and
 * reorders. Search text or filter changes run MessageListDataFilter, which computes the counts,
 * filters by read state and passes the result to MakeBiglistBox. MakeBiglistBox fetches quote data
 * for the section headers and then adds the rows through the dispatcher. Showing the control loads
 * the cloud result list from a per-user JSON file, and hiding it writes the list back.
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
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Util;
using VeldaFen;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;

namespace Weldalio.Sdk
{
    public class NewStockWarnMessageWidget : UserControl
    {
        /// <summary>
        /// Holds one header row per security (index -1) followed by one row per alert; it is
        /// rebuilt by MakeBiglistBox and walked by ReadAllMessage.
        /// </summary>
        private ListBox BigListBox;
        private DockPanel listPanel;
        private TextBlock listTopLeftLabel;
        private ComboBox comboBox;
        private StockWarnSearchTextBox searchBox;
        private Label readAllButton;
        /// <summary>
        ///  用于缓存的
        /// </summary>
        private CancellationTokenSource CancellationTokenSource;
        /// <summary>
        /// Reads and writes the singleton's list, so the order set by DataOrder is stored there,
        /// not kept per widget.
        /// </summary>
        private List<StockWarnMessageSecurityListData> MainData
        {
            get => NewStockWarnMessageDataInit.Instance.mainData;
            set => NewStockWarnMessageDataInit.Instance.mainData = value;
        }

        public List<StockWarnMessageData> CloudWarnResultDataList => NewStockWarnMessageDataInit.Instance.CloudWarnResultDataList;
        public List<ListBox> ListBoxList { get; set; } = new List<ListBox>();
        readonly ScrollViewerNonSpace scrollViewer = new ScrollViewerNonSpace() { HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, BorderThickness = new Thickness(0, 1, 0, 0) };
        /// <summary>
        /// Read-state filter: 0 is all, 1 is unread, 2 is read; it starts at unread, matching what
        /// MessageListUIRefresh selects.
        /// </summary>
        int messageReadFilter = 1;
        /// <summary>
        /// Filled in creation order (All, Unread, Read), so the index equals the tag;
        /// MessageListUIRefresh depends on index 1 being Unread.
        /// </summary>
        readonly List<WeldalioRadioButton> FilterButtons = new List<WeldalioRadioButton>();

        public NewStockWarnMessageWidget()
        {
            BorderThickness = new Thickness(1, 0, 0, 0);
            this.SetBorderBrushKey(BrushKeys.L2);

            DockPanel p = new DockPanel();
            p.AddChild(InitTopPanel(), Dock.Top);
            InitListPanel();
            p.AddChild(listPanel, Dock.Bottom);

            Content = p;

            // The file handler is added first, so on showing, the JSON is read before the feed
            // events are subscribed, and on hiding, the file is saved before they are
            // unsubscribed.
            IsVisibleChanged += NewStockWarnMessageWidgetIsVisibleChanged;
            IsVisibleChanged += (sender, e) =>
            {
                if (IsVisible)
                {
                    NewStockWarnMessageDataInit.UIReStartDataFeed += NewStockWarnMessageDataInit_UIReStartDataFeed;
                    NewStockWarnMessageDataInit.Instance.ReFreshAllTypeWarnMessageListCountEvent += ReFreshAllTypeWarnMessageListCount;
                }
                else
                {
                    NewStockWarnMessageDataInit.UIReStartDataFeed -= NewStockWarnMessageDataInit_UIReStartDataFeed;
                    NewStockWarnMessageDataInit.Instance.ReFreshAllTypeWarnMessageListCountEvent -= ReFreshAllTypeWarnMessageListCount;
                }
            };
        }

        private void NewStockWarnMessageDataInit_UIReStartDataFeed()
        {
            // Invoke runs the restart synchronously on the UI thread, so the event may be raised
            // from another thread, and the raiser waits until the list is rebuilt.
            Dispatcher.Invoke(() =>
            {
                ReStartDataFeed();
            });
        }

        private void NewStockWarnMessageWidgetIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each user has a separate file under the application folder's users directory.
            var path = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "CloudWarnResultDataList.json");

            try
            {
                // When shown, the file is opened read-only and created if it is absent. When
                // hidden, FileMode.Create truncates it so the new JSON replaces the old content.
                using var f = new FileStream(path, IsVisible ? FileMode.OpenOrCreate : FileMode.Create, IsVisible ? FileAccess.Read : FileAccess.ReadWrite);
                {
                    //存数据
                    if (!IsVisible)
                    {
                        // The two Warn updates run before the cloud list is serialized; their
                        // failures end up in the same catch and log.
                        Warn.UpdateWarnDataListToJson();
                        Warn.UpdateResultDataListToJson();
                        // Serializes clones of the entries, not the live objects; a null list
                        // serializes as JSON null.
                        var list = NewStockWarnMessageDataInit.Instance.CloudWarnResultDataList?.Select(t => t.Clone())?.ToList();
                        var s = JsonSerializer.Serialize(list);
                        var sWriter = new StreamWriter(f);
                        sWriter.WriteLine(s);
                        sWriter.Close();
                    }
                    else if (IsVisible)
                    {
                        //读取配置
                        if (f.Length < 1) return;
                        var sReader = new StreamReader(f);
                        var s = sReader.ReadToEnd();
                        sReader.Close();
                        NewStockWarnMessageDataInit.Instance.CloudWarnResultDataList = JsonSerializer.Deserialize<List<StockWarnMessageData>>(s);
                    }
                }
            }
            catch (Exception ex)
            {
                // The log names the step that failed, reading on show or storing on hide.
                var handle = IsVisible ? "读取" : "存储";
                Logger.Prompt($"预警消息状态本地存储失败:{handle}---异常原因:{ex}");
            }
        }

        private DockPanel InitTopPanel()
        {
            DockPanel topPanel = new DockPanel()
            {
                LastChildFill = false,
                Margin = new Thickness(10, 10, 0, 0)
            };

            //一键全部已读
            readAllButton = StockOther.MakeStockWarnButton();
            readAllButton.set_ui_text("StockWarn.OneClickRead");
            readAllButton.MouseLeftButtonDown += (sender, e) =>
            {
                ReadAllMessage();
            };

            searchBox = new StockWarnSearchTextBox()
            {
                Width = 150,
                PopTip = "代码/名称/条件",
                Height = 24
            };
            // Every keystroke refilters with textChanged true. An empty string then goes through
            // the search branch, where Contains("") matches every security, so all entries are
            // kept.
            searchBox.InputBox.TextChanged += (sender, e) =>
            {
                var val = searchBox.InputBox.Text.Trim();
                MessageListDataFilter(val, true);
            };
            topPanel.AddChild(searchBox, Dock.Left);

            // LastChildFill is false, so the read-all button stays at its own width on the right
            // instead of stretching.
            topPanel.AddChild(readAllButton, Dock.Right);
            return topPanel;
        }

        bool NameFirstSpellContains(StockWarnMessageSecurityListData data, string val)
        {
            if (string.IsNullOrEmpty(data.NameFirstSpell))
            {
                // The initials are computed once and cached on the shared data object, so later
                // searches reuse them.
                data.NameFirstSpell = PingYinHelper.GetFirstSpell(data.Name);
            }
            return data.NameFirstSpell.Contains(val);
        }

        /// <summary>
        /// 消息列表的搜索过滤
        /// </summary>
        /// <param name="val"></param>
        void MessageListDataFilter(string val, bool textChanged = false)
        {
            // Two passes: the search narrows MainData, the counts are taken, then the read filter
            // narrows the result for display.
            List<StockWarnMessageSecurityListData> dataList = new List<StockWarnMessageSecurityListData>();
            //类型Tab发生变化通知
            if (!textChanged && string.IsNullOrEmpty(val))
            {
                // Only a tab change with empty text skips the search, reusing the MainData list
                // itself.
                dataList = MainData;
            }
            else
            {
                var isEnch = NewStockWarnController.Instance.StringIsAllEnch(val);
                dataList = MainData?.Aggregate(dataList, (des, next) =>
                {
                    // A match on code, name, or initials (initials only when StringIsAllEnch is
                    // true for the input) keeps the whole security with all its alerts. For
                    // example, "600" against code 600519 keeps every alert of that stock.
                    if (next.Security.Code.ToString().Contains(val) || next.Name.Contains(val) || (isEnch && NameFirstSpellContains(next, val)))
                    {
                        des.Add(next);
                        return des;
                    }

                    // Otherwise only alerts whose trigger text contains the input survive, and
                    // they are placed in a new entry so the shared entry is not changed.
                    var alertsList = next.StockWarnMessageDataList?.Where(t => t.TouchText.Contains(val))?.Select(t => t)?.ToList();
                    if (alertsList == null || alertsList.Count <= 0)
                    {
                        return des;
                    }

                    des.Add(new StockWarnMessageSecurityListData
                    {
                        Security = next.Security,
                        Name = next.Name,
                        StockWarnMessageDataList = alertsList,
                        DataDto = next.DataDto,
                    });

                    return des;
                });
            }
            // Counts cover the search result before the read filter, so the tab labels don't
            // change when switching tabs.
            var testlist = dataList.SelectMany(i => i.StockWarnMessageDataList);
            var count1 = testlist.Count();
            var count2 = testlist.Count(i => i.IsRead);    //已读
            var count3 = testlist.Count(i => !i.IsRead);    //未读

            // The order is total, unread, read, matching button tags 0, 1 and 2, not the order the
            // counts were computed in.
            ReFreshAllTypeWarnMessageListCount(new List<int> { count1, count3, count2 });

            //过滤完再按过滤条件筛
            var dataList1 = new List<StockWarnMessageSecurityListData>();
            dataList1 = dataList?.Aggregate(dataList1, (des, next) =>
            {
                var alertsList = next.StockWarnMessageDataList?.Where(t => FilterCondition(t))?.Select(t => t)?.ToList();
                // Securities with no alert left after the read filter are dropped from the display
                // list.
                if (alertsList?.Count <= 0)
                {
                    return des;
                }
                des.Add(new StockWarnMessageSecurityListData
                {
                    Security = next.Security,
                    Name = next.Name,
                    StockWarnMessageDataList = alertsList,
                    DataDto = next.DataDto,
                });
                return des;
            });

            MakeBiglistBox(dataList1);
        }

        /// <summary>
        /// 过滤按是否已读过滤  0--全部，1--未读，2--已读
        /// </summary>
        /// <param name="stockWarnMessageData"></param>
        /// <returns></returns>
        private bool FilterCondition(StockWarnMessageData stockWarnMessageData)
        {
            // For example, filter 1 with IsRead false gives false == (1 == 2), which is true, so
            // the unread alert is shown; filter 2 inverts this.
            return messageReadFilter == 0 || (stockWarnMessageData.IsRead == (messageReadFilter == 2));
        }

        WeldalioRadioButton MakeFilterButton(string content, int tag)
        {
            WeldalioRadioButton b = new WeldalioRadioButton()
            {
                GroupName = "NewStockWarnMessageListFilterButton",
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                Padding = new Thickness(8, 0, 8, 0),
                Margin = new Thickness(0, 4, 0, 4),
                Tag = tag,
            };

            b.SetFontSizeKey(FontKeys.Smaller);

            b.Checked += Button_Checked;

            b.Content = content;
            FilterButtons.Add(b);
            return b;
        }

        void Button_Checked(object sender, RoutedEventArgs e)
        {
            // For a boxed int, GetHashCode returns the value itself, so this reads the tag and
            // accepts only 0 to 2.
            if (sender is WeldalioRadioButton b && (b.Tag.GetHashCode() >= 0) && (b.Tag.GetHashCode() < 3))
            {
                messageReadFilter = b.Tag.GetHashCode();

                var val = searchBox.InputBox.Text.Trim();
                // Keeps the current search text but passes textChanged false, so an empty search
                // box shows MainData unsearched.
                MessageListDataFilter(val);
            }
        }


        private void ReFreshAllTypeWarnMessageListCount(List<int> counts)
        {
            // Expects at least three counts ordered total, unread, read; with no unread messages
            // the read-all button is hidden.
            if (counts[1] == 0)
            {
                readAllButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                readAllButton.Visibility = Visibility.Visible;
            }

            FilterButtons.ForEach(button =>
            {
                var buttonTag = button.Tag;

                if (buttonTag is int)
                {
                    switch ((int)buttonTag)
                    {
                        case 0:
                            // Labels use localized text with full-width parentheses, for example
                            // "All（12）".
                            button.Content = $"{Languages.GetCurrentLanguageText("全部", false)}（{counts[0]}）";
                            break;
                        case 1:
                            button.Content = $"{Languages.GetCurrentLanguageText("未读", false)}（{counts[1]}）";
                            break;
                        case 2:
                            button.Content = $"{Languages.GetCurrentLanguageText("已读", false)}（{counts[2]}）";
                            break;
                        default:
                            button.Content = "--";
                            break;
                    }
                }
                else
                {
                    button.Content = "--";
                }
            });
        }

        void InitListPanel()
        {
            listPanel = new DockPanel();
            listPanel.AddChild(MakeListTopPanel(), Dock.Top);
            listPanel.AddChild(scrollViewer, Dock.Bottom);
            scrollViewer.SetBorderBrushKey(BrushKeys.L2);

            BigListBox = new ListBox()
            {
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Margin = new Thickness(-1, -3, 0, 0),
            };
            scrollViewer.Content = BigListBox;

            // Raises a new MouseWheel event with the same device, timestamp and delta from the
            // list box itself, so a bubbling copy starts there besides the original.
            BigListBox.PreviewMouseWheel += (sender, e) =>
            {
                MouseWheelEventArgs es = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = sender
                };
                (sender as System.Windows.Controls.ListBox)?.RaiseEvent(es);
            };


            listPanel.IsVisibleChanged += ListPanelIsVisibleChanged;
        }

        private void ListPanelIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Checks the widget's own visibility, not the panel's.
            if (IsVisible)
            {
                NewStockWarnMessageDataInit.Instance.ReStartDataFeed();
            }
            else
            {
                // Stopping only clears the search box. That fires TextChanged, but MakeBiglistBox
                // does nothing while hidden.
                StopDataFeed();
            }
        }

        DockPanel MakeListTopPanel()
        {
            DockPanel topPanel = new DockPanel()
            {
                LastChildFill = false,
                Margin = new Thickness(2, 7, 16, 2),
            };

            comboBox = new ComboBox()
            {
                BorderThickness = new Thickness(0),
                Padding = new Thickness(5, 2, 0, 0)
            };
            comboBox.SelectionChanged += ComboBoxSelectionChanged;
            // The item order must match DataOrder: index 0 is time, 1 is name, 2 is code.
            DockPanel comboBoxPanel = StockOther.MakeComboxPanel(new List<string> { "StockWarn.OrderByTime", "StockWarn.OrderByName", "StockWarn.OrderByCode" }, comboBox);

            topPanel.AddChild(MakeFilterButton("全部", 0), Dock.Left);
            topPanel.AddChild(StockOther.MakeSplitLine(12), Dock.Left);
            topPanel.AddChild(MakeFilterButton("未读", 1), Dock.Left);
            topPanel.AddChild(StockOther.MakeSplitLine(12), Dock.Left);
            topPanel.AddChild(MakeFilterButton("已读", 2), Dock.Left);
            topPanel.AddChild(comboBoxPanel, Dock.Right);
            return topPanel;
        }

        private void ComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changes made while hidden are not applied here; MessageListUIRefresh sorts by
            // SelectedIndex when the feed restarts.
            if (!IsVisible) return;

            //排序
            int v = (sender as ComboBox).SelectedIndex;
            DataOrder(v);

            var val = searchBox.InputBox.Text.Trim();
            MessageListDataFilter(val);
        }

        /// <summary>
        /// 一键全部已读
        /// </summary>
        private void ReadAllMessage()
        {
            // Only rows whose inner content is a StockWarnMessageListItem are marked and redrawn;
            // other rows, such as the headers, are skipped.
            foreach (var item in BigListBox.Items)
            {
                if (item is ListBoxItem container)
                {
                    if (container.Content is StockWarnMessageSecurityListItem securityItem)
                    {
                        if (securityItem.Content is StockWarnMessageListItem itemView)
                        {
                            if (itemView.Data.IsRead == false)
                            {
                                itemView.Data.IsRead = true;
                                itemView.ReadSet();
                            }
                        }
                    }
                }
            }

            // ToList takes the snapshot before the next line sets every entry to read.
            var list = NewStockWarnMessageDataInit.Instance.CloudWarnResultIsNotReadSecurities.ToList();
            NewStockWarnMessageDataInit.Instance.CloudWarnResultDataList.ForEach(i => i.IsRead = true);
            foreach (var item in list)
            {
                if (NewStockWarnController.Instance.ResultTriggered != null)
                {
                    // Raises ResultTriggered once per snapshotted security, with ImageType.None.
                    NewStockWarnController.Instance.ResultTriggered(this, new AlertEventArgs(item, ImageType.None));
                }
            }

            StockWarn.GetInstance.WarnFlashingtimer.Stop();
            // With everything read, the counts become total, 0, total, which also hides this
            // button. The rows are not rebuilt, so under the Unread filter they stay shown until
            // the next filter pass.
            ReFreshAllTypeWarnMessageListCount(new List<int>()
            {
                NewStockWarnMessageDataInit.Instance.CloudWarnResultDataList.Count,
                0,
                NewStockWarnMessageDataInit.Instance.CloudWarnResultDataList.Count
            });
        }

        private async void MakeBiglistBox(List<StockWarnMessageSecurityListData> dataList = null)
        {
            if (!IsVisible)
            {
                return;
            }

            //请求缓存结束
            CancellationTokenSource?.Cancel();
            // Cancelling the previous source stops any earlier build that is still waiting on
            // quote data or has rows queued. The local copy lets the checks below keep testing
            // this call's source after a newer call replaces the field.
            CancellationTokenSource = new CancellationTokenSource();
            var tokenSource = CancellationTokenSource;

            if (dataList == null)
            {
                dataList = MainData;
            }

            var data = await RequestListQuotionData(dataList);

            // A newer call started while the quotes were loading, so this result is dropped before
            // the list is cleared.
            if (tokenSource.IsCancellationRequested)
            {
                return;
            }

            BigListBox.Items.Clear();

            var delayTime = 0;   //延迟时间
            foreach (var itemData in dataList)
            {
                // Starting at -1 queues a header row before each security's alerts, giving Count +
                // 1 rows per security.
                for (int index = -1; index <= itemData.StockWarnMessageDataList.Count - 1; index++)
                {
                    var index1 = index;

                    //渲染优先权，让窗口先出来
                    DispatcherPriority dp = DispatcherPriority.Background;

                    // The first 15 rows are queued at Send priority and the rest at Background.
                    // For example, with two securities of 3 and 20 alerts, rows 0 to 14 cover the
                    // first security's 4 rows plus the second's header and 10 alerts, and the last
                    // 10 alerts come later.
                    if (delayTime < 15)
                    {
                        dp = DispatcherPriority.Send;
                    }

                    Dispatcher.BeginInvoke(
                        dp,
                        new Action(
                            () =>
                            {
                                // Queued callbacks run later, so each one checks visibility and
                                // cancellation again before and after building its row; a
                                // superseded build adds nothing more.
                                if (IsVisible == false || tokenSource?.IsCancellationRequested == true)
                                {
                                    return;
                                }

                                var listBoxItem1 = MakeListBoxItem(itemData, index1, data);

                                // 再次判断是否需要处理此次请求
                                if (IsVisible == false || tokenSource?.IsCancellationRequested == true)
                                {
                                    return;
                                }

                                BigListBox.Items.Add(listBoxItem1);
                            }));
                    delayTime++;
                }
            }
            // Runs right after queueing, before the queued rows have been added.
            scrollViewer.ScrollToTop();
        }

        private ListBoxItem MakeListBoxItem(StockWarnMessageSecurityListData itemData, int index, Dictionary<Security, Dictionary<Field, object>> data)
        {
            ListBoxItem listBoxItem = new ListBoxItem();

            StockWarnMessageSecurityListItem stockWarnMessageSecurityListItem = new StockWarnMessageSecurityListItem(itemData, index);
            if (index == -1)
            {
                listBoxItem.BorderThickness = new Thickness(0, 1, 0, 0);
                listBoxItem.Margin = new Thickness(10, 1, 10, 2);
                listBoxItem.Content = stockWarnMessageSecurityListItem;
                // Header rows take no hit testing, so they cannot be clicked or selected.
                listBoxItem.IsHitTestVisible = false;

                // Header quotes are looked up by the header's security. A miss, for example after
                // a failed request returned an empty dictionary, falls back to an empty field set.
                if (data.TryGetValue(stockWarnMessageSecurityListItem.StockWarnMessageSecurityListItemHeaderLab?.Security, out var lineData))
                {
                    stockWarnMessageSecurityListItem.StockWarnMessageSecurityListItemHeaderLab?.UpdateData(lineData);
                }
                else
                {
                    //理论上来说理此表必有值
                    Logger.Prompt("行情数据可能出现异常，采用兜底方案加载securityTag");
                    stockWarnMessageSecurityListItem.StockWarnMessageSecurityListItemHeaderLab?.UpdateData(new Dictionary<Field, object>());
                }
            }
            else
            {
                listBoxItem.Content = stockWarnMessageSecurityListItem;
                listBoxItem.BorderThickness = new Thickness(0, 0, 0, 0);
                listBoxItem.Margin = new Thickness(10, 1, 10, 1);
            }
            listBoxItem.SetBorderBrushKey(BrushKeys.L2);
            return listBoxItem;
        }

        /// <summary>
        /// 1.时间排序（按条件触发的时间）
        /// 2.名称排序（按条件触发的名称）
        /// 3.代码排序（按条件触发的股票代码）
        /// </summary>
        /// <param name="v"></param>
        private void DataOrder(int v)
        {
            if (v == 0) //时间排序（按条件触发的时间）
            {
                // Time sort is newest first; name and code sorts are ascending, code by its string
                // form. Any other index, such as -1 with no selection, leaves the order unchanged.
                MainData = MainData.OrderByDescending(i => i.TouchTime).ToList();
            }
            else if (v == 1)  //名称排序（按条件触发的名称）
            {
                MainData = MainData.OrderBy(i => i.Name).ToList();
            }
            else if (v == 2) //代码排序（按条件触发的股票代码）
            {
                MainData = MainData.OrderBy(i => i.Security.Code.ToString()).ToList();
            }
        }

        private void MessageListUIRefresh()
        {
            DataOrder(comboBox.SelectedIndex);
            // Always switches to the Unread tab. Checking it fires Button_Checked, which filters;
            // if it is already checked no Checked event fires, so the filter runs directly.
            if (!FilterButtons[1].IsChecked.Value)
            {
                FilterButtons[1].IsChecked = true;
            }
            else
            {
                var val = searchBox.InputBox.Text.Trim();
                MessageListDataFilter(val);
            }
        }

        /// <summary>
        /// 请求整个列表数据
        /// </summary>
        private async Task<Dictionary<Security, Dictionary<Field, object>>> RequestListQuotionData(List<StockWarnMessageSecurityListData> dataList = null)
        {
            List<Security> securities = new List<Security>();
            if (dataList != null && dataList.Any())
            {
                // Duplicate securities are requested once.
                securities = dataList?.Select(cw => cw.Security).Distinct().ToList();
            }
            else
            {
                // A null or empty list falls back to every security in the cloud result list.
                securities = CloudWarnResultDataList.Select(cw => cw.Security).Distinct().ToList();
            }

            //没有数据返回，空字典表示
            Dictionary<Security, Dictionary<Field, object>> replyData = new Dictionary<Security, Dictionary<Field, object>>();
            // With no securities, no request is made and the empty dictionary is returned.
            if (!securities.Any()) return replyData;
            try
            {
                //请求预警消息列表股票头的数据
                var requestFields = StockWarnMessageSecurityListItem.StockWarnMessageSecurityListItemHeaderConfigs.Select(config => config.Field as QuoteField).ToList();

                var result = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(securities, requestFields), requestFields);

                replyData = result.Data;
            }
            catch (Exception e)
            {
                // On failure only the stack trace is logged, and the empty dictionary sends every
                // header to the fallback in MakeListBoxItem.
                Logger.Warning("预警消息列表股票头数据请求失败" + e.StackTrace);
            }

            return replyData;


        }

        public void StartDataFeed()
        {
            // Hidden widgets skip the refresh; showing the list panel triggers a restart again.
            if (!IsVisible) return;
            MessageListUIRefresh();
        }

        public void StopDataFeed()
        {
            searchBox.InputBox.Text = "";
        }

        public void ReStartDataFeed()
        {
            // Clearing the search first means the refresh after it shows the whole list on the
            // Unread tab.
            StopDataFeed();
            StartDataFeed();
        }
    }
}
