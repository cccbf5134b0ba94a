using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// The level-2 settings box's right column (323 wide): the examples of what level-2 shows, one
    /// under another in a scrolling list. The list holds only what a caller adds to
    /// <see cref="Items"/>.
    /// </summary>
    public class Level2ExampleItems : UserControl
    {
        public ObservableCollection<UIElement> Items { get; } = new ObservableCollection<UIElement>();

        public Level2ExampleItems()
        {
            Width = 323;
            var list = new ItemsControl { ItemsSource = Items, Margin = new Thickness(10) };
            var viewer = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                Content = list
            };
            this.SetBackgroundKey(BrushKeys.F2);
            Content = viewer;
        }
    }
}
