/*
 * Builds this product's title bar. It lists twelve PageNames as enabled pages, removes the
 * Shanghai gold page key from the expand page, and uses the product logo drawing for the about
 * entry. init_menu runs the base menu setup first, then adds a contact-us entry. That entry opens
 * a text window made of three localized parts.
 */
using Weldalio.Context.Misc;
namespace Product.B2B.LorroZa
{
	using System.Collections.Generic;
	using Weldalio.Sdk;
	using Weldalio.Sdk.ModuleModel;
	using Weldalio.UI.Controls;

	public class TitleBarWidgetSpecial : TitleBarWidget
	{
		protected override string[] EnablePages { get; } = new[] {
			PageNames.FavouritesPage,
			PageNames.QuotationPage,
			PageNames.ChineseMarketPage,
			PageNames.HkPage,
			PageNames.GlobalMarketPage,
			PageNames.ExpandPage,
			PageNames.IwencaiPage,
			PageNames.DiscoveryPage,
			PageNames.InfoPage,
            PageNames.TradePage,
            PageNames.FinancingPage,
			PageNames.CustomerServicePage,
        };

		protected override List<string> ExpandPageRemoveKey
		{
			get;
			set;
		} = new() { PageNames.ShangHaiGoldPage };

		public TitleBarWidgetSpecial(ViewableModule parent_module)
			: base(parent_module)
		{
			DrawingAboutKey = "DrawingGroup.LorroZaLogo";
		}

		protected override void init_menu()
		{
			// The base menu is built first because the contact entry below refers to item_about
			// from it.
			base.init_menu();

			// Menu header and window title share the "Setting.ContactUs" key. The three display
			// keys are the window's text parts, listed in display order.
			var hellppUsItemConfig = new TextDisplayWindowInSettingMenuConfiger()
			{
				MenuHeaderKey = "Setting.ContactUs",
				MenuIconKey = "DrawingGroup.Phone",
				WindowTitle = "Setting.ContactUs",
				RefetBeferMenu = item_about,
				WinDisplayTextKeys = new()
				{
					"Product.ContactInfo.LorroZaContactPart1",
					"Product.ContactInfo.LorroZaContactPart2",
					"Product.ContactInfo.LorroZaContactPart3",
				}
			};

			// Passing the filled config here is what creates the new setting-menu item.
			AddTextDisplayWindowToSettingMenu(hellppUsItemConfig);
		}
	}
}
