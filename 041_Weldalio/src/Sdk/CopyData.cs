using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The WM_COPYDATA records that the client exchanges with the trading client and its other
    /// helper programs: what the sender hands over (<see cref="COPYDATASTRUCT_C_SHARP"/>) and what a
    /// window receives (<see cref="COPYDATASTRUCT_C_SHARP_EX"/>, the text decoded and the raw pointer kept).
    /// </summary>
    public static class CopyData
    {
        public const int WM_COPYDATA = 0x4A;

        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT_C_SHARP
        {
            public uint dwData;
            public uint cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        public struct COPYDATASTRUCT_C_SHARP_EX
        {
            public uint dwData;
            public uint cbData;
            public string lpData;
            public IntPtr pre_lpData;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT_C
        {
            public IntPtr dwData;
            public uint cbData;
            public IntPtr lpData;
        }

        /// <summary>
        /// Reads the record that a WM_COPYDATA message's lParam points to; the text is decoded with the
        /// system code page, as the senders write it.
        /// </summary>
        public static COPYDATASTRUCT_C_SHARP_EX Read(IntPtr lParam)
        {
            var raw = (COPYDATASTRUCT_C)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT_C));
            var data = new COPYDATASTRUCT_C_SHARP_EX
            {
                dwData = (uint)raw.dwData.ToInt64(),
                cbData = raw.cbData,
                pre_lpData = raw.lpData,
                lpData = string.Empty,
            };
            if (raw.cbData > 0 && raw.lpData != IntPtr.Zero)
            {
                var bytes = new byte[raw.cbData];
                Marshal.Copy(raw.lpData, bytes, 0, bytes.Length);
                data.lpData = Encoding.Default.GetString(bytes).TrimEnd('\0');
            }
            return data;
        }
    }

    /// <summary>
    /// A handler of a received WM_COPYDATA: the sender's window handle, the message's type and its record.
    /// </summary>
    public delegate void handle_copydata_function(int hWnd, int type, CopyData.COPYDATASTRUCT_C_SHARP_EX pStruct);
}
