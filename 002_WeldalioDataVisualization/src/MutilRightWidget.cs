/*
 * Builds a right-hand side panel that stacks a header strip, a stock bid/ask board, two futures
 * bid/ask boards, and a trade history list, all in brief mode. Setting a security decides which
 * bid/ask board is visible and passes the security to that board. The trade history list is always
 * given the security. The constructor must build the layout first, because the security setter
 * uses widget fields that are only filled there. When the widget is resized, the number of rows on
 * the stock board changes to fit the new height.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows.Controls;

namespace Weldalio.DataVisualization
{
    public class MutilRightWidget : Widget, ISecuritySettable
    {
        Widget bidAskWidget;
        Widget TransactionWidget;
        private Widget _futuresBidAskBoardWidget;
        private Widget _futuresOneBidAskBoardWidget;

        /// <summary>
        /// Starts as the bad-security placeholder until a real security is assigned through the
        /// setter.
        /// </summary>
        private Security _security = Security.BadSecurity;
        /// <summary>
        /// Initialised inline, so the panel exists when the constructor calls CreateDefaultLayout
        /// to fill it.
        /// </summary>
        DockPanel rightpanel = new DockPanel();

        public MutilRightWidget()
        {
            Child = CreateDefaultLayout();
        }

        /// <summary>
        /// The explicit interface member only forwards to the public property, so both paths run
        /// the same visibility logic.
        /// </summary>
        Security ISecuritySettable.Security { get => security; set => security = value; }

        public Security security
        {
            get => _security;
            set
            {
                // WPF's Hidden keeps the panel's layout space, so markets outside this list leave
                // an empty area instead of collapsing it.
                if (value.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiRisk, Markets.ShanghaiFund, Markets.ShenzhenFund, Markets.ShanghaiBond, Markets.ShenzhenBond, Markets.ShanghaiCDR) || value.Market.IsChinaFutures() || value.Market.IsOption())
                    rightpanel.Visibility = System.Windows.Visibility.Visible;
                else
                    rightpanel.Visibility = System.Windows.Visibility.Hidden;
                // The value is stored before the branch, so the futures/option check below tests
                // the new security's market.
                _security = value;
                if (_security.Market.IsFutureOrSpot() || _security.Market.IsOption())
                {
                    // Each futures board shows or collapses itself when it gets the security:
                    // the one-level board where five-level quotes are hidden, the other elsewhere.
                    bidAskWidget.Visibility = System.Windows.Visibility.Hidden;
                    (_futuresBidAskBoardWidget as ISecuritySettable).Security = value;
                    (_futuresOneBidAskBoardWidget as ISecuritySettable).Security = value;
                }
                else
                {
                    // In this branch the futures boards never receive the security, so they are
                    // hidden here directly.
                    _futuresOneBidAskBoardWidget.Visibility = System.Windows.Visibility.Hidden;
                    _futuresBidAskBoardWidget.Visibility = System.Windows.Visibility.Hidden;
                    (bidAskWidget as ISecuritySettable).Security = value;
                    bidAskWidget.Visibility = System.Windows.Visibility.Visible;
                }
                (TransactionWidget as ISecuritySettable).Security = value;
            }
        }

        /// <summary>
        /// Always reports false, and the setter ignores any assigned value.
        /// </summary>
        public override bool isLogicSealMember
        {
            get => false;
            set
            {
                ;
            }
        }

        /// <summary>
        /// The children are added in top-to-bottom order. Since a DockPanel fills remaining space
        /// with its last child by default, the trade history list, added last, takes whatever
        /// height is left.
        /// </summary>
        public UserControl CreateDefaultLayout()
        {
            UserControl control = new UserControl();
            control.SetDefaultFontConfig();
            DockPanel headerStrip = new DockPanel()
            {
                Height = 20
            };
            headerStrip.SetBackgroundKey(BrushKeys.F1);
            DockPanel.SetDock(headerStrip, Dock.Top);
            rightpanel.Children.Add(headerStrip);
            bidAskWidget = ModuleHost.CreateWidget(WidgetKeys.BidAskBoard, null);
            (bidAskWidget as ISetFields).SetFields("brief");
            DockPanel.SetDock(bidAskWidget, Dock.Top);
            rightpanel.Children.Add(bidAskWidget);
            _futuresOneBidAskBoardWidget = ModuleHost.CreateWidget(WidgetKeys.FuturesOneBidAsk, null);
            // Both futures boards start hidden and only come into play when a futures, spot or
            // option security is set.
            _futuresOneBidAskBoardWidget.Visibility = System.Windows.Visibility.Hidden;
            (_futuresOneBidAskBoardWidget as IProgressBarEnable).Enabled = false;
            (_futuresOneBidAskBoardWidget as IBidAskStyleSettable).IsClassicStyle = true;
            (_futuresOneBidAskBoardWidget as ISetFields).SetFields("brief");
            DockPanel.SetDock(_futuresOneBidAskBoardWidget, Dock.Top);
            rightpanel.Children.Add(_futuresOneBidAskBoardWidget);
            _futuresBidAskBoardWidget = ModuleHost.CreateWidget(WidgetKeys.FuturesBidAskBoard, null);
            _futuresBidAskBoardWidget.Visibility = System.Windows.Visibility.Hidden;
            (_futuresBidAskBoardWidget as ISetFields).SetFields("brief");
            DockPanel.SetDock(_futuresBidAskBoardWidget, Dock.Top);
            rightpanel.Children.Add(_futuresBidAskBoardWidget);
            // This width matches the trade history list set below.
            _futuresBidAskBoardWidget.Width = 196;
            TransactionWidget = ModuleHost.CreateWidget(WidgetKeys.TradingHistory, null);
            DockPanel.SetDock(TransactionWidget, Dock.Top);
            rightpanel.Children.Add(TransactionWidget);
            // Only the left and top edges get a border.
            TransactionWidget.BorderThickness = new System.Windows.Thickness(1, 1, 0, 0);
            (TransactionWidget as IWidgetModeSetable).mode = WidgetMode.Brief;
            TransactionWidget.Width = 196;

            // 63 is taken off the new height, and the stock board's row count steps down every 38
            // units: a height of 300 leaves 237 (5 rows), and 200 leaves 137 (3 rows). Only the
            // stock board is resized; the futures boards keep their own row counts.
            SizeChanged += (sender, e) =>
            {
                double height = e.NewSize.Height - 25 - 38;
                if (height >= 193)
                {
                    (bidAskWidget as IItemsCountSettable).ItemsCount = 5;
                }
                else if (height < 193 && height >= 155)
                {
                    (bidAskWidget as IItemsCountSettable).ItemsCount = 4;
                }
                else if (height < 155 && height >= 117)
                {
                    (bidAskWidget as IItemsCountSettable).ItemsCount = 3;
                }
                else if (height < 117 && height >= 79)
                {
                    (bidAskWidget as IItemsCountSettable).ItemsCount = 2;
                }
                else if (height < 79)
                {
                    (bidAskWidget as IItemsCountSettable).ItemsCount = 1;
                }
            };
            control.Content = rightpanel;
            return control;
        }
        /// <summary>
        /// Market changes and data-feed start or stop calls do nothing here. The child widgets are
        /// not started or stopped by this container.
        /// </summary>
        public override void MarketChanged(string market)
        {
        }
        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {

        }

    }
}
