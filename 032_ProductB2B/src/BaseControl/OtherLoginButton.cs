/*
 * A round icon button made of a 26-unit circle with an icon drawn over it in the same grid cell,
 * plus a text tooltip. On mouse enter, the circle's fill and stroke switch to the hover key and
 * the icon is forced into its hover look. On mouse leave, the default keys are restored and the
 * forced hover is cleared. The mouse handlers are attached in the constructor, detached on
 * Unloaded and attached again on Loaded.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace Product.B2B.BaseControl
{
    class OtherLoginButton : UserControl
    {
        WeldalioIcon icon;
        Grid grid = new Grid();
        Ellipse circle = new Ellipse();
        Label text_label = new Label();

        /// <summary>
        /// Resource key applied to both the circle's fill and its stroke while the pointer is over
        /// the control.
        /// </summary>
        string hoverBackKey { get; set; } = string.Empty;
        internal OtherLoginButton(string geometry_key, string fill_resouce_key, string hover_fill_resource_key, string hoverBackKey,string toolTip)
        {
            this.hoverBackKey = hoverBackKey;
            // The icon's own hover switching is turned off, and this control sets IsForceHover
            // from its mouse handlers instead, so the circle and the icon change together.
            icon = new WeldalioIcon(geometry_key, fill_resouce_key, hover_fill_resource_key)
            {
                SizePattern = IconSizePattern.VerySmall,
                IsEnableHoverChange = false,
            };
            // These starting keys are the same ones that MouseLeave restores, so the look before
            // the first hover matches the look after it.
            circle.SetResourceReference(Ellipse.StrokeProperty, LoginBrushKeys.DefaultKey);
            circle.SetResourceReference(Ellipse.FillProperty, LoginBrushKeys.Foreground3);
       
            var tooltip = new Label()
            {
                Content = toolTip,
                Padding = new Thickness(4,2,4,2)
            };
            tooltip.SetForegroundKey(LoginBrushKeys.Foreground1);
            ToolTip = tooltip;
            this.MouseEnter += OtherLoginButton_MouseEnter;
            this.MouseLeave += OtherLoginButton_MouseLeave;
            this.Unloaded += OtherLoginButton_Unloaded;
            this.Loaded += OtherLoginButton_Loaded;
            // There is a single auto-height row, and both the circle and the icon go in row 0. The
            // icon is added second, so it draws on top of the circle.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            circle.Width = 26;
            circle.Height = 26;
            circle.SetValue(Grid.RowProperty, 0);
            grid.Children.Add(circle);
            icon.SetValue(Grid.RowProperty, 0);
            grid.Children.Add(icon);
            this.Content = grid;
        }

        /// <summary>
        /// The handlers are removed once the control is unloaded and added again when it is loaded.
        /// </summary>
        private void OtherLoginButton_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding leaves exactly one subscription each time. This covers the
            // first Loaded, when the constructor's subscriptions are still attached, and any
            // repeat load.
            this.Unloaded -= OtherLoginButton_Unloaded;
            this.Unloaded += OtherLoginButton_Unloaded;
            this.MouseEnter -= OtherLoginButton_MouseEnter;
            this.MouseEnter += OtherLoginButton_MouseEnter;
            this.MouseLeave -= OtherLoginButton_MouseLeave;
            this.MouseLeave += OtherLoginButton_MouseLeave;
        }

        private void OtherLoginButton_Unloaded(object sender, RoutedEventArgs e)
        {
            // The Unloaded handler removes itself as well; Loaded adds it back together with the
            // mouse handlers.
            this.Unloaded -= OtherLoginButton_Unloaded;
            this.MouseEnter -= OtherLoginButton_MouseEnter;
            this.MouseLeave -= OtherLoginButton_MouseLeave;
        }

        private void OtherLoginButton_MouseLeave(object sender, MouseEventArgs e)
        {
            circle.SetResourceReference(Ellipse.FillProperty, LoginBrushKeys.Foreground3);
            circle.SetResourceReference(Ellipse.StrokeProperty, LoginBrushKeys.DefaultKey);
            icon.IsForceHover = false;

        }

        private void OtherLoginButton_MouseEnter(object sender, MouseEventArgs e)
        {
            // Using one key for fill and stroke makes the border blend into the hover fill.
            circle.SetResourceReference(Ellipse.FillProperty, hoverBackKey);
            circle.SetResourceReference(Ellipse.StrokeProperty, hoverBackKey);
            icon.IsForceHover = true;
        }

    }
}
