/*
 * Supplies machine and build details for the DayLive module, each read from a helper or from
 * product configuration.
 */
using System;

namespace Product.B2B
{
    internal class HardwareAndAppInfo : WeldalioNext.B2B.Modules.DayLive.IHardwareAndAppInfo
    {
        public string GetMacAddress()
        {
            // Asks for a MAC address formatted with "-" as the separator.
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
            // Replaces every "Windows" in the name, so for example "Windows 10" becomes "win 10".
            return Weldalio.Sdk.Helpers.GetWindowsVersionName().Replace("Windows", "win");
        }
    }
}
