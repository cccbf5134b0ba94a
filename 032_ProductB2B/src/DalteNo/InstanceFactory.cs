/*
 * Builds this product's customised components: each override returns a new instance of a
 * product-specific subclass in place of the base factory's choice, and Product hands a new factory
 * to its base constructor. Two pages get their Name set right after construction.
 */
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Product.B2B.DalteNo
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

        /// <summary>
        /// The login box comes from the separate DalteNoLogin namespace rather than this one.
        /// </summary>
        public override ILoginable CreateLoginBoxInstance()
        {
            return new DalteNoLogin.LoginBoxContentSpecial();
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
        /// Name is set by an object initializer, which runs after the constructor, so the
        /// constructor itself still sees the default Name.
        /// </summary>
        public override InformationPage CreateInformationPageInstance()
        {
            return new InfomationPageSpecial()
            {
                Name = PageNames.InfoPage
            };
        }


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

        /// <summary>
        /// Unlike the DorvaNo factory, this one overrides the option page and not the futures page.
        /// </summary>
        public override OptionPage CreateOptionPageInstance()
        {
            return new OptionPageSpecial();
        }
    }
}
