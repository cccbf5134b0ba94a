/*
 * Factory that the product passes to its base class so that each overridden Create method returns
 * this edition's subclass in place of the default. Every call builds a new object and shares no
 * state between calls. Only the title bar and the two named pages get extra setup: the title bar
 * receives AboutLogoKey, and the two pages get their Name from PageNames.
 */
namespace Product.B2B.EvriZo
{
    using Weldalio.Sdk;
    using Weldalio.Sdk.ModuleModel;
    using PageNames = Weldalio.Context.Misc.PageNames;
    using global::Product.B2B.EvriZoLogin;

    internal class InstanceFactory : B2BInstanceFactory
    {
        /// <summary>
        /// Copied into each new title bar at creation, so changing it affects only title bars
        /// created afterward.
        /// </summary>
        public string AboutLogoKey { get; set; } = "DrawingGroup.NormeVikLogo";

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
            return new LoginBoxContentSpecial();
        }

        public override MainWidget CreateMainWidgetInstance(ViewableModule module)
        {
            return new MainWidgetSpecial(module);
        }

        public override TitleBarWidget CreateTitleBarWidgetInstance(ViewableModule module)
        {
            // DrawingAboutKey is set by the object initializer after the constructor returns, so
            // the title bar's constructor still sees the value it had before.
            return new TitleBarWidgetSpecial(module)
            {
                DrawingAboutKey = this.AboutLogoKey
            };
        }

        public override FavouritePage CreateFavouritePageInstance()
        {
            return new FavouritePageSpecial();
        }

        public override InformationPage CreateInformationPageInstance()
        {
            // The initializer assigns Name right after construction, before the caller receives
            // the page.
            return new InfomationPageSpecial{Name = PageNames.InfoPage};
        }

        public override IwencaiTagPages CreateIwencaiTagPagesInstance()
        {
            return new IwencaiTagPagesSpecial{Name = PageNames.IwencaiPage};
        }

        public override ChinaMarketPage CreateChineseMarketPageInstance()
        {
            return new ChinaMarketPageSpecial();
        }

        public override PublicKeysConfig CreateRsaPublicKeyConfigInstance()
        {
            return new PublicKeyConfigSpecial();
        }

        public override BaseWebPage CreateFinancingPageInstance()
        {
            return new FinancingPageSpecial();
        }

        public override TradeCommandsConfig CreateTradeCommandsConfigInstance()
        {
            return new TradeCommandsConfigSpecial();
        }
    }
}
