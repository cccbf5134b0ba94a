/*
 * Decides trading days from monthly lists of trading day-of-month numbers, fetched over HTTP and
 * cached per year and month. IsTradeDay is the test the other methods build on. It looks the date
 * up in its month's list, or uses a plain weekday check when no list can be obtained. The last and
 * next trade-day searches step one day at a time through it. GetTradeDate rolls server time
 * forward past the 16:00 cutoff or a non-trading day, and GetNatureDate shifts a timestamp by hour
 * band. Stored lists are not refreshed, and failed fetches are not stored, so the next lookup
 * retries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Flight.Base;
using System.Text.Json;

namespace Weldalio.Util;

public class TradeDate
{
    public static DateTime GetTradeDate()
    {
        // Runs the same steps as GetTradeDateAsync on the thread pool and blocks the caller on
        // Result until the lookups finish.
        var temp = Task.Run(async () =>
        {
            var time = DateTimeService.ServerTime;
            // Before 16:00 on a trading day the current date counts; otherwise the next trading
            // day does. Friday 17:00, with the weekend absent from the lists, gives Monday 17:00
            // with the time of day kept.
            bool ret = time.TimeOfDay < new TimeSpan(16,00,00);
            if (ret)
            {
                ret = await IsTradeDay(time);
            }
            if (ret)
            {
                return time;
            }
            var b = await GetNextTradeDay(time);
            if (!b.IsError)
            {
                time = b.Data;
            }
            // If no trading day turns up within 30 days, the unchanged server time is returned.
            return time;
        }).Result;
        return temp;
        
    }

    public static async Task<DateTime> GetTradeDateAsync()
    {
        var time = DateTimeService.ServerTime;
        bool ret = time.TimeOfDay < new TimeSpan(16,00,00);
        if (ret)
        {
            ret = await IsTradeDay(time);
        }
        if (ret)
        {
            return time;
        }
        var b = await GetNextTradeDay(time);
        if (!b.IsError)
        {
            time = b.Data;
        }
        return time;

    }

    public static async Task<ResultInfo<DateTime>> GetLastTradeDay(DateTime dateTime)
    {
        // The search starts one day away and covers at most 30 days; a miss returns code -1 with
        // DateTime's default value.
        var tradeTime = dateTime.AddDays(-1);
        for (var i = 0; i < 30; i++)
        {
            var ret = await IsTradeDay(tradeTime);
            if (ret)
            {
                return new ResultInfo<DateTime>(0, "ok", tradeTime);
            }
            tradeTime = tradeTime.AddDays(-1);
        }
        return new ResultInfo<DateTime>(-1, "not found", new DateTime());
    }

    public static async Task<ResultInfo<DateTime>> GetNextTradeDay(DateTime dateTime)
    {
        var tradeTime = dateTime.AddDays(1);
        for (var i = 0; i < 30; i++)
        {
            var ret = await IsTradeDay(tradeTime);
            if (ret)
            {
                return new ResultInfo<DateTime>(0, "ok", tradeTime);
            }
            tradeTime = tradeTime.AddDays(1);
        }
        return new ResultInfo<DateTime>(-1, "not found", new DateTime());
    }

    public static bool IsWeekDay(DateTime dateTime)
    {
        if (dateTime.DayOfWeek == System.DayOfWeek.Sunday
            || dateTime.DayOfWeek == System.DayOfWeek.Saturday)
        {
            return false;
        }

        return true;
    }

    public static async Task<bool> IsTradeDay(DateTime dateTime)
    {
        var tradedays = await GetTradeDate(dateTime);
        // A null list, from a failed fetch or a bad reply, falls back to Monday to Friday.
        if(tradedays == null)
        {
            if (dateTime.DayOfWeek == System.DayOfWeek.Sunday
            || dateTime.DayOfWeek == System.DayOfWeek.Saturday)
            {
                return false;
            }

            return true;
        }
        
        // Only the day of month is compared, against the list for the date's own year and month.
        return tradedays.Contains(dateTime.Day);
    }

    public static async Task<DateTime> GetNatureDate(DateTime dateTime)
    {
        // Hour bands are 9 to 15 (through 15:59), 20 and later, and 0 to 8; hours 16 to 19 are
        // returned unchanged.
        if(dateTime.Hour >= 9 && dateTime.Hour <= 15)
        {
            var isTradeDay = await IsTradeDay(dateTime);
            // Checks the local clock DateTime.Now, not ServerTime or the argument.
            if(DateTime.Now.Hour >= 20 || !isTradeDay)
            {
                var result = await GetNextTradeDay(dateTime);
                if (!result.IsError)
                {
                    return result.Data;
                }
            }
            return dateTime;
        }
        else if(dateTime.Hour >= 20)
        {
            var isTradeDay = await IsTradeDay(dateTime);
            if (DateTime.Now.Hour < 20 || !isTradeDay)
            {
                var last = await GetLastTradeDay(dateTime);
                if (!last.IsError)
                {
                    return last.Data;
                }
            }
            return dateTime;
        }
        else if(dateTime.Hour <=  8)
        {
            // Early morning tests the previous calendar day. Monday 02:00 with the weekend off:
            // Sunday is not trading, the search from Monday walks back to Friday 02:00, and adding
            // a day returns Saturday 02:00.
            var isTradeDay = await IsTradeDay(dateTime.AddDays(-1));
            if (!isTradeDay)
            {
                var last = await GetLastTradeDay(dateTime);
                if (!last.IsError)
                {
                    return last.Data.AddDays(1);
                }
            }
            return dateTime;
        }
        return dateTime;
    }

    /// <summary>
    /// Cache keyed by year, then month, holding the trading day-of-month numbers. Reads and
    /// writes are guarded by objLock.
    /// </summary>
    private static Dictionary<int,  Dictionary<int, List<int>>> _tradeDays = new Dictionary<int, Dictionary<int,  List<int>>>();
    private static readonly object objLock = new object();
    protected static async Task<List<int>> GetTradeDate(DateTime dateTime)
    {
        // Only the lookup is locked; await cannot appear inside a lock, so the fetch runs outside
        // it and two callers missing the same month may both fetch.
        lock(objLock)
        {
            if(_tradeDays.TryGetValue(dateTime.Year, out Dictionary<int, List<int>>? dictionary) && dictionary != null 
                && dictionary.ContainsKey(dateTime.Month))
            {
                return dictionary[dateTime.Month];
            }
        }
        try
        {
            var url = $"{HttpManager.GetReplaceUrl(UrlType.TradeDateUrl)}?year={dateTime.Year}&month={dateTime.Month}";
            var strTradeDays = await HttpHelper.HttpGetStringAsync(url);
            var result = JsonParser.Instanse.DeserializeToStr<FuturesResponse>(strTradeDays);
            if(result == null)
            {
                return null;
            }
            if(result.errorcode != 0 || string.IsNullOrWhiteSpace(result.result))
            {
                return null;
            }
            // A reply of ["3","4"] yields 3 and 4 after stripping brackets and quotes and
            // splitting on commas. An empty "[]" leaves one empty item, so Convert.ToInt32 throws
            // and the catch returns null.
            var temp = result.result.Trim(new char[] { '[', ']' }).Replace("\"", "").Split(',');
            List<int> days = new List<int>();
            foreach (var item in temp)
            {
                days.Add(Convert.ToInt32(item));
            }
            lock(objLock)
            {
                // If another call already stored this month, the stored list stays and the parsed
                // days are only returned to this caller.
                if(_tradeDays.TryGetValue(dateTime.Year, out Dictionary<int, List<int>>? yearMonths))
                {
                    if(yearMonths.TryGetValue(dateTime.Month, out List<int>? cachedDays))
                    {
                        cachedDays = days;
                    }
                    else
                    {
                        yearMonths.Add(dateTime.Month, days);
                    }
                }
                else
                {
                    _tradeDays.Add(dateTime.Year, new Dictionary<int, List<int>>());
                    _tradeDays[dateTime.Year].Add(dateTime.Month, days);
                }
            }
            return days;
        }
        catch (Exception ex)
        {
            // Any exception, including a parse failure, is logged and gives null, which IsTradeDay
            // treats as a weekday check.
            APMLogger.AddTradeExceptionAndLocal(ex, typeof(TradeDate).Name + ".GetTradeDate", ex.ToString() ?? "");
            return null;
        }

    }
}
