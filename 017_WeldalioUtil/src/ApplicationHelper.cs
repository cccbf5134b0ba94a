using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Weldalio.Util
{
    /// <summary>
    /// Where the running program is and which version it is.
    /// </summary>
    public static class ApplicationHelper
    {
        /// <summary>
        /// The folder of the program, with its trailing separator.
        /// </summary>
        public static string BaseDirectory => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// The folder of the program's executable.
        /// </summary>
        public static string CurrentPath => Path.GetDirectoryName((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location);

        /// <summary>
        /// The file version of the program's executable, such as "3.2.0.15".
        /// </summary>
        public static string GetExeVersion()
        {
            string path = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location;
            return FileVersionInfo.GetVersionInfo(path).FileVersion ?? string.Empty;
        }
    }
}
