/*
 * Builds and drives the drop-down menu for one block category (concept, region, industry or index)
 * attached to a WeldalioCustomComboBox. PrasePopupButtonParameter picks the category's command,
 * display name, key and block list. MakeIndustryItemMenu groups the blocks by a first-letter value
 * into labeled rows of radio buttons. Picking one puts the block name in the title, stores the
 * block in item_radio's BarCommandInfo tag, checks item_radio and records the path. The industry
 * category adds a right-hand panel for a deeper level. Get_item_stock_menu wires the button and
 * title handlers, which rebuild the popup whenever IsLastestBlockTreeXmlOfItem is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.Table;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets;

namespace Weldalio.NanoApps.LegacyPages
{
    public class PopupComboBoxItem
    {
        /// <summary>
        /// Combo box whose TitleBlock shows the current choice and which anchors the popup.
        /// </summary>
        private readonly WeldalioCustomComboBox ItemBtn;
        /// <summary>
        /// Block name to Block; every click handler looks its key up here.
        /// </summary>
        private readonly Dictionary<string, Block> dicStocksGird = new();
        /// <summary>
        /// Block name to the letter value used for grouping and ordering rows.
        /// </summary>
        private Dictionary<string, string> dicStocksPinyin = new();
        /// <summary>
        /// When true, the next title press or button click rebuilds the popup and then clears this
        /// flag.
        /// </summary>
        public bool IsLastestBlockTreeXmlOfItem { get; set; }
        /// <summary>
        /// Tag whose BarCommandInfo receives the chosen block and whose checked state notifies
        /// listeners.
        /// </summary>
        private readonly WeldalioTag item_radio;
        /// <summary>
        /// Category display name; a title equal to it means no block is chosen yet.
        /// </summary>
        private string name;
        private readonly int PopHeight;
        private BlockBarCommand itemCommand;
        private string itemNameKey;
        private Popup item_menu;
        private ThirdIndustryRightPanel thirdIndustryListPanel;
        /// <summary>
        /// Only the concept category sets this; AIGCSomeMemory then unhooks label handlers.
        /// </summary>
        private bool NeedAIGCSomeMemory { get; set; }
        /// <summary>
        /// When true, the drop-down button always opens the popup instead of toggling it.
        /// </summary>
        private bool IsOpenOnlyTrue { get; set; }
        private List<Block> StockList { get; set; }

        //三个下拉框构造
        private void PrasePopupButtonParameter(BlockMenuType item)
        {
            // A menu type with no case leaves every field as it was.
            switch (item)
            {
                case BlockMenuType.Idea_stocks_list:    //概念股
                    itemCommand = BlockBarCommand.ConceptStock;
                    name = "概念";
                    itemNameKey = "Product.ConceptStock";
                    // The field refers to the shared Blocks list itself rather than a copy made
                    // here.
                    StockList = Blocks.Idea_stocks_list;
                    NeedAIGCSomeMemory = true;
                    IsOpenOnlyTrue = true;
                    break;
                case BlockMenuType.region_stocks_list: //地域
                    itemCommand = BlockBarCommand.RegionStock;
                    name = "地域";
                    itemNameKey = "Product.RegionStock";
                    StockList = Blocks.region_stocks_list;
                    break;
                case BlockMenuType.Industry_stocks_list: //行业股
                    itemCommand = BlockBarCommand.IndustryStock;
                    name = "行业";
                    itemNameKey = "Product.IndustryStock";
                    StockList = Blocks.Industry_stocks_list;
                    break;
                case BlockMenuType.index_stocks_list: //指标股
                    itemCommand = BlockBarCommand.IndexStock;
                    name = "指标股";
                    itemNameKey = "Product.IndexStock";
                    StockList = Blocks.index_stocks_list;
                    break;
            }
        }

        //行业 地域 下拉内容
        private Popup MakeIndustryItemMenu()
        {
            var widget = new Popup();
            var dockpanel = new DockPanel();
            var border = new Border { BorderThickness = new Thickness(1) };

            border.Child = dockpanel;
            border.SetBorderBrushKey(BrushKeys.L2);

            dockpanel.SetBackgroundKey(BrushKeys.F1);

            // Must run first so dicStocksPinyin is current before it is sorted.
            InitStocksGrid();


            // Sorting by the letter value puts each letter's entries next to each other, which the
            // row loop below relies on.
            List<KeyValuePair<string, string>> dicOrder = dicStocksPinyin.OrderBy(it => it.Value).ToList();

            if (itemNameKey == "Product.IndustryStock")
            {
                // Industry gets a fixed-size right panel for third-level blocks, filled by
                // IndustryButtonChecked.
                thirdIndustryListPanel = new ThirdIndustryRightPanel { Width = 200, Height = 465 };
                thirdIndustryListPanel.ItemChecked += ThirdIndustryListPanel_ItemChecked;
                var border3 = new Border();
                border3.Child = thirdIndustryListPanel;
                border3.BorderThickness = new Thickness(1, 0, 0, 0);
                border3.SetBorderBrushKey(BrushKeys.L2);
                dockpanel.AddChild(border3, System.Windows.Controls.Dock.Right);
            }

            // Header text only; no handler is attached to it.
            var stock_btn = new TextBlock { Text = "全部" + name, Margin = new Thickness(52, 4, 0, 4) };
            stock_btn.SetForegroundKey(BrushKeys.C1);
            stock_btn.SetFontSizeKey(FontKeys.Normal);
            dockpanel.AddChild(stock_btn, System.Windows.Controls.Dock.Top);
            var popupComboxItemPanel = new ScrollViewerNonSpace
            {
                Content = new StackPanel(),
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Height = PopHeight,
                Margin = new Thickness(12, 8, 0, 4)
            };
            // Added last, so with the DockPanel default LastChildFill it takes the space the right
            // panel and header leave.
            dockpanel.AddChild(popupComboxItemPanel, System.Windows.Controls.Dock.Left);
            var itemChildWp = new WrapPanel();
            // Starts as "-", so the first entry opens a row unless its letter value is itself "-".
            var keyTemp = "-";
            foreach (var item in dicOrder)
            {
                // A change of letter value starts a new labeled row. For values A, A, B you get
                // row A with two buttons and row B with one.
                if (keyTemp != item.Value)
                {
                    var dockPanel = new DockPanel();
                    var label = MakeTagLabel(item.Value);
                    dockPanel.AddChild(label, System.Windows.Controls.Dock.Left);
                    itemChildWp = new WrapPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Width = 500 };
                    dockPanel.AddChild(itemChildWp, System.Windows.Controls.Dock.Left);
                    ((popupComboxItemPanel.Content as StackPanel).Children as UIElementCollection).Add(dockPanel);
                }
                // Sharing itemNameKey as GroupName makes the buttons of one category mutually
                // exclusive.
                itemChildWp.Children.Add(MakeSecondIndustryRidioButton(item.Key, itemNameKey));
                keyTemp = item.Value;
            }

            widget.Child = border;
            widget.Opened += (s, e) =>
            {
                popupComboxItemPanel.Focus();
            };

            return widget;
        }
        //标签
        private Label MakeTagLabel(string tag)
        {
            var label = new Label
            {
                Content = tag,
                Padding = ThickNessHelper.zero,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Top,
                FontWeight = FontWeights.Bold
            };
            // After layout the width is set to the actual height, making the tag square.
            label.Loaded += (sender, e) =>
            {
                (sender as FrameworkElement).Width = (sender as FrameworkElement).ActualHeight;
            };
            label.SetForegroundKey(BrushKeys.Gray10);
            label.SetFontSizeKey(FontKeys.Normal);
            label.SetBackgroundKey(BrushKeys.Blue4);
            return label;
        }
        /// <summary>
        /// Selects a block from the third-level panel like Button_Checked does, but leaves the
        /// popup open.
        /// </summary>
        private void ThirdIndustryListPanel_ItemChecked(Block block)
        {
            ItemBtn.TitleBlock.Text = block.name;
            SetBlock(item_radio, block);
            SetDropTagChecked(item_radio);
            BratenorData.SetCurPath(2, name, false);
        }
        //最小一层的单选按钮 ps:单选按钮主要用于选中内容的高亮展示与获取选中内容
        private RadioButton MakeSecondIndustryRidioButton(string content, string groupName)
        {
            var button = new WeldalioRadioButton
            {
                Content = content,
                GroupName = groupName,
                VerticalAlignment = VerticalAlignment.Center,
                Width = 100,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(12, 0, 12, 12),
            };
            button.SetFontSizeKey(FontKeys.Normal);
            // Industry buttons open the next level instead of selecting directly.
            if (itemNameKey == "Product.IndustryStock")
                button.Checked += IndustryButtonChecked;//综合行业按钮
            else
                button.Checked += Button_Checked;
            return button;
        }
        //综合二级行业按钮被点击后触发的动作
        private void Button_Checked(object sender, RoutedEventArgs e)
        {
            // Looks the block up by the button's text; a name with no entry does nothing.
            var key = (sender as WeldalioRadioButton).Content.ToString();
            if (dicStocksGird.TryGetValue(key, out Block block))
            {
                ItemBtn.TitleBlock.Text = key;
                SetBlock(item_radio, block);
                SetDropTagChecked(item_radio);
                // Closing here ends the selection; the industry path keeps the popup open.
                item_menu.IsOpen = false;
                BratenorData.SetCurPath(2, name, false);
            }
        }
        //综合一级行业按钮被点击后的动作
        private void IndustryButtonChecked(object sender, RoutedEventArgs e)
        {
            // Fills the right panel but leaves the title and item_radio untouched.
            var key = (sender as WeldalioRadioButton).Content.ToString();
            if (dicStocksGird.TryGetValue(key, out Block block))
            {
                DoThirdIndustryRequest(block);
                BratenorData.SetCurPath(2, name, false);
            }
        }
        private void DoThirdIndustryRequest(Block block)
        {
            var list = InitTransXml.GetSecondAreaByBlockId(block.id);
            // The first-level block is put at index 0 so it can be picked itself, above its
            // children.
            list.Insert(0, block);
            //第三步股票
            thirdIndustryListPanel.Data = list;
        }
        private void Item_label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same selection steps as Button_Checked, keyed by the label's text.
            var key = (sender as Label).Content.ToString();
            if (dicStocksGird.TryGetValue(key, out Block block))
            {
                ItemBtn.TitleBlock.Text = key;
                SetBlock(item_radio, block);
                SetDropTagChecked(item_radio);
                item_menu.IsOpen = false;
                BratenorData.SetCurPath(2, name, false);
            }
        }
        //设置一级行业地域数据
        private void InitStocksGrid()
        {
            // The map is cleared first, so a rebuild holds only the current blocks.
            dicStocksGird.Clear();
            StockList.ForEach(item => {
                // Indexing by name means a later block with the same name replaces an earlier one.
                dicStocksGird[item.name] = item;
            });
            dicStocksPinyin = PingYinHelpers.GetFirstPinyinList(dicStocksGird.Keys);

            // Keys whose first character appears in BlockMenu.RightPinYin have their letter value
            // replaced by that table's entry.
            var res = dicStocksPinyin.Keys.Where(q => BlockMenu.RightPinYin.ContainsKey(q.Substring(0, 1))).ToList();
            foreach (var item in res)
            {
                dicStocksPinyin[item] = BlockMenu.RightPinYin[item.Substring(0,1)];
            }
        }
        public WeldalioCustomComboBox Get_item_stock_menu()
        {
            ItemBtn.MouseLeftButtonDown += ItemStockMenuPreviewKeyDown;
            //AIGC前内存优化 懒加载 
            AIGCSomeMemory(item_menu);
            // With StaysOpen false, clicking outside closes the popup.
            item_menu.StaysOpen = false;
            item_menu.Focusable = true;
            //方便点击已选入点Title也能关闭弹框
            ItemBtn.TitleBlock.MouseDown += ItemStockMenuWithTitleMouseDown;
            ItemBtn.TitleBlock.MouseUp += ItemStockMenuWithTitleMouseUp;
            item_menu.Placement = PlacementMode.Bottom;
            //下拉按钮
            ItemBtn.DropDownButton.Click += ItemStockMenuWithButtonCheck;
            return ItemBtn;
        }
        //设置选中样式
        public void SetDropTagChecked(WeldalioTag radio)
        {
            // Setting IsChecked to true again would raise no Checked event. An already-checked or
            // null tag therefore gets the event raised by hand, so listeners still see the new
            // block.
            if (radio.IsChecked == false)
                radio.IsChecked = true;
            else
                radio.RaiseEvent(new RoutedEventArgs(WeldalioTag.CheckedEvent));
        }
        //AIGC前内存优化 对股票菜单Label进行懒加载
        public void AIGCSomeMemory(Popup popup)
        {
            if (!NeedAIGCSomeMemory) return;
            // Only labels named "name" are unhooked.
            foreach (var item in popup.FindLogicChildren<Label>().Where(q => q.Name.Equals("name" )))
            {
                item.MouseLeftButtonDown -= Item_label_MouseLeftButtonDown;
            }
        }

        private void ItemStockMenuPreviewKeyDown(object sender, MouseButtonEventArgs e)
        {
            // While nothing is chosen the press is marked handled, so opening is left to the title
            // mouse-up handler.
            if (ItemBtn.TitleBlock.Text.Equals(name))
            {
                e.Handled = true;
                return;
            }
            // Pressing the box with a block shown selects that block again. The path is recorded
            // only if item_radio was unchecked.
            if (dicStocksGird.TryGetValue(ItemBtn.TitleBlock.Text, out Block temp))
            {
                if (item_radio.IsChecked.HasValue)
                    if (!item_radio.IsChecked.Value)
                        BratenorData.SetCurPath(2, name, false);
                SetBlock(item_radio, temp);
                SetDropTagChecked(item_radio);
            }
        }
        private void ItemStockMenuWithTitleMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (IsLastestBlockTreeXmlOfItem)//判断是否是最新的DataModel数据，是则重建控件
            {
                item_menu = MakeIndustryItemMenu();//菜单
                IsLastestBlockTreeXmlOfItem = false;//防止每次调用都重绘控件
            }
            item_menu.StaysOpen = false;
            item_menu.Focusable = true;
            // With no block chosen, the menu is closed on mouse-down and opened on mouse-up, so a
            // title click always ends with it open.
            if (ItemBtn.TitleBlock.Text.Equals(name))
            {
                item_menu.PlacementTarget = ItemBtn;
                item_menu.IsOpen = false;
            }
        }

        private void ItemStockMenuWithTitleMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (ItemBtn.TitleBlock.Text.Equals(name))
            {
                item_menu.PlacementTarget = ItemBtn;
                item_menu.IsOpen = true;
            }
        }

        private void ItemStockMenuWithButtonCheck(object sender, RoutedEventArgs e)
        {
            if (IsLastestBlockTreeXmlOfItem)
            {
                item_menu = MakeIndustryItemMenu();//菜单
                IsLastestBlockTreeXmlOfItem = false;//防止每次调用都重绘控件
            }
            item_menu.StaysOpen = false;
            item_menu.Focusable = true;
            item_menu.PlacementTarget = ItemBtn;
            // Moves the popup one unit left of the button.
            item_menu.HorizontalOffset = -1;
            // Toggles the popup, except when IsOpenOnlyTrue (concept) is set, which keeps it open
            // on every click.
            item_menu.IsOpen = IsOpenOnlyTrue || (!item_menu.IsOpen);
            e.Handled = true;
        }

        public void SetBlock(WeldalioTag button, Block block)
        {
            // A Tag that is not a BarCommandInfo leaves the block unset without error.
            if ((button.Tag as BarCommandInfo) is not null)
            {
                (button.Tag as BarCommandInfo).block = block;
            }
        }

        public void PopupChangePageShowTab(TabItem tabitem, KeyboardElfResultCastArgs args)
        {
            // Builds the name map if it is empty, for example when the menu was never opened.
            if (dicStocksGird.Count == 0)
            {
                InitStocksGrid();
            }
            // An unknown block name changes nothing, not even the title.
            if (dicStocksGird.TryGetValue(args.block.name, out Block block))
            {
                // For the constituent-stock source, item_radio is checked directly and the args go
                // to every location handler and quotation table in the tab. Other sources go
                // through the normal SetBlock and SetDropTagChecked path.
                if (args.from_type == where_from_type.成分股)
                {
                    item_radio.IsChecked = true;
                    foreach (var item1 in tabitem.FindLogicChildren<IBelongsLocation>())    //处理成分股和行情表
                    {
                        item1.DealLocation(args);
                    }
                    foreach (var tableControl in tabitem.FindLogicChildren<QuotationTableControl>())    //处理成分股和行情表
                    {
                        tableControl.DealLocation(args.new_security, args.block, true);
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
}
