/*
 * Starts the Voyager WPF desktop product. RunInstance sets up tools, interface registrations,
 * proxy, exception handlers, settings, logging, theme, module host, HTTP, auth and data center in
 * a fixed order. It then signs in and hands control to ModuleHost.RunProduct only if the sign-in
 * succeeds. Whether or not it succeeds, RunInstance then saves the IClawEntry, sends a close
 * notice over the pipe service, stops performance monitoring and terminates its own process. The
 * steps share static singletons such as ProductInfo.Current, DataCenter.Current, NewProtocol and
 * ToolSet.Current. OnStartup is a separate path, run from the Application Startup event, that sets
 * up Microsoft ad tracking.
 */
using Weldalio.Api.Quotes;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Context;
using Weldalio.ContextImpl;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Core.Proxy;
using Weldalio.Infrastructure.HttpClients;
using Weldalio.Measurablity;
using Weldalio.Plugins;
using Weldalio.Sdk;
using Weldalio.Sdk.Internals;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Sylelia;
using Weldalio.Sdk.Util;
using Weldalio.Tool;
using Weldalio.UI;
using Weldalio.UI.Theming;
using Weldalio.Util;
using Weldalio.Widgets;
using PrefabComponent;
using Product.Voyager.Abiliity;
using Product.Voyager.WeldalioContext;
using Product.Voyager.WeldalioContext.DataAccessor;
using Product.Voyager.InitOperation;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Xml.Linq;
using Logger = Weldalio.Core.Protocols.Logger;
using ApmReport = Weldalio.Sdk.ApmReport;

namespace Product.Voyager
{
    public class VoyagerApplication : Application
    {
        /// <summary>
        /// Drawing dictionaries, passed to Theme.Init as its first array.
        /// </summary>
        private static string[]? AppDrawingPaths = new string[]
            {
                "pack://Application:,,,/Weldalio;component/Drawings/Drawings.xaml",
                "pack://Application:,,,/Weldalio;component/Drawings/ModuleSvg.xaml",
                "pack://Application:,,,/Weldalio;component/Drawings/ThemeDrawings.xaml",
                "pack://Application:,,,/Weldalio;component/Drawings/ThemeDrawingsConst.xaml",
            };
        /// <summary>
        /// Local style dictionaries; InitTheme appends PrefabComponent's default style paths after
        /// these, so the local ones come first in the array Theme.Init receives.
        /// </summary>
        private static string[]? AppDefaultStylePaths = new string[]
        {

                 "pack://application:,,,/Weldalio;component/ThemeModuleStyles.xaml",
                "pack://application:,,,/Weldalio;component/ThemeControlStyles.xaml"
                , "pack://application:,,,/Weldalio;component/Resources/PluginStyles.xaml",
                "pack://application:,,,/Weldalio;component/WeldalioUI.xaml",
                "pack://application:,,,/Weldalio;component/WidgetBoxStyle.xaml",
        };

        public static string ProductName { get; } = "远航版";

        /// <summary>
        /// Written into ProductInfo.Current and used as a folder name in the TelnoRex temp path.
        /// </summary>
        public static string ProductId { get; } = "WeldalioB2C";

        /// <summary>
        /// Passed as AppId to HttpClientFactory and echoed in its success log.
        /// </summary>
        public const string DNSAppId = "<dns-app-id>";

        /// <summary>
        /// Type name handed to ModuleHost.RunProduct once sign-in succeeds.
        /// </summary>
        public const string ProductTypeName = "Product.Voyager.VoyagerProduct";

        /// <summary>
        /// Only subscribes OnStartup, so the ad tracking setup runs when the Startup event is
        /// raised, not during construction.
        /// </summary>
        public VoyagerApplication()
        {
            Startup += OnStartup;
        }

        public static void RunInstance(string[] args)
        {
            // Runs first so the ToolSet members are in place before any later step.
            InjectInfrastructure();

            RegisterAppInterfaces(Singleton<WeldalioInterfaceFactory>.GetInstance());
            WeldalioInterfaceHelper.GetInstance().RegisterInterfaces();
            // Constructing a WPF Application sets Application.Current, which the handler
            // subscription below dereferences, so this line must come before it.
            var productApplication = new VoyagerApplication();
            ProxyProvider.InitHttpAutoConfigProxy();

            Current.DispatcherUnhandledException += ProductHelpers.FinalHandler;
            TaskScheduler.UnobservedTaskException += ProductHelpers.TaskExceptionHandler;

            ProductInfo.Current.ProductId = ProductId;
            // Path.GetTempPath ends with a separator, so the result is the temp folder followed by
            // "Weldalio\WeldalioB2C\" and the executable version, with no trailing separator.
            TelnoRex.LocalFilePath = Path.GetTempPath() + @"Weldalio\" + ProductId + "\\" +
                                    WeldalioHelper.GetExeVersion();
            LoadAssemblysInterface();
            LoadSoftSettings();
            var path = AppDomain.CurrentDomain.BaseDirectory + "Product.xml";
            // ProductInfo.Current.ProductName is read whenever Init invokes this action, not when
            // the lambda is created.
            Action action = new Action(() =>
            {
                LoggerAbilityControl.InitLogger(new LoggerAbility(ProductInfo.Current.ProductName));
            });
            ProductInfo.Current.Init(path, action);

            AppDomain.CurrentDomain.UnhandledException += ProductHelpers.FinalHandlerFromUnUIThread;

            // Theme and language resources go into this application's Resources before the init
            // operation and the module host start.
            InitTheme(productApplication.Resources);

            InitOperation.InitOperation.Init(args);


            // Module host, HTTP factory, auth center and data center must all be ready before
            // SignInAsync, which calls AuthCenter.AuthAsync and DataCenter.Current.TryStartAsync.
            ModuleHost.start();
            HttpClientFactoryInit();
            InitialAuthCenter();
            InitialDataCenter();
            // Task.Run moves the async sign-in onto the thread pool, so its awaits resume there
            // while this thread blocks on the result.
            if (Task.Run(SignInAsync).GetAwaiter().GetResult())
            {
                ModuleHost.RunProduct(Current, ProductTypeName);
            }

            // Shutdown sequence, reached both after RunProduct returns and after a failed sign-in;
            // the null-conditional skips Save when no IClawEntry resolves.
            WeldalioContextHelper.WeldalioContext.GetInterface<Weldalio.Context.IClawEntry>()?.Save();
            // Wait blocks until the close notice is sent; a failure there surfaces as an
            // AggregateException before the remaining shutdown steps.
            Task.Run(() => PipeServiceHost.Instance.SendCommandAsync("notify", "Close")).Wait();
            ApmReport.PerformanceMonitor.Stop();
            HxDaemonManager.ClearCacheInstruction();
            // TerminateProcess ends the process at once with exit code 0, so nothing placed after
            // this call would run.
            WinApi.TerminateProcess(WinApi.GetCurrentProcess(), 0);
        }

        public void OnStartup(object sender, StartupEventArgs e)
        {
            // Nothing happens when no Microsoft UED wrapper is registered; a UETInit result of 0
            // is success, and any other value is logged at Info level with the flag.
            if (AdTrackingService.Instance.TryGetAdWrapper<IMicrosoftAdTrackingWrapper>(AdServiceProvider.MicrosoftUED, out var microsoftAdTrackingWrapper))
            {
                var result = microsoftAdTrackingWrapper.UETInit("WeldalioSoft", microsoftAdTrackingWrapper.UEDProductId, microsoftAdTrackingWrapper.UEDTagId);
                if (result == 0)
                {
                    Logger.Info("UetSdkWrapper init success");
                }
                else
                {
                    Logger.Info($@"UetSdk init Failed! InitFlag: {result}");
                }
            }
        }

        private static void InitTheme(ResourceDictionary appResources)
        {
            // Theme sources are read from a local directory, and the style array is the local
            // paths followed by the PrefabComponent paths.
            Theme.SourceType = ThemeSourceType.LocalDirectory;
            var paths = AppDefaultStylePaths.Concat(PrefabComponent.Resource.InitializeResource.AppDefaultStylePaths);
            Theme.Init(AppDrawingPaths, paths.ToArray());

            LanguageManager.Current.Init(false);

            // 理论上有外部样式的情况, 外部的样式表应该晚于应用初始化加载
            // 否则本地样式表加载将会把外部样式表覆盖
            // 所以这个方法需放到外部样式表加载之前执行
            WeldalioLanguageControler.Current.AddLanguePath();

            // The stored theme name, language type, base font size and font weight together select
            // the resources ApplyTo writes into appResources.
            var themeName = ThemeManager.Current.GetValue(ThemeConfigKeys.ThemeName);
            var language = LanguageManager.GetLanguageType();
            var customBaseSize = LanguageManager.Current.GetValue(LanguageConfigKeys.BaseFontSize);
            var customFontWeight = LanguageManager.Current.GetValue(LanguageConfigKeys.FontWeight);
            var scheme = Theme.CloneColorScheme(themeName);

            Theme.ThemeManager.ApplyTo(appResources, themeName, scheme, language, customBaseSize, customFontWeight);


        }

        private static void LoadSoftSettings()
        {
            // The soft-link check runs before the global settings are applied.
            SetSoftLink();
      
            ProductHelpers.ApplyGlobalSetting();
        }

        private static void SetSoftLink()
        {
            // Only the existence of this flag file under the users folder matters; its content is
            // never read, and its presence switches WPF rendering for the whole process to
            // software only.
            var softLinkFlag = AppDomain.CurrentDomain.BaseDirectory + @"users\" + ProductHelpers.SoftLinkName;
            if (File.Exists(softLinkFlag))
            {
                RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
                Logger.Info("切换为软链接模式");
            }
        }

        private static void InitialNormal()
        {
            // Registers the product name and app credentials with the auth center, with
            // LoginPostLogToApmService as its log sink.
            AuthCenter.Initial(ProductName,
                new AuthAppInfo()
                {
                    Appid = "<auth-app-id>",
                    EncryptedKey = "<encrypted-key>",
                    InitialValue = "<initial-value>",
                },
                LoginPostLogToApmService.Intance
            );

        }

        private static void InitialAuthCenter()
        {
            InitialNormal();
        }

        /// <summary>
        /// Initialize must run with its settings before the market data service starts and the sort
        /// dispatcher registers with DataCenterService.
        /// </summary>
        private static void InitialDataCenter()
        {
            var settings = new DataCenterSettings();
            settings.ApplicationAbility = new ApplicationAbility();
            DataCenter.Current.Initialize(settings);
            DataCenter.Current.InitMarketDataService();
            RegisterDispatcher();

            // Plugin SDKs load from the PluginSdks folder beside the executable, before the prefab
            // library is initialized on the shared context.
            PluginLoadersHelper.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PluginSdks"));
            PrefabComponent.PrefabLibraryClass.Initialize(WeldalioContextImpl.GetInstance());
        }

        /// <summary>
        /// Signs in before the main widget, which reads the signed-in token, is made: the active account
        /// of the saved history (its password kept in Base64), else the guest account of this machine.
        /// The token becomes the current one and the data center starts its sessions on it. False, with
        /// the reason logged, where the sign-in or the data center's start fails.
        /// </summary>
        private static async Task<bool> SignInAsync()
        {
            // The history file holds URL-safe Base64 of UTF-8 XML; when the file is absent, the
            // history stays as NewProtocol already holds it.
            var history = NewProtocol.UserRecordHistory;
            if (File.Exists(NewProtocol.UserHistoryMD5Path))
            {
                var text = AppAbilityControler.Base64.Decode(Base64Type.URLSafe, File.ReadAllText(NewProtocol.UserHistoryMD5Path));
                history.ImportConfig(XElement.Parse(Encoding.UTF8.GetString(text)));
            }
            var record = history.GetActiveUser();
            string password;
            if (record != null)
            {
                // An active user's saved password is standard Base64 of ASCII bytes, while the
                // guest record's password is used as stored.
                password = Encoding.ASCII.GetString(Convert.FromBase64String(record.SavedPassword));
            }
            else
            {
                record = await history.GetGuestUser();
                password = record.SavedPassword;
            }
            NewProtocol.UserName = record.InputedUserName;
            NewProtocol.Password = password;
            var token = await AuthCenter.AuthAsync(new AuthLoginTokenV1 { Account = record.InputedUserName, AccountToken = password });
            if (token == null)
            {
                // Only the last auth error message is logged; the method returns false without
                // touching the current token.
                Logger.Error("sign-in failed: " + AuthCenter.ErrorMessage.LastOrDefault());
                return false;
            }
            // Both NewProtocol and the data center keep the token, and the data center starts its
            // sessions only after receiving it.
            NewProtocol.CurrentToken = token;
            DataCenter.Current.UserToken = token;
            if (!await DataCenter.Current.TryStartAsync())
            {
                Logger.Error("the data center did not start");
                return false;
            }
            return true;
        }

        private static void RegisterDispatcher()
        {
            // The sort dispatcher registers under the string form of ApiGuids.Sort and under its
            // own Name.
            var sortDispatcher = new SubdivideBlockDispatcher();
            DataCenterService.Current.RegisterApi(ApiGuids.Sort.ToString(), sortDispatcher.Name, sortDispatcher);
        }

        /// <summary>
        /// Finds the IProduct types in this executable's assembly and injects them into the module
        /// host, then starts the widget plugin service and registers plugins on the shared context.
        /// </summary>
        public static void LoadAssemblysInterface()
        {
            ModuleHost.InjectProct(ModuleHost.GetTypesByInterfaceFromFile<IProduct>(Assembly.GetExecutingAssembly()));
            WidgetPluginService.Start(WeldalioContextImpl.GetInstance());
            PluginHelps.RegistPluguins(WeldalioContextImpl.GetInstance());
        }


        private static void HttpClientFactoryInit()
        {
            // A failure here is logged and reported to APM but not rethrown, so startup goes on
            // without an initialized HTTP factory.
            try
            {
                HttpClientFactory.Instance.Init(new HttpClientFactoryOptions()
                {
                    AppId = DNSAppId,
                    AppVersion = AppHelpers.GetExeVersion()
                });
                Logger.Info("HttpClientFactory Init Success! Appid:" + DNSAppId + "; Version:" + AppHelpers.GetExeVersion());
            }
            catch (Exception ex)
            {
                Logger.Error($"HttpClientFactoryInit Error! Ex Type:{ex.GetType()} Msg:{ex.Message} StackTrace:{ex.StackTrace}");
                Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Weldalio.Sdk.Apm.WidgetStatisticInfo() { WidgetName = "VoyagerProduct", Business = "HttpClientFactory" }, ex);
            }

        }

        /// <summary>
        /// Voyager's own services, added first, so the SDK registration that follows cannot
        /// replace them.
        /// </summary>
        private static void RegisterAppInterfaces(WeldalioInterfaceFactory factory)
        {
            // Each resolver defers to Singleton<T>.GetInstance instead of constructing its
            // service.
            factory.AddInterfaceResolver<Weldalio.Context.ILogger>(() =>
            {
                return Singleton<Weldalio.Context.Logger>.GetInstance();
            });

            factory.AddInterfaceResolver<IFunctionCommand>(() =>
            {
                return Singleton<FunctionCommand>.GetInstance();
            });

            factory.AddInterfaceResolver<ILeftSideBarCommand>(() =>
            {
                return Singleton<LeftSideBarCommand>.GetInstance();
            });

            factory.AddInterfaceResolver<ILoginCommand>(() =>
            {
                return Singleton<LoginCommand>.GetInstance();
            });

            factory.AddInterfaceResolver<IPageCommand>(() =>
            {
                return Singleton<PageCommand>.GetInstance();
            });

            factory.AddInterfaceResolver<IPluginCommand>(() =>
            {
                return Singleton<PluginCommand>.GetInstance();
            });

            factory.AddInterfaceResolver<ISupportCommand>(() =>
            {
                return Singleton<SupportCommand>.GetInstance();
            });

            factory.AddInterfaceResolver<ISystemSettingCommand>(() =>
            {
                return Singleton<SystemSettingCommand>.GetInstance();
            });

            factory.AddInterfaceResolver<IVersionCommand>(() =>
            {
                return Singleton<VersionCommand>.GetInstance();
            });
            factory.AddInterfaceResolver<IAppInfo>(() => Singleton<AppInfo>.GetInstance());
            // RunInstance resolves IClawEntry at shutdown to call Save.
            factory.AddInterfaceResolver<IClawEntry>(() => Singleton<ClawEntry>.GetInstance());
        }

        /// <summary>
        /// 使用本地公私有库，需要再进入主流程前装配ToolSet类的属性。
        /// </summary>
        private static void InjectInfrastructure()
        {
            // The ToolSet logger, BratenorControl and performance monitor are assigned here,
            // before RunInstance's other steps use ToolSet.
            ToolSet.Current.Logger = new Utils.Logger();
            ToolSet.Current.BratenorControl = new BratenorControl();
            ToolSet.Current.PerformanceMonitor = new PerformanceMonitor();
        }
    }
}
