using Native = Weldalio.Native;
using WinNative = Weldalio.Native.WinNative;

namespace Weldalio.Core
{
    public class misc_helper
    {
        /// <summary>
        /// A value of -1 means not yet set.
        /// </summary>
        public static int ucNumLines = -1;

        /// <summary>
        /// Coordinates are screen coordinates, passed unchanged to the Win32 cursor call.
        /// </summary>
        public static void move_cursor(int x, int y)
        {
            WinNative.SetCursorPos(x, y);
        }
    }
}
