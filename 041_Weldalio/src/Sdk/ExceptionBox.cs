using System;
using System.Windows;

namespace Weldalio.Sdk
{
    /// <summary>
    /// A modal error box for an exception caught in a UI handler (UIDemoCommand's plug-in load and run, 108's
    /// RankControl): the caller's caption as the title, the exception's message and, below it, its full text.
    /// </summary>
    public static class ExceptionBox
    {
        public static void ShowDialog(string caption, Exception ex)
        {
            MessageBox.Show(ex.Message + Environment.NewLine + Environment.NewLine + ex, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
