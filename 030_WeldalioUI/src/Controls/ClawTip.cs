/*
 * Shows one reusable hint window with an icon and a message. The window is borderless, topmost and
 * never added to the taskbar, and it fades in, stays three seconds and then fades out. Every call
 * shares one lazily created instance. Each public Show goes through PrepareContent, which stops
 * any pending auto-close timer and sets the text and margin, then through ShowInternal, which
 * restarts the fade-in and a fresh timer. The target-relative Show first shows the window
 * invisibly, so it has a handle and a measured size. It then works out the position in physical
 * screen pixels and moves the window with SetWindowPos. Closing the window only hides it, so the
 * instance stays usable.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Weldalio.UI.Theming;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace Weldalio.UI.Controls
{
    public class ClawTip : Window
    {
        /// <summary>
        /// Guards only the creation of _instance in the Instance getter.
        /// </summary>
        private static readonly object _lock = new object();
        private static ClawTip _instance;

        // 定时器：用于实现自动关闭（停留 3 秒后消失）
        private DispatcherTimer _timer;

        private const int AutoCloseSeconds = 3;
        private const double GapToTarget = 8;

        /// <summary>
        /// The border keeps its reference so ApplyPlacementLayout can change its margin on each
        /// show.
        /// </summary>
        private Border _border;
        /// <summary>
        /// PrepareContent writes each new message into this TextBlock.
        /// </summary>
        private TextBlock _messageText;

        // === 单例初始化 ===
        private ClawTip()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true; // 允许透明背景（由子 Border 提供背景色）
            Background = Brushes.Transparent;
            ShowInTaskbar = false; // 不显示在任务栏
            Topmost = true;
            ResizeMode = ResizeMode.NoResize;
            ShowActivated = false; // WPF 层面：显示时不激活
            SizeToContent = SizeToContent.WidthAndHeight; // 自适应内容大小
            Focusable = false; // 不获取焦点，避免 IDE 丢失焦点
            
            Content = BuildContent();

            // The window handle only exists from SourceInitialized on, so the extended style is
            // applied here, before the window first appears.
            SourceInitialized += (s, e) =>
            {
                ApplyNoActivateStyle();
            };
            Closing += (s, e) =>
            {
                // Cancelling keeps the singleton window alive. A Close call from outside, such as
                // ClawTipManager's, ends up hiding it instead.
                e.Cancel = true;
                Hide();
            };
        }

        private static ClawTip Instance
        {
            get
            {
                // Double-checked locking: the lock is only taken while no instance exists, and the
                // inner check stops two threads from both creating one.
                if (_instance == null)
                    lock (_lock)
                        if (_instance == null)
                            _instance = new ClawTip();
                return _instance;
            }
        }
        
        /// <summary>
        /// 构建内容布局：阴影 Border → 内容 Border（含图标 + 文字）
        /// </summary>
        private UIElement BuildContent()
        {
            // 外层阴影 Border（为整个 Toast 添加柔和阴影）
            var shadowBorder = new Border
            {
                Effect = new DropShadowEffect
                {
                    BlurRadius = 60,
                    ShadowDepth = 6,
                    Color = Colors.Black,
                    Opacity = 0.5
                }
            };

            // 内容 Grid：放置 Border
            var grid = new Grid();

            // 内容 Border：圆角背景 + 内边距，包裹图标和文字
            _border = new Border
            {
                CornerRadius = new CornerRadius(6),
                Padding = new Thickness(12, 8, 12, 8),
                MinHeight = 32,
            };
            // The background comes from the Gray3 theme key, not from a fixed brush.
            BorderExtension.SetBackgroundKey(_border, BrushKeys.Gray3);

            // 水平排列：图标 + 文字
            var innerStack = new StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center
            };

            // WeldalioIcon 显示提示图标
            var icon = new WeldalioIcon("DrawingGroup.Claw.Info")
            {
                IconFillHoverKey = BrushKeys.Red8,
                IconFillKey = BrushKeys.Red8,
                Margin = new Thickness(0, 0, 8, 0),
                IconStretch = Stretch.None,
            };

            _messageText = new TextBlock
            {
                FontSize = 12,
                Foreground = Brushes.White,
                VerticalAlignment = VerticalAlignment.Center,
            };
            
            TextBlockExtension.SetForegroundKey(_messageText, BrushKeys.C2);
            innerStack.Children.Add(icon);
            innerStack.Children.Add(_messageText);

            // The finished tree is: shadow Border, then Grid, then _border, then a horizontal
            // stack holding the icon and the text.
            _border.Child = innerStack;
            grid.Children.Add(_border);
            shadowBorder.Child = grid;

            // The drop shadow sits on the outermost Border, so it spreads around the whole rounded
            // box.
            return shadowBorder;
        }

        /// <summary>
        /// 根据放置方向调整 Border 容器的外边距。
        /// 容器与目标之间保留 7 dip 间距。
        /// </summary>
        private void ApplyPlacementLayout(TipPlacement placement)
        {
            // Each margin puts 7 dip on the side that faces the target, inside the transparent
            // window. For Bottom, the visible box therefore starts 7 dip below the window's top
            // edge. A value outside these four cases leaves the previous margin in place.
            switch (placement)
            {
                case TipPlacement.Bottom:
                    _border.Margin = new Thickness(0, 7, 0, 0);
                    break;
                case TipPlacement.Top:
                    _border.Margin = new Thickness(0, 0, 0, 7);
                    break;
                case TipPlacement.Right:
                    _border.Margin = new Thickness(7, 0, 0, 0);
                    break;
                case TipPlacement.Left:
                    _border.Margin = new Thickness(0, 0, 7, 0);
                    break;
            }
        }
        
        /// <summary>
        /// 设置 WS_EX_NOACTIVATE 扩展样式，防止窗口激活抢夺 IDE 焦点
        /// </summary>
        private void ApplyNoActivateStyle()
        {
            // GWL_EXSTYLE selects the extended style word. OR-ing in WS_EX_NOACTIVATE keeps every
            // bit that is already set.
            const int GWL_EXSTYLE = -20;
            const int WS_EX_NOACTIVATE = 0x08000000;

            // The handle is only valid once the source has been initialized, which is why this
            // method is called from SourceInitialized.
            var hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            int exStyle = NativeMethods.GetWindowLong(hwnd, GWL_EXSTYLE);
            NativeMethods.SetWindowLong(hwnd, GWL_EXSTYLE, exStyle | WS_EX_NOACTIVATE);
        }
        
        // === 公共静态方法 ===
        
        /// <summary>
        /// 在指定的屏幕位置显示 Claw 提示。
        /// </summary>
        public static ClawTip Show(string message, string actionText, System.Windows.Point screenPosition, System.Action onActionClick = null)
        {
            // This overload always uses the Bottom margin. It places the window through Left and
            // Top, which are in WPF units, not through SetWindowPos.
            var toast = PrepareContent(message, TipPlacement.Bottom);
            toast.Left = screenPosition.X;
            toast.Top = screenPosition.Y;
            return ShowInternal(toast);
        }
        
        /// <summary>
        /// 相对目标控件显示 Claw 提示。
        /// 坐标均通过 PointToScreen 取得（Win32 物理像素），
        /// 再由 SetWindowPos 直接定位。
        /// </summary>
        public static ClawTip Show(System.Windows.FrameworkElement target,
            TipPlacement placement, string message)
        {
            if (target == null) throw new ArgumentNullException(nameof(target));

            var toast = PrepareContent(message, placement);

            // Showing the window at opacity 0 gives it a handle for SetWindowPos and a real
            // layout, without a visible flash.
            if (!toast.IsVisible)
            {
                toast.Opacity = 0;
                toast.Show();
            }

            // 1. 目标矩形（Win32 物理像素）；先移动到目标原点并刷新布局，再测量尺寸
            var orgWin32 = target.PointToScreen(new System.Windows.Point(0, 0));
            PositionInScreenPixels(toast, orgWin32.X, orgWin32.Y);
            // UpdateLayout forces a measure pass, so ActualWidth and ActualHeight below reflect
            // the new message before they are read.
            toast.UpdateLayout();

            var maxWin32 = target.PointToScreen(
                new System.Windows.Point(target.ActualWidth, target.ActualHeight));
            // Converting the point (8, 8) and subtracting the target origin turns an 8 dip gap
            // into physical pixels. At 150% scaling, gap and gapY come out as 12.
            var orgGap = target.PointToScreen(new System.Windows.Point(8, 8));
            var arrow = target.PointToScreen(new System.Windows.Point(0, 20));
            
            // 2. 工具提示尺寸（同一坐标系统）
            var tooltipOrg = toast.PointToScreen(new System.Windows.Point(0, 0));
            var tooltipMax = toast.PointToScreen(new System.Windows.Point(toast.ActualWidth, toast.ActualHeight));
            
            // Widths and heights are taken as differences of screen points, so they are in the
            // same physical pixels that SetWindowPos uses.
            double tw = maxWin32.X - orgWin32.X;
            double th = maxWin32.Y - orgWin32.Y;
            double tooltipW = tooltipMax.X - tooltipOrg.X;
            double tooltipH = tooltipMax.Y - tooltipOrg.Y;

            double gap = orgGap.X - orgWin32.X;
            double gapY = orgGap.Y - orgWin32.Y;
            
            // 3. 根据放置方向计算 ClawTip 工具窗口的左上角位置（物理像素坐标）
            double x, y;
            // Worked example for Bottom: a target at x 500 that is 100 px wide, with a tip 60 px
            // wide, gives x = 500 + (100 - 60) / 2 = 520. A target at y 300 that is 40 px high,
            // with gapY 12, gives y = 352. Top takes the screen Y of the point 20 dip below the
            // target's top edge.
            switch (placement)
            {
                case TipPlacement.Top:
                    x = orgWin32.X + (tw - tooltipW) / 2;
                    y = arrow.Y;
                    break;
                case TipPlacement.Bottom:
                    x = orgWin32.X + (tw - tooltipW) / 2;
                    y = orgWin32.Y + th + gapY;
                    break;
                case TipPlacement.Left:
                    x = orgWin32.X - tooltipW - gap;
                    y = orgWin32.Y + (th - tooltipH) / 2;
                    break;
                case TipPlacement.Right:
                    x = orgWin32.X + tw + gap;
                    y = orgWin32.Y + (th - tooltipH) / 2;
                    break;
                // Any other placement puts the tip's corner at the target's origin.
                default:
                    x = orgWin32.X;
                    y = orgWin32.Y;
                    break;
            }
            
            PositionInScreenPixels(toast, x, y);
            return ShowInternal(toast);
        }
        
        /// <summary>
        /// 获取 ClawTip 的 HWND 后调用 WinApi.SetWindowPos，
        /// 直接使用 Win32 物理像素定位。
        /// </summary>
        private static void PositionInScreenPixels(ClawTip toast, double x, double y)
        {
            var hwnd = new System.Windows.Interop.WindowInteropHelper(toast).Handle;
            // These flags make SetWindowPos change only the position. IgnoreResize discards the 0,
            // 0 size, IgnoreZOrder discards the IntPtr.Zero insert-after handle, and DoNotActivate
            // keeps focus where it is.
            var flags = Weldalio.UI.Theming.WinApi.SetWindowPosFlags.DoNotActivate
                      | Weldalio.UI.Theming.WinApi.SetWindowPosFlags.DoNotChangeOwnerZOrder
                      | Weldalio.UI.Theming.WinApi.SetWindowPosFlags.IgnoreResize
                      | Weldalio.UI.Theming.WinApi.SetWindowPosFlags.IgnoreZOrder;
            // Math.Round uses banker's rounding here, so 520.5 becomes 520 and 521.5 becomes 522.
            if (!checked(Weldalio.UI.Theming.WinApi.SetWindowPos(
                hwnd, IntPtr.Zero,
                (int)Math.Round(x), (int)Math.Round(y), 0, 0, flags)))
            {
                // If SetWindowPos fails, the thread's last Win32 error code goes into a
                // Win32Exception.
                throw new System.ComponentModel.Win32Exception(
                    System.Runtime.InteropServices.Marshal.GetLastWin32Error(), "Cannot position ClawTip");
            }
        }
        
        // ============ 内部辅助 ============

        /// <summary>
        /// 准备 ClawTip：停止定时器，更新消息文本，应用放置布局。
        /// </summary>
        private static ClawTip PrepareContent(string message, TipPlacement placement)
        {
            var toast = Instance;
            // Stopping the earlier countdown stops a timer started for the previous message from
            // fading out the new one.
            toast._timer?.Stop();

            TextBlockExtension.SetTextKey(toast._messageText, message);
            // The margin is set before the caller measures the window, so the measured size
            // already includes the 7 dip gap.
            toast.ApplyPlacementLayout(placement);

            return toast;
        }

        /// <summary>
        /// 显示 ClawTip：执行淡入动画，启动自动关闭定时器。
        /// </summary>
        private static ClawTip ShowInternal(ClawTip toast)
        {
            // Passing null removes any running opacity animation, such as a fade-out that is half
            // done, so the fade-in starts from the current base opacity and not from the animated
            // value.
            toast.BeginAnimation(OpacityProperty, null);
            if (!toast.IsVisible)
            {
                toast.Opacity = 0;
                toast.Show();
            }

            // On a fresh show, opacity goes from 0 to 1 in 150 ms.
            var fadeIn = new DoubleAnimation(toast.Opacity, 1.0, TimeSpan.FromMilliseconds(150));
            toast.BeginAnimation(OpacityProperty, fadeIn);
            
            toast._timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(AutoCloseSeconds)
            };
            // The tick stops its own timer, so it fires once. It then fades from 1 to 0 in 200 ms
            // and hides the window, which stays in memory for the next call.
            toast._timer.Tick += (s, e) =>
            {
                toast._timer.Stop();
                var fadeOut = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(200));
                fadeOut.Completed += (s2, e2) =>
                {
                    toast.Hide();
                };
                toast.BeginAnimation(OpacityProperty, fadeOut);
            };
            toast._timer.Start();

            return toast;
        }
    }
}
