/*
 * Builds this product's versions of shared parts. Each Create method returns a Special subclass in
 * place of the base type, so the rest of the application picks up the product's menus, tabs, login
 * box, pages and configs through this factory. The information and iwencai pages also get their
 * Name set to the matching PageNames key when they are created.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk.ModuleModel;
using Product.B2B.GaltaLiaLogin;

namespace Product.B2B.GaltaLia
{
    class InstanceFactory : B2BInstanceFactory
    {
        /// <summary>
        /// Resolved once per factory instance, when it is constructed, and handed to every title
        /// bar this factory creates.
        /// </summary>
        public string AboutLogoKey { get; set; } = Utility.Instance.GetPath(@"ProductRes/about.png");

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
            return new LoginBoxContentSpecial();
        }

        public override MainWidget CreateMainWidgetInstance(ViewableModule module)
        {
            return new MainWidgetSpecial(module);
        }

        public override TitleBarWidget CreateTitleBarWidgetInstance(ViewableModule module)
        {
            // The initializer runs after the constructor, so DrawingAboutKey ends up as
            // AboutLogoKey whatever the constructor set.
            return new TitleBarWidgetSpecial(module)
            {
                DrawingAboutKey = AboutLogoKey
            };
        }

        public override FavouritePage CreateFavouritePageInstance()
        {
            return new FavouritePageSpecial();
        }

        public override InformationPage CreateInformationPageInstance()
        {
            return new InfomationPageSpecial()
            {
                Name = PageNames.InfoPage,
            };
        }

        public override IwencaiTagPages CreateIwencaiTagPagesInstance()
        {
            return new IwencaiTagPagesSpecial()
            {
                Name = PageNames.IwencaiPage,
            };
        }

        public override Weldalio.NanoApps.LegacyPages.ChinaMarketPage CreateChineseMarketPageInstance()
        {
            return new ChinaMarketPageSpecial();
        }

        public override HkPage CreateHkPageInstance()
        {
            return new HkPageSpecial();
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
