using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// A page button of a navigation bar: a radio button (one checked per GroupName) drawn as a
    /// flat tab, naming the page it opens.
    /// </summary>
    public class PageTag : RadioButton
    {
        static PageTag()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PageTag), new FrameworkPropertyMetadata(typeof(PageTag)));
        }

        public string PageName { get; set; }
    }
}
