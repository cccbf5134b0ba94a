/*
 * Creates WPF window handles under mixed DPI hosting when the process runs as a Lumi child, and
 * checks that the resulting HWND really has that behavior. EnsureMixedHandle switches the calling
 * thread's DPI hosting behavior only while the handle is being created, then restores the previous
 * value. A window whose handle already exists is only checked. The two show helpers prepare the
 * handle this way before showing, and in any other role simply call Show or ShowDialog.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;

namespace Weldalio.Sdk.ModuleModel.LumiPrimary;

/// Explicit DPI opt-in for Weldalio native windows. It never changes global UI scaling.
public static class PrimaryNativeWindowDpi
{
    private const int MixedDpiHosting = 1;

    [DllImport("user32.dll", SetLastError = true)]
    private static extern int SetThreadDpiHostingBehavior(int value);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern int GetWindowDpiHostingBehavior(IntPtr hwnd);

    [DllImport("user32.dll")]
    private static extern uint GetWindowThreadProcessId(IntPtr hwnd, out uint pid);

    public static void EnsureMixedHandle(Window window)
    {
        if (window == null) throw new ArgumentNullException(nameof(window));
        // Must run on the window's dispatcher thread, because the hosting behavior set below
        // applies to the calling thread.
        window.Dispatcher.VerifyAccess();
        // Ordinary Weldalio remains PerMonitorV2 and keeps its original DPI behavior.
        if (!PrimaryModeRuntime.IsLumiChild) return;
        var helper = new WindowInteropHelper(window);
        try
        {
            // A handle is created only if none exists yet; an existing handle goes straight to the
            // check below.
            if (helper.Handle == IntPtr.Zero)
            {
                var previous = SetThreadDpiHostingBehavior(MixedDpiHosting);
                // A return of -1 is treated as failure and reported with the last Win32 error.
                if (previous == -1) throw new Win32Exception(Marshal.GetLastWin32Error(),
                    "Cannot enter mixed DPI hosting");
                try { helper.EnsureHandle(); }
                finally
                {
                    // Restoring in finally brings back the thread's previous behavior even if
                    // handle creation throws; a failed restore raises its own Win32Exception.
                    if (SetThreadDpiHostingBehavior(previous) == -1)
                        throw new Win32Exception(Marshal.GetLastWin32Error(),
                            "Cannot restore DPI hosting behavior");
                }
            }
            // This also covers a handle created earlier without mixed hosting, which fails here
            // instead of being used.
            if (GetWindowDpiHostingBehavior(helper.Handle) != MixedDpiHosting)
                throw new InvalidOperationException("Primary surface HWND must be created with mixed DPI hosting");
        }
        catch (EntryPointNotFoundException ex)
        {
            // A missing user32 entry point means these DPI APIs are unavailable, and it is
            // reported as an unsupported platform.
            throw new PlatformNotSupportedException(
                "Primary embedding requires Windows 10 version 1803 or later", ex);
        }
    }

    /// Native Owner boundary: 仅 Lumi 子进程预热 mixed HWND。普通 Weldalio 保持原
    /// PerMonitorV2 与原 Show 语义。
    public static void ShowPrimaryCompatible(Window window)
    {
        if (window == null) throw new ArgumentNullException(nameof(window));
        // For a Lumi child the mixed handle is created before Show, so the window is never shown
        // with a handle created some other way.
        if (PrimaryModeRuntime.IsLumiChild)
        {
            EnsureMixedHandle(window);
            window.Show();
        }
        else
        {
            window.Show();
        }
    }

    public static bool? ShowDialogPrimaryCompatible(Window window)
    {
        if (window == null) throw new ArgumentNullException(nameof(window));
        // Same split as ShowPrimaryCompatible, returning ShowDialog's result in both roles.
        if (PrimaryModeRuntime.IsLumiChild)
        {
            EnsureMixedHandle(window);
            return window.ShowDialog();
        }
        return window.ShowDialog();
    }
}
