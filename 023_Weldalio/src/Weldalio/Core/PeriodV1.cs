using System;
using Newtonsoft.Json;

namespace Weldalio.Core
{
    /// <summary>
    /// 周期定义和对应数据中心对应标示
    /// 只定义简单周期 可叠加周期使用更高12位定义
    /// </summary>
    public class PeriodV1
    {
        public static ushort Realtime = 0;                     //实时 数据中心推送
        public static ushort TradeDetails = 4096;              //逐笔数据
        public static ushort PreAuction = 6144;                //开盘集合竞价
        public static ushort AfterAuction = 7424;              //收盘集合竞价

        public static readonly ushort Trend = 0x2000;         //分时
        public static readonly ushort Minute = 0x3000;        //分钟线
        public static readonly ushort OneMinute = 0x3001;     //1分钟线
        public static readonly ushort FiveMinute = 0x3005;    //5分钟线
        public static readonly ushort FifteenMinute = 0xF+0x3000;     //15分钟线
        public static readonly ushort ThirtyMinute = 0x1E+0x3000;    //30分钟线
        public static readonly ushort SixtyMinute = 0x3C+0x3000;     //60分钟线

        /// <summary>
        /// The minute count is added to 0x3000, so 3 gives 0x3003. A count of 0x1000 or more
        /// reaches the Day range that FormatPeriodTime checks.
        /// </summary>
        public static ushort NMinutePeriod(ushort nMinute)
        {
            return (ushort)(0x3000+nMinute);
        }
        
        public static readonly ushort Day = 0x4000;           //日线
        public static readonly ushort Week = 0x5001;          //周线
        public static readonly ushort Month = 0x6001;         //月线
        public static readonly ushort Season = 0x6003;        //季线
        public static readonly ushort Year = 0x7001;          //年线

        public static readonly ushort Special = 0xE000;       //特殊周期

        /// <summary>
        /// 公共获取指定时间
        /// </summary>
        /// <param name="period"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        private static string FormatPeriodTime(ushort period, long time)
        {
            // Periods below Trend are tick-style data, and the Unix timestamp is sent unchanged.
            if (period >= 0 && period < Trend) //分笔数据
            {
                return time.ToString(); 
            }
            // Minute encoding packs the date into bit fields: year-1900 at bit 20, month at 16,
            // day at 11, hour at 6 and minute in the low 6 bits. For example, 2021-03-05 09:30
            // gives 121*1048576 + 3*65536 + 5*2048 + 9*64 + 30 = 127085150.
            if (period >= Trend && period < Day) //分钟线 定义为年月日小时分钟
            {
                var dt = Weldalio.Core.Protocols.WeldalioHelper.UnixTimeStampToDateTime(time);
                return ((dt.Year-1900)*1048576 + dt.Month*65536 + dt.Day*2048 + dt.Hour * 64 + dt.Minute).ToString();
            }
            // Day, week, month, season and year periods all send only the date, so the time of day
            // is dropped.
            if (period >= Day && period < Special)
            {
                //日线及以上 定义为yyyyMMdd 
                return  Weldalio.Core.Protocols.WeldalioHelper.UnixTimeStampToDateTime(time).ToString("yyyyMMdd");
            }
            //特殊类型
            return "2999";
        }

        /// <summary>
        /// 公共获取指定时间
        /// </summary>
        /// <param name="period"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        private static string FormatPeriodTime(ushort period, DateTime time)
        {
            // Same range rules as the timestamp overload, but tick periods turn the DateTime back
            // into a Unix timestamp.
            if (period >= 0 && period < Trend) //分笔数据
            {
                return Weldalio.Core.Protocols.WeldalioHelper.DateTimeToUnixTimeStamp(time).ToString();
            }
            if (period >= Trend && period < Day) //分钟线 定义为年月日小时分钟
            {
                
                // Uses the same bit layout as the timestamp overload, so both overloads give the
                // same number for the same minute.
                return ((time.Year-1900)*1048576 + time.Month*65536 + time.Day*2048 + time.Hour * 64 + time.Minute).ToString();
            }
            if (period >= Day && period < Special)
            {
                //日线及以上 定义为yyyyMMdd 
                return  time.ToString("yyyyMMdd");
            }
            //特殊类型
            return "2999";
        }


        /// <summary>
        /// 生成请求数据中心的时间段
        /// 数据中心定义统一使用日期时间 小周期线 可能只是单纯的long 类型
        /// 统一生成 返回 开始时间 及 返回结束时间
        /// </summary>
        /// <param name="lBeginTime"></param>
        /// <param name="rEndTime"></param>
        /// <param name="period"></param>
        /// <returns></returns>
        public static string MakePeriodDateTime(long lBeginTime,long rEndTime,ushort period=0)
        {
            string l;
            // Zero or negative begin values are sent raw; the summary says a negative value means
            // that many bars back from the end.
            if (lBeginTime>0)
            {
                l = FormatPeriodTime(period, lBeginTime );
            }
            else
            {
                l = (lBeginTime).ToString();
            }
            string r;
            // End values of 1000 or less are treated as counts or flags and are not converted as
            // times.
            if (rEndTime>1000)
            {
                r = FormatPeriodTime(period,  rEndTime );
            }
            else
            {
                r = rEndTime.ToString();
            }
            // The result looks like "k<begin>$<end>$", for example "k20210101$20211231$" for a day
            // period.
            return "k" + l + "$" + r+"$";
        }

        
        /// <summary>
        /// 根据时间 生成对应V1 类型时间参数  特殊注意： 零点存在会被自动忽略问题，只面向日K 及 以上使用
        /// 还原成int64 在指定lTime 为1~500时  当lTime 为字符串时 如果long.TryParse(lTime,out r) 
        /// 如果参数输入为负数表示从结束时间往前的lTime个数据
        /// </summary>
        /// <returns></returns>
        public static long GetBeginTimeByPeriod(long lTime,ushort period=0)
        {
            if (lTime>0)
            {
                var time=FormatPeriodTime( period,lTime);
                // Every branch of FormatPeriodTime returns digits, so this parse only fails if the text is not a
                // number; the special case returns 2999.
                return long.Parse(time);
            }
            return lTime;
        }
        
        /// <summary>
        /// 根据时间 生成对应V1 类型时间参数  特殊注意： 零点存在会被自动忽略问题，只面向日K 及 以上使用
        /// 还原成int64
        /// </summary>
        /// <returns></returns>
        public static long GetEndTimeByPeriod(long lTime,ushort period=0)
        {
            if (lTime>1000)
            {
                var time=FormatPeriodTime( period,lTime);
                return long.Parse(time);
            }
            return lTime;
        }
        /// <summary>
        /// 用于消息头 联合A 类型时间
        /// </summary>
        /// <param name="lTime"></param>
        /// <param name="period"></param>
        /// <returns></returns>
        public static long GetBeginTimeByPeriod(long lTime, Period period)
        {
            // The period id is mapped first, because the range checks in FormatPeriodTime only know V1 codes.
            ushort tmpPeriod = Period2V1Id(period);
            if (lTime > 0)
            {
                // The timestamp goes through the DateTime overload, so a tick period re-encodes it
                // to a Unix timestamp.
                var time = FormatPeriodTime(tmpPeriod, Weldalio.Core.Protocols.WeldalioHelper.UnixTimeStampToDateTime(lTime));
                return long.Parse(time);
            }
            return lTime;
        }
        /// <summary>
        /// 用于消息头 联合B 类型时间
        /// </summary>
        /// <param name="lTime"></param>
        /// <param name="period"></param>
        /// <returns></returns>
        public static long GetEndTimeByPeriod(long lTime, Period period)
        {
            ushort tmpPeriod = Period2V1Id(period);
            if (lTime>1000)
            {
                // Unlike the begin overload, this one passes the timestamp straight to FormatPeriodTime.
                var time = FormatPeriodTime(tmpPeriod, lTime);
                return long.Parse(time);
            }
            return lTime;
        }

        /// <summary>
        /// 关联 PeriodType 与 指令里定义的 Period
        /// </summary>
        /// <param name="period"></param>
        /// <returns></returns>
        public static ushort Period2V1Id(Period period)
        {
            // Ids 5 and 50 both map to Day. Any id not listed is cast to ushort and used as a V1
            // code directly.
            switch (period.Id())
            {
                case -1:
                    return PeriodV1.Trend;
                case 5:
                    return PeriodV1.Day;
                case 11:
                    return PeriodV1.Week;
                case 12:
                    return PeriodV1.Month;
                case 13:
                    return PeriodV1.Season;
                case 14:
                    return PeriodV1.Year;
                case 15:
                    return PeriodV1.Minute;
                case 16:
                    return PeriodV1.FiveMinute;
                case 17:
                    return PeriodV1.FifteenMinute;
                case 18:
                    return PeriodV1.ThirtyMinute;
                case 19:
                    return PeriodV1.SixtyMinute;
                case 20:
                    // Id 20 is the 3-minute period, 0x3003.
                    return NMinutePeriod(3);
                case 50:
                    return 0x4000;
                case 21:
                    // These codes set bit 0x0100 above the minute base; the low byte is the minute
                    // count (5, 10, 15, 30).
                    return 0x3105;
                case 22:
                    return 0x310A;
                case 23:
                    return 0x310F;
                case 24:
                    return 0x311E;
                default:
                    return (ushort)period.Id();
            }
        }

        #region 逐笔买单卖单撤单及逐笔下单汇总周期类型：HEVO数据2.1特定

        /// <summary>
        /// 逐笔买单卖单撤单及逐笔下单汇总 L2 逐笔明细 快照及更新 HEVO数据2.1特定
        /// </summary>
        public const ushort L2TickDetail = 0x1C01;

        /// <summary>
        /// 逐笔买单撤单汇总 L2 HEVO数据2.1特定
        /// </summary>
        public const ushort L2BuyWithdraw = 0x1C02;

        /// <summary>
        /// 逐笔卖单撤单汇总 L2 HEVO数据2.1特定
        /// </summary>
        public const ushort L2SellWithdraw = 0x1C03;

        /// <summary>
        /// 逐笔买单申购汇总 L2 HEVO数据2.1特定
        /// </summary>
        public const ushort L2BuyOrder = 0x1C05;

        /// <summary>
        /// 逐笔卖单申购汇总 L2 HEVO数据2.1特定
        /// </summary>
        public const ushort L2SellOrder = 0x1C06;

        /// <summary>
        /// 逐笔下单汇总 L2 HEVO数据2.1特定
        /// </summary>
        public const ushort L2TickOrder = 0x1C07;

        /// <summary>
        /// 五档均线 L2 逐笔明细 快照及更新 HEVO数据2.1特定
        /// </summary>
        public const ushort L2BidAskN = 0x1C09;
        #endregion

        /// <summary>
        /// 快照更新分价成交量
        /// </summary>
        public const ushort L2VolumeProfile = 0x1C10;
    }
}
