/*
 * Hosts a foreign native window inside a WPF Border by reparenting it into a hidden child HWND of
 * the main window, then keeping that HWND over this control's area. Embed creates the container on
 * first use, reparents the child and sizes it. UpdateContainerBounds places the container over
 * this control in physical pixels, and SyncChildSize stretches the child to fill the container's
 * client area. SizeChanged and IsVisibleChanged keep position and native visibility in step, and
 * visibility also switches the ClawContainerEvent subscription. The constructor needs
 * Application.Current.MainWindow to exist, and hooks WndProc into it either at once or after
 * SourceInitialized.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
namespace Weldalio.Widgets;
public partial class LumiWidgetContainer : Border
{
    /// <summary>
    /// Holds the HwndSource that owns the container HWND, so the source stays referenced for as
    /// long as this control lives.
    /// </summary>
    private HwndSource _containerSource;

    // 占位文本
    private readonly TextBlock _placeholder;
    #region 嵌入窗体
    /// <summary>
    /// The main window's HwndSource, which receives the WndProc hook.
    /// </summary>
    private HwndSource _source;
    public nint ChildHwnd => _childHwnd;
    /// <summary>
    /// Gets the PubSubEvent&lt;TPayload&gt; from the given aggregator and subscribes the action
    /// with the thread option, returning the token for later unsubscription.
    /// </summary>
    public static SubscriptionToken Subscribe<TPayload>(IEventAggregator eventAggregator, Action<TPayload> action, EventAggragetor.Abstraction.ThreadOption threadOption)
    {
        return eventAggregator.GetEvent<EventAggragetor.Abstraction.PubSubEvent<TPayload>>().Subscribe(action, threadOption);
    }
    /// <summary>
    /// Zero until Embed runs, and zero means nothing is embedded; the visibility and sizing code
    /// bail out on it.
    /// </summary>
    private nint _childHwnd = IntPtr.Zero;
    /// <summary>
    /// Created lazily by the first Embed call.
    /// </summary>
    private nint _containerHwnd = IntPtr.Zero;
    public LumiWidgetContainer()
    {
        // 构造占位 TextBlock
        _placeholder = new TextBlock
        {
            Text = "Lumi 调试面板",
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
            Foreground = Brushes.Gray,
            FontSize = 12
        };

        // 将它设置为本 Border 的内容
        Child = _placeholder;

        SizeChanged += OnSizeChanged;
        IsVisibleChanged += OnVisibleChanged;
        // The main window has no presentation source until its HWND exists, so a null result
        // defers the hook to SourceInitialized.
        _source = (HwndSource)PresentationSource.FromVisual(System.Windows.Application.Current.MainWindow);
        if (_source != null)
        {
            _source?.AddHook(WndProc);
        }
        else
        {
            System.Windows.Application.Current.MainWindow.SourceInitialized += OnSourceInitialized;
        }
    }
    private void OnSourceInitialized(object sender, EventArgs e)
    {
        // Detaches itself so the hook is added only once.
        System.Windows.Application.Current.MainWindow.SourceInitialized -= OnSourceInitialized;
        _source = (HwndSource)PresentationSource.FromVisual(System.Windows.Application.Current.MainWindow);
        _source?.AddHook(WndProc);
    }
    public void Embed(nint childHwnd)
    {
        // The main window's handle must exist by now, since the container is created as its child.
        if (_containerHwnd == IntPtr.Zero)
            _containerHwnd = CreateContainerHwnd();
        // Passing the same handle again does nothing, and the sizes are not re-synced either.
        if(_childHwnd == childHwnd)
            return; // 已经这个子窗口已呈现
        {
            _childHwnd = childHwnd; // 更新新窗口的句柄
            _placeholder.Visibility = System.Windows.Visibility.Collapsed; // 隐藏占位
            // The container was hidden when it was created, so it is shown before the child is
            // moved into it.
            NativeMethods.ShowHwnd(_containerHwnd);
            NativeMethods.SetParent(_childHwnd, _containerHwnd);
            UpdateContainerBounds();
            SyncChildSize();
            // A second pass at Loaded priority recomputes the bounds after layout has run, when
            // ActualWidth and ActualHeight reflect the new state.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded,new Action(() =>
            {
                UpdateContainerBounds();
                SyncChildSize();
            }));
        }
    }
    private void OnSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
    {
        UpdateContainerBounds();
        SyncChildSize();
    }

    private void OnVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
    {
        // Unsubscribing before subscribing keeps one subscription however often the control
        // becomes visible.
        if ((bool)e.NewValue)
        {
            AggregatorInstance.EventAggregator.Unsubscribe((Action<ClawContainerEvent>)OnClawContainerEventHandler);
            AggregatorInstance.EventAggregator.Subscribe((Action<ClawContainerEvent>)OnClawContainerEventHandler);
        }
        else
        {
            AggregatorInstance.EventAggregator.Unsubscribe((Action<ClawContainerEvent>)OnClawContainerEventHandler);
        }
        // Native show and hide apply only once a child has been embedded.
        if (_childHwnd == IntPtr.Zero) return;

        if ((bool)e.NewValue)
        {
            NativeMethods.ShowHwnd(_containerHwnd);
            NativeMethods.ShowHwnd(_childHwnd);
            // The deferred resize repositions the container, because the layout may have changed
            // while it was hidden.
            Dispatcher.BeginInvoke(new Action(() => OnSizeChanged(null, null)));
        }
        else
        {
            NativeMethods.HideHwnd(_childHwnd);
            NativeMethods.HideHwnd(_containerHwnd);
        }
    }
    private void UpdateContainerBounds()
    {
        if (_containerHwnd == IntPtr.Zero)
            return;
        // PointToScreen throws when the control is not connected to a presentation source, so the
        // move is skipped then.
        var source = PresentationSource.FromVisual(this);
        if (source == null)
            return;
        // 1. 计算本控件在全局屏幕上的位置
        Point locationOnScreen = this.PointToScreen(new Point(0, 0));
        // The container is a child of the main window, so its position is taken relative to that
        // window's client area.
        var parentWnd = Application.Current.MainWindow;
        // 将屏幕坐标转换为主窗口客户区下的偏移量（逻辑单位）
        Point offsetInParent = parentWnd.PointFromScreen(locationOnScreen);
        // 2. 从 VisualTree 拿到当前的 DpiScale（含 DpiScaleX,DpiScaleY）
        var dpi = VisualTreeHelper.GetDpi(this);
        // 3. 乘以 DpiScaleX/DpiScaleY 转为物理像素
        int physX = (int)(offsetInParent.X * dpi.DpiScaleX);
        // For example, an offset of (100.5, 40) at 150% scale becomes (150, 60), because the cast
        // truncates toward zero.
        int physY = (int)(offsetInParent.Y * dpi.DpiScaleY);
        int winW = (int)(ActualWidth * dpi.DpiScaleX);
        int winH = (int)(ActualHeight * dpi.DpiScaleY);
        // 4. 移动容器窗口
        NativeMethods.MoveWindow(
            hWnd: _containerHwnd,
            x: physX,
            y: physY,
            w: winW,
            h: winH,
            repaint: true
        );
    }
    private void SyncChildSize()
    {
        if (_childHwnd == IntPtr.Zero || _containerHwnd == IntPtr.Zero) return;
        // A client rect has its origin at 0,0, so Right - Left is the width.
        NativeMethods.GetClientRect(_containerHwnd, out var rc);
        int w = rc.Right - rc.Left, h = rc.Bottom - rc.Top;
        // A zero-sized container leaves the child's size unchanged.
        if (w > 0 && h > 0)
            NativeMethods.MoveWindow(_childHwnd, 0, 0, w, h, true);
    }
    // 创建一个隐藏的 HwndSource,作为子窗口的“容器”
    private nint CreateContainerHwnd()
    {
        var parentHwnd = new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle;
        // The 1x1 size is only a starting value, and UpdateContainerBounds sets the real bounds.
        var parameters = new HwndSourceParameters("LumiDebugHost")
        {
            ParentWindow = parentHwnd,
            WindowStyle = 0x50000000, // WS_CHILD | WS_VISIBLE
            ExtendedWindowStyle = 0,
            PositionX = 0,
            PositionY = 0,
            Width = 1,
            Height = 1
        };
        _containerSource = new HwndSource(parameters);
        // Hidden at once despite WS_VISIBLE, and shown later by Embed.
        NativeMethods.HideHwnd(_containerSource.Handle);
        return _containerSource.Handle;
    }

    static partial class NativeMethods
    {
        [DllImport("user32.dll")] public static extern nint SetParent(nint hWndChild, nint hWndNewParent);
        [DllImport("user32.dll")] public static extern bool MoveWindow(nint hWnd, int x, int y, int w, int h, bool repaint);
        [DllImport("user32.dll")] public static extern bool GetClientRect(nint hWnd, out RECT rc);
        [DllImport("user32.dll")] public static extern bool ShowWindow(nint hWnd, int nCmd);
        /// <summary>
        /// Sequential layout matching the Win32 RECT used by GetClientRect.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)] public struct RECT { public int Left, Top, Right, Bottom; }
    }
    #endregion
}
