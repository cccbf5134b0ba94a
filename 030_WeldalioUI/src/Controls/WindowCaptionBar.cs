using Weldalio.UI.Attach;
using System.Drawing;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Weldalio.UI.Controls
{
    public class WindowCaptionBar : UserControl
    {
        /// <summary>
        /// logo图像容器
        /// </summary>
        public Border logo_image_box;

        /// <summary>
        /// logo图像源
        /// </summary>
        public System.Windows.Controls.Image logo_image;

        /// <summary>
        /// 允许移动
        /// </summary>
        public bool IsDragMove { get; set; }

        /// <summary>
        /// 标题栏容器
        /// </summary>
        public DockPanel dock_panel;

        /// <summary>
        /// 标题栏标题
        /// </summary>
        public readonly Label Title;

        /// <summary>
        /// 标题栏简称
        /// </summary>
        public readonly Label ShortTitle;

        /// <summary>
        /// 标题栏系统按钮组
        /// </summary>
        public SystemButtonGroup SystemButtons;

        static WindowCaptionBar()
        {
            // Runs once per AppDomain, so all caption bars share one icon, and that icon may be
            // null.
            AppIcon = TryExtractIcon();
        }

        /// <summary>
        /// Logo, title and short title on the left, the system buttons on the right. Double-click
        /// toggles the window state; pressing the bar drags the window when IsDragMove is set.
        /// </summary>
        public WindowCaptionBar()
        {
            Height = 32;
            BorderThickness = new Thickness(0, 0, 0, 1);
            this.SetBackgroundKey(BrushKeys.F3);
            this.SetForegroundKey(BrushKeys.C2);
            this.SetBorderBrushKey(BrushKeys.L2);
            Title = MakeLabel();
            ShortTitle = MakeLabel();
            ShortTitle.Visibility = Visibility.Collapsed;
            SystemButtons = new SystemButtonGroup();
            dock_panel = new DockPanel { LastChildFill = true };

            IconImageSource ??= CreateIconImageSource();
            logo_image = new System.Windows.Controls.Image { Width = 20, Height = 20, Source = IconImageSource };
            logo_image_box = new Border { Margin = new Thickness(6, 0, 6, 0), Child = logo_image };
            DockPanel.SetDock(logo_image_box, Dock.Left);
            DockPanel.SetDock(ShortTitle, Dock.Left);
            DockPanel.SetDock(SystemButtons, Dock.Right);
            DockPanel.SetDock(Title, Dock.Left);
            dock_panel.Children.Add(logo_image_box);
            dock_panel.Children.Add(ShortTitle);
            dock_panel.Children.Add(SystemButtons);
            dock_panel.Children.Add(Title);
            Content = dock_panel;

            SetCanHitControl();
            MouseLeftButtonDown += on_mouse_down;
            MouseDoubleClick += on_double_click;
        }

        /// <summary>
        /// A caption bar whose title is the resource string under the key.
        /// </summary>
        public WindowCaptionBar(string title_key) : this()
        {
            SetContentByKey(title_key);
        }

        /// <summary>
        /// A caption bar that shows the element (a back button, say) in the logo's place, where it
        /// stays clickable inside the window chrome.
        /// </summary>
        public WindowCaptionBar(UIElement leading_element) : this()
        {
            logo_image_box.Child = leading_element;
            System.Windows.Shell.WindowChrome.SetIsHitTestVisibleInChrome(leading_element, true);
        }

        private static Label MakeLabel()
        {
            return new Label
            {
                Padding = new Thickness(0),
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Left,
            };
        }

        /// <summary>
        /// The application's icon as an image source, or null when the program has none.
        /// </summary>
        public static ImageSource CreateIconImageSource()
        {
            if (AppIcon == null)
            {
                return null;
            }
            return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(AppIcon.Handle, Int32Rect.Empty,
                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
        }

        /// <summary>
        /// 图标
        /// </summary>
        public static System.Drawing.Icon AppIcon { get; }

        /// <summary>
        /// 图标资源
        /// </summary>
        private static ImageSource IconImageSource { get; set; }

        /// <summary>
        /// Returns null instead of throwing, so the type initializer never fails because of the
        /// icon.
        /// </summary>
        private static Icon? TryExtractIcon()
        {
            try
            {
                string? path = System.Reflection.Assembly.GetEntryAssembly()?.Location;

                // Location is empty for assemblies loaded from bytes or bundled into a single-file
                // app.
                if (path != null && !string.IsNullOrEmpty(path))
                {
                    return Icon.ExtractAssociatedIcon(path);
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        private void SetCanHitControl()
        {
            if (logo_image != null)
            {
                // Inside the WindowChrome caption area, mouse input goes to the system unless an
                // element is marked hit-test visible. This keeps the logo and buttons clickable.
                System.Windows.Shell.WindowChrome.SetIsHitTestVisibleInChrome(logo_image, true);
            }

            System.Windows.Shell.WindowChrome.SetIsHitTestVisibleInChrome(SystemButtons, true);
        }

        /// <summary>
        /// 使用资源字符串生成标题（不含Key则默认窗口名称）
        /// </summary>
        /// <param name="obj_key"></param>
        public void SetContentByKey(string obj_key)
        {
            ContentControlExtension.SetContentKey(Title, obj_key);
        }

        public void SetContent(object obj)
        {
            Title.Content = obj;
        }

        /// <summary>
        /// Resolved on every access, and null until the bar is inside a window.
        /// </summary>
        private Window? parent_window => Window.GetWindow(this);


        /// <summary>
        /// double click will switch window state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void on_double_click(object sender, MouseButtonEventArgs e)
        {
            // NoResize windows ignore double-click, and only a WeldalioWindow toggles its state.
            if (parent_window != null && parent_window.ResizeMode != ResizeMode.NoResize)
            {
                if (parent_window is WeldalioWindow window)
                {
                    window.ExchangeState();
                }
            }
        }

        private void on_mouse_down(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && IsDragMove)
            {
                // DragMove throws InvalidOperationException unless the left button is down, hence
                // the check.
                parent_window?.DragMove();
            }
        }
    }
}
