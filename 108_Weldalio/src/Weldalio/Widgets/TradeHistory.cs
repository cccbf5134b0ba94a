/*
 * Provides a module whose CreateWidget returns a TradingHistoryWidget, a widget that hosts its
 * content in a header-less tab control, and a plain record of display fields for one trade row.
 * The widget passes data-feed stopping, security changes and mode to the tab control's selected
 * item, which it casts to WidgetLayout or UserControl. The default layout adds a bare UserControl
 * as the only tab.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public class NewTradeHistoryModule : ViewableModule
    {
        public override String WidgetKey
        {
            get { return WidgetKeys.NewTradingHistory; }
        }

        public override Widget CreateWidget()
        {
            return new TradingHistoryWidget(this);
        }
    }

    public class TradeHistoryWidget : Widget, IHeaderSet, ISecuritySettable, IWidgetModeSetable
    {
        private Security _security = Security.BadSecurity;
        public readonly NoHeaderTabControl LayoutTab = new NoHeaderTabControl();

        public TradeHistoryWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            Child = CreateDefaultLayout();
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
            ((WidgetLayout)LayoutTab.SelectedItem).stop_data_service();
        }

        /// <summary>
        /// Restarts the feed only when market is exactly two characters and occurs starting at
        /// index 1 of the current layout security's market name, i.e. as its second and third
        /// characters.
        /// </summary>
        public override void MarketChanged(String market)
        {
            Security s = ((WidgetLayout)LayoutTab.SelectedItem).LayoutSecurity;
            if (market.Length == 2 && !Security.IsNullOrBad(s) && s.Market.ToString().IndexOf(market) == 1)
            {
                this.RestartDataFeed();
            }
        }

        public UserControl CreateDefaultLayout()
        {
            UserControl layout = new UserControl();
            layout.SetDefaultFontConfig();
            LayoutTab.Items.Add(new UserControl());
            layout.Content = LayoutTab;
            return layout;
        }

        public Security Security
        {
            get { return _security; }
            // Every assignment makes the widget visible, even when the value is unchanged. A new
            // value stops the current layout's data service, then hands the security to the layout
            // and, when its Child is a DefaultLayout, to that layout as well.
            set
            {
                WidgetLayout current = LayoutTab.SelectedItem as WidgetLayout;
                Visibility = Visibility.Visible;
                if (_security == value)
                {
                    return;
                }
                _security = value;

                current.stop_data_service();
                current = LayoutTab.SelectedItem as WidgetLayout;
                current.LayoutSecurity = value;
                if (current.Child is DefaultLayout)
                {
                    ((DefaultLayout)current.Child).Security = value;
                }
            }
        }

        /// <summary>
        /// The getter casts the selected item itself to IWidgetModeSetable, while the setter casts
        /// its Content.
        /// </summary>
        public WidgetMode mode
        {
            get
            {
                return ((LayoutTab.SelectedItem as UserControl) as IWidgetModeSetable).mode;
            }

            set
            {
                ((LayoutTab.SelectedItem as UserControl).Content as IWidgetModeSetable).mode = value;
            }
        }

        /// <summary>
        /// Always reports true; assignments are ignored.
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

        public void ShowHeader()
        {
        }
    }

    /// <summary>
    /// Plain field record for one trade row, pairing numeric counts with their string forms; every
    /// value starts at zero or empty.
    /// </summary>
    public class NewTradeHistoryTransactionList
    {
        public int BidCount = 0;
        public string m_price = "";
        public string m_time = "";
        public int Count = 0;
        public string m_count = "";
        public string m_count2 = "";
        public int Volume = 0;
        public string m_bidscount = "";
        public string bids = "";
    }
}
