/*
 * Builds a settings board for choosing which indices the bottom quote bar shows. It has three
 * parts: a top panel of selected indices, a middle area with a search box and a list of common
 * indices, and a row of Save, Cancel and Reset buttons, each built the first time its layout
 * property is read. InitItemData fills both panels from the StatusXmlManager.Instance collection.
 * Item clicks and search picks all pass through OnItemClick, which moves items between the panels,
 * keeps the cached NetWorkModels list in step and caps the selection at five. InitItemData and
 * OnItemClick write straight into both panels, so the top and middle layouts must be built before
 * they run. Save renumbers the selected models, saves the collection when something changed and
 * hands the selected models to SaveButonClick.
 */
namespace Weldalio.Widgets
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using Weldalio.Core;
    using static Weldalio.Sdk.NewProtocol;
    using Weldalio.Sdk.Controls;
    using Weldalio.Sdk.Tip;
    using static Weldalio.Sdk.UiTextExtension;
    using Weldalio.UI;
    using Weldalio.UI.Controls;
    using static Weldalio.UI.Theme;
    using Microsoft.Xaml.Behaviors;
    using Weldalio.Sdk;

    /// <summary>
    /// Supplies the three overridden layout parts from WPF trees built on first use: the selected
    /// list, the search box with the common list, and the buttons.
    /// </summary>
    public class NewQuoteBarConfigBoard : NewQuoteBarConfigBoardTemplate
    {

        //默认字体大小
        private readonly double defaultFontSize = 14;

        /// <summary>
        /// Logs the opening as a button-click action and asks the data manager for the full
        /// collection, with InitItemData as the callback. It then builds the search popup and hooks
        /// window events so the popup does not outlive a click, an Escape or a visibility change.
        /// </summary>
        public NewQuoteBarConfigBoard()
        {
            // Reports the opening of this board as a button-click action on the global page.
            WeldalioBratenor.Current.SendActionAnywhere(25149, PageNames.GlobalPage, BratenorInputDevice.LeftMouseButton, BratenorUserInput.ButtonClick, BratenorBurying.ButtonClick, "底部指数栏设置");
            dataManager.RequestFullNmae(InitItemData);
            InitSearchControl();

            #region 事件处理 
            //搜索窗口被关闭时,清空搜索结果
            this.GetWindow.MouseDown += (object sender, MouseButtonEventArgs e) =>
            {
                // InputHitTest returns null when the pointer is outside the text box. A click
                // inside the box therefore leaves the results open, and any other click closes and
                // empties them.
                if (this.inputText.InputHitTest(Mouse.GetPosition(this.inputText)) == null && searchResultPopup != null && searchResultPopup.IsOpen)
                {
                    searchResultPopup.IsOpen = false;
                    searchResultListBox.Items.Clear();
                }
            };
            //按下Esc键，如果搜索窗口开着，先关闭搜索窗口
            this.GetWindow.KeyDown += (object sender, KeyEventArgs e) =>
            {
                // Escape works in two steps: the first press closes an open result popup, and a
                // later press closes the whole window.
                if (e.Key == Key.Escape)
                {
                    if (searchResultPopup.IsOpen)
                    {
                        searchResultPopup.IsOpen = false;
                    }
                    else
                    {
                        this.GetWindow.Close();
                    }
                }
            };
            // Hiding or showing the window drops any open search results, so stale results cannot
            // reappear.
            this.GetWindow.IsVisibleChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
            {
                if (searchResultPopup.IsOpen)
                {
                    searchResultPopup.IsOpen = false;
                    searchResultListBox.Items.Clear();
                }
            };

            this.GetWindow.Closing += (object s, CancelEventArgs e) =>
            {
                // Drops the data manager's cached collection on every close, whether from Save,
                // Cancel or Escape; the add, remove and reset paths all work on that cache while
                // the window is open.
                dataManager.cacheDataModelCollection = null;
            };
            #endregion
        }

        private UIElement _topLayout;

        private WrapPanel selectedIndicatorsPanel;

        /// <summary>
        /// Built once. The check uses selectedIndicatorsPanel because makeTopLayout assigns it, so
        /// later reads return the same border.
        /// </summary>
        public override UIElement topLayout
        {
            get
            {
                //如果为空,说明还未初始化,进行初始化
                if (selectedIndicatorsPanel == null)
                {
                    _topLayout = makeTopLayout();
                }

                return _topLayout;
            }
        }

        private UIElement makeTopLayout()
        {
            var border = new Border
            {
                BorderThickness = new Thickness(1)
            };

            border.SetBorderBrushKey(BrushKeys.L2);

            var stackPanel = new StackPanel()
            {
                Orientation = Orientation.Vertical
            };

            border.Child = stackPanel;

            // Shows the selected count from tipString and is refreshed after every change to the
            // selection.
            selectTipLabel = new Label()
            {
                Margin = new Thickness(8, 8, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left,
                Height = 28,
                FontSize = defaultFontSize
            };

            // 已显示指数
            selectedIndicatorsPanel = new WrapPanel();
            // Attaching wrapBehaviors to the selected panel ties its isChanged flag to this panel;
            // Save uses that flag to decide whether to renumber and save.
            wrapBehaviors.Attach(selectedIndicatorsPanel);

            stackPanel.Children.Add(selectTipLabel);

            stackPanel.Children.Add(selectedIndicatorsPanel);

            stackPanel.SetBackgroundKey(BrushKeys.F1);

            return border;
        }

        /// <summary>
        /// Every access reads the shared StatusXmlManager instance; nothing is cached here.
        /// </summary>
        private StatusXmlManager dataManager
        {
            get { return StatusXmlManager.Instance; }
        }

        #region 搜索 添加底部指数栏 

        /// <summary>
        /// Upper limit on selected indices: OnItemClick refuses an add when this many are already
        /// selected, and tipString turns the counter red at this value.
        /// </summary>
        private const int MAXSELECTEDCOUNT = 5;

        private WrapBehaviors wrapBehaviors = new WrapBehaviors();

        WrapPanel unselectedIndicatorsPanel;
        /// <summary>
        /// True while inputText shows the placeholder prompt rather than user input; SearchResult
        /// ignores the text in that state.
        /// </summary>
        private bool isShowTip = true;

        TextBox inputText;

        private UIElement _middleLayout;
        /// <summary>
        /// Built once on first read. The check uses unselectedIndicatorsPanel because
        /// makeMiddleLayout assigns it.
        /// </summary>
        public override UIElement middleLayout
        {
            get
            {
                //如果为空,说明还未初始化,进行初始化
                if (unselectedIndicatorsPanel == null)
                {
                    _middleLayout = makeMiddleLayout();
                }

                return _middleLayout;
            }
        }

        /// <summary>
        /// Stored in wrapBehaviors rather than in a field here, so a change flagged by that object
        /// and one flagged by this class both make Save renumber and save.
        /// </summary>
        private bool isChanged
        {
            get { return wrapBehaviors.isChanged; }
            set { wrapBehaviors.isChanged = value; }
        }

        private Popup searchResultPopup;
        private ListBox searchResultListBox;

        /// <summary>
        /// Rebuilds both panels from a collection, where an Index of 999 marks an unselected model.
        /// The middle panel gets one item per local model in LocalModels order, with selected ones
        /// collapsed. The top panel gets every selected local and network model, ordered by Index.
        /// Because the middle panel keeps LocalModels order, OnItemClick uses model.Default as a
        /// position into it.
        /// </summary>
        private void InitItemData(DataModelCollection dataModelCollection)
        {
            selectedIndicatorsPanel.Children.Clear();

            unselectedIndicatorsPanel.Children.Clear();
            // Selected items keyed by Index; a later model with the same Index replaces the
            // earlier one.
            var haveAdded = new Dictionary<int, UIElement>();
            for (int i = 0; i < dataModelCollection.LocalModels.Count; i++)
            {
                var item = new QuoteBarItem(dataModelCollection.LocalModels[i])
                {
                    Margin = new Thickness(8, 8, 0, 0),
                    Width = 90,
                    Height = 25
                };
                item.OnItemClick += OnItemClick;
                if (dataModelCollection.LocalModels[i].Index != 999)
                {
                    item.HasChecked = true;
                    haveAdded[dataModelCollection.LocalModels[i].Index] = item;
                    // A selected local model also gets a hidden, unchecked twin in the middle
                    // panel, which OnItemClick shows again when the model is removed from the top.
                    var item2 = new QuoteBarItem(dataModelCollection.LocalModels[i])
                    {
                        Margin = new Thickness(8, 8, 0, 0),
                        Width = 90,
                        Height = 25
                    };
                    item2.OnItemClick += OnItemClick;
                    item2.Visibility = Visibility.Collapsed;
                    item2.HasChecked = false;
                    unselectedIndicatorsPanel.Children.Add(item2);
                }
                else
                {
                    item.HasChecked = false;
                    unselectedIndicatorsPanel.Children.Add(item);
                }
            }

            // Here network models go only to the top panel; unselected ones get no item at all.
            foreach (var item in dataModelCollection.NetWorkModels)
            {
                if (item.Index != 999)
                {
                    var item2 = new QuoteBarItem(item)
                    {
                        Margin = new Thickness(8, 8, 0, 0),
                        Width = 90,
                        Height = 25
                    };
                    item2.OnItemClick += OnItemClick;
                    item2.HasChecked = true;
                    haveAdded[item.Index] = item2;
                }
            }

            // Adds keys 1 to Count in order, so selected indices must run from 1 with no gaps.
            // Index values 1, 2, 3 give three items in that order, while 1 and 3 would look up the
            // missing key 2 and throw KeyNotFoundException. ChangeIndex writes indices in this
            // form.
            for (int i = 0; i < haveAdded.Count; i++)
            {
                selectedIndicatorsPanel.Children.Add(haveAdded[i + 1]);
            }

            // Setting the counter after both panels are filled also sets its colour.
            selectTipLabel.Content = tipString;
        }

        /// <summary>
        /// Handles adding and removing for items in either panel and for search results. Models
        /// with Default -1 come from the network or the search and are kept in the cached
        /// NetWorkModels list. Any other model maps to the middle panel item at position Default,
        /// which is hidden while the model is selected and shown when it is not.
        /// </summary>
        private void OnItemClick(QuoteBarDataModel model, NewFieldGrid.ActionType type)
        {
            // Any item click closes the search results first.
            searchResultPopup.IsOpen = false;
            switch (type)
            {
                //点击添加
                case NewFieldGrid.ActionType.Add:
                    // With five already selected, the add is refused with a short tip, and nothing
                    // changes, not even isChanged.
                    if (selectedIndicatorsPanel.Children.Count == MAXSELECTEDCOUNT)
                    {
                        TippBox.Show("", Languages.GetCurrentLanguageText("添加已达上限", false), middleLayout, PlacementMode.Center, 2);
                        return;
                    }

                    if (model.Default == -1)
                    {
                        dataManager.cacheDataModelCollection.NetWorkModels.Add(model);
                    }
                    else
                    {
                        // Hides the common entry instead of removing it, so a later removal can
                        // show it again at the same position.
                        unselectedIndicatorsPanel.Children[model.Default].Visibility = Visibility.Collapsed;
                    }

                    // Builds a fresh item for the top panel rather than moving the clicked one, so
                    // the middle panel keeps exactly one item per local model.
                    var item = new QuoteBarItem(model)
                    {
                        Margin = new Thickness(8, 8, 0, 0),
                        Width = 95,
                        Height = 25
                    };
                    item.OnItemClick += OnItemClick;
                    item.HasChecked = true;
                    selectedIndicatorsPanel.Children.Add(item);
                    break;

                //点击 去掉 按钮
                default:
                    // Finds the top item whose model == the clicked model. The break right after
                    // Remove stops the loop, because enumerating Children further after a change
                    // would throw.
                    foreach (QuoteBarItem cont in selectedIndicatorsPanel.Children)
                    {
                        if (cont != null)
                        {
                            if (cont.model == model)
                            {
                                selectedIndicatorsPanel.Children.Remove(cont);
                                break;
                            }
                        }
                    }

                    // Shows the hidden common entry again, or for a network model removes it from
                    // the cached NetWorkModels list, undoing the add path.
                    if (model.Default != -1)
                    {
                        unselectedIndicatorsPanel.Children[model.Default].Visibility = Visibility.Visible;
                    }
                    else
                    {
                        dataManager.cacheDataModelCollection.NetWorkModels.Remove(model);
                    }

                    break;
            }

            selectTipLabel.Content = tipString;
            // Any add or remove that gets this far marks the board as changed for Save.
            isChanged = true;
        }

        private Label selectTipLabel;
        /// <summary>
        /// Formats the counter before the language lookup, so with three selected the lookup
        /// receives 已选(3/5):. Reading this property also colours selectTipLabel: red at the limit,
        /// the C2 theme brush otherwise.
        /// </summary>
        private string tipString
        {
            get
            {
                var count = selectedIndicatorsPanel.Children.Count;
                if (count == MAXSELECTEDCOUNT)
                {
                    selectTipLabel.Foreground = Brushes.Red;
                }
                else
                {
                    selectTipLabel.SetForegroundKey(BrushKeys.C2);
                }
                return Languages.GetCurrentLanguageText(string.Format("已选({0}/{1}):", count, MAXSELECTEDCOUNT));
            }
        }


        /// <summary>
        /// Builds the result popup below the search box and the list inside it, and wires keyboard
        /// and double-click handling so results can be added without the mouse.
        /// </summary>
        private void InitSearchControl()
        {
            // StaysOpen false lets WPF close the popup on a click outside it.
            this.searchResultPopup = new Popup()
            {
                PlacementTarget = this.inputText,
                Placement = PlacementMode.Bottom,
                StaysOpen = false
            };

            // When the popup closes with an empty, unfocused box, the placeholder prompt comes
            // back.
            searchResultPopup.Closed += (object s, EventArgs e) =>
             {
                 if (string.IsNullOrEmpty(inputText.Text) && !inputText.IsFocused)
                 {
                     SetDefaultText();
                 }
             };

            // Width 300 matches the search box; results taller than 160 pixels scroll.
            searchResultListBox = new ListBox
            {
                Width = 300,
                MaxHeight = 160,
                BorderThickness = new Thickness(1)
            };
            // 设置搜索列表按键消息响应
            searchResultListBox.PreviewKeyDown += (object s, KeyEventArgs e) =>
             {
                 // Down selects the first result if none is selected, otherwise moves one down and
                 // stops at the last. With three results and index 2 selected, Down leaves the
                 // selection at 2.
                 if (e.Key == Key.Down)
                 {
                     searchResultListBox.Focus();
                     if (searchResultListBox.SelectedIndex < 0 && searchResultListBox.Items.Count > 0)
                     {
                         searchResultListBox.SelectedIndex = 0;
                     }
                     else if (searchResultListBox.SelectedIndex < searchResultListBox.Items.Count - 1)
                     {
                         searchResultListBox.SelectedIndex++;
                     }

                     if (searchResultListBox.SelectedItem != null)
                     {
                         searchResultListBox.ScrollIntoView(searchResultListBox.SelectedItem);
                     }

                     e.Handled = true;
                 }
                 else if (e.Key == Key.Up)
                 {
                     // Up moves one up and stops at the first result; with nothing selected it
                     // does nothing.
                     searchResultListBox.Focus();
                     if (searchResultListBox.SelectedIndex > 0)
                     {
                         searchResultListBox.SelectedIndex--;
                     }

                     if (searchResultListBox.SelectedItem != null)
                     {
                         searchResultListBox.ScrollIntoView(searchResultListBox.SelectedItem);
                     }

                     e.Handled = true;
                 }
                 else if (e.Key == Key.Enter)
                 {
                     // Enter adds the selected result unless it is already marked as added.
                     searchResultListBox.Focus();
                     var item = searchResultListBox.SelectedItem as ListBoxItem;
                     if (item != null)
                     {
                         var statusBoardElfItem = item.Content as StatusBoardElfItem;
                         if (statusBoardElfItem != null && !statusBoardElfItem.isAdd)
                         {
                             SearchResultForAddItem(statusBoardElfItem.codeItem.name, statusBoardElfItem.codeItem.market_str,
                                 statusBoardElfItem.codeItem.code);
                         }
                     }

                     e.Handled = true;
                 }
                 else if (e.Key == Key.ImeProcessed)
                 {
                     // While an input method is active, the real key is in ImeProcessedKey.
                     // Letters, digits, number pad keys, Backspace and Delete are checked there
                     // too, and focus returns to the search box so typing continues.
                     if (((e.ImeProcessedKey >= Key.A) && (e.ImeProcessedKey <= Key.Z)) || ((e.ImeProcessedKey >= Key.D0) && (e.ImeProcessedKey <= Key.D9))
                            || KeyExtension.IsNumPad(e.ImeProcessedKey) || e.ImeProcessedKey == Key.Back || e.ImeProcessedKey == Key.Delete)
                     {
                         this.inputText.Focus();
                     }
                 }
                 else if (((e.Key >= Key.A) && (e.Key <= Key.Z)) || ((e.Key >= Key.D0) && (e.Key <= Key.D9))
                        || ((e.Key >= Key.NumPad0) && (e.Key <= Key.NumPad9)) || e.Key == Key.Back || e.Key == Key.Delete)
                 {
                     // Typing a letter, digit, Backspace or Delete while the list has focus sends
                     // focus back to the search box; the key itself is left unhandled.
                     this.inputText.Focus();
                 }
             };

            // Double-click follows the same rule as Enter: only results not yet added are passed
            // on.
            searchResultListBox.MouseDoubleClick += (object s, MouseButtonEventArgs e) =>
             {
                 searchResultListBox.Focus();
                 var item = searchResultListBox.SelectedItem as ListBoxItem;
                 if (item != null)
                 {
                     var statusBoardElfItem = item.Content as StatusBoardElfItem;
                     if (statusBoardElfItem != null && !statusBoardElfItem.isAdd)
                     {
                         SearchResultForAddItem(statusBoardElfItem.codeItem.name, statusBoardElfItem.codeItem.market_str,
                             statusBoardElfItem.codeItem.code);
                     }
                 }

                 e.Handled = true;
             };

            searchResultPopup.Child = searchResultListBox;
        }

        /// <summary>
        /// Builds the search box, the common-indices label and the middle WrapPanel; the
        /// middleLayout getter relies on the panel being assigned here.
        /// </summary>
        private UIElement makeMiddleLayout()
        {
            var border = new Border
            {
                BorderThickness = new Thickness(1)
            };
            border.SetBorderBrushKey(BrushKeys.L2);

            var stackPanel = new StackPanel()
            {
                Orientation = Orientation.Vertical
            };

            border.Child = stackPanel;


            this.inputText = new TextBox()
            {
                Margin = new Thickness(0, 8, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                Height = 30,
                Width = 300,
                Padding = new Thickness(4, 3, 0, 3)
            };
            inputText.SetBackgroundKey(BrushKeys.F1);
            // The placeholder is set before TextChanged is subscribed, so it starts no search;
            // isShowTip starts as true to match.
            this.inputText.Text = Languages.GetCurrentLanguageText("输入代码/名称 添加底部指数栏");
            this.inputText.FontSize = defaultFontSize;

            inputText.TextChanged += InputTextChanged;

            // Focusing the box clears the placeholder, so typing starts from an empty box.
            inputText.GotFocus += InputTextGetFocus;
            // 设置搜索框按键消息响应
            inputText.PreviewKeyDown += (async (object sender, KeyEventArgs e) =>
             {
                 // Down or Enter in the box moves focus into the result list and re-raises the
                 // same key event there, so the list's handler acts on it. After FillListBox
                 // selects the first of three results, Down moves to the second, and Enter adds
                 // the first.
                 if (this.inputText.IsFocused)
                 {
                     //按下下键或者回车键，用键盘选择搜索后的结果
                     if (e.Key == Key.Down || e.Key == Key.Enter)
                     {
                         if (searchResultListBox.Items.Count > 0)
                         {
                             searchResultListBox.IsEnabled = true;
                             searchResultListBox.Focus();
                             searchResultListBox.RaiseEvent(e);
                         }
                     }
                 }
             });
            var label = new Label()
            {
                Margin = new Thickness(8, 8, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left,
                Height = 28,
                FontSize = defaultFontSize,
            };
            label.set_ui_text("QuoteBarConfigBoard.CommonIndex");

            unselectedIndicatorsPanel = new WrapPanel()
            {
                Margin = new Thickness(0, 4, 0, 0),
                Name = "unselectedIndicatorsPanel"
            };

            stackPanel.Children.Add(this.inputText);
            stackPanel.Children.Add(label);
            stackPanel.Children.Add(unselectedIndicatorsPanel);
            stackPanel.SetBackgroundKey(BrushKeys.F1);

            return border;
        }
        //名称搜索api调用
        private async void SearchResult(string text)
        {
            // Runs on each text change. Blank text or the placeholder clears the list; otherwise
            // the popup opens and the query is sent after passing through GetSimplifiedStr.
            if (!string.IsNullOrWhiteSpace(text) && !isShowTip)
            {
                if (!searchResultPopup.IsOpen)
                {
                    searchResultPopup.IsOpen = true;
                }
                var reply = new CodeListReplyData(
                    await DataCenter.RequestQuerySecuritiesV2(Languages.GetSimplifiedStr(text)));
                // Drops the reply if the box text changed or the placeholder came back during the
                // wait, so a slow reply cannot replace newer results. Typing 60 then 600 discards
                // the reply for 60 if it arrives later.
                if (text != inputText.Text || isShowTip)
                {
                    return;
                }
                FillListBox(reply);
            }
            else
            {
                searchResultListBox.Items.Clear();
            }
        }

        // 添加搜索结果列表
        private void FillListBox(CodeListReplyData reply)
        {
            // Rebuilds the list from a reply. Each result whose code and market both match a
            // selected item is marked as already added. The first result is then selected so that
            // Enter works at once.
            if (reply.data.Count == 0)
            {
                searchResultListBox.Items.Clear();
                return;
            }

            searchResultListBox.Items.Clear();

            foreach (var item in reply.data)
            {
                var statusBoardElfItem = new StatusBoardElfItem()
                {
                    codeItem = item
                };

                foreach (QuoteBarItem bar in this.selectedIndicatorsPanel.Children)
                {
                    if (bar != null)
                    {
                        if (bar.model.Code == item.code && bar.model.Market == item.market_str)
                        {
                            statusBoardElfItem.isAdd = true;
                            break;
                        }
                    }
                }
                // Each result can also add itself through AddItemEvent, which ends in
                // SearchResultForAddItem just like Enter and double-click.
                statusBoardElfItem.AddItemEvent += SearchResultForAddItem;

                ListBoxItem searchResultItem = new ListBoxItem();
                searchResultItem.Padding = new Thickness(3);
                searchResultItem.Content = statusBoardElfItem;
                this.searchResultListBox.Items.Add(searchResultItem);
            }
            searchResultListBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Clearing the box first fires TextChanged, and SearchResult then empties the result list.
        /// If a visible common entry has the same code and market, that model is added and its
        /// middle entry hidden. Otherwise a new model with Default -1 is added and goes into the
        /// cached NetWorkModels list.
        /// </summary>
        private void SearchResultForAddItem(string name, string market, string code)
        {
            // 添加搜索的个股到已选项

            // 清空输入框
            inputText.Text = "";

            // 先遍历常用指数列表，如果存在，就直接添加
            foreach (QuoteBarItem bar in unselectedIndicatorsPanel.Children)
            {
                if (bar != null && bar.Visibility == Visibility.Visible && bar.model.Code == code && bar.model.Market == market)
                {
                    OnItemClick(bar.model, NewFieldGrid.ActionType.Add);
                    return;
                }
            }

            // 之前添加过的指数 取消后再添加
            // 网络的指数 创建新的模型添加
            QuoteBarDataModel model = new QuoteBarDataModel();
            // Index 0 is overwritten by ChangeIndex on save, since a successful add sets
            // isChanged; Default -1 sends the model down the network path in OnItemClick.
            model.Index = 0;
            model.Default = -1;
            model.Name = name;
            model.Market = market;
            model.Code = code;

            OnItemClick(model, NewFieldGrid.ActionType.Add);
        }

        private void InputTextChanged(object sender, TextChangedEventArgs args)
        {
            // Marks the event handled so it stops bubbling, then searches with the current text.
            args.Handled = true;
            SearchResult(inputText.Text);
        }
        private void SetDefaultText()
        {
            // isShowTip is set before the text, so the TextChanged this fires sees the placeholder
            // state and only clears the list.
            isShowTip = true;
            inputText.Text = Languages.GetCurrentLanguageText("输入代码/名称 添加底部指数栏");
        }

        private void InputTextGetFocus(object sender, RoutedEventArgs args)
        {
            // isShowTip is cleared before the box is emptied, so the resulting TextChanged runs
            // SearchResult with blank text, which just clears the list.
            if (isShowTip)
            {
                isShowTip = false;
                this.inputText.Text = "";
            }
        }
        #endregion

        private UIElement buttonPanel = null;

        /// <summary>
        /// Raised by Save with the selected models in top panel order.
        /// </summary>
        public event SaveButonClickHandler SaveButonClick;
        public delegate void SaveButonClickHandler(IList<QuoteBarDataModel> models);

        /// <summary>
        /// Builds the Save, Cancel and Reset row once, for buttomLayout.
        /// </summary>
        private UIElement makeButtonPanel()
        {

            var panel = new DockPanel()
            {
                LastChildFill = false,
                VerticalAlignment = VerticalAlignment.Center
            };

            // “保存”按钮
            var okBtn = new OkButton("Common.DialogSave")
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = defaultFontSize,
                Width = 80
            };

            okBtn.Click += (object s, RoutedEventArgs e) =>
             {
                 // Saving with nothing selected is refused, and the window stays open.
                 if (selectedIndicatorsPanel.Children.Count == 0)
                 {
                     TippBox.Show("", Languages.GetCurrentLanguageText("请至少添加一个指数"), middleLayout, PlacementMode.Center, 2);
                     return;
                 }
                 // Renumbering comes before SaveCollection so the saved models carry the new
                 // order; with no change both steps are skipped.
                 if (isChanged)
                 {
                     ChangeIndex();
                     dataManager.SaveCollection();
                 }
                 // Models are collected in the top panel's display order.
                 IList<QuoteBarDataModel> models = new List<QuoteBarDataModel>();
                 foreach (QuoteBarItem item in selectedIndicatorsPanel.Children)
                 {
                     if (item != null)
                     {
                         models.Add(item.model);
                     }
                 }
                 // The manager's isChange flag is set on every save, whether or not anything
                 // changed.
                 StatusXmlManager.Instance.isChange = true;
                 SaveButonClick?.Invoke(models);

                 // Closing also runs the Closing handler, which drops the cached collection.
                 this.GetWindow.Close();
             };

            // “取消”按钮
            var cancelBtn = new DialogButton("Common.DialogCancel")
            {
                Width = 80,
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = defaultFontSize
            };

            // Cancel only closes the window; the Closing handler still drops the cached
            // collection.
            cancelBtn.Click += (object s, RoutedEventArgs e) =>
             {
                 this.GetWindow.Close();
             };

            var resetBtn = new NomalBtn("Common.ResetDefault")
            {
                Margin = new Thickness(0, 0, 0, 0),
                FontSize = defaultFontSize
            };
            // Reset marks the board as changed so the next Save renumbers and saves. It then
            // resets the cache and rebuilds both panels from it through InitItemData.
            resetBtn.Click += (object s, RoutedEventArgs e) =>
             {
                 this.isChanged = true;
                 dataManager.ResetCacheCollection();
                 InitItemData(dataManager.cacheDataModelCollection);
             };

            // Right-docked children stack from the right edge inward, so Cancel, added first, ends
            // up rightmost with Save to its left.
            panel.AddChild(cancelBtn, Dock.Right);
            panel.AddChild(okBtn, Dock.Right);
            panel.AddChild(resetBtn, Dock.Left);

            return panel;
        }

        // 修改 index
        private void ChangeIndex()
        {
            // Writes the indices that InitItemData reads back: selected items get 1, 2, 3 and so
            // on in panel order, and visible common entries get 999, meaning not selected.
            int index = 1;
            foreach (var item in selectedIndicatorsPanel.Children)
            {
                (item as QuoteBarItem).model.Index = index++;
            }
            // Collapsed common entries are skipped; they belong to selected local models that the
            // first loop already numbered.
            foreach (UIElement item in unselectedIndicatorsPanel.Children)
            {
                if (item.Visibility == Visibility.Visible)
                {
                    (item as QuoteBarItem).model.Index = 999;
                }
            }
        }

        public override UIElement buttomLayout
        {
            get
            {
                // Built once on first read.
                if (buttonPanel == null)
                {
                    buttonPanel = makeButtonPanel();
                }

                return buttonPanel;
            }
        }
    }
}
