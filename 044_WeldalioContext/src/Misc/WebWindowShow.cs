/*
 * Opens a URL in a web window for a UserControl, sized 900 by 620 by default, and closes it.
 */
using System.Windows.Controls;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 网页窗口
    /// </summary>
    public interface WebWindowShow : IWeldalioInterface
    {
        void show_cef_window(UserControl cn, string url, double width = 900d, double height = 620d);

        void Window_Close();
    }
}
