/*
 * Builds a two-column page: a fixed 331-pixel left dock panel stacks a strength widget above a
 * watch-assist plugin widget, and a right grid puts a ladder widget in an auto-height top row
 * above a change-list widget that takes the remaining height. While the page is visible, it
 * listens on the shared event aggregator for date and market messages and forwards each one to the
 * three data widgets. Hiding the page removes those handlers, so the subscriptions follow
 * visibility. Each time the page becomes visible, it also sends a show message with fixed
 * arguments.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.UI.Controls;
using Weldalio.Widgets;
using Weldalio.Plugins;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Plugin.Interface;

namespace Weldalio.NanoApps.LegacyPages
{

    public class FocusLimitUpPage : Grid
    {
        private Widget strengthWidget;
        private Widget watchAssistWidget;
        private Widget changeGridWidget;
        private Widget evenBoardGridWidget;
        DockPanel LeftPanel = new DockPanel();
        Grid RightGrid = new Grid();

        public FocusLimitUpPage()
        {
            // The right column is the only star-sized column, so it takes all width left after the
            // fixed left column, whatever the star value.
            this.AddColumns(new GridLength(331, GridUnitType.Pixel), new GridLength(100, GridUnitType.Star));
            SetColumn(LeftPanel, 0);
            SetColumn(RightGrid, 1);

            this.strengthWidget = ModuleHost.CreateWidget(WidgetKeys.LimitUpStrength);
            this.watchAssistWidget = PluginInfoFactory.CreatePlugin("WatchAssistMT").AsWidget();
            this.changeGridWidget = ModuleHost.CreateWidget(WidgetKeys.ChangeList);
            this.evenBoardGridWidget = ModuleHost.CreateWidget(WidgetKeys.EvenPlateLadder);

            this.watchAssistWidget.CastGroup = WidgetGroups.InLayout;

            WeldalioIcon warnIcon = new WeldalioIcon("DrawingGroup.About") { Margin = new Thickness(0, 4, 0, 0) };
            
            Label labelIcon = new Label()
            {
                 Content = warnIcon
            };
            warnIcon.set_text_tooltip("LimitUpAnalyse.OnlyDisplayLastTradeDayData");

            var plugin = this.watchAssistWidget as ICustomBusiness;
            // The icon is attached only when the plugin exposes a title bar; otherwise it is built
            // but never shown.
            if (plugin.MTPluginTitleBar != null)
            {
                plugin.MTPluginTitleBar.TitleLabel.Visibility = Visibility.Visible;
                plugin.MTPluginTitleBar.AddHeadElements(new FrameworkElement[] { labelIcon });
            }

            DockPanel.SetDock(this.strengthWidget, Dock.Top);
            DockPanel.SetDock(this.watchAssistWidget, Dock.Top);

            this.RightGrid.AddRows(new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Star));

            // Row 0 is auto-sized, so the ladder takes only its content height and the change list
            // in row 1 fills the rest. The order the children are added does not affect where they
            // are placed.
            SetRow(this.changeGridWidget, 1);
            SetRow(this.evenBoardGridWidget, 0);

            this.LeftPanel.Children.Add(this.strengthWidget);
            this.LeftPanel.Children.Add(this.watchAssistWidget);

            this.RightGrid.Children.Add(this.changeGridWidget);
            this.RightGrid.Children.Add(this.evenBoardGridWidget);

            // With LastChildFill, the watch-assist widget, added last, stretches over all height
            // left below the strength widget.
            LeftPanel.LastChildFill = true;

            // Visibility changes alternate between true and false, so each subscribe on show is
            // matched by an unsubscribe on the next hide, and handlers do not pile up.
            this.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    WeldalioBratenor.Current.SendShow(25304, "自选", "涨停分析", "涨停聚焦");
                    DateChangedEventSubscriber();
                    MarketChangedEventSubscriber();
                }
                else
                {
                    DateChangedEventUnSubscriber();
                    MarketChangedEventUnSubscriber();
                }
            };

            this.Children.Add(this.LeftPanel);
            this.Children.Add(this.RightGrid);
        }

        private void DateChangedEventSubscriber()
        {
            AggregatorInstance.EventAggregator.Subscribe<DateTime?>(DateSubscribe);
        }

        private void DateChangedEventUnSubscriber()
        {
            AggregatorInstance.EventAggregator.Unsubscribe<DateTime?>(DateSubscribe);
        }

        private void MarketChangedEventSubscriber()
        {
            AggregatorInstance.EventAggregator.Subscribe<List<SelectedMarketType>>(MarketChangedSubscribe);
        }

        private void MarketChangedEventUnSubscriber()
        {
            AggregatorInstance.EventAggregator.Unsubscribe<List<SelectedMarketType>>(MarketChangedSubscribe);
        }

        /// <summary>
        /// The message payload is not read. The current market selection is fetched again and
        /// pushed to the change list, strength and ladder widgets in that order, each awaited
        /// before the next.
        /// </summary>
        private async void MarketChangedSubscribe(List<SelectedMarketType> selectedMarketTypes)
        {
            var requestMarket = MarketSelection.GetLimtUpFocusStrMarket();
            await (this.changeGridWidget as DateAndMarketControlWidget)?.SetMarket(requestMarket);
            await (this.strengthWidget as DateAndMarketControlWidget)?.SetMarket(requestMarket);
            await (this.evenBoardGridWidget as DateAndMarketControlWidget)?.SetMarket(requestMarket);
        }

        /// <summary>
        /// The same date goes to the change list, strength and ladder widgets in turn, and each
        /// update completes before the next one starts.
        /// </summary>
        private async void DateSubscribe(DateTime? date)
        {
            await (this.changeGridWidget as DateAndMarketControlWidget)?.SetDate((DateTime)date);
            await (this.strengthWidget as DateAndMarketControlWidget)?.SetDate((DateTime)date);
            await (this.evenBoardGridWidget as DateAndMarketControlWidget)?.SetDate((DateTime)date);
        }
    }
}
