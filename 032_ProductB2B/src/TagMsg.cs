/*
 * Holds a window message's handle, message id, two parameters, time, point and a private extra
 * value.
 */
using System;

namespace Product.B2B
{
    /// <summary>
    /// Windows消息结构
    /// </summary>
    public struct TagMsg
    {
        public IntPtr hwnd;
        public uint message;
        public uint wParam;
        public uint lParam;
        public long time;
        internal POINT pt;
        public long lPrivate;
    }
}
