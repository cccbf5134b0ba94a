/*
 * Supplies the product-specific objects a B2B build needs, from configs and the login box to
 * widgets, pages, trade settings, the about box and public keys. Members a product must supply are
 * abstract. The rest are virtual and return a default object, so a subclass overrides only what
 * differs.
 */
using System.Windows.Controls;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B
{
    public abstract class B2BInstanceFactory : IInstanceFactory
    {
        /// <summary>
        /// Abstract factories carry no default, so each concrete product must supply these,
        /// including the widgets, which are built around the module passed in.
        /// </summary>
        public abstract IConfig CreateSpecialConfigInstance();

        public abstract EnableTabConfig CreateEnableTabConfigInstance();

        public abstract ILoginable CreateLoginBoxInstance();

        public abstract MainWidget CreateMainWidgetInstance(ViewableModule module);

        public abstract TitleBarWidget CreateTitleBarWidgetInstance(ViewableModule module);

        public abstract FavouritePage CreateFavouritePageInstance();


        public abstract InformationPage CreateInformationPageInstance();

        public abstract IwencaiTagPages CreateIwencaiTagPagesInstance();

        public abstract ChinaMarketPage CreateChineseMarketPageInstance();

        public virtual FuturesPage CreateFuturePageInstance()
        {
            return new FuturesPage();
        }

        public virtual HkPage CreateHkPageInstance()
        {
            return new HkPage();
        }

        public virtual PublicKeysConfig CreateRsaPublicKeyConfigInstance()
        {
            return new PublicKeysConfig();
        }

        /// <summary>
        /// The web-page hooks default to an ErrorWebPage, so a product that does not override one
        /// still gets a page object rather than null.
        /// </summary>
        public virtual BaseWebPage CreateFinancingPageInstance()
        {
            return new ErrorWebPage();
        }

        public virtual BaseWebPage CreateNetHallPageInstance()
        {
            return new ErrorWebPage();
        }

        public virtual BaseWebPage CreateCustomerServicePageInstance()
        {
            return new ErrorWebPage();
        }

        public virtual BaseWebPage CreateEtfZonePageInstance()
        {
            return new ErrorWebPage();
        }

        public virtual BaseWebPage CreateBusinessPageInstance()
        {
            return new ErrorWebPage();
        }
             

        public virtual TradeShortcutKey CreateTradeShortcutKeyInstance()
        {
            return new TradeShortcutKey();
        }

        public virtual TradeCommandsConfig CreateTradeCommandsConfigInstance()
        {
            return new TradeCommandsConfig();
        }

        public virtual B2BAboutBox CreateAboutBoxInstance(string resouceKey)
        {
            // The resource key is passed through unchanged to the about box.
            return new B2BAboutBox(resouceKey);
        }
        public virtual OptionPage CreateOptionPageInstance()
        {
            return new OptionPage();
        }
    }
}
