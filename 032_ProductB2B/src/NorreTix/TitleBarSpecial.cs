/*
 * Defines the NorreTix title bar, which adds the USA page, drops ShangHaiGoldPage from the expand
 * menu, hides search, shows item_huk_level2 and opens trading through BlazerService. Its trade
 * commands config turns off board trading.
 */
using Weldalio.Common;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using ZenveFen.NET.SDK;
using System.Collections.Generic;

namespace Product.B2B.NorreTix
{
    public class TitleBarWidgetSpecial : TitleBarWidget
    {
        /// <summary>
        /// Title-bar pages for this brokerage, which adds the USA page that SydeNo does not list.
        /// </summary>
        protected override string[] EnablePages { get; } =
      {
          PageNames.FavouritesPage,
          PageNames.QuotationPage,
              PageNames.ChineseMarketPage,
          PageNames.HkPage,
          PageNames.UsaPage,
          PageNames.GlobalMarketPage,
          PageNames.ExpandPage,
          PageNames.IwencaiPage,
          PageNames.DiscoveryPage,
          PageNames.InfoPage,
        PageNames.TradePage
      };

        protected override List<string> ExpandPageRemoveKey { get; set; } = new List<string> { PageNames.ShangHaiGoldPage };

        public TitleBarWidgetSpecial(ViewableModule parent_module) : base(parent_module)
        {
            // Selects the NorreTix logo drawing resource by its key.
            DrawingAboutKey = "DrawingGroup.NorreTixLogo";
            SearchWidget.Visibility = System.Windows.Visibility.Collapsed;
            item_huk_level2.Visibility = System.Windows.Visibility.Visible;
        }

        protected override void NormalTradeCall()
        {
            // Sends a normal trade request to the shared BlazerService instance instead of using
            // the base handling.
            BlazerService.Instance.OpenTrade();
        }
    }

    internal class TradeCommandsConfigSpecial : TradeCommandsConfig
    {
        /// <summary>
        /// This is a fixed false with no setter, so it cannot be switched on at run time.
        /// </summary>
        public override bool IsSupportBoardTrade => false;
    }
}
