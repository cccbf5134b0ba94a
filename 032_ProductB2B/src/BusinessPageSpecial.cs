/*
 * Embeds a business web page whose address carries a one-time trade token fetched on demand. While
 * the page is visible it listens to trader_instance's XiadanHandlerChanged. That event, or a page
 * click, runs DoRequest. If the order window is not active, DoRequest opens and minimizes it.
 * Otherwise it asks for a token, and the reply stores it in CurrentToken and refreshes the page.
 * WebUrl reads CurrentToken into the query string and then clears it.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Sdk;
using Weldalio.Sdk.WebIntegration;
using System.Collections.Generic;

namespace Product.B2B
{
    public class BusinessPageSpecial : BaseWebPage
    {
        protected override string WebName => WebBrowserName.BusinessPage;

        protected override IPassportWebConfig WebConfig => PassportParser.Current.Business;

        /// <summary>
        /// Base address used by WebUrl when the Business config has no non-blank WebURL; it is also
        /// exposed as NormalWebUrl.
        /// </summary>
        string NormalUrl = "https://im.broker.example/wskh/sx-business/#/";

        protected override string NormalWebUrl => NormalUrl;

        public BusinessPageSpecial()
        {
            this.IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(BusinessPageSpecial_IsVisibleChanged);

        }

        protected void BusinessPageSpecial_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Removing before adding keeps exactly one subscription even when the page becomes
                // visible several times in a row.
                trader_instance.XiadanHandlerChanged -= Trader_instance_XiadanHandlerChanged;
                trader_instance.XiadanHandlerChanged += Trader_instance_XiadanHandlerChanged;
            }
            else
            {
                // While hidden the page stops reacting to order-window changes, and it is
                // refreshed once on hiding.
                trader_instance.XiadanHandlerChanged -= Trader_instance_XiadanHandlerChanged;
                PageRefreshed();
            }

        }

        private void Trader_instance_XiadanHandlerChanged()
        {
            DoRequest();
        }

        private void DoRequest()
        {
            // With the order window inactive, the page refreshes without a token, the order window
            // is called up with empty arguments and then switched to minimized mode.
            if (!IntradeUtility.IsActiveWindow(trader_instance.instance.handle_xiadan))
            {
                PageRefreshed();
                trade_commands.instance.call_xia_dan("", "", "");
                (trader_instance.instance as TradeInstanceB2B).SetTradeMode(TradeChangeShowMode.Minimize);
            }
            else
            {
                // The callback is registered before the request is sent, and ReceivedTokenReply
                // unregisters itself, so each request handles one reply.
                TradeTokenReplyNotify.RegisterEvent(ReceivedTokenReply);
                (trade_commands.instance as TradeCommandsB2B).RequestTradeToken();
            }
        }

        public void ReceivedTokenReply(string token)
        {
            TradeTokenReplyNotify.UnRegisterEvent(ReceivedTokenReply);
            CurrentToken = token;
            PageRefreshed();
        }

        private string CurrentToken { get; set; }

        protected override string WebUrl
        {
            get
            {
                var param = new Dictionary<string, string>();
                param["channel"] = "szx";
                param["from"] = "pc";
                // With no token yet received, strsu is sent as an empty value rather than omitted.
                param["strsu"] = CurrentToken ?? string.Empty;
                var tradeParam = Utility.Instance.MakeQueryString(param);
                var webUrl = NormalUrl;
                var Business = PassportParser.Current.Business;
                if (Business != null && Business.WebURL.IsNotNullAndNotWhiteSpace())
                {
                    webUrl = Business.WebURL;
                }
                // Clearing after each read means a token is used for one URL only; the next read
                // sends an empty strsu until a new reply arrives.
                CurrentToken = null;
                return webUrl + "?" + tradeParam;

            }
        }

        public override void PageClickedHandle()
        {
            DoRequest();
        }
    }
}
