using System.Reflection;
using System.Windows;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Widgets;

namespace Product.FuturePro
{
    /// <summary>
    /// The FuturePro application, which the 077 launcher runs: it registers the library's services in
    /// the shared context and hands the data center its settings, as the other products' starts do,
    /// then composes the modules and runs the product that ProductTypeName names through the module host.
    /// </summary>
    public class FutureProApplication : Application
    {
        public const string ProductTypeName = "Product.FuturePro.FutureProProduct";

        public static void RunInstance()
        {
            var application = new FutureProApplication();
            WeldalioInterfaceHelper.GetInstance().RegisterInterfaces();
            Weldalio.Core.DataCenter.Current.Initialize(new Weldalio.Api.Quotes.DataCenterSettings());
            ModuleHost.InjectProct(ModuleHost.GetTypesByInterfaceFromFile<IProduct>(Assembly.GetExecutingAssembly()));
            ModuleHost.start();
            // The library's widget modules (the start page's futures list among them), as the
            // other products' starts register them.
            WidgetPluginService.Start(WeldalioContextHelper.WeldalioContext);
            ModuleHost.RunProduct(application, ProductTypeName);
        }
    }
}
