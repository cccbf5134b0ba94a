/*
 * Supplies B2BProduct with the LorveRel edition's parts, creating a new object on every call. It
 * has the same methods, in the same order, as the other editions' factories. The login box comes
 * through the LorveRelLogin using, and the widget methods pass the given module on to the new
 * widget. Product passes one instance to its base constructor and separately installs
 * ImportSpecial, which this factory never creates.
 */
using Weldalio.Sdk.ModuleModel;
using Product.B2B.LorveRelLogin;

namespace Product.B2B.LorveRel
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
            // The object initializer assigns Name after construction, giving the page the
            // PageNames.InfoPage name.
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
