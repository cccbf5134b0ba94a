using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The level-2 buy and sell queue (WidgetKeys.Rank, the "Product.Queue" tab of 076's
    /// Level2ChinaMarketStockSubPage and NewLevel2ChinaMarketStockSubPage): the sell side's
    /// queue board beside the buy side's, laid out as 076's bond and REIT pages lay out the same
    /// tab. Each board is the BidAskRankBoard widget, which asks and shows its side's queue; the
    /// security handed to this widget goes to both.
    /// </summary>
    public class RankWidiget : Widget, ISecuritySettable
    {
        private readonly Widget _sell_board;
        private readonly Widget _buy_board;
        private Security _security;

        public RankWidiget(ViewableModule parent_module) : base(parent_module)
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
            _sell_board = AddBoard(grid, 0, "sell");
            _sell_board.BorderThickness = new Thickness(0, 0, 1, 0);
            _sell_board.SetBorderBrushKey(BrushKeys.L2);
            _buy_board = AddBoard(grid, 1, null);
            Child = grid;
        }

        public Security Security
        {
            get => _security;
            set
            {
                _security = value;
                ((ISecuritySettable)_sell_board).Security = value;
                ((ISecuritySettable)_buy_board).Security = value;
            }
        }

        /// <summary>
        /// Makes a queue board in the given column; fields "sell" turns it to the sell side, none
        /// leaves it on the buy side.
        /// </summary>
        private static Widget AddBoard(Grid grid, int column, string fields)
        {
            var board = ModuleHost.CreateWidget(WidgetKeys.BidAskRankBoard);
            board.CastGroup = WidgetGroups.InLayout;
            if (fields != null)
                ((ISetFields)board).SetFields(fields);
            Grid.SetColumn(board, column);
            grid.Children.Add(board);
            return board;
        }
    }
}
