/*
 * Builds a two-pane page with a 250-unit helper bar on the left and a tabbed container of three
 * stock-pool widgets on the right. The module host creates the bar and the widgets, and the bar is
 * given this page's pool type. While the page is loaded, it listens to the static
 * StrategyHelp.NegativePoolVsFilterBoard event. When a widget whose Tag equals this page's pool
 * type raises that event, the right container switches to the tab at the given index.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using Weldalio.Sdk;
using Weldalio.Core;

namespace Product.B2B
{
    public class IntelligentGroupingPage:UserControl
    {
        private WidgetContainer RightContainer = new WidgetContainer()
        {
            HeaderDefualtVisibility = Visibility.Visible
        };

        private Widget bar;

        private PoolType poolType;

        public IntelligentGroupingPage(PoolType poolType)
        {
            var LeftRoot= MakeRootLayouter();
            // The root splits into an auto-sized left cell for the bar and a star-sized right cell
            // that takes the remaining width.
            LeftRoot.DivideToChilds(Dock.Left, GridLength.Auto, new GridLength(100, GridUnitType.Star));
            var LeftRooter = LeftRoot.ChildCell_0;

            var RightRooter = LeftRoot.ChildCell_1;

            // The bar must implement ISetPoolType, or the cast on the next line throws
            // InvalidCastException.
            bar = (Widget)ModuleHost.CreateWidget(WidgetKeys.BlockStrategyHelperBar);
            ((ISetPoolType)bar).CurrentPoolType = poolType;
            bar.Width = 250;
            bar.BorderThickness = new Thickness(0, 0, 1, 1);
            bar.SetBorderBrushKey(BrushKeys.ContainerBorder);
            LeftRooter.SetContent(bar);

            Widget NegativeStockPool = (Widget)ModuleHost.CreateWidget(WidgetKeys.NegativeStockPool);
            Widget MultitrayStockPool = (Widget)ModuleHost.CreateWidget(WidgetKeys.MultitrayStockPool);
            Widget AchievementExpectedIncreaselPool = (Widget)ModuleHost.CreateWidget(WidgetKeys.AchievementExpectedIncreaselPool);

            // The handler's index is checked against RightContainer.Items and selects among these
            // widgets in the order they are added here.
            RightContainer.AddWidgetTextHeader(NegativeStockPool, "Common.Func.NegativeStockPool", "利空股票池");
            RightContainer.AddWidgetTextHeader(MultitrayStockPool, "Common.Func.MultitrayStockPool", "复牌股票池");
            RightContainer.AddWidgetTextHeader(AchievementExpectedIncreaselPool, "Common.Func.AchievementExpectedIncreaselPool", "业绩预增股票池");

            RightContainer.InnerTab.BorderThickness = ThickNessHelper.zero;



            this.poolType = poolType;
            this.Loaded += IntelligentGroupingPage_Loaded;
            this.Unloaded += IntelligentGroupingPage_Unloaded;

            RightRooter.SetContent(RightContainer);
            RightContainer.Loaded += RightContainer_Loaded;
            this.Content = LeftRoot;

        }

        private void RightContainer_Loaded(object sender, RoutedEventArgs e)
        {
            RightContainer.HideHeader(false);
        }

        private void IntelligentGroupingPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps a single subscription even if Loaded fires more than
            // once.
            StrategyHelp.NegativePoolVsFilterBoard -= StrategyHelp_NegativePoolVsFilterBoard;
            StrategyHelp.NegativePoolVsFilterBoard += StrategyHelp_NegativePoolVsFilterBoard;
        }

        private void IntelligentGroupingPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaching on unload stops the static event from calling this page while it is off
            // screen and drops the event's reference to it.
            StrategyHelp.NegativePoolVsFilterBoard -= StrategyHelp_NegativePoolVsFilterBoard;
        }

        // Every loaded page attaches its own handler, so each one checks the sender's Tag
        // and only the page with the same pool type switches tabs.
        private void StrategyHelp_NegativePoolVsFilterBoard(Object sender, int index)
        {
            if ((PoolType)(sender as Widget).Tag == poolType)
            {
                // Negative or too-large indexes are ignored rather than passed to SelectedIndex.
                if (index < 0 || index >= RightContainer.Items.Count)
                {
                    return;
                }

                RightContainer.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Returns a new layouter on every call; the constructor uses it once for the page root.
        /// </summary>
        public RecursiveLayouter MakeRootLayouter()
        {
            return new RecursiveLayouter();
        }
    }
}
