/*
 * Exposes the Win32 GetCursorPos call from User32.dll, which fills the passed POINT with the
 * cursor position in screen coordinates.
 */
using System.Windows;

namespace Module.Charting
{
    public static class Win32
    {
        /// <summary>
        /// 获得当前鼠标坐标
        /// </summary>
        [System.Runtime.InteropServices.DllImport("User32.dll")] //win32 位置函数
        public static extern bool GetCursorPos(ref POINT point);
        public struct POINT
        {
            public int X;
            public int Y;
        }
    }
}
