/*
 * Collects static helpers for the desktop client: restarting the running program, reading the .NET
 * Framework 4 version from the registry and testing it against 4.5.50709, reading the executable's
 * product version, and mapping the OS major and minor version to WinVersion. The methods share no
 * state. IsLatestDotnetVersion and GetWindowsVersionName only wrap GetDotnetVersion and
 * GetWindowsVersion.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Weldalio.Core.Win
{
    public enum WinVersion
    {
        WindowsXp,
        Windowsvista,
        Windows7,
        Windows8,
        Windows8_1,
        Windows10,
        WindowsNext,
    }

    public static class Helpers
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern int LCMapString(int Locale, uint dwMapFlags, [MarshalAs(UnmanagedType.LPTStr)]string lpSrcStr, int cchSrc, IntPtr lpDestStr, int cchDest);

        public static void RestartSelf()
        {
            var location = System.Reflection.Assembly.GetEntryAssembly().Location;
            // cmd pings localhost twice, which takes about one second, before it starts the quoted
            // entry-assembly path. The new instance therefore starts after this one has begun
            // shutting down, and the quotes keep paths with spaces whole.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                Arguments = @"/C ping 127.0.0.1 -n 2 && " + "\"" + System.Reflection.Assembly.GetEntryAssembly().Location + "\"",
                WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
                FileName = "cmd.exe"
            });
            System.Windows.Application.Current.Shutdown();
        }
        public static Version GetDotnetVersion()
        {
            string registryKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full";
            // A missing key makes GetValue return null, which Convert.ToInt32 turns into 0. So a
            // missing key and an Install value of 0 both yield 0.0.0.0.
            int releaseKey = Convert.ToInt32(Registry.GetValue(registryKey, "Install", 0)) == 0 ? 0 : 1;
            if (releaseKey == 1)
            {
                return Version.Parse(Registry.GetValue(registryKey, "Version", "4.0") as string);
            }
            else
                return Version.Parse("0.0.0.0");
        }
        public static bool IsLatestDotnetVersion()
        {
            Version latest = Version.Parse("4.5.50709");
            if (GetDotnetVersion() >= latest)
                return true;
            return false;
        }
        public static string GetExeVersion()
        {
            return System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetEntryAssembly().Location).ProductVersion;
        }

        public static string GetWindowsVersionName()
        {
            return Helpers.GetWindowsVersion().ToString();
        }
        public static WinVersion GetWindowsVersion()
        {
            //Refere to http://msdn.microsoft.com/en-us/library/windows/desktop/ms724429(v=vs.85).aspx
            var major = Environment.OSVersion.Version.Major;
            var minor = Environment.OSVersion.Version.Minor;

            // 6.1 gives Windows7, and an unlisted 6.x minor such as 6.4 also gives Windows7. Any
            // major other than 6 or 10, 5 included, gives WindowsNext.
            switch (major)
            {
                case 6:
                    switch (minor)
                    {
                        case 0:
                            return WinVersion.Windowsvista;
                        case 1:
                            return WinVersion.Windows7;
                        case 2:
                            return WinVersion.Windows8;
                        case 3:
                            return WinVersion.Windows8_1;
                        default:
                            return WinVersion.Windows7;
                    }
                case 10:
                    return WinVersion.Windows10;
                default:
                    return WinVersion.WindowsNext;
            }
        }
    }
}
