/*
 * Factory whose overrides hand back this edition's subclass for each page, widget, config and
 * login box the host requests. Every method builds a new object on each call, and the factory
 * keeps no state. The two widget methods pass the given module through as the parent module. The
 * information and Iwencai pages are the only ones named on creation. Their names are the same
 * page-name constants that appear in the title bar's EnablePages list.
 */
using Weldalio.Sdk.ModuleModel;
using Product.B2B.RalvoVioLogin;

namespace Product.B2B.RalvoVio
{
    internal class InstanceFactory : B2BInstanceFactory
    {
        /// <summary>
        /// 创建[B2B.RalvoVio] 港美股页面父类 实例
        /// </summary>
        public override HkPage CreateHkPageInstance()
        {
            return new HkPageSpecial();
        }

        /// <summary>
        /// 创建[B2B.RalvoVio] 特殊性配置类 实例
        /// </summary>
        public override IConfig CreateSpecialConfigInstance()
        {
            return new SpecialConfig();
        }

        /// <summary>
        /// 创建[B2B.RalvoVio] 开启的功能配置类 实例
        /// </summary>
        public override EnableTabConfig CreateEnableTabConfigInstance()
        {
            return new EnableTabConfigSpecial();
        }

        /// <summary>
        /// 创建[B2B.RalvoVio] 登录界面模块 实例
        /// </summary>
        public override ILoginable CreateLoginBoxInstance()
        {
            return new LoginBoxContentSpecial();
        }

        /// <summary>
        /// 创建[B2B.RalvoVio]所引用模块 实例
        /// </summary>
        public override MainWidget CreateMainWidgetInstance(ViewableModule module)
        {
            // The module goes straight to the widget constructor, which forwards it to the base as
            // the parent.
            return new MainWidgetSpecial(module);
        }

        /// <summary>
        /// 创建[B2B.RalvoVio]标题导航栏和行情搜索报价切换栏所在模块 实例
        /// </summary>
        public override TitleBarWidget CreateTitleBarWidgetInstance(ViewableModule module)
        {
            return new TitleBarWidgetSpecial(module);
        }

        /// <summary>
        /// 创建[B2B.RalvoVio]-自选股页面 实例
        /// </summary>
        public override FavouritePage CreateFavouritePageInstance()
        {
            return new FavouritePageSpecial();
        }

        /// <summary>
        /// 创建定制的资讯页面实例
        /// </summary>
        public override InformationPage CreateInformationPageInstance()
        {
            // Name is set by an object initializer, so it is assigned after the constructor has
            // finished.
            return new InfomationPageSpecial() { Name = Weldalio.Context.Misc.PageNames.InfoPage };
        }

        /// <summary>
        /// 创建[B2B.RalvoVio]-界面和其中的子界面
        /// </summary>
        public override IwencaiTagPages CreateIwencaiTagPagesInstance()
        {
            // Named the same way as the information page, with the Iwencai page constant.
            return new IwencaiTagPagesSpecial() { Name = Weldalio.Context.Misc.PageNames.IwencaiPage };
        }

        /// <summary>
        /// 创建[B2B.RalvoVio]-行情界面 实例
        /// </summary>
        public override ChinaMarketPage CreateChineseMarketPageInstance()
        {
            return new ChinaMarketPageSpecial();
        }

        /// <summary>
        /// 创建[B2B.RalvoVio]-公钥配置 实例
        /// </summary>
        public override PublicKeysConfig CreateRsaPublicKeyConfigInstance()
        {
            return new PublicKeyConfigSpecial();
        }
    }
}
