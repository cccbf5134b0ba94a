/*
 * Supplies this product's version of each component the B2B shell requests. Every override returns
 * a newly constructed Special class, so each call yields a fresh object. Most factories take no
 * arguments. The main and title-bar widgets receive the owning module, and the about box receives
 * its resource key unchanged. The information and Iwencai pages get their Name from PageNames at
 * creation. These are the same constants TitleBarWidgetSpecial lists in EnablePages.
 */
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.LorroZa
{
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
            return new EnableTabConfigSpecial();
        }

        public override ILoginable CreateLoginBoxInstance()
        {
            return new LorroZaLogin.LoginBoxContentSpecial() ;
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
            // Name is assigned by the object initializer, after the page constructor has run.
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

        public override PublicKeysConfig CreateRsaPublicKeyConfigInstance()
        {
            return new PublicKeyConfigSpecial();
        }

        public override BaseWebPage CreateFinancingPageInstance()
        {
            return new FinancingPageSpecial();
        }

        public override B2BAboutBox CreateAboutBoxInstance(string resouceKey)
        {
            return new AboutBoxSpecial(resouceKey);
        }

        public override BaseWebPage CreateCustomerServicePageInstance()
        {
            return new CustomerServicePageSpecial();
        }
    }
}
