/*
 * Ties a WeldalioWindow's caption bar to its window state: once this is called, the bar is shown
 * while the window is minimized and collapsed in every other state.
 */
using Weldalio.UI.Controls;
namespace Module.SecurityGrid
{
    using System.Windows;
    using Weldalio.Sdk;

    public static class WebWindowOperationExtension
    {
        public static void WindowStateChangedCaptionBar(this WeldalioWindow window)
        {
           ((Window)window).StateChanged += (sender, e) =>
           {
               var w = sender as WeldalioWindow;
               if (w.CaptionBar != null)
               {
                   if (((Window)w).WindowState == WindowState.Minimized)
                   {
                       ((UIElement)w.CaptionBar).Visibility = Visibility.Visible;
                   }
                   else
                   {
                       ((UIElement)w.CaptionBar).Visibility = Visibility.Collapsed;
                   }
               }
           };
        }
    }
}
