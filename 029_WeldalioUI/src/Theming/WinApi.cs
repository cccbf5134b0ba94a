using System;
using System.Runtime.InteropServices;

namespace Weldalio.UI.Theming
{
    /// <summary>
    /// The Win32 calls the UI library makes: Chinese script mapping, window composition (blur),
    /// the clipboard viewer chain and window placement.
    /// </summary>
    public static class WinApi
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern int LCMapString(int Locale, uint dwMapFlags, string lpSrcStr, int cchSrc, IntPtr lpDestStr, int cchDest);

        public enum WindowCompositionAttribute
        {
            WCA_ACCENT_POLICY = 19,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct WindowCompositionAttributeData
        {
            public WindowCompositionAttribute Attribute;
            public IntPtr Data;
            public int SizeOfData;
        }

        [DllImport("user32.dll")]
        public static extern int SetWindowCompositionAttribute(IntPtr hwnd, ref WindowCompositionAttributeData data);

        [DllImport("user32.dll")]
        public static extern IntPtr SetClipboardViewer(IntPtr hWndNewViewer);

        [DllImport("user32.dll")]
        public static extern bool ChangeClipboardChain(IntPtr hWndRemove, IntPtr hWndNewNext);

        [Flags]
        public enum SetWindowPosFlags : uint
        {
            IgnoreResize = 0x0001,
            IgnoreMove = 0x0002,
            IgnoreZOrder = 0x0004,
            DoNotActivate = 0x0010,
            DoNotChangeOwnerZOrder = 0x0200,
        }

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, SetWindowPosFlags uFlags);

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(ref POINT lpPoint);

        /// <summary>
        /// The modifier flags of RegisterHotKey.
        /// </summary>
        [Flags]
        public enum KeyModifiers : uint
        {
            None = 0,
            Alt = 0x1,
            Control = 0x2,
            Shift = 0x4,
            Windows = 0x8,
        }

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, KeyModifiers fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
    }
}
