using System.IO;

namespace Weldalio.Sdk
{
    public partial class trade_commands
    {
        /// <summary>The order client's settings, xiadan.ini beside xiadan.exe (as the B2B login box reads them).</summary>
        public static string XiadanIniPath => Path.ChangeExtension(Path.GetFullPath(XiadanPath), ".ini");

        /// <summary>
        /// Whether the order client trades options: its setting SUPPORT_OPTION=1 in [SYSTEM] (Ruling 4; no file
        /// gives the switch, so without it the boards offer no option trade).
        /// </summary>
        public bool IsSupportOption => IsOrderClientSettingOn("SUPPORT_OPTION");

        /// <summary>Whether the order client trades B shares: its setting SUPPORT_MARKET_B=1 in [SYSTEM] (Ruling 4).</summary>
        public bool IsSupportMarketB => IsOrderClientSettingOn("SUPPORT_MARKET_B");

        private static bool IsOrderClientSettingOn(string key)
        {
            return ini_file.GetPrivateProfileString("SYSTEM", key, string.Empty, XiadanIniPath).Trim() == "1";
        }
    }
}
