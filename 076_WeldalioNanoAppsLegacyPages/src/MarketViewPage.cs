/*
 * Builds a three-by-three market dashboard. The top row holds three charts, each with a strip of
 * tags that switch which security its chart shows. The two lower rows hold six security-list
 * widgets, each bound to a block of securities. The constructor runs InitGrid once, which sizes
 * the grid, draws the separator borders and then fills the cells through AddElement calls that
 * give a column, a row and spans. Each tag keeps a SecurityChangeInfo in its Tag, and the Checked
 * handler runs it to re-point the chart. Subclasses can replace the lower cells by overriding
 * CreateSecurityChangeTables or CreateSecurityChangeTable.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;

using Weldalio.UI.Controls;

using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.NanoApps.LegacyPages
{
    public class MarketViewPage : UserControl
    {
        /// <summary>
        /// Display labels for the chart tags, looked up by Security. The keys are separate
        /// instances from those built in InitGrid, so a lookup depends on Security comparing by
        /// value. A security with no entry here makes the dictionary indexer in
        /// CreateSecurityChangeChart throw.
        /// </summary>
        private Dictionary<Security, string> TempNameMap { get; } = new Dictionary<Security, string>
        {
            { new Security("USHI1A0001"), "上证"},
            { new Security("USZI399006"), "创业板"},
            { new Security("UIFFIFLX1"), "股指期货"},
            { new Security("USZI399001"), "深证"},
            { new Security("USZI399005"), "中小板"},
            { new Security("UHKIHSI"), "恒生"},
            { new Security("UFIIFTSE"), "富时100"},
        };

        protected Grid main_grid = new Grid();

        public MarketViewPage()
        {
            InitGrid();
            this.Content = this.main_grid;
        }

        private void GridLoaded(object obj, System.EventArgs e)
        {
            var borders = Weldalio.Sdk.Helpers.find_logic_children<Border>(this.main_grid);
            foreach (var b in borders)
            {
                b.SetResourceReference(Border.BorderBrushProperty, "Brush.L2");
            }
            InitGrid();
        }

        /// <summary>
        /// Draws one grid line as a Border whose thickness is non-zero on only one side. The
        /// alignment pins it to that edge of the cell, and the spans let one border run along a
        /// whole row or column. The brush is a resource reference, so it follows resource changes.
        /// </summary>
        private void AddSeparator(Thickness SeparatorThickness, VerticalAlignment v_type, HorizontalAlignment h_type, int column, int row, int column_span = 1, int row_span = 1)
        {
            var separator = new Border
            {
                BorderThickness = SeparatorThickness,
                VerticalAlignment = v_type,
                HorizontalAlignment = h_type,
            };

            separator.SetResourceReference(Border.BorderBrushProperty, "Brush.L2");

            this.main_grid.AddElement(separator, column, row, column_span, row_span);
        }

        private void InitGrid()
        {
            // Three columns by three rows; every AddElement call below uses indices 0 to 2.
            Weldalio.Sdk.Controls.controls_helper.set_grid_column_row(this.main_grid, 3, 3);

            //Draw the seperator
            AddSeparator(new Thickness(0, 1, 0, 0), VerticalAlignment.Top, HorizontalAlignment.Stretch, 0, 0, 3, 1);
            // With the call above, the top edges of rows 0 and 1 span all three columns. The two
            // calls below draw vertical lines at the left edges of columns 1 and 2 across all
            // three rows.
            AddSeparator(new Thickness(0, 1, 0, 0), VerticalAlignment.Top, HorizontalAlignment.Stretch, 0, 1, 3, 1);
            AddSeparator(new Thickness(1, 0, 0, 0), VerticalAlignment.Stretch, HorizontalAlignment.Left, 1, 0, 1, 3);
            AddSeparator(new Thickness(1, 0, 0, 0), VerticalAlignment.Stretch, HorizontalAlignment.Left, 2, 0, 1, 3);

            //Draw the first row
            CreateSecurityChangeChart(new List<Security> { new Security("USHI1A0001"), new Security("USZI399001") }, 0, 0);
            CreateSecurityChangeChart(new List<Security> { new Security("USZI399006"), new Security("USZI399005") }, 1, 0);
            // In each list the first security is what the chart shows at start, and every security
            // becomes a tag, so each needs an entry in TempNameMap.
            CreateSecurityChangeChart(new List<Security> { new Security("UIFFIFLX1"), new Security("UHKIHSI"), new Security("UFIIFTSE") }, 2, 0);

            //Draw tables
            CreateSecurityChangeTables();
        }

        protected virtual void CreateSecurityChangeTables()
        {
            // Lists fill the six cells of rows 1 and 2. The GridBoardTypes value sets the widget's
            // board type, and two cells may share one type.
            CreateSecurityChangeTable(Blocks.my_favourite, GridBoardTypes.MyFavourite, 0, 1); //自选股

            CreateSecurityChangeTable(new Block(61159, "亚太指数"), GridBoardTypes.FavouriteForeign, 1, 1); //亚太指数
            CreateSecurityChangeTable(new Block(55495, "重要汇率"),GridBoardTypes.FavouriteCommodity, 2, 1); //重要汇率

            CreateSecurityChangeTable(new Block(52831, "行业指数"), GridBoardTypes.SectorsBlock, 0, 2); //行业指数
            CreateSecurityChangeTable(new Block(52830, "概念指数"), GridBoardTypes.SectorsBlock, 1, 2); //概念指数
            CreateSecurityChangeTable(new Block(55494, "重要商品"), GridBoardTypes.FavouriteForeign, 2, 2); //重要商品
        }

        protected virtual void CreateSecurityChangeTable(Block block, GridBoardTypes type, int column, int row)
        {
            var title = new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                Text = block.name,
                Height = 26,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(1, 0, 0, 0),
                Padding = new Thickness(0, 6, 0, 0)
            };

            // The widget is created by key and then cast with `as`, which gives null when an
            // interface is missing. The calls below assume the SecurityGrid widget implements both
            // IBoardTypeSettable and IBlockSettable.
            var security_grid = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            (security_grid as IBoardTypeSettable).SetBoardType(GridIdentity.CreateGridIdentity(type, string.Empty));
            security_grid.CastGroup = WidgetGroups.NoGroup;
            (security_grid as IBlockSettable).block = block;

            // The 26-unit top margin matches the title's height, so the title and the list share
            // one cell without overlapping.
            security_grid.Margin = new Thickness(1, 26, 0, 1);

            this.main_grid.AddElement(title, column, row, 1, 1);
            this.main_grid.AddElement(security_grid, column, row, 1, 1);
        }

        private void CreateSecurityChangeChart(System.Collections.Generic.List<Security> securitites, int column, int row)
        {
            // The 26-high dock is the tag strip at the top of the cell. LastChildFill is off, so
            // the last tag keeps its own width instead of stretching.
            var dock = new DockPanel { Height = 26, HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(1, 0, 0, 0), LastChildFill = false };
            var chart = Helpers.MakeChartNumber01(ChartGroupBarTypes.RureFallholidChartRadios);
            chart.Margin = new Thickness(1, 26, 0, 1);

            this.main_grid.AddElement(dock, column, row, 1, 1);
            this.main_grid.AddElement(chart, column, row, 1, 1);

            // The first security is the chart's initial content and, through IsChecked below, the
            // tag shown as selected.
            var security = securitites.First();
            (chart as ISecuritySettable).Security = security;

            foreach(var item in securitites)
            {
                var radio = new WeldalioTag
                {
                    Margin = new Thickness(5, 3, 5, 3),
                    Padding = new Thickness(7, 0, 7, 0),
                    Content = TempNameMap[item],
                    Tag = new SecurityChangeInfo
                    {
                        Taget = chart,
                        security = item,
                    },
                    IsChecked = item.Equals(security),
                    Name = "WatchRadio",
                };

                // The handler is attached after the initializer has set IsChecked, so the initial
                // check does not run it. Checking another tag later re-points the shared chart.
                radio.Checked += HandleSecurityChange;

                dock.AddChild(radio, Dock.Left);
            }
        }

        /// <summary>
        /// Ties one tag to the chart it drives and the security it selects; all tags in one strip
        /// share the same Taget.
        /// </summary>
        private class SecurityChangeInfo
        {
            public Widget Taget;
            public Security security;
            public void Change()
            {
                (Taget as ISecuritySettable).Security = security;
            }
        }

        /// <summary>
        /// obj is expected to be a WeldalioTag. If its Tag is not a SecurityChangeInfo, the call
        /// does nothing.
        /// </summary>
        private void HandleSecurityChange(object obj,System.EventArgs e)
        {
            (((obj as WeldalioTag).Tag) as SecurityChangeInfo)?.Change();
        }
    }
}
