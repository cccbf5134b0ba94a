/*
 * Supplies this product's pages, widgets and configuration objects to the B2B base through
 * overridden factory methods, each of which returns a new instance. Product passes this factory to
 * its base, so objects the base creates through these methods are the Special subclasses of this
 * namespace; the login box comes from the ValvoLinLogin namespace. The information and Iwencai
 * pages get their Name set to the matching PageNames constant when they are created.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Product.B2B.ValvoLin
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

    public override ILoginable CreateLoginBoxInstance()
    {
      // Fully qualified because the login box lives in the separate ValvoLinLogin namespace.
      return new global::Product.B2B.ValvoLinLogin.LoginBoxContentSpecial();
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

    public override InformationPage CreateInformationPageInstance()
    {
      // Name is set through an object initializer, so the page already carries its PageNames key
      // when it is returned.
      return new InfomationPageSpecial()
      {
        Name = PageNames.InfoPage,
      };
    }
    public override IwencaiTagPages CreateIwencaiTagPagesInstance()
    {
      return new IwencaiTagPagesSpecial()
      {
        Name = PageNames.IwencaiPage,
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


    public override TradeCommandsConfig CreateTradeCommandsConfigInstance()
    {
      return new TradeCommandsConfigSpecial();
    }
  }
}
