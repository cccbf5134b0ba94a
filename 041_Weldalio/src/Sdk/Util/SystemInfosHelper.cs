using System;
using System.Text;
using Weldalio.Context;
using Weldalio.Context.Misc;
using Weldalio.Core;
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
        /// <summary>The running Windows (as Helpers.GetWindowsVersion gives it).</summary>
        public static WinVersion GetWindowsVersion()
        {
            return Helpers.GetWindowsVersion();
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

        public static string GetGPUInfo() => HardWareInfo.GetGPUInfo();

        public static string GetBaseBoardInfo() => HardWareInfo.GetBaseBoardInfo();

        public static string GetMemoryInfo() => HardWareInfo.GetMemoryInfo();

        public static string GetOSInfo() => SoftWareInfo.GetOSInfo();

        public static string GetLanguageInfo() => SoftWareInfo.GetLanguageInfo();

        public static string GetTimeZoneInfo() => SoftWareInfo.GetTimeZoneInfo();

        public static string MulGetHardwareInfo(HardwareEnum hardType, string keyName = "") => WMIinfo.MulGetHardwareInfo(hardType, keyName);

        // The servers' public key, as the danmaku client holds it (a placeholder: the
        // encryption fails and the id stays empty).
        private const string ImeiPublicKey = "-----BEGIN PUBLIC KEY-----\r\n<RSA_PUBLIC_KEY_PLACEHOLDER>\r\n-----END PUBLIC KEY-----";

        private static string s_rsaImei = string.Empty;

        /// <summary>
        /// The device id the sign-in uses (AuthCenter.GetImeiForAuth), RSA-encrypted with the
        /// servers' public key and in Base64; kept once made, empty (and tried again on the next
        /// call) while the encryption fails.
        /// </summary>
        public static string GetRSAiMEI()
        {
            if (string.IsNullOrEmpty(s_rsaImei))
            {
                try
                {
                    byte[] sign = RSAPEMHelper.EncryptPEM(Encoding.ASCII.GetBytes(AuthCenter.GetImeiForAuth()), ImeiPublicKey, false);
                    s_rsaImei = Convert.ToBase64String(sign);
                }
                catch (Exception)
                {
                    // Stays empty; the next call tries again.
                }
            }
            return s_rsaImei;
        }
    }
}
