/*
 * Reports operating system, culture and time zone details. The OS and time zone come from WMI,
 * while the language is the current thread's culture name, such as "zh-CN".
 */
using System.Management;
using System.Threading;


namespace Weldalio.Sdk.Apm
{
    public class SoftWareInfo
    {
        /// <summary>
        /// OS
        /// </summary>
        public static string GetOSInfo()
        {
            // The empty key makes the query return every operating system property.
            return WMIinfo.MulGetHardwareInfo(HardwareEnum.Win32_OperatingSystem, "");
        }
        /// <summary>
        /// GetLanguage
        /// </summary>
        /// <returns>GetLanguageInfo</returns>
        public static string GetLanguageInfo()
        {
            return Thread.CurrentThread.CurrentCulture.Name;
        }
        public static string GetTimeZoneInfo()
        {
            return WMIinfo.MulGetHardwareInfo(HardwareEnum.Win32_TimeZone, "Caption");
        }

    }
}
