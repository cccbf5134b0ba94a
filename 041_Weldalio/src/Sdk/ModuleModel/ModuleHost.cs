using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Weldalio.Sdk.ModuleModel
{
    public delegate void SettingsAppliedHandler();

    /// <summary>
    /// The program's module host. start() composes every module exported as
    /// [Export(typeof(ViewableModule))] from this program and from the Modules folder beside it;
    /// InjectModules and InjectProct add module and product types found by reflection. Widgets
    /// and service objects are then made by key through their modules, and RunProduct starts the
    /// named product.
    /// </summary>
    public static partial class ModuleHost
    {
        /// <summary>
        /// The folder, beside the program, whose assemblies are searched for more modules.
        /// </summary>
        public const string ModulesFolderName = "Modules";

        private static readonly object _lock = new object();
        private static readonly List<Type> _product_types = new List<Type>();
        private static ModuleAccessor _catalog;
        private static ModuleContainer _container;

        private static List<ViewableModule> _loaded_modules;

        /// <summary>
        /// Every module the host knows, in the order they were found. Made on first use, so the
        /// host's other services load without the module types.
        /// </summary>
        public static List<ViewableModule> LoadedModules
        {
            get
            {
                lock (_lock)
                    return _loaded_modules ?? (_loaded_modules = new List<ViewableModule>());
            }
        }

        /// <summary>
        /// The running product, set by RunProduct.
        /// </summary>
        public static IProduct Product { get; private set; }

        public static ModuleHostState Current { get; } = new ModuleHostState();

        /// <summary>
        /// The name of the page the product shows now.
        /// </summary>
        public static string CurrentPageName { get; set; }

        /// <summary>
        /// Resources shared by all widgets (brushes, drawings), merged by widgets that need them
        /// in their own resources.
        /// </summary>
        public static ResourceDictionary SharedResources => SharedResourcesHolder.Resources;

        /// <summary>
        /// Raised by apply_settings after the user changed the program settings.
        /// </summary>
        public static event SettingsAppliedHandler SettingsApplied;

        /// <summary>
        /// Raised when a command was registered, with the object the command belongs to.
        /// </summary>
        public static event Action<object> CommandRegisteredResult;

        public static void apply_settings()
        {
            SettingsApplied?.Invoke();
        }

        public static void RaiseCommandRegistered(object command)
        {
            CommandRegisteredResult?.Invoke(command);
        }

        /// <summary>
        /// Composes the exported modules of this program and of the Modules folder beside it.
        /// Calling it again adds only modules not yet loaded.
        /// </summary>
        public static void start()
        {
            lock (_lock)
            {
                if (_catalog == null)
                {
                    _catalog = new ModuleAccessor();
                    _catalog.add_from_type(typeof(ModuleHost));
                    var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ModulesFolderName);
                    if (Directory.Exists(folder))
                        _catalog.add_from_directory(folder);
                    _container = new ModuleContainer(_catalog);
                }
                foreach (var module in _container.GetExportedValues<ViewableModule>())
                    AddModule(module);
            }
        }

        /// <summary>
        /// Registers module types found by reflection: one instance of each concrete
        /// ViewableModule type whose key is not loaded yet.
        /// </summary>
        public static void InjectModules(IEnumerable<Type> types)
        {
            lock (_lock)
            {
                foreach (var type in types.Where(t => typeof(ViewableModule).IsAssignableFrom(t) && !t.IsAbstract))
                {
                    if (LoadedModules.Any(m => m.GetType() == type))
                        continue;
                    AddModule((ViewableModule)Activator.CreateInstance(type, true));
                }
            }
        }

        /// <summary>
        /// Registers product types, so RunProduct can create a product by its type name.
        /// </summary>
        public static void InjectProct(IEnumerable<Type> types)
        {
            lock (_lock)
            {
                foreach (var type in types.Where(t => typeof(IProduct).IsAssignableFrom(t) && !t.IsAbstract))
                {
                    if (!_product_types.Contains(type))
                        _product_types.Add(type);
                }
            }
        }

        /// <summary>
        /// The concrete types of the assembly that implement or derive from InterfaceType. Types
        /// of the assembly that cannot be loaded are passed over.
        /// </summary>
        public static IEnumerable<Type> GetTypesByInterfaceFromFile<InterfaceType>(Assembly assembly)
        {
            if (assembly == null)
                return Enumerable.Empty<Type>();
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            return types.Where(t => t.IsClass && !t.IsAbstract && typeof(InterfaceType).IsAssignableFrom(t)).ToList();
        }

        /// <summary>
        /// The module with this key, or null.
        /// </summary>
        public static ViewableModule GetViewableModule(ModuleKey key)
        {
            var name = key?.ToString();
            lock (_lock)
                return LoadedModules.FirstOrDefault(m => m.key?.ToString() == name)
                    ?? LoadedModules.FirstOrDefault(m => m.WidgetKey == name);
        }

        /// <summary>
        /// A new widget of the module whose widget key (or key) is given, or null when no module
        /// has it.
        /// </summary>
        public static Widget CreateWidget(string widget_key)
        {
            return FindByWidgetKey(widget_key)?.CreateWidget();
        }

        /// <summary>
        /// The service object (or widget) of the module whose widget key is given.
        /// </summary>
        public static object CreateObject(string widget_key)
        {
            return FindByWidgetKey(widget_key)?.CreateObject();
        }

        /// <summary>
        /// A trading screen part, made by the module registered under the trade widget key.
        /// </summary>
        public static UIElement CreatTradeWidget(string trade_widget_key)
        {
            return FindByWidgetKey(trade_widget_key)?.CreateUIElement();
        }

        /// <summary>
        /// Creates the product named by its full type name, makes it the running product and runs
        /// the application with its main window until the application shuts down.
        /// </summary>
        public static void RunProduct(Application application, string product_type_name)
        {
            RunProduct(application, CreateProduct(product_type_name));
        }

        /// <summary>
        /// Makes the product that the caller built the running product and runs the application
        /// with its main window until the application shuts down.
        /// </summary>
        public static void RunProduct(Application application, IProduct product)
        {
            Product = product;
            Jalsavan.Sdk.AppService.RegisterService(new Weldalio.Core.BratenorService());
            var selfStock = new FuturesSelfStock();
            Jalsavan.Sdk.AppService.RegisterService<ISelfStockFun>(selfStock);
            selfStock.SubscribeEvents(Weldalio.PPC.PersonalizedPushChannel.Instance.PPCAggragetorEvent);
            new Weldalio.Sdk.Custom.Personal.PersonalNotification();
            Weldalio.Core.DataCenter.Current.LoginSuccessed += StartSignedInServicesOnce;
            application.Run(product.CreateMainWindow());
        }

        /// <summary>
        /// At the main session's first sign-in: RafatorCenter's big-deal session (it signs in with the
        /// signed-in user's pack, BratenorService's) and the weekly refresh of the buy/sell points.
        /// </summary>
        private static void StartSignedInServicesOnce(string[] server_tags)
        {
            Weldalio.Core.DataCenter.Current.LoginSuccessed -= StartSignedInServicesOnce;
            Weldalio.New.RafatorCenter.Current.Start();
            TradePointManager.instance.StartWeeklyBsHistoryRefresh();
        }

        /// <summary>
        /// Creates the product from the injected product types, else from the loaded assemblies.
        /// </summary>
        public static IProduct CreateProduct(string product_type_name)
        {
            Type type;
            lock (_lock)
                type = _product_types.FirstOrDefault(t => t.FullName == product_type_name);
            type = type ?? AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(product_type_name, false))
                .FirstOrDefault(t => t != null);
            if (type == null || !typeof(IProduct).IsAssignableFrom(type))
                throw new InvalidOperationException("No product type " + product_type_name + " is loaded.");
            return (IProduct)Activator.CreateInstance(type, true);
        }

        private static ViewableModule FindByWidgetKey(string widget_key)
        {
            lock (_lock)
                return LoadedModules.FirstOrDefault(m => m.WidgetKey == widget_key)
                    ?? LoadedModules.FirstOrDefault(m => m.key?.ToString() == widget_key);
        }

        private static void AddModule(ViewableModule module)
        {
            if (!LoadedModules.Any(m => m.GetType() == module.GetType()))
                LoadedModules.Add(module);
        }
    }

    /// <summary>
    /// Made on first use only, so the host itself needs no WPF resources to load.
    /// </summary>
    internal static class SharedResourcesHolder
    {
        internal static readonly ResourceDictionary Resources = new ResourceDictionary();
    }

    /// <summary>
    /// The host as seen from a running product: ModuleHost.Current.Product is the product.
    /// </summary>
    public sealed class ModuleHostState
    {
        public IProduct Product => ModuleHost.Product;
    }
}
