/*
 * Registers a native crash-reporting hook for the current process. When the class is first used,
 * its static constructor adds a bugreport subfolder of the executable's directory to the process
 * PATH and fixes the reporter executable path. InitBugReport then passes the user id, product
 * name, version and that path to the native library as unmanaged UTF-16 strings.
 */
using System;
using System.Text;
using System.Diagnostics;

using Weldalio.Core.Protocols;

using System.Runtime.InteropServices;

namespace Weldalio.Sdk
{
    public class BugReport
    {
        static string _bugreportExePath;
        /// <summary>
        /// The static constructor runs once, before InitBugReport, so the PATH change is in place
        /// before the native library is first loaded.
        /// </summary>
        static BugReport()
        {
            string moduleDir = System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);

            string path = Environment.GetEnvironmentVariable("PATH");
            StringBuilder strBuilder = new StringBuilder(1024);
            strBuilder.Append(path);
            strBuilder.Append(";");
            strBuilder.Append(moduleDir);
            strBuilder.Append("\\modules\\bugreport");
            Environment.SetEnvironmentVariable("PATH", strBuilder.ToString());

            // The executable sits in the main module's directory, not in the modules\bugreport
            // subfolder added to PATH.
            _bugreportExePath = moduleDir + @"\bugreport.exe";
        }

        [DllImport("NativeBugReport.dll")]
        static extern void InstallBugReport(IntPtr strUserId, IntPtr strProductName, IntPtr strProductVersion, IntPtr strBugReportPath);

        public static void InitBugReport()
        {
            // Missing context values become empty strings, so no null pointers are passed.
            IntPtr userId = Marshal.StringToHGlobalUni(WeldalioContextHelper.UserInfo?.UserId ?? string.Empty);
            IntPtr productName = Marshal.StringToHGlobalUni(WeldalioContextHelper.AppInfo?.ProductName ?? string.Empty);
            IntPtr productVersion = Marshal.StringToHGlobalUni(WeldalioContextHelper.AppInfo?.Version ?? string.Empty);
            IntPtr bugExePath = Marshal.StringToHGlobalUni(_bugreportExePath ?? string.Empty);

            try
            {
                InstallBugReport(userId, productName, productVersion, bugExePath);
            }
            catch (Exception)
            {
                // A failure is only logged, and startup continues.
                Logger.Info("Init Bug Report Failed", true);
            }

            // The buffers are freed after the call returns, so they are valid only during the
            // call.
            Marshal.FreeHGlobal(userId);
            Marshal.FreeHGlobal(productName);
            Marshal.FreeHGlobal(productVersion);
            Marshal.FreeHGlobal(bugExePath);
        }
    }
}
