using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk
{
    public static partial class Helpers
    {
        /// <summary>
        /// A small tip window (the strategy pools' "cannot be moved" notice): the tip over a close
        /// button, centred on the screen. The caller shows it.
        /// </summary>
        public static Window make_Tip(string tip)
        {
            var window = new WeldalioWindow(false, false, false, false, "提示")
            {
                MinWidth = 300,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize,
            };
            var close = new WeldalioPrimaryButton { Content = "确定", HorizontalAlignment = HorizontalAlignment.Right };
            close.Click += (s, e) => window.Close();
            var panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(new Label { Content = tip, HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 20, 0, 20) });
            panel.Children.Add(close);
            window.Content = panel;
            return window;
        }
    }
}
