using System.IO;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Which of the quick-order commands the order client takes (the bid/ask boards' right-click menus show or drop
    /// their entries by them): each is its setting NAME=1 in [SYSTEM] of the order client's xiadan.ini (without
    /// them a board offers no order that the client cannot take).
    /// </summary>
    public partial class trade_commands
    {
        /// <summary>The order client's settings, xiadan.ini beside xiadan.exe (as the B2B login box reads them).</summary>
        public static string XiadanIniPath => Path.ChangeExtension(Path.GetFullPath(XiadanPath), ".ini");

        /// <summary>Options.</summary>
        public bool IsSupportOption => IsOrderClientSettingOn("SUPPORT_OPTION");

        /// <summary>B shares (for the general accounts only, as the boards' comments say).</summary>
        public bool IsSupportMarketB => IsOrderClientSettingOn("SUPPORT_MARKET_B");

        /// <summary>Batch buy and sell (批量买入/卖出).</summary>
        public bool IsSupportBulkTrade => IsOrderClientSettingOn("SUPPORT_BULK_TRADE");

        /// <summary>Margin trading (融资融券) buy and sell.</summary>
        public bool IsSupportRZRQ => IsOrderClientSettingOn("SUPPORT_RZRQ");

        /// <summary>Cancelling resting orders (撤单).</summary>
        public bool IsSupportOrderCancel => IsOrderClientSettingOn("SUPPORT_ORDER_CANCEL");

        /// <summary>The Shanghai Gold Exchange's contracts.</summary>
        public bool IsSupportShangHaiGold => IsOrderClientSettingOn("SUPPORT_SHANGHAI_GOLD");

        /// <summary>Shanghai CDRs.</summary>
        public bool IsSupportCDR => IsOrderClientSettingOn("SUPPORT_CDR");

        private static bool IsOrderClientSettingOn(string key)
        {
            return ini_file.GetPrivateProfileString("SYSTEM", key, string.Empty, XiadanIniPath).Trim() == "1";
        }
    }
}
