/*
 * Builds a drop-down button on a block bar that opens a popup listing the blocks of one of four
 * lists, sorted by a one-letter key and laid out as vertical wrap columns, split into pages of 68
 * items. The constructor sets up the list and flags from the popup item kind and wires ItemBtn's
 * title, drop-down button and click events; the popup itself is built on the first title press or
 * drop-down click. Choosing an item by mouse or Enter stores its Block in the command info on
 * item_radio's Tag, checks item_radio and shows the item's name as the button title. Arrow keys
 * move a highlight tracked in the static current_dock, which every instance shares, and can cross
 * pages in the multi-page layout. For the concept kind, opening the popup also requests the three
 * securities of Blocks.gn_index_bk with the highest rise percentage and shows them beside the page
 * buttons.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace Product.B2B
{
    class PopupComboBoxItem
    {
        /// <summary>
        /// Also the placeholder title: while ItemBtn.TitleBlock.Text equals Name, no block is
        /// selected, and the title press and release handlers open the popup only in that state.
        /// </summary>
        private string Name { get; set; }//display content
        private bool NeedBottomPanel { get; set; }//need data tips
        private bool NeedMultiPageMenu { get; set; }//need pages
        private bool NeedStartRequest { get; set; }//need to start a request
        private bool NeedAIGCSomeMemory { get; set; }//needAIGCSomeMemory
        /// <summary>
        /// Source of the items. init_stocks_grid indexes it by block name into dic_stocks_gird, so
        /// of two blocks with the same name only the later one stays reachable.
        /// </summary>
        private List<Block> StockList { get; set; }//need list
        /// <summary>
        /// When true, the drop-down button always opens the popup; when false, each click toggles
        /// it.
        /// </summary>
        private bool IsOpenOnlyTrue { get; set; }//need to open menu
        #region Public Field
        /// <summary>
        /// The bar button returned by BlockThirdBar.AddPopupButton; its Tag carries the
        /// BarCommandInfo that SetBlock writes the chosen block into.
        /// </summary>
        public WeldalioTag item_radio;
        /// <summary>
        /// Starts as an empty Popup and is replaced by make_item_menu on the first open, so
        /// handlers attached to this first instance do not carry over.
        /// </summary>
        private Popup item_menu = new Popup();
        /// <summary>
        /// While true, the next title press or drop-down click rebuilds the popup; it is cleared
        /// after each build, so setting it to true from outside forces a rebuild with fresh lists.
        /// </summary>
        public bool IsLastestBlockTreeXmlOfItem = true;
        public WeldalioCustomComboBox ItemBtn = new WeldalioCustomComboBox() { Padding = new Thickness(7, 0, 0, 0) };
        /// <summary>
        /// Bottom strip of the multi-page popup holding the page-number buttons and, for the
        /// concept kind, the data panel; it is recreated on every build.
        /// </summary>
        private DockPanel numPanel = new DockPanel();
        /// <summary>
        /// Pages keyed from 1; GoToItemPage shows one and collapses the rest.
        /// </summary>
        Dictionary<int, WrapPanel> dicItemWrapPanel = new Dictionary<int, WrapPanel>();
        /// <summary>
        /// The data panel's slots keyed 1..requestNum, each holding a "name" and a "data" TextBlock
        /// filled by UpdateDataPanel.
        /// </summary>
        private Dictionary<int, DockPanel> DockPanelList = new Dictionary<int, DockPanel>();
        /// <summary>
        /// Maps a block's display name to its Block; every selection path looks the clicked or
        /// focused label text up here.
        /// </summary>
        Dictionary<string, Block> dic_stocks_gird = new Dictionary<string, Block>();
        private string itemNameKey;
        #endregion

        #region Parameter
        /// <summary>
        /// Fixed height of each page's WrapPanel, which makes the vertical wrap start a new column
        /// once an item would pass this height.
        /// </summary>
        int PopHeight = 425;
        /// <summary>
        /// Minimum page width; PrasePopupButtonParameter resets it to 0 and only the concept kind
        /// sets it back to 600.
        /// </summary>
        int PopWidth = 600;
        /// <summary>
        /// Items per page. Page count and each item's page both derive from it, and SetFocus
        /// doubles it because every item contributes two labels.
        /// </summary>
        int WrapPanelChildrenCount = 68;
        BlockBarCommand itemCommand = BlockBarCommand.idea_stock;
        /// <summary>
        /// Both the number of securities requested for the data panel and the number of slots
        /// InitDataPanel builds for them.
        /// </summary>
        private int requestNum = 3;
        /// <summary>
        /// Overrides the sort letter for names whose first character is one of these keys;
        /// init_stocks_grid applies it after the pinyin helper runs.
        /// </summary>
        private Dictionary<string, string> RightPinYin = new Dictionary<string, string>()
        {
            { "3", "S" },
            { "4", "S" },
            { "广", "G" },
            { "期", "Q" },
            { "万", "W" },
            { "无", "W" },
            { "页", "Y" },
            { "石", "S" },
            { "种", "Z" },
            { "家", "J" },
            { "其", "Q" },
            { "区", "Q" }
        };
        #endregion
        public PopupComboBoxItem(BlockThirdBar bar, PopupItems.PopupItem item)
        {
            // Runs first so that itemCommand, Name and itemNameKey are set before they are passed
            // to the bar and to ItemBtn.
            PrasePopupButtonParameter(item);
            ItemBtn.NameKey = itemNameKey;
            // Get_item_stock_menu wires ItemBtn's events and returns it, so the bar receives a
            // fully wired button.
            item_radio = bar.AddPopupButton(itemCommand, Name, Get_item_stock_menu());
        }
        private void PrasePopupButtonParameter(PopupItems.PopupItem item)
        {
            // Reset so that only the concept kind gets a minimum width; the other kinds leave it
            // at 0.
            PopWidth = 0;
            switch (item)
            {
                // Only the concept kind turns on the data panel, paging, the data request,
                // detaching of label click handlers and open-only behaviour; the other kinds keep
                // every flag false and get a single-page popup.
                case PopupItems.PopupItem.Idea:
                    {
                        itemCommand = BlockBarCommand.idea_stock;
                        this.Name = "概念";
                        itemNameKey = "Product.ConceptStock";
                        StockList = Blocks.Idea_stocks_list;
                        NeedBottomPanel = true;
                        NeedMultiPageMenu = true;
                        NeedStartRequest = true;
                        NeedAIGCSomeMemory = true;
                        IsOpenOnlyTrue = true;
                        PopWidth = 600;
                    }
                    break;
                case PopupItems.PopupItem.Region:
                    {
                        itemCommand = BlockBarCommand.region_stock;
                        this.Name = "地域";
                        itemNameKey = "Product.RegionStock";
                        StockList = Blocks.region_stocks_list;
                    }
                    break;
                case PopupItems.PopupItem.Industry:
                    {
                        itemCommand = BlockBarCommand.industry_stock;
                        this.Name = "行业";
                        itemNameKey = "Product.IndustryStock";
                        StockList = Blocks.Industry_stocks_list;
                    }
                    break;
                case PopupItems.PopupItem.Index:
                    {
                        itemCommand = BlockBarCommand.index_stock;
                        this.Name = "指标股";
                        itemNameKey = "Product.IndexStock";
                        StockList = Blocks.index_stocks_list;
                    }
                    break;
                // An unknown kind leaves StockList and the flags unset, and itemCommand keeps its
                // idea_stock default.
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds a fresh popup from StockList, resetting numPanel and the page dictionary so that
        /// a rebuild leaves no stale pages or buttons behind.
        /// </summary>
        private Popup make_item_menu()
        {
            Popup menu = new Popup();
            numPanel = new DockPanel();
            dicItemWrapPanel = new Dictionary<int, WrapPanel>();
            if (NeedMultiPageMenu)
            {
                // Detaches the handler from the previous popup before attaching it to the new one,
                // so the popup being replaced stops reacting to keys.
                if (item_menu != null)
                {
                    item_menu.PreviewKeyDown -= new KeyEventHandler(MultiPageMenuPreviewKeyDown);
                }
                menu.PreviewKeyDown += new KeyEventHandler(MultiPageMenuPreviewKeyDown);
            }
            else
            {
                menu.PreviewKeyDown += new KeyEventHandler(SinglePageMenuPreviewKeyDown);
            }
            DockPanel itemContentPageMenuPanel = new DockPanel();//menu bg
            StackPanel itemContentPage = new StackPanel();//page panel
            numPanel.LastChildFill = false;

            Border container = new Border
            {
                BorderThickness = new Thickness(1),
                Child = itemContentPageMenuPanel
            };
            container.SetBorderBrushKey(BrushKeys.ContainerBorder);
            itemContentPageMenuPanel.SetBackgroundKey(BrushKeys.Module);

            // Holds the letter of the previous item; it starts as a value no letter equals, so the
            // first item always shows its letter badge.
            string tag = "-";
            init_stocks_grid();
            // Ordering by the letter groups names under their initial; within one letter the order
            // is whatever OrderBy keeps from the dictionary.
            var stocks_pinyin_list = dic_stocks_pinyin
                                    .OrderBy(it => it.Value).ToList();

            // Adds one page for a partial remainder. Example: 150 items give 150 / 68 = 2 full
            // pages plus 1, so 3 pages keyed 1 to 3.
            var item_page_count = stocks_pinyin_list.Count % WrapPanelChildrenCount == 0 ? 0 : 1;
            for (var j = 0; j < stocks_pinyin_list.Count / WrapPanelChildrenCount + item_page_count; j++)
            {
                WrapPanel ItemWrapPanel = new WrapPanel
                {
                    Orientation = Orientation.Vertical,
                    Height = PopHeight,
                    MinWidth = PopWidth,
                    Margin = new Thickness(10, 10, 0, 5),
                };
                this.dicItemWrapPanel[j + 1] = ItemWrapPanel;

                itemContentPage.Children.Add(ItemWrapPanel);
                // Buttons are numbered from the highest page down: with 150 items (149 / 68 = 2),
                // j = 0, 1 and 2 give 3, 2 and 1. Each is docked right, so the first one sits
                // rightmost and the strip reads 1, 2, 3 from left to right.
                Button button = new NomalBtn()
                {
                    Content = (stocks_pinyin_list.Count - 1) / WrapPanelChildrenCount - j + 1,
                    Foreground = Brushes.White,
                    Margin = new Thickness(5, 0, 0, 3)
                };
                button.SetBackgroundKey(BrushKeys.BackgroundF2);
                DockPanel.SetDock(button, Dock.Right);
                // ItemButtonClick uses the button's number as the page key, which is why the
                // label, not j, decides the page shown.
                button.Click += new RoutedEventHandler(ItemButtonClick);
                // Page 1 is the one SetFocus normally shows, so its button starts highlighted.
                if (button.Content.ToString().Equals("1"))
                {
                    button.SetBackgroundKey(BrushKeys.HighLight);
                }
                numPanel.Children.Add(button);

            }
            //数据面板
            if (NeedBottomPanel)
            {
                // Docked left, it shares the strip with the right-docked page buttons.
                StackPanel dataPanel = InitDataPanel();
                DockPanel.SetDock(dataPanel, Dock.Left);
                numPanel.Children.Add(dataPanel);
            }

            // The badge is visible only on the first item of each letter group; items that repeat
            // the letter keep a hidden badge so their names still line up.
            foreach (KeyValuePair<string, string> item in stocks_pinyin_list)
            {
                Visibility visibility = Visibility.Hidden;
                if (tag != item.Value)
                {
                    visibility = Visibility.Visible;
                }
                // IndexOf gives the item's position in the sorted list, and the integer division
                // picks its page, e.g. position 70 lands on page 70 / 68 + 1 = 2.
                this.dicItemWrapPanel[stocks_pinyin_list.IndexOf(item) / WrapPanelChildrenCount + 1].Children.Add(MakeItem(item.Value, item.Key, visibility));

                tag = item.Value;
            }

            DockPanel.SetDock(itemContentPage, Dock.Top);
            itemContentPageMenuPanel.Children.Add(itemContentPage);
            // The page strip is added only for the paged layout, so in the single-page layout the
            // data panel is not shown either.
            if (NeedMultiPageMenu)
            {
                DockPanel.SetDock(numPanel, Dock.Bottom);
                itemContentPageMenuPanel.Children.Add(numPanel);
            }

            menu.Child = container;
            return menu;
        }
        /// <summary>
        /// Create a prompt data panel
        /// </summary>
        /// <returns></returns>
        private StackPanel InitDataPanel()
        {
            // Builds a heading and requestNum empty slots; their text and colour are filled in
            // later by UpdateDataPanel.
            StackPanel panel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(10, 0, 0, 0)
            };
            TextBlock hot = new TextBlock();
            hot.set_ui_text(     "Product.HotIdea");
            panel.Children.Add(hot);
            for (int i = 0; i < this.requestNum; i++)
            {
                DockPanel dataDockPanel = new DockPanel
                {
                    Margin = new Thickness(5, 0, 5, 0)
                };
                //prompt the price increase and decrease box by default
                TextBlock name = new TextBlock
                {
                    Tag = "name",
                    Margin = new Thickness(5, 0, 5, 0)
                };
                TextBlock data = new TextBlock
                {
                    Tag = "data",
                    Margin = new Thickness(5, 0, 5, 0)
                };
                DockPanel.SetDock(name, Dock.Left);
                DockPanel.SetDock(data, Dock.Left);
                DockPanel.SetDock(dataDockPanel, Dock.Left);
                dataDockPanel.Children.Add(name);
                dataDockPanel.Children.Add(data);
                panel.Children.Add(dataDockPanel);
                // Keys start at 1 to match the counter that UpdateDataPanel walks through.
                DockPanelList[i + 1] = dataDockPanel;
            }
            return panel;
        }
        /// <summary>
        /// Builds one row: a letter badge docked left and the name label filling the rest. Other
        /// code relies on the name label being Children[1] of the returned DockPanel.
        /// </summary>
        private DockPanel MakeItem(string Tag, string content, Visibility tagshow)
        {
            Label tag = new Label
            {
                Content = Tag,
                Foreground = Brushes.White,
                Visibility = tagshow,
                Padding = ThickNessHelper.zero,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0, 0, 10, 0)
            };
            // Sets the width to the rendered height once layout has measured it, so the badge
            // comes out square whatever the font size.
            tag.Loaded += delegate (object sender, RoutedEventArgs e)
            {
                (sender as FrameworkElement).Width = (sender as FrameworkElement).ActualHeight;
            };
            tag.SetForegroundKey("PalleteBrush.Foreground.Static");
            tag.SetBackgroundKey(BrushKeys.HighLight);

            // The Name "name" is what AIGCSomeMemory filters on to find item labels; the label's
            // content is the dictionary key used on selection.
            Label item_label = new Label
            {
                Content = content,
                Name = "name",
                Background = Brushes.Transparent,
                Padding = new Thickness(4, 0, 4, 0),
                Margin = new Thickness(0, 0, 21, 0)
            };
            item_label.Focus();
            item_label.SetResourceReference(FrameworkElement.FocusVisualStyleProperty, "FocusVisual");
            // Leaving the item or losing focus clears its highlight, which is how the previously
            // focused item gets unhighlighted when arrow keys or the mouse move focus elsewhere.
            item_label.MouseLeave += delegate (object sender, MouseEventArgs e)
            {
                (sender as Label).SetBackgroundKey(BrushKeys.Transparent);
            };
            item_label.LostFocus += delegate (object sender, RoutedEventArgs e)
            {
                (sender as Label).SetBackgroundKey(BrushKeys.Transparent);
            };
            item_label.SetForegroundKey("PalleteBrush.Foreground.Static");
            item_label.MouseLeftButtonDown += Item_label_MouseLeftButtonDown;

            DockPanel.SetDock(tag, Dock.Left);
            DockPanel.SetDock(item_label, Dock.Right);
            DockPanel dock = new DockPanel();
            dock.LastChildFill = true;
            dock.Children.Add(tag);
            dock.Children.Add(item_label);
            dock.Margin = new Thickness(0, 0, 0, 5);
            item_label.MouseEnter += item_label_MouseEnter;
            return dock;
        }
        /// <summary>
        /// Clears the highlight on the item recorded in current_dock, then highlights and focuses
        /// the hovered label and records its row, so hovering and arrow keys work from the same
        /// position.
        /// </summary>
        private void item_label_MouseEnter(object sender, MouseEventArgs e)
        {
            (current_dock.Children[1] as Label).Background = Brushes.Transparent;
            (sender as Label).SetBackgroundKey(BrushKeys.HighLight);
            (sender as Label).Focusable = true;
            (sender as Label).Focus();
            current_dock = (sender as Label).Parent as DockPanel;
        }
        /// <summary>
        /// A mouse pick resolves the label text to its Block, selects it, closes the popup and
        /// records the path with Name.
        /// </summary>
        private void Item_label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var stock_code_name = (sender as Label).Content.ToString();

            if (dic_stocks_gird.TryGetValue(stock_code_name, out Block select_block))
            {
                ItemBtn.TitleBlock.Text = stock_code_name;
                // Stores the block in item_radio's command info before checking the radio, so
                // handlers reacting to the check find the new block.
                SetBlock(item_radio, select_block);//button command staff one time
                SetDropTagChecked(item_radio);
                item_menu.IsOpen = false;
                BratenorData.SetCurPath(2, Name);
            }
        }
        /// <summary>
        /// A failed request is swallowed and leaves the panels as they were. Overlapping opens can
        /// run several requests at once.
        /// </summary>
        async void StartRequest()
        {
            // Only the concept kind requests data; the other kinds have no data panel to fill.
            if (!NeedStartRequest)
            {
                return;
            }
            try
            {
            ///////////////Start requesting stock(flash data)
            SortArgs grid_sort_args = new SortArgs(0,
                this.requestNum,
                SortOrder.Desc,
                QuoteFields.rise_percentage);
            // Asks for the first requestNum entries of the block's members sorted by rise
            // percentage, highest first.
            SortedCollectionReplyData grid_data = new SortedCollectionReplyData(await NewProtocol.DataCenter.RequestSortedCollectionV2(Blocks.gn_index_bk.id, grid_sort_args), grid_sort_args);
            if (grid_data.securities.Count != 0)
            {
                var fields = new List<QuoteField> { QuoteFields.rise_percentage, QuoteFields.security_name };
                // A second request fetches name and rise percentage for those securities, since
                // the sorted reply is used only for the list of securities.
                var realtimeResponse = await NewProtocol.DataCenter.RequestRealtimeV2(grid_data.securities, fields);
                // The reply data is built before realtimeResponse.Reset() runs.
                RealtimeReplyData data = new RealtimeReplyData(realtimeResponse, fields);
                realtimeResponse.Reset();
                UpdateDataPanel(data);
            }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Populate datas with bottom panels
        /// </summary>
        /// <param name="data"></param>
        private void UpdateDataPanel(RealtimeReplyData data)
        {
            // Fills slots in the order data.data enumerates its securities: the first goes to slot
            // 1, the second to slot 2, and so on. A reply with more entries than slots makes the
            // DockPanelList lookup throw KeyNotFoundException, which the catch swallows, leaving
            // the slots already filled as they are.
            try
            {
                var x = 1;
                // Populate datas with bottom panels
                foreach (KeyValuePair<Security, Dictionary<Field, object>> kv in data.data)
                {
                    foreach (var panel in this.DockPanelList[x].Children)
                    {
                        // Each slot holds exactly two TextBlocks, so any child not tagged "name"
                        // is treated as the data field.
                        if ((panel as TextBlock).Tag == "name")
                        {
                            if (kv.Value.ContainsKey(QuoteFields.security_name))
                            {
                                (panel as TextBlock).Text = FieldTextConverter.Convert(FieldDataType.stock_code, kv.Value[QuoteFields.security_name], null);
                            }
                            (panel as TextBlock).SetForegroundKey(BrushKeys.SecurityName);
                        }
                        else
                        {
                            // The rise_percentage value is read here only when that field is
                            // present.
                            if (kv.Value.ContainsKey(QuoteFields.rise_percentage))
                            {
                                (panel as TextBlock).Text = FieldTextConverter.Convert(kv.Key, QuoteFields.rise_percentage, kv.Value[QuoteFields.rise_percentage].ToString(), FieldValueFormat.Tag);
                                (panel as TextBlock).SetForegroundKey(FieldColorKeyCoverter.get_compare_base_brush(kv.Value[QuoteFields.rise_percentage].ValueAsDouble()));
                            }
                        }
                    }
                    x += 1;
                }
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// Adds StockList to dic_stocks_gird without clearing it first, so a later call can only
        /// add or overwrite names. It then rebuilds dic_stocks_pinyin from the whole dictionary and
        /// applies the RightPinYin overrides.
        /// </summary>
        private void init_stocks_grid()
        {
            foreach (var stock in StockList)
            {
                dic_stocks_gird[stock.name] = stock;
            }
            dic_stocks_pinyin = Helpers.GetFristPinyinList(dic_stocks_gird);
            // The keys are copied to a list first because the loop writes to the same dictionary,
            // and writing during a live enumeration of its keys would throw.
            foreach (var dic_name in dic_stocks_pinyin.Keys.Where(q => RightPinYin.ContainsKey(q.Substring(0, 1))).ToList())
            {
                dic_stocks_pinyin[dic_name] = RightPinYin[dic_name.Substring(0, 1)];
            }
        }
        /// <summary>
        /// Display name mapped to its one-letter sort key; make_item_menu orders items by this
        /// value.
        /// </summary>
        private Dictionary<string,string> dic_stocks_pinyin = new Dictionary<string, string>();
        
        private void ItemButtonClick(object sender, RoutedEventArgs e)
        {
            // The button's number is the page key, so button "2" shows dicItemWrapPanel[2] and
            // collapses the others.
            GoToItemPage(dicItemWrapPanel, Convert.ToInt32((sender as Button).Content));
            SetButtonBackground(numPanel, (sender as Button).Content.ToString());
        }
        /// <summary>
        /// Wires ItemBtn and the popup's fixed settings; called once from the constructor. The
        /// events it attaches build and open the popup later.
        /// </summary>
        public WeldalioCustomComboBox Get_item_stock_menu()
        {
            ItemBtn.MouseLeftButtonDown += ItemStockMenuPreviewKeyDown;
            // At this point item_menu is still the initial empty popup, so only labels already in
            // it are affected.
            AIGCSomeMemory(this.item_menu);
            item_menu.StaysOpen = false;
            item_menu.Focusable = true;
            ItemBtn.TitleBlock.MouseDown += this.ItemStockMenuWithTitleMouseDown;
            ItemBtn.TitleBlock.MouseUp += this.ItemStockMenuWithTitleMouseUp;
            item_menu.Placement = PlacementMode.Bottom;
            ItemBtn.DropDownButton.Click += this.ItemStockMenuWithButtonCheck;
            return ItemBtn;
        }
        private void MultiPageMenuPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Navigation relies on the vertical WrapPanel layout: items fill a column top to
            // bottom, so Up and Down step by one index and Left and Right step by a whole column.
            if ((e.Key).IsArrow())
            {
                // In the paged layout only the current page is Visible, so the first visible
                // WrapPanel is the page being browsed.
                var wrap = ((sender as Popup).find_logic_children<WrapPanel>()
                    .Where(q => q.Visibility.Equals(Visibility.Visible))
                    ).FirstOrDefault();
                // Reverse lookup of the page's key; if no page matches, the default key 0 is used.
                var currentPage = dicItemWrapPanel.Where(q => q.Value == wrap).FirstOrDefault().Key;
                int wrapCountLabel = wrap.Children.Count;
                double wrapPanelheight = wrap.ActualHeight;
                double labelheight = ((wrap.Children[0] as DockPanel).ActualHeight + 5);
                // Items per column, e.g. a 425-high page with 20-high rows plus the 5 bottom
                // margin fits 425 / 25 = 17.
                double labelofEachRow = wrapPanelheight / labelheight;
                //in the index of the pile
                int openArrr = wrap.Children.IndexOf(current_dock);

                switch (e.Key)
                {
                    case Key.Left:
                        {
                            // A column back still lies on this page; otherwise Left moves to the
                            // previous page.
                            if (openArrr - labelofEachRow >= 0)//in the page
                            {
                                if (openArrr - (int)labelofEachRow < wrapCountLabel)
                                {
                                    var item = wrap.Children[openArrr - (int)labelofEachRow] as DockPanel;
                                    MoveItemFocus(item);
                                }
                            }
                            else
                            {
                                if (currentPage > 1)
                                {
                                    GoToItemPage(dicItemWrapPanel, currentPage - 1);
                                    SetButtonBackground(numPanel, (currentPage - 1).ToString());
                                    wrap = ((sender as Popup).find_logic_children<WrapPanel>()
                                       .Where(q => q.Visibility.Equals(Visibility.Visible))
                                       ).FirstOrDefault();
                                    // Lands in the same row of the previous page's last column.
                                    // With a full previous page of 68 items, 17 per column and the
                                    // item at index 3, the target is 68 - 17 + 3 = 54. The checks
                                    // skip the move when the index falls outside that page.
                                    if (wrap.Children.Count >= 0 && wrap.Children.Count - (int)labelofEachRow + openArrr < wrap.Children.Count && wrap.Children.Count - (int)labelofEachRow + openArrr >= 0)
                                    {
                                        var item = wrap.Children[wrap.Children.Count - (int)labelofEachRow + openArrr] as DockPanel;
                                        MoveItemFocus(item);
                                    }
                                }
                            }
                        }
                        break;
                    case Key.Up:
                        {
                            if (openArrr - 1 >= 0)//in the page
                            {
                                if (openArrr - 1 < wrapCountLabel)
                                {
                                    var item = wrap.Children[openArrr - 1] as DockPanel;
                                    MoveItemFocus(item);
                                }
                            }
                            else
                            {
                                if (currentPage > 1)
                                {
                                    GoToItemPage(dicItemWrapPanel, currentPage - 1);
                                    SetButtonBackground(numPanel, (currentPage - 1).ToString());
                                    wrap = ((sender as Popup).find_logic_children<WrapPanel>()
                                        .Where(q => q.Visibility.Equals(Visibility.Visible))
                                        ).FirstOrDefault();
                                    // Moving up from the first item of a page goes to the last
                                    // item of the previous page.
                                    if (wrap.Children.Count > 0)
                                    {
                                        var item = wrap.Children[wrap.Children.Count - 1] as DockPanel;
                                        MoveItemFocus(item);
                                    }
                                }
                            }
                        }
                        break;
                    case Key.Right:
                        {
                            // A column forward still lies on this page; otherwise Right moves to
                            // the next page.
                            if (openArrr + labelofEachRow < wrapCountLabel)
                            {
                                if (openArrr + (int)labelofEachRow >= 0)
                                {
                                    var item = wrap.Children[openArrr + (int)labelofEachRow] as DockPanel;
                                    MoveItemFocus(item);
                                }
                            }
                            else
                            {
                                if (currentPage < dicItemWrapPanel.Count)
                                {
                                    GoToItemPage(dicItemWrapPanel, currentPage + 1);
                                    SetButtonBackground(numPanel, (currentPage + 1).ToString());
                                    // Keeps the count of the page being left, because the target
                                    // row is computed from the position within its last column.
                                    var wrapCount = wrap.Children.Count;
                                    wrap = ((sender as Popup).find_logic_children<WrapPanel>()
                                        .Where(q => q.Visibility.Equals(Visibility.Visible))
                                        ).FirstOrDefault();
                                    // Lands in the same row of the next page's first column: from
                                    // index 54 on a page of 68 with 17 per column, 17 - 68 + 54 =
                                    // 3. The range checks skip the move when the next page is too
                                    // short.
                                    if (wrap.Children.Count > 0 && (int)labelofEachRow - wrapCount + openArrr >= 0 && (int)labelofEachRow - wrapCount + openArrr < wrap.Children.Count)
                                    {
                                        var item = wrap.Children[(int)labelofEachRow - wrapCount + openArrr] as DockPanel;
                                        MoveItemFocus(item);
                                    }
                                }
                            }
                        }
                        break;
                    case Key.Down:
                        {
                            if (openArrr + 1 < wrapCountLabel)
                            {
                                if (openArrr + 1 >= 0)
                                {
                                    var item = wrap.Children[openArrr + 1] as DockPanel;
                                    MoveItemFocus(item);
                                }
                            }
                            else
                            {
                                if (currentPage < dicItemWrapPanel.Count)
                                {
                                    GoToItemPage(dicItemWrapPanel, currentPage + 1);
                                    SetButtonBackground(numPanel, (currentPage + 1).ToString());
                                    wrap = ((sender as Popup).find_logic_children<WrapPanel>()
                                        .Where(q => q.Visibility.Equals(Visibility.Visible))
                                        ).FirstOrDefault();
                                    // Moving down from a page's last item goes to the first item
                                    // of the next page.
                                    if (wrap.Children.Count > 0)
                                    {
                                        var item = wrap.Children[0] as DockPanel;
                                        MoveItemFocus(item);
                                    }
                                }
                            }
                        }
                        break;
                    default: break;
                }
            }
            // Enter always closes the popup, but selects only when the focused row's name is a
            // known block.
            if (e.Key == Key.Return)//run
            {
                //Decode the return index,search Stock,replace when touched
                var stock_code_name = (current_dock.Children[1] as Label).Content.ToString();
                if (dic_stocks_gird.TryGetValue(stock_code_name, out Block select_block))
                {
                    ItemBtn.TitleBlock.Text = stock_code_name;
                    SetBlock(item_radio, select_block);//button command staff one time
                    SetDropTagChecked(item_radio);
                }
                this.item_menu.IsOpen = false;
            }
        }
        #region IndexMenu
        /// <summary>
        /// If the radio is already checked (or null), setting it again would raise nothing, so the
        /// Checked event is raised by hand and listeners re-run for the newly stored block.
        /// </summary>
        public void SetDropTagChecked(WeldalioTag radio)
        {
            if (radio.IsChecked == false)
            {
                radio.IsChecked = true;
            }
            else
            {
                radio.RaiseEvent(new RoutedEventArgs(WeldalioTag.CheckedEvent));
            }
        }
        /// <summary>
        /// Same column geometry as the paged handler but with one WrapPanel and no page crossing:
        /// moves past either end are ignored.
        /// </summary>
        private void SinglePageMenuPreviewKeyDown(object sender, KeyEventArgs e)
        {
            Popup menu = (sender as Popup);
            if ((e.Key).IsArrow())
            {
                var wrap = menu.find_logic_children<WrapPanel>().FirstOrDefault();
                int wrapCountLabel = wrap.Children.Count;
                double wrapPanelheight = wrap.ActualHeight;
                double labelheight = ((wrap.Children[0] as DockPanel).ActualHeight + 5);
                // Items per column, worked out from rendered heights the same way as in the paged
                // handler.
                double labelofEachRow = wrapPanelheight / labelheight;
                var openArrr = wrap.Children.IndexOf(current_dock);

                switch (e.Key)
                {
                    case Key.Left:
                        {
                            if (openArrr - labelofEachRow >= 0)//没有越界
                            {
                                var item = wrap.Children[openArrr - (int)labelofEachRow] as DockPanel;
                                MoveItemFocus(item);
                            }
                        }
                        break;
                    case Key.Up:
                        {
                            if (openArrr - 1 >= 0)//没有越界
                            {
                                var item = wrap.Children[openArrr - 1] as DockPanel;
                                MoveItemFocus(item);
                            }
                        }
                        break;
                    case Key.Right:
                        {
                            if (openArrr + labelofEachRow < wrapCountLabel)
                            {
                                var item = wrap.Children[openArrr + (int)labelofEachRow] as DockPanel;
                                MoveItemFocus(item);
                            }
                        }
                        break;
                    case Key.Down:
                        {
                            if (openArrr + 1 < wrapCountLabel)
                            {
                                var item = wrap.Children[openArrr + 1] as DockPanel;
                                MoveItemFocus(item);
                            }
                        }
                        break;
                    default: break;
                }
            }
            // Unlike a mouse pick, Enter closes the popup even when the focused name is not in
            // dic_stocks_gird.
            if (e.Key == Key.Return)
            {
                //Decode the return index,search Stock,replace when touched
                var stock_code_name = (current_dock.Children[1] as Label).Content.ToString();
                if (dic_stocks_gird.TryGetValue(stock_code_name, out Block select_block))
                {
                    ItemBtn.TitleBlock.Text = stock_code_name;
                    SetBlock(item_radio, select_block);//button command staff one time
                    SetDropTagChecked(item_radio);
                    BratenorData.SetCurPath(2, Name);
                }
                item_menu.IsOpen = false;
            }
        }
        /// <summary>
        /// Static, so one focused row is shared by every instance; each open resets it through
        /// SetFocus.
        /// </summary>
        public static DockPanel current_dock { get; set; }
        /// <summary>
        /// Highlights and focuses the target; the previous row clears its own highlight in its
        /// LostFocus handler, so no explicit unhighlight is needed here.
        /// </summary>
        public void MoveItemFocus(DockPanel to_dock)
        {
            // Children[1] is the name label because MakeItem adds the badge first.
            Label item_label = to_dock.Children[1] as Label;
            item_label.SetBackgroundKey(BrushKeys.HighLight);
            item_label.Focusable = true;
            item_label.Focus();
            current_dock = to_dock;
        }
        /// <summary>
        /// Puts focus on the item whose name matches the current title, or on the first item when
        /// the title is still Name. In the paged layout it also shows that item's page and
        /// highlights its button. Errors, such as an empty menu without a second label, are
        /// swallowed.
        /// </summary>
        public void SetFocus(Popup menu, TextBlock title, Dictionary<int, WrapPanel> dicItemWrapPanel = null, DockPanel numPanel = null)
        {
            try
            {
                // Every row contributes two labels, badge then name, so name labels sit at odd
                // indexes; this relies on find_logic_children returning them in page order.
                var list = menu.find_logic_children<Label>().ToList();
                var redo = list.Where(it => it.Content.ToString().Equals(title.Text)).FirstOrDefault();
                // Resets every name label's background so a highlight left by an earlier open does
                // not remain.
                list.ForEach(o =>
                {
                    if (list.IndexOf(o) % 2 != 0)
                    {
                        o.SetBackgroundKey(BrushKeys.Module);
                    }
                });
                if (dicItemWrapPanel == null)
                {
                    if (redo == null)
                    {
                        // Index 1 is the first item's name label, used when no item matches the
                        // title.
                        redo = list[1] as Label;
                        redo.Focusable = true;
                        redo.Focus();
                        current_dock = redo.Parent as DockPanel;
                    }
                    else
                    {
                        //Treatment of focus
                        redo.Focusable = true;
                        redo.Focus();
                        redo.SetBackgroundKey(BrushKeys.HighLight);
                        current_dock = redo.Parent as DockPanel;
                    }
                }
                else
                {
                    if (redo == null)
                    {
                        redo = list[1] as Label;
                        // Two labels per item, so the page is the label index divided by 136, plus
                        // 1: name label 137 is item 68, the first item on page 2.
                        int page = list.IndexOf(redo) / (WrapPanelChildrenCount * 2) + 1;
                        GoToItemPage(dicItemWrapPanel, page);
                        if (numPanel != null)
                        {
                            SetButtonBackground(numPanel, (page).ToString());
                        }
                        redo.Focusable = true;
                        redo.Focus();
                        current_dock = redo.Parent as DockPanel;
                    }
                    else
                    {
                        int page = list.IndexOf(redo) / (WrapPanelChildrenCount * 2) + 1;
                        GoToItemPage(dicItemWrapPanel, page);
                        if (numPanel != null)
                        {
                            SetButtonBackground(numPanel, (page).ToString());
                        }
                        redo.Focusable = true;
                        redo.Focus();
                        redo.SetBackgroundKey(BrushKeys.HighLight);
                        current_dock = redo.Parent as DockPanel;
                    }

                }


            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Removes the mouse pick handler from every label named "name" in the given popup, but
        /// only for the concept kind.
        /// </summary>
        public void AIGCSomeMemory(Popup popup)
        {
            if (!NeedAIGCSomeMemory)
            {
                return;
            }
            List<Label> item_nameLabel_list = popup.find_logic_children<Label>().Where(q => q.Name.Equals("name")).ToList();
            foreach (var item in item_nameLabel_list)
            {
                item.MouseLeftButtonDown -= Item_label_MouseLeftButtonDown;
            }
        }

        /// <summary>
        /// Shows the page with the given index and collapses the others
        /// </summary>
        /// <param name="dicItemWrapPanel">the pages</param>
        /// <param name="index">the page to show</param>
        public void GoToItemPage(Dictionary<int, WrapPanel> dicItemWrapPanel, int index)
        {
            foreach (var item in dicItemWrapPanel)
            {
                if (item.Key != index)
                {
                    item.Value.Visibility = Visibility.Collapsed;
                }
                else
                {
                    item.Value.Visibility = Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// Highlights the button whose text equals itemName and resets every other button in the
        /// strip.
        /// </summary>
        public void SetButtonBackground(DockPanel buttonList, string itemName)
        {
            foreach (var item in buttonList.find_logic_children<Button>().ToList())
            {
                if (item.Content.ToString() != itemName)
                {
                    item.SetBackgroundKey(BrushKeys.BackgroundF2);
                }
                else
                {
                    item.SetBackgroundKey(BrushKeys.HighLight);
                }
            }

        }
        #region Event
        /// <summary>
        /// Builds the popup on the first press after construction or after the flag is set again.
        /// While nothing is selected, it closes the popup and moves focus ready for the release
        /// handler to reopen it.
        /// </summary>
        private void ItemStockMenuWithTitleMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.IsLastestBlockTreeXmlOfItem)
            {
                item_menu = make_item_menu();
                this.IsLastestBlockTreeXmlOfItem = false;
            }
            item_menu.StaysOpen = false;
            item_menu.Focusable = true;
            if (ItemBtn.TitleBlock.Text.Equals(this.Name))
            {
                item_menu.PlacementTarget = ItemBtn;
                item_menu.IsOpen = false;
                if (item_menu.IsOpen)
                {
                    StartRequest();
                }
                SetFocus(item_menu, ItemBtn.TitleBlock, dicItemWrapPanel, numPanel);
            }
        }
        /// <summary>
        /// Does not build the popup, so it relies on the press handler having run first for the
        /// same click.
        /// </summary>
        private void ItemStockMenuWithTitleMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (ItemBtn.TitleBlock.Text.Equals(this.Name))
            {
                item_menu.PlacementTarget = ItemBtn;
                item_menu.IsOpen = true;
                if (item_menu.IsOpen)
                {
                    StartRequest();
                }
                SetFocus(item_menu, ItemBtn.TitleBlock, dicItemWrapPanel, numPanel);
            }
        }
        /// <summary>
        /// The drop-down button builds the popup if needed, opens or toggles it, starts the concept
        /// data request when open and focuses the current item.
        /// </summary>
        private void ItemStockMenuWithButtonCheck(object sender, RoutedEventArgs e)
        {
            if (this.IsLastestBlockTreeXmlOfItem)
            {
                item_menu = make_item_menu();
                this.IsLastestBlockTreeXmlOfItem = false;
            }
            item_menu.StaysOpen = false;
            item_menu.Focusable = true;

            item_menu.PlacementTarget = ItemBtn;
            // Shifts the popup one pixel left, positioned below ItemBtn.
            item_menu.HorizontalOffset = -1;
            if (this.IsOpenOnlyTrue)//need to open menu
            {
                this.item_menu.IsOpen = true;
            }
            else
            {
                this.item_menu.IsOpen = !this.item_menu.IsOpen;
            }
            if (item_menu.IsOpen)
            {
                StartRequest();
            }
            SetFocus(item_menu, ItemBtn.TitleBlock, this.dicItemWrapPanel, this.numPanel);
            // Marks the click handled so it goes no further up the element tree.
            e.Handled = true;
        }
        /// <summary>
        /// Runs on a left click on ItemBtn. With a block selected, it re-applies that block and
        /// checks the radio again; with only the placeholder title, it marks the event handled and
        /// stops.
        /// </summary>
        private void ItemStockMenuPreviewKeyDown(object sender, MouseButtonEventArgs e)
        {
            if (this.ItemBtn.TitleBlock.Text.Equals(this.Name))
            {
                e.Handled = true;
                return;
            }
            if (dic_stocks_gird.TryGetValue(this.ItemBtn.TitleBlock.Text, out Block select_block))
            {
                // The path is recorded only when the radio was explicitly unchecked, i.e. when
                // this click switches to this button.
                if (this.item_radio.IsChecked != null)
                {
                    if (this.item_radio.IsChecked.Value == false)
                    {
                        BratenorData.SetCurPath(2, Name);
                    }
                }
                SetBlock(item_radio, select_block);
                SetDropTagChecked(item_radio);
            }
        }

        #endregion

        /// <summary>
        /// Does nothing when the button has no Tag; otherwise the Tag must be a BarCommandInfo to
        /// take the block.
        /// </summary>
        public void SetBlock(WeldalioTag button, Block block)
        {
            if (button.Tag == null) return;
            (button.Tag as BarCommandInfo).block = block;
        }

        /// <summary>
        /// Applies a block chosen elsewhere if its name is one of this popup's items, filling the
        /// name index first when the popup has never been built. From a popup source it checks the
        /// radio and passes the arguments to each IBelongsLocation in the tab; otherwise it stores
        /// the block and checks or re-fires the radio. The title shows the block's name in both
        /// cases.
        /// </summary>
        public void PopupChangePageShowTab(TabItem tabitem, KeyboardElfResultCastArgs args)
        {
            Block block = Blocks.bad;
            if (dic_stocks_gird.Count == 0)
            {
                init_stocks_grid();
            }
            if (dic_stocks_gird.TryGetValue(args.block.name, out block))
            {
                if (args.from_type == where_from_type.popup)
                {
                    this.item_radio.IsChecked = true;

                    foreach (var my_belongs_location in tabitem.find_logic_children<IBelongsLocation>())
                    {
                        my_belongs_location.DealLocation(args);
                    }
                }
                else
                {
                    SetBlock(item_radio, block);
                    SetDropTagChecked(item_radio);
                }
                ItemBtn.TitleBlock.Text = args.block.name;
            }
        }
    }
    #endregion
}
