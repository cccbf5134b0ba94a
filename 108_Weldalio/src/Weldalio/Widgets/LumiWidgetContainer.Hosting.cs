using System;
using System.Windows;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets;

/// <summary>
/// The half of the container that the other file calls and does not hold: following the main
/// window, the claw strip's show/hide event, letting the embedded window go, and showing or hiding
/// a native window.
/// </summary>
public partial class LumiWidgetContainer
{
    private const int WM_SIZE = 0x0005;
    private const int WM_MOVE = 0x0003;
    private const int WM_WINDOWPOSCHANGED = 0x0047;

    /// <summary>
    /// The main window's hook: the container is a child of the main window placed in its client
    /// coordinates, so it is placed again whenever the main window moves or is resized.
    /// </summary>
    private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        if (_containerHwnd != IntPtr.Zero && (msg == WM_SIZE || msg == WM_MOVE || msg == WM_WINDOWPOSCHANGED))
        {
            UpdateContainerBounds();
            SyncChildSize();
        }
        return IntPtr.Zero;
    }

    /// <summary>
    /// The claw strip publishes Visible false while it covers the widgets and true when it leaves:
    /// the native windows, which WPF cannot overlap, follow it while this control is shown.
    /// </summary>
    private void OnClawContainerEventHandler(ClawContainerEvent e)
    {
        if (_childHwnd == IntPtr.Zero || _containerHwnd == IntPtr.Zero)
            return;
        Dispatcher.BeginInvoke(new Action(() =>
        {
            if (e.Visible && IsVisible)
            {
                NativeMethods.ShowHwnd(_containerHwnd);
                NativeMethods.ShowHwnd(_childHwnd);
                UpdateContainerBounds();
                SyncChildSize();
            }
            else
            {
                NativeMethods.HideHwnd(_childHwnd);
                NativeMethods.HideHwnd(_containerHwnd);
            }
        }));
    }

    /// <summary>
    /// Lets the embedded window go (the render process closes it), removes the native container
    /// and the main window hook, and shows the placeholder again; a later Embed starts afresh.
    /// </summary>
    public void Detach()
    {
        AggregatorInstance.EventAggregator.Unsubscribe((Action<ClawContainerEvent>)OnClawContainerEventHandler);
        _source?.RemoveHook(WndProc);
        if (_childHwnd != IntPtr.Zero)
        {
            NativeMethods.HideHwnd(_childHwnd);
            NativeMethods.SetParent(_childHwnd, IntPtr.Zero);
            _childHwnd = IntPtr.Zero;
        }
        if (_containerSource != null)
        {
            _containerSource.Dispose();
            _containerSource = null;
        }
        _containerHwnd = IntPtr.Zero;
        _placeholder.Visibility = Visibility.Visible;
    }

    static partial class NativeMethods
    {
        private const int SW_HIDE = 0;
        private const int SW_SHOW = 5;

        public static void ShowHwnd(nint hWnd) => ShowWindow(hWnd, SW_SHOW);

        public static void HideHwnd(nint hWnd) => ShowWindow(hWnd, SW_HIDE);
    }
}
