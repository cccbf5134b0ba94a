/*
 * Factory that the base B2B framework calls to build RentaDex's pages, widgets and configuration
 * objects. Product passes one instance of it to its base constructor. Each override here returns
 * this product's subclass in place of the base type.
 */
using PageNames = Weldalio.Context.Misc.PageNames;
using Product.B2B.RentaDexLogin;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Product.B2B.RentaDex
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
        /// The login box comes from the RentaDexLogin namespace, not the MelleTorLogin one.
        /// </summary>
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
            return new TitleBarWidgetSpecial(module);
        }



        public override FavouritePage CreateFavouritePageInstance()
        {
            return new FavouritePageSpecial();
        }

        public override InformationPage CreateInformationPageInstance()
        {
            // The information and Iwencai pages get their Name set here from PageNames.
            // TitleBarWidgetSpecial lists the same constants as enabled pages.
            return new InfomationPageSpecial { Name = PageNames.InfoPage };
        }

        public override IwencaiTagPages CreateIwencaiTagPagesInstance()
        {
            return new IwencaiTagPagesSpecial { Name = PageNames.IwencaiPage };
        }
        public override ChinaMarketPage CreateChineseMarketPageInstance()
        {
            return new ChinaMarketPageSpecial();
        }
        /// <summary>
        /// Returns RentaDex's own PublicKeyConfigSpecial, which inherits every key unchanged.
        /// </summary>
        public override PublicKeysConfig CreateRsaPublicKeyConfigInstance()
        {
            return new PublicKeyConfigSpecial();
        }
       
    }
}
