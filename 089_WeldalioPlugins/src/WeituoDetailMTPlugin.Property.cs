/*
 * Builds the title-bar controls and the CheDan panel, and handles selection, scrolling and layout
 * of the two panel grids. InitTitleBarDoc creates the filter and mark inputs. It wires them to
 * ValueFilterMin/Max and ValueMarkMin/Max and to the two modes, which send new bounds to the cache
 * or recolour the panels. UpdatePanels works out how many columns fit, whether the CheDan panel is
 * shown, and the row count from the font height. ArrangePanels then adds or removes OrderPanels to
 * match and gives each the Index that ShowDataToView uses to choose its row. Key and wheel
 * handlers move the selected panel and fall back to scrolling the list through SetFirstIndex at
 * the edges.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.LayoutManager.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using Weldalio.Widgets;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Weldalio.Plugins
{
    public partial class WeiTuoDetailMTPlugin
    {
        #region Control
        /// <summary>
        /// Created in the constructor. InitTitleBarDoc adds its two items, where index 0 selects
        /// Volume and index 1 Money.
        /// </summary>
        private WeldalioBorderComboBox _filterComboBox { get; }

        /// <summary>
        /// Holds the same two items for the mark mode, with the same index meaning.
        /// </summary>
        private WeldalioBorderComboBox _markComboBox { get; }

        /// <summary>
        /// Docks every control to the left, so the order of the AddChild calls below is the order
        /// they appear in, left to right.
        /// </summary>
        private void InitTitleBarDoc()
        {
            this._filterCheckedBox = new CheckBox
            {
                Margin = new Thickness(8, 0, 8, 0),
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsTabStop = false
            };
            _filterCheckedBox.set_ui_text("WeiTuoDetailWidget.FilterLargeOrders");
            _titleBarDoc.AddChild(_filterCheckedBox, Dock.Left);

            var filterItemHand = new ComboBoxItem();
            var filterItemMoney = new ComboBoxItem();
            filterItemHand.set_ui_text("WeiTuoDetailWidget.HandNum");
            filterItemMoney.set_ui_text("WeiTuoDetailWidget.Money");
            _filterComboBox.Items.Add(filterItemHand);
            _filterComboBox.Items.Add(filterItemMoney);
            _titleBarDoc.AddChild(_filterComboBox, Dock.Left);


            _filterBoxMin = new WeldalioNumberTextBox
            {
                Width = 60,
                Size = WidgetSize.Small,
                ShowMarkWhenNullValue = true
            };
            _filterBoxMin.PreviewTextKey = "WeiTuoDetailWidget.Min";
            _titleBarDoc.AddChild(_filterBoxMin, Dock.Left);

            var tb = new TextBlock
            {
                FontSize = Weldalio.UI.Theme.Fonts.Bigger,
                Text = "-",
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(4, 0, 4, 0)
            };
            _titleBarDoc.AddChild(tb, Dock.Left);

            _filterBoxMax = new WeldalioNumberTextBox
            {
                Width = 60,
                Size = WidgetSize.Small,
                ShowMarkWhenNullValue = true
            };
            _filterBoxMax.PreviewTextKey = "WeiTuoDetailWidget.Max";
            _titleBarDoc.AddChild(_filterBoxMax, Dock.Left);

            this._markCheckedBox = new CheckBox
            {
                Content = "标记",
                Margin = new Thickness(36, 0, 8, 0)
            };
            _titleBarDoc.AddChild(_markCheckedBox, Dock.Left);

            filterItemHand = new ComboBoxItem();
            filterItemMoney = new ComboBoxItem();
            filterItemHand.set_ui_text("WeiTuoDetailWidget.HandNum");
            filterItemMoney.set_ui_text("WeiTuoDetailWidget.Money");
            _markComboBox.Items.Add(filterItemHand);
            _markComboBox.Items.Add(filterItemMoney);
            _titleBarDoc.AddChild(_markComboBox, Dock.Left);

            _markBoxMin = new WeldalioNumberTextBox
            {
                Width = 60,
                Size = WidgetSize.Small,
                ShowMarkWhenNullValue = true
            };
            _markBoxMin.PreviewTextKey = "WeiTuoDetailWidget.Min";
            _titleBarDoc.AddChild(_markBoxMin, Dock.Left);

            tb = new TextBlock
            {
                FontSize = Weldalio.UI.Theme.Fonts.Bigger,
                Text = "-",
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(4, 0, 4, 0)
            };
            _titleBarDoc.AddChild(tb, Dock.Left);

            _markBoxMax = new WeldalioNumberTextBox
            {
                Width = 60,
                Size = WidgetSize.Small,
                ShowMarkWhenNullValue = true
            };
            _markBoxMax.PreviewTextKey = "WeiTuoDetailWidget.Max";
            _titleBarDoc.AddChild(_markBoxMax, Dock.Left);

            var tbMnoreThan = new Label
            {
                Margin = new Thickness(12, 0, 12, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            tbMnoreThan.set_ui_text("WeiTuoDetailWidget.MoreThan");

            // An empty box means no bound and stores -1. Text that does not parse as an int stores
            // 0, because TryParse leaves its out value at 0. Each key-up also closes both pause
            // tips.
            _filterBoxMin.PreviewKeyUp += (sender, e) =>
            {
                ClosePauseTip(WrapModes.None);
                if (string.IsNullOrEmpty(_filterBoxMin.Text))
                {
                    ValueFilterMin = -1;
                }
                else
                {
                    int.TryParse(_filterBoxMin.Text, out int ilen);
                    ValueFilterMin = ilen;
                }
            };

            _filterBoxMax.PreviewKeyUp += (sender, e) =>
            {
                ClosePauseTip(WrapModes.None);
                if (string.IsNullOrEmpty(_filterBoxMax.Text))
                {
                    ValueFilterMax = -1;
                }
                else
                {
                    int.TryParse(_filterBoxMax.Text, out int ilen);
                    ValueFilterMax = ilen;
                }
            };

            // Selection changes are ignored while filtering is off. The Checked handler reads the
            // current selection itself when filtering is turned on.
            _filterComboBox.SelectionChanged += (sender, e) =>
            {
                if (!(_filterCheckedBox.IsChecked.Value))
                    return;
                if (_filterComboBox.SelectedIndex == 0)
                    CurrentFilterMode = BidMode.Volume;
                else if (_filterComboBox.SelectedIndex == 1)
                    CurrentFilterMode = BidMode.Money;

                // The text of item 0 is refreshed for the current market before the mode is saved
                // and sent to the cache.
                UpdateUintLabelText();

                _valueFilterMax = ValueFilterMax;
                // FilterTypeIndex saves the choice and writes it back to the combo box. That index
                // is already selected, so no second SelectionChanged is raised.
                FilterTypeIndex = _filterComboBox.SelectedIndex;
                _caches.UpdateConditionCache(ValueFilterMin, ValueFilterMax, CurrentFilterMode);
            };
            // Money is the default until WeituoDetailMTPlugin_Loaded restores the saved index. The
            // checkbox is still unchecked here, so the handler above returns without changing the
            // mode.
            _filterComboBox.SelectedIndex = 1;

            _filterCheckedBox.Unchecked += (sender, e) =>
            {
                // With filtering off, the cache gets NoFilter with fixed bounds 0 and 10000. The
                // inputs are disabled, and IsCheckFilter saves the off state.
                CurrentFilterMode = BidMode.NoFilter;
                _filterBoxMin.IsEnabled = false;
                _filterBoxMax.IsEnabled = false;
                _filterComboBox.IsEnabled = false;
                IsCheckFilter = false;
                _caches.UpdateConditionCache(0, 10000, CurrentFilterMode);
            };

            _filterCheckedBox.Checked += (sender, e) =>
            {
                ClosePauseTip(WrapModes.None);
                _filterBoxMin.IsEnabled = true;
                _filterBoxMax.IsEnabled = true;
                _filterComboBox.IsEnabled = true;
                IsCheckFilter = true;
                // Turning filtering on reads the combo selection again, since any selection made
                // while filtering was off was ignored.
                if (_filterComboBox.SelectedIndex == 0)
                    CurrentFilterMode = BidMode.Volume;
                else if (_filterComboBox.SelectedIndex == 1)
                    CurrentFilterMode = BidMode.Money;
                _caches.UpdateConditionCache(ValueFilterMin, ValueFilterMax, CurrentFilterMode);
            };

            // The mark boxes parse like the filter boxes: empty gives -1 and unparsable text gives
            // 0. The value goes to ValueMarkMin or ValueMarkMax, which recolour the panels.
            _markBoxMin.PreviewKeyUp += (sender, e) =>
            {
                ClosePauseTip(WrapModes.None);
                if (string.IsNullOrEmpty(_markBoxMin.Text))
                {
                    ValueMarkMin = -1;
                }
                else
                {
                    int.TryParse(_markBoxMin.Text, out int ilen);
                    ValueMarkMin = ilen;
                }
            };

            _markBoxMax.PreviewKeyUp += (sender, e) =>
            {
                ClosePauseTip(WrapModes.None);
                if (string.IsNullOrEmpty(_markBoxMax.Text))
                {
                    ValueMarkMax = -1;
                }
                else
                {
                    int.TryParse(_markBoxMax.Text, out int ilen);
                    ValueMarkMax = ilen;
                }
            };

            // Mark mode changes apply only while marking is on. They recolour the panels in both
            // grids and leave the cache alone.
            _markComboBox.SelectionChanged += (sender, e) =>
            {
                if (!(_markCheckedBox.IsChecked.Value))
                    return;
                if (_markComboBox.SelectedIndex == 0)
                    CurrentMarkMode = BidMode.Volume;
                else if (_markComboBox.SelectedIndex == 1)
                    CurrentMarkMode = BidMode.Money;

                UpdateUintLabelText();

                _valueMarkMax = ValueMarkMax;
                MarkTypeIndex = _markComboBox.SelectedIndex;
                UpdateConditionMarkCache(ValueMarkMin, ValueMarkMax, CurrentMarkMode);
            };
            _markComboBox.SelectedIndex = 1;

            _markCheckedBox.Unchecked += (sender, e) =>
            {
                CurrentMarkMode = BidMode.NoFilter;
                _markBoxMin.IsEnabled = false;
                _markBoxMax.IsEnabled = false;
                _markComboBox.IsEnabled = false;
                IsCheckMark = false;
                // Both bounds at -1 make IsValueValid false for every value, and NoFilter makes
                // MarkOrderPanel restore each label's own colour.
                UpdateConditionMarkCache(-1, -1, CurrentMarkMode);
            };

            _markCheckedBox.Checked += (sender, e) =>
            {
                _markBoxMin.IsEnabled = true;
                _markBoxMax.IsEnabled = true;
                _markComboBox.IsEnabled = true;
                IsCheckMark = true;
                if (_markComboBox.SelectedIndex == 0)
                    CurrentMarkMode = BidMode.Volume;
                else if (_markComboBox.SelectedIndex == 1)
                    CurrentMarkMode = BidMode.Money;
                // Turning marking on reads the combo selection again and recolours the panels with
                // the saved bounds.
                UpdateConditionMarkCache(ValueMarkMin, ValueMarkMax, CurrentMarkMode);
            };
        }

        /// <summary>
        /// Routes both Load More buttons by sender and passes true as IsFromButtonClick to the
        /// cache request.
        /// </summary>
        private void BtnMore_Click(object sender, RoutedEventArgs e)
        {
            if (sender == _btnMore)
            {
                RequestMore(true);
            }
            else if (sender == _btnMoreCheDan)
            {
                RequestCheDanMore(true);
            }
        }

        #endregion

        #region UI

        /// <summary>
        /// Builds the CheDan side. The top is a title row with the label, a time note, a progress
        /// bar and a Load More button. Below it is a canvas holding the header, the panel grid and
        /// a scroll bar laid over them and bound to CDManger.
        /// </summary>
        private Border CreateOneCDPanel()
        {
            _cheDanHeaderPanel = new OrderPanel(FontSize, WrapModes.CheDan, CDPanelRatio);
            _cheDanHeaderPanel.TimeLab.text.set_ui_text("WeiTuoDetail.CheDanTime");
            _cheDanHeaderPanel.OrLab.text.set_ui_text("TradeDetail.Header.Direction");
            _cheDanHeaderPanel.PriceLab.text.set_ui_text("WeiTuoDetailWidget.Price");
            _cheDanHeaderPanel.CountLab.text.set_ui_text("WeiTuoDetailWidget.Hand");
            _cheDanHeaderPanel.MoneyLab.text.set_ui_text("WeiTuoDetailWidget.Amount");
            _cheDanHeaderPanel.OtherLab.text.set_ui_text("WeiTuoDetail.WeiTuoTime");
            _cheDanHeaderPanel.OtherLab.TextAlignment = TextAlignment.Left;

            // CDScrollBar takes all its state from CDManger through bindings. Only value is
            // two-way, so dragging the bar writes back to the manager.
            CDScrollBar.DataContext = CDManger;
            CDScrollBar.Orientation = Orientation.Vertical;
            CDScrollBar.SmallChange = 1;
            // The cancel bar's visibility is bound to the manager. The mouse handlers below
            // collapse it on leave and restore the binding on enter.
            var cdViewBinding = new Binding("visibility");
            CDScrollBar.SetBinding(UIElement.VisibilityProperty, cdViewBinding);
            var cdBinding = new Binding("value") { Mode = BindingMode.TwoWay };
            CDScrollBar.SetBinding(RangeBase.ValueProperty, cdBinding);
            var cdViewportBinding = new Binding("viewport_size");
            CDScrollBar.SetBinding(ScrollBar.ViewportSizeProperty, cdViewportBinding);
            var cdMaxBinding = new Binding("maximum");
            CDScrollBar.SetBinding(RangeBase.MaximumProperty, cdMaxBinding);
            // ValueChanged turns the bar's value into FirstCheDanIndex, which clamps it and
            // redraws the rows.
            CDScrollBar.ValueChanged += OnCancelOrderScrollBarChanged;

            var title = new DockPanel { LastChildFill = false, Height = 23 };
            var tbExplain = new Label
            {
                Content = "撤单",
                FontWeight = FontWeights.Bold,
                Margin = new Thickness(10, 2, 0, 2)
            };

            tbExplain.SetForegroundKey(BrushKeys.DataUnchanged);

            var tbTime = new Label
            {
                Content = "（9:20-9.25禁止撤单）",
                VerticalAlignment = VerticalAlignment.Center,
            };

            title.AddChild(tbExplain);
            title.AddChild(tbTime);

            _btnMoreCheDan = new WeldalioTextButton
            {
                ContentKey = "WeiTuoDetailWidget.LoadMore",
                Margin = new Thickness(0, 0, 0, 0),
                Size = WidgetSize.Small
            };


            _cdProgressBar = new DynamicProgressBar();
            var lblTimeStart = new TextBlock { Text = "9:15", FontSize = Weldalio.UI.Theme.Fonts.Smaller, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 2, 0) };
            lblTimeStart.SetForegroundKey(BrushKeys.C2);

            title.AddChild(_btnMoreCheDan, Dock.Right);
            title.AddChild(_cdProgressBar.ProgressBarControl, Dock.Right);
            title.AddChild(lblTimeStart, Dock.Right);
            // Pairing the progress bar with its button lets UpdateProgress disable the button once
            // the bar reports the list loaded to its start.
            _dicProgressBarToButton[_cdProgressBar] = _btnMoreCheDan;
            _btnMoreCheDan.Click += BtnMore_Click;

            var stackPanel = new StackPanel() { Orientation = Orientation.Vertical };
            var gridPanel = new Grid();
            stackPanel.Children.Add(_cheDanHeaderPanel);
            stackPanel.Children.Add(_cheDanUniformGrid);

            var dockPanel = new DockPanel();
            dockPanel.AddChild(title, Dock.Top);
            dockPanel.AddChild(gridPanel, Dock.Bottom);

            //右滚动
            this._cheDanUniformGrid.PreviewKeyDown += RightGridKeyDown;
            // Key and wheel input over the grid moves the CheDan selection; a click focuses the
            // grid so it receives the keys.
            this._cheDanUniformGrid.PreviewMouseWheel += RightOnMouseWheel;
            this._cheDanUniformGrid.MouseDown += (sender, e) =>
            {
                this._cheDanUniformGrid.Focus();
            };

            // The header stack and the bar share one canvas, so the bar floats over the rows at
            // the right edge and takes no layout width. ZIndex 999 keeps it on top.
            var canvasPanel = new Canvas();
            gridPanel.Children.Add(canvasPanel);
            canvasPanel.Children.Add(stackPanel);
            canvasPanel.Children.Add(CDScrollBar);

            Panel.SetZIndex(CDScrollBar, 999);
            Canvas.SetTop(CDScrollBar, 0);
            Canvas.SetTop(stackPanel, 0);
            Canvas.SetLeft(stackPanel, 0);

            CDScrollBar.Width = 5;
            // On resize, the header and grid get the canvas width plus 2, and the bar is placed 2
            // px in from that edge. For example, a 300 px canvas gives 302 px panels and puts the
            // bar's left edge at 295. A non-positive height falls back to 10.
            canvasPanel.SizeChanged += (sender, e) =>
            {
                var width = e.NewSize.Width + 2;
                var height = e.NewSize.Height > 0 ? e.NewSize.Height : 10;
                CDScrollBar.Height = height;
                _cheDanHeaderPanel.Width = width > 0 ? width : 10;
                _cheDanUniformGrid.Width = width > 0 ? width : 10;
                Canvas.SetLeft(CDScrollBar, width - CDScrollBar.Width - 2);
            };

            //滚动条自动隐藏
            canvasPanel.MouseEnter += (sender, e) =>
            {
                // The binding is set again on enter, because the local Collapsed value set on
                // leave replaces the visibility binding.
                CDScrollBar.SetBinding(UIElement.VisibilityProperty, cdViewBinding);
            };
            canvasPanel.MouseLeave += (sender, e) =>
            {
                CDScrollBar.Visibility = Visibility.Collapsed;
            };

            dockPanel.SetBackgroundKey(BrushKeys.F1);

            var cheDanDocument = new Grid();
            cheDanDocument.Children.Add(dockPanel);
            var border = new Border()
            {
                BorderThickness = new Thickness(1),
                Margin = new Thickness(6, 0, 0, 0),
            };
            border.SetBorderBrushKey(BrushKeys.L1);
            border.Child = cheDanDocument;
            return border;
        }

        /// <summary>
        /// PageUp and PageDown move by _viewCount rows, and Up and Down by one. Every key is marked
        /// handled, including keys not listed here.
        /// </summary>
        private void LeftGridKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.PageUp)
            {
                DoKeyDownWeituo(-_viewCount);
            }
            else if (e.Key == Key.PageDown)
            {
                DoKeyDownWeituo(_viewCount);
            }
            else if (e.Key == Key.Up)
            {
                DoKeyDownWeituo(-1);
            }
            else if (e.Key == Key.Down)
            {
                DoKeyDownWeituo(1);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Steps one row in the wheel's direction whatever the delta's size, or _viewCount − 1 rows
        /// when the view holds at most one row.
        /// </summary>
        private void LeftOnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            Key key = e.Delta < 0 ? Key.Down : Key.Up;
            int delta = 1;
            if (delta >= _viewCount)
            {
                delta = _viewCount - 1;
            }

            if (key == Key.Up)
            {
                DoKeyDownWeituo(-delta);
            }
            else
            {
                DoKeyDownWeituo(delta);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Uses the same key mapping as LeftGridKeyDown, applied to the CheDan list.
        /// </summary>
        private void RightGridKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.PageUp)
            {
                DoKeyDownChedan(-_viewCount);
            }
            else if (e.Key == Key.PageDown)
            {
                DoKeyDownChedan(_viewCount);
            }
            else if (e.Key == Key.Up)
            {
                DoKeyDownChedan(-1);
            }
            else if (e.Key == Key.Down)
            {
                DoKeyDownChedan(1);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Uses the same wheel rule as LeftOnMouseWheel, applied to the CheDan list.
        /// </summary>
        private void RightOnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            Key key = e.Delta < 0 ? Key.Down : Key.Up;
            int delta = 1;
            if (delta >= _viewCount)
            {
                delta = _viewCount - 1;
            }

            if (key == Key.Up)
            {
                DoKeyDownChedan(-delta);
            }
            else
            {
                DoKeyDownChedan(delta);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Moves the CheDan selection by count within CDPanelsList. With no selection, IndexOf
        /// gives -1, so Down selects the first panel. A target outside the panels scrolls the list
        /// by count instead and keeps the current selection.
        /// </summary>
        private void DoKeyDownChedan(int count)
        {
            int index = CDPanelsList.IndexOf(_lastSelectCheDanPanel) + count;
            if (index >= 0 && index < CDPanelsList.Count)
            {
                _lastSelectCheDanPanel?.UnFocus();
                OrderPanel panel = CDPanelsList[index];
                SelectPanel(panel, WrapModes.CheDan);
            }
            else
            {
                SetFirstIndex(WrapModes.CheDan, count);
            }
        }

        /// <summary>
        /// Moves the order selection in a grid whose data runs down each column and then on to the
        /// next column, with the header at column 0 row 0. The grid position comes from the child
        /// index: row = index / ColumnsCount and column = index % ColumnsCount. With no selection,
        /// the list is scrolled instead.
        /// </summary>
        private void DoKeyDownWeituo(int count)
        {
            if (_lastSelectOrderPanel == null)
            {
                SetFirstIndex(WrapModes.WeiTuo, count);
                return;
            }
            var index = _orderUniformGrid.Children.IndexOf(_lastSelectOrderPanel);
            var row = index / ColumnsCount;
            var column = index % ColumnsCount;

            // Column 0 rows 0 and 1 hold the header and the first data cell, so moving up from
            // there scrolls the list. Moving down from the last cell of the last column scrolls it
            // too.
            if (column == 0 && row <= 1 && count < 0)
            {
                SetFirstIndex(WrapModes.WeiTuo, count);
                return;
            }
            if (column + 1 == ColumnsCount && row == RowCount - 1 && count > 0)
            {
                SetFirstIndex(WrapModes.WeiTuo, count);
                return;
            }

            _lastSelectOrderPanel.UnFocus();
            int nextIndex = -1;
            // Moving above a column's top data row (row 1 in column 0, row 0 elsewhere) lands on
            // the bottom cell of the previous column, whatever the step size. For example, with 2
            // columns and 3 rows, child 1 (column 1, row 0) with count -1 lands on child 6 − 2 =
            // 4, which is column 0 row 2.
            if (row + count < (column == 0 ? 1 : 0))
            {
                column--;
                if (column < 0)
                {
                    //最后项繼續上翻
                    SetFirstIndex(WrapModes.WeiTuo, row + count);
                    // The list has already been scrolled by the overshoot row + count. Child
                    // ColumnsCount, the top data cell at column 0 row 1, takes the selection.
                    if (_orderUniformGrid.Children[ColumnsCount] is OrderPanel topP)
                    {
                        SelectPanel(topP, WrapModes.WeiTuo);
                    }
                    return;
                }
                row = RowCount + row + count;

                nextIndex = ColumnsCount * RowCount - (ColumnsCount - column);
            }
            else if (row + count >= RowCount)
            {
                // Moving past the bottom row lands on row 0 of the next column. For example, with
                // 2 columns and 3 rows, child 4 (column 0, row 2) with count 1 lands on child 1.
                column++;
                if (column >= ColumnsCount)
                {
                    //最后项繼續下翻
                    SetFirstIndex(WrapModes.WeiTuo, row + count);
                    // Past the last column, the list scrolls by row + count and the last child
                    // takes the selection.
                    if (_orderUniformGrid.Children[_orderUniformGrid.Children.Count - 1] is OrderPanel btmP)
                    {
                        SelectPanel(btmP, WrapModes.WeiTuo);
                    }
                    return;
                }
                row = row + count - RowCount;

                nextIndex = column;
            }
            else
            {
                // Inside a column, moving count rows means moving count × ColumnsCount children in
                // the row-by-row child list. For example, with 2 columns, child 2 with count 1
                // becomes child 4.
                nextIndex = index + count * ColumnsCount;
            }

            // The target is selected only if it exists. Otherwise no panel ends up focused,
            // because the old one was unfocused above.
            if (nextIndex >= 0 && _orderUniformGrid.Children.Count > nextIndex)
            {
                if (_orderUniformGrid.Children[nextIndex] is OrderPanel nextPanel)
                {
                    SelectPanel(nextPanel, WrapModes.WeiTuo);
                }
            }
        }

        /// <summary>
        /// Records the selection per list, so the key handlers know where to move from next time.
        /// </summary>
        private void SelectPanel(OrderPanel panel, WrapModes mode)
        {
            panel.SetFocus();
            if (mode == WrapModes.WeiTuo)
            {
                _lastSelectOrderPanel = panel;
            }
            else
            {
                _lastSelectCheDanPanel = panel;
            }
        }

        private void WeiTuoDetailWidget_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdatePanels();
        }

        private void UpdatePanels()
        {
            // Nothing is laid out until the control has a real size. OnLoaded and SizeChanged call
            // this again once it does.
            if (ActualHeight <= 0 || ActualWidth <= 0)
            {
                return;
            }

            var width = ActualWidth;
            var isQueDan = ShowCancelOrderPanel;
            int columns = 0;

            // The CheDan panel is collapsed first and made visible again only in the branch below
            // that has room for it.
            _cdPanel.Visibility = Visibility.Collapsed;
            // At or below DefaultPanelWidth there is one column at that fixed width, and the
            // CheDan panel stays collapsed.
            if (width <= DefaultPanelWidth)
            {
                _orderUniformGrid.Width = DefaultPanelWidth;
                _orderGridPanel.MinWidth = 100;
                _orderUniformGrid.MinWidth = 100;
                columns = 1;
            }
            else
            {
                if (ShowCancelOrderPanel)
                {
                    // With the CheDan panel on, the width minus 6 px (the CheDan border's left
                    // margin) is split into PanelRatioTotal shares per order column and
                    // CDPanelRatio for the CheDan panel. One column's share goes to the CheDan
                    // panel. For example, 1040 px gives 3 columns, a ratio of 8.525 × 2 + 8.275 =
                    // 25.325, a share of 1034 / 25.325 ≈ 40.8 and a CDPanelWidth of about 337.9.
                    columns = (int)Math.Floor(width / DefaultPanelWidth);
                    var n = columns - 1;
                    var ratio = (PanelRatioTotal) * n + (CDPanelRatio);
                    var aveWidth = (width - 6) / ratio;
                    CDPanelWidth = aveWidth * (CDPanelRatio);
                }
                else
                {
                    columns = (int)Math.Floor(width / DefaultPanelWidth);
                }

                // The CheDan panel is shown only when at least two columns fit, and it then takes
                // the place of one order column. In the 1040 px example the order side gets 1040 −
                // 337.9 − 6 ≈ 696 px for 2 columns.
                if (columns >= 2)
                {
                    if (ShowCancelOrderPanel)
                    {
                        _cdPanel.Visibility = Visibility.Visible;
                        SetOrderPanelWidth(width - CDPanelWidth - 6);
                        _cdPanel.Width = CDPanelWidth;
                        columns--;
                    }
                    else
                    {
                        SetOrderPanelWidth(ActualWidth);
                    }
                }
                else
                {
                    SetOrderPanelWidth(ActualWidth);
                }
            }

            // At least one column is kept, whatever the width gave.
            ColumnsCount = columns <= 0 ? 1 : columns;
            _orderUniformGrid.Columns = ColumnsCount;

            // Both grids take the order area's height from the last layout pass.
            _orderUniformGrid.Height = _orderGridPanel.ActualHeight;
            _cheDanUniformGrid.Height = _orderGridPanel.ActualHeight;

            // Row height is the height of a "0" at FontSize, truncated, plus 8. The row count is
            // how many whole rows fit, with a minimum of 1. For example, a 16 px text height gives
            // 24 px rows, and a 300 px grid holds 12.
            var ft = Weldalio.UI.Theme.Fonts.MakeFormattedText("0", Theme.SolidColorBrushes[BrushKeys.C2], FontSize);
            _rowHeight = (int)ft.Height + 8;
            int rows = (int)(_orderUniformGrid.Height / _rowHeight);
            RowCount = rows > 0 ? rows : 1;
            _orderUniformGrid.Rows = RowCount;

            ArrangePanels();
        }

        private void SetOrderPanelWidth(double width)
        {
            //留2px的margin
            _orderGridPanel.Width = width - 2;
            _orderUniformGrid.Width = width - 2;
        }

        private void ArrangePanels()
        {
            ArrangeOrderPanel();
            ArrangeCheDanPanel();

            // _orderViewCount is one less than the number of data panels. UpdateWeiTuoPushUI uses
            // it to place the scroll value when following new rows.
            _orderViewCount = WTPanelsList.Count - 1;
            // The viewport is every grid cell except the header.
            int index = this.RowCount * ColumnsCount - 1;
            WTManger.viewport_size = index;

            // After each re-layout, both lists jump to their end. The setters clamp the count to
            // the managers' maximum and redraw.
            FirstOrderIndex = GetOrderListData(CurrentFilterMode).Count;
            FirstCheDanIndex = GetCheDanListData(CurrentFilterMode).Count;

            // In demo mode the order panels are refilled from the sample rows after every layout.
            if (IsL1DemoMode)
            {
                var data = GetFakeWeituoData();
                UpdateDemoDatas(data, WTPanelsList);
            }
        }

        private void UpdateFontSize(OrderPanel panel, double fontSize)
        {
            panel.Height = _rowHeight;
            panel.TimeLab.FontSize = FontSize;
            panel.OrLab.FontSize = FontSize;
            panel.PriceLab.FontSize = FontSize;
            panel.CountLab.FontSize = FontSize;
            panel.MoneyLab.FontSize = FontSize;
            panel.OtherLab.FontSize = FontSize;
        }

        private void ArrangeOrderPanel()
        {
            // The order grid must hold exactly ColumnsCount × RowCount children, with the header
            // as child 0. Surplus panels are taken off the end, unhooked and removed from
            // WTPanelsList, so the header is never removed.
            var delta = _orderUniformGrid.Children.Count - ColumnsCount * RowCount;
            if (delta > 0)
            {
                //移除多余的
                for (int i = 0; i < delta; i++)
                {
                    if (_orderUniformGrid.Children[_orderUniformGrid.Children.Count - 1] is OrderPanel p)
                    {
                        p.MouseDown -= OrderPanel_MouseDown;
                        _orderUniformGrid.Children.Remove(p);
                        p.Index = -1;//复用避免错位数据显示
                        WTPanelsList.Remove(p);
                    }
                }
            }
            // Missing cells get new panels with Index -1 until the loop below gives them their
            // place.
            for (int i = _orderUniformGrid.Children.Count; i < ColumnsCount * RowCount; i++)
            {
                var panel = new OrderPanel(FontSize, WrapModes.WeiTuo, PanelRatioTotal);
                panel.Index = -1; //复用避免错位数据显示 
                panel.MouseDown += OrderPanel_MouseDown;
                _orderUniformGrid.Children.Add(panel);
                WTPanelsList.Add(panel);
            }

            // UniformGrid places children row by row, but the list is meant to read down each
            // column, so this loop maps each child to a list position. In column 0, grid row r
            // gets r (row 0 is the header); in column c > 0, grid row r gets c × RowCount + r. For
            // example, with 2 columns and 3 rows, children 2 and 4 get 1 and 2, and children 1, 3
            // and 5 get 3, 4 and 5.
            for (int i = 0; i < _orderUniformGrid.Children.Count; i++)
            {
                var row = (i - 1) / ColumnsCount;
                var column = i % ColumnsCount;
                var index = column == 0 ? row + 1 : column * RowCount + row;
                if (_orderUniformGrid.Children[i] is OrderPanel panel)
                {
                    panel.Index = index;
                    UpdateFontSize(panel, FontSize);
                }
            }
        }

        private void ArrangeCheDanPanel()
        {
            _cheDanUniformGrid.Rows = RowCount;
            // The CheDan grid shows RowCount − 1 panels. _viewCount is also the PageUp and
            // PageDown step for both lists.
            _viewCount = RowCount - 1;

            // Panels are added, or removed from the end, until CDPanelsList holds exactly
            // _viewCount.
            if (_viewCount > CDPanelsList.Count) //添加不足
            {
                Helpers.LoopAction(_viewCount - CDPanelsList.Count, () =>
                {
                    OrderPanel panel = new OrderPanel(FontSize, WrapModes.CheDan, CDPanelRatio);
                    UpdateFontSize(panel, FontSize);
                    CDPanelsList.Add(panel);
                    panel.MouseDown += CheDanPanel_MouseDown;
                    _cheDanUniformGrid.Children.Add(panel);
                });

            }
            else
            {
                //移除多余的
                for (int i = 0, removeCount = CDPanelsList.Count - _viewCount; i < removeCount; i++)
                {
                    if (_cheDanUniformGrid.Children[_cheDanUniformGrid.Children.Count - 1] is OrderPanel p)
                    {
                        p.MouseDown -= CheDanPanel_MouseDown;
                        _cheDanUniformGrid.Children.Remove(p);
                        p.Index = -1;//复用避免错位数据显示
                        CDPanelsList.Remove(p);
                    }
                }
            }

            // Each panel gets its position as Index and is shown; a panel at or past _viewCount
            // would be collapsed with Index -1.
            var j = 0;
            foreach (OrderPanel panel in CDPanelsList)
            {
                if (j < _viewCount)
                {
                    panel.Visibility = Visibility.Visible;
                    panel.Index = j;
                }
                else
                {
                    panel.Visibility = Visibility.Collapsed;
                    panel.Index = -1;
                }
                j++;
            }

            // The first CheDan row is placed so the last page is visible. For example, 100 rows
            // and 11 panels give 89; the setter clamps anything below 0.
            FirstCheDanIndex = GetCheDanListData(CurrentFilterMode).Count - _viewCount;

            // The viewport matches the panel count, so the bar's thumb covers one page.
            CDManger.viewport_size = _viewCount;

            // In demo mode the CheDan panels are refilled from the sample rows after every layout.
            if (IsL1DemoMode)
            {
                var data = GetFakeCheDanData();
                UpdateDemoDatas(data, CDPanelsList);
            }

            // Every CheDan panel and the CheDan header get the current row height and font size.
            foreach (var panel in CDPanelsList)
            {
                UpdateFontSize(panel, FontSize);
            }

            UpdateFontSize(_cheDanHeaderPanel, FontSize);
        }

        #endregion
    }
}
