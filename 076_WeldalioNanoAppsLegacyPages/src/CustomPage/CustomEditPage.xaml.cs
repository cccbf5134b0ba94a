/*
 * Fills the page's widget box with the module host's loaded modules when the page loads, and
 * clears it again when the page unloads.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.NanoApps.LegacyPages.CustomPages
{
    /// <summary>
    /// CustomEditPage.xaml 的交互逻辑
    /// </summary>
    public partial class CustomEditPage : Page
    {
        public CustomEditPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            widgetBox.ModuleItems = ModuleHost.LoadedModules;
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // The list is dropped on unload, and Page_Loaded assigns it again each time the page
            // loads.
            widgetBox.ModuleItems = null;
        }
    }
}
