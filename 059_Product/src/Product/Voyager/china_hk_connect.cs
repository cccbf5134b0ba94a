/*
 * Builds a connect-market page: a 104-pixel title row above a block selection bar and a tab
 * container with its header hidden. One tab, keyed by board_type.north_south, holds a security
 * grid sorted by rise percentage, descending. Choosing a block in the bar selects the tab mapped
 * to that block and sets the block on every IBlockSettable inside it. A block with no mapping
 * falls back to the north_south tab, so each of the four buttons ends up driving that tab.
 */
using Weldalio.Core;
namespace Product.Voyager
{
    using Weldalio.Sdk;
    using Weldalio.Sdk.Controls;
    using Weldalio.Sdk.Misc;
    using Weldalio.Sdk.ModuleModel;
    using Weldalio.UI.Controls;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    public partial class china_hk_connect : UserControl
    {
        /// <summary>
        /// Looked up when the bar reports a block change; absent blocks use the fallback.
        /// </summary>
        private Dictionary<Block, board_type> BlockConvertToBoardTypes = new Dictionary<Block, board_type>();
        /// <summary>
        /// Filled by add_tag_and_item; adding a second tab for the same type replaces the entry.
        /// </summary>
        private Dictionary<board_type, TabItem> boardTabItems = new Dictionary<board_type, TabItem>();
        private WidgetContainer main_tab = new WidgetContainer(false);
        private BlockThirdBar PanleBar = new BlockThirdBar();

        public china_hk_connect()
        {
            main_tab.InnerTab.HideHeader();
            add_tag_and_item("Product.HKStock", board_type.north_south, create_security_grid_by_collection_id(board_type.market_total, QuoteField.rise_percentage, sort_order.desc), 82.0);
            // The bar is built and its RadioChanged handler hooked before the initial selection of
            // "沪股通".
            InitPanleBar();
            PanleBar.SelecteTab("沪深港通", "沪股通");
            Grid element = new Grid();
            this.main_tab.SetBackgroundKey("Brush.Module");
            element.ColumnDefinitions.Add(new ColumnDefinition ());
            // Row 0 is fixed at 104 pixels for the title; the star row below takes the rest.
            element.RowDefinitions.Add(new RowDefinition { Height = new GridLength(104.0, GridUnitType.Pixel) });
            element.RowDefinitions.Add(new RowDefinition ());
            element.Children.Add(new china_hk_connect_title());
            DockPanel panel = new DockPanel();
            panel.AddChild(PanleBar, Dock.Top);
            panel.AddChild(main_tab, Dock.Top);
            Grid.SetRow(panel, 1);
            element.Children.Add(panel);
            base.Content = element;
        }

        /// <summary>
        /// The tab starts Hidden, so it keeps its layout space without being drawn. Its header text
        /// comes from the given resource key.
        /// </summary>
        private TabItem add_tag_and_item(string tag_name_key, board_type type, object tag_content, double width = 82.0)
        {
            TabItem item = new TabItem
            {
                Content = tag_content,
                Width = width,
                Visibility = Visibility.Hidden
            };
            item.set_header_text(tag_name_key);
            this.main_tab.AddTag(item);
            this.boardTabItems[type] = item;
            return item;
        }

        private void InitPanleBar()
        {
            DockPanel panel = this.PanleBar.CreateTabPanel("沪深港通");
            this.PanleBar.AddButtonMapping(panel, "Product.ShanghaiStockExchange", "沪股通", BlockBarCommand.BlockChanged, Blocks.sh_through, false);
            this.BlockConvertToBoardTypes[Blocks.sh_through] = board_type.north_south;
            this.PanleBar.AddButtonMapping(panel, "Product.ShenStockExchange", "深股通", BlockBarCommand.BlockChanged, Blocks.sz_hk, false);
            this.BlockConvertToBoardTypes[Blocks.sh_through] = board_type.north_south;
            this.PanleBar.AddButtonMapping(panel, "Product.HkExchangeShanghai", "港股通-沪市", BlockBarCommand.BlockChanged, Blocks.hk_through, false);
            this.BlockConvertToBoardTypes[Blocks.sh_through] = board_type.north_south;
            this.PanleBar.AddButtonMapping(panel, "Product.HkExchangeShen", "港股通-深市", BlockBarCommand.BlockChanged, Blocks.hk_sz, false);
            this.BlockConvertToBoardTypes[Blocks.sh_through] = board_type.north_south;
            this.PanleBar.RadioChanged += this.ThirdBarBarRadioChanged;
            this.PanleBar.tab.HideHeader();
        }

        /// <summary>
        /// Only BlockChanged commands act. A mapped board type must have a tab in boardTabItems, or
        /// the indexer throws.
        /// </summary>
        private void ThirdBarBarRadioChanged(object sender, BarEventArgs e)
        {
            if (e.type == BlockBarCommand.BlockChanged)
            {
                if (this.BlockConvertToBoardTypes.ContainsKey(e.block))
                {
                    board_type key = this.BlockConvertToBoardTypes[e.block];
                    TabItem item = this.boardTabItems[key];
                    item.IsSelected = true;
                    foreach (IBlockSettable current in Helpers.find_logic_children<IBlockSettable>(item))
                    {
                        current.block = e.block;
                    }
                }
                else
                {
                    TabItem item = this.boardTabItems[board_type.north_south];
                    item.IsSelected = true;
                    // Each IBlockSettable found under the selected tab receives the newly chosen
                    // block.
                    foreach (IBlockSettable current in Helpers.find_logic_children<IBlockSettable>(item))
                    {
                        current.block = e.block;
                    }
                }
            }
        }
    }
}
