/*
 * Code-behind for a WPF page whose constructor just builds the content declared in its XAML.
 */
using System.Windows.Controls;

namespace Weldalio.NanoApps.LegacyPages.CustomPages
{
    public partial class CustomPage : Page
    {
        public CustomPage()
        {
            InitializeComponent();
        }
    }
}
