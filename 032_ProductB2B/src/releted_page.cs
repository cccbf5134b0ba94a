/*
 * Shows two security grids side by side at 40 and 60 percent of the width: a related-industry list
 * limited to the Shanghai and Shenzhen markets on the left, and an index_stock board on the right.
 * The left grid lists WidgetGroups.Number01 in its CastGroups, and the right grid takes Number01
 * as its CastGroup. Assigning the security property pushes the value only to children whose
 * CastGroup is InLayout, which after construction is just the left grid. Both grids start Hidden
 * and resize their columns whenever their width changes.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk.Util;

namespace Product.B2B
{
    public class releted_page : UserControl, IModuleGroup
    {
        public Widget block_list;
        public Widget stock_list;
        Weldalio.Core.Security _security = Weldalio.Core.Security.BadSecurity;
        bool _security_pending = false;
        public Security security
        {
            get { return _security; }
            // Equal values are ignored unless a stored value has not yet reached the children.
            // While the control is not Visible, the value is stored but not pushed to the children.
            set {
                // The setter is the only place here that flushes a pending value, so a caller must
                // assign again once the page is Visible for the stored value to reach the grid.
                if(_security==value && !_security_pending){ return; }
                _security = value;
                if (Visibility != System.Windows.Visibility.Visible) { _security_pending = true; return; }
                _security_pending = false;
                // This relies on the constructor having made Content a Grid whose children are all
                // Widgets.
                foreach (var widget in (this.Content as Grid).Children)
                {
                    if ((widget as Widget).CastGroup == WidgetGroups.InLayout)
                    {
                        (widget as ISecuritySettable).security = value;
                    }
                }
            }
        }

        /// <summary>
        /// Creates an InLayout security grid using the smaller grid font; both callers then
        /// overwrite its function with ReletedIndustry.
        /// </summary>
        static Widget create_security_grid_by_collection_id(Block id, int focuse_index)
        {
            var widget = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            widget.CastGroup = WidgetGroups.InLayout;
            (widget as IGridConf).SetGrid(FontKeys.Smaller);
            (widget as IFunctionSettable).weldalio_func = weldalio_function.EquityIndustryStock;
            (widget as IFunctionSettable).weldalio_func = weldalio_function.IndexRelated;
            return widget;
        }

        public releted_page()
        {
            // Star widths split the page in proportion; a 1000-pixel width gives columns of 400
            // and 600.
            var grid = new Grid().into(g =>
            {
                g.ColumnDefinitions.Add(new ColumnDefinition().into((cd) =>
                {
                    cd.Width = new GridLength(40, GridUnitType.Star);
                }));
                g.ColumnDefinitions.Add(new ColumnDefinition().into((cd) =>
                {
                    cd.Width = new GridLength(60, GridUnitType.Star);
                }));
                g.RowDefinitions.Add(new RowDefinition().into((cd) =>
                {
                }));
            });
            block_list = create_security_grid_by_collection_id(Blocks.industry_type,0);
            block_list.BorderThickness = new Thickness(0, 0, 1, 0);
            block_list.SetBorderBrushKey( BrushKeys.ContainerBorder );
            // Hidden grids report IsVisible false, so this resize is skipped while the grid is
            // still Hidden.
            block_list.Loaded += (sender, e) =>
            {
                if (block_list.IsVisible)
                {
                    (block_list as IGridConf).Resize(block_list.ActualWidth,false,-1);
                }
            };
            // Hidden elements still take part in layout, so this handler keeps the column sizes
            // current even before the grid is shown.
            block_list.SizeChanged += (sender, e) =>
            {
                (block_list as IGridConf).Resize(e.NewSize.Width, false, -1);
            };
            block_list.Name = "BlockList";
            // Despite its name, this list becomes the grid's CastGroups and holds only Number01.
            var market_list = new List<WidgetGroup>();
            block_list.CastGroup = WidgetGroups.InLayout;
            (block_list as IMarketSupportable).support_markets = new List<Market>{
                  Markets.ShanghaiStockA,
                  Markets.ShanghaiStockB,
                  Markets.ShanghaiRisk,
                  Markets.ShenzhenStockA,
                  Markets.ShenzhenStockB,
            };
            market_list.Add(WidgetGroups.Number01);
            block_list.CastGroups = market_list;
            (block_list as IBlockSettable).block = Blocks.industry_type;
            (block_list as IFunctionSettable).weldalio_func = weldalio_function.ReletedIndustry;
            stock_list = create_security_grid_by_collection_id(Blocks.industry_type,1);
            stock_list.Name = "StockList";
            (stock_list as IBoardTypeSettable).SetBoardType(board_type.index_stock);
            (stock_list as IBlockSettable).block = Blocks.industry_type;
            (stock_list as IFunctionSettable).weldalio_func = weldalio_function.ReletedIndustry;
            Grid.SetColumn(stock_list, 1);
            // Changing the CastGroup from InLayout to Number01 excludes this grid from the
            // security setter's loop.
            stock_list.CastGroup = WidgetGroups.Number01;
            grid.Children.Add(block_list);
            grid.Children.Add(stock_list);
            stock_list.Loaded += (sender, e) =>
            {
                if (stock_list.IsVisible)
                {
                    (stock_list as IGridConf).Resize(stock_list.ActualWidth, true, 0);
                }
            };
            stock_list.SizeChanged += (sender, e) =>
            {
                (stock_list as IGridConf).Resize(e.NewSize.Width, true, 0);
            };
            // Both grids start Hidden but keep their layout space in the page.
            block_list.Visibility = Visibility.Hidden;
            stock_list.Visibility = Visibility.Hidden;
            Content = grid;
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
