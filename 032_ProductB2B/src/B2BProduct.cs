using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Context.Misc;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;

namespace Product.B2B
{
    /// <summary>
    /// The product of a B2B edition, which the edition's ApplicationSpecial runs. The edition hands
    /// it its instance factory; from it the product makes the edition's settings (Config, TabConfig,
    /// PublicKeys, which the product's code reads through these statics), its login box, title bar
    /// and shell. The application starts on the login window; once the user has signed in, the main
    /// window (title bar over the shell) replaces it on the edition's default page.
    /// </summary>
    public abstract class B2BProduct : ViewableModule, IProduct
    {
        private MainWidget _main_widget;
        private TitleBarWidget _title_bar;

        public static B2BInstanceFactory InstanceFactory { get; private set; }

        public static IConfig Config { get; private set; }

        public static EnableTabConfig TabConfig { get; private set; }

        public static PublicKeysConfig PublicKeys { get; private set; }

        public static OperationInfoHelper OperationInfoHelper { get; } = new OperationInfoHelper();

        public static B2BWatchListService B2BWatchListService { get; } = new B2BWatchListService();

        protected B2BProduct(B2BInstanceFactory instance_factory)
        {
            InstanceFactory = instance_factory;
            Config = instance_factory.CreateSpecialConfigInstance();
            Config.Initialize();
            Helpers.SpecialConfigMap = Config.SpecialConfigMap;
            TabConfig = instance_factory.CreateEnableTabConfigInstance();
            PublicKeys = instance_factory.CreateRsaPublicKeyConfigInstance();
        }

        public abstract string DisplayName { get; }

        /// <summary>
        /// The edition's captions of the web-app categories, by app type; they replace the shared
        /// captions of those types. None by default.
        /// </summary>
        protected virtual Dictionary<int, string> ReplaceApptype => null;

        /// <summary>
        /// The edition's web apps, matched by id with the shared system apps: an entry without a
        /// name takes that app out, any other replaces it (or is added). None by default.
        /// </summary>
        protected virtual List<WebAppItem> ReplaceWebAppItems => null;

        /// <summary>
        /// Registers the edition's own web-page dispatchers with the browser, before any page is
        /// made. None by default.
        /// </summary>
        protected virtual void RegisterSepcialCefDispatch()
        {
        }

        /// <summary>
        /// Puts the edition's web-app categories and apps into the shared web-app data.
        /// </summary>
        public void ApplyWebApps(IWebAppsData data)
        {
            if (data == null)
                return;
            if (ReplaceApptype != null)
            {
                data.AppType = data.AppType ?? new Dictionary<int, string>();
                foreach (var pair in ReplaceApptype)
                    data.AppType[pair.Key] = pair.Value;
            }
            if (ReplaceWebAppItems != null)
            {
                data.SysAppList = data.SysAppList ?? new List<WebAppItem>();
                foreach (var item in ReplaceWebAppItems)
                {
                    data.SysAppList.RemoveAll(app => app.id == item.id);
                    if (item.name != null)
                        data.SysAppList.Add(item);
                }
            }
        }

        public override string WidgetKey => GetType().FullName;

        public ProductVersion Version { get; } = new ProductVersion();

        public ProductWidget MainWidget => _main_widget ?? (_main_widget = InstanceFactory.CreateMainWidgetInstance(this));

        public TitleBarWidget TitleBar => _title_bar ?? (_title_bar = InstanceFactory.CreateTitleBarWidgetInstance(this));

        /// <summary>
        /// The login window while the user signs in; other windows of the sign-in take it as owner.
        /// </summary>
        public Window LoginWindow { get; private set; }

        public override Widget CreateWidget() => MainWidget;

        /// <summary>
        /// Whether the program was installed today (its file was written today).
        /// </summary>
        public static bool IsTodayInstall()
        {
            var program = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location;
            return File.Exists(program) && File.GetCreationTime(program).Date == DateTime.Today;
        }

        /// <summary>
        /// The login window, which the application starts on (the main window, after the sign-in, takes
        /// the order client's messages); first the B2B session and commands with
        /// the order client, the news requests (which give the items the B2B page links), the watch
        /// list's column schemes kept here, the user's watch groups (BlockStockB2B, read at the sign-in), the edition's web-page dispatchers and web apps are put in place.
        /// </summary>
        public Window CreateMainWindow()
        {
            trader_instance.instance = new TradeInstanceB2B();
            trade_commands.instance = new TradeCommandsB2B();
            NewsCenter.Instanse = new NewsRequestB2B();
            NewProtocol.GroupHeader = new FavoriteHeaderSyncImplB2B();
            var block_stock = new BlockStockB2B();
            Jalsavan.Sdk.AppService.RegisterService<IBlockStockFun>(block_stock);
            block_stock.SubscribeEvents(Weldalio.PPC.PersonalizedPushChannel.Instance.PPCAggragetorEvent);
            RegisterSepcialCefDispatch();
            ApplyWebApps(WeldalioContextHelper.WeldalioContext?.MiscHelper?.WebAppsData);
            var login_box = InstanceFactory.CreateLoginBoxInstance();
            login_box.LoginSuccess += (sender, e) => ShowMainWindow();
            login_box.LoginSuccess += (sender, e) => _ = block_stock.Start();
            LoginWindow = new WeldalioWindow()
            {
                Title = DisplayName,
                Content = login_box,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            };
            return LoginWindow;
        }

        private void ShowMainWindow()
        {
            var shell = new DockPanel();
            DockPanel.SetDock(TitleBar, Dock.Top);
            shell.Children.Add(TitleBar);
            // The edition's status bar (index quotes, ads, server pings) under the pages, at the height Voyager's
            // main widget gives its own.
            var status_bar = new StatusBarWidget { Height = 26 };
            DockPanel.SetDock(status_bar, Dock.Bottom);
            shell.Children.Add(status_bar);
            shell.Children.Add(MainWidget);
            var main_window = new WeldalioWindow(true)
            {
                Title = DisplayName,
                Content = shell,
                WindowState = WindowState.Maximized,
            };
            Application.Current.MainWindow = main_window;
            main_window.FuncHandle += ReceiveCopyData;
            main_window.Show();
            trader_instance.instance.handle_mainwindow = main_window.GetWin32Handle();
            LoginWindow.Close();
            LoginWindow = null;
            MainWidget.GotoPage(Config.DefaultPage);
            _ = B2BWatchListService.OnFinanceAccountOrWatchListAccountLogInAsync();
            _ = GridHeaderSchemeManager.Instance.InitConfigAsync();
            // The push client of the message center, on the servers the passport names.
            var notification_server = PassportParser.Current.NotificationServer;
            if (Config.EnableNotificationServer && notification_server != null)
            {
                Weldalio.Sdk.NotificationClient.Current = new NotificationClientToB(notification_server.URL);
                Weldalio.Sdk.NotificationClient.Current.Start(DomainNameParser.Instance.GetIpsPortsByAddress(notification_server.Address, notification_server.Port), null);
            }
            // The announcements in force pop up over the main window, where the edition enables them.
            if (Config.EnableAnnouncement)
                AnnouncementManager.Instanse.ShowEffectiveAnnouncementWindow();
        }

        /// <summary>
        /// The order client's messages to the main window: its sign-in report goes to the B2B session, and its
        /// window becomes its account's in the in-quote trading (whose pages are told the account); its replies
        /// and pushes go to the in-quote trading's request centre.
        /// </summary>
        private static void ReceiveCopyData(int hWnd, int type, CopyData.COPYDATASTRUCT_C_SHARP_EX data)
        {
            int kind = type & IntradeConst.CPYDATA_TYPE_MASK;
            if (kind == IntradeConst.CPYDATA_LOGIN_PASS && trader_instance.instance is TradeInstanceB2B session)
            {
                session.ReceiveLoginReport(hWnd, data.lpData);
                var account = session.account_trade_code;
                if (string.IsNullOrEmpty(account))
                    return;
                IntradeAccountManager.Instanse.AddAccount(account, hWnd);
                IntradeState.Current.SetAccount(account);
                IntradeProtocol.AccountChanged?.Invoke(session, new AccountChangedEventArgs(account));
            }
            else if (kind == IntradeConst.CPYDATA_YH_TRANS_DATA)
            {
                IntradeProtocol.Current.Receive(data.lpData);
            }
            else if (kind == IntradeConst.CPYDATA_HQ_DATA_XML)
            {
                XDRequestManager.Instance.Receive(data.lpData);
            }
        }
    }
}
