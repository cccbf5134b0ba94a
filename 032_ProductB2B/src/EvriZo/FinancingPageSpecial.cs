/*
 * Web page that gives BaseWebPage a page name, a passport config and a fixed normal URL, and
 * reloads itself on every click.
 */
namespace Product.B2B.EvriZo
{
    using Weldalio.Core.Interfaces;
    using Weldalio.Sdk.WebIntegration;

    public class FinancingPageSpecial : BaseWebPage
    {
        protected override string WebName => WebBrowserName.FinancingPage;

        protected override IPassportWebConfig WebConfig => PassportParser.Current.FinancialMarket;
        
        protected override string NormalWebUrl => "http://szx1.broker.example:8686/#/";

        public override void PageClickedHandle()
        {
            // Each click only calls PageRefreshed; the base click handler is not called.
            PageRefreshed();
        }
    }


}
