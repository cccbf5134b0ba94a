/*
 * Builds a popup panel that searches securities as the user types and adds the chosen one to the
 * current block. Typing in the input box triggers a query whose results become row view models.
 * The block manager marks each row as already in the block or not. Enter on the selected row, or a
 * click on any row, routes through ViewModel_RequestAddSecurity, which calls the block manager and
 * reports the action to the client context. StartDataFeed seeds the list with user and
 * self-selected stocks before any typing. The Block property must be set before an add is
 * attempted, because both the membership check and the add use the current block.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Internals;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using KeyExtension = Weldalio.Sdk.KeyExtension;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The constructor builds the whole visual tree through CreateDefaultLayout, so the label,
    /// input box and list exist before any property setter or data feed touches them.
    /// </summary>
    public class BlockStockSetPanelWidget : Widget, IBlockSettable, IBlockStockSetable, IHeaderSet
    {
        Label _titleLabel;
        TextBox _inputBox;
        ListBox _optionListBox;
        /// <summary>
        /// The title bar stays collapsed unless ShowHeader is called, so the panel can be embedded
        /// without a header.
        /// </summary>
        DockPanel title_panel = new DockPanel() { LastChildFill = true };
        /// <summary>
        /// The target block for every membership check and add; it stays null until the Block
        /// setter runs.
        /// </summary>
        Block _currentBlock;
        public BlockStockSetPanelWidget(ViewableModule parent_module) : base (parent_module)
        {
            this.Child = CreateDefaultLayout();
            this.WidgetKey = WidgetKeys.BlockStockAddSecurities;
            this.BorderThickness = new Thickness(0);
            Weldalio.UI.Controls.BorderExtension.SetBorderBrushKey(this, BrushKeys.L3);
        }

        /// <summary>
        /// The getter always returns true, and assignments are ignored.
        /// </summary>
        public override bool isLogicSealMember { get => true; set { } }
        public Block Block
        {
            get => _currentBlock;
            // value.name is read without a null check, so assigning null throws; the title label
            // is always present because the constructor built it first.
            set
            {
                _currentBlock = value;
                _titleLabel.Content = $"{value.name}添加股票";
            }
        }

        public bool is_sort_default_header { get { return false; } set { } }
        
        /// <summary>
        /// Used both to mark rows as already in the block and to perform the add; rows are only
        /// marked when it is set, but the add path requires it.
        /// </summary>
        public IBlockStockChangeSetable BlockManager { get; set; }

        public UserControl CreateDefaultLayout()
        {
            // Escape only clears the query text; the option list keeps its last results, because
            // empty text never triggers a new query.
            KeyDown += HandleKeyDown;
            // This tunneling handler on the whole widget runs before its children see a key. Up
            // and Down move the list selection and are marked handled; typing keys only move focus
            // to the input box, so the characters still reach it.
            PreviewKeyDown += async (sender, e) =>
          {
              if (e.Key == Key.Down)
              {
                  _optionListBox.Focus();
                  if (_optionListBox.Items.Count > 0)
                  {
                      if (_optionListBox.SelectedIndex < 0)// 如果没有选中任何行，就默认选中-1，这样下一步加1就变成0了
                      {
                          _optionListBox.SelectedIndex = -1;
                      }
                      if (_optionListBox.SelectedIndex < _optionListBox.Items.Count - 1)
                      {
                          _optionListBox.SelectedIndex++;
                      }
                  }
                  if (_optionListBox.SelectedItem != null)
                  {
                      _optionListBox.ScrollIntoView(_optionListBox.SelectedItem);
                  }
                  e.Handled = true;
              }
              else if (e.Key == Key.Up)
              {
                  _optionListBox.Focus();
                  if (_optionListBox.SelectedIndex > 0)
                  {
                      _optionListBox.SelectedIndex--;
                  }
                  if (_optionListBox.SelectedItem != null)
                  {
                      _optionListBox.ScrollIntoView(_optionListBox.SelectedItem);
                  }
                  e.Handled = true;
              }
              // When an IME intercepts a key, the real key arrives in ImeProcessedKey, so the same
              // digit, letter, Back, Enter and Delete test is applied to it.
              if (e.Key == Key.ImeProcessed)
              {
                  if ((e.ImeProcessedKey >= Key.D0 && e.ImeProcessedKey <= Key.Z) || KeyExtension.IsNumPad(e.ImeProcessedKey) || e.ImeProcessedKey == Key.Back || e.ImeProcessedKey == Key.Enter || e.ImeProcessedKey == Key.Delete)
                  {
                      _inputBox.Focus();
                  }
              }
              else if ((e.Key >= Key.D0 && e.Key <= Key.Z) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Back || e.Key == Key.Enter || e.Key == Key.Delete)
              {
                  _inputBox.Focus();
              }
          };
            _optionListBox = MakeOptionListBox();
            // Horizontal scrolling is disabled so the fixed-width columns wrap within the list.
            // Recycling virtualization reuses row containers, which is why the row template reads
            // its DataContext at event time.
            _optionListBox.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            _optionListBox.SetValue(VirtualizingPanel.IsVirtualizingProperty, true);
            _optionListBox.SetValue(VirtualizingPanel.VirtualizationModeProperty, VirtualizationMode.Recycling);
            _optionListBox.ItemTemplate = CreateOptionTemplate();
            _optionListBox.PreviewKeyDown += OptionListbox_PreviewKeyDown;

            var close_button = MakeCloseButton();
            _titleLabel = MakeTitleLabel();
            // The close button is added before the title label so that it docks right and the
            // label fills the rest.
            title_panel.Visibility = Visibility.Collapsed;
            Weldalio.UI.Controls.DockPanelExtension.SetBackgroundKey(title_panel, Weldalio.UI.BrushKeys.F3);
            title_panel.Children.Add(close_button);
            title_panel.Children.Add(_titleLabel);
            DockPanel.SetDock(title_panel, Dock.Top);

            _inputBox = MakeInputBox();
            // Hiding the panel clears the query, so the next time the panel is shown it starts
            // with empty input.
            _inputBox.IsVisibleChanged += (sender, e) =>
            {
                if (_inputBox.IsVisible == false)
                {
                    _inputBox.Clear();
                }
            };

            // The width cap matches the 320-pixel list. The title and input box dock to the top in
            // that order, and the list takes the remaining space below.
            DockPanel panel = new DockPanel() { MaxWidth = 320 };
            panel.Children.Add(title_panel);
            panel.Children.Add(_inputBox);
            panel.Children.Add(_optionListBox);

            UserControl content = new UserControl() { Content = panel };
            content.SetDefaultFontConfig();
            return content;
        }

        /// <summary>
        /// Pressing Enter while the list has focus adds the selected row and stops the key from
        /// going further.
        /// </summary>
        private void OptionListbox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 选中板块点回车添加板块
            if (e.Key == Key.Enter)
            {
                AddSecurity();
                e.Handled = true;
            }
        }

        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                _inputBox.Clear();
            }
        }

        public override void MarketChanged(string market)
        {
        }

        /// <summary>
        /// Async void: failures in the awaited requests are not returned to the caller. The data
        /// flows from the self-stock query, to the user's configured securities, to deduplication,
        /// to a name lookup, and then to the UI thread.
        /// </summary>
        public override async void StartDataFeed()
        {
            var self_stock_query_list = await NewProtocol.SelfStock.Query();
            var user_stocks = UserConfig.Current.securities;
            if (user_stocks != null && user_stocks.Count > 0)
            {
                // User-configured securities go first, so after deduplication their position wins
                // over the queried copies.
                self_stock_query_list.InsertRange(0, user_stocks);
            }
            // With nothing to show the method returns early, and the list keeps whatever it held
            // before.
            if (self_stock_query_list.Count <= 0) return;
            // An item is kept only if it is the first occurrence of its Market and Code pair. For
            // example, [A, B, A] keeps index 0 and index 1 but drops index 2, because FindIndex
            // for A returns 0, not 2.
            var without_duplicated_stock_list = self_stock_query_list.Where((x, i) => {
                return self_stock_query_list.FindIndex(z => z.Market == x.Market && z.Code == x.Code) == i;
            }).ToList();
            // Only the security name field is requested, since that is all a row needs besides the
            // code and market.
            var reply = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(without_duplicated_stock_list, new[] { QuoteFields.security_name }));
            List<CodeListItem> code_list_items = new List<CodeListItem>();
            foreach (var security in without_duplicated_stock_list)
            {
                Dictionary<Field, object> value;
                object name;
                // Securities whose reply has no name are skipped rather than shown with a blank
                // name.
                if (reply.Data.TryGetValue(security, out value) && value.TryGetValue(QuoteFields.security_name, out name))
                {
                    code_list_items.Add(new CodeListItem(security.Market.ToString(), security.Code.ToString(), name.ToString(), security.Code.ToString()));
                }
            }
            // The await may resume off the UI thread, so the list is filled through the dispatcher
            // at Send priority.
            Dispatcher.Invoke(DispatcherPriority.Send,
                new Action<List<CodeListItem>>(HandleFillOption), code_list_items);
        }

        /// <summary>
        /// Focus goes to the input box first so the user can type immediately over the seeded list.
        /// </summary>
        void HandleFillOption(List<CodeListItem> list)
        {
            _inputBox.Focus();
            FillOptionsFromCodeListItems(new CodeListReplyData(list));
        }

        /// <summary>
        /// Clearing the text does not trigger a query, because the TextChanged handler ignores
        /// empty text, so the option rows remain until the next fill.
        /// </summary>
        public override void StopDataFeed()
        {
            _inputBox.Text = String.Empty;
        }

        private ListBox MakeOptionListBox()
        {
            ListBox list_box = new ListBox()
            {
                Width = 320,
                Height = 336,
                BorderThickness = new Thickness(1)
            };
            // The row style is based on the application's default ListBoxItem style, so themed
            // visuals are kept and only padding is added.
            var container_style = new Style(typeof(ListBoxItem), Application.Current.TryFindResource(typeof(ListBoxItem)) as Style);
            container_style.Setters.Add(new Setter(Control.PaddingProperty, new Thickness(3)));
            list_box.ItemContainerStyle = container_style;
            DockPanel.SetDock(list_box, Dock.Bottom);

            return list_box;
        }

        /// <summary>
        /// Each row shows four fixed-width columns: code 72, name 113, market 55 and status 52.
        /// They total 292 pixels plus a 2-pixel left margin, which fits inside the 320-pixel list.
        /// </summary>
        private DataTemplate CreateOptionTemplate()
        {
            DataTemplate template = new DataTemplate(typeof(BlockStockKeyboardElfItemViewModel));

            FrameworkElementFactory panel_factory = new FrameworkElementFactory(typeof(StackPanel));
            panel_factory.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel_factory.SetValue(StackPanel.MarginProperty, new Thickness(2, 2, 0, 2));
            // A mouse press on a row adds it through the row's own command, which raises
            // RequestAddSecurity. That is the same handler the keyboard path calls directly.
            panel_factory.AddHandler(StackPanel.MouseLeftButtonDownEvent, new MouseButtonEventHandler((s, e) =>
            {
                if ((s as FrameworkElement)?.DataContext is BlockStockKeyboardElfItemViewModel vm)
                {
                    vm.AddStockCommand.Execute(null);
                }
            }));
            // After the click, focus goes back to the input box with its text selected, so the
            // next keystrokes replace the old query.
            panel_factory.AddHandler(StackPanel.MouseLeftButtonUpEvent, new MouseButtonEventHandler((s, e) =>
            {
                _inputBox.Focus();
                _inputBox.SelectAll();
            }));


            FrameworkElementFactory code_factory = new FrameworkElementFactory(typeof(TextBlock));
            code_factory.SetBinding(TextBlock.TextProperty, new Binding("CodeDisplay"));
            code_factory.SetValue(TextBlock.WidthProperty, 72.0);
            code_factory.SetValue(TextBlock.ForegroundProperty, Theme.Brushes[BrushKeys.SecurityName]);
            panel_factory.AppendChild(code_factory);

            FrameworkElementFactory name_factory = new FrameworkElementFactory(typeof(ShowTipTextBlock));
            name_factory.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            name_factory.SetValue(TextBlock.WidthProperty, 113.0);
            name_factory.SetValue(TextBlock.ForegroundProperty, Theme.Brushes[BrushKeys.SecurityName]);
            panel_factory.AppendChild(name_factory);

            FrameworkElementFactory market_factory = new FrameworkElementFactory(typeof(TextBlock));
            market_factory.SetBinding(TextBlock.TextProperty, new Binding("MarketDisplay"));
            market_factory.SetValue(TextBlock.WidthProperty, 55.0);
            market_factory.SetValue(TextBlock.ForegroundProperty, Theme.Brushes[BrushKeys.C4]);
            panel_factory.AppendChild(market_factory);

            // The status column binds IsIn through the converter. When IsIn changes, the cell
            // switches between the added text and the add icon through property change
            // notification.
            FrameworkElementFactory is_in_factory = new FrameworkElementFactory(typeof(Label));
            is_in_factory.SetBinding(Label.ContentProperty, new Binding("IsIn") { Converter = new IsInToContentConverter() });
            is_in_factory.SetValue(Label.WidthProperty, 52.0);
            is_in_factory.SetValue(Label.HorizontalContentAlignmentProperty, HorizontalAlignment.Right);
            panel_factory.AppendChild(is_in_factory);

            template.VisualTree = panel_factory;
            return template;
        }

        private SystemButton MakeCloseButton()
        {
            SystemButton close_button = new SystemButton("DrawingGroup.CloseBtn", "");
            close_button.Height = 24;
            close_button.Background = Brushes.Transparent;
            close_button.BorderThickness = ThickNessHelper.zero;
            close_button.Focusable = false;

            // The panel may be hosted in a popup, a window, or both, so each is looked up and
            // closed independently when found.
            close_button.Click += async (sender, e) =>
            {
                var popup = (sender as DependencyObject).GetNearestLogicalParentWithType<Popup>();
                if (popup != null)
                {
                    popup.IsOpen = false;
                }
                // 也要关掉它所在的window
                var window = WeldalioWindow.GetParentWindow(sender as DependencyObject);
                if (window != null)
                {
                    window.Close();
                }
            };

            DockPanel.SetDock(close_button, Dock.Right);

            return close_button;
        }

        private Label MakeTitleLabel()
        {
            Label title_label = new Label();
            title_label.VerticalContentAlignment = VerticalAlignment.Center;
            title_label.Padding = new Thickness(5);
            DockPanel.SetDock(title_label, Dock.Left);
            return title_label;
        }

        private TextBox MakeInputBox()
        {
            // Upper character casing makes letter codes match regardless of how they were typed.
            TextBox text_box = new TextBox()
            {
                Padding = new Thickness(4, 3, 0, 3),
                CharacterCasing = CharacterCasing.Upper,
                BorderThickness = new Thickness(1),
                FontWeight = FontWeights.Bold,
            };
            text_box.SetFontSizeKey(FontKeys.Bigger);
            DockPanel.SetDock(text_box, Dock.Top);

            #region 自动查询
            // The caret position is saved before the text is rewritten, because assigning Text
            // moves the caret.
            text_box.TextChanged += async (sender, e) =>
            {
                int SelectionStart = (e.Source as TextBox).SelectionStart;
                //1.全角转半角
                (e.Source as TextBox).Text = SBC_DBC.ToDBC((e.Source as TextBox).Text);
                //3.输入框中光标位置恢复上一次的状态
                (e.Source as TextBox).SelectionStart = SelectionStart;

                string query_key = (e.Source as TextBox).Text;
                // Empty text never queries, so clearing the box leaves the previous results
                // visible.
                if (query_key != "")
                {
                    await QueryAndFillOptions(query_key);
                }
            };

            // Enter adds the selected row only when the list has rows. Down hands focus to the
            // list and replays a Down key on it, so the list's own navigation moves the selection.
            text_box.PreviewKeyDown += async (sender, e) =>
            {
                if (text_box.IsFocused)
                {
                    if (e.Key == Key.Down)
                    {
                        if (_optionListBox.Items.Count > 0)
                        {
                            _optionListBox.IsEnabled = true;
                            _optionListBox.Focus();
                            KeyEventArgs ev = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Down)
                            {
                                RoutedEvent = Keyboard.KeyDownEvent
                            };
                            _optionListBox.RaiseEvent(ev);
                        }
                    }
                    else if (e.Key == Key.Enter)
                    {
                        if (_optionListBox.Items.Count > 0)
                        {
                            AddSecurity();
                        }
                    }
                }
            };

            #endregion

            return text_box;
        }
        /// <summary>
        /// This is the keyboard add path. It skips rows already in the block, and it always selects
        /// the input text so typing starts a new query.
        /// </summary>
        void AddSecurity()
        {
            if (_optionListBox.SelectedItem is BlockStockKeyboardElfItemViewModel vm)
            {
                if (!vm.IsIn)
                {
                    // This calls the same handler that a row's RequestAddSecurity event reaches,
                    // so keyboard and mouse adds behave the same.
                    ViewModel_RequestAddSecurity(vm, new SecurityEventArgs(new Security(vm.MarketStr, vm.Code)));
                    vm.IsIn = true;
                    // Refreshing the items redraws the rows so the status column reflects the new
                    // IsIn value.
                    _optionListBox.Items.Refresh();
                }
            }
            _inputBox.SelectAll();
        }
        /// <summary>
        /// The key is converted by Theme.Languages.GetSimplifiedStr before the securities request.
        /// </summary>
        private async Task QueryAndFillOptions(string query_key)
        {
            string short_key = Theme.Languages.GetSimplifiedStr(query_key);
            var call = new CodeListReplyData((await NewProtocol.DataCenter.RequestQuerySecuritiesV2(short_key)));
            // Replies to older queries are dropped. For example, if "60" is answered after the box
            // already reads "600", that result is discarded and only the "600" reply fills the
            // list.
            if (_inputBox.Text != query_key) return;

            FillOptionsFromCodeListItems(call);
        }

        /// <summary>
        /// Every call replaces the whole list with new view models, so the IsIn flags are
        /// recomputed from the block manager each time.
        /// </summary>
        private void FillOptionsFromCodeListItems(CodeListReplyData reply)
        {
            List<BlockStockKeyboardElfItemViewModel> view_model_list = new List<BlockStockKeyboardElfItemViewModel>();
            foreach (var item in reply.data)
            {
                Security security = new Security(item.market_str, item.code);
                bool is_in = false;
                // Without a block manager every row starts as not in the block.
                if (BlockManager != null)
                {
                    is_in = BlockManager.IsInBlock(_currentBlock, new Security(item.market_str, item.code));
                }
                var view_model = new BlockStockKeyboardElfItemViewModel()
                {
                    CodeDisplay = item.code_display,
                    Name = item.name,
                    MarketDisplay = security.GetMarketName(item.market_display),
                    MarketStr = item.market_str,
                    Code = item.code,
                    IsIn = is_in
                };
                // Each row's add request is wired to the same handler that the keyboard path uses.
                view_model.RequestAddSecurity += ViewModel_RequestAddSecurity;
                view_model_list.Add(view_model);
            }

            _optionListBox.ItemsSource = view_model_list;
            // The first row is preselected so that Enter in the input box adds the top match
            // without navigating.
            _optionListBox.SelectedIndex = 0;
        }

        /// <summary>
        /// This reveals the title bar with the close button and block title, which is collapsed by
        /// default.
        /// </summary>
        public void ShowHeader()
        {
            title_panel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Requires BlockManager and _currentBlock to be set. The security is wrapped in a
        /// one-element list for AddSecurityToBlock.
        /// </summary>
        private void ViewModel_RequestAddSecurity(object sender, SecurityEventArgs e)
        {
            BlockManager.AddSecurityToBlock(_currentBlock, new List<Security>() { e.Security });

            string title = $"添加个股{e.Security}到板块{_currentBlock.id}:{_currentBlock.name}";
            // The action is reported with ClawUIElement. If the context has no
            // IClientContextManager, the report is skipped through the null-conditional call.
            WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>()?.OnUserActionPush(title, ClawUIElement);
        }

        public System.Windows.UIElement ClawUIElement { get; set; }
    }

    /// <summary>
    /// Carries a single security from a row's add request to the widget's handler.
    /// </summary>
    public class SecurityEventArgs : EventArgs
    {
        public Security Security { get; set; }

        public SecurityEventArgs(Security security)
        {
            Security = security;
        }
    }

    /// <summary>
    /// Row view model. Its setters raise PropertyChanged only when the value actually changes, and
    /// the add path sets IsIn to true after requesting the add.
    /// </summary>
    public class BlockStockKeyboardElfItemViewModel : INotifyPropertyChanged
    {

        private string codeDisplay;
        private string name;
        private string marketDisplay;
        private bool isIn;
        public event EventHandler<SecurityEventArgs> RequestAddSecurity;

        public string MarketStr { get; set; }
        public string Code { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        public string CodeDisplay
        {
            get => codeDisplay; set
            {
                if (codeDisplay != value)
                {
                    codeDisplay = value;
                    OnPropertyChanged("CodeDisplay");
                }
            }
        }
        public string Name
        {
            get => name;
            set
            {
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        public string MarketDisplay
        {
            get => marketDisplay; set
            {
                if (marketDisplay != value)
                {
                    marketDisplay = value;
                    OnPropertyChanged("MarketDisplay");
                }
            }
        }
        public bool IsIn
        {
            get => isIn; set
            {
                if (isIn != value)
                {
                    isIn = value;
                    OnPropertyChanged("IsIn");
                }
            }
        }
        /// <summary>
        /// CanExecute is false once the row is in the block. The mouse handler calls Execute
        /// directly, so the command itself must be relied on to guard duplicates.
        /// </summary>
        public ICommand AddStockCommand { get; }

        public BlockStockKeyboardElfItemViewModel()
        {
            AddStockCommand = new RelayCommand(_ => !IsIn, _ => AddStock());
        }


        /// <summary>
        /// The event is raised before IsIn is set, so the handler runs while the row still reads as
        /// not added.
        /// </summary>
        private void AddStock()
        {
            RequestAddSecurity?.Invoke(this, new SecurityEventArgs(new Security(this.MarketStr, this.Code)));
            IsIn = true;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    /// <summary>
    /// Turns IsIn into the content of the status label. True gives a small "added" text block, and
    /// false gives the add icon.
    /// </summary>
    public class IsInToContentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is cast straight to bool, so the binding must supply a boolean.
            if ((bool)value)
            {
                var text = new TextBlock() { Text = "已添加" };
                text.SetFontSizeKey(FontKeys.Smaller);
                text.Padding = ThickNessHelper.zero;
                text.MinHeight = 14;
                return text;
            }
            else
            {
                return new WeldalioIcon("DrawingGroup.WhiteCircleAdd");
            }
        }

        /// <summary>
        /// The IsIn binding is only read into the label, so converting back is rejected.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
