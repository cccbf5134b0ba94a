using System;
using System.Collections.Generic;

namespace Weldalio.Interface.Rpc
{
    using Weldalio.Sdk.Warn;

    /// <summary>
    /// An alert record (Weldalio.Sdk.Warn.WarnDataModel) as it crosses the warn service boundary.
    /// </summary>
    public class WarnDataDto
    {
        public WarnCondType warn_type { get; set; }
        public string value { get; set; }
        public SecurityDto Security { get; set; }
        public Dictionary<WarnMode, bool> WarnModedic { get; set; }
        public WarnStatus WarnStatus { get; set; }
        public string AppName { get; set; }
        public string BuildTime { get; set; }
        public string comment { get; set; }
        public string mode { get; set; }
        public string CodeName { get; set; }
        public string templates { get; set; }
        public string UserId { get; set; }
        public DateTime Time { get; set; }
        public string type { get; set; }
        public string AlertVoice { get; set; }
        public double LastPrice { get; set; }
        public string WarnId { get; set; }
        public WarnFrequency Frequency { get; set; }
    }

    /// <summary>
    /// A triggered alert's result (Weldalio.Sdk.Warn.ResultData) across the service boundary.
    /// </summary>
    public class ResultDataDto
    {
        public WarnDataDto warndata { get; set; }
        public bool UnReaded { get; set; }
        public ImageType BellType { get; set; }
        public string ReusltName { get; set; }
        public string comment { get; set; }
        public string ResultValue { get; set; }
        public string ResultType { get; set; }
        public DateTime Time { get; set; }
        public string StrTime { get; set; }
        public string StockName { get; set; }
        public string Stockmarket { get; set; }
        public string StockCode { get; set; }
        public string Id { get; set; }
    }

    /// <summary>
    /// A cloud-pushed alert trigger (Weldalio.Sdk.Warn.CloudTriggerArg) across the service boundary.
    /// </summary>
    public class CloudTriggerArgDto
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string MarketId { get; set; }
        public string Code { get; set; }
        public string WarnId { get; set; }
        public DateTime TriggerTime { get; set; }
        public WarnStatus Status { get; set; }
        public CloudTriggerType TriggerType { get; set; }
    }

    /// <summary>
    /// An alert event (Weldalio.Sdk.Warn.AlertEventArgs): the security and the bell icon to show.
    /// </summary>
    public class AlertEventArgsDto
    {
        public SecurityDto security { get; set; }
        public ImageType type { get; set; }
    }
}
