/*
 * Wraps UI elements in a BlurryUserControl that blurs what lies behind it, giving it the F3 brush
 * at Opacity7 as its background, a Magnification of 0.25 and a BlurRadius of 5.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Common
{
    public static class BlurryExtension
    {
        /// <summary>
        /// Puts the element in as the control's content and blurs the given container, or the main
        /// window when no container is passed.
        /// </summary>
        public static BlurryUserControl MakeBlurry(this UIElement element,UIElement groundContainer = null)
        {
            BlurryUserControl core = new BlurryUserControl();
            core.SetBackgroundKey(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F3, OpacityKeys.Opacity7));
            if (groundContainer == null)
                groundContainer = Application.Current.MainWindow;
            core.BlurContainer = groundContainer;
            core.Magnification = 0.25;
            core.BlurRadius = 5;
            core.Content = element;
            return core;
        }

        /// <summary>
        /// Builds a content-less blur layer over the container; with null it falls back to the main
        /// window's Content, which stays null when that content is not a UIElement.
        /// </summary>
        public static BlurryUserControl MakeBlurryLayer(this UIElement groundContainer)
        {
            BlurryUserControl core = new BlurryUserControl();
            core.SetBackgroundKey(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F3, OpacityKeys.Opacity7));
            if (groundContainer == null)
                groundContainer = Application.Current.MainWindow.Content as UIElement;
            core.BlurContainer = groundContainer;
            core.Magnification = 0.25;
            core.BlurRadius = 5;
            return core;
        }

    }
}
