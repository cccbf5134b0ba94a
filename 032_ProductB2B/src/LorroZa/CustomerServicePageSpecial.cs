/*
 * Sets up the customer service web page. It supplies its browser name, a passport web config from
 * the current parser, and a fixed address returned as NormalWebUrl.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.WebIntegration;

namespace Product.B2B.LorroZa
{
    internal class CustomerServicePageSpecial : BaseWebPage
    {
        protected override string WebName => WebBrowserName.CustomerServicePage;

        protected override IPassportWebConfig WebConfig => PassportParser.Current.CustomerService;

        public CustomerServicePageSpecial()
        {

        }

        protected override string NormalWebUrl => "https://support.broker.example/im-client/#/index";
    }
}
