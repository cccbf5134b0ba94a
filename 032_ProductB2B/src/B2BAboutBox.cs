using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;

namespace Product.B2B
{
    /// <summary>
    /// The about window: the edition's logo (a drawing named by its resource key), the product's
    /// name and version, and an OK button. Editions add lines to MainPanel after the first four.
    /// </summary>
    public class B2BAboutBox : WeldalioWindow
    {
        protected DockPanel MainPanel { get; } = new DockPanel() { LastChildFill = false, Margin = new Thickness(16) };

        public double WindowWidth
        {
            get => Width;
            set => Width = value;
        }

        public double WindowHeight
        {
            get => Height;
            set => Height = value;
        }

        public B2BAboutBox(string resouceKey)
        {
            WindowWidth = 360;
            WindowHeight = 220;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Title = ModuleHost.Product?.DisplayName;

            var logo = new Image() { Height = 48, Stretch = Stretch.Uniform };
            if (!string.IsNullOrEmpty(resouceKey) && TryFindResource(resouceKey) is Drawing drawing)
                logo.Source = new DrawingImage(drawing);
            var name = new TextBlock() { Text = ModuleHost.Product?.DisplayName, HorizontalAlignment = HorizontalAlignment.Center };
            var version = new TextBlock() { Text = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString(), HorizontalAlignment = HorizontalAlignment.Center };
            var ok = new Button() { Content = "OK", IsDefault = true, IsCancel = true, Width = 80, HorizontalAlignment = HorizontalAlignment.Center };
            ok.Click += (sender, e) => Close();
            foreach (var top in new FrameworkElement[] { logo, name, version })
                DockPanel.SetDock(top, Dock.Top);
            DockPanel.SetDock(ok, Dock.Bottom);
            MainPanel.Children.Add(logo);
            MainPanel.Children.Add(name);
            MainPanel.Children.Add(version);
            MainPanel.Children.Add(ok);
            Content = MainPanel;
        }
    }
}
