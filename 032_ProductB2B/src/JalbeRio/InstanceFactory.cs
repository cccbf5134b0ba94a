/*
 * JalbeRio edition of the B2B instance factory, returning this edition's pages, widgets, login box
 * and configs whenever the base factory asks for one. Every method builds a new object. The login
 * box comes from the JalbeRioLogin namespace, and only the information and Iwencai pages get a
 * Name, which has to match the matching title bar page key.
 */
using Weldalio.Core.Interfaces;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Product.B2B.JalbeRio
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

        public override ILoginable CreateLoginBoxInstance()
        {
            return new JalbeRioLogin.LoginBoxContentSpecial();
        }

        /// <summary>
        /// The main widget here keeps the base announcement manager, because its constructor only
        /// calls the base constructor.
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

		/// <summary>
		/// The key config created here overrides only NewsAccessKey.
		/// </summary>
		public override PublicKeysConfig CreateRsaPublicKeyConfigInstance()
		{
			return new PublicKeyConfigSpecial();
		}
	}
}
