/*
 * Lets the user choose up to OverlapHandler.MaxCount securities to overlay on the chart of
 * CurSecurity, and keeps the list, the stored configuration and the host chart in step. The whole
 * visual tree is built in code when the control first loads. Candidates come from four places: a
 * search box whose popup shows query results, a popup of recently added securities held in a
 * static dictionary, a panel of common indices and a watch-list panel. Every pick goes through
 * RaiseVarityOverlappingEvent. That method adds a row to resultListbox, persists the change
 * through OverlapHandler, refreshes the panel marks in SaveCurSecurityOverlap and tells the host
 * through NotifyHostEvent. resultListbox is the working copy that the count text and
 * _overlappedSecList are rebuilt from, and OverlapHandler must be assigned before Init runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using System.Windows.Input;
using System.Windows.Documents;
using Weldalio.UI;
using Weldalio.Sdk.Apm;
using Weldalio.Core.Protocols;
using System.Windows.Threading;
using static Weldalio.UI.Theme;

namespace Weldalio.DataVisualization.Component
{
    public partial class VarityOverlappingControl : UserControl, INewThemeColorChangedInterface, IOverlapFunction
    {
        #region Members
        /// <summary>
        /// One-shot timer for the recent-history popup. That popup opens with StaysOpen true so the
        /// opening click doesn't close it, and the tick switches StaysOpen back to false after one
        /// second so a later outside click can dismiss it.
        /// </summary>
        private DispatcherTimer m_tip_timer;
        /// <summary>
        /// Starts as BadSecurity. The CurSecurity setter ignores null or bad values, so once a
        /// valid security is set it can't be cleared back through the property.
        /// </summary>
        private Security _security = Security.BadSecurity;
        private Label _noResultLabel;
        private WeldalioSearchTextBox _inputBox;
        private ListBox optionListbox;
        private ListBox resultListbox;
        private TopMostPopup pop_up;
        private TextBlock _noneTxt;
        private TextBlock _overlappedTxt;
        private NewHeaderPanel _usualIndex;
        private NewHeaderPanel _watchList;
        private TextBlock _overlappingCount;
        /// <summary>
        /// Securities listed in the common-index panel, passed to _usualIndex.InitDataItems during
        /// setup.
        /// </summary>
        private readonly List<OverlapSecuritiy> _indexSecurityList;
        private string _currentLanguageID;
        /// <summary>
        /// Static, so every instance shares it. RaiseVarityOverlappingEvent records each
        /// successfully added security here with its name, and a repeated key only overwrites the
        /// name. The recent popup lists the last three entries in enumeration order.
        /// </summary>
        private static Dictionary<Security, string> dic_sec_to_name = new Dictionary<Security, string>();
        private Border br_tb;
        private Border br_listbox;
        /// <summary>
        /// Snapshot of the securities currently in resultListbox. SaveCurSecurityOverlap rebuilds
        /// it, LoadSecuritiesOverlap clears it, and it is handed to the watch-list panel when that
        /// panel is filled.
        /// </summary>
        private List<Security> _overlappedSecList = new List<Security>();
        /// <summary>
        /// Search results already added for the current query, used to drop duplicates by code and
        /// market. It is cleared before each reply is applied.
        /// </summary>
        private List<CodeListItem> _optionItems = new List<CodeListItem>();

        /// <summary>
        /// 输入提示框
        /// </summary>
        internal MildTip MildTip = null;

        /// <summary>
        /// whether show prompt text in input box
        /// </summary>
        private bool is_show_tip_text = false;

        /// <summary>
        /// Parts of the recent-history popup: border, header text, list and the panel that hosts
        /// them. They are reassembled into pop_up each time the empty input box is clicked.
        /// </summary>
        private readonly Border _brRecent;
        private readonly TextBlock _tbRecent;
        private readonly ListBox _listboxRecent;
        private readonly StackPanel _panelRecent;
        #endregion
        /// <summary>
        /// Only a valid security replaces the stored one. Callers that pass a bad value keep the
        /// previous CurSecurity, and LoadSecuritiesOverlap and SaveCurSecurityOverlap rely on that
        /// to decide whether to do anything.
        /// </summary>
        public Security CurSecurity
        {
            get { return _security; }
            set
            {
                if (!Security.IsNullOrBad(value))
                {
                    _security = value;
                }
            }
        }
        /// <summary>
        /// Passed into every OverlapHandler call and every event args, so it selects which chart
        /// kind's overlap configuration is read and written. It also decides whether a colour
        /// change publishes a candle replot.
        /// </summary>
        public bool IsTrend { get; set; }

        /// <summary>
        /// The host chart's callback. UpdatNotifyHostEvent replaces it wholesale, and every raise
        /// uses ?. so nothing happens while it is unset.
        /// </summary>
        public event ChartNotifyHostEventHandler NotifyHostEvent;

        private void OnInitalControl(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first makes the build run once. Without it, each later Loaded would
            // add a second tree and duplicate every handler.
            Loaded -= OnInitalControl;
            // Must come first: the layout code below dereferences the text blocks, borders, lists,
            // popup and panels that this call creates.
            InitalBaseControl();

            //tip timer
            m_tip_timer = new DispatcherTimer();
            _noResultLabel = new Label { Content = "没有匹配到合适的股票", Width = 206, BorderThickness = new Thickness(1) };
            Margin = new Thickness(12, 0, 12, 0);
            var panel = new DockPanel { LastChildFill = true };
            var mainGrid = new Grid();
            mainGrid.AddColumnsRows(3, 2);
            mainGrid.RowAt(0).Height = new GridLength(1, GridUnitType.Auto);
            mainGrid.ColumnAt(1).Width = new GridLength(32);
            // 色块
            panel.AddChild(InitOverlappColorControl(), Dock.Bottom);
            panel.AddChild(mainGrid, Dock.Bottom);
            Content = panel;

            // 添加指数
            var scroll = new ScrollViewer();
            var br = new Border { BorderThickness = new Thickness(1), Child = scroll }.SetBorderBrushKey(BrushKeys.L2);
            var stackPanel = new StackPanel { Orientation = Orientation.Vertical };
            scroll.Content = stackPanel;
            scroll.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            scroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            _noResultLabel.SetBackgroundKey("Brush.TipBackground");
            stackPanel.Children.Add(_usualIndex);
            stackPanel.Children.Add(_watchList);
            _usualIndex.InitDataItems(_indexSecurityList, false, null);
            _usualIndex.Expand();
            // A click in the common-index panel takes the same path as a click in the watch list,
            // which InitalBaseControl subscribes.
            _usualIndex.ClickHandler += AddOrMinusDataAsync;
            InitializeInputBox();
            SetDefaultInputBox();
            var grid = new Grid();
            grid.AddChild(_inputBox, 0, 0);
            mainGrid.AddChild(br, 0, 1);
            mainGrid.AddChild(grid, 0, 0);

            var applySecGrid = new DockPanel { LastChildFill = false };
            _overlappedTxt.SetFontSizeKey(FontKeys.Smaller);
            _overlappedTxt.Text = Languages.GetCurrentLanguageText(@"已叠加品种:");
            // Placeholder only. UpdateOverlapCount rewrites this text with the real count and
            // OverlapHandler.MaxCount.
            _overlappingCount.Text = "0/3";
            _overlappingCount.SetFontSizeKey(FontKeys.Smaller);
            applySecGrid.AddChild(_overlappedTxt, Dock.Left);
            applySecGrid.AddChild(_overlappingCount, Dock.Left);

            resultListbox.SetBackgroundKey(BrushKeys.Transparent);
            var stack = new StackPanel { Orientation = Orientation.Vertical };
            stack.Children.Add(resultListbox);
            stack.Children.Add(br_tb);
            _noneTxt.Text = Languages.GetCurrentLanguageText(@"暂无叠加品种");
            _noneTxt.SetFontSizeKey(FontKeys.Smaller);
            br_tb.Child = _noneTxt;
            br_tb.Visibility = Visibility.Visible;
            br_listbox.Child = stack;
            br_listbox.SetBackgroundKey("WeldalioWindow.Static.Background");
            br_listbox.SetBorderBrushKey(BrushKeys.L2);
            mainGrid.AddChild(applySecGrid, 2, 0);
            mainGrid.AddChild(br_listbox, 2, 1);
            //actually its a button
            var lsoBtn = new Button { VerticalAlignment = VerticalAlignment.Center };
            applySecGrid.AddChild(lsoBtn, Dock.Right);
            lsoBtn.SetContentKey("Charting.ClearOverlapSecurity");
            lsoBtn.set_text_tooltip("Charting.ClearOverlapSecurity");
            lsoBtn.SetFontSizeKey(FontKeys.Normal);
            var arrow = new WeldalioIcon("DrawingGroup.SwitchOver")
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                IconStretch = Stretch.None,
            };
            mainGrid.AddChild(arrow, 1, 1);

            // Clear-all does nothing when no rows exist. Otherwise it empties the rows, persists a
            // Reset for CurSecurity, refreshes the panel marks and tells the host to drop every
            // overlay, passing BadSecurity as the placeholder list.
            lsoBtn.Click += (c, y) =>
            {
                if (resultListbox.Items.Count == 0)
                    return;

                resultListbox.Items.Clear();
                UpdateOverlapCount();
                UpdateXmlDocument(OverlapOperation.Reset, CurSecurity);
                SaveCurSecurityOverlap(CurSecurity);
                if (resultListbox.Items.Count == 0)
                {
                    NotifyHostEvent?.Invoke(
                         EventType.OverlappingRemoveAll,
                         c,
                        new VarityOverlappingEventArgs(IsTrend, new List<Security> { Security.BadSecurity}, null, Security.BadSecurity, true)
                        );

                }
            };

            resultListbox.SelectionChanged += (br, cb) =>
            {
                // Clearing the selection on every change keeps rows from staying selected; rows
                // are acted on only through their delete button and title toggle.
                resultListbox.SelectedIndex = -1;
            };

            pop_up.Child = optionListbox;

            optionListbox.SetBorderBrushKey(BrushKeys.T2);

            // Runs one second after the recent popup opens, as set up in
            // OnPreviewMouseLeftButtonDown.
            m_tip_timer.Tick += new EventHandler((tickSender, tickArgs) =>
            {
                pop_up.StaysOpen = false;
                m_tip_timer.Stop();
            });

            IsVisibleChanged += (dg, dt) =>
            {
                // Becoming visible reloads everything without notifying the host. Hiding empties
                // the watch list at Background priority, so the clear runs after pending layout
                // work.
                if ((bool)dt.NewValue)
                {
                    Init(scroll, false);
                }
                else
                {
                    Dispatcher.BeginInvoke(new Action(() => { _watchList.Clear(); }), DispatcherPriority.Background);
                }
            };

            //添加MainWindow的快捷键实现,导致输入框收不到KEY的输入,这里加个PreviewKeyDown让VarityOverlappingControl收到
            PreviewKeyDown += (id, @if) =>
            {
                try
                {
                    // Enter commits from whichever popup list is visible, checking search results
                    // before the recent list. It uses the selected row, or the first row if none
                    // is selected, and only rows whose content is a KeyboardElfItem.
                    if (@if.Key == Key.Enter)
                    {
                        if (optionListbox.IsVisible && optionListbox.Items.Count > 0)
                        {
                            var item = optionListbox.SelectedItem as ListBoxItem;
                            if (item == null)
                                item = optionListbox.Items[0] as ListBoxItem;

                            if (item != null && item.Content is KeyboardElfItem)
                                RaiseVarityOverlappingEvent(item.Content as KeyboardElfItem);
                        }
                        else if (_listboxRecent.IsVisible && _listboxRecent.Items.Count > 0)
                        {
                            var item = _listboxRecent.SelectedItem as ListBoxItem;
                            if (item == null)
                                item = _listboxRecent.Items[0] as ListBoxItem;

                            if (item != null && item.Content is KeyboardElfItem)
                                RaiseVarityOverlappingEvent(item.Content as KeyboardElfItem);
                        }
                    }
                    else if (@if.Key == Key.Down)
                    {
                        // Down moves keyboard focus from the input box into the visible list.
                        OnHandleKeyDown();
                    }
                    else if (@if.Key == Key.ImeProcessed)
                    {
                        // While an IME is composing, the real key is in ImeProcessedKey. Letters,
                        // digits, numpad keys, Back, Enter and Delete pull focus to the input box,
                        // so typing anywhere in the control feeds the search.
                        if (@if.ImeProcessedKey >= Key.A && @if.ImeProcessedKey <= Key.Z ||
                            @if.ImeProcessedKey >= Key.D0 && @if.ImeProcessedKey <= Key.D9 ||
                            Weldalio.Sdk.KeyExtension.IsNumPad(@if.ImeProcessedKey) ||
                            @if.ImeProcessedKey == Key.Back ||
                            @if.ImeProcessedKey == Key.Enter ||
                            @if.ImeProcessedKey == Key.Delete)
                        {
                            _inputBox.Focus();
                        }
                    }
                    else if ((@if.Key >= Key.A && @if.Key <= Key.Z) ||
                             (@if.Key >= Key.D0 && @if.Key <= Key.D9) ||
                             (@if.Key >= Key.NumPad0 && @if.Key <= Key.NumPad9) ||
                             (@if.Key == Key.Back ||
                              @if.Key == Key.Enter ||
                              @if.Key == Key.Delete))
                    {
                        _inputBox.Focus();
                    }

                }
                catch (Exception ex)
                {
                    // Failures are reported to APM and logged instead of rethrown, so an exception
                    // here never escapes the key handler.
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                    {
                        WidgetName = "VarityOverlappingControl",
                        Business = "OnInitalControl"
                    }, ex);
                    Logger.Info(ex.Message);
                }
            };

            // Covers Enter while the search list itself has keyboard focus, using the same
            // selected-or-first rule as the preview handler.
            optionListbox.KeyDown += (lb, on) =>
            {
                if (on.Key == Key.Enter)
                {
                    if (optionListbox.IsVisible && optionListbox.Items.Count > 0)
                    {
                        var item = optionListbox.SelectedItem as ListBoxItem;
                        if (item == null)
                            item = optionListbox.Items[0] as ListBoxItem;

                        if (item != null && item.Content is KeyboardElfItem)
                            RaiseVarityOverlappingEvent(item.Content as KeyboardElfItem);
                    }
                }
            };//~optionListbox.KeyDown

            // Same Enter handling for the recent-history list when it has focus.
            _listboxRecent.KeyDown += (or, pe) =>
            {
                if (pe.Key == Key.Enter)
                {
                    if (_listboxRecent.IsVisible && _listboxRecent.Items.Count > 0)
                    {
                        var item = _listboxRecent.SelectedItem as ListBoxItem;
                        if (item == null)
                            item = _listboxRecent.Items[0] as ListBoxItem;
                        if (item != null && item.Content is KeyboardElfItem)
                            RaiseVarityOverlappingEvent(item.Content as KeyboardElfItem);
                    }
                }


            };//~_listboxRecent.KeyDown

            // The popup opens under the input box. StaysOpen false lets an outside click close it,
            // except while the recent-popup timer holds it open.
            pop_up.Placement = PlacementMode.Bottom;
            pop_up.StaysOpen = false;
            pop_up.PlacementTarget = _inputBox;
            // Subscribed only now, so theme and language refreshes run on later Loaded events
            // rather than this first one.
            Loaded += OnThemeColorLoaded;
            _noResultLabel.SetBackgroundKey(BrushKeys.F1);
            _tbRecent.SetBackgroundKey(BrushKeys.F1);
            _brRecent.SetBorderBrushKey(BrushKeys.T2);
            // Runs after every handler is wired. raiseEvent false loads the stored overlaps into
            // the list without asking the host to redraw.
            Init(scroll, false);
        }

        private void OnHandleKeyDown()
        {
            // Search results take precedence over the recent list, and either branch requires the
            // input box to have focus. The first row's Background is cleared so the T3 highlight
            // from QueryAndfillOptionsAsync doesn't remain next to the real selection.
            if (_inputBox.IsFocused && optionListbox.Items.Count > 0)
            {
                var item = optionListbox.Items[0] as ListBoxItem;
                item.Background = null;
                optionListbox.Focus();
                // A synthetic Down KeyDown, timestamp 0, is raised on the list after focusing it,
                // so the list moves its selection as if the key had been pressed there.
                var e = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Down) { RoutedEvent = KeyDownEvent };
                optionListbox.RaiseEvent(e);
            }
            else
            {
                if (_inputBox.IsFocused && _listboxRecent.Items.Count > 0 && _listboxRecent.IsVisible)
                {
                    (_listboxRecent.Items[0] as ListBoxItem).Background = null;
                    _listboxRecent.Focus();
                    var e = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Down) { RoutedEvent = KeyDownEvent };
                    _listboxRecent.RaiseEvent(e);
                }
                else
                {
                    Logger.Debug("VarityOverlappingControl: Miss the KeyDown Message");
                }
            }
        }

        /// <summary>
        /// scroll：滚动控件的内容
        /// </summary>
        private void Init(ScrollViewer scroll, bool raiseEvent)
        {
            // Full refresh in a fixed order: close the popup, reset the input, rebuild the
            // common-index panel from CounterpartSecurities, reload overlaps, scroll to the top,
            // then start filling the watch list.
            if (pop_up.IsOpen)
            {
                pop_up.IsOpen = false;
            }
            SetDefaultInputBox();
            UpdatePanelList();
            LoadSecuritiesOverlap(raiseEvent);
            scroll.ScrollToTop();

            // The returned Task is not awaited, so Init returns at once and the watch list fills
            // when the self-stock and name queries complete.
            InitExpandData();
        }

        private void AddOrMinusDataAsync(object sender, bool isMins)
        {
            // Only additions are handled. isMins true, a sender that isn't a NewDataItemPanel or a
            // Tag that isn't an OverlapSecuritiy are ignored. The panel entry is wrapped in a
            // KeyboardElfItem so it follows the same add path as a search result.
            if (sender is NewDataItemPanel datapanle && !isMins && datapanle.Tag is OverlapSecuritiy overlapSecuritiy)
            {
                var sec = overlapSecuritiy.Security;
                string name = overlapSecuritiy.SecurityName;
                var item = new KeyboardElfItem(resultListbox, this)
                {
                    code_item = new CodeListItem(sec.Market.ToString(), sec.Code.ToString(), name, sec.Code.ToString()),
                    DisplayName = GetDisplayName(overlapSecuritiy)
                };
                RaiseVarityOverlappingEvent(item);
            }
        }

        /// <summary>
        /// A null entry yields an empty string. CorrespondingMkt and CorrespondingIndustry get a
        /// fixed prefix with the name in parentheses, and every other kind shows the plain
        /// SecurityName.
        /// </summary>
        private string GetDisplayName(OverlapSecuritiy overlapSecuritiy)
        {
            var result = string.Empty;
            if (overlapSecuritiy == null) return result;
            result = overlapSecuritiy.SecurityName;

            switch (overlapSecuritiy.Kind)
            {
                case OverlapKind.CorrespondingMkt:
                    result = $"对应大盘({overlapSecuritiy.SecurityName})";
                    break;
                case OverlapKind.CorrespondingIndustry:
                    result = $"对应行业({overlapSecuritiy.SecurityName})";
                    break;
            }

            return result;
        }

        private string GetDisplayName(Security sec, string securityName)
        {
            var result = securityName;
            // If the security is one of the counterpart securities, that entry's kind and name
            // decide the text and the passed securityName is dropped. Otherwise securityName is
            // returned unchanged.
            var kp = OverlapHandler.CounterpartSecurities.FirstOrDefault(f => f.Security == sec);
            if (kp != null) result = GetDisplayName(kp);

            return result;
        }

        private void InitalBaseControl()
        {
            // Creates every control the layout in OnInitalControl depends on. Only the watch list
            // is hooked to AddOrMinusDataAsync here.
            _noneTxt = new TextBlock { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
            _overlappedTxt = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            br_tb = new Border();
            br_listbox = new Border();
            _inputBox = new WeldalioSearchTextBox
            {
                IconVisibleWhenFocus = true,
                ClearButtonVisible = Visibility.Visible,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Size = Weldalio.UI.Attach.WidgetSize.Normal
            };
            // Limits the search popup's list height to 160.
            optionListbox = new ListBox { MaxHeight = 160 };
            resultListbox = new ListBox();
            pop_up = new TopMostPopup { Focusable = true, IsActiovePop = false, Topmost = false };
            _overlappingCount = new TextBlock() { VerticalAlignment = VerticalAlignment.Center };

            _usualIndex = new NewHeaderPanel("常用") { Margin = new Thickness(3, 0, 0, 0) };
            _watchList = new NewHeaderPanel("自选股") { Margin = new Thickness(3, 0, 0, 0) };
            _watchList.ClickHandler += AddOrMinusDataAsync;
        }

        private void InitializeInputBox()
        {
            // Uppercasing typed text means the query and the stale-reply comparison in
            // QueryAndfillOptionsAsync both use the uppercased text.
            _inputBox.Margin = new Thickness(0, 5, 0, 5);
            _inputBox.HorizontalAlignment = HorizontalAlignment.Stretch;
            _inputBox.VerticalContentAlignment = VerticalAlignment.Center;
            _inputBox.CharacterCasing = CharacterCasing.Upper;
            _inputBox.TextWrapping = TextWrapping.Wrap;
            _inputBox.TextChanged += OnTextChanged;
            _inputBox.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            _inputBox.GotFocus += OnGotFocus;
            _inputBox.BorderThickness = new Thickness(1);
            _inputBox.SetBackgroundKey("PalleteBrush.Background.B1");
            _inputBox.SetFontSizeKey(FontKeys.Smaller);
            // When the popup closes with the box left empty, the placeholder state is restored so
            // the next focus or click is treated as a fresh start.
            pop_up.Closed += new EventHandler((sender, e) =>
            {
                if (string.IsNullOrEmpty(_inputBox.Text))
                {
                    SetDefaultInputBox();
                }
            });
        }

        private void OnTextChanged(object obj, TextChangedEventArgs e)
        {
            // Empty or whitespace text, including the clear done by SetDefaultInputBox, starts no
            // query. The popup is opened before querying so results appear in it as they arrive.
            if (!string.IsNullOrWhiteSpace(_inputBox.Text))
            {
                var query_key = _inputBox.Text;
                if (!pop_up.IsOpen)
                    pop_up.IsOpen = true;
                // Not awaited. Replies that are overtaken by newer typing are discarded inside the
                // query method.
                QueryAndfillOptionsAsync(query_key);
            }
        }

        private async Task QueryAndfillOptionsAsync(string query_key)
        {
            // An earlier empty result or the recent popup may have replaced the popup child, so
            // the option list is put back first.
            pop_up.Child = optionListbox;

            // The query text passes through Languages.GetSimplifiedStr before going to the data
            // centre.
            var dres = await NewProtocol.DataCenter.RequestQuerySecuritiesV2(Languages.GetSimplifiedStr(query_key));
            // Drops stale replies. For example, if "60" is sent and the text becomes "600" before
            // the reply arrives, the "60" reply is thrown away and only the "600" reply fills the
            // list.
            if (_inputBox.Text != query_key)
                return;
            optionListbox.Items.Clear();
            _optionItems.Clear();
            var reply = new CodeListReplyData(dres);

            FillOptionsFromCodeListItems(reply, query_key);
            // With no usable result, the popup shows the no-match label instead of an empty list.
            if (optionListbox.Items.Count == 0)
            {
                pop_up.Child = _noResultLabel;
                return;
            }
            (optionListbox.Items[0] as ListBoxItem).SetBackgroundKey(BrushKeys.T3);
        }


        private void FillOptionsFromCodeListItems(CodeListReplyData reply, string query_key)
        {
            // Entries repeating an earlier code and market_str in this reply are skipped. Each
            // kept entry gets its display name from a Security built by concatenating market_str
            // and code.
            if (reply.data.Count == 0) return;

            foreach (var option in reply.data)
            {
                // 检查是否重复
                var item = _optionItems.Find(x => x.code.Equals(option.code) && x.market_str.Equals(option.market_str));
                if (item == null)
                {
                    _optionItems.Add(option);
                    var li = new ListBoxItem
                    {
                        Content = new KeyboardElfItem(resultListbox, this)
                        {
                            code_item = option,
                            DisplayName = GetDisplayName(Security.FromString(option.market_str + option.code), option.name)
                        }
                    };

                    optionListbox.Items.Add(li);
                }
            }
        }

        private async Task InitExpandData()
        {
            // Futures markets are filtered out of the self-stock list before names are fetched.
            // Each returned security and name becomes a CustomStock entry for the watch-list
            // panel.
            var selfStockList = (await NewProtocol.SelfStock.Query()).Where(f => !f.Market.IsFuturesSelf()).ToList();
            var customDataDic = await OverlapHandler.RequestMultipleSecurityNameAsync(selfStockList);
            var selecetedSecurity = new List<OverlapSecuritiy>();
            foreach (var security in customDataDic)
            {
                selecetedSecurity.Add(new OverlapSecuritiy
                {
                    SecurityString = security.Key.ToString(),
                    SecurityName = security.Value,
                    Kind = OverlapKind.CustomStock
                });
            }
            _watchList.Expand();
            // The current _overlappedSecList is passed so the panel can reflect what is already
            // overlaid.
            _watchList.InitDataItems(selecetedSecurity, true, _overlappedSecList);
        }

        internal bool RaiseVarityOverlappingEvent(KeyboardElfItem option_item)
        {
            // The popup is closed and the input reset before any check, so the search UI is
            // cleared even when the add is rejected.
            pop_up.IsOpen = false;
            _inputBox.Text = "";
            SetDefaultInputBox();
            // The method returns false with no other change when is_find is set, when the list is
            // full, or when the pick equals CurSecurity. The last two cases show an error tip.
            if (option_item.is_find)
            {
                return false;
            }
            // With MaxCount 3 and three rows present, a fourth pick is refused here.
            if (resultListbox.Items.Count >= OverlapHandler.MaxCount)
            {
                MildTip = Weldalio.Sdk.TipControlExtension.ShowDefaultTipByText(UI.Controls.WeldalioWindow.GetParentWindow(this), UI.Controls.DirectionType.BIn,
                    UI.Attach.TipIconType.Error, Languages.GetCurrentLanguageText(@"已达叠加品种上限"), closeType: BubbleCloseType.Default);
                return false;
            }

            var curSec = new Security(option_item.code_item.market_str, option_item.code_item.code);
            if (curSec.Equals(CurSecurity))
            {
                MildTip = Weldalio.Sdk.TipControlExtension.ShowDefaultTipByText(UI.Controls.WeldalioWindow.GetParentWindow(this), UI.Controls.DirectionType.BIn,
                    UI.Attach.TipIconType.Error, Languages.GetCurrentLanguageText(@"叠加品种失败"), closeType: BubbleCloseType.Default);
                return false;
            }

            var secs = new List<Security> { curSec };
            var det = new Dictionary<Security, OverlapDetail>();
            var msg = new List<string>
            {
                option_item.code_item.name
            };
            var detail = new OverlapDetail
            {
                TitleMsg = msg
            };
            det.Add(curSec, detail);
            // The new row's index is the count before adding, so with two rows present it gets
            // index 2 and indices stay 0..Count-1.
            var item = new OverlappedControl.ResultListBoxItem(option_item.code_item.code,
                new Security(option_item.code_item.market_str, option_item.code_item.code),
                option_item.code_item.name,
                resultListbox.Items.Count,
                false)
            {
                DisplayName = option_item.DisplayName
            };
            resultListbox.Items.Add(item);
            UpdateOverlapCount();
            // Persisting the Add comes before the colour lookup, which reads OverlapColorDic. If
            // no entry exists there, TryGetValue leaves brushKey null and the detail carries no
            // colour.
            UpdateXmlDocument(OverlapOperation.Add, curSec, option_item.code_item.name);
            OverlapHandler.OverlapColorDic.TryGetValue(curSec, out string brushKey);
            detail.BrushKey = brushKey;
            // Refreshes the panel marks and _overlappedSecList from the rows now present.
            SaveCurSecurityOverlap(CurSecurity);
            OverlappedControl.ResultListBoxItem addedItem = item;
            NotifyHostEvent?.Invoke(
            EventType.OverlappingRequestDataUpdate,
            this,
            new VarityOverlappingEventArgs(IsTrend, secs, det, Security.BadSecurity, true)
            );

            // Delete removes the row, then renumbers the rest so indices stay contiguous. For
            // example, deleting index 1 from 0,1,2 leaves the others as 0,1. The Delete is then
            // persisted, the marks refreshed and the host told to remove that one overlay.
            addedItem.btn_delete.MouseLeftButtonDown += (sender, e) =>
            {
                resultListbox.Items.Remove(addedItem);
                UpdateOverlapCount();
                var rIndex = 0;
                foreach (var r in resultListbox.Items)
                {
                    (r as OverlappedControl.ResultListBoxItem).index = rIndex;
                    rIndex++;
                }
                UpdateXmlDocument(OverlapOperation.Delete, item.security);
                SaveCurSecurityOverlap(CurSecurity);
                NotifyHostEvent?.Invoke(
                    EventType.OverlappingRequestDataDelete,
                    this,
                    new VarityOverlappingEventArgs(IsTrend, new List<Security> { addedItem.security }, null, CurSecurity, true)
                    );
                pop_up.IsOpen = false;
                SetDefaultInputBox();
            };
            // The row reports true or false. True persists a TitleChange as Common and false as
            // Global, with the row's security and name.
            addedItem.IsCurrentStockChanged += (sender, e) => {
                var operateKind = e ? OverlapKind.Common : OverlapKind.Global;
                UpdateXmlDocument(OverlapOperation.TitleChange, item.security, item._name, operateKind);
            };

            // Records the pick in the shared recent history used by the input-box click popup.
            dic_sec_to_name[new Security(option_item.code_item.market_str, option_item.code_item.code)] = option_item.code_item.name;
            return true;
        }

        /// <summary>
        /// update custom stock data in labtabcontrol
        /// </summary>
        /// <param name="securityList"></param>
        private void UpdateLaptabControlUI(List<OverlapSecuritiy> securityList)
        {
            // Does nothing while hidden. It rebuilds resultListbox from the given list and skips
            // entries that lack a SecurityString or SecurityName.
            if (!IsVisible)
                return;
            resultListbox?.Items.Clear();
            var validList = securityList.Where(overlapSecurity => !string.IsNullOrEmpty(overlapSecurity.SecurityString) && !string.IsNullOrEmpty(overlapSecurity.SecurityName));
            var securityLib = validList.Select(overlapSecurity => overlapSecurity.Security).ToList();
            // An empty input list only leaves the rows cleared, pushes an empty mark list to both
            // panels and updates the count text.
            if (securityList.Count == 0)
            {
                if (resultListbox != null)
                {
                    _usualIndex?.SetImage(securityLib);
                    _usualIndex?.SetSpecialIndex(CurSecurity);
                    _watchList?.SetImage(securityLib);
                    UpdateOverlapCount();
                }
                return;
            }
            foreach (var overlapSecurity in validList)
            {
                if (resultListbox == null) continue;
                var code = overlapSecurity.Security;
                // Marks rows whose security appears in the automatic same-market list of the
                // current overlap info. ConvertToOverlapInfo is called again for each entry.
                var isSameMarketSecurity = OverlapHandler.ConvertToOverlapInfo(IsTrend, CurSecurity, true)
                    .AutomaticConfig.SameMarketSecurities.Any(f => f.Security.Equals(code));
                // The stored ColorIndex becomes the row's index here, unlike the add path, which
                // uses the row count.
                var item = new OverlappedControl.ResultListBoxItem(code.Code.ToString(), code, overlapSecurity.SecurityName, overlapSecurity.ColorIndex, isSameMarketSecurity)
                {
                    DisplayName = GetDisplayName(overlapSecurity)
                };
                resultListbox.Items.Add(item);
                // Same delete flow as the rows added in RaiseVarityOverlappingEvent, except that
                // the input is reset before the host is notified.
                item.btn_delete.MouseLeftButtonDown += (sender, e) =>
                {
                    resultListbox.Items.Remove(item);
                    UpdateOverlapCount();
                    var rIndex = 0;
                    foreach (var r in resultListbox.Items)
                    {
                        (r as OverlappedControl.ResultListBoxItem).index = rIndex;
                        rIndex++;
                    }
                    UpdateXmlDocument(OverlapOperation.Delete, item.security);
                    SaveCurSecurityOverlap(CurSecurity);
                    pop_up.IsOpen = false;
                    SetDefaultInputBox();
                    NotifyHostEvent?.Invoke(
                    EventType.OverlappingRequestDataDelete,
                    this,
                    new VarityOverlappingEventArgs(IsTrend, new List<Security> { item.security }, null, CurSecurity, true)
                    );
                };

                item.IsCurrentStockChanged += (sender, e) => {
                    var operateKind = e ? OverlapKind.Common : OverlapKind.Global;
                    UpdateXmlDocument(OverlapOperation.TitleChange, item.security, item._name, operateKind);
                };
                UpdateOverlapCount();
            }
            // Syncs the panel marks and _overlappedSecList with the rebuilt rows.
            SaveCurSecurityOverlap(CurSecurity);
        }

        /// <summary>
        /// 加载叠加品种并更新面板
        /// </summary>
        public void LoadSecuritiesOverlap(bool raiseEvent = true)
        {
            // When raiseEvent is true, the host is first told to drop every overlay so that the
            // set sent at the end replaces rather than adds to what is drawn.
            if (raiseEvent)
            {
                // notify the chart to remove all the overlapped security
                NotifyHostEvent?.Invoke(EventType.OverlappingRemoveAll,
                null,
                 new VarityOverlappingEventArgs(IsTrend, new List<Security> { Security.BadSecurity }, null, Security.BadSecurity, false)
                 );
            }
            // Cleared before the validity check, so an invalid CurSecurity leaves no stale list
            // behind.
            _overlappedSecList.Clear();
            if (CurSecurity == null || Security.IsNullOrBad(CurSecurity))
            {
                return;
            }

            List<Security> secs = new List<Security>();
            List<Security> overlapedSecs = new List<Security>();
            Dictionary<Security, OverlapDetail> olDet = new Dictionary<Security, OverlapDetail>();
            // Update the ListBox view
            try
            {
                var info = OverlapHandler.ConvertToOverlapInfo(IsTrend, CurSecurity, true);
                // The handler's OverlappedSecurities wins when it is non-empty. Otherwise the
                // stored ActuralOverlapedSecurities for this chart kind and security are used.
                var rList = OverlapHandler.OverlappedSecurities.Count > 0 ? OverlapHandler.OverlappedSecurities.ToList() : info.ActuralOverlapedSecurities.ToList();

                foreach (var overlapSecurity in rList)
                {
                    if (!string.IsNullOrEmpty(overlapSecurity.SecurityString) && !string.IsNullOrEmpty(overlapSecurity.SecurityName))
                    {
                        string sec = overlapSecurity.SecurityString;
                        // The first four characters are the market and the rest is the code. For
                        // example, a ten-character string gives a four-character market and a
                        // six-character code. A string shorter than four characters throws, and
                        // the catch below ends the whole load.
                        var market = sec.Substring(0, 4);
                        var code = sec.Substring(4);
                        var secName = overlapSecurity.SecurityName;
                        int tmpIndex = overlapSecurity.ColorIndex;
                        Security security = new Security(market, code);
                        // GetOverlapColor receives a copy of ColorIndex by ref, so any adjustment
                        // it makes doesn't change the entry's stored ColorIndex.
                        var colorBrushKey = OverlapHandler.GetOverlapColor(security, ref tmpIndex);
                        secs.Add(security);
                        overlapedSecs.Add(security);

                        // Removing before adding lets a repeated security in rList replace the
                        // earlier detail instead of throwing on a duplicate key.
                        olDet.Remove(security);
                        olDet.Add(security, new OverlapDetail { TitleMsg = new List<string> { secName }, OverlapLineHide = overlapSecurity.LineHide, BrushKey = colorBrushKey });
                        // Copying the counterpart's kind onto the entry makes GetDisplayName add
                        // the market or industry prefix when UpdateLaptabControlUI builds the row.
                        var counterSec = OverlapHandler.CounterpartSecurities.FirstOrDefault(c => c.Security == overlapSecurity.Security);
                        if (counterSec != null)
                            overlapSecurity.Kind = counterSec.Kind;
                    }
                }

                UpdateLaptabControlUI(rList);
                // The host is asked to fetch data only when raiseEvent is true and at least one
                // valid security was found.
                if (raiseEvent && secs.Any())
                {
                    NotifyHostEvent?.Invoke(
                        EventType.OverlappingRequestDataByCode,
                        this,
                        new VarityOverlappingEventArgs(IsTrend, secs, olDet, Security.BadSecurity, true)
                        );
                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "VarityOverlappingControl",
                    Business = "LoadSecuritiesOverlap"
                }, ex);
                Logger.Error(ex.ToString());
            }
        }

        public void UpdateOverlapCount()
        {
            // With no rows, the placeholder border is shown instead of the list.
            if (resultListbox.Items.Count == 0)
            {
                resultListbox.Visibility = Visibility.Collapsed;
                br_tb.Visibility = Visibility.Visible;
            }
            else
            {
                resultListbox.Visibility = Visibility.Visible;
                br_tb.Visibility = Visibility.Collapsed;
            }
            _overlappingCount.Inlines.Clear();
            // The count and the limit are separate runs so only the count can turn red. For
            // example, 3/3 with MaxCount 3 shows a red 3.
            Run countRun = new Run($"{resultListbox.Items.Count}");
            if (resultListbox.Items.Count == OverlapHandler.MaxCount)
                countRun.SetForegroundKey(BrushKeys.Red6);
            _overlappingCount.Inlines.Add(countRun);
            _overlappingCount.Inlines.Add(new Run($@"/{OverlapHandler.MaxCount}"));
        }

        public void RemoveOverLapSecurity(VarityOverlappingEventArgs args, Security Current_sec)
        {
            // Deletion requested from outside: the first security in args is persisted as deleted
            // and the same args are forwarded to the host. resultListbox is not changed here.
            Security sec = args.OverlappedSecurities.FirstOrDefault();
            UpdateXmlDocument(OverlapOperation.Delete, sec);
            NotifyHostEvent?.Invoke(EventType.OverlappingRequestDataDelete, this, args);
        }

        internal void AddOverLapSecurity(VarityOverlappingEventArgs args, Security Current_sec)
        {
            Security sec = args.OverlappedSecurities.FirstOrDefault();
            // The limit is checked against the handler's OverlappedSecurities rather than
            // resultListbox. At the limit the call returns without persisting or notifying.
            if(OverlapHandler.OverlappedSecurities.Count >= OverlapHandler.MaxCount)
            {
                return;
            }
            // OverlapDetailDic must hold the first security with at least one title entry, which
            // is used as the stored name.
            var msg = args.OverlapDetailDic[sec].TitleMsg;
            string secName = msg[0];
            UpdateXmlDocument(OverlapOperation.Add, sec, secName);
            OverlapHandler.OverlapColorDic.TryGetValue(sec, out string brushKey);
            // Fills the colour the handler recorded for the security, or null if none, into the
            // args before forwarding them.
            args.OverlapDetailDic[sec].BrushKey = brushKey;
            NotifyHostEvent?.Invoke(EventType.OverlappingRequestDataUpdate, this, args);
        }
        public void HideOverLapSecurityLine(VarityOverlappingEventArgs args, Security Current_sec)
        {
            // Persists the hidden state under the first security's title, then forwards the args
            // so the host hides that line.
            Security sec = args.OverlappedSecurities.FirstOrDefault();
            string secName = args.OverlapDetailDic[sec].TitleMsg[0];
            UpdateXmlDocument(OverlapOperation.LineHide, sec, secName);
            NotifyHostEvent?.Invoke(EventType.OverlappingLineHide, this, args);
        }
        public void ShowOverLapSecurityLine(VarityOverlappingEventArgs args, Security Current_sec)
        {
            // Mirror of HideOverLapSecurityLine: persists LineShow and forwards the args so the
            // host shows the line again.
            Security sec = args.OverlappedSecurities.FirstOrDefault();
            string secName = args.OverlapDetailDic[sec].TitleMsg[0];
            UpdateXmlDocument(OverlapOperation.LineShow, sec, secName);
            NotifyHostEvent?.Invoke(EventType.OverlappingLineShow, this, args);
        }
        /// <summary>
        /// 保存现势中品种叠加状态
        /// </summary>
        /// <param name="sec"></param>
        private void SaveCurSecurityOverlap(Security sec)
        {
            // Skipped while hidden. A null sec falls back to CurSecurity, and a bad one stops
            // here. Storage is written only through UpdateXmlDocument; this method rebuilds the
            // in-memory list and panel marks.
            if (!IsVisible)
                return;

            if (null == sec)
            {
                sec = CurSecurity;
            }

            if (Security.IsNullOrBad(sec))
                return;

            try
            {
                var secList = new List<Security>();
                foreach (var sItem in resultListbox.Items)
                {
                    var reItem = sItem as OverlappedControl.ResultListBoxItem;
                    if (reItem != null)
                    {
                        secList.Add(reItem.security);
                    }
                }
                // The field is replaced with a new list, not updated in place, then the same list
                // is pushed to both panels and sec is marked as the special index.
                _overlappedSecList = secList;
                _usualIndex?.SetImage(secList);
                _usualIndex?.SetSpecialIndex(sec);
                _watchList?.SetImage(secList);
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "VarityOverlappingControl",
                    Business = "SaveCurSecurityOverlap"
                }, ex);
                Logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// operate CurSecurityOverLapContainer without notification
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="sec"></param>
        /// <param name="securityName"></param>
        /// <param name="overlapKind"></param>
        private void UpdateXmlDocument(OverlapOperation operation, Security sec, string securityName = null, OverlapKind overlapKind=OverlapKind.Common)
        {
            // Every write is keyed by this control's IsTrend and CurSecurity, so changes apply to
            // the security being charted.
            OverlapHandler.UpdateXmlDocument(IsTrend, CurSecurity, operation, sec, securityName, overlapKind);
        }

        private void OnGotFocus(object obj, RoutedEventArgs e)
        {
            // The text is cleared only in placeholder state, so real typed text survives a
            // refocus.
            _inputBox.SetForegroundKey(BrushKeys.C2);
            if (is_show_tip_text)
            {
                _inputBox.Text = "";
                is_show_tip_text = false;
            }
        }

        private void SetDefaultInputBox()
        {
            // Clearing Text raises TextChanged, but OnTextChanged ignores empty text, so no query
            // starts. The flag marks the box as showing the placeholder.
            _inputBox.PreviewTextKey = "TextBoxPreviewText.InputCode";
            _inputBox.Text = "";
            is_show_tip_text = true;
        }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Hit-tests the click inside the input box to tell the clear button apart from the
            // text area.
            var inputElement = _inputBox.InputHitTest(e.GetPosition(_inputBox));
            if (inputElement != null)
            {
                var target = inputElement as DependencyObject;
                if (target is System.Windows.Shapes.Path)
                {
                    // A click on the Path named "close" resets the input, moves focus to the
                    // result list and marks the event handled so the box doesn't take focus.
                    if ((target as System.Windows.Shapes.Path).Name == "close")
                    {
                        SetDefaultInputBox();
                        resultListbox.Focus();
                        e.Handled = true;
                    }
                }
                else if (is_show_tip_text)
                {
                    // The recent popup opens only in placeholder state and only when some history
                    // exists.
                    if (dic_sec_to_name.Count <= 0)
                        return;

                    optionListbox.Items.Clear();
                    _panelRecent.Children.Clear();
                    _panelRecent.Children.Add(_tbRecent);
                    _brRecent.Child = _panelRecent;
                    _brRecent.Width = 210;
                    pop_up.Child = _brRecent;
                    _listboxRecent.Items.Clear();
                    _panelRecent.Children.Add(_listboxRecent);
                    // StaysOpen true keeps the popup from closing on this same click, and the
                    // timer below turns it off after one second. Stopping before restarting makes
                    // repeated clicks reset the one-second wait.
                    pop_up.StaysOpen = true;
                    pop_up.IsOpen = true;
                    pop_up.Width = 210;
                    _panelRecent.SetBackgroundKey(BrushKeys.F1);
                    m_tip_timer.Stop();
                    m_tip_timer.Interval = new TimeSpan(0, 0, 1);
                    m_tip_timer.Start();

                    _inputBox.Text = "";
                    is_show_tip_text = false;
                    // Skips all but the last three entries. For example, with 5 entries, times 0
                    // and 1 satisfy times+3<5 and are skipped, and entries 2, 3 and 4 are shown.
                    var times = 0;
                    foreach (var re in dic_sec_to_name)
                    {
                        if (times + 3 < dic_sec_to_name.Count)
                        {
                            times++;
                            continue;
                        }
                        Security sec = re.Key;
                        var item = new KeyboardElfItem(resultListbox, this)
                        {
                            code_item = new CodeListItem(
                        sec.Market.ToString(),
                        sec.Code.ToString(),
                        re.Value,
                        sec.Code.ToString()
                        ),
                            DisplayName = GetDisplayName(sec, re.Value)
                        };
                        var li = new ListBoxItem()
                        {
                            Content = item,
                            Padding = new Thickness(9,0,0,0)
                        };
                        _listboxRecent.Items.Add(li);
                        times++;
                    }

                    // Preselecting the first row makes Enter commit it without any arrow key.
                    if (_listboxRecent.Items.Count > 0)
                        _listboxRecent.SelectedIndex = 0;
                    // The flag is already false, so the resulting GotFocus leaves the text alone.
                    _inputBox.Focus();
                }
            }
        }


        #region INewThemeColorChangedInterface
        public string color_profile_name { get; set; }
        public IOverlapManager OverlapHandler { get; set; }
        public void OnThemeColorLoaded(object obj, EventArgs e)
        {
            // Acts only once the control is loaded, so the fields it touches exist.
            if (this.IsLoaded)
            {
                UpdateDisplayText();

                HandleThemeColorChanged();
            }

        }

        public void HandleThemeColorChanged()
        {
            // The background is reapplied only when the theme name differs from the last one
            // applied.
            if (this.color_profile_name != Theme.LastThemeName)
            {
                this.br_listbox.SetBackgroundKey("WeldalioWindow.Static.Background");
                this.color_profile_name = Theme.LastThemeName;
            }
        }
        #endregion

        private void UpdatePanelList()
        {
            // Requires OverlapHandler to be assigned, since its CounterpartSecurities are read
            // directly.
            _usualIndex.UpdatePanelList(OverlapHandler.CounterpartSecurities);
        }

        private void UpdateDisplayText()
        {
            // Returns early when the language hasn't changed since the last run. If the text
            // blocks don't exist yet, only the language id is recorded.
            if (_currentLanguageID == Weldalio.UI.Theme.Languages.CurrentLanguageID)
                return;
            if (_overlappedTxt != null)
            {
                _overlappedTxt.Text = Languages.GetCurrentLanguageText(@"已叠加品种:");
                _noneTxt.Text = Languages.GetCurrentLanguageText(@"暂无叠加品种");
                _noResultLabel.Content = Languages.GetCurrentLanguageText(@"没有匹配到合适的股票");
            }
            _currentLanguageID = Weldalio.UI.Theme.Languages.CurrentLanguageID;
        }

        public void  UpdatNotifyHostEvent(ChartNotifyHostEventHandler chartNotifyHostEventHandler)
        {
            // Assignment replaces every existing subscriber with this single handler.
            this.NotifyHostEvent = chartNotifyHostEventHandler;
        }

        /// <summary>
        /// 初始化叠加品种颜色图像
        /// </summary>
        /// <returns></returns>
        private Grid InitOverlappColorControl()
        {
            // Three colour buttons, one per overlap line setting, share one grid cell and are kept
            // apart by left, centre and right alignment.
            var colorPanel = new Grid() { Margin = new Thickness(0, 12, 0, 12) };
            var leftPanel = InitItemColorPanel("SettingDialog.NewTrend1", ChartConfig.Instance.ChartOperation.OverlapLineOne);
            var centerPanel = InitItemColorPanel("SettingDialog.NewTrend2", ChartConfig.Instance.ChartOperation.OverlapLineTwo);
            var rightPanel = InitItemColorPanel("SettingDialog.NewTrend3", ChartConfig.Instance.ChartOperation.OverlapLineThree);

            leftPanel.HorizontalAlignment = HorizontalAlignment.Left;
            centerPanel.HorizontalAlignment = HorizontalAlignment.Center;
            rightPanel.HorizontalAlignment = HorizontalAlignment.Right;
            colorPanel.Children.Add(leftPanel);
            colorPanel.Children.Add(centerPanel);
            colorPanel.Children.Add(rightPanel);

            return colorPanel;
        }

        private StackPanel InitItemColorPanel(string titleKey, CommonLine configLine)
        {
            // Tag holds the shared config line, so the visibility and colour handlers can read and
            // write it.
            var itemPanel = new StackPanel { Orientation = Orientation.Horizontal };
            var titleText = new TextBlock();
            titleText.set_ui_text(titleKey);

            var btnColor = new ColorOnlyButton { Tag = configLine, BrushKey = configLine.BrushKey, Margin = new Thickness(8, 0, 0, 00) };
            btnColor.BrushKeyChangedEvent += SelectColorControl_BrushKeyChanged;
            btnColor.IsVisibleChanged += ColorOnlyButton_IsVisibleChanged;
            itemPanel.Children.Add(titleText);
            itemPanel.Children.Add(btnColor);

            return itemPanel;
        }

        private void ColorOnlyButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // On becoming visible, the button reloads its colour from the config line so changes
            // made elsewhere appear.
            if ((bool)e.NewValue && sender is ColorOnlyButton colorButton)
            {
                if (colorButton.Tag is CommonLine line)
                {
                    colorButton.BrushKey = line.BrushKey;
                }
            }
        }

        /// <summary>
        /// 获取颜色变更后事件
        /// </summary>
        /// <param name="button"></param>
        /// <param name="brushKey"></param>
        private void SelectColorControl_BrushKeyChanged(ColorOnlyButton button, string brushKey)
        {
            // The chosen key is written to the shared ChartConfig line, then replots are
            // published. The candle replot is published only for non-trend charts, while the trend
            // replot and title-brush update are always published.
            if (button.Tag is CommonLine colorLine)
            {
                colorLine.BrushKey = brushKey;
                if (!IsTrend)
                {
                    AggregatorInstance.EventAggregator.Publisher(new CandleReplotEvent());
                }
                AggregatorInstance.EventAggregator.Publisher(new TrendReplotEvent());
                AggregatorInstance.EventAggregator.Publisher(new OverlapUpdateTitleBrushEvent());
            }
        }
    }
}
