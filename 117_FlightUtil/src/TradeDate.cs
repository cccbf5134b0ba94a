/*
 * Decides whether dates are trading days from a per-month list of trading days downloaded from a
 * web API, and uses that to find neighbouring trading days and whether a night session opens.
 * GetTradeDate fills a year → month → day-of-month cache under objLock; IsTradeDay reads it and
 * falls back to a Monday–Friday rule when a month cannot be fetched. IsHolidayOrWeekend,
 * IsNightOpen and the previous/next searches all go through IsTradeDay, so the first question
 * about a month can cause a network call. FuturesResponse is the JSON shape of the API reply.
 */
using Flight.Base;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;

namespace Flight.Util
{
    /// <summary>
    /// All members are static and share the cache.
    /// </summary>
    public class TradeDate
    {
        /// <summary>
        /// 格式1：{yyyy}:{month1:[day1,day2...],month2:[day1,day2...]}
        /// </summary>
        private static Dictionary<int, Dictionary<int, List<int>>> _tradeDays = new Dictionary<int, Dictionary<int, List<int>>>();
        /// <summary>
        /// Guards every read and write of _tradeDays; the download itself runs outside it.
        /// </summary>
        private static readonly Object objLock = new object();
        
        /// <summary>
        /// 获取上一个交易日日期
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="tradeTime"></param>
        /// <returns>查询30次，如果中间没有交易日期则返回false</returns>
        public static bool GetLastTradeDay(DateTime dateTime, out DateTime tradeTime)
        {
            // The search starts the day before dateTime, never dateTime itself, and covers 30
            // days. If all 30 fail, tradeTime is left at dateTime minus 31 days and false is
            // returned.
            tradeTime = dateTime.AddDays(-1);
            for (int i = 0; i < 30; i++)
            {
                if (IsTradeDay(tradeTime))
                {
                    return true;
                }
                tradeTime = tradeTime.AddDays(-1);
            }
            return false;
        }

        /// <summary>
        /// 获取下一个交易日日期
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="tradeTime"></param>
        /// <returns>查询30次，如果中间没有交易日期则返回false</returns>
        public static bool GetNextTradeDay(DateTime dateTime, out DateTime tradeTime)
        {
            // Same as the previous-day search but forward: it checks dateTime + 1 through dateTime
            // + 30 and leaves tradeTime at dateTime + 31 on failure.
            tradeTime = dateTime.AddDays(1);
            for (int i = 0; i < 30; i++)
            {
                if (IsTradeDay(tradeTime))
                {
                    return true;
                }
                tradeTime = tradeTime.AddDays(1);
            }
            return false;
        }

        /// <summary>
        /// 是否晚上开盘
        /// </summary>
        /// <returns></returns>
        public static bool IsNightOpen(DateTime dateTime)
        {
            //现在是节假日或者周末
            if (IsHolidayOrWeekend(dateTime))
                return false;

            // The second check applies only when tomorrow is Monday–Friday; a Saturday or Sunday
            // tomorrow is handled by the Friday check below.
            var nextDay = dateTime.AddDays(1);
            //明天不是周末但是明天是节假日
            if (IsWeekDay(nextDay) && IsHolidayOrWeekend(nextDay))
                return false;

            //如果今天是周五并且周六周日也是休息的话就不开盘
            if (dateTime.DayOfWeek == DayOfWeek.Friday && IsHolidayOrWeekend(dateTime.AddDays(3)))
                return false;

            return true;

        }

        /// <summary>
        /// 是否为周内
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static bool IsWeekDay(DateTime dateTime)
        {
            if (dateTime.DayOfWeek == DayOfWeek.Sunday || dateTime.DayOfWeek == DayOfWeek.Saturday)
                return false;

            return true;
        }

        /// <summary>
        /// 是否是节假日或者周末
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static bool IsHolidayOrWeekend(DateTime dateTime)
        {
            if (dateTime.DayOfWeek == DayOfWeek.Sunday || dateTime.DayOfWeek == DayOfWeek.Saturday)
            {
                return true;
            }


            // For weekdays this depends on the trading-day list, or on the weekday fallback, which
            // then gives false.
            return !IsTradeDay(dateTime);
        }

        /// <summary>
        /// 判断是否是交易日
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns>如果不能获取交易日数据则以工作日判断</returns>
        public static bool IsTradeDay(DateTime dateTime)
        {
            // A null result means the month could not be fetched; it is not cached, so a later
            // call tries the network again.
            List<int> days = GetTradeDate(dateTime);
            if (days == null)
            {
                if (dateTime.DayOfWeek == DayOfWeek.Sunday || dateTime.DayOfWeek == DayOfWeek.Saturday)
                {
                    return false;
                }
                return true;
            }

            // Only the day of the month is compared, against the list for dateTime's own year and
            // month.
            return days.Contains(dateTime.Day);
        }

        /// <summary>
        /// 拿到指定月的交易日期
        /// </summary>
        /// <returns>当月所有的交易日</returns>
        public static List<int> GetTradeDate(DateTime dateTime)
        {
            #region check from cache

            Dictionary<int, List<int>> yearDic;
            // This read is taken under the lock, so it does not race a writer adding another month
            // to the same dictionary.
            lock (objLock)
            {
                // A hit returns the cached list object itself, so every caller shares that same
                // list.
                if (_tradeDays.TryGetValue(dateTime.Year, out yearDic))
                {
                    if (yearDic.ContainsKey(dateTime.Month))
                        return yearDic[dateTime.Month];
                }
            }

            #endregion

            #region get from network

            try
            {
                using (WebClient client = new WebClient())
                {
                    // Runs outside the lock, so two threads missing the same month may both
                    // download it.
                    string urlData = client.DownloadString($"http://ftapi.10jqka.com.cn/ljapi/futures/calendar/tradedate/?year={dateTime.Year}&month={dateTime.Month}");

                    var response = JsonConvert.DeserializeObject<FuturesResponse>(urlData);
                    if (response == null)
                    {
                        return null;
                    }
                    // A non-zero errorcode or blank result means the API gave no data.
                    if (response.errorcode != 0 || string.IsNullOrWhiteSpace(response.result))
                    {
                        return null;
                    }

                    // result is a JSON array as text, e.g. ["02","05"]. Trimming brackets and
                    // removing quotes leaves 02,05, which gives [2, 5]. An empty array "[]" leaves
                    // "", which Convert.ToInt32 rejects, so it ends in the catch and returns null.
                    var days = response.result.Trim(new char[] { '[', ']' }).Replace("\"", "").Split(',');
                    var days_int = new List<int>();
                    foreach (var day in days)
                    {
                        days_int.Add(Convert.ToInt32(day));
                    }

                    //cache data
                    lock (objLock)
                    {
                        // The year and month are checked again under the lock because another
                        // thread may have stored them since the first check.
                        if (_tradeDays.TryGetValue(dateTime.Year, out yearDic))
                        {
                            if (yearDic.TryGetValue(dateTime.Month, out List<int> mothDic))
                            {
                                // This only changes the local variable, so an entry another thread
                                // stored first stays in the cache; the new list is still returned
                                // to this caller.
                                mothDic = days_int;
                            }
                            else
                            {
                                yearDic.Add(dateTime.Month, days_int);
                            }
                        }
                        else
                        {
                            _tradeDays.Add(dateTime.Year, new Dictionary<int, List<int>>());
                            _tradeDays[dateTime.Year].Add(dateTime.Month, days_int);
                        }
                    }
                    return days_int;
                }
            }
            catch (Exception ex)
            {
                // Network, JSON and number-parsing errors all become null, which sends IsTradeDay
                // to the weekday fallback.
                Logger.LogError(ex.ToString());
                return null;
            }
            #endregion
        }
    }

    /// <summary>
    /// Filled by Json.NET from the API reply; result holds the day array as a string, not a JSON
    /// array.
    /// </summary>
    public class FuturesResponse
    {
        /// <summary>
        /// 成功为 0，失败非 0
        /// </summary>
        public int errorcode { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string errormsg { get; set; }
        /// <summary>
        /// 返回结果
        /// </summary>
        public string result { get; set; }
    }
}
