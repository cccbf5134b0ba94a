using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Util;
using Weldalio.Util;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// Singleton adapter over machine information; each property queries the toolkit again on every
    /// read, with no caching.
    /// </summary>
    internal class SystemInfoHelper : Singleton<SystemInfoHelper>, ISystemInfoHelper
    {
        public string CpuName => SystemInfosHelper.GetCpuName();
        public string TotalPhyMemory => SystemInfosHelper.GetTotalPhyMemory();

        public string GPUInfo => SystemInfosHelper.GetGPUInfo();

        public string BaseBoardInfo => SystemInfosHelper.GetBaseBoardInfo();

        public string MemoryInfo => SystemInfosHelper.GetMemoryInfo();

        public string OSInfo => SystemInfosHelper.GetOSInfo();

        public string LanguageInfo => SystemInfosHelper.GetLanguageInfo();

        public string TimeZoneInfo => SystemInfosHelper.GetTimeZoneInfo();

        public ISystemInfoHelper.WinVersion WindowsVersion => (ISystemInfoHelper.WinVersion)(int)SystemInfosHelper.GetWindowsVersion();

        public string WindowsVersionName => SystemInfosHelper.GetWindowsVersionName();

        public string WholeWindowsVersion => SystemInfosHelper.GetWholeWindowsVersion();

        public string RSAiMEI => SystemInfosHelper.GetRSAiMEI();

        /// <summary>
        /// An empty key name is passed through to the toolkit unchanged.
        /// </summary>
        public string GetHardwareInfo(HardwareEnum hardType, string keyName = "") => SystemInfosHelper.MulGetHardwareInfo(hardType, keyName);

        /// <summary>
        /// DPI scale is read from the OS helper at each access, so it follows display changes.
        /// </summary>
        public double DpiScale => Sdk.Misc.OS.dpi_scale;
    }
}
