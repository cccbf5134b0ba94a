namespace Product.B2B.ZalmeVo
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using Weldalio.Core.Protocols;
	using Weldalio.Sdk;
	using Weldalio.Sdk.ModuleModel;
	using Weldalio.Sdk.WebIntegration;
	using Weldalio.UI.Controls;
	using PageNames = Weldalio.Context.Misc.PageNames;

	/// <summary>
	/// Customises the title bar for this edition. It limits the top-level pages, drops the Shanghai
	/// gold page from the expand menu, sets the about-logo key, and adds two personal-menu entries.
	/// Each entry opens its address in one shared embedded-browser window. The window is created on
	/// first use, reused while it stays open, and torn down on close so the next click builds a new
	/// one.
	/// </summary>
	public class TitleBarWidgetSpecial : TitleBarWidget
	{
		private CefWinformBrowser? cefWinform;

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
        };

		protected override List<string> ExpandPageRemoveKey
		{
			get;
			set;
		} = new() { PageNames.ShangHaiGoldPage };

		public TitleBarWidgetSpecial(ViewableModule parent_module)
			: base(parent_module)
		{
			DrawingAboutKey = "DrawingGroup.ZalmeVoLogo";
		}

		protected override void init_menu()
		{
			// The base call runs first so the personal menu already holds its items, including
			// item_about, before the new entries are placed.
			base.init_menu();

			var idx = m_personal_context_menu.Items.IndexOf(item_about);
			// If item_about is not in the menu, IndexOf returns -1 and the entries are appended at
			// the end instead.
			if (idx < 0)
			{
				idx = m_personal_context_menu.Items.Count;
			}

			var item_yjgsbz = MakeMenuItem(headerKey: "Setting.CalriRelYjgsbz", iconKey: "SelfStock.LoginTrade", url: YjgsbzUrl);
			var item_gsc = MakeMenuItem(headerKey: "Setting.CalriRelCompanySystemListInfo", iconKey: "Geometry.Data", url: CompanySystemInfoUrl);

			// Incrementing idx keeps the two entries in order ahead of item_about. For example,
			// with about at 3 they land at 3 and 4, and about moves to 5.
			m_personal_context_menu.Items.Insert(idx++, item_yjgsbz);
			m_personal_context_menu.Items.Insert(idx++, item_gsc);
		}

		private MenuItem MakeMenuItem(string headerKey, string iconKey, string url)
		{
			var item = new MenuItem()
			{
				Focusable = false,
				Height = 30,
			};

			var header = MakeUserMenuItem(headerKey, iconKey);
			item.Header = header;

			// Each menu item captures its own url, so both entries share one handler method but
			// navigate to different pages.
			item.Click += (sender, e) =>
			{
				on_show_web_dialog(url);
			};

			return item;
		}


		private void on_show_web_dialog(string url)
		{
			// Only the first click builds the window; later clicks, while it is still open,
			// navigate the existing browser instead.
			if (cefWinform == null)
			{
				var web_window = new WeldalioWindow();
				web_window.EnableEscapeQuit();

				cefWinform = new CefWinformBrowser(DispatchType.Other)
				{
					EnableHttps = false,
					Url = url,
					Background = System.Windows.Media.Brushes.White,
				};
				web_window.Content = cefWinform;
				web_window.Width = 950;
				web_window.Height = 700;
				web_window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				web_window.Owner = System.Windows.Application.Current.MainWindow;

				cefWinform.webBrowser.TitleChanged += (sender1, e1) =>
				{
					// Title updates are marshalled onto the application dispatcher because the
					// window's title members belong to the UI thread.
					System.Windows.Application.Current.Dispatcher.BeginInvoke(() =>
					{
						try
						{
							// The Closed handler clears web_window, so a title update still queued
							// after the window closes returns here without touching it.
							if (web_window == null)
							{
								return;
							}

							var title = e1.Title;
							if (!string.IsNullOrEmpty(title) && web_window.IsLoaded)
							{
								title = title.get_limited_title();
								web_window.SetTitleContent(title);
								web_window.Title = title;
							}
						}
						catch (Exception ex)
						{
							Logger.Warning("on_show_web_dialog Error " + ex.ToString());
						}
					});
				};

				// Closing disposes the browser and clears both references, which sends the next
				// on_show_web_dialog call back into the creation branch.
				web_window.Closed += (sender3, e3) =>
				{
					cefWinform?.CefDisposed();
					cefWinform = null;
					web_window = null;
				};

				web_window.Show();
			}
			else
			{
				cefWinform.Navigate(url);
			}
		}

		private static string CompanySystemInfoUrl => "https://www.brokerage.example/main/a/20260319/20950.shtml";
		private static string YjgsbzUrl => "https://www.brokerage.example/main/a/20231120/20948.shtml";
	}

	internal class TradeCommandsConfigSpecial : TradeCommandsConfig
	{
	}
}
