/*
 * Builds a window caption bar: a DockPanel holding an optional application icon, a collapsed short
 * title, the system button group on the right and a title that fills the remaining space. Pressing
 * the left button on the bar drags the hosting window through on_mouse_down. The parameterless
 * constructor adds the running executable's icon at 24 by 24 and fixes the height at 32. The
 * string constructor builds the same layout without the icon or fixed height, with different
 * border and background brush keys and 3 padding around the title.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Drawing;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 窗口标题栏
    /// </summary>
    public class FlightWindowCaptionBar : UserControl
    {
        public Border logo_image_box = new Border();


        public DockPanel dock_panel = new DockPanel();

        public readonly Label Title = new Label()
        {
            Padding = new Thickness(0),
            Margin = new Thickness(0),
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalContentAlignment = VerticalAlignment.Center
        };

        public readonly Label ShortTitle = new Label()
        {
            Padding = new Thickness(0),
            Margin = new Thickness(0),
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalContentAlignment = VerticalAlignment.Center
        };
        public FlightSystemButtonGroup SystemButtons = new FlightSystemButtonGroup();


        public FlightWindowCaptionBar()
        {
            this.BorderThickness = new Thickness(0, 0, 0, 1);
            this.Padding = new Thickness(0);
            this.SetForegroundKey(BrushKeys.F1);
            this.SetBorderBrushKey(BrushKeys.L2);
            this.SetBackgroundKey(BrushKeys.F3);
            this.Height = 32;

            // With LastChildFill set, the child added last (Title) takes all the space between the
            // left-docked items and the right-docked buttons, and its own Dock value is ignored.
            dock_panel.LastChildFill = true;
            Title.Content = " ";

            #region 在这里添加软件Client_Funds的图标
            // Shows the icon associated with the entry executable, drawn at 24 by 24 whatever the
            // icon's native size.
            System.Windows.Controls.Image logoImageControl = new System.Windows.Controls.Image()
            {
                Height = 24,
                Width =  24,
                Margin = new Thickness(4,3,8,3),
                Source =  CreateIconImageSource()
            };

            DockPanel.SetDock(logoImageControl, Dock.Left);
            this.dock_panel.Children.Add(logoImageControl);

            #endregion
            DockPanel.SetDock(ShortTitle, Dock.Left);
            this.dock_panel.Children.Add(this.ShortTitle);
            ShortTitle.Visibility = System.Windows.Visibility.Collapsed;

            // SystemButtons must be added before Title; adding Title first would make the buttons
            // the fill child and turn Title into a left item sized to its content.
            DockPanel.SetDock(this.SystemButtons, Dock.Right);
            this.dock_panel.Children.Add(this.SystemButtons);
            DockPanel.SetDock(this.Title, Dock.Left);
            this.dock_panel.Children.Add(this.Title);

            this.MouseDown += on_mouse_down;
            this.Content = this.dock_panel;

        }

        public static System.Windows.Media.ImageSource CreateIconImageSource()
        {
            // Int32Rect.Empty converts the whole icon and FromEmptyOptions keeps its native pixel
            // size, leaving any scaling to the Image control.
            return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                   AppIcon.Handle,
                   Int32Rect.Empty,
                   System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
        }

        public FlightWindowCaptionBar(string info)
        {
            this.BorderThickness = new Thickness(0, 0, 0, 1);
            this.Padding = new Thickness(0);
            this.SetForegroundKey(BrushKeys.F1);
            this.SetBorderBrushKey(BrushKeys.L1);
            this.SetBackgroundKey(BrushKeys.F1);
            dock_panel.LastChildFill = true;
            Title.Content = " ";
            Title.Padding = new Thickness(3);

            // Same docking order as the parameterless constructor, without the logo, so Title is
            // again the last child and fills the bar.
            DockPanel.SetDock(this.ShortTitle, Dock.Left);
            this.dock_panel.Children.Add(this.ShortTitle);
            ShortTitle.Visibility = System.Windows.Visibility.Collapsed;

            DockPanel.SetDock(this.SystemButtons, Dock.Right);
            this.dock_panel.Children.Add(this.SystemButtons);
            DockPanel.SetDock(this.Title, Dock.Left);
            this.dock_panel.Children.Add(this.Title);

            this.MouseDown += on_mouse_down;
            this.Content = this.dock_panel;
        }

        public void SetContent(object obj)
        {
            Title.Content = obj;
        }

        private void on_mouse_down(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws InvalidOperationException unless the left button is down, so right
            // and middle presses are ignored here.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Window window = Window.GetWindow(this);
                // Nothing happens while the bar is not yet inside a window.
                if (window == null) return;
                ResizeMode old_resize_mode = window.ResizeMode;
                // Resizing is turned off for the drag and the previous mode is restored
                // afterwards; the checks skip writing the property when it would not change.
                if (window.ResizeMode != ResizeMode.NoResize)
                    window.ResizeMode = ResizeMode.NoResize;
                window.UpdateLayout();
                // DragMove runs the move loop and returns only after the button is released, so
                // the restore below happens once the drag has ended.
                window.DragMove();
                if (window.ResizeMode != old_resize_mode)
                    window.ResizeMode = old_resize_mode;
                window.UpdateLayout();
            }
        }

        /// <summary>
        /// Extracted once, on the class's first use, from the entry assembly's file; every caption
        /// bar shares it.
        /// </summary>
        private static Icon AppIcon { get; } = Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location);
    }
}
