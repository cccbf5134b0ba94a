/*
 * Lists the items from a collection it is given and turns each checkbox's check or uncheck into an
 * event that carries that checkbox's Content as a string.
 */
using Weldalio.DrawLineLib;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Weldalio.UI.Theming.Themes.Basic.Skeleton.ChartControl
{
    public partial class CheckableItemsPopup : Popup
    {
        public event Action<string> ItemCheckedEventHandler;
        public event Action<string> ItemUnCheckedEventHandler;

        public CheckableItemsPopup()
        {
            InitializeComponent();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var content = sender as CheckBox;
            // The reported string is whatever ToString gives for the checkbox's Content, so
            // listeners identify the item by its content rather than by the item object.
            var contentStr = content.Content.ToString();
            ItemCheckedEventHandler?.Invoke(contentStr);
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            var content = sender as CheckBox;
            var contentStr = content.Content.ToString();
            ItemUnCheckedEventHandler?.Invoke(contentStr);
        }

        public void SetItemsSource(ObservableCollection<CrossPeriodItem> CustomItemsCollection)
        {
            CustomItemCtl.ItemsSource = CustomItemsCollection;
        }
    }
}
