/*
 * Embeds an already existing native window in WPF. BuildWindowCore wraps the WindowHandle that was
 * set beforehand instead of creating a window, and DestroyWindowCore does nothing, so the window's
 * lifetime stays with whoever created it.
 */
namespace Battlefield.Engine
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;

    public class NativeHost : HwndHost
    {
        public IntPtr WindowHandle { get; set; }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            return new HandleRef(this, this.WindowHandle);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
        }
    }
}
