/*
 * Supplies B2BProduct with the customised parts of this edition, and each override creates a fresh
 * object on every call. Each method returns this edition's subclass in place of the base page,
 * widget, login box or config type. Product passes one instance of this factory to its base
 * constructor, so these methods decide which classes the shared product code runs with. The two
 * widget methods hand the given module straight to the new widget's constructor.
 */
using Weldalio.Sdk.ModuleModel;
using Product.B2B.EvreRixLogin;

namespace Product.B2B.EvreRix
{
    internal class InstanceFactory : B2BInstanceFactory
    {
        public override HkPage CreateHkPageInstance ()
        {
            return new HkPageSpecial ();
        }
        public override IConfig CreateSpecialConfigInstance ()
        {
            return new SpecialConfig ();
        }
        public override EnableTabConfig CreateEnableTabConfigInstance ()
        {
            return new EnableTabConfigSpecial ();
        }
        public override ILoginable CreateLoginBoxInstance ()
        {
            return new LoginBoxContentSpecial ();
        }
        public override MainWidget CreateMainWidgetInstance (ViewableModule module)
        {
            return new MainWidgetSpecial (module);
        }
        public override TitleBarWidget CreateTitleBarWidgetInstance (ViewableModule module)
        {
            return new TitleBarWidgetSpecial (module);
        }
        public override FavouritePage CreateFavouritePageInstance ()
        {
            return new FavouritePageSpecial ();
        }
        public override InformationPage CreateInformationPageInstance ()
        {
            // The object initializer sets Name after the constructor has run, so the page carries
            // the same PageNames.InfoPage constant that TitleBarWidgetSpecial lists in
            // EnablePages.
            return new InfomationPageSpecial () { Name = Weldalio.Context.Misc.PageNames.InfoPage };
        }

        public override IwencaiTagPages CreateIwencaiTagPagesInstance ()
        {
            return new IwencaiTagPagesSpecial () { Name = Weldalio.Context.Misc.PageNames.IwencaiPage };
        }

        public override ChinaMarketPage CreateChineseMarketPageInstance ()
        {
            return new ChinaMarketPageSpecial();
        }

        public override PublicKeysConfig CreateRsaPublicKeyConfigInstance ()
        {
            return new PublicKeyConfigSpecial();
        }
    }
}
