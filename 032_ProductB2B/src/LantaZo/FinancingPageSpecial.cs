/*
 * Defines the financing web page: it names its browser tab, takes its passport web settings from
 * the current parser's financial market entry, and fixes the normal page address.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.WebIntegration;

namespace Product.B2B.LantaZo
{
    public class FinancingPageSpecial : BaseWebPage
    {
        protected override string WebName => WebBrowserName.FinancingPage;
        protected override IPassportWebConfig WebConfig => PassportParser.Current.FinancialMarket;
        protected override string NormalWebUrl
        {
            get { return "http://szx1.jalreren.com.cn:8686/#/"; }
        }
    }
}
