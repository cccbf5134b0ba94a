using System;

namespace Product.Voyager
{
    /// <summary>
    /// The watcher's other half: the hook callback, which reports the target window shown (shown or
    /// restored) or hidden (hidden or minimized), and the release of both hooks.
    /// </summary>
    public partial class ExternalWindowWatcher
    {
        private void WinEventProc(IntPtr hWinEventHook, uint eventType, IntPtr hwnd, int idObject, int idChild, uint dwEventThread, uint dwmsEventTime)
        {
            // The hooks cover the whole target process: only the target window itself counts.
            if (hwnd != _targetHwnd || idObject != OBJID_WINDOW)
            {
                return;
            }
            switch (eventType)
            {
                case EVENT_OBJECT_SHOW:
                case EVENT_SYSTEM_MINIMIZEEND:
                    VisibilityChanged?.Invoke(true);
                    break;
                case EVENT_OBJECT_HIDE:
                case EVENT_SYSTEM_MINIMIZESTART:
                    VisibilityChanged?.Invoke(false);
                    break;
            }
        }

        public void Dispose()
        {
            if (_hookShowHide != IntPtr.Zero)
            {
                UnhookWinEvent(_hookShowHide);
                _hookShowHide = IntPtr.Zero;
            }
            if (_hookMinimize != IntPtr.Zero)
            {
                UnhookWinEvent(_hookMinimize);
                _hookMinimize = IntPtr.Zero;
            }
        }
    }
}
