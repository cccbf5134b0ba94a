/*
 * Watches one external window through out-of-context WinEvent hooks limited to the process that
 * owns it. The constructor records the handle, looks up the owning process id, and stores the
 * callback delegate in a field. Start installs two hooks, one for show/hide and one for minimize
 * start/end, and both route to WinEventProc. ClawContainer subscribes to VisibilityChanged.
 */
using System;
using System.Runtime.InteropServices;

namespace Product.Voyager
{
    /// <summary>
    /// 监控目标外部窗口(HWND)的显示/隐藏/最小化状态
    /// </summary>
    public partial class ExternalWindowWatcher : IDisposable
    {
        private const uint EVENT_OBJECT_SHOW = 0x8002; // 32770
        private const uint EVENT_OBJECT_HIDE = 0x8003; // 32771
        private const uint EVENT_SYSTEM_MINIMIZESTART = 0x0016;
        private const uint EVENT_SYSTEM_MINIMIZEEND = 0x0017;
        /// <summary>
        /// Out-of-context callbacks run on the thread that set the hook, and that thread needs a
        /// message loop to receive them.
        /// </summary>
        private const uint WINEVENT_OUTOFCONTEXT = 0;
        private const int OBJID_WINDOW = 0;

        private readonly IntPtr _targetHwnd;
        /// <summary>
        /// The hooks filter by process and not by window, so events from any window of that process
        /// reach the callback.
        /// </summary>
        private readonly uint _targetProcessId;
        private IntPtr _hookShowHide;
        private IntPtr _hookMinimize;
        /// <summary>
        /// Kept in a field so that the garbage collector does not collect the delegate while the
        /// native hooks can still call it.
        /// </summary>
        private readonly WinEventDelegate _procDelegate;

        public event Action<bool> VisibilityChanged;

        [DllImport("user32.dll")]
        private static extern IntPtr SetWinEventHook(
            uint eventMin, uint eventMax,
            IntPtr hmodWinEventProc,
            WinEventDelegate lpfnWinEventProc,
            uint idProcess, uint idThread,
            uint dwFlags);

        [DllImport("user32.dll")]
        private static extern bool UnhookWinEvent(IntPtr hWinEventHook);

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        public ExternalWindowWatcher(IntPtr targetHwnd)
        {
            _targetHwnd = targetHwnd;
            GetWindowThreadProcessId(targetHwnd, out _targetProcessId);
            _procDelegate = WinEventProc;
        }

        /// <summary>
        /// Each hook's event range includes both ends, so each hook covers exactly its pair of
        /// events.
        /// </summary>
        public void Start()
        {
            // 监听 Show/Hide 事件（通过进程ID精确过滤目标窗口）
            _hookShowHide = SetWinEventHook(
                EVENT_OBJECT_SHOW, EVENT_OBJECT_HIDE, IntPtr.Zero,
                _procDelegate, _targetProcessId, 0, WINEVENT_OUTOFCONTEXT);

            // 监听 最小化/恢复 事件
            _hookMinimize = SetWinEventHook(
                EVENT_SYSTEM_MINIMIZESTART, EVENT_SYSTEM_MINIMIZEEND, IntPtr.Zero,
                _procDelegate, _targetProcessId, 0, WINEVENT_OUTOFCONTEXT);
        }

        private delegate void WinEventDelegate(
            IntPtr hWinEventHook,
            uint eventType,
            IntPtr hwnd,
            int idObject,
            int idChild,
            uint dwEventThread,
            uint dwmsEventTime);
    }
}
