using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.PythonUI
{
    public class IosHeader : UserControl
    {
        UserControl TopHeader = new UserControl();
        UserControl AppHeader = new UserControl();

        public IosHeader()
        {
            // Fixed placeholder status-bar text and icons that mimic a phone screen; nothing here
            // is live.
            var top_dock_panel = new DockPanel { LastChildFill = true, Height = 20 };

            top_dock_panel.AddChild(new WeldalioIcon("DrawingGroup.TelecomSignal")
            {
                Height = 10,
                Margin = new Thickness(4, 0, 4, 0),
                IconFill = Brushes.White,
                IconHoverFill = Brushes.White
            }, Dock.Left);

            top_dock_panel.AddChild(new TextBlock() { Foreground = Brushes.White, Text = "中国移动", VerticalAlignment = VerticalAlignment.Center }, Dock.Left);

            //上方状态
            top_dock_panel.AddChild(new WeldalioIcon("DrawingGroup.FullBattery")
            {
                Height = 10,
                Margin = new Thickness(4, 0, 4, 0),
                IconFill = Brushes.White,
                IconHoverFill = Brushes.White
            }, Dock.Right);

            // Docked Left after the Right-docked icon, so with LastChildFill it takes the
            // remaining middle space and its centring applies.
            top_dock_panel.AddChild(new TextBlock() { Foreground = Brushes.White, Text = "下午5:30", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center }, Dock.Left);

            this.TopHeader.Content = top_dock_panel;


            var app_dock_panel = new DockPanel { LastChildFill = true, Height = 44 };

            app_dock_panel.AddChild(new WeldalioIcon("DrawingGroup.GoBack")
            {
                Height = 15,
                Margin = new Thickness(8, 0, 16, 0),
                IconFill = Brushes.White,
                IconHoverFill = Brushes.White
            }, Dock.Left);

            app_dock_panel.AddChild(new TextBlock() { Foreground = Brushes.White, Text = "主页(8)", VerticalAlignment = VerticalAlignment.Center }, Dock.Left);

            // The last child fills the remaining space, so the centred title sits to the right of
            // the back label.
            app_dock_panel.AddChild(new TextBlock() { FontSize = 18, Foreground = Brushes.White, Text = "行情小应用", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center }, Dock.Right);

            this.AppHeader.Content = app_dock_panel;

            this.Background = new SolidColorBrush(Color.FromRgb(215, 66, 58));

            var dockPanel = new DockPanel();

            dockPanel.AddChild(this.TopHeader, Dock.Top);
            dockPanel.AddChild(this.AppHeader, Dock.Top);

            this.Content = dockPanel;
        }
    }
}
