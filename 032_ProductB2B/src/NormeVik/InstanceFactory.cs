/*
 * Supplies the edition-specific objects: each override of B2BInstanceFactory returns a subclass
 * defined for this edition, so callers of the base factory get them without naming the concrete
 * types. Each call creates a new instance. The information and Iwencai pages also get their Name
 * from PageNames, the same keys that TitleBarWidgetSpecial lists in EnablePages.
 */
using PageNames = Weldalio.Context.Misc.PageNames;
namespace Product.B2B.NormeVik;

internal class InstanceFactory : B2BInstanceFactory {
    public override HkPage CreateHkPageInstance() => new HkPageSpecial();

    public override IConfig CreateSpecialConfigInstance() => new SpecialConfig();

    public override EnableTabConfig CreateEnableTabConfigInstance() => new EnableTabConfigSpecial();

    /// <summary>
    /// The login box comes from the separate NormeVikLogin namespace rather than this one.
    /// </summary>
    public override Weldalio.Sdk.ModuleModel.ILoginable CreateLoginBoxInstance() => new global::Product.B2B.NormeVikLogin.LoginBoxContentSpecial();

    public override global::Product.B2B.MainWidget CreateMainWidgetInstance(Weldalio.Sdk.ModuleModel.ViewableModule module) => new MainWidgetSpecial(module);

    public override global::Product.B2B.TitleBarWidget CreateTitleBarWidgetInstance(Weldalio.Sdk.ModuleModel.ViewableModule module) => new TitleBarWidgetSpecial(module);

    public override FavouritePage CreateFavouritePageInstance() => new FavouritePageSpecial();

    /// <summary>
    /// Name is set by an object initializer, so it is assigned only after InfomationPageSpecial's
    /// constructor has finished.
    /// </summary>
    public override InformationPage CreateInformationPageInstance() => new InfomationPageSpecial() { Name = Weldalio.Context.Misc.PageNames.InfoPage };

    public override IwencaiTagPages CreateIwencaiTagPagesInstance() => new IwencaiTagPagesSpecial() { Name = Weldalio.Context.Misc.PageNames.IwencaiPage };

    public override ChinaMarketPage CreateChineseMarketPageInstance() => new ChinaMarketPageSpecial();

    public override PublicKeysConfig CreateRsaPublicKeyConfigInstance() => new PublicKeyConfigSpecial();

    public override global::Product.B2B.BaseWebPage CreateFinancingPageInstance() => new FinancingPageSpecial();

    public override global::Product.B2B.BaseWebPage CreateEtfZonePageInstance() => new EtfZonePageSpecial();

    public override global::Product.B2B.BaseWebPage CreateBusinessPageInstance() => new BusinessPageSpecial();

    public override TradeCommandsConfig CreateTradeCommandsConfigInstance() => new TradeCommandsConfigSpecial();
}
