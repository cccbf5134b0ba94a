/*
 * Lays out the bonds market page: a tab area (main_tab) and a right column split into top and
 * bottom. The right column's pixel width is read from and saved to the "BondsMarketWidth" setting,
 * with 500 used when the setting is unset. A primary bar lists nine bond categories; choosing one
 * calls third_Bar.SelecteTab with its name, which raises the third bar's RadioChanged.
 * SecondBarRadioChanged then selects the main_tab item mapped from the chosen block and assigns
 * that block to the item's content. The right column can be collapsed to zero width by a
 * RightButtonClick command; this state is saved as a layout value and read back the first time the
 * page becomes visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using System.Runtime.CompilerServices;
using static Weldalio.Sdk.ModuleModel.WidgetLayout;
using Weldalio.Core;

namespace Product.Voyager
{
    public class BondsPage : WidgetLayout
    {
        private RecursiveLayouter root_layouter;
        /// <summary>
        /// Set by make_layouter. left is the star-sized child and right the pixel-sized one, which
        /// is itself divided into right_top and right_bottom.
        /// </summary>
        private RecursiveLayouter right;
        private RecursiveLayouter left;
        private RecursiveLayouter right_top;
        private RecursiveLayouter right_bottom;

        /// <summary>
        /// The three charts have is_sizechanged_request turned off while the splitter is dragged.
        /// RightWidth also switches right_tend_chart's visibility.
        /// </summary>
        private Widget right_tend_chart;
        private Widget right_bottom_trend_chart;
        private Widget right_candle_chart;

        /// <summary>
        /// True until the page first becomes visible; the saved collapse state and width are
        /// applied only at that moment.
        /// </summary>
        private bool first_visiable = true;
        private Label right_button;
        private GridLength right_column_length;//右边模块的宽
        /// <summary>
        /// The RightWidth setter compares with ==, so only a 0-pixel length counts as collapsed for
        /// visibility.
        /// </summary>
        private GridLength zero_column_length = new GridLength(0, GridUnitType.Pixel);

        private WidgetContainer main_tab;//左边Tab控件
        private WidgetContainer wc_rb;//右边Tab控件
        private Product.Voyager.BlockPrimaryBar primary_Bar;//Bar
        private Product.Voyager.BlockThirdBar third_Bar;//Bar

        /// <summary>
        /// Filled only by the add_tag_and_item overload that takes a board_type. The indexer throws
        /// KeyNotFoundException for a type that was never registered.
        /// </summary>
        private Dictionary<board_type, TabItem> boardTabItems;//tab对应的page

        private void BondsPageVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the change to visible is handled.
            if ((bool)e.NewValue == true)
            {
                //第一次可见，调整右边模块宽度
                if (first_visiable)
                {
                    // The collapse state comes from the SHSZ layout's collapsed_button list; if
                    // the list names this page's button, the right column starts at zero width.
                    List<string> magnetList = personal_center.instance.GetLayoutValue(QuotationLayoutKeys.SHSZ, "collapsed_button");
                    if(magnetList.Contains("bonds_page_button"))
                    {
                        RightWidth = zero_column_length;
                    }
                    else
                    {
                        int width = 500;
                        // Example: a stored "620" gives a 620-pixel column, and an empty string
                        // keeps 500. A value that is not an integer makes Convert.ToInt32 throw.
                        string width_string = WeldalioFunctionManager.instance.GetValue("BondsMarketWidth");
                        if (width_string != string.Empty)
                        {
                            width = Convert.ToInt32(width_string);
                        }
                        right_column_length = new GridLength(width, GridUnitType.Pixel);
                        RightWidth = right_column_length;
                    }
                    first_visiable = false;
                }

                //设置所有cbas相关的路径信息
                string first_bar_key = primary_Bar.getSelectedText();
                // The primary key goes to level 2 of the current path and level 1 of BratenorData;
                // the third bar's key goes to BratenorData level 2. An empty key stops the update
                // at that point, so a missing primary key skips both.
                string second_bar_key = third_Bar.getSelectedText();
                if (string.IsNullOrEmpty(first_bar_key))
                    return;
                //一级分类cbas
                Weldalio.Sdk.Bratenor.Current.SetCurrentPath(2, first_bar_key);
                Weldalio.Sdk.BratenorData.set_cur_path(1, first_bar_key, false);
                if (string.IsNullOrEmpty(second_bar_key))
                    return;
                //二级分类cbas
                Weldalio.Sdk.BratenorData.set_cur_path(2, second_bar_key, true);
            };
        }

        /// <summary>
        /// TagItem创建
        /// </summary>
        private TabItem add_tag_and_item(string tag_name, board_type type, object tag_content, double width = 82)
        {
            var tabitem = new TabItem()
            {
                Header = tag_name,
                Content = tag_content,
                Width = width,
                Visibility = Visibility.Collapsed//tag非常精细加载
            };
            this.main_tab.AddTag(tabitem);
            // The indexer replaces any tab registered earlier for the same type.
            this.boardTabItems[type] = tabitem;
            return tabitem;
        }

        /// <summary>
        /// Same as the overload above, but the tab is not registered in boardTabItems, so
        /// SecondBarRadioChanged can never select it.
        /// </summary>
        private TabItem add_tag_and_item(string tag_name, object tag_content, double width = 82)
        {
            var tabitem = new TabItem()
            {
                Header = tag_name,
                Content = tag_content,
                Width = width,
                Visibility = Visibility.Collapsed//tag非常精细加载

            };
            this.main_tab.AddTag(tabitem);
            return tabitem;
        }

        private void CreateGrids()
        {
            // Only the GuoBonds tab is registered here. It is also the tab SecondBarRadioChanged
            // falls back to for blocks with no mapping.
            this.add_tag_and_item("国债", board_type.GuoBonds, this.create_security_grid_by_collection_id(board_type.GuoBonds, QuoteField.full_code), 82);//cbas类型名要和比较明确对应
        }

        private void InitPrimaryBar()
        {
            // Each button's second argument matches a third-bar tab header created in
            // InitThirdBar, and SelecteTab finds tabs by that header.
            this.primary_Bar.AddButton("Product.NationalBonds", "国债", Product.Voyager.BlockBarCommand.Default, Blocks.bad);
            this.primary_Bar.AddButton("Product.ShangBonds", "上证债券", Product.Voyager.BlockBarCommand.Default, Blocks.bad);
            this.primary_Bar.AddButton("Product.ShenBonds", "深证债券", Product.Voyager.BlockBarCommand.Default, Blocks.bad);
            this.primary_Bar.AddButton("Product.BuyBack", "回购", Product.Voyager.BlockBarCommand.Default, Blocks.bad);
            this.primary_Bar.AddButton("Product.DebtBonds", "贴债", Product.Voyager.BlockBarCommand.Default, Blocks.bad);
            this.primary_Bar.AddButton("Product.Municipals", "地方债", Product.Voyager.BlockBarCommand.Default, Blocks.bad);
            this.primary_Bar.AddButton("Product.EnterpriseBond", "企业债", Product.Voyager.BlockBarCommand.Default, Blocks.bad);
            this.primary_Bar.AddButton("Product.Convertible", "可转债", Product.Voyager.BlockBarCommand.Default, Blocks.bad);
            this.primary_Bar.AddButton("Product.SmallPublicOffering", "小公募", Product.Voyager.BlockBarCommand.Default, Blocks.bad);
            this.primary_Bar.RadioChanged += this.PrimaryBarRadioChanged;
        }

        private void PrimaryBarRadioChanged(object sender, Product.Voyager.BarEventArgs e)
        {
            Product.Voyager.BarEventArgs cur = e;
            // The toggle decides by the current width: any positive value collapses the column,
            // and zero restores the saved width or 500.
            if(cur.type == Product.Voyager.BlockBarCommand.RightButtonClick) //右边按钮点击改变右边模块visible
            {
                bool is_collapsed = false;
                if(RightWidth.Value > 0)
                {
                    // MinWidth is lowered first, because a MinWidth of 400 would otherwise hold
                    // the column at 400 pixels despite the zero width.
                    this.root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 0;
                    RightWidth = zero_column_length;
                    is_collapsed = true;
                }
                else
                {
                     this.root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 400;
                    int width = 500;
                    string width_string = WeldalioFunctionManager.instance.GetValue("BondsMarketWidth");
                    if (width_string != string.Empty)
                    {
                        width = Convert.ToInt32(width_string);
                    }
                    var RightWight = new GridLength(width, GridUnitType.Pixel);
                    RightWidth = RightWight;
                }
                //记录折叠按钮的值
                personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + QuotationLayoutKeys.SHSZ + "/collapsed_button",
                     "bonds_page_button", is_collapsed.ToString().ToLower());
            }
            // This level-1 path update uses cur.name. SelecteTab runs in every case, including
            // after a collapse toggle.
            if(this.third_Bar.Visibility == Visibility.Collapsed)//当三级Bar收缩时，自动定位到对应的二级分类
                Weldalio.Sdk.BratenorData.set_cur_path(1, cur.name, true);
            this.third_Bar.SelecteTab(cur.name, string.Empty);
        }

        private void InitThirdBar()
        {
            // Creates one tab per primary category, each with a single button that sends its block
            // as BlockChanged. The headers must equal the primary bar names for SelecteTab to find
            // them.
            var tab = this.third_Bar.CreateTabPanel("国债");
            this.third_Bar.AddButtonMapping(tab, "Product.NationalBonds", "国债", Product.Voyager.BlockBarCommand.BlockChanged, Blocks.guo_bonds);
            tab = this.third_Bar.CreateTabPanel("上证债券");
            this.third_Bar.AddButtonMapping(tab, "Product.ShangBonds", "上证债券", Product.Voyager.BlockBarCommand.BlockChanged, Blocks.shangzheng_bonds);
            tab = this.third_Bar.CreateTabPanel("深证债券");
            this.third_Bar.AddButtonMapping(tab, "Product.ShenBonds", "深证债券", Product.Voyager.BlockBarCommand.BlockChanged, Blocks.shenzhen_bonds);
            tab = this.third_Bar.CreateTabPanel("回购");
            this.third_Bar.AddButtonMapping(tab, "Product.BuyBack", "回购", Product.Voyager.BlockBarCommand.BlockChanged, Blocks.huigou_bonds);
            tab = this.third_Bar.CreateTabPanel("贴债");
            this.third_Bar.AddButtonMapping(tab, "Product.DebtBonds", "贴债", Product.Voyager.BlockBarCommand.BlockChanged, Blocks.tie_bonds);
            tab = this.third_Bar.CreateTabPanel("地方债");
            this.third_Bar.AddButtonMapping(tab, "Product.Municipals", "地方债", Product.Voyager.BlockBarCommand.BlockChanged, Blocks.difang_bonds);
            tab = this.third_Bar.CreateTabPanel("企业债");
            this.third_Bar.AddButtonMapping(tab, "Product.EnterpriseBond", "企业债", Product.Voyager.BlockBarCommand.BlockChanged, Blocks.qiye_bonds);
            tab = this.third_Bar.CreateTabPanel("可转债");
            this.third_Bar.AddButtonMapping(tab, "Product.Convertible", "可转债", Product.Voyager.BlockBarCommand.BlockChanged, Blocks.kezhuan_bonds);
            tab = this.third_Bar.CreateTabPanel("小公募");
            this.third_Bar.AddButtonMapping(tab, "Product.SmallPublicOffering", "小公募", Product.Voyager.BlockBarCommand.BlockChanged, Blocks.xiaogongmu_bonds);
            this.third_Bar.RadioChanged += this.SecondBarRadioChanged;
            // Headers are hidden; these tabs are switched through SelecteTab.
            this.third_Bar.tab.HideHeader();
        }

        /// <summary>
        /// Consulted before falling back to the GuoBonds tab.
        /// </summary>
        private Dictionary<Block, board_type> BlockConvertToBoardTypes;

        private void SecondBarRadioChanged(object sender, Product.Voyager.BarEventArgs e)
        {
            Product.Voyager.BarEventArgs cur = e;
            // Other commands are ignored.
            if (cur.type == Product.Voyager.BlockBarCommand.BlockChanged)
            {
                // A block with no mapped board type is still shown: it goes to the GuoBonds tab,
                // with that block assigned to the tab's content.
                if (BlockConvertToBoardTypes.ContainsKey(cur.block))
                {
                    var target = boardTabItems[BlockConvertToBoardTypes[cur.block]];
                    target.IsSelected = true;
                    (target.Content as IBlockSettable).block = cur.block;
                }
                else
                {
                    var target = boardTabItems[board_type.GuoBonds];
                    target.IsSelected = true;
                    (target.Content as IBlockSettable).block = cur.block;
                }

            }
        }

        /// <summary>
        /// Builds the root layout: the left child takes the star width, the right child takes the
        /// saved pixel width, and the right child is divided evenly into top and bottom.
        /// </summary>
        private RecursiveLayouter make_layouter()
        {
            RecursiveLayouter layout = new RecursiveLayouter() { is_self_can_edit = true };
            int width = 500;
            string width_string = WeldalioFunctionManager.instance.GetValue("BondsMarketWidth");
            if (width_string != string.Empty)
            {
                width = Convert.ToInt32(width_string);
            }
            var layouts = layout.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), new GridLength(width, GridUnitType.Pixel));

            this.left = layouts[0];
            this.right = layouts[1];

            var rights = this.right.DivideToChildsAverage(Dock.Top);
            this.right_top = rights[0];
            this.right_bottom = rights[1];
            //处理左右拖动条改动布局，更当chart实际宽度
            layout.ActualGrid.ColumnDefinitions[2].MinWidth = 400;
            // The right column is kept between 400 and 800 pixels, so a saved width outside that
            // range is clamped when applied.
            layout.ActualGrid.ColumnDefinitions[2].MaxWidth = 800;
            // The flag on all three charts stays off for the span of a splitter drag, from button
            // press to release.
            layout.splitter.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                (this.right_tend_chart as IChartGroupConfigurable).is_sizechanged_request = false;
                (this.right_bottom_trend_chart as IChartGroupConfigurable).is_sizechanged_request = false;
                (this.right_candle_chart as IChartGroupConfigurable).is_sizechanged_request = false;
            };
            layout.splitter.PreviewMouseLeftButtonUp += (sender, e) =>
            {
                (this.right_tend_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                (this.right_bottom_trend_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                (this.right_candle_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                // A zero width is not saved, so the last non-zero width survives a collapse.
                // ToString("F0") rounds, for example 523.6 becomes "524", which Convert.ToInt32
                // reads back.
                if (layout.ActualGrid.ColumnDefinitions[2].ActualWidth != 0)
                {
                    WeldalioFunctionManager.instance.SetValue("BondsMarketWidth", layout.ActualGrid.ColumnDefinitions[2].ActualWidth.ToString("F0"), true);
                }
            };
            return layout;
        }

        /// <summary>
        /// The getter reads the column that right occupies; the setter writes column index 2 of
        /// that grid and sets the MinWidth of root_layouter's column 2.
        /// </summary>
        public GridLength RightWidth
        {
            get
            {
                var grid = this.right.Parent as Grid;
                int col = Grid.GetColumn(this.right);
                return grid.ColumnDefinitions[col].Width;
            }
            set
            {
                var grid = this.right.Parent as Grid;
                int col = Grid.GetColumn(this.right);
                // MinWidth follows the value: 0 when collapsing so the width can drop to zero, and
                // 400 otherwise.
                if (value.Value == 0)
                {
                    this.root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 0;
                }
                else
                {
                    this.root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 400;
                }
                grid.ColumnDefinitions[2].Width = value;
                // Only an exact 0-pixel GridLength hides the trend chart and the selected wc_rb
                // widget; any other value makes them visible.
                Visibility vis = value == this.zero_column_length ? Visibility.Collapsed : Visibility.Visible;
                this.right_tend_chart.Visibility = vis;
                // When wc_rb or its selection is absent, only right_tend_chart changes.
                if (this.wc_rb != null && this.wc_rb.SelectedItem != null)
                {
                    Widget w = this.wc_rb.SelectedItem as Widget;
                    if (w != null)
                    {
                        w.Visibility = vis;
                    }
                }
            }
        }
    }
}
