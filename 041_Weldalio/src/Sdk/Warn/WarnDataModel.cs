using System;
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk.Warn
{
    /// <summary>
    /// 预警数据: one price or change alert of a security, as the warn service keeps it, sends it to the
    /// cloud (WarnJson) and hands it across the RPC boundary (WarnExtesions). Defaults follow the
    /// older WarnData twins.
    /// </summary>
    public class WarnDataModel
    {
        public WarnCondType warn_type = WarnCondType.UnNormal;
        /// <summary>阈值: the price or change the alert watches for.</summary>
        public string value = string.Empty;
        public Security security = Security.BadSecurity;
        public WarnStatus WarnStatus;
        public DateTime Time;
        public Dictionary<WarnMode, bool> WarnModedic = new Dictionary<WarnMode, bool>();
        public double LastPrice;
        public string AppName = "happ";
        public string BuildTime = string.Empty;
        public string comment = string.Empty;
        public string mode = string.Empty;
        public string CodeName = string.Empty;
        public string templates = string.Empty;
        public string UserId = string.Empty;
        public string type = string.Empty;
        public string AlertVoice = "alert";
        /// <summary>The id the cloud gave the alert.</summary>
        public string WarnId = string.Empty;
        public WarnFrequency Frequency;

        /// <summary>
        /// The stored mode text: six comma-separated fields, always, message tip, voice, status ("1"
        /// open, "0" otherwise), alert voice name, phone; each mode "1" or "0". All four touch
        /// modes must be in WarnModedic.
        /// </summary>
        public string GetMode()
        {
            return Flag(WarnModedic[WarnMode.Always]) + "," +
                Flag(WarnModedic[WarnMode.MessageTip]) + "," +
                Flag(WarnModedic[WarnMode.Voice]) + "," +
                Flag(WarnStatus == WarnStatus.Open) + "," +
                AlertVoice + "," +
                Flag(WarnModedic[WarnMode.Phone]);
        }

        private static string Flag(bool on) => on ? "1" : "0";
    }
}
