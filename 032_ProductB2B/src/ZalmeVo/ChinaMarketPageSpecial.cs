/*
 * Provides the same kind of edition parts as the FenviVio factory, including the same market, Hong
 * Kong and information tab lists. This factory differs in three ways. It uses the ZalmeVo login
 * box, it also supplies an empty TradeCommandsConfigSpecial through
 * CreateTradeCommandsConfigInstance, and its key config overrides the watch-list and
 * notification-center keys as well as the news key. PageNames is aliased to the Context.Misc type,
 * so the Name values set in the factory use the short form.
 */
#nullable disable
namespace Product.B2B.ZalmeVo
{
	using System.Collections.Generic;
	using System.Windows;
	using Weldalio.NanoApps.LegacyPages;
	using Weldalio.Sdk;
	using Weldalio.Sdk.ModuleModel;
	using Weldalio.UI.Controls;
	using PageNames = Weldalio.Context.Misc.PageNames;

	internal class ChinaMarketPageSpecial : global::Product.B2B.ChinaMarketPage
	{
		protected override string DefaultPageKey
		{
			get
			{
				return TabNames.ChineseMarketPage.MarketView;
			}
		}

		/// <summary>
		/// Second-level tabs this page allows. The market view, which DefaultPageKey also returns,
		/// leads the list, followed by the remaining keys as literal strings.
		/// </summary>
		protected override string[] EnableSecondPageKeys { get; } =
			new[]
			{
				TabNames.ChineseMarketPage.MarketView,

				"Product.HsIndex",
                "Product.HSJ",
                "Product.HotBlock",
                "Product.CapitalFlow",
                "Product.NewShare",
                "Product.SsHk",
                "Product.KCB",
                "Product.CDR",
                "Product.StockIndexFuture",
                "Product.HsB",
                "Product.JalsavanFund",
                "Product.REITs",
            };
	}

	internal class EnableTabConfigSpecial : EnableTabConfig
	{
	}

	public class PublicKeyConfigSpecial : PublicKeysConfig
	{
        private string TestPubKey => @"  -----BEGIN PUBLIC KEY-----
                MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDDe5LZGrQrGq23jU16OxGqdj5YEXqPR+JeW8bHBq0+xCGS+U9A5qlTpFwuNE9AGQ3iulRmrla2T1qWA5yYx4sJmz01uS2HDJUHzW8TKPxo3uMopCV9jsGxuey2wcw7ARnhsiBnbRTOMliy1TIOA2JrWXpyPYNnkAEmmA9LRxRCPQIDAQAB
                -----END PUBLIC KEY-----";

        /// <summary>
        /// WatchList and TcpNofificationCenter both return the same PEM text held in TestPubKey,
        /// including its leading spaces and indented lines. Changing that one property therefore
        /// changes both keys.
        /// </summary>
        public override string WatchList => TestPubKey;

        public override string TcpNofificationCenter => TestPubKey;

        /// <summary>
        /// The news key is a separate fixed value and does not come from TestPubKey.
        /// </summary>
        public override string NewsAccessKey => "<NEWS_ACCESS_KEY>";
	}

	internal class FavouritePageSpecial : global::Product.B2B.FavouritePage
	{
	}

    public class HkPageSpecial : B2B.HkPage
    {
        /// <summary>
        /// Hong Kong tabs enabled for this edition. The blocks tab key comes from
        /// HongKongSecondAndThirdPageKeys instead of TabNames.HkPage.
        /// </summary>
        protected override List<string> EnabledPages { get; set; } = new List<string>()
        {
            TabNames.HkPage.HkHome,
            TabNames.HkPage.HKIndex,
            TabNames.HkPage.AllHK,
            TabNames.HkPage.SsHk,
            TabNames.HkPage.ChinaHkComparision,
            TabNames.HkPage.HKInfo,
            HongKongSecondAndThirdPageKeys.HongKongBlocks,
        };
	}

	internal class InfomationPageSpecial : B2B.InformationPage
	{
		/// <summary>
		/// Four information tabs. Each one gives a tab key, its caption and the page address it
		/// loads.
		/// </summary>
		protected override InfomationPageTabItemData[] AllTabItems { get; } =
		{
			new (TabNames.InformationPage.InfoIndex, "资讯首页", "http://news.example/clientinfo/index.html"),
			new (TabNames.InformationPage.FinancialHeadlines, "财经头条", "http://news.example/clientinfo/finance.html"),
			new (TabNames.InformationPage.CompanyNews, "公司新闻", "http://news.example/clientinfo/news.html"),
			new (TabNames.InformationPage.FullTimeScroll, "24小时滚动", "http://news.example/clientinfo/24hourscroll.html"),
		};
	}

	internal class InstanceFactory : B2BInstanceFactory
	{
		public override B2B.HkPage CreateHkPageInstance()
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
			// Returns the login box from the ZalmeVoLogin namespace, which is a different class
			// from the FenviVio one despite the shared name.
			return new ZalmeVoLogin.LoginBoxContentSpecial();
		}

		public override MainWidget CreateMainWidgetInstance(ViewableModule module)
		{
			return new MainWidgetSpecial(module);
		}

		public override TitleBarWidget CreateTitleBarWidgetInstance(ViewableModule module)
		{
			return new TitleBarWidgetSpecial(module);
		}

		public override global::Product.B2B.FavouritePage CreateFavouritePageInstance()
		{
			return new FavouritePageSpecial();
		}

		public override PublicKeysConfig CreateRsaPublicKeyConfigInstance()
		{
			return new PublicKeyConfigSpecial();
		}

		public override B2B.InformationPage CreateInformationPageInstance()
		{
			// Name is assigned after construction through the initializer, and it uses the aliased
			// PageNames.
			return new InfomationPageSpecial()
			{
				Name = PageNames.InfoPage,
			};
		}

		public override global::Product.B2B.IwencaiTagPages CreateIwencaiTagPagesInstance()
		{
			return new IwencaiTagPagesSpecial()
			{
				Name = PageNames.IwencaiPage,
			};
		}

		public override global::Product.B2B.ChinaMarketPage CreateChineseMarketPageInstance()
		{
			return new ChinaMarketPageSpecial();
		}

        /// <summary>
        /// The edition returns its own empty subclass here, so trade commands behave as
        /// TradeCommandsConfig does but can be told apart by type.
        /// </summary>
        public override TradeCommandsConfig CreateTradeCommandsConfigInstance()
        {
            return new TradeCommandsConfigSpecial();
        }
    }

	internal class IwencaiTagPagesSpecial : global::Product.B2B.IwencaiTagPages
	{
	}

	internal class MainWidgetSpecial : MainWidget
	{
		public MainWidgetSpecial(ViewableModule parent_module)
			: base(parent_module)
		{
		}
	}
}
