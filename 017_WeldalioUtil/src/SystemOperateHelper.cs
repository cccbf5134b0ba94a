/*
 * Reads Windows input state through user32: whether Caps Lock is toggled on, and how many
 * milliseconds have passed since the last input.
 */
using System.Runtime.InteropServices;

namespace Weldalio.Util
{
    public class SystemOperateHelper
    {
        [StructLayout(LayoutKind.Sequential)]
        struct LASTINPUTINFO
        {
            [MarshalAs(UnmanagedType.U4)]
            public int cbSize;
            [MarshalAs(UnmanagedType.U4)]
            public uint dwTime;
        }

        [DllImport("user32.dll")]
        static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        [DllImport("user32.dll")]
        static extern short GetKeyState(int keyCode);
        /// <summary>
        /// 获取大小写键状态
        /// </summary>
        public static bool IsCapsLockStatus
        {
            // 0x14 is the Caps Lock virtual key, and the low bit of GetKeyState is its toggle
            // state.
            get { return ((GetKeyState(0x14) & 1) == 1); }
        }

        /// <summary>
        /// 获取最近的用户操作时间 -- 毫秒
        /// </summary>
        /// <returns></returns>
        public static long GetLastInputTime()
        {
            var vLastInputInfo = new LASTINPUTINFO();
            // GetLastInputInfo requires cbSize to hold the struct size before the call.
            vLastInputInfo.cbSize = Marshal.SizeOf(vLastInputInfo);
            if (!GetLastInputInfo(ref vLastInputInfo))
            {
                return 0;
            }
            // Unchecked uint subtraction survives tick-count wraparound: ticks at 100 and dwTime
            // at 4294967000 give 396.
            return unchecked((uint)System.Environment.TickCount - vLastInputInfo.dwTime);
        }

    }
}
