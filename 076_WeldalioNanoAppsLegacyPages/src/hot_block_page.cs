/*
 * Builds a page that stacks two security grids with a strip between them. Row 0 holds the block
 * list, row 1 holds the strip with the name text, a count tip and a count, and row 2 holds the
 * stock list. The first constructor takes a Block and optional board types and wires the grids
 * directly. The second constructor takes a block name, and its top grid loads securities from a
 * future-stock relative content request each time it becomes visible, then sorts them. In both
 * constructors the top grid's CastGroups includes Number01, which is the CastGroup of the stock
 * list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.Api.Quotes;
using Weldalio.Core.DataModel;
using Newtonsoft.Json;
using Weldalio.Context;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using Weldalio.Core.Interfaces;
using Weldalio.DataModel.Business;
using Block = Weldalio.Core.Block;
using IBlockSettable = Weldalio.Context.IBlockSettable;

namespace Weldalio.NanoApps.LegacyPages
{
    public class hot_block_page : UserControl
    {
        public Widget block_list;
        public Widget stock_list;

        /// <summary>
        /// Each weldalio_func assignment replaces the previous one: a focuse_index of 0 ends on
        /// 快捷键8 and any other value on 快捷键11. The cast throws if the widget does not implement
        /// IFunctionSettable.
        /// </summary>
        private static Widget create_security_grid_by_collection_id(Block id, int focuse_index)
        {
            var block_list_creater = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            (block_list_creater as IFunctionSettable).weldalio_func = weldalio_function.快捷键1;
            block_list_creater.CastGroup = WidgetGroups.InLayout;
            (block_list_creater as IFunctionSettable).weldalio_func = focuse_index == 0 ? weldalio_function.快捷键8 : weldalio_function.快捷键11;
            return block_list_creater;
        }
        public Widget ThirdIndustryControl { get; set; }

        public HotNameTextBlock CenterNameText { get; set; }
        /// <summary>
        /// Passing Undefined for a board type skips that SetBoardType call for the block list, but
        /// makes the stock list fall back to HotPageBoard.
        /// </summary>
        public hot_block_page(Block bk_id, GridBoardTypes blockType = GridBoardTypes.Undefined, GridBoardTypes stockType = GridBoardTypes.Undefined)
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            // Rows 0 and 2 are both 50*, so they split the leftover height equally, while row 1
            // sizes to the strip because WPF ignores the number for Auto.
            grid.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(50, GridUnitType.Star),
            });
            grid.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(25, GridUnitType.Auto)
            });
            grid.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(50, GridUnitType.Star)
            });
            block_list = create_security_grid_by_collection_id(bk_id, 0);//focus on first widget 
            // Must run before MakeCenterPanel, which docks ThirdIndustryControl into the strip and
            // sets its visibility.
            this.ThirdIndustryControl = ModuleHost.CreateWidget(WidgetKeys.ThirdIndustryControl);

            block_list.CastGroupType = WidgetGroupType.HotPageCast;

            (block_list as IBlockSettable).Block = bk_id;

            Grid.SetRow(block_list, 0);

            
            // Casting into Number01 pairs the block list with the stock list, whose CastGroup is
            // set to Number01 further down.
            block_list.CastGroups = new List<WidgetGroup>() { WidgetGroups.Number01 };

            if (blockType != GridBoardTypes.Undefined)
            {
                var id = Weldalio.Sdk.GridIdentity.CreateGridIdentity(blockType, string.Empty);
                (block_list as IBoardTypeSettable).SetBoardType(id);
            }

            // Index 1 selects 快捷键11; its Block becomes industry_type whatever bk_id was.
            stock_list = create_security_grid_by_collection_id(Blocks.industry_type, 1);

            if (stockType != GridBoardTypes.Undefined)
            {
                var id = Weldalio.Sdk.GridIdentity.CreateGridIdentity(stockType, string.Empty);
                (stock_list as IBoardTypeSettable).SetBoardType(id);
            }
            else //空闲页面的个股
            {
                // With no stockType given, the stock list gets HotPageBoard.
                var id = Weldalio.Sdk.GridIdentity.CreateGridIdentity(GridBoardTypes.HotPageBoard, string.Empty);
                (stock_list as IBoardTypeSettable).SetBoardType(id);
            }

            (stock_list as IBlockSettable).Block = Blocks.industry_type;

            Grid.SetRow(stock_list, 2);

            stock_list.CastGroup = WidgetGroups.Number01;

            stock_list.SetBorderBrushKey(BrushKeys.L1);

            stock_list.BorderThickness = new Thickness(0, 1, 0, 0);


            // Also assigns CenterNameText, so that property stays null until this call.
            var dock_panel = MakeCenterPanel("Product.HotBlockCountTip");
            Grid.SetRow(dock_panel, 1);

            // Children go in the order of their rows, but placement comes from the Grid.SetRow
            // calls.
            grid.Children.Add(block_list);
            grid.Children.Add(dock_panel);
            grid.Children.Add(stock_list);

            Content = grid;

         
            (block_list as ISecuritySearchConfig).registe_hotpage_parent_mousedown();
        }

        /// <summary>
        /// str is a resource key, bound with SetResourceReference, so the count tip follows
        /// resource changes at run time.
        /// </summary>
        private DockPanel MakeCenterPanel(string str)
        {
            CenterNameText = new HotNameTextBlock()
            {
                Margin = new Thickness(4, 4, 0, 4),
                Text = "",
                VerticalAlignment = VerticalAlignment.Center
            };
            CenterNameText.SetForegroundKey(BrushKeys.C2);
            TextBlock count_tip = new TextBlock()
            {
                VerticalAlignment = VerticalAlignment.Center,
                Padding = new Thickness(3, 0, 3, 0)
            };
            count_tip.SetForegroundKey(BrushKeys.C2);
            count_tip.SetResourceReference(TextBlock.TextProperty, str);

            HotCountText count = new HotCountText()
            {
                Text = "",
                VerticalAlignment = VerticalAlignment.Center
            };
            count.SetForegroundKey(BrushKeys.C2);
            TextBlock count_tip2 = new TextBlock()
            {
                Text = " 只",
                VerticalAlignment = VerticalAlignment.Center
            };
            count_tip2.SetForegroundKey(BrushKeys.C2);
            DockPanel dk = new DockPanel();
            dk.SetResourceReference(FontSizeProperty, FontKeys.Smaller);
            dk.Children.Add(CenterNameText);
            dk.Children.Add(count_tip);
            dk.Children.Add(count);
            dk.Children.Add(count_tip2);
            // Only CenterNameText is docked explicitly; the other strip items keep DockPanel's
            // default docking.
            DockPanel.SetDock(CenterNameText, Dock.Left);
            dk.SetBackgroundKey(BrushKeys.F3);

            DockPanel re = new DockPanel();
            re.AddChild(this.ThirdIndustryControl, Dock.Bottom);
            // Collapsed, so it takes no layout space in the strip.
            this.ThirdIndustryControl.Visibility = Visibility.Collapsed;
            re.AddChild(dk, Dock.Bottom);

            return re;
        }


        #region  "期股联动"使用到的widget

        public class tag_content_info
        {
            public Blocks collection_id;
        }

        /// <summary>
        /// Gives the stock list a different weldalio_func and never sets block or board types on
        /// either grid.
        /// </summary>
        public hot_block_page(string blockname)
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(50, GridUnitType.Star),
            });
            grid.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(25, GridUnitType.Auto)
            });
            grid.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(50, GridUnitType.Star)
            });
            // The grid starts with no rows; its securities arrive only once it first becomes
            // visible.
            block_list = create_security_grid_by_blockname(blockname);
            block_list.CastGroups = new List<WidgetGroup>() { WidgetGroups.Number01 };

            stock_list = create_security_grid_by_collection_id(Blocks.industry_type, 1);//focus on second widget
            (stock_list as IFunctionSettable).weldalio_func = weldalio_function.快捷键01_置顶选中项;
            this.ThirdIndustryControl = ModuleHost.CreateWidget(WidgetKeys.ThirdIndustryControl);
            this.ThirdIndustryControl.Visibility = Visibility.Collapsed;
            // Uses a different resource key for the count tip than the first constructor.
            var dock_panel = MakeCenterPanel("Product.HotBlockReleatedCountTip");

            Grid.SetRow(block_list, 0);
            Grid.SetRow(dock_panel, 1);
            Grid.SetRow(stock_list, 2);
            stock_list.CastGroup = WidgetGroups.Number01;
            stock_list.SetBorderBrushKey(BrushKeys.L1);
            stock_list.BorderThickness = new Thickness(0, 1, 0, 0);
            grid.Children.Add(block_list);
            grid.Children.Add(dock_panel);
            grid.Children.Add(stock_list);

            Content = grid;
        }
        /// <summary>
        /// Sets Block to local_securities so that the list shown comes from the local_securities
        /// assigned after sorting. The blockname only decides whether the FrameworkElement gets a
        /// Name.
        /// </summary>
        private Widget create_security_grid_by_blockname(string blockname)
        {
            var block_list_creater = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            (block_list_creater as IFunctionSettable).weldalio_func = weldalio_function.快捷键1;
            block_list_creater.CastGroup = WidgetGroups.InLayout;
            (block_list_creater as IFunctionSettable).weldalio_func = weldalio_function.快捷键13_期股联动;
            (block_list_creater as IBlockSettable).Block = Blocks.local_securities;
            // Only attaches a visibility handler; nothing is requested until the widget is shown.
            ResquestSecurityByBlockName(blockname, block_list_creater);
            if (blockname == "CHINAFUTURELINK")
            {
                (block_list_creater as FrameworkElement).Name = "期股联动";
            }
            return block_list_creater;
        }
        /// <summary>
        /// The handler stays attached for the widget's lifetime and reruns the full request and
        /// sort on every hidden-to-visible change, while changes to hidden are ignored.
        /// </summary>
        private void ResquestSecurityByBlockName(string blockname, Widget widge)
        {
            widge.IsVisibleChanged += async delegate (object sender, DependencyPropertyChangedEventArgs e)
            {
                if ((bool)e.NewValue)
                {
                    BlockContent res = BlockContent.ParseFromDataResponseV2(await NewProtocol.DataCenter.RequestFutureStockRelativeContentV2());
                    await ReuqestSortBySecurity(res.Securities, widge);
                }
            };
        }

        /// <summary>
        /// Sorts code_list descending by rise_percentage and replaces the grid's local_securities
        /// with the sorted result. The cast throws if the widget does not implement
        /// ILocalSecuritiesSettable.
        /// </summary>
        private async Task ReuqestSortBySecurity(List<Security> code_list, Widget widge)
        {
            SortArgs grid_sort_args = new SortArgs(0, 200, SortOrder.Descending, QuoteFields.rise_percentage, ExcludeOption.NoStopPrice, null, ExcludeBlockIds.None);

            var reply_data = new SortedCollectionReplyData(
                 await NewProtocol.DataCenter.RequestSortedSecuritiesV2(code_list, grid_sort_args),
                 grid_sort_args, null
                 );

            (widge as ILocalSecuritiesSettable).local_securities = reply_data.securities;
        }
        #endregion
    }
}
