/*
 * Acts as the factory that the SydeNo Product passes to its base. Each override returns the SydeNo
 * subclass of a page, widget or config. Unqualified class names resolve to the classes in this
 * namespace, except the login box, which comes from SydeNoLogin.
 */
using Product.B2B.SydeNoLogin;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk.ModuleModel;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Product.B2B.SydeNo
{
    /// <summary>
    /// Builds the SydeNo version of each customised part; an override that is left out falls back
    /// to the base factory.
    /// </summary>
    class InstanceFactory : B2BInstanceFactory
    {
        public override HkPage CreateHkPageInstance()
        {
            return new HkPageSpecial();
        }
        /// <summary>
        /// Returns the config through IConfig, just as the login box is returned through
        /// ILoginable, so callers see only the interface.
        /// </summary>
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
            // This returns LoginBoxContentSpecial from the SydeNoLogin namespace, so it depends
            // on that login assembly.
            return new LoginBoxContentSpecial();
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
            // Name is set to the PageNames.InfoPage key, which the title bar also lists in
            // EnablePages. Only this page and the Iwencai page get a Name in this factory.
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
        /// <summary>
        /// Supplies the config whose only override is NewsAccessKey.
        /// </summary>
        public override PublicKeysConfig CreateRsaPublicKeyConfigInstance()
        {
            return new PublicKeyConfigSpecial();
        }
    }
}
