using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.LayoutManager.Layout;

namespace Weldalio.LayoutManager
{
    internal class CreatingCenter : ICreatingCenter
    {
        /// <summary>
        /// An empty, hit-testable area that keeps the content's place (and takes drops).
        /// </summary>
        public UIElement CreateEmptyContent(LayoutContent layoutContent)
        {
            return new Border { Background = Brushes.Transparent, DataContext = layoutContent };
        }

        public LayoutAnchorablePane CreateEmptyLayoutAnchorablePane()
        {
            var blank = new LayoutAnchorable { CanFloat = false };
            blank.Content = CreateEmptyContent(blank);
            return new LayoutAnchorablePane(blank);
        }
    }
}
