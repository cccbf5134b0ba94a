using System.Windows;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;

namespace Product.Voyager
{
    /// <summary>
    /// The Voyager product, which VoyagerApplication runs by its type name: it is the parent module
    /// of its shell, the VoyagerMainWidget, which the main window shows.
    /// </summary>
    public class VoyagerProduct : ViewableModule, IProduct
    {
        private VoyagerMainWidget _main_widget;

        public override string WidgetKey => nameof(VoyagerProduct);

        public string DisplayName => VoyagerApplication.ProductName;

        public ProductVersion Version { get; } = new ProductVersion();

        public ProductWidget MainWidget => _main_widget ?? (_main_widget = new VoyagerMainWidget(this));

        public override Widget CreateWidget() => MainWidget;

        public Window CreateMainWindow()
        {
            var window = new WeldalioWindow(true)
            {
                Title = DisplayName,
                Content = MainWidget,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            };
            // The trading client and the helper programs send their WM_COPYDATA messages to the main window.
            window.FuncHandle += _main_widget.RaiseCopyData;
            return window;
        }
    }
}
