/*
 * A frameless, fixed-size, 410 by 400 window centred on screen. It loads the login template and
 * theme resource dictionaries and has a one-pixel themed border. Its content is a top-docked,
 * 32-pixel title bar holding a close button passed with Dock.Right, followed by a top-docked
 * message panel with 40-pixel side margins. A left-button press anywhere that reaches the window
 * handler drags it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Product.B2B
{
    internal class TipMessageWindow : Window
    {
        public TipMessageWindow()
        {
            Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new System.Uri("pack://Application:,,,/Product.B2B;component/B2BComm/Resources/LoginTemplate.xaml") });
            Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new System.Uri("pack://Application:,,,/Product.B2B;component/B2BComm/Resources/LoginTheme.xaml") });
            this.Width = 410;
            this.Height = 400;
            this.WindowStyle = WindowStyle.None;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.MouseDown += ResetPasswordWindow_MouseDown;
            this.SetBorderBrushKey(LoginBrushKeys.Background7);
            this.BorderThickness = new Thickness(1, 1, 1, 1);
            this.Content = CreateUI();
        }

        private UIElement CreateUI()
        {
            DockPanel mainPanel = new DockPanel
            {
                LastChildFill = false,
                Margin = new Thickness(0, 0, 0, 5),
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
            };

            DockPanel titlePanel = new DockPanel
            {
                Height = 32,
                Margin = new Thickness(0, 0, 0, 10),
                LastChildFill = false
            };

            DockPanel messagePanel = new DockPanel
            {
                Margin = new Thickness(40, 10, 40, 5),
                LastChildFill = false
            };

            SystemButton closeButton = this.MakeCloseButton();
            titlePanel.AddChild(closeButton, Dock.Right);

            DockPanel.SetDock(titlePanel, Dock.Top);
            DockPanel.SetDock(messagePanel, Dock.Top);
            mainPanel.Children.Add(titlePanel);
            mainPanel.Children.Add(messagePanel);

            return mainPanel;
        }

        private SystemButton MakeCloseButton()
        {
            // The button's look comes from the "DrawingGroup.CloseBtn" and "CloseButton" resource
            // keys, which must be found in the merged dictionaries or application resources.
            // Clicking it closes the window.
            SystemButton closeButton = new SystemButton("DrawingGroup.CloseBtn", "");
            closeButton.SetResourceReference(Control.StyleProperty, "CloseButton");
            closeButton.Click += (sender, e) =>
            {
                this.Close();
            };
            return closeButton;
        }

        private void ResetPasswordWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be held, so dragging only starts on a left
            // press.
            if (e.ChangedButton == MouseButton.Left && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
