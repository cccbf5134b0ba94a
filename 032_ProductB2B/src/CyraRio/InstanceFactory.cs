/*
 * CyraRio edition of the B2B instance factory: each override builds this edition's version of a
 * page, widget, login box or config. The base factory decides when to call each method, so every
 * call hands back a new object. Only the information and Iwencai pages get their Name set here,
 * through an object initializer.
 */
using Weldalio.Core.Interfaces;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Product.B2B.CyraRio
{
    class InstanceFactory : B2BInstanceFactory
    {
        public override HkPage CreateHkPageInstance()
        {
            return new HkPageSpecial();
        }

        /// <summary>
        /// Returns a new SpecialConfig as the edition's IConfig.
        /// </summary>
        public override IConfig CreateSpecialConfigInstance()
        {
            return new SpecialConfig();
        }

        public override EnableTabConfig CreateEnableTabConfigInstance()
        {
            return new EnableTabConfigSpecial();
        }

        /// <summary>
        /// The login box comes from the CyraRioLogin namespace, not from this one.
        /// </summary>
        public override ILoginable CreateLoginBoxInstance()
        {
            return new CyraRioLogin.LoginBoxContentSpecial();
        }

        /// <summary>
        /// The module passed in becomes the parent of the new main widget; building that widget
        /// also replaces the shared announcement manager.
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

		public override PublicKeysConfig CreateRsaPublicKeyConfigInstance()
		{
			return new PublicKeyConfigSpecial();
		}

		/// <summary>
		/// Name is set to the information page key so the title bar entry for that key finds this
		/// page.
		/// </summary>
		public override InformationPage CreateInformationPageInstance()
		{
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
    }
}
