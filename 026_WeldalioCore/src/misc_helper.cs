using System.IO;
using Weldalio.Util;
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

        /// <summary>
        /// The first network adapter's address as dash-separated hex pairs.
        /// </summary>
        public static string GetMacAddress()
        {
            return HardWareHelper.GetMacAddress();
        }

        public static string GetSystemName()
        {
            return Win.Helpers.GetWindowsVersionName();
        }

        /// <summary>
        /// The file's MD5 as lower-case hex, the form release info gives.
        /// </summary>
        public static string CalcMD5(string path)
        {
            return MD5CSharp.MDFile(path);
        }

        /// <summary>
        /// Copies a file, or a folder with everything under it, overwriting what the target holds.
        /// </summary>
        public static void FileCopy(string source, string target)
        {
            if (Directory.Exists(source))
            {
                Directory.CreateDirectory(target);
                foreach (var entry in Directory.GetFileSystemEntries(source))
                    FileCopy(entry, Path.Combine(target, Path.GetFileName(entry)));
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target)));
            File.Copy(source, target, true);
        }
    }
}
