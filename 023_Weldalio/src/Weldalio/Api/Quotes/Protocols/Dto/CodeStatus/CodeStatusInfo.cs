/*
 * Holds the status reported for one security: trade time and date, trading period and status, and
 * time zone. It also carries an Extra map of string keys to string values, created empty.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Reponse;
using System;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Dto.CodeStatus
{
    class CodeStatusInfo : ICodeStatusInfo
    {
        public Dictionary<string, string> Extra { get; set; } = new Dictionary<string, string>();
        public DateTime TradeTime { get; set; }

        public int TradeDate { get; set; }

        public string TradePeriod { get; set; }

        public string TradeStatus { get; set; }

        public Security Security { get; set; }

        public string TimeZone { get; set; }
    }
}
