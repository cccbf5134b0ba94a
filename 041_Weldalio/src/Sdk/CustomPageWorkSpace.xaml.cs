/*
 * WPF user control that builds its XAML-declared elements and subscribes to its own Loaded and
 * Unloaded events, whose handlers take no action.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk
{
    /// <summary>
    /// CustomPageWorkSpace.xaml 的交互逻辑
    /// </summary>
    public partial class CustomPageWorkSpace : UserControl
    {
        public CustomPageWorkSpace()
        {
            // Subscribed before InitializeComponent, so both handlers are attached before the
            // first load.
            this.Loaded += CustomPageWorkSpace_Loaded;
            this.Unloaded += CustomPageWorkSpace_Unloaded;
            InitializeComponent();
        }

        private void CustomPageWorkSpace_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void CustomPageWorkSpace_Loaded(object sender, RoutedEventArgs e)
        {
        }

    }
}
