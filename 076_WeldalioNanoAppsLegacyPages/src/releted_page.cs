/*
 * Lays out two security grids side by side: a block list on the left and a stock list on the
 * right, both created hidden. The constructor configures both grids, gives them
 * OverlapManager.Instance as overlap handler and wires resizing to their load and size events.
 * Setting security while the page is visible hands the value to every InLayout child, which is
 * only block_list. stock_list sits in group Number01, which block_list lists in its CastGroups.
 * GetPluginContext and ComponentId export the page's state.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Component;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using IBlockSettable = Weldalio.Context.IBlockSettable;

namespace Weldalio.NanoApps.LegacyPages
{
    public class releted_page : UserControl, IModuleGroup, IClawContext
    {
        #region Variables
        public Widget block_list;
        public Widget stock_list;
        string _componentId;
        #endregion

        #region Properties
        /// <summary>
        /// An equal value does nothing, and while the page is hidden the new value is only stored.
        /// </summary>
        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                if (_security == value)
                {
                    return;
                }

                _security = value;

                if (this.Visibility != Visibility.Visible)
                {
                    return;
                }

                Grid vbox = base.Content as Grid;
                // Every child is cast to Widget, so the grid must hold only widgets.
                foreach (Widget widget in vbox.Children)
                {
                    if (widget.CastGroup == WidgetGroups.InLayout)
                    {
                        (widget as ISecuritySettable).Security = value;
                    }
                }
            }
        }
        #endregion

        #region Constructor
        public releted_page()
        {
            Grid grid = new Grid();
            // Star widths split the space 40:60, so 1000 pixels gives 400 to block_list and 600 to
            // stock_list in column 1.
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(40.0f, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(60.0f, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition());

            block_list = create_security_grid_by_collection_id(DataModel.Business.Blocks.industry_type, 0);
            block_list.BorderThickness = new Thickness(0, 0, 1, 0);
            block_list.SetBorderBrushKey(BrushKeys.L2);
            // Resizes once loaded, and only if visible, with the order index for its board type
            // and whether that index is above -1.
            block_list.Loaded += delegate (object sender, RoutedEventArgs e)
            {
                if (block_list.IsVisible == true)
                {
                    int order_index = list_head_scheme_manager.instance.GetOrderIndex((block_list as IBoardTypeSettable).GetBordType());
                    (block_list as IGridConf).Resize(block_list.ActualWidth, order_index > -1, order_index);
                }
            };
            // Resizes to the new width on every change, with no visibility check.
            block_list.SizeChanged += delegate (object sender, SizeChangedEventArgs e)
            {
                {
                    int order_index = list_head_scheme_manager.instance.GetOrderIndex((block_list as IBoardTypeSettable).GetBordType());
                    (block_list as IGridConf).Resize(e.NewSize.Width, order_index > -1, order_index);
                }
            };
            block_list.Name = "BlockList";

            List<WidgetGroup> group_list = new List<WidgetGroup>();
            // InLayout is the group the security setter looks for.
            block_list.CastGroup = WidgetGroups.InLayout;
            (block_list as IMarketSupportable).support_markets = new List<Market>
            {
                Markets.ShanghaiStockA,
                Markets.ShanghaiStockB,
                Markets.ShanghaiRisk,
                Markets.ShenzhenStockA,
                Markets.ShenzhenStockB,
                Markets.USTM
            };
            // Number01 is the same group stock_list is given as its CastGroup below.
            group_list.Add(WidgetGroups.Number01);
            block_list.CastGroups = group_list;
            (block_list as IBlockSettable).Block = Blocks.industry_type;
            (block_list as IFunctionSettable).weldalio_func = weldalio_function.overlap_security;
            (block_list as IOverlapFunction).OverlapHandler = OverlapManager.Instance;

            stock_list = create_security_grid_by_collection_id(Blocks.industry_type, 1);
            stock_list.Name = "StockList";
            // Only stock_list gets a board type here; both grids' resize handlers look up their
            // order index by board type.
            GridIdentity grid_identity = GridIdentity.CreateGridIdentity(GridBoardTypes.AISimilaryStockGrid);
            (stock_list as IBoardTypeSettable).SetBoardType(grid_identity);
            (stock_list as IBlockSettable).Block = Blocks.industry_type;
            (stock_list as IFunctionSettable).weldalio_func = weldalio_function.overlap_security;
            (stock_list as IOverlapFunction).OverlapHandler = OverlapManager.Instance;
            Grid.SetColumn(stock_list, 1);
            // Replaces the InLayout group set by the factory, so the security setter skips
            // stock_list.
            stock_list.CastGroup = WidgetGroups.Number01;

            grid.Children.Add(block_list);
            grid.Children.Add(stock_list);

            // Same resizing rules as block_list.
            stock_list.Loaded += delegate (object sender, RoutedEventArgs e)
            {
                if (stock_list.IsVisible == true)
                {
                    int order_index = list_head_scheme_manager.instance.GetOrderIndex((stock_list as IBoardTypeSettable).GetBordType());
                    (stock_list as IGridConf).Resize(stock_list.ActualWidth, order_index > -1, order_index);
                }
            };
            stock_list.SizeChanged += delegate (object sender, SizeChangedEventArgs e)
            {
                {
                    int order_index = list_head_scheme_manager.instance.GetOrderIndex((stock_list as IBoardTypeSettable).GetBordType());
                    (stock_list as IGridConf).Resize(e.NewSize.Width, order_index > -1, order_index);
                }
            };

            // Both start hidden, so their Loaded handlers skip the resize while they stay
            // collapsed.
            block_list.Visibility = Visibility.Collapsed;
            stock_list.Visibility = Visibility.Collapsed;

            this.Content = grid;
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// Builds a security grid in the InLayout group, with the smaller font and no horizontal
        /// scroll bar.
        /// </summary>
        private static Widget create_security_grid_by_collection_id(Block id, int focuse_index)
        {
            Widget widget = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            widget.CastGroup = WidgetGroups.InLayout;
            (widget as IGridConf).SetGrid(FontKeys.Smaller);
            (widget as IGridConf).SetHorizontalScrollBarVisibility(false);
            (widget as IFunctionSettable).weldalio_func = weldalio_function.basic_info;
            (widget as IFunctionSettable).weldalio_func = weldalio_function.edit_block;
            return widget;
        }
        #endregion

        #region IClawContext

        public string ComponentName { get; set; } = "关联报价";

        /// <summary>
        /// Each grid must implement IClawContext, since its context is awaited directly.
        /// </summary>
        public async Task<Dictionary<string, Object>> GetPluginContext()
        {
            return new Dictionary<string, Object>
            {
                { "ComponentId", ComponentId },
                { "ComponentName", ComponentName },
                { "Blocks",await (block_list as IClawContext)?.GetPluginContext()},
                { "Security",await (stock_list as IClawContext)?.GetPluginContext()},
                { "Description", $"{security}的关联报价" },
            };
        }

        /// <summary>
        /// Lazily created GUID, fixed for the life of the page.
        /// </summary>
        public string ComponentId
        {
            get
            {
                if (_componentId == null)
                {
                    _componentId = Guid.NewGuid().ToString();
                }
                return _componentId;
            }
        }
        #endregion

        #region Data member

        /// <summary>
        /// Starts as Security.BadSecurity, not null, so reading security before any assignment
        /// returns that value.
        /// </summary>
        private Security _security = Security.BadSecurity;

        #endregion

        public class tag_content_info
        {
            public Blocks collection_id;
        }

    }
}
