using System;
using System.IO;
using System.Runtime.InteropServices;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.Sylelia
{
    /// <summary>
    /// The signal to the updater that started this process ("launcher=1"): the updater waits on a
    /// named event until the program is up. No file gives the event's name, so it is the
    /// updater's file name without its extension (Ruling 3).
    /// </summary>
    public partial class LauncherManager
    {
        [DllImport(@"kernel32.dll", EntryPoint = @"CreateEventW", CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

        [DllImport(@"kernel32.dll")]
        private static extern bool CloseHandle(IntPtr hObject);

        private static string LauncherEventName => Path.GetFileNameWithoutExtension(LAUNCHER_NAME);

        /// <summary>
        /// Opens the updater's event (made if the updater has not made it yet) and sets it.
        /// </summary>
        private static void SetLauncherEvent()
        {
            var handle = CreateEvent(IntPtr.Zero, true, false, LauncherEventName);
            if (handle == IntPtr.Zero)
            {
                Logger.Info(string.Format(@"SetLauncherEvent Error: {0}", Marshal.GetLastWin32Error()), true);
                return;
            }
            SetEvent(handle);
            CloseHandle(handle);
        }
    }
}
