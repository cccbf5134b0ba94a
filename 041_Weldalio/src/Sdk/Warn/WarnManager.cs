using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Interface.Rpc;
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

        /// <summary>The alerts of the given kind (local, cloud or all), as the alert service lists them.</summary>
        public static async Task<List<WarnDataModel>> GetWarnDataListAsync(WarnType type)
        {
            return (await Jalsavan.Sdk.AppService.GetService<IWarnManagerService>().GetWarnDataListAsync(type)).ToModelList();
        }

        /// <summary>
        /// A web page reports that its alert list changed: the warn module fetches the rules again
        /// (its cloud sync reads the list itself, so the page's text is not parsed).
        /// </summary>
        public static void NotifyWarnDataListByFront(string type, string list)
        {
            _ = StockWarnModule.Warn.RefreshAsync();
        }

        /// <summary>
        /// A web page deleted alerts (their ids): the warn module fetches the rules again, as after
        /// any change the page reports.
        /// </summary>
        public static void NotifyDeleteWarnDataByFront(string[] warnIdList)
        {
            _ = StockWarnModule.Warn.RefreshAsync();
        }

        /// <summary>
        /// A web page read the alert trigger history: the module's messages are marked read, so the
        /// bell stops flashing (the page's type names the list it showed).
        /// </summary>
        public static void NotifyWarnTriggerReadedByFront(string type)
        {
            _ = StockWarnModule.Warn.MarkAllReadAsync();
        }
    }
}
