/*
 * Defines two web pages on BaseWebPage, each giving its browser name, its passport web config from
 * PassportParser.Current and a fixed address.
 */
namespace Product.B2B.NormeVik;

using Weldalio.Sdk.WebIntegration;

public class EtfZonePageSpecial : BaseWebPage {
    protected override string WebName => WebBrowserName.EtfZonePage;

    protected override IPassportWebConfig WebConfig => PassportParser.Current.EtfZone;

    protected override string NormalWebUrl => "http://203.0.113.10:38080/etf_szx/index.html#/";
}

public class FinancingPageSpecial : BaseWebPage {
    protected override string WebName => WebBrowserName.FinancingPage;

    protected override IPassportWebConfig WebConfig => PassportParser.Current.FinancialMarket;

    protected override string NormalWebUrl => "http://szx1.broker.example:8686/#/";

    /// <summary>
    /// Every click on the financing page calls PageRefreshed instead of running the base click
    /// handling.
    /// </summary>
    public override void PageClickedHandle() {
        this.PageRefreshed();
    }
}
