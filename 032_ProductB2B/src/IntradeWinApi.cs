/*
 * Declares the user32 calls used to pass data to other windows and to set a window's display
 * affinity. The two SendMessage overloads send either a byte buffer or a copy-data record passed
 * by reference.
 */
using System;
using System.Runtime.InteropServices;

namespace Product.B2B
{
    /// <summary>
    /// 交易入口底层实现
    /// </summary>
    static class IntradeWinApi
    {
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern IntPtr SendMessage(IntPtr hWnd, Int32 Msg, Int32 wParam, byte[] lParam);

        /// <summary>A copy-data record (WM_COPYDATA's lParam): its kind, the data's size and the data.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CopyDataRecord
        {
            /// <summary>
            /// Field order and the Sequential layout must match the native copy-data record.
            /// Reordering the fields would send a garbled header.
            /// </summary>
            public IntPtr dwData;
            /// <summary>
            /// Must equal the byte count of the buffer at lpData. That buffer has to stay valid
            /// until SendMessage returns.
            /// </summary>
            public int cbData;
            public IntPtr lpData;
        }

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern IntPtr SendMessage(IntPtr hWnd, Int32 Msg, IntPtr wParam, ref CopyDataRecord lParam);

        [DllImport("user32.dll")]
        public static extern bool SetWindowDisplayAffinity(IntPtr hWnd, WindowDisplayAffinityFlags affinity);

        [Flags]
        public enum WindowDisplayAffinityFlags : uint
        {
            WDA_NONE = 0x00000000,
            WDA_MONITOR = 0x00000001,
            /// <summary>
            /// The value 0x11 includes the 0x01 bit of WDA_MONITOR.
            /// </summary>
            WDA_EXCLUDEFROMCAPTURE = 0x00000011
        }
    }
}
