using System.Windows;
using System.Windows.Controls;

namespace CynoLix
{
    /// <summary>
    /// 无边框提示框：标题栏、提示文字和“确定”按钮；ShowDialog 在点“确定”或关闭窗口后返回
    /// </summary>
    public class WeldalioMessageBox : Window
    {
        public WeldalioMessageBox(string title, string message)
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Topmost = true;
            BorderThickness = new Thickness(1);
            this.SetResourceReference(BackgroundProperty, BrushKeys.Window);
            this.SetResourceReference(BorderBrushProperty, BrushKeys.Border);
            MouseLeftButtonDown += (sender, e) =>
            {
                try { DragMove(); } catch { }
            };

            var titlePanel = new DockPanel { LastChildFill = false };
            titlePanel.SetBackgroundKey("WeldalioWindow.TitleBackground");
            titlePanel.AddChild(new Label { Content = title, Margin = new Thickness(2, 0, 0, 0) }, Dock.Left);
            var text = new TextBlock { Text = message, Margin = new Thickness(0, 5, 0, 0), Padding = new Thickness(5), TextWrapping = TextWrapping.Wrap };
            text.SetForegroundKey(BrushKeys.Text);
            var okButton = new OkButton { Content = "确定", Margin = new Thickness(0, 0, 30, 10), HorizontalAlignment = HorizontalAlignment.Right };
            okButton.Click += (sender, e) => DialogResult = true;

            var panel = new DockPanel { Width = 370, Height = 140 };
            panel.AddChild(titlePanel, Dock.Top);
            panel.AddChild(okButton, Dock.Bottom);
            panel.AddChild(text, Dock.Top);
            Content = panel;
        }
    }
}
