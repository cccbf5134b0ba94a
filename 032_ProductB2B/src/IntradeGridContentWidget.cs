/*
 * Builds a tabbed panel whose title bar has one tag per intraday grid key and shows the grid for
 * the checked tag beneath it. A radio change looks up the checked key and creates that grid on
 * first use through CreateIntradeGrid. It then caches the grid in GridDic, swaps it into
 * ContentBorder, and shows the detail button only when the grid has a TradeMenuId. Clicking that
 * button sends the same id as a jump-to-trade-menu command. The widget's own feed methods are
 * empty because each grid drives its own data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Product.B2B;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;

namespace Product.B2B
{
    #region IntradeGridContentWidget(委托相关)

    internal class IntradeGridContentWidget : Widget, ISecuritySettable
    {
        private Weldalio.Sdk.Controls.BlockThirdBar TitleBar = new Weldalio.Sdk.Controls.BlockThirdBar();
        private DockPanel TitleDockPanel;
        private WeldalioSecondaryBorderButton InfoBtn;
        private Border ContentBorder = new Border();

        /// <summary>
        /// Grids are created on first selection and kept, so switching back reuses the same
        /// instance; entries are never removed.
        /// </summary>
        private Dictionary<string, IntradeBaseGrid> GridDic = new Dictionary<string, IntradeBaseGrid>();

        /// <summary>
        /// Throws on a null or empty key list. An absent or unknown target falls back to the first
        /// key; for example, a null target with the list Deal, Position selects Deal.
        /// </summary>
        public IntradeGridContentWidget(ICollection<string> intrade_items, string target_item = null) : base(null)
        {
            if (intrade_items == null || intrade_items.Count == 0)
            {
                throw new System.Exception("IntradeGridContentWidget Creat Error");
            }

            WidgetContainer main_tab = new WidgetContainer
            {
                HeaderDefualtVisibility = Visibility.Collapsed,
            };
            // Attaches the radio handler and sets TargetTabItem, which that handler requires,
            // before any target tag is set.
            InitLayout(main_tab, intrade_items);

            if (string.IsNullOrEmpty(target_item) || !intrade_items.Contains(target_item))
            {
                target_item = intrade_items.FirstOrDefault();
            }
            if (!string.IsNullOrEmpty(target_item))
            {
                TitleBar.SetTargetWeldalioThirdTag(target_item);
            }
            Child = main_tab;
        }

        public Security Security { get; set; }

        private void InitLayout(WidgetContainer main_tab, ICollection<string> intrade_items)
        {
            // Must run first because it creates TitleDockPanel, which is placed in the header
            // below.
            InitRightSettingBox();

            // A single tab item, titled by the first key, hosts the header and content for every
            // key.
            TabItem work_tab = main_tab.add_tag_and_item(intrade_items.First(), null);

            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // AddElement takes column then row: the bar fills the star column, and the button
            // panel takes its auto width on the right.
            grid.AddElement(TitleBar, 0, 0);
            grid.AddElement(TitleDockPanel, 1, 0);

            TitleBar.RadioChanged += ThirdBarBarRadioChanged;
            foreach (var intrade_item in intrade_items)
            {
                TitleBar.AddButtonMapping(intrade_item, BlockBarCommand.BOARD, Blocks.bad);
            }

            Grid grid_content = new Grid();
            grid_content.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            grid_content.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            grid_content.AddElement(grid, 0, 0);
            // The header sits in the auto row, and the selected grid fills the star row below it.
            grid_content.AddElement(ContentBorder, 0, 1);

            work_tab.Content = grid_content;
            TitleBar.TargetTabItem = work_tab;
        }

        /// <summary>
        /// Returns the key of the last checked tag in the bar, or null when none is checked.
        /// </summary>
        private string GetCheckedTabKey
        {
            get
            {
                string tabkey = null;
                foreach (var control in TitleBar.MainPanle.Children)
                {
                    if (control is WeldalioTag bar)
                    {
                        if (bar.IsChecked == true)
                        {
                            tabkey = bar.ContentKey;
                        }
                    }
                }
                return tabkey;
            }
        }

        private void ThirdBarBarRadioChanged(object sender, BarEventArgs e)
        {
            if (((BlockThirdBar)sender).TargetTabItem == null)
            {
                return;
            }

            var tab_key = GetCheckedTabKey;
            if (string.IsNullOrEmpty(tab_key))
            {
                return;
            }

            GridDic.TryGetValue(tab_key, out var grid);
            if (grid == null)
            {
                grid = CreateIntradeGrid(tab_key);
                GridDic[tab_key] = grid;
            }
            // Replacing the child takes the previous grid out of the visual tree, so its
            // visibility handling stops its push jobs and unhooks its events while the new grid
            // starts.
            ContentBorder.Child = grid;

            if (!string.IsNullOrEmpty(grid.TradeMenuId))
            {
                InfoBtn.Visibility = Visibility.Visible;
            }
            else
            {
                InfoBtn.Visibility = Visibility.Collapsed;
            }
        }

        private void InitRightSettingBox()
        {
            TitleDockPanel = new DockPanel();
            TitleDockPanel.SetBackgroundKey(BrushKeys.F3);
            InfoBtn = new WeldalioSecondaryBorderButton
            {
                ContentKey = "Product.VeldaFen.ShowDetail",
                Margin = new Thickness(4, 0, 4, 0),
            };
            TitleDockPanel.AddChild(InfoBtn, Dock.Right);

            InfoBtn.Click += InfoBtnClick;
        }

        private void InfoBtnClick(object sender, RoutedEventArgs e)
        {
            var tab_key = GetCheckedTabKey;
            if (string.IsNullOrEmpty(tab_key))
            {
                return;
            }

            GridDic.TryGetValue(tab_key, out var grid);
            if (grid != null)
            {
                // The id is sent only when it is non-empty and the command instance is a
                // TradeCommandsB2B; otherwise the click does nothing.
                var id = grid.TradeMenuId;
                if (!string.IsNullOrEmpty(id))
                {
                    (trade_commands.instance as TradeCommandsB2B)?.SendJumpMenuToTrade(id);
                }
            }
        }

        /// <summary>
        /// The grid's name comes from the resource value for the key; a key with no case, such as
        /// IntradeGridKey.Order, throws.
        /// </summary>
        private IntradeBaseGrid CreateIntradeGrid(string tabkey)
        {
            string grid_name = Helpers.GetSpecialResourceValue(tabkey);
            IntradeBaseGrid grid = null;
            switch (tabkey)
            {
                case IntradeGridKey.Position:
                    grid = new IntradePositionGrid(grid_name);
                    break;
                case IntradeGridKey.Favorite:
                    grid = new IntradeFavoriteGrid(grid_name);
                    break;
                case IntradeGridKey.CanRepeal:
                    grid = new IntradeCanRepealGrid(grid_name);
                    break;
                case IntradeGridKey.Deal:
                    grid = new IntradeDealGrid(grid_name);
                    break;
            }
            if (grid == null)
            {
                throw new System.Exception("CreateIntradeGrid Doesn't Contains TabKey " + tabkey);
            }
            return grid;
        }

        /// <summary>
        /// Always reports true and ignores assignments.
        /// </summary>
        public override bool isLogicSealMember
        {
            get
            {
                return true;
            }
            set
            {

            }
        }

        public override void MarketChanged(string market)
        {

        }

        /// <summary>
        /// Left empty: each grid starts and stops its own feed from its visibility.
        /// </summary>
        public override void StartDataFeed()
        {

        }

        public override void StopDataFeed()
        {

        }
    }

    public sealed class IntradeGridKey
    {
        public const string Position = "Product.IntradePosition";
        public const string Favorite = "Product.Favorite";
        public const string CanRepeal = "Product.IntradeCanRepeal";
        public const string Deal = "Product.IntradeDeal";
        public const string Order = "Product.IntradeOrder";

    }
    #endregion IntradeGridContentWidget(委托相关)
}
