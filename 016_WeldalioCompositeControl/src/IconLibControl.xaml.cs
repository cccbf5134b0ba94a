/*
 * Shows a list of icons and lets a click on an item's TextBlock select that icon. The control then
 * forwards the same click to a handler supplied by its creator, so the caller can react to the new
 * selection.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IconLibViewModel = Weldalio.DataVisualization.Component.IconLibViewModel;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// IconLibControl.xaml 的交互逻辑
    /// </summary>
    public partial class IconLibControl : Border
    {
        private RoutedEventHandler _iconListBoxSelectedHandler;

        /// <summary>
        /// Kept alongside the ItemsSource so a clicked item's index can be looked up directly.
        /// </summary>
        private ObservableCollection<IconLibViewModel> _collections;
        public IconLibControl(ObservableCollection<IconLibViewModel> iconLibViewModels,RoutedEventHandler handler)
        {
            InitializeComponent();

            IconLibListBox.ItemsSource = iconLibViewModels;
            _iconListBoxSelectedHandler= handler;
            _collections = iconLibViewModels;
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            if (textBlock != null)
            {
                IconLibViewModel iconLibViewModel = textBlock.DataContext as IconLibViewModel;
                if (iconLibViewModel != null)
                {
                    // IndexOf returns -1 for an item not in the collection, which leaves the list
                    // box with no selection.
                    if(_collections!=null)
                    this.IconLibListBox.SelectedIndex=this._collections.IndexOf(iconLibViewModel);


                    // Called after the selection is updated, so the handler sees the clicked icon
                    // as the list box's selected item.
                    _iconListBoxSelectedHandler?.Invoke(sender,e);
                }
            }
        }
    }
}
