using System;
using Weldalio.Sdk.Apm;

namespace Weldalio.Sdk.Util
{
    /// <summary>
    /// The machine's description as the analytics and the environment report send it: the
    /// Windows version (Weldalio.Core.Win.Helpers), the processor and the physical memory (WMI,
    /// through HardWareInfo).
    /// </summary>
    public static class SystemInfosHelper
    {
        /// <summary>The Windows versions in Weldalio.Core.Win's order, as the browser tests them.</summary>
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

        public static WinVersion GetWindowsVersion()
        {
            return (WinVersion)Weldalio.Core.Win.Helpers.GetWindowsVersion();
        }

        public static string GetWindowsVersionName()
        {
            return Weldalio.Core.Win.Helpers.GetWindowsVersionName();
        }

        /// <summary>The full version text of the running Windows, build number included.</summary>
        public static string GetWholeWindowsVersion()
        {
            return Environment.OSVersion.VersionString;
        }

        public static string GetCpuName()
        {
            return HardWareInfo.GetCpuInfo();
        }

        /// <summary>The capacity of each memory module installed, one "Capacity=" line each.</summary>
        public static string GetTotalPhyMemory()
        {
            return HardWareInfo.GetMemoryInfo();
        }
    }
}
