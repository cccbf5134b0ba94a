using System.Collections.Generic;
using Weldalio.Sdk.StockWarn;

namespace Weldalio.Sdk.Warn
{
    /// <summary>
    /// The alert generation's shared maps: result type texts, the mode flags' stored text and the
    /// user's last chosen touch modes (read by ResultData and ResultJson).
    /// </summary>
    public static class WarnManager
    {
        /// <summary>Result type text by condition: the stock warn controller's map.</summary>
        public static Dictionary<WarnCondType, string> WarnResultMap => WarnConstants.WarnResultMap;

        /// <summary>A mode flag as stored: "1" on, "0" off.</summary>
        public static Dictionary<bool, string> WarnModeJsonMap = new Dictionary<bool, string>
        {
            {true, "1"},
            {false, "0"}
        };

        /// <summary>The touch modes last chosen; pop-up and voice on, phone and continuous watch off at first.</summary>
        public static Dictionary<WarnMode, bool> Last_WarnModeMap = new Dictionary<WarnMode, bool>
        {
            {WarnMode.MessageTip, true},
            {WarnMode.Voice, true},
            {WarnMode.Phone, false},
            {WarnMode.Always, false},
        };
    }
}
