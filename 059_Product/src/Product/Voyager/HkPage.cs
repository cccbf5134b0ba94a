/*
 * Builds a Hong Kong market page from a root layouter split into a left column and a right column,
 * the right one halved into top and bottom rows. The right column's width is read from and saved
 * to the GlobalMarketWidth setting; RightWidth collapses or restores it and is driven by the bar's
 * right button, by the news tab becoming visible, and by a saved collapsed state checked on first
 * show. The primary bar forwards each selection to the third bar. The third bar's handler selects
 * a tab of main_tab by command type, or for block changes by board_type, and pushes the block into
 * every IBlockSettable in that tab. Visibility and command handlers report the current reading
 * path to Bratenor and BratenorData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using System.Windows;
using Weldalio.Core;
using System.Windows.Input;

namespace Product.Voyager
{
    class HkPage : WidgetLayout
    {
        RecursiveLayouter root_layouter;
        RecursiveLayouter right;
        RecursiveLayouter left;
        RecursiveLayouter right_top;
        RecursiveLayouter right_bottom;
        WidgetContainer main_tab;

        BlockPrimaryBar primary_Bar;
        BlockThirdBar third_Bar;

        Widget right_tend_chart;
        Widget right_bottom_trend_chart;
        Widget right_candle_chart;

        /// <summary>
        /// True until the page first becomes visible; lg uses it to apply the saved collapsed state
        /// once.
        /// </summary>
        bool first_visiable = true;

        /// <summary>
        /// Bottom container of the right side; RightWidth checks it for null before use.
        /// </summary>
        WidgetContainer wc_rb;

        private Label right_button;

        /// <summary>
        /// Getting reads the width of the column that right sits in. Setting writes column 2,
        /// adjusts that column's minimum and shows or hides the right-hand charts to match.
        /// </summary>
        public GridLength RightWidth
        {
            get
            {
                Grid parent = right.Parent as Grid;
                int column_index = Grid.GetColumn(right);
                return parent.ColumnDefinitions[column_index].Width;
            }
            set
            {
                Grid parent = right.Parent as Grid;
                int column_index = Grid.GetColumn(right);
                // A zero width drops the minimum so the column can really close; any other value
                // restores the 400-pixel minimum, so setting 300 still shows 400 pixels.
                if (value.Value == 0)
                {
                    root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 0;
                }
                else
                {
                    root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 400;
                }
                parent.ColumnDefinitions[2].Width = value;
                // GridLength equality compares unit too, so only a 0-pixel length hides the
                // charts; a 0-star length sets MinWidth to 0 but leaves them visible.
                Visibility vi = (value == zero_column_length) ? Visibility.Collapsed : Visibility.Visible;

                right_tend_chart.Visibility = vi;

                // Only the currently selected widget of the bottom container follows vi; its other
                // tabs keep their own visibility.
                if (wc_rb != null && wc_rb.SelectedItem != null)
                {
                    Widget visible_right_widget = wc_rb.SelectedItem as Widget;
                    if (visible_right_widget != null)
                    {
                        visible_right_widget.Visibility = vi;
                    }
                }
            }
        }
        /// <summary>
        /// Last open width of the right column, restored when the news tab is left or the right
        /// button reopens the column.
        /// </summary>
        GridLength right_column_length;
        GridLength zero_column_length = new GridLength(0, GridUnitType.Pixel);

        #region 可编辑设置为true
        RecursiveLayouter make_layouter()
        {
            RecursiveLayouter layout = new RecursiveLayouter { is_self_can_edit = true };

            // 右侧默认宽度
            int def_width = 500;
            // The setting holds whole pixels as text (written with F0 below). An empty value keeps
            // 500, and a non-numeric value makes Convert.ToInt32 throw.
            string HkPageRightWidth = WeldalioFunctionManager.instance.GetValue("GlobalMarketWidth");
            if (HkPageRightWidth != String.Empty)
            {
                def_width = Convert.ToInt32(HkPageRightWidth);
            }
            right_column_length = new GridLength(def_width, GridUnitType.Pixel);
            // Left takes all remaining width as a star length, and right gets the fixed pixel
            // width; the code below treats column 2 of ActualGrid as the right column.
            List<RecursiveLayouter> list = layout.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), right_column_length);
            left = list[0];
            right = list[1];

            // Two rows of equal height, top then bottom.
            List<RecursiveLayouter> list2 = right.DivideToChildsAverage(Dock.Top);
            right_top = list2[0];
            right_bottom = list2[1];

            // Clamps the right column to 400–800 pixels, so a saved width of 900 is shown at 800.
            layout.ActualGrid.ColumnDefinitions[2].MinWidth = 400;
            layout.ActualGrid.ColumnDefinitions[2].MaxWidth = 800;
            // The as-casts assume all three chart fields are set and implement
            // IChartGroupConfigurable; otherwise the first press or release throws
            // NullReferenceException.
            layout.splitter.PreviewMouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                (right_tend_chart as IChartGroupConfigurable).is_sizechanged_request = false;
                (right_bottom_trend_chart as IChartGroupConfigurable).is_sizechanged_request = false;
                (right_candle_chart as IChartGroupConfigurable).is_sizechanged_request = false;
            };

            layout.splitter.PreviewMouseLeftButtonUp += (object sender, MouseButtonEventArgs e) =>
            {
                (right_tend_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                (right_bottom_trend_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                (right_candle_chart as IChartGroupConfigurable).is_sizechanged_request = true;

                //保存右侧的宽度
                if (layout.ActualGrid.ColumnDefinitions[2].ActualWidth != 0)
                {
                    // A zero actual width means the column is collapsed; skipping that case keeps
                    // the last open width both here and in the setting. F0 rounds, so 512.6 is
                    // stored as "513".
                    right_column_length = new GridLength(layout.ActualGrid.ColumnDefinitions[2].ActualWidth, GridUnitType.Pixel);
                    WeldalioFunctionManager.instance.SetValue("GlobalMarketWidth", layout.ActualGrid.ColumnDefinitions[2].ActualWidth.ToString("F0"), true);
                }
            };

            return layout;
        }
        #endregion
        #region 创建中部的表格区
        void CreateGrids()
        {
            // Every tab is 82 pixels wide and created Hidden. The board_type overload also records
            // this tab in boardTabItems so block changes can find it.
            add_tag_and_item("Product.HKStock", board_type.stock_hk_all, create_security_grid_by_collection_id(board_type.stock_hk_all, QuoteField.rise_percentage, Misc.sort_order.descending), 82);
            // Kept in a field so ThirdBarBarRadioChanged can select it directly; the same holds
            // for zgdb and ggzx.
            hsgt = add_tag_and_item("沪深港通", new china_hk_connect(), 82);

            DockPanel bb = add_title(create_compare_title(), create_security_grid_by_collection_id(Blocks.china_hongkong_compare));
            zgdb = add_tag_and_item("Product.SsHk", bb, 82);
            // Showing the compare tab selects item 0 of wc_rb and hiding it selects item 1; wc_rb
            // must be set before this fires.
            bb.IsVisibleChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
            {
                if ((bool)e.NewValue == true)
                {
                    wc_rb.SelectedIndex = 0;
                }
                else
                {
                    wc_rb.SelectedIndex = 1;
                }
            };


            Widget info_box = create_news_box(new List<InfoType> { InfoType.hk_news, InfoType.hk_notify ,InfoType.my_hk_sec_inf});
            // Entering the news tab collapses the right column and hides the right button; leaving
            // it reopens the column at right_column_length and shows the button again.
            info_box.IsVisibleChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
            {
                if ((bool)e.NewValue == true)
                {
                    RightWidth = zero_column_length;
                    right_button.Visibility = Visibility.Hidden;
                }
                else
                {
                    RightWidth = right_column_length;
                    right_button.Visibility = Visibility.Visible;
                }
            };
            info_box.Focusable = true;
            // Focus is requested on Loaded, once the box is in the visual tree and can take focus.
            info_box.Loaded += (object sender, RoutedEventArgs e) =>
            {
                info_box.Focus();
            };
            ggzx = add_tag_and_item("Product.HKInfo", info_box, 82);
        }
        #endregion
        #region 创建一级导航栏
        void InitPrimaryBar()
        {
            // All four buttons pass Blocks.bad; their commands decide what the third bar shows.
            primary_Bar.AddButton("Product.AllHK", "全部港股", BlockBarCommand.Default, Blocks.bad);
            primary_Bar.AddButton("Product.SsHk", "沪深港通", BlockBarCommand.ChinaAndHk, Blocks.bad);
            primary_Bar.AddButton("Product.ChinaHkComparision", "中港对比", BlockBarCommand.HKChinaCompare, Blocks.bad);
            primary_Bar.AddButton("Product.HKInfo", "港股资讯", BlockBarCommand.HKInfo, Blocks.bad);
            primary_Bar.RadioChanged += PrimaryBarRadioChanged;
        }
        void PrimaryBarRadioChanged(object sender, BarEventArgs e)
        {
            BarEventArgs b = e;
            // RightButtonClick toggles the column. An open one (width above 0) collapses and
            // ispackup becomes true; a closed one reopens at the saved GlobalMarketWidth, or at
            // 500 when that setting is empty.
            if (b.type == BlockBarCommand.RightButtonClick)
            {
                bool ispackup = false;
                if (RightWidth.Value > 0)
                {
                    root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 0;
                    RightWidth = zero_column_length;
                    ispackup = true;
                }
                else
                {

                    root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 400;
                    // 右侧默认宽度
                    int def_width = 500;
                    string HkPageRightWidth = WeldalioFunctionManager.instance.GetValue("GlobalMarketWidth");
                    if (HkPageRightWidth != String.Empty)
                    {
                        def_width = Convert.ToInt32(HkPageRightWidth);
                    }
                    right_column_length = new GridLength(def_width, GridUnitType.Pixel);
                    right.Visibility = Visibility.Visible;
                    RightWidth = right_column_length;
                }
                // Stores "true" or "false" under a layout path built from
                // QuotationLayoutKeys.SHSZ; lg reads the SHSZ collapsed_button value on first
                // show.
                personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + QuotationLayoutKeys.SHSZ + "/collapsed_button",
                   "global_market_page_button", ispackup.ToString().ToLower());
            }


            // Runs for every command, including RightButtonClick. Level 1 of the path is set here
            // only while the third bar is collapsed, and the third bar is then switched to b.name
            // with an empty secondary key.
            if (third_Bar.Visibility == Visibility.Collapsed)
            {
                BratenorData.set_cur_path(1, b.name, true);
            }

            third_Bar.SelecteTab(b.name, "");

        }
        #endregion
        #region 创建二级导航栏
        void InitThirdBar()
        {
            // Each panel holds one button mapped to a command. Only the first registers a block
            // conversion, Blocks.hk_all to board_type.stock_hk_all, which the BlockChanged case
            // uses to find its tab.
            DockPanel p = third_Bar.CreateTabPanel("全部港股");
            third_Bar.AddButtonMapping(p, "Product.AllHK", "全部港股", BlockBarCommand.BlockChanged, Blocks.hk_all, false);
            BlockConvertToBoardTypes[Blocks.hk_all] = board_type.stock_hk_all;
            p = third_Bar.CreateTabPanel("沪深港通");
            third_Bar.AddButtonMapping(p, "Product.SsHk", "沪深港通", BlockBarCommand.ChinaAndHk, Blocks.bad, false);
            p = third_Bar.CreateTabPanel("中港对比");
            third_Bar.AddButtonMapping(p, "Product.ChinaHkComparision", "中港对比", BlockBarCommand.HKChinaCompare, Blocks.bad, false);
            p = third_Bar.CreateTabPanel("港股资讯");
            third_Bar.AddButtonMapping(p, "Product.HKInfo", "港股资讯", BlockBarCommand.HKInfo, Blocks.bad, false);

            third_Bar.RadioChanged += ThirdBarBarRadioChanged;

            // Headers are hidden, so panels change only through SelecteTab.
            third_Bar.tab.HideHeader();
        }
        void ThirdBarBarRadioChanged(object sender, BarEventArgs e)
        {
            BarEventArgs b = e;
            // HKInfo is the one command that hides the primary bar's right button; every other
            // command shows it again before its own case runs.
            if (b.type == BlockBarCommand.HKInfo)
            {
                ggzx.IsSelected = true;
                primary_Bar.right_button.Visibility = Visibility.Hidden;
                return;
            }

            primary_Bar.right_button.Visibility = Visibility.Visible;

            if (b.type == BlockBarCommand.HKChinaCompare)
            {
                zgdb.IsSelected = true;
                return;
            }

            if (b.type == BlockBarCommand.ChinaAndHk)
            {
                hsgt.IsSelected = true;
                return;
            }

            if (b.type == BlockBarCommand.BlockChanged)
            {
                #region  新增域替换
                // A block with a known board type selects that type's tab, so Blocks.hk_all
                // selects the stock_hk_all tab; any other block falls back to the
                // board_type.invalid tab. Either way the block is pushed into every IBlockSettable
                // under the tab. The looked-up type must be in boardTabItems, or the indexer
                // throws KeyNotFoundException.
                if (BlockConvertToBoardTypes.ContainsKey(b.block))
                {
                    board_type new_type = BlockConvertToBoardTypes[b.block];
                    TabItem ti = boardTabItems[new_type];
                    ti.IsSelected = true;
                    var array = Helpers.find_logic_children<IBlockSettable>(ti);
                    foreach (var one in array)
                    {
                        one.block = b.block;
                    }
                }
                else
                {
                    TabItem ti = boardTabItems[board_type.invalid];
                    ti.IsSelected = true;
                    var array = Helpers.find_logic_children<IBlockSettable>(ti);
                    foreach (var one in array)
                    {
                        one.block = b.block;
                    }
                }
                #endregion

                
            }
        }
        #endregion

        /// <summary>
        /// Both parts dock to the top; navi is added last, so with DockPanel's default
        /// LastChildFill it fills the remaining height.
        /// </summary>
        DockPanel add_title(FrameworkElement title, Widget navi)
        {
            DockPanel parent = new DockPanel();
            parent.Children.Add(title);
            parent.Children.Add(navi);

            DockPanel.SetDock(title, Dock.Top);
            DockPanel.SetDock(navi, Dock.Top);

            return parent;
        }
        FrameworkElement create_compare_title()
        {
            DockPanel dp = new DockPanel();
            // Labels use the default Dock.Left, so they sit side by side; label1 and label2 have
            // fixed widths of 438 and 193, and label3, added last with no width, fills the rest.
            Label label1 = new Label
            {
                Content = "A股",
                BorderThickness = new Thickness(1, 1, 0, 0),
                Width = 438,
                Height = 24,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center
            };

            Label label2 = new Label
            {
                Content = "港股",
                BorderThickness = new Thickness(1, 1, 1, 0),
                Width = 193,
                Height = 24,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center
            };

            Label label3 = new Label
            {
                Content = "A/H股溢价",
                BorderThickness = new Thickness(0, 1, 0, 0),
                Height = 24,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center
            };


            label2.set_ui_text("Product.HKStock");
            label1.set_ui_text("Product.AStock");
            label3.set_ui_text("Product.AHPremium");

            label1.SetBorderBrushKey("Brush.ContainerBorder");
            label2.SetBorderBrushKey("Brush.ContainerBorder");
            label3.SetBorderBrushKey("Brush.ContainerBorder");
            label1.SetBackgroundKey("Brush.Window");
            label2.SetBackgroundKey("Brush.Window");
            label3.SetBackgroundKey("Brush.Window");

            dp.Children.Add(label1);
            dp.Children.Add(label2);
            dp.Children.Add(label3);

            return dp;
        }
        /// <summary>
        /// Differs from the overload below only in registering the tab in boardTabItems; a repeated
        /// type replaces the earlier entry there.
        /// </summary>
        TabItem add_tag_and_item(string tag_name_key, board_type type, object tag_content, double width = 82)
        {
            TabItem tag = new TabItem
            {
                Content = tag_content,
                Width = width,
                Visibility = Visibility.Hidden
            };

            tag.set_header_text(tag_name_key);

            main_tab.AddTag(tag);
            boardTabItems[type] = tag;
            return tag;
        }

        TabItem add_tag_and_item(string tag_name_key, object tag_content, double width = 82)
        {
            TabItem tag = new TabItem
            {
                Content = tag_content,
                Width = width,
                Visibility = Visibility.Hidden
            };

            tag.set_header_text(tag_name_key);

            main_tab.AddTag(tag);

            return tag;
        }

        /// <summary>
        /// Parameters aimed at another page are ignored; otherwise both bars switch to the given
        /// keys. The parameter must be a sub_page_path_args, since a null p throws on first access.
        /// </summary>
        void lf(object sender, ExecutedRoutedEventArgs e)
        {
            sub_page_path_args p = e.Parameter as sub_page_path_args;

            if (p.target_type != Weldalio.Context.Misc.PageNames.GlobalMarketPage)
            {
                return;
            }

            primary_Bar.SelecteTab(p.primary_key);

            third_Bar.SelecteTab(p.primary_key, p.secondary_key);
        }

        TabItem hsgt;
        TabItem zgdb;
        TabItem ggzx;

        /// <summary>
        /// Filled by the board_type overload of add_tag_and_item and read when a block changes.
        /// </summary>
        private Dictionary<board_type, TabItem> boardTabItems = new Dictionary<board_type,TabItem>();
        /// <summary>
        /// Filled in InitThirdBar; blocks missing from it fall back to the invalid tab.
        /// </summary>
        private Dictionary<Block, board_type> BlockConvertToBoardTypes = new Dictionary<Block, board_type>();

        /// <summary>
        /// On every show this reports the reading path: level 2 for Bratenor, then levels 1 and 2 for
        /// BratenorData. It stops early when a key is empty.
        /// </summary>
        void lg(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the change to visible does anything; hiding leaves all state as it is.
            if ((bool)e.NewValue == true)
            {
                //判断挂起上回状态,初始化包起或者展开  第一次打开页面执行 记录当前状态
                if (first_visiable == true)
                {
                    // Runs once, so later hides and shows keep whatever width the user set during
                    // this session.
                    if (personal_center.instance.GetLayoutValue(QuotationLayoutKeys.SHSZ, "collapsed_button").Contains("global_market_page_button"))
                    {
                        RightWidth = zero_column_length;
                    }

                    first_visiable = false;
                }

                string primaryKey = primary_Bar.getSelectedText();
                string secondaryKey = third_Bar.getSelectedText();

                // 空，则不会设置阅读路径
                if (String.IsNullOrEmpty(primaryKey)) return;

                // 通知Cbas当前阅读路径
                Bratenor.Current.SetCurrentPath(2, primaryKey);
                BratenorData.set_cur_path(1, primaryKey, false);
                if (String.IsNullOrEmpty(secondaryKey)) return;

                BratenorData.set_cur_path(2, secondaryKey, true);
            }
        }
    }
}
