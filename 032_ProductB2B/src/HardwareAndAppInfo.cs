/*
 * Gives device and app details: the MAC address, the executable version, the configured QSID and a
 * short Windows name.
 */
using WeldalioNext.B2B.Modules.DayLive;

namespace Product.B2B
{
    internal class HardwareAndAppInfo : IHardwareAndAppInfo
    {
        public string GetMacAddress()
        {
            return Utility.Instance.GetMacAddress("-");
        }

        public string GetExeVersion()
        {
            return Weldalio.Sdk.Helpers.GetExeVersion();
        }

        public string GetOsid()
        {
            return B2BProduct.Config.QSID;
        }

        public string GetOSName()
        {
            // Replace is case-sensitive, so "Windows 10" becomes "win 10".
            return Weldalio.Sdk.Helpers.GetWindowsVersionName().Replace("Windows", "win");
        }
    }
}
