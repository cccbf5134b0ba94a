/*
 * Trade-date answer with lists of next and previous dates as strings, a nullable trading-day flag
 * and the trade date itself, all read-only.
 */
using System.Collections.Generic;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public interface ITradeDateData
    {
        List<string> NextDates { get;}
        List<string> PrevDates { get; }
        bool? IsTradingDay { get; }
        string TradeDate { get; }
    }
}
