/*
 * Declares an empty status bar control and a caption bar 16 units high. Its close and settings
 * buttons are public fields, so owners attach handlers and toggle their visibility.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using Weldalio.UI;

namespace Weldalio.Sdk.ModuleModel
{
    public class WidgetStatusBar : UserControl
    {
     
    }

    public class WidgetContainerCaptionBar : UserControl
    {
        public Button CloseButton = new Button()
        {
            Background = Brushes.Transparent,
            BorderThickness = ThickNessHelper.zero,
            Padding = new Thickness(3),
            Content = new WeldalioIcon("DrawingGroup.Window.Close")
        };
        public Button ConfigButton = new Button()
        {
            Background = Brushes.Transparent,
            BorderThickness = ThickNessHelper.zero,
            Padding = new Thickness(2),
            Content = new WeldalioIcon("DrawingGroup.Settings")
        };
        public WidgetContainerCaptionBar()
        {
            this.Height = 16;
            this.SetBackgroundKey(BrushKeys.ContainerBorder);

            DockPanel captionContent = new DockPanel { LastChildFill = false };
            // Right-docked children stack inward from the right edge in the order added, so
            // CloseButton sits outermost with ConfigButton to its left. LastChildFill false keeps
            // ConfigButton from stretching.
            captionContent.AddChild(CloseButton,Dock.Right);
            captionContent.AddChild(ConfigButton,Dock.Right);
            this.Content = captionContent;
            // The close button starts collapsed and appears only once an owner makes it visible.
            CloseButton.Visibility = Visibility.Collapsed;
        }
    }
}
