using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.QuameNo
{
    /// <summary>
    /// The QuameNo edition's factory, which its product names: the edition's own favourites,
    /// Hong Kong and information pages; the base shell (main widget, title bar), settings and pages otherwise,
    /// and the shared fund-account login box.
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
            return new EnableTabConfig();
        }

        public override ILoginable CreateLoginBoxInstance()
        {
            return new QuameNoLogin.LoginBoxContentSpecial();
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
            return new FavouritePageSpecial();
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
            return new ChinaMarketPage();
        }
    }
}
