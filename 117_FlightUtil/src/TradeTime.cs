/*
 * Checks the time of day on the local machine clock, not on DateTimeService.ServerTime, to decide
 * whether trading is paused. Neither method looks at the date or holidays.
 */
using System;
using Flight.Base;

namespace Flight.Util
{
    /// <summary>
    /// 交易时间类
    /// </summary>
    public class TradeTime
    {
        /// <summary>
        /// 是否为盘后
        /// </summary>
        /// <returns></returns>
        public static bool AfterHours()
        {
            // Hours 16 to 19 inclusive, i.e. 16:00:00 to 19:59:59.
            if (DateTime.Now.Hour >= 16 && DateTime.Now.Hour < 20)
            {
                return true;
            }
            return false;
        }
  
        /// <summary>
        /// 判断期货是否处于特殊睡眠时间（跌涨停，午休，早休）但是不开放节假日的判断
        /// </summary>
        /// <returns></returns>
        public static bool IsSleepingForFuture(Exchange_F exchange = Exchange_F.None)
        {
            TimeSpan now = DateTime.Now.TimeOfDay;
            // The 11:30–13:30 lunch break applies to every exchange.
            if(now >= new TimeSpan(11,30,0) && now < new TimeSpan(13,30, 0))
            {
                return true;
            }

            //中金所上午交易截止时间为11:30
            if((exchange != Exchange_F.CFFEX) && now >= new TimeSpan(10, 15, 0) && now < new TimeSpan(10, 30, 0))
            {
                return true;
            }

            return false;
        }
    }
}
