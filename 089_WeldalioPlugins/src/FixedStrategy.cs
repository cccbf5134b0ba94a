/*
 * Pins a chart to one security that the user picks in a search popup. OnLoadedHandler applies the
 * security stored in the context's FixSecurity string. OnSwitchHandler builds the popup on first
 * use, resets it and focuses the search box. Each text change starts an asynchronous query, and
 * the reply fills the list with MiniChartKeyboardElfItem rows, or shows a no-result label when the
 * reply is empty. A pick can come from a mouse click on a row, Enter on the list, or Enter in the
 * search box, which takes the first row. Every pick calls CheckStrategy, applies the security,
 * stores its string back into FixSecurity and closes the popup.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.Plugins
{
    public class FixedStrategy : BaseStrategy
    {
        #region 字段
        /// <summary>
        /// Created on the first OnSwitchHandler call and reused on every later switch.
        /// </summary>
        private Popup _popup;
        /// <summary>
        /// Assigned inside CreateSearchPopup, so it stays null until the popup has been built.
        /// </summary>
        private WeldalioSearchTextBox _weldalioSearchBox;
        /// <summary>
        /// One list shared by all searches. Its items are cleared and rebuilt from each accepted
        /// query reply.
        /// </summary>
        private readonly ListBox _optionListBox;
        /// <summary>
        /// Starts true and is cleared on the first focus, so the focus handler empties the box only
        /// once.
        /// </summary>
        private bool _isShowTipText;
        /// <summary>
        /// Shares the list's grid cell and is shown in its place when a query returns no rows.
        /// </summary>
        private readonly Label _noResultLabel;

        #endregion
        #region 构造函数
        public FixedStrategy(IStrategyContext strategyContext) : base(strategyContext)
        {
            // Hidden rather than collapsed until results arrive, so it keeps its layout space
            // inside the grid.
            _optionListBox = new ListBox
            {
                Visibility = Visibility.Hidden,
                MaxHeight = 400,
                BorderThickness = new Thickness(1),
                VerticalAlignment = VerticalAlignment.Stretch,
            };

            _isShowTipText = true;
            _noResultLabel = new Label
            {
                Visibility = Visibility.Collapsed,
            };
            // Identifies this strategy to CheckStrategy on every pick path below.
            _analysisChartType = AnalysisChartType.Fixed;
            _noResultLabel.set_ui_text("GlobalIndex.NoResult");
        }
        #endregion

        #region 实现

        /// <summary>
        /// 策略函数句柄
        /// </summary>
        public override void OnLoadedHandler()
        {
            // Rebuilds a Security from the FixSecurity string that the pick handlers write with
            // security.ToString(), then applies it to the context.
            _strategyContext?.SetStrategySecurity(new Security(_strategyContext?.FixSecurity));
        }

        /// <summary>
        /// 标的变更处理
        /// </summary>
        public override void OnSwitchHandler()
        {
            // The popup is built lazily on first switch; CreateSearchPopup also assigns
            // _weldalioSearchBox, so the lines below depend on this running first.
            _popup ??= new Popup()
            {
                Width = 230,
                Height = 400,
                PlacementTarget = _strategyContext?.TargetElement,
                Placement = PlacementMode.Center,
                StaysOpen = false,
                Child = new Border()
                {
                    Background = Brushes.LightGray,
                    Child = CreateSearchPopup(),
                },
            };

            // Clears the previous results and query on every opening, so an earlier search does
            // not reappear.
            _optionListBox.Items.Clear();
            _noResultLabel.Visibility = Visibility.Collapsed;
            // Setting empty text raises OnSearchTextBoxTextChange, and its whitespace branch hides
            // the list.
            _weldalioSearchBox.Text = "";

            // Because StaysOpen is false, a click outside the popup closes it. The close button
            // and each pick handler close it explicitly.
            _popup.IsOpen = true;
            _weldalioSearchBox.Focus();
        }

        /// <summary>
        /// Left empty: the pinned security changes only through this popup's pick handlers.
        /// </summary>
        public override void OnSecurityChangeHandler()
        {
        }

        #endregion


        /// <summary>
        /// 搜索面板
        /// </summary>
        /// <returns></returns>
        private Border CreateSearchPopup()
        {
            // Builds a header with a hint and a close button, then the search box, then a one-row
            // grid that overlays the result list and the no-result label. The outer border is
            // returned as the popup's content.
            Border mainBorder = new Border()
            {
                BorderThickness = new Thickness(1),
            }.SetBorderBrushKey(BrushKeys.L3);
            DockPanel parentDockPanel = new DockPanel()
            {
                Width = 230,
                Height = 400,
                LastChildFill = false
            }.SetBackgroundKey(BrushKeys.F1);
            #region ---------------Header--------------
            DockPanel headerPanel = new DockPanel()
            {
                LastChildFill = false
            }.SetBackgroundKey(BrushKeys.F2);
            TextBlock hintKeyTextBlock = new TextBlock()
            {
                Padding = new Thickness(8, 4, 4, 4)
            }.set_ui_text("GlobalIndex.SearchDesignedSecurity");
            headerPanel.AddChild(hintKeyTextBlock, Dock.Left);

            WeldalioIconButton closeIconButton = new WeldalioIconButton()
            {
                Padding = new Thickness(4, 4, 8, 4),
                GeometryKey = "DrawingGroup.CloseBtn",
                Cursor = Cursors.Arrow
            };
            closeIconButton.Click += (s, e) =>
            {
                _popup.IsOpen = false;
            };
            headerPanel.AddChild(closeIconButton, Dock.Right);
            parentDockPanel.AddChild(headerPanel, Dock.Top);
            #endregion

            // Assigning the field here is what makes OnSwitchHandler's later use of
            // _weldalioSearchBox valid.
            _weldalioSearchBox = new WeldalioSearchTextBox()
            {
                Width = 230,
                Size = WidgetSize.Size,
                PreviewTextKey = "GlobalIndex.CodeOrName"
            };
            parentDockPanel.AddChild(_weldalioSearchBox, Dock.Top);

            // Both controls sit in row 0, so their visibility settings alone decide which one the
            // user sees.
            Grid grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition());
            Grid.SetRow(_optionListBox, 0);
            Grid.SetRow(_noResultLabel, 0);
            grid.Children.Add(_optionListBox);
            grid.Children.Add(_noResultLabel);

            parentDockPanel.AddChild(grid, Dock.Top);

            // Typed letters become upper case before queries are sent; for example, typing "pa"
            // queries "PA".
            _weldalioSearchBox.CharacterCasing = CharacterCasing.Upper;
            _weldalioSearchBox.TextWrapping = TextWrapping.Wrap;
            // Two PreviewKeyDown handlers are attached to the same box, this one and
            // OnSearchTextBoxInputKeyDown further down. Both run for every key, in the order they
            // were attached.
            _weldalioSearchBox.PreviewKeyDown += OnSearchTextBoxKeyDown;
            _weldalioSearchBox.TextChanged += OnSearchTextBoxTextChange;
            _weldalioSearchBox.LostFocus += OnSearchTextBoxLoseFocus;
            _weldalioSearchBox.GotFocus += OnSearchTextBoxGotFocus;

            _optionListBox.SetBorderBrushKey(BrushKeys.L3);
            // Selects the first row if the list already has items when it loads.
            _optionListBox.Loaded += (sender, e) =>
            {
                if (_optionListBox.Items.Count > 0)
                {
                    _optionListBox.SelectedIndex = 0;
                }
            };
            // Enter on the list applies the selected row, following the same steps as a mouse
            // click on a row.
            _optionListBox.KeyDown += (sender, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    // Only rows built by FillOptionsFromCodeListItems pass this check; any other
                    // selection is ignored.
                    if (_optionListBox.SelectedItem is not ListBoxItem listBoxItem ||
                        listBoxItem.Content is not MiniChartKeyboardElfItem element)
                    {
                        return;
                    }

                    CodeListItem item = element.CodeItem;
                    // CheckStrategy runs before the security is applied, the same order used by
                    // the other pick paths.
                    _strategyContext?.CheckStrategy(_analysisChartType);
                    Security security = new(item.market_str, item.code);
                    _strategyContext?.SetStrategySecurity(security);
                    if (_strategyContext != null)
                    {
                        _strategyContext.FixSecurity = security.ToString(); ;
                    }
                    _popup.IsOpen = false;
                }
            };
            _weldalioSearchBox.PreviewKeyDown += OnSearchTextBoxInputKeyDown;
            mainBorder.Child = parentDockPanel;
            return mainBorder;
        }


        #region 方法
        /// <summary>
        /// 搜索框获取焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSearchTextBoxGotFocus(object obj, RoutedEventArgs e)
        {
            // Empties the box only on the first focus since construction. Later focuses keep
            // whatever was typed.
            if (_isShowTipText)
            {
                _weldalioSearchBox.Text = "";
                _isShowTipText = false;
            }
            // Marks the routed event handled so handlers further along its route do not receive
            // it.
            e.Handled = true;
        }

        /// <summary>
        /// 搜索框失去焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSearchTextBoxLoseFocus(object obj, RoutedEventArgs e)
        {
            // Keeps the text while results are visible, for example when the Down key moves focus
            // to the list. Otherwise it clears the query.
            if (_optionListBox.IsVisible) { return; }
            _weldalioSearchBox.Text = "";
        }

        /// <summary>
        /// 搜索框文本编辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnSearchTextBoxTextChange(object obj, TextChangedEventArgs e)
        {
            // Whitespace-only text hides the list without querying. The no-result label's
            // visibility is not changed here.
            if (!string.IsNullOrWhiteSpace(_weldalioSearchBox.Text))
            {
                string searchString = _weldalioSearchBox.Text;
                await QueryAndFillOptions(searchString);
            }
            else
            {
                _optionListBox.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 搜索框键盘上键事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSearchTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            /* 简化单搜索框解决与键盘精灵联动点击切换不兼容问题;
             * 复用键盘精灵代码逻辑,重构为精简的搜索界面 */
            if (_weldalioSearchBox.IsFocused && e.Key == Key.Down && _optionListBox.Items.Count > 0)
            {
                (_optionListBox.Items[0] as ListBoxItem).Background = null;
                // The first row's highlight is removed just before this. Focus then moves to the
                // list, and a synthetic Down key raised on it lets the list's own key handling
                // move the selection.
                _optionListBox.Focus();
                KeyEventArgs newKeyArgs = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Down)
                {
                    RoutedEvent = UIElement.KeyDownEvent
                };
                _optionListBox.RaiseEvent(newKeyArgs);
            }
        }

        /// <summary>
        /// 查询结果，并填充到列表框中
        /// </summary>
        private async Task QueryAndFillOptions(string query_key)
        {
            // The query text passes through GetSimplifiedStr before it is sent; the reply is
            // wrapped in CodeListReplyData.
            CodeListReplyData reply = new(await NewProtocol.DataCenter.RequestQuerySecuritiesV2(
                Languages.GetSimplifiedStr(query_key), ""));
            // Drops stale replies. If the box now reads "ABC" when the reply for "AB" arrives,
            // that reply is discarded and the newer query's reply fills the list instead.
            if (query_key != _weldalioSearchBox.Text) { return; }
            FillOptionsFromCodeListItems(reply);
        }

        /// <summary>
        /// 根据代码列表填充下拉框选项
        /// </summary>
        private void FillOptionsFromCodeListItems(CodeListReplyData reply)
        {
            // Replaces every row on each accepted reply; results are never appended.
            _optionListBox.Items.Clear();
            int i = 0;

            foreach (CodeListItem option in reply.data)
            {
                MiniChartKeyboardElfItem item = new()
                {
                    CodeItem = option
                };
                // Each row's click handler captures its own option, so a click picks exactly the
                // security that row shows.
                item.MouseLeftButtonDown += (s, e) =>
                {
                    _strategyContext?.CheckStrategy(_analysisChartType);
                    Security security = new(option.market_str, option.code);
                    _strategyContext?.SetStrategySecurity(security);
                    if (_strategyContext != null)
                    {
                        _strategyContext.FixSecurity = security.ToString();
                    }
                    _popup.IsOpen = false;
                };

                ListBoxItem listBoxItem = new()
                {
                    Content = item,
                };

                _optionListBox.Items.Add(listBoxItem);
                // Only the first row gets the T2 background, marking the row that Enter in the
                // search box will pick.
                if (i == 0)
                {
                    listBoxItem.SetBackgroundKey(BrushKeys.T2);
                }
                i++;
                // Enter on a row also clears the search text (see OnSearchListBoxKeyDown).
                listBoxItem.KeyDown += OnSearchListBoxKeyDown;
            }

            // An empty reply collapses the list and shows the no-result label; any rows do the
            // reverse.
            if (reply.data.Count == 0)
            {
                _optionListBox.Visibility = Visibility.Collapsed;
                _noResultLabel.Visibility = Visibility.Visible;
            }
            else
            {
                _optionListBox.Visibility = Visibility.Visible;
                _noResultLabel.Visibility = Visibility.Collapsed;
            }
        }

        private void OnSearchListBoxKeyDown(object obj, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Clearing the text raises the text-changed handler, whose empty branch hides the
                // list.
                _weldalioSearchBox.Text = "";
            }

        }

        /// <summary>
        /// Enter picks row 0 when results are visible. Letter, digit, numpad, Backspace, Enter and
        /// Delete keys, including those reported as ImeProcessed, send focus back to the search
        /// box.
        /// </summary>
        private void OnSearchTextBoxInputKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter with no visible rows falls through and does nothing.
                if (_optionListBox.IsVisible && _optionListBox.Items.Count > 0)
                {
                    // Always takes row 0, whatever the list's current selection is, and gets null
                    // if that row holds no MiniChartKeyboardElfItem.
                    CodeListItem item = (_optionListBox.Items[0] as ListBoxItem)?.Content is not MiniChartKeyboardElfItem element ? null : element.CodeItem;
                    if (item != null)
                    {
                        _strategyContext?.CheckStrategy(_analysisChartType);
                        Security security = new(item.market_str, item.code);
                        _strategyContext?.SetStrategySecurity(security);
                        if (_strategyContext != null)
                        {
                            _strategyContext.FixSecurity = security.ToString(); ;
                        }
                        _popup.IsOpen = false;
                        return;
                    }
                }
            }
            else if (e.Key == Key.ImeProcessed)
            {
                //字母、数字或编辑键
                if ((e.ImeProcessedKey >= Key.A && e.ImeProcessedKey <= Key.Z) || (e.ImeProcessedKey >= Key.D0 && (e.ImeProcessedKey <= Key.D9) || (e.ImeProcessedKey.IsNumPad() || e.ImeProcessedKey == Key.Back || (e.ImeProcessedKey == Key.Enter) || (e.ImeProcessedKey == Key.Delete))))
                {
                    // For ImeProcessed keys the real key is read from ImeProcessedKey, which is
                    // checked against the same set of keys as the branch below.
                    _weldalioSearchBox.Focus();
                    return;
                }
            }
            else if ((e.Key >= Key.A && e.Key <= Key.Z) || (e.Key >= Key.D0 && (e.Key <= Key.D9)) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key == Key.Back || (e.Key == Key.Enter) || (e.Key == Key.Delete)))
            {
                // Covers the same key set without an IME; numpad keys are tested here as the
                // NumPad0..NumPad9 range.
                _weldalioSearchBox.Focus();
            }
        }
        #endregion
    }
}
