using System.Windows;

namespace Weldalio.CompositeControl
{
    public partial class BlockThirdBar
    {
        /// <summary>
        /// Places a ready-made element (a tag that handles its own clicks, such as the US page's
        /// drop-down tags) in the bar's panel, after the tags already there.
        /// </summary>
        public void AddUIElement(UIElement element)
        {
            _wrapMain.Children.Add(element);
        }

        /// <summary>
        /// Whether the panel, the bar's last (and only) child, fills the bar's width; otherwise it
        /// keeps the width of its tags at the left.
        /// </summary>
        public void SetLastChildFill(bool fill)
        {
            _wrapMain.HorizontalAlignment = fill ? HorizontalAlignment.Stretch : HorizontalAlignment.Left;
        }
    }
}
