/*
 * Code-behind for a user control that opens a popup on a mouse-up over the more button and closes
 * it on a mouse-up over an item border.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.DrawLineTool.MVVM
{
    /// <summary>
    /// PeriodsSelectedCtl.xaml 的交互逻辑
    /// </summary>
    public partial class PeriodsSelectedCtl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public PeriodsSelectedCtl()
        {
            InitializeComponent();
        }

        private void MoreButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.MorePopup.IsOpen = true;
            // Reassigned on every open, so the popup binds to the control's current data context.
            this.MorePopup.DataContext = DataContext;
        }

        private void ItemBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.MorePopup.IsOpen = false;
        }
    }
}
