using System.Windows.Controls;

namespace Weldalio.NanoApps.LegacyPages.CustomPage
{
    public partial class CustomPage : Page
    {
        /// <summary>
        /// Only builds the empty grid declared in its XAML; nothing is added here.
        /// </summary>
        public CustomPage()
        {
            InitializeComponent();
        }
    }
}
