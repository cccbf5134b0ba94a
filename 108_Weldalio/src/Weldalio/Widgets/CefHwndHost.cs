using System;
using System.Windows;
using System.Windows.Interop;
using Weldalio.UI.Theming;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Wraps an existing native window handle inside WPF.
    /// </summary>
    public class CefHwndHost : HwndHost
    {
        /// <summary>
        /// Win32 index and style flags used with window-style calls.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_CHILD = 0x40000000; //child window
        private const int WS_BORDER = 0x00800000; //window with border

        private readonly IntPtr _childHandle = IntPtr.Zero;

        public CefHwndHost(IntPtr handle)
        {
            _childHandle = handle;
        }

        /// <summary>
        /// Makes the hosted window a borderless child of the host and hands its handle to WPF.
        /// </summary>
        protected override System.Runtime.InteropServices.HandleRef BuildWindowCore(System.Runtime.InteropServices.HandleRef hwndParent)
        {
            int style = WinApi.GetWindowLong(_childHandle, GWL_STYLE);
            WinApi.SetWindowLong(_childHandle, GWL_STYLE, (style | WS_CHILD) & ~WS_BORDER);
            WinApi.SetParent(_childHandle, hwndParent.Handle);
            return new System.Runtime.InteropServices.HandleRef(this, _childHandle);
        }

        /// <summary>
        /// Left empty, so the hosted handle is not destroyed when WPF tears down the host.
        /// </summary>
        protected override void DestroyWindowCore(System.Runtime.InteropServices.HandleRef hwnd)
        {
        }
    }
}
