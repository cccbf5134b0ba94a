using System.Reflection;
using System.Windows;
using Weldalio.Sdk.ModuleModel;

namespace Product.FuturePro
{
    /// <summary>
    /// The FuturePro application, which the 077 launcher runs: it composes the modules and runs the
    /// product that ProductTypeName names through the module host.
    /// </summary>
    public class FutureProApplication : Application
    {
        public const string ProductTypeName = "Product.FuturePro.FutureProProduct";

        public static void RunInstance()
        {
            var application = new FutureProApplication();
            ModuleHost.InjectProct(ModuleHost.GetTypesByInterfaceFromFile<IProduct>(Assembly.GetExecutingAssembly()));
            ModuleHost.start();
            ModuleHost.RunProduct(application, ProductTypeName);
        }
    }
}
