/*
 * Runs a search panel that adds securities to a block. Each edit of the upper-cased input box
 * sends a code-list query, and only a reply that matches the current text rebuilds the list of
 * rows. Pressing Return or clicking a row asks BlockManager to add that security to the current
 * block, then marks the row as added. StartDataFeed fills the list with named entries from the
 * provider's self-stock list plus the configured securities. The widget's key handlers send arrow
 * keys to the list and typing keys back to the input box. CreateDefaultLayout must run before
 * block is set, because the block setter writes the title label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.Internals;
using System.Windows.Interactivity;
using Weldalio.Sdk.Quotes;
using Block = Weldalio.Core.Block;
using Weldalio.Core;
using Weldalio.UI.Controls;
using CodeListItem = Weldalio.Core.CodeListItem;
using CodeListReplyData = Weldalio.Sdk.Quotes.CodeListReplyData;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using Theme = Weldalio.UI.Theme;
using Weldalio.Util;
namespace Module.BlockStockSetPanel
{
    public class BlockStockSetPanelWidget : Widget, IBlockSettable, IBlockStockSetable,IHeaderSet
    {
        //母布局
        DockPanel title_panel = new DockPanel() { LastChildFill = true };

        //能加载进模块的都是Widget的子类，布局都要继承进去
        public BlockStockSetPanelWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            this.BorderThickness = new System.Windows.Thickness(1);
            this.SetBorderBrushKey("Brush.WindowBorder");

        }

        //标题
        private Label title_label;

        //输入框
        private TextBox inputbox;

        // 列表
        private ListBox option_listbox;

        //当前setpanle对应的板块
        private Block CurrentBlock;

        /// <summary>
        /// Assigned only in StartDataFeed, and only when there is at least one security to ask
        /// about.
        /// </summary>
        private Requestor data_requestor;

        /// <summary>
        /// The setter dereferences both value and title_label, so it needs a non-null block and a
        /// layout already built by CreateDefaultLayout.
        /// </summary>
        public Block block
        {
            get
            {
                return CurrentBlock;
            }
            set
            {
                CurrentBlock = value;
                title_label.Content = string.Format("{0}添加股票", value.name);
            }
        }

        // IHeaderSet.
        public bool is_sort_default_header { get { return false; } set { } }

        //接口
        private IBlockStockChangeSetable _BlackManager;
        /// <summary>
        /// When this is null, Return and clicks add nothing, and rows never get isIn set, so their
        /// tip label stays empty.
        /// </summary>
        public IBlockStockChangeSetable BlockManager
        {
            get
            {
                return _BlackManager;
            }
            set
            {
                _BlackManager = value;
            }
        }

        /// <summary>
        /// The key handlers below refer to option_listbox and inputbox before those fields are
        /// assigned further down. They only run on key events, after this method has set both
        /// fields.
        /// </summary>
        override public WidgetLayout CreateDefaultLayout()
        {
            //添加按键处理事件
            this.KeyDown += new KeyEventHandler(HandleKeyDown);
            // Preview runs on the widget before its children, so arrow keys move the list
            // selection even while the input box has focus. Example with 5 rows: index -1 goes to
            // 0, 2 goes to 3, and 4 stays at 4. Setting Handled stops the ListBox's own navigation
            // from moving the selection a second time.
            this.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Down)
                {
                    option_listbox.Focus();
                    if (option_listbox.SelectedIndex < 0 && option_listbox.Items.Count > 0)
                    {
                        option_listbox.SelectedIndex = 0;
                    }
                    else if (option_listbox.SelectedIndex < option_listbox.Items.Count - 1)
                    {
                        option_listbox.SelectedIndex++;
                    }
                    if (option_listbox.SelectedItem != null)
                    {
                        option_listbox.ScrollIntoView(option_listbox.SelectedItem);
                    }
                    e.Handled = true;
                }
                else if (e.Key == Key.Up)
                {
                    option_listbox.Focus();
                    // Up stops at the first row. With no selection (-1), the selection stays
                    // empty.
                    if (option_listbox.SelectedIndex > 0)
                    {
                        option_listbox.SelectedIndex--;
                    }
                    if (option_listbox.SelectedItem != null)
                    {
                        option_listbox.ScrollIntoView(option_listbox.SelectedItem);
                    }
                    e.Handled = true;
                }

                // While an IME is active the real key comes in ImeProcessedKey. Letters, digits,
                // number-pad keys, Back, Return and Delete send focus back to the input box, so
                // typing continues the query even from the list.
                if (e.Key == Key.ImeProcessed)
                {
                    if (
                        (e.ImeProcessedKey >= Key.A && e.ImeProcessedKey <= Key.Z) ||
                        (e.ImeProcessedKey >= Key.D0 && e.ImeProcessedKey <= Key.D9) ||
                        Weldalio.UI.Controls.KeyExtension.IsNumPad(e.ImeProcessedKey) || e.ImeProcessedKey == Key.Back ||
                        e.ImeProcessedKey == Key.Return || e.ImeProcessedKey == Key.Delete)
                    {
                        inputbox.Focus();
                    }
                }
                else
                {
                    if (
                        (e.Key >= Key.A && e.Key <= Key.Z) ||
                        (e.Key >= Key.D0 && e.Key <= Key.D9) ||
                        (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) ||
                        e.Key == Key.Back || e.Key == Key.Return || e.Key == Key.Delete)
                    {
                        inputbox.Focus();
                    }


                }
            };
            option_listbox = make_option_listbox();
            
            // Turns off horizontal scrolling so rows are held to the list width.
            option_listbox.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            var close_button = make_close_button();
            title_label = make_title_label();
            inputbox = make_input_box();
            // Clearing the text when the box is hidden fires TextChanged, which empties the list,
            // so the panel starts blank when shown again.
            inputbox.IsVisibleChanged += (sender, e) =>
            {
                if (!inputbox.IsVisible)
                {
                    inputbox.Clear();
                }
            };
            //界面布局
            DockPanel root = new DockPanel() { MaxWidth = 300 };
            // The title bar with the close button stays hidden until ShowHeader is called.
            title_panel.Visibility = Visibility.Collapsed;
            title_panel.SetBackgroundKey("Brush.Bar");
            title_panel.Children.Add(close_button);
            title_panel.Children.Add(title_label);
            DockPanel.SetDock(title_panel, Dock.Top);
            root.Children.Add(title_panel);
            root.Children.Add(inputbox);
            // The list is the last child, so it fills the space left under the title bar and input
            // box, both docked at the top.
            root.Children.Add(option_listbox);
            return new WidgetLayout()
            {
                Content = root,
            };
        }

        // event handlers.
        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            // Clearing the text also empties the list, through the TextChanged handler.
            if (e.Key == Key.Escape)
            {
                inputbox.Clear();
            }
            else if (e.Key == Key.Return)
            {
                // With no selected row, Return does nothing.
                var item = option_listbox.SelectedItem;
                if (item == null)
                    return;
                // Every list entry is a ListBoxItem wrapping one row built in
                // fill_options_from_code_list_items, so this cast chain gets the row.
                var stock_item = (item as ListBoxItem).Content as BlockStockKeyboardElfItem;
                // A row already marked as in the block is not added again, so pressing Return
                // twice sends only one add.
                if (!stock_item.isIn && BlockManager != null)
                {
                    BlockManager.AddSecurityToBlock(CurrentBlock, new List<Security>() { new Security((Market)stock_item.code_item.market, new Code(stock_item.code_item.code)) });

                    stock_item.isIn = true;
                }
                // Selecting the whole query lets the next keystroke replace it and start a new
                // search.
                inputbox.SelectAll();
            }
        }

        public override void MarketChanged(string market)
        {
        }
        // get initialial options.
        public override void StartDataFeed()
        {
            // The configured securities are appended without removing duplicates. If the combined
            // list is empty, no request is sent and the list is left as it is.
            List<Security> config_selfstock = DataService.Current.Provider.selfstock.query();
            List<Security> additional_codes = UserConfig.Current.securities;
            if (additional_codes != null && additional_codes.Count > 0)
            {
                config_selfstock.AddRange(additional_codes);
            }
            if (config_selfstock.Count <= 0)
            {
                return;
            }
            // Only the security name is requested, since the rows need nothing else from this
            // reply.
            RealtimeRequestArgs tempRequestArgs = new RealtimeRequestArgs(
                config_selfstock, new List<QuoteField> { QuoteField.security_name});

            data_requestor = DataService.Current.Provider.SendRequest(tempRequestArgs);

            data_requestor.RequestReplied((e, data) =>
            {
                RealtimeReplyData _data = data as RealtimeReplyData;
                GC_Timer_Instance.GetInstance().AddNewRequest(e);
                List<CodeListItem> codesList = new List<CodeListItem>();

                // Entries whose reply lacks a name are skipped. The raw code fills both the code
                // and the display-code slots of each item.
                foreach (var item in _data.data)
                {
                    FieldValue temp;

                    if (item.Value.TryGetValue(QuoteField.security_name, out temp))
                    {
                        codesList.Add(new CodeListItem(item.Key.Market.ToString(), item.Key.Code.ToString(), temp.ToString(), item.Key.Code.ToString()));

                    }
                }

                // The list is built in the callback, and the work on controls is handed to the
                // widget's Dispatcher at Send priority.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new Action<List<CodeListItem>>(handle_fill_option), codesList);

            });
        }
        private void handle_fill_option(List<CodeListItem> list)
        {
            // Focus goes to the input box, so typing can narrow the seeded list at once.
            inputbox.Focus();
            fill_options_from_code_list_items(
            new CodeListReplyData(
                list),
            string.Empty);
        }
        public override void StopDataFeed()
        {
            // Emptying the text also clears the list, through TextChanged.
            inputbox.Text = String.Empty;
        }

        //建立选项列表框
        private ListBox make_option_listbox()
        {
            // The selected-inactive brush is mapped to the active one, so the highlighted row
            // looks selected while focus stays in the input box.
            var list_box = new ListBox()
            {
                Width = 300,
                Height = 336,
                BorderThickness = new Thickness(1),
                Resources =
				{
					["ListBoxItem.SelectedInactive.Background"] = Theme.ResourceBrush("ListBoxItem.SelectedActive.Background"),
				}
            };
            DockPanel.SetDock(list_box, Dock.Bottom);
            return list_box;
        }

        //建立关闭按钮
        private Button make_close_button()
        {
            // Not focusable, so clicking close does not take focus away from the input box.
            var close_button = new SystemButton(TitleButtonContent.Close)
            {
                Padding = new Thickness(6),
                Height = 24,
                Background = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                Focusable = false,
            };
            close_button.Click += (sender, e) =>
            {
                // The panel may be hosted in a Popup or a WeldalioWindow. Both are looked up and
                // whichever exists is closed.
                var popup = Helpers.get_nearest_logical_parent_with_type<Popup>(sender as DependencyObject);
                if (popup != null)
                    popup.IsOpen = false;
                var window = Helpers.get_nearest_logical_parent_with_type<WeldalioWindow>(sender as DependencyObject);
                if (window != null)
                    window.Close();
            };
            DockPanel.SetDock(close_button, Dock.Right);
            return close_button;
        }

        //建立标题
        private Label make_title_label()
        {
            var label = new Label()
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                Padding = new Thickness(5),
            };
            DockPanel.SetDock(label, Dock.Left);
            return label;
        }
        //建立输入框
        private TextBox make_input_box()
        {
            var text_box = new TextBox()
            {
                Padding = new Thickness(4, 3, 0, 3),
                CharacterCasing = CharacterCasing.Upper,
                BorderThickness = new Thickness(1),
                FontWeight = FontWeights.Bold,
            };
            text_box.SetFontSizeKey("FontSize.Biggest");
            DockPanel.SetDock(text_box, Dock.Top);
            text_box.TextChanged += (sender, e) =>
            {
                // The text is rewritten through ToDBC. The caret position is saved before and
                // restored after, so editing mid-text keeps the caret in place.
                int sel_index = ((TextBox)e.Source).SelectionStart;
                ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.ToDBC();
                ((TextBox)e.Source).SelectionStart = sel_index;
                string query_key = ((TextBox)e.Source).Text;
                // An empty query clears the list without sending a request.
                if (query_key == "")
                {
                    option_listbox.Items.Clear();

                }
                else
                {
                    query_and_fill_options(query_key);
                }
            };

            text_box.PreviewKeyDown += (sender, e) =>

            {
                if (text_box.IsFocused && e.Key == Key.Down && option_listbox.Items.Count > 0)
                {
                    option_listbox.IsEnabled = true;
                    option_listbox.Focus();
                    KeyEventArgs eArgs = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Down);
                    eArgs.RoutedEvent = UIElement.KeyDownEvent;
                    option_listbox.RaiseEvent(eArgs);
                }
            };
            return text_box;
        }

        ////得到搜索结果
        private void query_and_fill_options(string query_key)
        {
            // Every text change sends its own request; only a reply for the current text
            // rebuilds the list.
            DataService.Current.Provider.SendRequest(
                new CodeListRequestArgs(query_key, string.Empty)).DoneUI((e, data) =>
                {

                    // Replies can come back out of order. Example: typing "60" then "600" sends
                    // two requests, and a late reply for "60" fails this check and is dropped. The
                    // request is still handed to GC_Timer_Instance either way.
                    if (inputbox.Text == query_key)
                        fill_options_from_code_list_items(data as CodeListReplyData, query_key);

                    GC_Timer_Instance.GetInstance().AddNewRequest(e);

                });
        }

        ///填充列表选项
        private void fill_options_from_code_list_items(CodeListReplyData reply, string query_key)
        {
            // The list is rebuilt from scratch on each reply, so rows from an earlier query never
            // linger.
            option_listbox.Items.Clear();
            foreach (var item in reply.data)
            {
                BlockStockKeyboardElfItem stockItem = new BlockStockKeyboardElfItem() { code_item = item };

                // A mouse press on a row does the same add-once-and-select-all as Return in
                // HandleKeyDown.
                stockItem.PreviewMouseDown += (sender, e) =>
                   {
                       var s = (sender as BlockStockKeyboardElfItem);
                       if (!s.isIn && BlockManager != null)
                       {
                           //添加到板块
                           BlockManager.AddSecurityToBlock(CurrentBlock, new List<Security>() { new Security((Market)s.code_item.market, new Code(s.code_item.code)) });
                           s.isIn = true;

                       }
                       inputbox.SelectAll();
                   };

                // The starting added/not-added state of each row comes from BlockManager at build
                // time.
                if (BlockManager != null)
                {
                    stockItem.isIn = BlockManager.IsInBlock(CurrentBlock, new Security((Market)item.market, new Code(item.code)));
                }

                var optionItem = new ListBoxItem() { Padding = new Thickness(3) };
                optionItem.Content = stockItem;
                option_listbox.Items.Add(optionItem);
            }

            // Preselecting the first row lets Return add the top match without any arrow keys.
            option_listbox.SelectedIndex = 0;
        }

        public void ShowHeader()
        {
            // The title bar is collapsed by default, so a host that needs the close button and
            // title must call this.
            title_panel.Visibility = Visibility.Visible;
        }

    }







    /// <summary>
    /// One row of the option list: fixed-width code and name on the left, market and a tip label on
    /// the right. The tip shows an add icon or an "already added" text, depending on isIn.
    /// </summary>
    class BlockStockKeyboardElfItem : UserControl
    {
        CodeListItem _code_item;
        bool _isIn;
        TextBlock CodeTextBlock = new TextBlock() { Width = 64 };
        TextBlock NameTextBlock = new TextBlock() { Width = 120 };
        TextBlock MarketTextBlock = new TextBlock() { Width = 45 };
        Label TipLabel = new Label() { Width = 52, HorizontalContentAlignment = HorizontalAlignment.Right };
        DockPanel format_panel = new DockPanel() { LastChildFill = false };
        WeldalioIcon tipImage = new WeldalioIcon("DrawingGroup.BlueCircleAdd", "Brush.ImageBlue", "WeldalioIcon.MouseOver.Fill");
        TextBlock tipText = new TextBlock() { Text = "已添加" };
        internal BlockStockKeyboardElfItem()
        {
            Padding = new Thickness(2, 2, 0, 2);


            DockPanel.SetDock(CodeTextBlock, Dock.Left);
            CodeTextBlock.SetForegroundKey("Brush.SecurityCode");
            format_panel.Children.Add(CodeTextBlock);
            DockPanel.SetDock(NameTextBlock, Dock.Left);
            NameTextBlock.SetForegroundKey("Brush.SecurityName");
            format_panel.Children.Add(NameTextBlock);
            DockPanel.SetDock(TipLabel, Dock.Right);
            format_panel.Children.Add(TipLabel);
            DockPanel.SetDock(MarketTextBlock, Dock.Right);
            MarketTextBlock.SetForegroundKey("Brush.SecurityMarket");
            // MarketTextBlock sits at the right, just before TipLabel. Widths 64+120+45+52 = 281
            // fit the 300-wide list.
            format_panel.Children.Add(MarketTextBlock);


            tipText.SetFontSizeKey("FontSize.Smallest");
            tipText.Padding = new System.Windows.Thickness(0);
            tipText.Height = 14;

            tipImage.Width = 14;
            Content = format_panel;
        }


        /// <summary>
        /// The setter copies the display code, name and display market into the text blocks, so
        /// value must not be null.
        /// </summary>
        public CodeListItem code_item
        {
            get
            {
                return _code_item;
            }
            set
            {
                _code_item = value;
                CodeTextBlock.Text = value.code_display;
                NameTextBlock.Text = value.name;
                MarketTextBlock.Text = value.market_display;
            }
        }

        /// <summary>
        /// The setter swaps TipLabel content: true shows the tip text, false shows the add icon.
        /// Each row owns its own text and icon instances.
        /// </summary>
        public bool isIn
        {//用于标记一个已经添加到画面上的项是否已经在板块内了。
            get
            {
                return _isIn;
            }
            set
            {
                if (value)
                {
                    TipLabel.Content = tipText;
                }
                else
                {
                    TipLabel.Content = tipImage;
                }
                _isIn = value;
            }
        }
    }



}
