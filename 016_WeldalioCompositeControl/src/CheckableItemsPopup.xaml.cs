/*
 * A popup that lists period items from a bound collection and raises an event carrying the
 * checkbox content text whenever an item is checked or unchecked.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk;


namespace Weldalio.CompositeControl
{
    /// <summary>
    /// CheckableItemsPopup.xaml 的交互逻辑
    /// </summary>
    public partial class CheckableItemsPopup : Popup
    {
        public CheckableItemsPopup()
        {
            InitializeComponent();
        }

        public event Action<string> ItemCheckedEventHandler;
        public event Action<string> ItemUnCheckedEventHandler;

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {            
            // The checkbox content text is the period value passed on; a checkbox with null
            // Content would throw here.
            ItemCheckedEventHandler?.Invoke(((CheckBox)sender).Content.ToString());
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            ItemUnCheckedEventHandler?.Invoke(((CheckBox)sender).Content.ToString());
        }

        /// <summary>
        /// The collection is assigned by reference, so items added to it later appear in the list.
        /// </summary>
        public void SetItemsSource(ObservableCollection<CrossPeriodItem> CustomItemsCollection)
        {
            CustomItemCtl.ItemsSource = CustomItemsCollection;
        }
    }
}
