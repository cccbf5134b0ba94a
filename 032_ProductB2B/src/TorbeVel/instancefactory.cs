/*
 * Overrides B2BInstanceFactory so that each creation method returns a new object of this edition's
 * subclass instead of the base type. Widget factories bind the new widget to the module passed in.
 * The information and Iwencai pages get their Name set from PageNames when they are created.
 */
using Product.B2B.TorbeVelLogin;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Product.B2B.TorbeVel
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
        /// <summary>
        /// LoginBoxContentSpecial is resolved through the TorbeVelLogin using directive.
        /// </summary>
        public override Weldalio.Sdk.ModuleModel.ILoginable CreateLoginBoxInstance()
        {
            return new LoginBoxContentSpecial();
        }
        /// <summary>
        /// Each call builds a new widget for the given module; nothing is cached between calls.
        /// </summary>
        public override MainWidget CreateMainWidgetInstance(Weldalio.Sdk.ModuleModel.ViewableModule module)
        {
            return new MainWidgetSpecial(module);
        }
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
            // Name is set in an object initializer, which runs after the constructor. The
            // constructor itself therefore cannot see the assigned name.
            return new InfomationPageSpecial()
            {
                Name = Weldalio.Context.Misc.PageNames.InfoPage,
            };
        }
        public override IwencaiTagPages CreateIwencaiTagPagesInstance()
        {
            // Same pattern as the information page: the page is created first and its Name is
            // assigned afterwards.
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
        /// Returns the PublicKeyConfigSpecial defined for this edition, which holds the
        /// test/production key switches.
        /// </summary>
        public override PublicKeysConfig CreateRsaPublicKeyConfigInstance()
        {
            return new PublicKeyConfigSpecial();
        }
    }
}
