/*
 * Builds a bordered loading panel: a 35×35 BusyBox showing the BlueWait icon sits above a large,
 * centered label asking the user to wait. The border, spinner and label all use the
 * Brush.ImageBlue brush, over the control's Brush.Control background.
 */
using Weldalio.UI.Controls;
namespace Module.TorteLio
{
    using Weldalio.Sdk.Controls;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    internal class LoadingTip : UserControl
    {
        private BusyBox wait = new BusyBox();

        public LoadingTip()
        {
            Border border = new Border();
            border.BorderThickness = new System.Windows.Thickness(1, 1, 1, 1);

            // Both children dock Top, so they stack in the order they are added; the panel itself
            // is centered vertically within the control.
            DockPanel mainpanel = new DockPanel();
            mainpanel.VerticalAlignment = System.Windows.VerticalAlignment.Center;

            mainpanel.Children.Add(wait);
            wait.Margin = new System.Windows.Thickness(0, 15, 0, 10);
            wait.Width = 35;
            wait.Height = 35;
            wait.Content = new WeldalioIconConst("BlueWait");
            wait.HorizontalAlignment = HorizontalAlignment.Center;
            wait.HorizontalContentAlignment = HorizontalAlignment.Center;
            // DockPanel reads the attached Dock value at layout, so setting it after the child is
            // added is fine.
            DockPanel.SetDock(wait, Dock.Top);

            Label tip = new Label();
            tip.Content = "正在为您加载, 请稍后...";
            tip.HorizontalAlignment = HorizontalAlignment.Center;
            tip.HorizontalContentAlignment = HorizontalAlignment.Center;
            tip.SetFontSizeKey("FontSize.Biggest");
            tip.VerticalContentAlignment = VerticalAlignment.Center;
            mainpanel.Children.Add(tip);
            DockPanel.SetDock(tip, Dock.Top);

            border.Child = mainpanel;

            // These theme brushes are applied once the visual tree is complete.
            border.SetBorderBrushKey("Brush.ImageBlue");
            wait.SetForegroundKey("Brush.ImageBlue");
            tip.SetForegroundKey("Brush.ImageBlue");
            this.SetBackgroundKey("Brush.Control");
            this.Content = border;
        }
    }
}
