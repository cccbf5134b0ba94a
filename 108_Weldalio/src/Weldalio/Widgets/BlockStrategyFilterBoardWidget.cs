/*
 * Widget that lays out a two-row Grid: a SearchControl in an auto-sized top row and the results
 * filling the remaining space. The grid and search box are built at construction. The
 * StrategyResultGrid is created and placed in row 1 only on the first StartDataFeed call, and
 * later calls reuse it. MarketChanged and StopDataFeed do nothing, and isLogicSealMember always
 * reads false and ignores writes.
 */
using System.Runtime.CompilerServices;
using Weldalio.Sdk;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Microsoft.Xaml.Behaviors;

namespace Weldalio.Widgets {
	class BlockStrategyFilterBoardWidget : Widget{
		public StrategyResultGrid result_grid;
		private Grid grid= new Grid();
		public SearchControl Search = new SearchControl();
		public BlockStrategyFilterBoardWidget(ViewableModule parent_module) : base(parent_module) {
			this.Child = CreateDefaultLayout();
		}

		public UserControl CreateDefaultLayout() {
			var userControl = new UserControl();
			userControl.SetDefaultFontConfig();

			grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100, GridUnitType.Star) });
			grid.Children.Add(Search);
			userControl.Content = grid;
			return userControl;
		}

		public override bool isLogicSealMember { get => false; set { } }

		public override void MarketChanged(string market) {
		}

		public override void StartDataFeed() {
			if(result_grid ==null) {
				result_grid = new StrategyResultGrid(ParentModule);
				grid.Children.Add(result_grid);
				Grid.SetRow(result_grid, 1);
			}
		}

		public override void StopDataFeed() {
		}
	}
}
