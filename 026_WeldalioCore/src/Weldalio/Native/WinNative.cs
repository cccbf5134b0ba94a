using System.Runtime.InteropServices;

namespace Weldalio.Native
{
    /// <summary>
    /// The Win32 calls that the core's native layer made for its managed helpers (misc_helper), here through P/Invoke.
    /// </summary>
    public static class WinNative
    {
        [DllImport("user32.dll")]
        public static extern int SetCursorPos(int x, int y);
    }
}
