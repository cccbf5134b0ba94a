/*
 * Customises the title bar for this product. The constructor sets the logo drawing key,
 * EnablePages lists the top-level pages, and ExpandPageRemoveKey names pages taken out of the
 * expand page. init_menu adds a settings-menu entry that opens a window showing contact text.
 */
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Product.B2B.JalviRen
{
  public class TitleBarWidgetSpecial : TitleBarWidget
  {
    public TitleBarWidgetSpecial(ViewableModule parent_module) : base(parent_module)
    {
      DrawingAboutKey = "DrawingGroup.JalviRenLogo";
    }

    protected override string[] EnablePages { get; } = new string[]
        {
          PageNames.FavouritesPage,
          PageNames.QuotationPage,
          PageNames.ChineseMarketPage,
          PageNames.HkPage,
          PageNames.GlobalMarketPage,
          PageNames.ExpandPage,
          PageNames.IwencaiPage,
          PageNames.DiscoveryPage,
          PageNames.InfoPage,
          PageNames.TradePage
        };

    protected override List<string> ExpandPageRemoveKey { get; set; } = new List<string>() {
      PageNames.ShangHaiGoldPage,
      PageNames.OptionPage,
    };

    protected override void init_menu()
    {
      // The base menu is built first, and the new entry is then configured against it through
      // item_about.
      base.init_menu();

      // The window shows the three contact text keys in the order they are listed.
      var config1 = new TextDisplayWindowInSettingMenuConfiger()
      {
        MenuHeaderKey = "Setting.ComplainInfoMenu",
        MenuIconKey = "DrawingGroup.Phone",
        WindowTitle = "Product.ComplainInfo",
        RefetBeferMenu = item_about,
        WinDisplayTextKeys = new List<string>() { "Product.ContactInfo.JalviRenContactPart1", "Product.ContactInfo.JalviRenContactPart2", "Product.ContactInfo.JalviRenContactPart3" }
      };
      AddTextDisplayWindowToSettingMenu(config1);
    }
  }
}
