using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.CyriVio
{
    /// <summary>
    /// The CyriVio edition's factory, which its product names: the base shell (main widget,
    /// title bar), settings and pages, the information page of the siblings' four news tabs, and the shared
    /// fund-account login box.
    /// </summary>
    internal class InstanceFactory : B2BInstanceFactory
    {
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
            return new CyriVioLogin.LoginBoxContentSpecial();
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
            return new GarleVo.InfomationPageSpecial() { Name = Weldalio.Context.Misc.PageNames.InfoPage };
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
