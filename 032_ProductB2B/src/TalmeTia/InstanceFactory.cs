using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.TalmeTia
{
    /// <summary>
    /// The TalmeTia edition's factory, which its product names: it makes the edition's own
    /// pages, settings, title bar, main widget, trade-command settings and login box.
    /// </summary>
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
            return new TalmeTiaLogin.LoginBoxContentSpecial();
        }

        public override MainWidget CreateMainWidgetInstance(ViewableModule module)
        {
            return new MainWidgetSpecial(module);
        }

        public override TitleBarWidget CreateTitleBarWidgetInstance(ViewableModule module)
        {
            return new TitleBarWidgetSpecial(module);
        }

        public override FavouritePage CreateFavouritePageInstance()
        {
            return new FavouritePageSpecial();
        }

        public override InformationPage CreateInformationPageInstance()
        {
            return new InfomationPageSpecial() { Name = Weldalio.Context.Misc.PageNames.InfoPage };
        }

        public override IwencaiTagPages CreateIwencaiTagPagesInstance()
        {
            return new IwencaiTagPagesSpecial() { Name = Weldalio.Context.Misc.PageNames.IwencaiPage };
        }

        public override ChinaMarketPage CreateChineseMarketPageInstance()
        {
            return new ChinaMarketPageSpecial();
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
}
