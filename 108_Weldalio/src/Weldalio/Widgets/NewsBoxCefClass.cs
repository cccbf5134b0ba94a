using Weldalio.Common;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    /// <summary>
    /// How the news box's lists open a headline: its page in the shared web window, beside the list that was clicked.
    /// </summary>
    public static class NewsBoxCefClass
    {
        public static void OnShowWebDialog(string url, UserControl parent)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            web_windows_show.view_instance.show_cef_window(parent, url);
        }
    }
}
