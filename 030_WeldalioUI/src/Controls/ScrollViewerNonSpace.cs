using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// The scroll viewer of the application's panels: it takes the style the application gives
    /// every ScrollViewer, and leaves the Space key to the page around it (the terminal's hot
    /// keys) instead of taking it as a scrolling key.
    /// </summary>
    public class ScrollViewerNonSpace : ScrollViewer
    {
        public ScrollViewerNonSpace()
        {
            SetResourceReference(StyleProperty, typeof(ScrollViewer));
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                return;
            }
            base.OnKeyDown(e);
        }
    }
}
