/*
 * Supplies this product's components: B2BInstanceFactory exposes one virtual Create method per
 * component, and each override returns this product's subclass or configuration object. Product
 * passes a new instance of this factory to its base constructor. These overrides therefore decide
 * which pages, widgets, login box and key configuration the product runs with.
 */
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Product.B2B.DormeRen
{
    /// <summary>
    /// 产品实例工厂
    /// </summary>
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
        /// The partial name resolves to Product.B2B.DormeRenLogin through the enclosing Product.B2B
        /// namespace.
        /// </summary>
        public override ILoginable CreateLoginBoxInstance()
        {
            return new DormeRenLogin.LoginBoxContentSpecial();
        }

        /// <summary>
        /// Both widget methods pass the module straight to the constructor, which forwards it to
        /// the base widget.
        /// </summary>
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
        /// Name is set to PageNames.InfoPage after construction; the title bar lists the same
        /// constant in EnablePages.
        /// </summary>
        public override InformationPage CreateInformationPageInstance()
        {
            var page = new InfomationPageSpecial();
            page.Name = PageNames.InfoPage;
            return page;
        }

        /// <summary>
        /// Named the same way as the information page, here through an object initializer with
        /// PageNames.IwencaiPage.
        /// </summary>
        public override IwencaiTagPages CreateIwencaiTagPagesInstance()
        {
            return new IwencaiTagPagesSpecial() { Name = PageNames.IwencaiPage };
        }

        public override ChinaMarketPage CreateChineseMarketPageInstance()
        {
            return new ChinaMarketPageSpecial();
        }

        /// <summary>
        /// Returns the key set from PublicKeyConfigSpecial in this namespace.
        /// </summary>
        public override PublicKeysConfig CreateRsaPublicKeyConfigInstance()
        {
            return new PublicKeyConfigSpecial();
        }
    }
}
