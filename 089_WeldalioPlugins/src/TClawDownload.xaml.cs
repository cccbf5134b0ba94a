/*
 * Code-behind for the TClaw download view: it sets the view model as the binding source, and on
 * first load it reads the launcher config and then runs the view model's download, install and
 * launch sequence. The Cancel and Restart buttons hand straight off to the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Plugins
{
    public partial class TClawDownload : UserControl
    {
        private readonly TClawDownloadViewModel _vm = new TClawDownloadViewModel();

        public TClawDownload()
        {
            InitializeComponent();
            TClawBrowser.EnableHttps = false;
            DataContext = _vm;
            Loaded += TClawDownload_Loaded;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e) => _vm.Cancel();

        private void RestartButton_Click(object sender, RoutedEventArgs e) => _vm.Restart();

        private async void TClawDownload_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first means the sequence runs once, even though WPF raises Loaded
            // again each time the control re-enters the visual tree.
            Loaded -= TClawDownload_Loaded;
            // The config is loaded before RunAsync because every stage reads its paths and URLs
            // from LauncherConfig.
            LauncherConfig.Load();
            await _vm.RunAsync();
        }
    }
}
