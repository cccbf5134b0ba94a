/*
 * Overrides B2BInstanceFactory so that each creation method returns a fresh instance of this
 * edition's subclass. Widget factories bind the new widget to the module they are given. The
 * information and Iwencai pages receive their PageNames value as Name when they are created.
 */
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Product.B2B.ZalvoTro
{
    class InstanceFactory : B2BInstanceFactory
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
        public override Weldalio.Sdk.ModuleModel.ILoginable CreateLoginBoxInstance()
        {
            // The login box is named with a namespace-qualified type rather than through a using
            // directive.
            return new ZalvoTroLogin.LoginBoxContentSpecial();
        }
        public override MainWidget CreateMainWidgetInstance(Weldalio.Sdk.ModuleModel.ViewableModule module)
        {
            return new MainWidgetSpecial(module);
        }
        /// <summary>
        /// A new title bar is built for each call and bound to the module passed in.
        /// </summary>
        public override TitleBarWidget CreateTitleBarWidgetInstance(Weldalio.Sdk.ModuleModel.ViewableModule module)
        {
            return new TitleBarWidgetSpecial(module);
        }
        public override FavouritePage CreateFavouritePageInstance()
        {
            return new FavouritePageSpecial();
        }
        public override InformationPage CreateInformationPageInstance()
        {
            // Name is set in an object initializer, so it is assigned only after the page's
            // constructor has run.
            return new InfomationPageSpecial()
            {
                Name = Weldalio.Context.Misc.PageNames.InfoPage,
            };
        }
        public override IwencaiTagPages CreateIwencaiTagPagesInstance()
        {
            // The Iwencai page is created first and its Name is assigned afterwards, so the
            // constructor runs without a name set.
            return new IwencaiTagPagesSpecial()
            {
                Name = Weldalio.Context.Misc.PageNames.IwencaiPage,
            };
        }
        public override ChinaMarketPage CreateChineseMarketPageInstance()
        {
            return new ChinaMarketPageSpecial();
        }
        /// <summary>
        /// Returns the PublicKeyConfigSpecial defined for this edition, which only changes
        /// NewsAccessKey.
        /// </summary>
        public override PublicKeysConfig CreateRsaPublicKeyConfigInstance()
        {
            return new PublicKeyConfigSpecial();
        }
    }
}
