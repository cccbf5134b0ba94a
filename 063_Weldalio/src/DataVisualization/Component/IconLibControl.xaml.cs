/*
 * Shows a list of icon view models and forwards clicks on an icon's text block to a handler
 * supplied by the creator. The same collection backs the list box and is kept in _collections, so
 * a clicked item's index can be found and selected before the handler runs.
 */
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// IconLibControl.xaml 的交互逻辑
    /// </summary>
    public partial class IconLibControl
    {
        /// <summary>
        /// Supplied by the constructor; when it is null, clicks only change the selection.
        /// </summary>
        private RoutedEventHandler _iconListBoxSelectedHandler;
        private ObservableCollection<IconLibViewModel> _collections;

        public IconLibControl(ObservableCollection<IconLibViewModel> iconLibViewModels, RoutedEventHandler handler)
        {
            InitializeComponent();
            IconLibListBox.ItemsSource = iconLibViewModels;
            _iconListBoxSelectedHandler = handler;
            _collections = iconLibViewModels;
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var parentTextBlock = sender as TextBlock;
            if (parentTextBlock is TextBlock textBlock)
            {
                if (textBlock.DataContext is IconLibViewModel origin)
                {
                    if (_collections != null)
                    {
                        // Because the selection is set first, the handler already sees the clicked
                        // icon as IconLibListBox.SelectedItem. If the item is not in the
                        // collection, IndexOf gives -1 and the selection is cleared.
                        IconLibListBox.SelectedIndex = _collections.IndexOf(origin);
                    }
                    // The handler receives the TextBlock as sender, along with the original mouse
                    // arguments.
                    _iconListBoxSelectedHandler?.Invoke(sender, e);
                }
            }
        }
    }
}
