/*
 * Supplies this product's component subclasses to the shared B2B base: each override constructs
 * and returns a fresh object, the login box comes from the DorvaNoLogin namespace, and the
 * information and Iwencai pages are named as they are built.
 */
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Product.B2B.DorvaNo
{
    internal class InstanceFactory : B2BInstanceFactory
    {
        /// <summary>
        /// Unlike the DalteNo factory, this adds a futures page override and does not override the
        /// option page, so the base version is used.
        /// </summary>
        public override FuturesPage CreateFuturePageInstance()
        {
            return new FuturesPageSpecial();

        }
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
            // Creates the login box whose code-behind is in
            // DorvaNoLogin/LoginBoxContentSpecial.xaml.cs.
            return new DorvaNoLogin.LoginBoxContentSpecial();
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

        /// <summary>
        /// The object initializer sets Name only after the constructor body has finished.
        /// </summary>
        public override InformationPage CreateInformationPageInstance()
        {
            return new InfomationPageSpecial()
            {
                Name = PageNames.InfoPage
            };
        }

        /// <summary>
        /// Same naming pattern as the information page, using the Iwencai page name.
        /// </summary>
        public override IwencaiTagPages CreateIwencaiTagPagesInstance()
        {
            return new IwencaiTagPagesSpecial()
            {
                Name = PageNames.IwencaiPage
            };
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
