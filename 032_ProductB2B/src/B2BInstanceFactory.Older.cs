/*
 * Defines the base factory from which each B2B product builds its configuration objects, login
 * box, widgets and pages. Subclasses must implement the abstract members, while every virtual
 * member has a default that a subclass may override. The five web-page factories default to
 * ErrorWebPage, so a product that does not override them gets an error page instead of real
 * content. The other virtual members create their types with parameterless constructors, apart
 * from the about box, which receives a resource key.
 */
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B
{
    public abstract class B2BInstanceFactory : IInstanceFactory
    {
        /// <summary>
        /// The abstract members below have no default and must be supplied by each concrete product
        /// factory.
        /// </summary>
        public abstract IConfig CreateSpecialConfigInstance();
        public abstract EnableTabConfig CreateEnableTabConfigInstance();
        public abstract ILoginable CreateLoginBoxInstance();
        /// <summary>
        /// Both widget factories receive the module they are created for, which lets a subclass
        /// tailor the widget to that module.
        /// </summary>
        public abstract MainWidget CreateMainWidgetInstance(ViewableModule module);
        public abstract TitleBarWidget CreateTitleBarWidgetInstance(ViewableModule module);
        public abstract FavouritePage CreateFavouritePageInstance();

        public abstract InformationPage CreateInformationPageInstance();

        public abstract IwencaiTagPages CreateIwencaiTagPagesInstance();

        public abstract ChinaMarketPage CreateChineseMarketPageInstance();

        /// <summary>
        /// 创建一个期货自选页面的实例。
        /// </summary>
        /// <returns>期货自选页面的实例。</returns>
        public virtual FuturesPage CreateFuturePageInstance()
        {
            return new FuturesPage();
        }

        /// <summary>
        /// 创建一个港股页面的实例。
        /// </summary>
        /// <returns>港股页面的实例。</returns>
        public virtual HkPage CreateHkPageInstance()
        {
            return new HkPage();
        }

        /// <summary>
        /// The base PublicKeysConfig returns placeholders or warnings for most keys, so products
        /// usually return a subclass here.
        /// </summary>
        public virtual PublicKeysConfig CreateRsaPublicKeyConfigInstance()
        {
            return new PublicKeysConfig();
        }

        public virtual BaseWebPage CreateFinancingPageInstance()
        {
            // Default for products without a financing page; override to supply a real page.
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

        /// <summary>
        /// 获取一个关于窗口对象
        /// </summary>
        /// <param name="resouceKey"></param>
        /// <returns></returns>
        public virtual B2BAboutBox CreateAboutBoxInstance(string resouceKey)
        {
            // The resource key is passed unchanged to the about box constructor.
            return new B2BAboutBox(resouceKey);
        }

        /// <summary>
        /// 创建一个期权T形页面的实例（旧页面样式）。
        /// </summary>
        /// <returns>期权T形页面的实例（旧页面样式）。</returns>
        public virtual OptionPage CreateOptionPageInstance()
        {
            // Returns the old-style page; a subclass may override this to supply a different
            // option page.
            return new OptionPage();
        }
    }
}
