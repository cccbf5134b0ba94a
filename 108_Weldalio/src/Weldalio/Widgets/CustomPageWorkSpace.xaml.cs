/*
 * Code-behind for a workspace user control that loads its XAML and hooks its own Loaded and
 * Unloaded events.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    /// <summary>
    /// CustomPageWorkSpace.xaml 的交互逻辑
    /// </summary>
    public partial class CustomPageWorkSpace : UserControl
    {
        public CustomPageWorkSpace()
        {
            // The handlers are attached before InitializeComponent, so they are in place before
            // the control can load.
            Loaded += CustomPageWorkSpace_Loaded;
            Unloaded += CustomPageWorkSpace_Unloaded;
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
