/*
 * Builds a page of two stacked security grids with a fixed 25-pixel caption strip between them. It
 * can be built from a Block, or from a block name, in which case the upper grid fetches and sorts
 * its own securities each time it becomes visible. The upper grid lists WidgetGroups.Number01 in
 * its CastGroups, and the lower grid takes Number01 as its CastGroup, which links the two.
 * MakeCenterPanel builds the caption strip and also assigns the center_name_text field, so each
 * constructor calls it before the page is used.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace Product.B2B
{
    /// <summary>
    /// The grids and the caption strip are also exposed as public fields so other code can reach
    /// them after construction.
    /// </summary>
    class hot_block_page : UserControl
    {
        public Widget block_list;
        public Widget stock_list;
        /// <summary>
        /// Holds the name text of whichever caption strip MakeCenterPanel built last; it starts
        /// empty.
        /// </summary>
        public HotNameTextBlock center_name_text;

        /// <summary>
        /// Creates a security-grid widget in the InLayout group. A focuse_index of 0 selects
        /// EquityIndustryBlock and any other value selects EquityIndustryStock.
        /// </summary>
        static Widget create_security_grid_by_collection_id(Block id,int focuse_index)
        {
            var widget = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            widget.CastGroup = WidgetGroups.InLayout;
            (widget as IFunctionSettable).weldalio_func = focuse_index==0? weldalio_function.EquityIndustryBlock: weldalio_function.EquityIndustryStock;
            return widget;
        }
        public hot_block_page(Block bk_id)
        {
            BaseDotNetControlInstance.instance.AddCount("hot_block_page");
            // The two 50-star rows share whatever height is left after the 25-pixel row; a
            // 625-pixel page gives 300, 25 and 300.
            var grid = new Grid().into(g =>
            {
                g.ColumnDefinitions.Add(new ColumnDefinition().into((cd)=>
                {
                }));
                g.RowDefinitions.Add(new RowDefinition().into((cd)=> 
                {
                    cd.Height = new GridLength(50, GridUnitType.Star);
                }));
                g.RowDefinitions.Add(new RowDefinition().into((cd)=>
                {
                    cd.Height = new GridLength(25, GridUnitType.Pixel);
                }));
                g.RowDefinitions.Add(new RowDefinition().into((cd)=>
                {
                    cd.Height = new GridLength(50, GridUnitType.Star);
                }));
            });
            // Index 0 makes this upper grid an industry-block list bound to bk_id.
            block_list = create_security_grid_by_collection_id(bk_id,0);
            block_list.CastGroupType = WidgetGroupType.selected;
            (block_list as IBlockSettable).block = bk_id;
            Grid.SetRow(block_list,0);
            // Listing Number01 here pairs this grid with stock_list, whose CastGroup is set to
            // Number01 below.
            block_list.CastGroups = new List<WidgetGroup>().into((sf)=>
            {
                sf.Add(WidgetGroups.Number01);
            });
            // Index 1 makes the lower grid a stock list over Blocks.industry_type.
            stock_list = create_security_grid_by_collection_id(Blocks.industry_type, 1);
            (stock_list as IBoardTypeSettable).SetBoardType(board_type.equity_industry_stock);
            (stock_list as IBlockSettable).block = Blocks.industry_type;
            Grid.SetRow(stock_list, 2);
            stock_list.CastGroup = WidgetGroups.Number01;
            // A single top border line separates the lower grid from the caption strip above it.
            stock_list.SetBorderBrushKey(BrushKeys.DataGridLine);
            stock_list.BorderThickness = new Thickness(0, 1, 0,0);
            // Besides returning the strip, this call assigns center_name_text.
            var center_panel = MakeCenterPanel("Product.HotBlockCountTip");
            Grid.SetRow(center_panel, 1);
            grid.Children.Add(block_list);
            grid.Children.Add(center_panel);
            grid.Children.Add(stock_list);
            Content = grid;
            (block_list as ISecuritySearchConfig).registe_hotpage_parent_mousedown();
        }

        /// <summary>
        /// Builds the caption strip: the name text, a caption taken from the resource key str, a
        /// count text and a fixed suffix. Only the name text is docked explicitly, but every child
        /// uses the default left dock, and DockPanel's default LastChildFill lets the suffix take
        /// the remaining width.
        /// </summary>
        private DockPanel MakeCenterPanel(string str)
        {
            center_name_text = new HotNameTextBlock
            {
                Margin = new Thickness(4, 0, 0, 0),
                Text = "",
                VerticalAlignment = VerticalAlignment.Center
            };
            center_name_text.SetForegroundKey(BrushKeys.Text);
            var text01 = new TextBlock()
            {
                VerticalAlignment = VerticalAlignment.Center,
                Padding = new Thickness(3, 0, 3, 0)
            };
            text01.SetForegroundKey(BrushKeys.Text);
            // A resource reference rather than a copied string, so the caption follows later
            // changes to that resource.
            text01.SetResourceReference(TextBlock.TextProperty, str);
            var hot_hold_count = new Weldalio.Sdk.Controls.HotCountText
            {
                Text = "",
                VerticalAlignment = VerticalAlignment.Center
            };
            hot_hold_count.SetForegroundKey(BrushKeys.Text);
            var text02 = new TextBlock()
            {
                Text = " 只",
                VerticalAlignment = VerticalAlignment.Center
            };
            text02.SetForegroundKey(BrushKeys.Text);
            var dockPanel = new DockPanel().into((dp) =>
            {
                // FontSize is an inherited property, so all four text children take the Smaller
                // font from this panel.
                dp.SetResourceReference(FontSizeProperty, FontKeys.Smaller);
                dp.Children.Add(center_name_text);
                dp.Children.Add(text01);
                dp.Children.Add(hot_hold_count);
                dp.Children.Add(text02);
                DockPanel.SetDock(center_name_text, Dock.Left);
                dp.SetBackgroundKey(BrushKeys.BackgroundF2);
            });

            return dockPanel;
        }

        /// <summary>
        /// Builds the same three-row layout, but the upper grid is filled by name lookup, and the
        /// caption uses a different resource key.
        /// </summary>
        public hot_block_page(string blockname)
        {
            var grid = new Grid().into(g =>
            {
                g.ColumnDefinitions.Add(new ColumnDefinition().into((cd) =>
                {
                }));
                g.RowDefinitions.Add(new RowDefinition().into((cd) =>
                {
                    cd.Height = new GridLength(50, GridUnitType.Star);
                }));
                g.RowDefinitions.Add(new RowDefinition().into((cd) =>
                {
                    cd.Height = new GridLength(25, GridUnitType.Pixel);
                }));
                g.RowDefinitions.Add(new RowDefinition().into((cd) =>
                {
                    cd.Height = new GridLength(50, GridUnitType.Star);
                }));
            });
            block_list = create_security_grid_by_blockname(blockname);
            block_list.CastGroups = new List<WidgetGroup>().into((sf) => {
                sf.Add(WidgetGroups.Number01);
            });
            // The helper sets EquityIndustryStock first; the next line overwrites it with
            // EquityBondBlock, so the order of these two steps matters.
            stock_list = create_security_grid_by_collection_id(Blocks.industry_type, 1);
            (stock_list as IFunctionSettable).weldalio_func = weldalio_function.EquityBondBlock;
            var text02 = MakeCenterPanel("Product.HotBlockReleatedCountTip");
            Grid.SetRow(block_list, 0);
            Grid.SetRow(text02, 1);
            Grid.SetRow(stock_list, 2);
            stock_list.CastGroup = WidgetGroups.Number01;
            stock_list.SetBorderBrushKey(BrushKeys.DataGridLine);
            stock_list.BorderThickness = new Thickness(0, 1, 0, 0);
            grid.Children.Add(block_list);
            grid.Children.Add(text02);
            grid.Children.Add(stock_list);
            Content = grid;
        }

        /// <summary>
        /// Sets up a grid that shows a locally supplied security list (ByBlockName over
        /// Blocks.local_securities). It registers the loader before returning and gives the grid a
        /// fixed Name for the CHINAFUTURELINK block.
        /// </summary>
        private Widget create_security_grid_by_blockname(string blockname)
        {
            var widget = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            widget.CastGroup = WidgetGroups.InLayout;
            (widget as IFunctionSettable).weldalio_func = weldalio_function.ByBlockName;
            (widget as IBlockSettable).block = Blocks.local_securities;
            ResquestSecurityByBlockName(blockname, widget);
            if (blockname == "CHINAFUTURELINK")
            {
                widget.Name = "期股联动";
            }
            return widget;
        }

        /// <summary>
        /// Loading is lazy: nothing is requested until the widget becomes visible, and every later
        /// change back to visible starts a new request.
        /// </summary>
        private void ResquestSecurityByBlockName(string blockname, Widget widge)
        {
            widge.IsVisibleChanged += async (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    // Because the lambda is async, the await returns to the WPF dispatcher, so the
                    // widget is touched on the UI thread.
                    var content = BlockContent.ParseFromDataResponseV2(await NewProtocol.DataCenter.RequestFutureStockRelativeContentV2());
                    ReuqestSortBySecurity(content.Securities, widge);
                }

            };
        }

        /// <summary>
        /// Re-requests the given securities from the data center, sorted descending by
        /// rise_percentage, with 0 and 200 as the first two SortArgs values. It then sets the
        /// result as the grid's local securities. Being async void, any failure here is not
        /// returned to ReuqestSortBySecurity's caller.
        /// </summary>
        private async void ReuqestSortBySecurity(List<Weldalio.Core.Security> code_list, Widget widge) {
            SortArgs grid_sort_args = new SortArgs(0, 200, SortOrder.Descending, QuoteFields.rise_percentage);
            List<Weldalio.Core.Security> sortList = new SortedCollectionReplyData(await NewProtocol.DataCenter.RequestSortedSecuritiesV2(code_list, grid_sort_args), grid_sort_args).securities;
            (widge as ILocalSecuritiesSettable).local_securities = sortList;
        }



        /// <summary>
        /// A small holder for one collection_id value.
        /// </summary>
        public class tag_content_info
        {
            public Blocks collection_id;
        }
    }
}
