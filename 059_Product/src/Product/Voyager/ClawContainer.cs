/*
 * Hosts an external window inside the WPF main window, placed where a DockPanel sits in the
 * layout. The constructor puts the DockPanel inside a UserControl as the border's child and
 * subscribes to its size, layout and visibility events. It also adds a message hook to the main
 * window, either at once or after SourceInitialized, and removes that hook when the main window
 * closes. When an Embed command arrives for this container's window name, EmbedChild does the work
 * in order: it creates a hidden native host under the main window, reparents the external window
 * into that host, starts an ExternalWindowWatcher on it, sizes it, shows the host and sends a
 * "notify" pipe command. UpdateContainerBounds moves the host to cover the DockPanel, measured in
 * device pixels.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Core.Interfaces;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Product.Voyager
{
    public partial class ClawContainer : Border
    {
        /// <summary>
        /// Standard Win32 style bits, combined so that the host HwndSource is created as a visible
        /// child of the main window.
        /// </summary>
        private const int WS_CHILD = 0x40000000;
        private const int WS_VISIBLE = 0x10000000;

        /// <summary>
        /// The native host window is moved to follow this panel's on-screen rectangle.
        /// </summary>
        private readonly DockPanel _embedContainer;

        /// <summary>
        /// Zero until the first accepted EmbedChild. EmbedChild compares a new handle with this one
        /// to spot a repeat embed and to decide whether the watcher must be replaced.
        /// </summary>
        private IntPtr _childHwnd = IntPtr.Zero;
        /// <summary>
        /// Created lazily by GetContainerHwnd on first use, from either UpdateContainerBounds or
        /// EmbedChild.
        /// </summary>
        private IntPtr _containerHwnd = IntPtr.Zero;
        /// <summary>
        /// An Embed command is accepted only when its name equals this value exactly. The value
        /// also picks the notify command.
        /// </summary>
        private readonly string _windowName;
        private HwndSource _source;
        private int _lastContainerX;
        private int _lastContainerY;
        private bool _hasLastContainerPos;
        private ExternalWindowWatcher _monitor;
        private HwndSource _containerSource;

        public ClawContainer(string windowName)
        {
            _windowName = windowName;
            this.SetBackgroundKey(BrushKeys.F2);

            _embedContainer = new DockPanel() { LastChildFill = true };
            _embedContainer.SizeChanged += OnContainerSizeChanged;
            _embedContainer.LayoutUpdated += OnLayoutUpdated;
            _embedContainer.IsVisibleChanged += OnVisibleChanged;

            this.Child = new UserControl { Content = _embedContainer };

            // Every instance subscribes to the same command binding, so each container must filter
            // the commands by window name itself.
            ConsoleCommands.WebBrowserChangeCommand.command_binding.Executed += OnClawEventHandler;

            // The main window may have no HwndSource yet, in which case this is null and the hook
            // is added later in OnSourceInitialized.
            _source = PresentationSource.FromVisual(Application.Current.MainWindow) as HwndSource;

            if (_source != null)
            {
                _source?.AddHook(WndProc);
            }
            else
            {
                Application.Current.MainWindow.SourceInitialized += OnSourceInitialized ;
            }
            Application.Current.MainWindow.Closed += OnClosed;
        }
        private void OnClosed(object sender, EventArgs e)
        {
            _source?.RemoveHook(WndProc);
            _source = null;
        }
        private void OnSourceInitialized(object sender, EventArgs e)
        {
            // Unsubscribing first means the hook is added only once, even if the event fires
            // again.
            Application.Current.MainWindow.SourceInitialized -= OnSourceInitialized;
            _source = PresentationSource.FromVisual(Application.Current.MainWindow) as HwndSource;
            _source?.AddHook(WndProc);
        }

        private bool _resendShowPending = false;

        /// <summary>
        /// 外部工具调用此方法标记：下次 Z-Order 检测到窗口可见时需要补一次通知。
        /// 用途：社区窗口关闭后重新打开时，ContentRendered 触发太早（窗口未完全可见），
        /// Z-Order 检测不到可见↔隐藏的跳变，因此用首次可见作为兜底。
        /// </summary>
        public void MarkCommunityClosed()
        {
            _resendShowPending = true;
        }

        private void OnClawEventHandler(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // A parameter that is not ClawEventArgs, or any action type other than Embed, is
            // ignored.
            var args = e.Parameter as ClawEventArgs;
            if (args != null && args.Type == ClawEventArgs.ClawActionType.Embed)
            {
                EmbedChild(args.ChildHwnd, args.WindowName);
            }
        }

        /// <summary>
        /// Raised at the end of EmbedChild, and only when the window name is "Chat".
        /// </summary>
        public event Action ChatEmbedded;


        /// <summary>
        /// When width is NaN, the panel's ActualWidth is used. Otherwise the given width in DIPs is
        /// converted: at 150% scale, width 400 gives Math.Round(600) = 600 px.
        /// </summary>
        private void UpdateContainerBounds(double width = double.NaN)
        {
            if (_containerHwnd == IntPtr.Zero)
            {
                _containerHwnd = GetContainerHwnd();
            }

            var source = PresentationSource.FromVisual(_embedContainer);
            // PointToScreen throws when the visual is not connected to a presentation source, so
            // the method stops here instead.
            if (source == null) return;

            // 相对坐标
            var center = _embedContainer.PointToScreen(new System.Windows.Point(0, 0));
            // The host is a child window, so its position must be relative to the main window's
            // client area and not to the screen.
            var hostPos = Application.Current.MainWindow.PointFromScreen(center);

            // 缩放
            var dpi = VisualTreeHelper.GetDpi(this);
            double dpiScaleX = dpi.DpiScaleX;
            double dpiScaleY = dpi.DpiScaleY;
            // Casting truncates the value: at 150%, a position of (10.4, 20) gives 15.6 → 15 and
            // 30.
            int px = (int)(hostPos.X * dpiScaleX);
            int py = (int)(hostPos.Y * dpiScaleY);

            int height = (int)(_embedContainer.ActualHeight * dpiScaleY);
            int decWidth = (int)(_embedContainer.ActualWidth * dpiScaleX);
            int sWidth = double.IsNaN(width) ? decWidth : (int)Math.Round(width * dpiScaleX);

            ClawHelper.MoveWindow(_containerHwnd, px, py, sWidth, height, true);
        }

        /// <summary>
        /// 判断当前窗口类型对应的 embedded 命令，用于在窗口上线但 EmbedChild 未被调用时补发一次
        /// 典型场景：社区窗口关闭后通过拉起按钮重开，父HWND 已被 SetParent 到 voyager（检测到跳变会
        /// 调用 EmbedChild，但其内部对 childHwnd 相同的二次调用不会重发 show_x），需要此补偿通知
        /// </summary>
        private string GetEmbeddedCommand()
        {
            // Any name not listed falls back to the string "Embed".
            switch (_windowName)
            {
                case "project":   return "show_project";
                case "ai_watch":  return "show_ai_watch";
                case "auto_task": return "show_task";
                case "skill_hub": return "show_skill";
                case "setting":   return "show_setting";
                case "library":   return "show_library";
                case "community": return "show_community";
                case "expert":    return "show_expert";
                case "feedback":  return "show_feedback";
                default:          return "Embed";
            }
        }



        private void EmbedChild(IntPtr childHwnd, string windowName)
        {
            // Several containers receive the same command, so a zero handle or another container's
            // name is dropped here.
            if (childHwnd == IntPtr.Zero || windowName != _windowName)
            {
                return;
            }
            // 已经嵌入过并done，不重复
            if (childHwnd == _childHwnd && windowName == _windowName && windowName != "Chat")
            {
                return;
            }

            if (_containerHwnd == IntPtr.Zero)
            {
                _containerHwnd = GetContainerHwnd();
            }
            var previousChild = _childHwnd;
            _childHwnd = childHwnd;

            // A new watcher is created whenever a later embed brings a different child handle.
            if (_monitor == null || previousChild != _childHwnd)
            {
                // Unsubscribing before Dispose stops the old watcher's events from reaching this
                // container.
                if (_monitor != null)
                {
                    _monitor.VisibilityChanged -= OnVisibilityChanged;
                    _monitor.Dispose();
                }
                _monitor = new ExternalWindowWatcher(_childHwnd);
                _monitor.VisibilityChanged += OnVisibilityChanged;
                _monitor.Start();
            }

            if (windowName == "Chat")
            {
                // Publishes the chat window handle to the IClawManager service.
                WeldalioContextHelper.WeldalioContext.GetInterface<Weldalio.Context.IClawManager>().EmbedHwnd = childHwnd;
            }

            // Reparenting must come before SyncChildSize, so that the child's (0, 0) position is
            // measured from the host's client area.
            ClawHelper.SetParent(_childHwnd, _containerHwnd);

            // 首次嵌入时补同步一次尺寸，可能之前 ClawChatBox 还没初始化完 WidthProperty
            // 导致 OnContainerSizeChanged That Times 0x0 skipped，这里兜底强制重算
            SyncChildSize();

            var command = GetEmbeddedCommand();

            // The host was created hidden. It is shown only once the child has been placed inside
            // it.
            ClawHelper.ShowHwnd(_containerHwnd);
            // The returned task is not awaited, so EmbedChild continues without waiting for the
            // send to finish.
            PipeServiceHost.Instance.SendCommandAsync("notify", command);

            if (windowName == "Chat")
            {
                ChatEmbedded?.Invoke();
            }
        }


        /// <summary>
        /// The host starts at 1×1 at (0, 0) until UpdateContainerBounds moves it. Keeping it in
        /// _containerSource holds a reference to the HwndSource.
        /// </summary>
        private IntPtr GetContainerHwnd()
        {
            var handle = new WindowInteropHelper(Application.Current.MainWindow).Handle;
            var p = new HwndSourceParameters("EmbedHost")
            {
                ParentWindow = handle,
                WindowStyle = WS_CHILD | WS_VISIBLE,
                ExtendedWindowStyle = 0,
                PositionX = 0,
                PositionY = 0,
                Width = 1,
                Height = 1,
            };

            _containerSource = new HwndSource(p);

            // 初始隐藏容器，防止外部窗口跳闪
            ClawHelper.HideHwnd(_containerSource.Handle);

            return _containerSource.Handle;
        }

        private void SyncChildSize()
        {
            // Does nothing until both the child and the host exist.
            if (_childHwnd == IntPtr.Zero || _containerHwnd == IntPtr.Zero) return;
            ClawHelper.RECT rect;
            ClawHelper.GetClientRect(_containerHwnd, out rect);

            int width = rect.Right - rect.Left;
            int height = rect.Bottom - rect.Top;

            // A host with zero size, for example before the first layout pass, is skipped. A
            // client rect of 0..800 × 0..600 moves the child to (0, 0, 800, 600).
            if (width <= 0 || height <= 0) return;

            ClawHelper.MoveWindow(_childHwnd, 0, 0, width, height, true);
        }

        private void ForceContainerResize()
        {
            // Reuses the size-changed handler directly, passing null as both sender and arguments.
            OnContainerSizeChanged(null, null);
        }
    }
}
