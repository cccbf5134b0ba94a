/*
 * Shows one trade-history widget chosen by the market of the current security. Futures, spot,
 * option and DIY-arbitrage markets get the futures trade history, and every other market gets the
 * general one. Each child is created through ModuleHost the first time it is needed, kept for
 * later, and added once to a grid that starts empty. Changing the security only flips visibility,
 * so that exactly one child shows. A null security collapses both children.
 */
using static Weldalio.DataModel.Business.MarketTypeExtension;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    public class DiyTradeHistoryWidget : Widget, ISecuritySettable
    {
        private Widget widgetFutureTradeHistory;
        private Widget widgetTradeHistory;
        private Grid gridMain;

        private Security _security;
        // The framework casts securities through ISecuritySettable.Security.
        Security ISecuritySettable.Security { get => security; set => security = value; }

        public Security security
        {
            get { return _security; }
            set
            {
                // An equal value returns early, so a repeated assignment does not push the
                // security to the child again.
                if (_security == value) return;

                _security = value;

                // A null security hides the children that were already created; they stay in the
                // grid and are reused later.
                if (_security == null)
                {
                    if (this.widgetFutureTradeHistory != null)
                        this.widgetFutureTradeHistory.Visibility = Visibility.Collapsed;
                    if (this.widgetTradeHistory != null)
                        this.widgetTradeHistory.Visibility = Visibility.Collapsed;
                    return;
                }

                // This reads Market on the new value, which is non-null here.
                if (this._security.Market.IsFutureOrSpot() || this._security.Market.IsOption() || this._security.Market.IsDiyArbitrageMarket())
                {
                    // The child is created lazily and reused for later futures-type securities;
                    // IsDiyWidget is set again on each assignment.
                    if (this.widgetFutureTradeHistory == null)
                        this.widgetFutureTradeHistory = ModuleHost.CreateWidget(WidgetKeys.FuturesTradeHistory, null);

                    (this.widgetFutureTradeHistory as ISecuritySettable).Security = value;
                    (this.widgetFutureTradeHistory as IDiyWidget).IsDiyWidget = true;

                    // Example: switching from a future to a stock creates widgetTradeHistory, adds
                    // it to the grid and shows it, and collapses widgetFutureTradeHistory, which
                    // stays in the grid.
                    this.SetTheWidgetVisibility(this.widgetFutureTradeHistory);
                }
                else
                {
                    if (this.widgetTradeHistory == null)
                        this.widgetTradeHistory = ModuleHost.CreateWidget(WidgetKeys.TradingHistory, null);

                    (this.widgetTradeHistory as ISecuritySettable).Security = value;
                    (this.widgetTradeHistory as IDiyWidget).IsDiyWidget = true;

                    this.SetTheWidgetVisibility(this.widgetTradeHistory);
                }
            }
        }

        public DiyTradeHistoryWidget()
        {
            this.Child = this.CreateDefaultLayout();
        }

        private UIElement CreateDefaultLayout()
        {
            // A plain Grid with no rows or columns puts every child in the same cell, so
            // visibility alone decides which one is seen.
            gridMain = new Grid();
            return gridMain;
        }

        private void SetTheWidgetVisibility(Widget showWidget)
        {
            showWidget.Visibility = Visibility.Visible;
            // The Contains check keeps a reused child from being added a second time, which WPF
            // rejects for an element that already has a parent.
            if(!gridMain.Children.Contains(showWidget))
            {
                gridMain.Children.Add(showWidget);
            }

            if(this.widgetFutureTradeHistory != null && this.widgetFutureTradeHistory != showWidget)
            {
                this.widgetFutureTradeHistory.Visibility = Visibility.Collapsed;
            }

            if (this.widgetTradeHistory != null && this.widgetTradeHistory != showWidget)
            {
                this.widgetTradeHistory.Visibility = Visibility.Collapsed;
            }
        }

        public override bool isLogicSealMember { get; set; }
        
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
