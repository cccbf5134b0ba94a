/*
 * Widget with a two-row grid: an auto-height SearchControl on top and, once the data feed starts,
 * a StrategyResultGrid that fills the rest.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace Module.TorteLio
{
    class BlockStrategyFilterBoardWidget : Weldalio.Sdk.ModuleModel.Widget
    {

        public StrategyResultGrid result_grid;

        Grid grid = new Grid();
        public SearchControl Search = new SearchControl();

        public BlockStrategyFilterBoardWidget(ViewableModule parent_module) : base(parent_module)
        {
        }

        public override WidgetLayout CreateDefaultLayout()
        {
            WidgetLayout layout = new WidgetLayout();

            // Row 0 sizes to the search control; the star row gets all remaining height.
            grid.RowDefinitions.Add(new RowDefinition()
            {
                Height = GridLength.Auto
            });

            grid.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(100, GridUnitType.Star)
            });

            grid.Children.Add(Search);
            layout.Content = grid;

            return layout;
        }

       
        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
            // The result grid is created lazily on the first StartDataFeed and reused afterwards,
            // so repeated starts add no second grid; StopDataFeed leaves it in place.
            if (result_grid == null)
            {
                result_grid = new StrategyResultGrid(ParentModule);
                grid.Children.Add(result_grid);
                Grid.SetRow(result_grid, 1);
            }

        }

        public override void StopDataFeed()
        {
      
        }
    }
}
