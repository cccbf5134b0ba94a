using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;

namespace Product.B2B
{
    /// <summary>
    /// The title bar of a B2B edition: a tab for each page the edition enables, which shows that
    /// page in the shell, and the personal menu (about, help, risk notice and the edition's own
    /// entries, built by init_menu).
    /// </summary>
    public class TitleBarWidget : Widget
    {
        private readonly StackPanel _page_tabs = new StackPanel() { Orientation = Orientation.Horizontal };

        /// <summary>
        /// The pages offered in the title bar, in order; a page left out is not offered.
        /// </summary>
        protected virtual string[] EnablePages { get; } =
        {
            PageNames.FavouritesPage,
            PageNames.QuotationPage,
            PageNames.ChineseMarketPage,
            PageNames.HkPage,
            PageNames.GlobalMarketPage,
            PageNames.ExpandPage,
            PageNames.InfoPage,
            PageNames.TradePage
        };

        /// <summary>
        /// Page keys the expand page leaves out.
        /// </summary>
        protected virtual List<string> ExpandPageRemoveKey { get; set; } = new List<string>();

        /// <summary>
        /// Securities recommended in the personal menu: choosing one shows it on the quotation page;
        /// an item without a code is a caption.
        /// </summary>
        protected virtual List<CodeListItem> RecomandItems { get; set; } = new List<CodeListItem>();

        /// <summary>
        /// The risk notice the personal menu opens; none by default.
        /// </summary>
        protected virtual string ZongHeUserAgreeUrl => null;

        /// <summary>
        /// The user manual the personal menu opens; none by default.
        /// </summary>
        protected virtual string HelpManualUrl => null;

        /// <summary>
        /// The edition's notice: offered the first time the title bar shows (it decides whether it
        /// is due) and on demand from the personal menu; none by default.
        /// </summary>
        protected virtual INoticeSpecial NoticeSpecial => null;

        /// <summary>
        /// The entries the expand-trade tab offers, in order: each starts its trade program.
        /// </summary>
        protected virtual List<ExpandTradeInfo> ExpandTradeMenuHeadersKeys { get; set; } = new List<ExpandTradeInfo>();

        /// <summary>
        /// The resource key of the logo drawing the about box shows.
        /// </summary>
        /// <summary>
        /// Whether the personal menu offers the languages the program remembers (simplified and
        /// traditional Chinese), switching the shown texts. Off by default.
        /// </summary>
        protected virtual bool EnableMultiLanguage => false;

        public string DrawingAboutKey { get; set; }

        /// <summary>
        /// The bar's function search box (the function search module's widget, where the host has that
        /// module); an edition may hide it.
        /// </summary>
        protected readonly ContentControl SearchWidget = new ContentControl();

        protected readonly ContextMenu m_personal_context_menu = new ContextMenu();

        protected MenuItem item_about;

        public TitleBarWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            var menu_button = new Button() { Content = "≡", Width = 32 };
            menu_button.Click += (sender, e) =>
            {
                if (m_personal_context_menu.Items.Count == 0)
                    init_menu();
                m_personal_context_menu.PlacementTarget = menu_button;
                m_personal_context_menu.Placement = PlacementMode.Bottom;
                m_personal_context_menu.IsOpen = true;
            };
            foreach (var page in EnablePages)
                _page_tabs.Children.Add(MakePageTab(page));
            var bar = new DockPanel();
            DockPanel.SetDock(menu_button, Dock.Right);
            bar.Children.Add(menu_button);
            SearchWidget.Content = ModuleHost.CreateWidget(WidgetKeys.FunctionSearch);
            DockPanel.SetDock(SearchWidget, Dock.Right);
            bar.Children.Add(SearchWidget);
            bar.Children.Add(_page_tabs);
            Child = bar;
            RoutedEventHandler show_notice = null;
            show_notice = (sender, e) =>
            {
                Loaded -= show_notice;
                NoticeSpecial?.StartShowNoticeWindow();
            };
            Loaded += show_notice;
        }

        /// <summary>
        /// The pages the expand page offers: those given, less the ones this edition removes.
        /// </summary>
        public IEnumerable<string> ExpandPageKeys(IEnumerable<string> keys) => keys.Where(key => !ExpandPageRemoveKey.Contains(key));

        private ToggleButton MakePageTab(string page_name)
        {
            var tab = new ToggleButton() { Content = page_name.GetCurrentLanguageText(), Tag = page_name, Margin = new Thickness(2, 0, 2, 0) };
            if (page_name == PageNames.ExpandTradePage)
            {
                tab.Click += (sender, e) => ShowExpandTradeMenu(tab);
                return tab;
            }
            tab.Click += (sender, e) => ModuleHost.Product.MainWidget.GotoPage(page_name);
            ModuleHost.Product.MainWidget.PageChanged += (sender, e) => tab.IsChecked = (e as PageChangedEventArgs)?.PageName == page_name;
            return tab;
        }

        /// <summary>
        /// The expand-trade tab's menu: one entry a trade program, under its resource text.
        /// </summary>
        private void ShowExpandTradeMenu(ToggleButton tab)
        {
            tab.IsChecked = false;
            var menu = new ContextMenu() { PlacementTarget = tab, Placement = PlacementMode.Bottom };
            foreach (var info in ExpandTradeMenuHeadersKeys)
            {
                var entry = new MenuItem();
                entry.SetResourceReference(HeaderedItemsControl.HeaderProperty, info.resourceKey);
                entry.Click += (sender, e) => StartExpandTrade(info);
                menu.Items.Add(entry);
            }
            menu.IsOpen = menu.Items.Count > 0;
        }

        /// <summary>
        /// Starts an expand-trade entry: the order client for a trade entry, else the entry's
        /// program (its module path and name beside this program, with its parameter). A program
        /// that is not there shows the entry's tip, where it has one.
        /// </summary>
        protected void StartExpandTrade(ExpandTradeInfo info)
        {
            var program = info.type == ExpandTradeType.Trade
                ? trade_commands.XiadanPath
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, info.modulePath ?? string.Empty, info.exeName + ".exe");
            if (File.Exists(program))
            {
                if (info.type == ExpandTradeType.Trade)
                    trade_commands.instance.call_xia_dan(info.strParam, string.Empty, string.Empty);
                else
                    Process.Start(program, info.strParam ?? string.Empty);
            }
            else if (!string.IsNullOrEmpty(info.tipsResourceKey))
            {
                Utility.Instance.ShowModalOKMessage(TryFindResource(info.tipsResourceKey) as string ?? info.tipsResourceKey, "确定", "提示", Window.GetWindow(this), true);
            }
        }

        /// <summary>
        /// Builds the personal menu: the recommended securities, help, the risk notice and about.
        /// Editions add their entries around item_about after calling the base.
        /// </summary>
        protected virtual void init_menu()
        {
            foreach (var item in RecomandItems)
            {
                var entry = new MenuItem() { Header = item.name, IsEnabled = !string.IsNullOrEmpty(item.code) };
                entry.Click += (sender, e) =>
                {
                    ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage);
                    cast_security(new Security(item.market_str, item.code));
                };
                m_personal_context_menu.Items.Add(entry);
            }
            if (!string.IsNullOrEmpty(HelpManualUrl))
                AddLinkMenu("Setting.Help", "DrawingGroup.Help.New", HelpManualUrl, null);
            if (!string.IsNullOrEmpty(ZongHeUserAgreeUrl))
                AddLinkMenu("Setting.RiskNotice", "Geometry.Data", ZongHeUserAgreeUrl, null);
            if (NoticeSpecial != null)
            {
                var notice = MakeMenu("Setting.Notice", "Geometry.Data");
                notice.Click += (sender, e) => NoticeSpecial.ClickShowNoticeWindow();
                m_personal_context_menu.Items.Add(notice);
            }
            if (EnableMultiLanguage)
            {
                var language = MakeMenu("Setting.Language", "Geometry.Data");
                foreach (var (id, name) in new[] { ("zh_cn", "简体中文"), ("zh_tw", "繁體中文") })
                {
                    var entry = new MenuItem() { Header = name };
                    entry.Click += (sender, e) => Weldalio.UI.Theme.Languages.SetLanguage(id);
                    language.Items.Add(entry);
                }
                language.SubmenuOpened += (sender, e) =>
                {
                    foreach (MenuItem entry in language.Items)
                        entry.IsChecked = (string)entry.Header == (Weldalio.UI.Theme.CurrentLanguageID == "zh_tw" ? "繁體中文" : "简体中文");
                };
                m_personal_context_menu.Items.Add(language);
            }
            item_about = MakeMenu("Setting.About", "DrawingGroup.About");
            item_about.Click += (sender, e) =>
            {
                var about = B2BProduct.InstanceFactory.CreateAboutBoxInstance(DrawingAboutKey);
                about.Owner = Window.GetWindow(this);
                about.ShowDialog();
            };
            m_personal_context_menu.Items.Add(item_about);
        }

        /// <summary>
        /// A menu item whose header is the text of a language key beside the icon of a resource
        /// key.
        /// </summary>
        protected MenuItem MakeMenu(string header_key, string icon_key)
        {
            return new MenuItem() { Header = MakeUserMenuItem(header_key, icon_key, 0), Focusable = false, Height = 30 };
        }

        /// <summary>
        /// The header of a menu item: the icon of a resource key, then the text of a language key,
        /// indented by the given margin.
        /// </summary>
        protected FrameworkElement MakeUserMenuItem(string header_key, string icon_key, double indent = 0)
        {
            var icon = new Image() { Width = 16, Height = 16, Margin = new Thickness(indent, 0, 6, 0) };
            if (TryFindResource(icon_key) is Drawing drawing)
                icon.Source = new DrawingImage(drawing);
            var text = new TextBlock() { VerticalAlignment = VerticalAlignment.Center };
            text.SetResourceReference(TextBlock.TextProperty, header_key);
            var header = new StackPanel() { Orientation = Orientation.Horizontal };
            header.Children.Add(icon);
            header.Children.Add(text);
            return header;
        }

        /// <summary>
        /// Adds a menu item that opens an address in the browser, before the given item (at the
        /// end when it is not in the menu).
        /// </summary>
        protected MenuItem AddLinkMenu(string header_key, string icon_key, string url, MenuItem before)
        {
            var item = MakeMenu(header_key, icon_key);
            item.Click += (sender, e) => Process.Start(url);
            var index = before == null ? -1 : m_personal_context_menu.Items.IndexOf(before);
            m_personal_context_menu.Items.Insert(index < 0 ? m_personal_context_menu.Items.Count : index, item);
            return item;
        }

        /// <summary>
        /// Adds a menu item, before the configured item (at the end when it is not in the menu), that opens
        /// a window titled by the configured key and showing the texts of the configured keys, one a line.
        /// </summary>
        protected void AddTextDisplayWindowToSettingMenu(TextDisplayWindowInSettingMenuConfiger config)
        {
            var item = MakeMenu(config.MenuHeaderKey, config.MenuIconKey);
            item.Click += (sender, e) =>
            {
                var panel = new StackPanel() { Margin = new Thickness(20) };
                foreach (var key in config.WinDisplayTextKeys)
                {
                    var text = new TextBlock() { Margin = new Thickness(0, 4, 0, 4) };
                    text.SetResourceReference(TextBlock.TextProperty, key);
                    panel.Children.Add(text);
                }
                var window = new Weldalio.UI.Controls.WeldalioWindow(false, false, false, false)
                {
                    Owner = Window.GetWindow(this),
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    ResizeMode = ResizeMode.NoResize,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    Content = panel,
                };
                window.SetTitleContentByKey(config.WindowTitle);
                window.EnableDragging();
                window.ShowDialog();
            };
            var index = config.RefetBeferMenu == null ? -1 : m_personal_context_menu.Items.IndexOf(config.RefetBeferMenu);
            m_personal_context_menu.Items.Insert(index < 0 ? m_personal_context_menu.Items.Count : index, item);
        }
    }
}
