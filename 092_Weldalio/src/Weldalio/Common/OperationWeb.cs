using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Weldalio.Common
{
    /// <summary>
    /// The login, token and window calls that the context's IOperationWeb adapter (041's
    /// miscHelperImpl) forwards here. Sign-in itself stays with UserLogin, which sends the auth
    /// centre's passport (NewProtocol.CurrentToken) to the operation server; nothing here grants a
    /// token.
    /// </summary>
    public partial class OperationWeb
    {
        /// <summary>
        /// Starts the login flow with the operation server.
        /// </summary>
        public void TelnoRexin()
        {
            _ = UserLogin();
        }

        /// <summary>
        /// Asks the operation server for a new token when none is held or the held one is unusable.
        /// </summary>
        public async Task GetTokenWithNoTokens()
        {
            if (current_is_bad)
            {
                await UserLogin();
            }
            JudgeToken();
        }

        /// <summary>
        /// A window that shows an operation slot's picture, titled title, with leftTitle above the
        /// picture.
        /// </summary>
        public Window MakeQuitWindow(string title, string leftTitle, string imgFullPath)
        {
            var panel = new DockPanel();
            var caption = new TextBlock { Text = leftTitle, Margin = new Thickness(8) };
            DockPanel.SetDock(caption, Dock.Top);
            panel.Children.Add(caption);
            if (!string.IsNullOrEmpty(imgFullPath))
            {
                panel.Children.Add(new Image { Source = new BitmapImage(new Uri(imgFullPath, UriKind.RelativeOrAbsolute)) });
            }
            return new Window
            {
                Title = title,
                Content = panel,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
        }
    }
}
