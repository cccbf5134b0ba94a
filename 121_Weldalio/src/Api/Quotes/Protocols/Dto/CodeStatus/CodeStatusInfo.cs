/*
 * Mutable record of one security's trading state: trade time, date, period, status and time zone,
 * plus an Extra string map that starts empty, not null.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Reponse;

namespace Weldalio.Api.Quotes.Protocols.Dto.CodeStatus;

class CodeStatusInfo : ICodeStatusInfo
{
    public DateTime TradeTime { get; set; }
    public int TradeDate { get; set; }
    public string TradePeriod { get; set; }
    public string TradeStatus { get; set; }
    public Security Security { get; set; }
    public string TimeZone { get; set; }
    public Dictionary<string, string> Extra { get; set; } = new();
}
