using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.JalviRen
{
    /// <summary>
    /// The JalviRen edition's factory, which its product names: the edition's own Hong Kong and
    /// Iwencai pages, main widget and title bar; the base settings and pages otherwise, the information page of
    /// the siblings' four news tabs, and the shared fund-account login box.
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
            return new JalviRenLogin.LoginBoxContentSpecial();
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
            return new FavouritePage();
        }

        public override InformationPage CreateInformationPageInstance()
        {
            return new GarleVo.InfomationPageSpecial() { Name = Weldalio.Context.Misc.PageNames.InfoPage };
        }

        public override IwencaiTagPages CreateIwencaiTagPagesInstance()
        {
            return new IwencaiTagPagesSpecial() { Name = Weldalio.Context.Misc.PageNames.IwencaiPage };
        }

        public override ChinaMarketPage CreateChineseMarketPageInstance()
        {
            return new ChinaMarketPage();
        }
    }
}
