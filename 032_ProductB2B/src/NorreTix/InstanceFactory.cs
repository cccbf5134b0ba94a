/*
 * Chooses the product-specific implementation for each part the B2B shell asks this factory to
 * create: configuration objects, login box, main and title-bar widgets, and the legacy pages.
 * Every method returns a new instance on each call, and no state is kept between calls. Only the
 * information page and the Iwencai page get their Name assigned here from PageNames. Both the
 * Chinese market page and the Hong Kong page are built with the customised Stock Connect tab bar.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.NorreTix;

internal class InstanceFactory : B2BInstanceFactory
{
    public override IConfig CreateSpecialConfigInstance()
    {
        return new SpecialConfig();
    }

    public override EnableTabConfig CreateEnableTabConfigInstance()
    {
        return new EnableTabConfigSpecial();
    }

    public override ILoginable CreateLoginBoxInstance()
    {
        // The login box sits in the NorreTixLogin namespace, hence the qualified name.
        return new NorreTixLogin.LoginBoxContentSpecial();
    }

    public override MainWidget CreateMainWidgetInstance(ViewableModule module)
    {
        return new MainWidgetSpecial(module);
    }

    public override TitleBarWidget CreateTitleBarWidgetInstance(ViewableModule module)
    {
        return new TitleBarWidgetSpecial(module);
    }

    public override Weldalio.NanoApps.LegacyPages.FavouritePage CreateFavouritePageInstance()
    {
        return new FavouritePageSpecial();
    }

    public override Weldalio.NanoApps.LegacyPages.InformationPage CreateInformationPageInstance()
    {
        return new InfomationPageSpecial() { Name = PageNames.InfoPage };
    }

    public override Weldalio.NanoApps.LegacyPages.IwencaiTagPages CreateIwencaiTagPagesInstance()
    {
        return new IwencaiTagPagesSpecial() { Name = PageNames.IwencaiPage };
    }

    public override Weldalio.NanoApps.LegacyPages.ChinaMarketPage CreateChineseMarketPageInstance()
    {
        return new ChinaMarketPageSpecial();
    }

    public override Weldalio.NanoApps.LegacyPages.HkPage CreateHkPageInstance()
    {
        return new HkPageSpecial();
    }

    public override PublicKeysConfig CreateRsaPublicKeyConfigInstance()
    {
        return new PublicKeyConfigSpecial();
    }

    public override TradeCommandsConfig CreateTradeCommandsConfigInstance()
    {
        return new TradeCommandsConfigSpecial();
    }
}
