namespace Product.B2B.LantaZo
{
    /// <summary>
    /// Creates this edition's versions of the pages, widgets and configs. Anything not overridden
    /// comes from B2BInstanceFactory.
    /// </summary>
    class InstanceFactory : B2BInstanceFactory
    {
        public override IConfig CreateSpecialConfigInstance()
        {
            return new SpecialConfig();
        }

	    public override EnableTabConfig CreateEnableTabConfigInstance()
	    {
		    return new EnableTabConfigSpecial();
	    }

	    public override Weldalio.Sdk.ModuleModel.ILoginable CreateLoginBoxInstance()
        {
            return new LantaZoLogin.LoginBoxContentSpecial();
        }

        public override MainWidget CreateMainWidgetInstance(Weldalio.Sdk.ModuleModel.ViewableModule module)
        {
            return new MainWidgetSpecial(module);
        }
        
        public override TitleBarWidget CreateTitleBarWidgetInstance(Weldalio.Sdk.ModuleModel.ViewableModule module)
        {
            return new TitleBarWidgetSpecial(module);
        }

	    public override FavouritePage CreateFavouritePageInstance()
	    {
		    return new FavouritePageSpecial();
	    }

	    /// <summary>
	    /// The page name is set here because the tab bar looks pages up by name.
	    /// </summary>
	    public override InformationPage CreateInformationPageInstance()
	    {
		    return new InfomationPageSpecial
		    {
			    Name = Weldalio.Context.Misc.PageNames.InfoPage,
		    };
	    }

	    /// <summary>
	    /// Given its page name for the same reason as the information page.
	    /// </summary>
	    public override IwencaiTagPages CreateIwencaiTagPagesInstance()
	    {
		    return new IwencaiTagPagesSpecial()
		    {
			    Name = Weldalio.Context.Misc.PageNames.IwencaiPage,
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

	    public override BaseWebPage CreateFinancingPageInstance()
	    {
		    return new FinancingPageSpecial();
	    }



	    public override Weldalio.CorePro.Command.TradeCommandConfiguration.TradeCommandsConfig CreateTradeCommandsConfigInstance()
	    {
		    return new TradeCommandsConfigSpecial();
	    }
    }
}
