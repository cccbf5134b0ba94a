using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.VirtualTest
{
    /// <summary>
    /// The VirtualTest edition's factory, which its product names: the edition's own market
    /// page, tab and key settings and login box; the base shell (main widget, title bar) and pages otherwise, and
    /// the information page of the siblings' four news tabs.
    /// </summary>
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
            return new VirtualTestLogin.LoginBoxContentSpecial();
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
            return new ChinaMarketPageSpecial();
        }

        public override PublicKeysConfig CreateRsaPublicKeyConfigInstance()
        {
            return new PublicKeyConfigSpecial();
        }
    }
}
