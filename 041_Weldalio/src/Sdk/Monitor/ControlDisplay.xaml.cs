/*
 * Switches among three display pages: a clicked button's string Tag names the page to show, and
 * each page whose Name differs is collapsed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk.Monitor
{
    /// <summary>
    /// ControlDisplay.xaml 的交互逻辑
    /// </summary>
    public partial class ControlDisplay : UserControl
    {
        public ControlDisplay()
        {
            InitializeComponent();
        }

        public void ButtonOnClick(object sender, RoutedEventArgs e)
        {
            // A tag that matches none of the three names collapses all of them. A non-Button
            // sender, or a Tag that is null, empty or not a string, leaves visibility unchanged.
            if (sender is Button button && button.Tag is string tag && !string.IsNullOrEmpty(tag))
            {
                ShowControlPage(ButtonDisplayPage, tag);
                ShowControlPage(InputDisplayPage, tag);
                ShowControlPage(TipDisplayPage, tag);
            }
        }

        private void ShowControlPage(UserControl displayPage, string pageName)
        {
            displayPage.Visibility = displayPage.Name == pageName ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
