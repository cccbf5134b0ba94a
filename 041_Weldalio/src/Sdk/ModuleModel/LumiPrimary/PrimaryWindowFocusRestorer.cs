/*
 * Tracks which window of an embedded client last held focus, so that it can be restored later.
 * Attach runs on the window's dispatcher thread and, once the client HWND exists, installs two
 * out-of-context WinEvent hooks: one for foreground changes in all processes and one for focus
 * changes limited to the client's process. Both hooks feed OnWinEvent, which hands foreground
 * events to PrimaryWindowFocusPolicy.OnForeground and focus events to OnFocus. The restorer also
 * serves as the policy's IPrimaryWindowFocusApi, giving it the main handle, the foreground window
 * and owner lookups. Closing the main window disposes the restorer.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
namespace Weldalio.Sdk.ModuleModel.LumiPrimary
{
/// <summary>客户端窗口激活顺序和证据验证器。</summary>
internal sealed partial class PrimaryWindowFocusPolicy : IDisposable
{
    private readonly IPrimaryWindowFocusApi api;
    /// <summary>
    /// Given work is posted to the window dispatcher at Input priority, as set up in the restorer's
    /// constructor.
    /// </summary>
    private readonly Action<Action> defer;
    private IntPtr popup;
    private IntPtr mainFocus;
    /// <summary>
    /// Incremented by Dispose, so any value captured before disposal no longer matches afterwards.
    /// </summary>
    private int revision;
    private bool disposed;
    /// <summary>弹窗的拥有者句柄。</summary>
    private System.Collections.Generic.List<IntPtr> owners = new System.Collections.Generic.List<IntPtr>();
    /// <summary>创建一个可测试的焦点策略。</summary>
    internal PrimaryWindowFocusPolicy(IPrimaryWindowFocusApi api, Action<Action> defer)
    {
        this.api = api;
        this.defer = defer;
    }
    /// <summary>记录客户端窗口获得的焦点。</summary>
    internal void OnFocus(IntPtr window)
    {
        // mainFocus changes only while not disposed and when both api.Contains(api.Main, window)
        // and api.IsUsable(window) hold; any other window leaves the last recorded value in place.
        if (!disposed && api.Contains(api.Main, window) && api.IsUsable(window)) mainFocus = window;
    }
    /// <summary>释放焦点策略持有的临时证据。</summary>
    public void Dispose()
    {
        disposed = true;
        revision++;
        popup = IntPtr.Zero;
        owners.Clear();
    }
}
/// <summary>恢复客户端内最后一次得到执行权的窗口。</summary>
public sealed partial class PrimaryWindowFocusRestorer : IDisposable, IPrimaryWindowFocusApi
{
    private readonly Window mainWindow;
    private readonly IntPtr main;
    private readonly uint thread;
    private readonly uint process;
    private readonly Native.WinEvent callback;
    private readonly PrimaryWindowFocusPolicy policy;
    private IntPtr foregroundHook;
    private IntPtr focusHook;
    private bool disposed;
    /// <summary>在当前窗口线程安装一次性的焦点订阅。</summary>
    public static IDisposable Attach(Window window)
    {
        // Throws if called off the window's dispatcher thread, so the out-of-context hooks are
        // installed on that thread.
        window.Dispatcher.VerifyAccess();
        if (!PrimaryModeRuntime.IsLumiChild) throw new InvalidOperationException("Focus restoration requires an embedded client");
        return new PrimaryWindowFocusRestorer(window);
    }
    /// <summary>注册当前客户端的一组 WinEvent 钩子和释放路径。</summary>
    private PrimaryWindowFocusRestorer(Window window)
    {
        mainWindow = window;
        main = new WindowInteropHelper(window).Handle;
        thread = Native.GetWindowThreadProcessId(main, out process);
        // WindowInteropHelper gives a zero handle before the window is created, and
        // GetWindowThreadProcessId then returns thread 0, so the window must be shown or sourced
        // before Attach.
        if (main == IntPtr.Zero || thread == 0) throw new InvalidOperationException("Create the client HWND before attaching focus restoration");
        policy = new PrimaryWindowFocusPolicy(this, action => window.Dispatcher.BeginInvoke(DispatcherPriority.Input, action));
        // Kept in a readonly field so the delegate handed to native code stays referenced, and is
        // not collected, for as long as the hooks live.
        callback = OnWinEvent;
        try
        {
            foregroundHook = Native.SetWinEventHook(Native.EventSystemForeground, Native.EventSystemForeground, IntPtr.Zero, callback, 0, 0, Native.OutOfContext);
            // SetLastError is set on the import, so GetLastWin32Error reports why the hook failed.
            if (foregroundHook == IntPtr.Zero) throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error(), "Cannot observe foreground changes");
            // Passing the process id limits focus events to the client's own windows, whereas the
            // foreground hook above passes 0 and sees every process.
            focusHook = Native.SetWinEventHook(Native.EventObjectFocus, Native.EventObjectFocus, IntPtr.Zero, callback, process, 0, Native.OutOfContext);
            if (focusHook == IntPtr.Zero) throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error(), "Cannot observe client focus");
            window.Closed += OnMainClosed;
            // Seeds the policy with the current foreground window, because the hook only reports
            // changes made after it was installed.
            policy.OnForeground(Native.GetForegroundWindow());
        }
        catch
        {
            // Any failure after the first hook calls Dispose before rethrowing, so a half-built
            // instance goes through the normal release path.
            Dispose();
            throw;
        }
    }
    /// <summary>把系统事件转换为安全的激活动作。</summary>
    private void OnWinEvent(IntPtr hook, uint eventType, IntPtr hwnd, int objectId, int childId, uint eventThread, uint eventTime)
    {
        // Events are dropped once disposed, during dispatcher shutdown, outside an embedded child,
        // or after the runtime's lifetime is cancelled or a lifecycle change is requested.
        if (disposed || mainWindow.Dispatcher.HasShutdownStarted || !PrimaryModeRuntime.IsLumiChild || PrimaryModeRuntime.Current.Lifetime.IsCancellationRequested || PrimaryModeRuntime.Current.LifecycleRequested) return;
        try
        {
            if (eventType == Native.EventSystemForeground) policy.OnForeground(hwnd);
            else if (eventType == Native.EventObjectFocus) policy.OnFocus(hwnd);
        }
        catch (Exception ex)
        {
            // Logs only the exception type name, and the exception is not rethrown to the native
            // hook caller.
            Weldalio.Core.Protocols.Logger.Warning("[PrimaryFocus] " + ex.GetType().Name, true);
        }
    }
    /// <summary>客户端主窗口关闭时释放钩子。</summary>
    private void OnMainClosed(object sender, EventArgs args) { Dispose(); }
    IntPtr IPrimaryWindowFocusApi.Main { get { return main; } }
    IntPtr IPrimaryWindowFocusApi.Foreground { get { return Native.GetForegroundWindow(); } }
    /// <summary>
    /// GW_OWNER returns the owner window, or zero when the window has none.
    /// </summary>
    IntPtr IPrimaryWindowFocusApi.Owner(IntPtr window) { return Native.GetWindow(window, Native.GwOwner); }
    private static class Native
    {
        /// <summary>
        /// Win32 EVENT_SYSTEM_FOREGROUND and EVENT_OBJECT_FOCUS; WINEVENT_OUTOFCONTEXT is 0, so
        /// callbacks arrive through the installing thread's message loop.
        /// </summary>
        internal const uint EventSystemForeground = 3;
        internal const uint EventObjectFocus = 0x8005;
        internal const uint OutOfContext = 0;
        internal const uint GaParent = 1;
        internal const uint GaRoot = 2;
        internal const uint GaRootOwner = 3;
        internal const uint GwOwner = 4;
        internal delegate void WinEvent(IntPtr hook, uint eventType, IntPtr hwnd, int objectId, int childId, uint thread, uint time);
        [DllImport("user32.dll", EntryPoint = "SetWinEventHook", SetLastError = true)]
        internal static extern IntPtr SetWinEventHook(uint first, uint last, IntPtr module, WinEvent callback, uint process, uint thread, uint flags);
        [DllImport("user32.dll", EntryPoint = "UnhookWinEvent")]
        internal static extern bool UnhookWinEvent(IntPtr hook);
        [DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId")]
        internal static extern uint GetWindowThreadProcessId(IntPtr hwnd, out uint process);
        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
        internal static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll", EntryPoint = "GetAncestor")]
        internal static extern IntPtr GetAncestor(IntPtr hwnd, uint flags);
        [DllImport("user32.dll", EntryPoint = "GetWindow")]
        internal static extern IntPtr GetWindow(IntPtr hwnd, uint command);
        [DllImport("user32.dll", EntryPoint = "IsWindowVisible")]
        internal static extern bool IsWindowVisible(IntPtr hwnd);
        [DllImport("user32.dll", EntryPoint = "IsWindowEnabled")]
        internal static extern bool IsWindowEnabled(IntPtr hwnd);
        [DllImport("user32.dll", EntryPoint = "IsIconic")]
        internal static extern bool IsIconic(IntPtr hwnd);
        [DllImport("user32.dll", EntryPoint = "IsChild")]
        internal static extern bool IsChild(IntPtr parent, IntPtr child);
        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        internal static extern bool SetForegroundWindow(IntPtr hwnd);
        [DllImport("user32.dll", EntryPoint = "SetFocus")]
        internal static extern IntPtr SetFocus(IntPtr hwnd);
    }
}
}
