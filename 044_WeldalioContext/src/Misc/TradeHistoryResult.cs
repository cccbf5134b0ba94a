/*
 * Holds history query data. TrendDetailsFindKey identifies a security on one day for lookups, and
 * TradeHistroyDataItem maps fields to values at one time. TradeHistoryReplyData wraps a list of
 * items with a security that defaults to Security.BadSecurity.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 查找分笔K线用的key
    /// </summary>
    public class TrendDetailsFindKey
    {
        /// <summary>
        /// 股票代码
        /// </summary>
        public Security Code { get; }
        /// <summary>
        /// 时间周期
        /// </summary>
        public DateTime Date { get; }

        public TrendDetailsFindKey(Security code, DateTime time)
        {
            Code = code;
            // Only the date part is kept, so keys built from 09:30 and 14:00 of the same day for
            // the same security are equal.
            Date = time.Date;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj is TrendDetailsFindKey target)
            {
                if ((Code == target.Code)&&(Date == target.Date))
                    return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // The hash uses only the date, which agrees with Equals. Keys for different securities
            // on the same day share a hash, and Equals tells them apart.
            return this.Date.GetHashCode();
        }
    }

    public class TradeHistroyDataItem
    {
        public DateTime date_time { get; set; }

        public Dictionary<Field, FieldValue> values { get; set; } = new Dictionary<Field, FieldValue>();
    }

    public class TradeHistoryReplyData
    {
        public TradeHistoryReplyData(List<TradeHistroyDataItem> data)
        {
            this.data = data;
        }

        public Security Code { get; set; } = Security.BadSecurity;
        public List<TradeHistroyDataItem> data { get; private set; }
    }
}
