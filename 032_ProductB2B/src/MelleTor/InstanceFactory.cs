using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.MelleTor
{
    /// <summary>
    /// The MelleTor edition's factory, which its product names: the edition's own pages, tab and
    /// key settings and login box; the base shell (main widget, title bar) and favourites and Iwencai pages.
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
            return new MelleTorLogin.LoginBoxContentSpecial();
        }

        public override MainWidget CreateMainWidgetInstance(ViewableModule module)
        {
            return new MainWidget(module);
        }

        public override TitleBarWidget CreateTitleBarWidgetInstance(ViewableModule module)
        {
            return new TitleBarWidget(module);
        }

        public override FavouritePage CreateFavouritePageInstance()
        {
            return new FavouritePage();
        }

        public override InformationPage CreateInformationPageInstance()
        {
            return new InfomationPageSpecial() { Name = Weldalio.Context.Misc.PageNames.InfoPage };
        }

        public override IwencaiTagPages CreateIwencaiTagPagesInstance()
        {
            return new IwencaiTagPages() { Name = Weldalio.Context.Misc.PageNames.IwencaiPage };
        }

        public override ChinaMarketPage CreateChineseMarketPageInstance()
        {
            return new ChinaMarketPageSpecial();
        }

        public override PublicKeysConfig CreateRsaPublicKeyConfigInstance()
        {
            return new PublicKeyConfigSpecial();
        }
    }
}
