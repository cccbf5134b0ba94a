/*
 * Builds the content of a warning dialog: a warning image beside the message from the
 * Common.L2Forbidden key, with a single re-login button below. MakeNotifyWindow wraps such content
 * in a WeldalioWindow with the maximize, minimize and close buttons hidden, so the button is the
 * visible way out. A click on it sets DialogResult on the hosting window and then calls
 * AppHelpers.NotifyRestart(false).
 */
using Weldalio.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk
{
    public class Level2KickNotifyBox : Border
    {
        /// <summary>
        /// LastChildFill is false on both panels, so the last child of each, including the empty
        /// Label in the button row, takes only its own size.
        /// </summary>
        public DockPanel MainPanel = new DockPanel() { LastChildFill = false, Margin = new Thickness(20, 10, 20, 0)};//整个窗体的布局面板
        public DockPanel BottomButtonPanel = new DockPanel() { LastChildFill = false,Margin = new Thickness(5,0,5,0) };
        public Button LeftButton = new Button() { Width = 100, Margin = new Thickness(30, 3, 0, 3)};
        public Label MessageTitle = new Label() { Width = 400, FontSize = 15};                     //显示的标题,
        public Label ImageLabel = new Label() { Width = 60, Height = 60, Margin = new Thickness(0,0,20,0),Padding =ThickNessHelper.zero};//显示警告图片

        public bool IsNeedLeftResult = true;
        public bool IsNeedRightResult = true;

        public Level2KickNotifyBox()
        {
            LeftButton.SetContentKey("Common.ReLogin");
            LeftButton.SetForegroundKey(BrushKeys.C1);
            LeftButton.SetBackgroundKey(BrushKeys.T3);
            MessageTitle.SetForegroundKey(BrushKeys.C1);
            //提示信息
            var MessageGrid = new Grid() { Margin = new Thickness(20, 10, 20, 0) };

            // Two auto-width columns: the image goes in the first and the message in the second.
            Helpers.LoopAction(2, () => { MessageGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto }); });

            var image = GetResImage(@"res/warning_normal.png")as Image;
            ImageLabel.Content = image;

            MessageGrid.AddElement(ImageLabel, 0, 0, 1, 1);
            MessageGrid.AddElement(MessageTitle, 1, 0, 1, 1);
            MessageTitle.SetContentKey("Common.L2Forbidden");

            // Docked right and added first, the button sits at the right edge of its row.
            DockPanel.SetDock(LeftButton, Dock.Right);
            BottomButtonPanel.Children.Add(LeftButton);
            BottomButtonPanel.Children.Add(new Label());
            DockPanel.SetDock(MessageGrid, Dock.Top);
            DockPanel.SetDock(BottomButtonPanel, Dock.Top);
            MainPanel.Children.Add(MessageGrid);
            MainPanel.Children.Add(BottomButtonPanel);
            LeftButton.Click += on_leftbutton_click;
            this.Child = MainPanel;
        }




        /// <summary>
        /// Resolves path against the application's base directory, so res/warning_normal.png is
        /// looked up beside the running executable rather than the working directory.
        /// </summary>
        public static Image GetResImage(string path)
        {
            System.Windows.Media.Imaging.BitmapImage bitImg = new System.Windows.Media.Imaging.BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + path));
            var img = new Image()
            {
                Source = bitImg
            };
            return img;
        }
        /// <summary>
        /// 左侧按键响应事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void on_leftbutton_click(object sender, RoutedEventArgs e)
        {

            // GetWindow returns null when the button is not inside a window; then only the restart
            // notification runs. Setting DialogResult needs a window opened with ShowDialog, and
            // doing so closes it.
            Window win = Window.GetWindow(sender as DependencyObject);
            if (win != null)
            {
                win.DialogResult = true;
            }
            Weldalio.Sdk.Util.AppHelpers.NotifyRestart(false);
        }

        public static WeldalioWindow MakeNotifyWindow(object Content, double width, double height, WindowStartupLocation lacation, Window owner, string MessageStr)
        {
            WeldalioWindow module_window = new WeldalioWindow(false,false)
            {
                Content = Content,
                Owner = owner,
                Width = width,
                Height = height,
                WindowStartupLocation = lacation,
            };
            module_window.Focus();
            module_window.HideMaxAndMinBtn();
            module_window.Loaded += (sender, e) =>
            {
                // Applied once the window has loaded. The close button is Hidden rather than
                // Collapsed, so the caption bar keeps its layout.
                module_window.SetTitleContent(MessageStr);
                module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                module_window.CaptionBar.SystemButtons.CloseButton.Visibility = Visibility.Hidden;
            };
            return module_window;
        }
    }
}
