using System.Reflection;
using System.Threading.Tasks;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B
{
    /// <summary>
    /// The application of a B2B edition. An edition's ApplicationSpecial derives from it, names its
    /// product and id, may register its own services in Initialize, and starts from its static
    /// RunInstance, which the launcher calls, through RunProduct.
    /// </summary>
    public abstract class B2BApplication : ApplicationCore
    {
        /// <summary>
        /// The full name of the edition's product class, by which the module host finds it.
        /// </summary>
        public abstract string ProductTypeName { get; }

        /// <summary>
        /// The edition's id.
        /// </summary>
        public abstract string ProductId { get; }

        /// <summary>
        /// Runs the edition with the product that ProductTypeName names.
        /// </summary>
        public static void RunProduct(B2BApplication application)
        {
            StartModuleHost(application);
            ModuleHost.RunProduct(application, application.ProductTypeName);
        }

        /// <summary>
        /// Runs the edition with the product that the edition built.
        /// </summary>
        public static void RunProduct(B2BApplication application, IProduct product)
        {
            StartModuleHost(application);
            ModuleHost.RunProduct(application, product);
        }

        /// <summary>
        /// Registers the library's services in the shared context (WeldalioContextHelper, the user's
        /// managers, the nano apps' context), as Voyager's start does before any GetInterface; takes the product's settings
        /// from Product.xml beside the program (among them the sign-in centre's addresses, which AuthCenterB2BManager
        /// reads), keeps the edition's own id over the file's (IsB2BProduct reads it) and gives the core's log lines to the B2B logger (the log file named by the
        /// edition's id), as Voyager's start does; then
        /// hands the data center the B2B application's abilities (compression, cryptography, Base64,
        /// notices, which the library reads through AppAbilityControler) and loads the market table, as
        /// Voyager's InitialDataCenter does; then composes the exported modules, registers the products
        /// of this assembly, the library's widget modules, this assembly's announcement widgets (with their page's web calls)
        /// and the plug-in directors (as Voyager's LoadAssemblysInterface does), and hands the
        /// import page the reader of the other installed programs' watch lists.
        /// </summary>
        private static void StartModuleHost(B2BApplication application)
        {
            WeldalioInterfaceHelper.GetInstance().RegisterInterfaces();
            ProductInfo.Current.Init(System.AppDomain.CurrentDomain.BaseDirectory + "Product.xml", () =>
            {
                ProductInfo.Current.ProductId = application.ProductId;
                Weldalio.Core.Interfaces.LoggerAbilityControl.InitLogger(new LoggerAbility(application.ProductId));
            });
            Weldalio.Core.DataCenter.Current.Initialize(new Weldalio.Api.Quotes.DataCenterSettings { ApplicationAbility = new ApplicationAbility() });
            Weldalio.Core.DataCenter.Current.InitMarketDataService();
            ModuleHost.InjectProct(ModuleHost.GetTypesByInterfaceFromFile<IProduct>(Assembly.GetExecutingAssembly()));
            Weldalio.Widgets.WidgetPluginService.Start(WeldalioContextHelper.WeldalioContext);
            ModuleHost.InjectModules(new[] { typeof(AnnouncementContentModule), typeof(AnnouncementHistoryModule) });
            Weldalio.Sdk.WebIntegration.CefWinformBrowser.RegisterNewDispatch(Weldalio.Sdk.WebIntegration.DispatchType.Announcement, typeof(AnnouncementCefDispatcher));
            RegistPluginDirectors(WeldalioContextHelper.WeldalioContext);
            Weldalio.Sdk.AutoImportWatchList.ProgramsUsersSecuritiesDataSource.GetDataFunc = ProgramWatchListDataSource.GetDatas;
            ModuleHost.start();
        }

        /// <summary>
        /// The library's scanned plug-in directors, then the B2B ones: the scan registers after its await, and a later
        /// director of an id replaces the earlier, so the B2B list (which holds 089's mini chart, trade details and
        /// favourites ids) is registered when the scan's registration is done.
        /// </summary>
        internal static Task RegistPluginDirectors(Weldalio.Context.IWeldalioContext context)
        {
            return Weldalio.Plugins.PluginHelps.RegistPluguins(context).ContinueWith(_ => B2BPluginHelps.RegistPluguins(), TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
