using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.WebIntegration;

namespace Weldalio.NanoApps.LegacyPages
{
    public partial class UsaPage
    {
        private void AddOperationToGrid(Grid grid, int row, int col)
        {
            this.OperationCefWinform = UsaOperationPanel.AddTo(grid, row, col);
        }
    }

    /// <summary>
    /// The US operation web panel that the US page's home grid and the older home page put in a
    /// cell of their grid.
    /// </summary>
    internal static class UsaOperationPanel
    {
        /// <summary>
        /// The panel in the given cell of the home grid. It starts collapsed: the home grid's
        /// visibility handler shows it when the US operation switch is open. On its first showing
        /// it opens the page that the server gives for that switch.
        /// </summary>
        public static CefWinformBrowser AddTo(Grid grid, int row, int col)
        {
            var browser = new CefWinformBrowser { Visibility = Visibility.Collapsed };
            var navigated = false;
            browser.IsVisibleChanged += (sender, e) =>
            {
                var url = OperationSwitches.Instance.GetOperationConfig(OperationSwitches.USAOperationString)?.Url;
                if ((bool)e.NewValue && !navigated && !string.IsNullOrEmpty(url))
                {
                    navigated = true;
                    browser.Navigate(url);
                }
            };
            Grid.SetRow(browser, row);
            Grid.SetColumn(browser, col);
            grid.Children.Add(browser);
            return browser;
        }
    }
}
