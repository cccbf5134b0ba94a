/*
 * Supplies the ZalvoVel replacements for the shared B2B pages, widgets, login box and configs;
 * Product passes a new instance of it to its B2BProduct base. Every method builds a new object on
 * each call, so no two callers share an instance. The information and Iwencai pages get their Name
 * set to the matching PageNames value in an object initializer, which runs after their
 * constructors.
 */
using Weldalio.Context.Misc;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.ZalvoVel;

internal class InstanceFactory : B2BInstanceFactory
{
    public override HkPage CreateHkPageInstance()
    {
        return new HkPageSpecial();
    }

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
        // The login box lives in the ZalvoVelLogin namespace, so it is qualified here.
        return new ZalvoVelLogin.LoginBoxContentSpecial();
    }

    public override MainWidget CreateMainWidgetInstance(ViewableModule module)
    {
        return new MainWidgetSpecial(module);
    }

    public override TitleBarWidget CreateTitleBarWidgetInstance(ViewableModule module)
    {
        // Resolves to the ZalvoVel title bar, because it shares this namespace; the JalbeRio one
        // lives elsewhere.
        return new TitleBarWidgetSpecial(module);
    }

    public override FavouritePage CreateFavouritePageInstance()
    {
        return new FavouritePageSpecial();
    }

    public override PublicKeysConfig CreateRsaPublicKeyConfigInstance()
    {
        return new PublicKeyConfigSpecial();
    }

    public override InformationPage CreateInformationPageInstance()
    {
        return new InfomationPageSpecial() { Name = PageNames.InfoPage };
    }

    public override IwencaiTagPages CreateIwencaiTagPagesInstance()
    {
        return new IwencaiTagPagesSpecial() { Name = PageNames.IwencaiPage };
    }

    public override ChinaMarketPage CreateChineseMarketPageInstance()
    {
        return new ChinaMarketPageSpecial();
    }

}
