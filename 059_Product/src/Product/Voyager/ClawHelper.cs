using System;
using System.Runtime.InteropServices;

namespace Product.Voyager
{
    /// <summary>
    /// The Win32 calls that the claw panels use to host an external window inside the main window.
    /// </summary>
    public static class ClawHelper
    {
        private const int SW_HIDE = 0;
        private const int SW_SHOW = 5;

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool MoveWindow(IntPtr hWnd, int x, int y, int nWidth, int nHeight, bool bRepaint);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll")]
        public static extern bool GetClientRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        public static bool ShowHwnd(IntPtr hWnd)
        {
            return hWnd != IntPtr.Zero && ShowWindow(hWnd, SW_SHOW);
        }

        public static bool HideHwnd(IntPtr hWnd)
        {
            return hWnd != IntPtr.Zero && ShowWindow(hWnd, SW_HIDE);
        }
    }
}
