/*
 * Fetches and caches, per security, the trading days, daily session timetables, special-day
 * sessions, time zone and daylight-saving spans from an HTTP endpoint, then turns them into
 * concrete session start and end times for a trading day. A single instance, obtained through
 * GetInstance, holds three concurrent maps keyed by code and market: parsed results, the time of
 * the last failed request, and keys with a request in flight. GetTradeDayTime checks the cache,
 * throttles recent failures and waits on in-flight requests before calling RequestTradeDayAndTime;
 * a qualifying market change event clears all three maps. GetTradeTimeListByTradeDay and
 * GetBeijingTimeConvertArg then work on a returned TradeDayTime.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Core.Protocols;
using Jalsavan.Sdk;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    public class TradeDayAndTimeManager
    {
        /// <summary>
        /// Parsed results; an entry is only added, never replaced, until a market change clears the
        /// map.
        /// </summary>
        ConcurrentDictionary<string, TradeDayTime> _codeTradeDayTime = new ConcurrentDictionary<string, TradeDayTime>();
        /// <summary>
        /// Time of the last failed request for a key; it is used to refuse new requests for three
        /// seconds.
        /// </summary>
        ConcurrentDictionary<string, DateTime> _failedTimeDic = new ConcurrentDictionary<string, DateTime>();
        /// <summary>
        /// Keys with a request running; the value is unused and only presence matters.
        /// </summary>
        ConcurrentDictionary<string, string> _isRequestingCodes = new ConcurrentDictionary<string, string>();
        static TradeDayAndTimeManager _instance;
        public static TradeDayAndTimeManager GetInstance()
        {
            // Double-checked creation under _lock, so the constructor and its event subscription
            // run only once.
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new TradeDayAndTimeManager();
                    }
                }
            }
            return _instance;
        }
        /// <summary>
        /// 仿真合约市场对应实际合约市场字典集
        /// </summary>
        public Dictionary<Market, Market> ArbitrageFutureMarketDic = new Dictionary<Market, Market>
        {
            {Markets.UDFM,Markets.DaLianFutures },
            {Markets.UZFM,Markets.ZhengZhouFutures },
            {Markets.UGAM,Markets.GuangZhouFutures }
        };
        private TradeDayAndTimeManager()
        {
            DataService.MarketChanged += DataService_MarketChanged;
        }

        private void DataService_MarketChanged(object sender, MarketChangedEventArgs e)
        {
            // Only two-character market names are considered. The caches are cleared when that
            // name occurs at index 1 of the ShangHaiFutures market's string; all other changes
            // keep them.
            if (e.market.Length != 2)
                return;
            if (Markets.ShangHaiFutures.ToString().IndexOf(e.market) == 1)
            {
                _codeTradeDayTime.Clear();
                _failedTimeDic.Clear();
                _isRequestingCodes.Clear();
            }
        }

        /// <summary>
        /// Returns null for a null or bad security, after a recent failure, or when a wait ends
        /// without data, so callers must handle null.
        /// </summary>
        public async Task<TradeDayTime> GetTradeDayTime(Security security)
        {
            if (Security.IsNullOrBad(security))
                return null;
            Security requestSecurity = Security.BadSecurity;
            if (ArbitrageFutureMarketDic.ContainsKey(security.Market)) //判断时候是仿真合约
            {
                // Keeps the first run of one or two letters followed by four digits, e.g. code
                // "AB2409X" gives "AB2409", which is then requested in the mapped real market.
                Regex reg = new Regex(@"[A-Za-z]{1,2}\d{4}"); //去除连续标识
                string code = reg.Match(security.Code.ToString()).Value;
                requestSecurity = new Security(ArbitrageFutureMarketDic[security.Market], code);
            }
            // Securities outside the simulated markets still hold BadSecurity here and are
            // requested as given.
            if (Security.IsNullOrBad(requestSecurity))
            {
                requestSecurity = security;
            }
            string key = GetTradeDayTimeKey(requestSecurity);
            if (_codeTradeDayTime.TryGetValue(key, out var cachedTradeDayTime))
            {
                return cachedTradeDayTime;
            }
            if (_failedTimeDic.TryGetValue(key, out var failedTime))
            {
                // A failure within the last three seconds returns null at once; after that, a new
                // request may be made.
                if (DateTime.Now.Subtract(failedTime).TotalSeconds < 3) //3秒内不重新请求，避免高频请求
                {
                    return null;
                }
            }
            bool isRequest = _isRequestingCodes.ContainsKey(key); //有个在请求则等待
            if (isRequest)
            {
                int outTime = 0; //请求超时3s
                // Polls every 50 ms for up to 3000 ms (60 waits) until the other request removes
                // its key in its finally block.
                while (_isRequestingCodes.ContainsKey(key) && outTime < 3000)
                {
                    outTime += 50;
                    await Task.Delay(50);
                }
            }
            if (_codeTradeDayTime.TryGetValue(key, out cachedTradeDayTime))
            {
                return cachedTradeDayTime;
            }
            // A caller that waited never requests itself: if the other request produced nothing or
            // the wait timed out, it gets null.
            if (isRequest)
                return null;    //isrequest为false的情况一定是需要继续请求数据，因此直接返回null即可
            // Success clears the failure mark; failure stamps the current time, which starts the
            // three-second quiet period.
            if (await RequestTradeDayAndTime(requestSecurity))
            {
                _failedTimeDic.TryRemove(key, out _);
            }
            else
            {
                _failedTimeDic[key] = DateTime.Now;
            }
            // The result is read from the map that RequestTradeDayAndTime fills, so a failed
            // request, or one whose entry a market change cleared, yields null.
            if (_codeTradeDayTime.TryGetValue(key, out cachedTradeDayTime))
            {
                return cachedTradeDayTime;
            }
            else
            {
                return null;
            }
        }

        private string GetTradeDayTimeKey(Security security)
        {
            string code = security.Code.ToString();
            // Example: the replace-futures code "ABLX1" loses "LX1" and gives the key
            // "AB-<market>"; a code without such a suffix loses its last four characters. Other
            // markets keep the full code.
            if (security.Market.IsReplaceFutures()) //处理替代合约的代码，替代合约存在连续和非连续合约，例：LX 和LX1,需要分开，推送的时候带后缀
            {
                if (code.EndsWith("LX0") || code.EndsWith("LX1") || code.EndsWith("LX2"))
                {
                    code = code.Substring(0, code.Length - 3);
                }
                else
                {
                    code = code.Substring(0, code.Length - 4);  //非连续合约，例如OPTLX1
                }
            }
            return code + "-" + security.Market.ToString();
        }

        private async Task<bool> RequestTradeDayAndTime(Security security)
        {
            var key = GetTradeDayTimeKey(security);
            // Set before the HTTP call and removed in finally on every path; that removal is what
            // ends the waits in GetTradeDayTime.
            this._isRequestingCodes[key] = "";
            try
            {
                // Requests trading days from January 1 eight years back to December 30 of next
                // year, both written as yyyyMMdd.
                string startDate = DateTime.Now.Year - 8 + "0101";
                string endDate = DateTime.Now.Year + 1 + "1230";
                string result = await Weldalio.Util.HttpHelper.HttpGetStringAsync(string.Format(HttpManager.GetReplaceUrl(UrlType.GetTradeTimeList), security.Code.ToString(), security.Market.ToString(), startDate, endDate));
                if (string.IsNullOrEmpty(result))
                    return false;
                // If another request already stored this key, its result is kept and this one
                // reports success without parsing.
                if (this._codeTradeDayTime.ContainsKey(key))
                {
                    return true;
                }
                var tradeDayTime = new TradeDayTime();
                var ojb = JObject.Parse(result);
                // A status_code other than "0" counts as failure; missing keys or malformed JSON
                // throw, and the catch turns that into failure.
                if (ojb["status_code"].ToString() != "0")
                    return false;
                var dataToken = ojb["data"];
                //交易日
                foreach (var token in dataToken["trade_dates"])
                {
                    tradeDayTime.TradeDays.Add(token.ToString());
                }
                //每日交易时间
                foreach (var token in dataToken["trade_times"])
                {
                    string startDateTable = token["start_date"].ToString();
                    string endDateTable = token["end_date"].ToString();
                    Tuple<string, string> timeTableTime = new Tuple<string, string>(startDateTable, endDateTable);
                    var tradeTimes = new List<TradeTime>();
                    foreach (var deTime in token["times"])
                    {
                        var tradeTime = new TradeTime();
                        // Colons are stripped so a time like "21:00:00" becomes "210000", which
                        // can be compared as a string and appended to a yyyyMMdd date.
                        tradeTime.StartTime = deTime["start_time"].ToString().Replace(":", "");
                        tradeTime.EndTime = deTime["end_time"].ToString().Replace(":", "");
                        // offset is the day shift applied later; trans_day_type "1" makes that
                        // shift count trading days from TradeDays instead of calendar days.
                        tradeTime.DateOffset = Convert.ToInt32(deTime["offset"].ToString());
                        tradeTime.IsOffsetTradeDay = deTime["trans_day_type"].ToString() == "1";
                        tradeTime.TimeType = deTime["type"].ToString();
                        tradeTimes.Add(tradeTime);
                    }
                    tradeDayTime.CommonTradeTimes.Add(timeTableTime, tradeTimes);
                }
                //特殊交易日
                foreach (var token in dataToken["special_trade_times"])
                {
                    string tradeDay = token["date"].ToString();
                    var tradeTimes = new List<TradeTime>();
                    foreach (var deTime in token["times"])
                    {
                        var tradeTime = new TradeTime();
                        // Special-day sessions arrive as Unix timestamps and are stored as full
                        // yyyyMMddHHmmss strings, the format GetTradeTimeListByTradeDay parses for
                        // them; their DateOffset and IsOffsetTradeDay keep default values.
                        var startTime = WeldalioHelper.UnixTimeStampToDateTime(Convert.ToInt64(deTime["start_time"].ToString()));
                        var endTime = WeldalioHelper.UnixTimeStampToDateTime(Convert.ToInt64(deTime["end_time"].ToString()));
                        tradeTime.StartTime = startTime.ToString("yyyyMMddHHmmss");
                        tradeTime.EndTime = endTime.ToString("yyyyMMddHHmmss");
                        tradeTime.TimeType = deTime["type"].ToString();
                        tradeTimes.Add(tradeTime);
                    }
                    tradeDayTime.SpecialTradeTimes.Add(tradeDay, tradeTimes);
                }
                string timeZoneString = dataToken["timezone"].ToString();
                // Example: "UTC+8:00" becomes "+8" and is stored as 8 * -1 * 60 * 60 = -28800,
                // while "UTC-5:00" gives 18000. A string that does not reduce to a whole number
                // throws, and the catch reports failure.
                timeZoneString = timeZoneString.Replace("UTC", "").Replace(":00", "");
                tradeDayTime.TimeZone = Convert.ToInt32(timeZoneString) * -1 * 60 * 60;    //UTC+8,转化为秒数
                                                                                           //夏令时
                var dayLight = dataToken["daylight_save_times"];
                // Daylight-saving data is optional; without it, DayLightInfos stays empty and no
                // daylight offset is applied later.
                if (dayLight != null)
                {
                    foreach (var token in dayLight)
                    {
                        var dayLightInfo = new DayLightInfo();
                        var start = Convert.ToInt64(token["start"].ToString());
                        dayLightInfo.Start = WeldalioHelper.UnixTimeStampToDateTime(start).ToString("yyyyMMdd");
                        var end = Convert.ToInt64(token["end"].ToString());
                        dayLightInfo.End = WeldalioHelper.UnixTimeStampToDateTime(end).ToString("yyyyMMdd");
                        dayLightInfo.Offset = Convert.ToInt32(token["offset"]);
                        tradeDayTime.DayLightInfos.Add(dayLightInfo);
                    }
                }
                if (!this._codeTradeDayTime.ContainsKey(key))
                {
                    this._codeTradeDayTime[key] = tradeDayTime;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and treated as failure, so GetTradeDayTime stamps the
                // key's failure time.
                Weldalio.Util.LogHelper.Quote.LogError($"TradeDayAndTimeManager.RequestTradeDayAndTime Error: security-{security.ToString()} error-{ex.ToString()}");
                return false;
            }
            finally
            {
                this._isRequestingCodes.TryRemove(key, out _);
            }
            return true;
        }

        public List<Tuple<DateTime, DateTime>> GetTradeTimeListByTradeDay(TradeDayTime tradeDayTime, string tradeDay, ConvertTimeArg convertTimeArg)
        {
            var listTradeTime = new List<Tuple<DateTime, DateTime>>();
            // A special session list for the day replaces the regular timetable entirely.
            if (tradeDayTime.SpecialTradeTimes.ContainsKey(tradeDay))   //先看特殊交易日
            {
                foreach (var tradeTime in tradeDayTime.SpecialTradeTimes[tradeDay])
                {
                    DateTime startTime, endTime;
                    if (!DateTime.TryParseExact(tradeTime.StartTime, "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out startTime)
                        || !DateTime.TryParseExact(tradeTime.EndTime, "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out endTime))
                    {
                        // One unparseable time discards the whole day, including sessions already
                        // collected, and returns an empty list.
                        return new List<Tuple<DateTime, DateTime>>();
                    }
                    // The same convertTimeArg is reused with its Time overwritten for each
                    // conversion, so the caller's object ends up holding the last end time.
                    if (convertTimeArg != null)
                    {
                        convertTimeArg.Time = startTime;
                        startTime = WeldalioHelper.DateTimeToOtherDateTime(convertTimeArg);
                        convertTimeArg.Time = endTime;
                        endTime = WeldalioHelper.DateTimeToOtherDateTime(convertTimeArg);
                    }
                    listTradeTime.Add(new Tuple<DateTime, DateTime>(startTime, endTime));
                }
                return listTradeTime;
            }
            foreach (var keyTime in tradeDayTime.CommonTradeTimes)
            {
                // Timetable keys are yyyyMMdd start and end dates compared as strings, inclusive
                // at both ends; if several timetables match, sessions from each are added.
                if (string.Compare(keyTime.Key.Item1, tradeDay) <= 0 && string.Compare(keyTime.Key.Item2, tradeDay) >= 0)
                {
                    foreach (var tradeTime in keyTime.Value)
                    {
                        // Only continuous sessions become ranges; auction and other session types
                        // are skipped.
                        if (tradeTime.isContinuous)  //不处理交易时间集合合并
                        {
                            DateTime realTradeDay = DateTime.Now;
                            if (tradeTime.IsOffsetTradeDay) //是否按交易日偏移
                            {
                                // The index used below is i minus DateOffset: for a tradeDay at
                                // index 5 and a DateOffset of -1, the session is placed on the
                                // date at index 6.
                                int i = tradeDayTime.TradeDays.FindIndex(x => x == tradeDay);
                                if (i < 0)
                                    break;
                                // DateOffset -1 moves to the previous trading day in TradeDays,
                                // which assumes the list is in ascending order. Running past either
                                // end, or a missing day, stops processing the current timetable.
                                if (i + (tradeTime.DateOffset * -1) < 0 || i + (tradeTime.DateOffset * -1) >= tradeDayTime.TradeDays.Count)
                                    break;
                                if (!DateTime.TryParseExact(tradeDayTime.TradeDays[i + (tradeTime.DateOffset * -1)], "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out realTradeDay))
                                    break;
                            }
                            else
                            {
                                if (!DateTime.TryParseExact(tradeDay, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out realTradeDay))
                                    break;
                                // Calendar offsets just add days: a DateOffset of -1 on a tradeDay
                                // that is the 10th of a month gives the 9th.
                                realTradeDay = realTradeDay.AddDays(tradeTime.DateOffset);   //根据自然时间偏移
                            }

                            var tradeDayString = realTradeDay.ToString("yyyyMMdd");
                            string endDateString = tradeDayString;
                            // A start later than the end, compared as HHmmss strings, marks a
                            // session past midnight: for 210000 to 023000, the end is put on the
                            // following day.
                            if (string.Compare(tradeTime.StartTime, tradeTime.EndTime) > 0)     //跨天
                            {
                                endDateString = realTradeDay.AddDays(1).ToString("yyyyMMdd");
                            }
                            string startTimeStirng = tradeDayString + tradeTime.StartTime;
                            string endTimeStirng = endDateString + tradeTime.EndTime;
                            DateTime startTime, endTime;
                            if (!DateTime.TryParseExact(startTimeStirng, "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out startTime)
                                || !DateTime.TryParseExact(endTimeStirng, "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out endTime))
                            {
                                // As for special days, one bad time empties the whole result.
                                return new List<Tuple<DateTime, DateTime>>();
                            }
                            if (convertTimeArg != null)
                            {
                                convertTimeArg.Time = startTime;
                                startTime = WeldalioHelper.DateTimeToOtherDateTime(convertTimeArg);
                                convertTimeArg.Time = endTime;
                                endTime = WeldalioHelper.DateTimeToOtherDateTime(convertTimeArg);
                            }
                            listTradeTime.Add(new Tuple<DateTime, DateTime>(startTime, endTime));
                        }
                    }
                }
            }

            return listTradeTime;
        }

        /// <summary>
        /// 获取转化为北京时间的ConvertTimeArg
        /// </summary>
        /// <param name="tradeDayTime"></param>
        /// <param name="tradeDay"></param>
        /// <param name="sourceSecurit"></param>
        /// <returns></returns>
        public ConvertTimeArg GetBeijingTimeConvertArg(TradeDayTime tradeDayTime, string tradeDay, Security sourceSecurit)
        {
            // Dates are yyyyMMdd strings, so string comparison matches date order; the first span
            // containing the day wins, inclusive at both ends.
            var dayLightInfo = tradeDayTime.DayLightInfos.Find(x => string.Compare(x.Start, tradeDay) <= 0 && string.Compare(tradeDay, x.End) <= 0);
            int dayligthTimeZone = 0;
            if (dayLightInfo != null)
            {
                dayligthTimeZone = dayLightInfo.Offset;
            }
            // The target zone -28800 is the value the parser stores for UTC+8, with daylight off;
            // IsDayLight is set only for a positive offset.
            var convertTimeArg = new ConvertTimeArg()
            {
                TimeZone = tradeDayTime.TimeZone,
                IsDayLight = dayligthTimeZone > 0,
                TimeZoneConvert = -28800,
                IsDayLightConvert = false,
            };
            return convertTimeArg;
        }
        /// <summary>
        /// Lock for GetInstance; static field initializers run before GetInstance first uses it.
        /// </summary>
        static object _lock = new object();

        /// <summary>
        /// A candle request's end time for a shown candle time. Minute candles are shown converted by convertTimeArg
        /// (null: the security's own, as the chart converts them), so they go back to the security's zone and are
        /// asked as the packed protocol minute; the others keep their date, asked as yyyyMMdd.
        /// </summary>
        public string ConvertCandleRequestTime(ConvertTimeArg convertTimeArg, DateTime time, Security security, Period period)
        {
            // Example: a daily period returns only the date, so the time of day is dropped.
            if (!period.IsMinute)
            {
                return time.ToString("yyyyMMdd");
            }
            var shown = convertTimeArg ?? Helpers.GetTimeConvertArg(security, false, security);
            // back swaps the source and target of the shown conversion to undo it: TimeZone and
            // TimeZoneConvert exchange places, and so do the two daylight flags.
            var back = new ConvertTimeArg { Time = time, TimeZone = shown.TimeZoneConvert, IsDayLight = shown.IsDayLightConvert, TimeZoneConvert = shown.TimeZone, IsDayLightConvert = shown.IsDayLight };
            return TimeConvertHelper.DateTimeToOtherDateTime(back).to_garvitia_time().ToString();
        }
    }

    /// <summary>
    /// 交易日期和时间信息
    /// </summary>
    public class TradeDayTime
    {
        /// <summary>
        /// 交易日
        /// </summary>
        public List<string> TradeDays = new List<string>();
        /// <summary>
        /// 时区，UTC格式
        /// </summary>
        public int TimeZone { get; set; }
        /// <summary>
        /// 常规交易时间表
        /// </summary>
        public Dictionary<Tuple<string, string>, List<TradeTime>> CommonTradeTimes = new Dictionary<Tuple<string, string>, List<TradeTime>>();
        /// <summary>
        /// 特殊交易时间表
        /// </summary>
        public Dictionary<string, List<TradeTime>> SpecialTradeTimes = new Dictionary<string, List<TradeTime>>();
        /// <summary>
        /// 夏令时信息
        /// </summary>
        public List<DayLightInfo> DayLightInfos = new List<DayLightInfo>();
    }

    /// <summary>
    /// One session of a timetable. Regular sessions hold HHmmss times relative to the trading day
    /// shifted by DateOffset; special-day sessions hold full yyyyMMddHHmmss times.
    /// </summary>
    public class TradeTime
    {
        /// <summary>
        /// 交易开始时间，根据交易日，例：9:00:00
        /// </summary>
        public string StartTime;
        /// <summary>
        /// 交易结束时间，根据交易日
        /// </summary>
        public string EndTime;
        /// <summary>
        /// 时间偏移，例-1，T+1日，表示T+0交易日的夜盘
        /// </summary>
        public int DateOffset;
        /// <summary>
        /// 是否根据交易日偏移
        /// </summary>
        public bool IsOffsetTradeDay;
        /// <summary>
        /// 交易时间类型, continuous -连续交易时间，集合竞价不处理，其他也不处理
        /// </summary>
        public string TimeType;

        /// <summary>
        /// 是否连续交易
        /// </summary>
        public bool isContinuous => TimeType == "continuous";
    }

    /// <summary>
    /// A daylight-saving span from the response, with inclusive yyyyMMdd start and end dates and
    /// the offset as sent; GetBeijingTimeConvertArg only checks whether Offset is positive.
    /// </summary>
    public class DayLightInfo
    {
        public string Start;
        public string End;
        public int Offset;
    }
}
