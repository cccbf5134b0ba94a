using System.Windows;
using Weldalio.Sdk;
using Weldalio.Sdk.FuturePro;
using Weldalio.Sdk.ModuleModel;

namespace Product.FuturePro
{
    /// <summary>
    /// The FuturePro product, which FutureProApplication runs by its type name. Its main window is
    /// the primary LayoutWindow under LayoutWindowManager, with a FutureProMainWidget as its shell.
    /// </summary>
    public class FutureProProduct : ViewableModule, IProduct
    {
        /// <summary>
        /// The primary window's id, the same at every start, so the window finds its configs again
        /// (users\&lt;account&gt;\MultiScreen\Current\Primary).
        /// </summary>
        public const string PrimaryWindowId = "Primary";

        public override string WidgetKey => nameof(FutureProProduct);

        public string DisplayName => OemManager.Instance.GetTitleName();

        public ProductVersion Version { get; } = new ProductVersion();

        /// <summary>
        /// The shell of the primary window.
        /// </summary>
        public ProductWidget MainWidget => LayoutWindowManager.PrimaryWindow?.MainWidget;

        /// <summary>
        /// Makes the primary layout window with its shell on the start page. When it closes, it asks
        /// its WindowBeforeClosing handlers first, and once closed it leaves LayoutWindowManager.
        /// </summary>
        public Window CreateMainWindow()
        {
            var window = LayoutWindowManager.MakeLayoutWindow(PrimaryWindowId, true);
            window.Title = DisplayName;
            var shell = new FutureProMainWidget(this);
            window.MainWidget = shell;
            window.Content = shell;
            window.Closing += (sender, e) => e.Cancel = window.InvokeWindowBeforeClosing();
            window.Closed += (sender, e) => LayoutWindowManager.RemoveWindow(window);
            shell.GotoPage(FutureProMainWidget.StartPage);
            return window;
        }
    }
}
