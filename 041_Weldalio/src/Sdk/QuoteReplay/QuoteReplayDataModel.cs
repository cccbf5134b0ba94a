/*
 * Defines the data shapes used by quote replay: two key types with value equality for use as hash
 * keys, holders for one replay job and its time-ordered cached data, and JSON-mapped models for
 * market sessions and pushed replay payloads. A pushed payload nests from security and play time,
 * to trade date, to period, to a list of snapshot records. Snapshot contents stay as raw JSON, so
 * reading their fields is left to the consumer.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Sdk.QuoteReplay
{
    /// <summary>
    /// Identifies one replay data set by security, period and trade date; Equals and GetHashCode
    /// are overridden together so instances work as dictionary or hash set keys.
    /// </summary>
    public class QuoteReplayDataKeyModel : IEquatable<QuoteReplayDataKeyModel>
    {
        //回播的股票Security
        public Weldalio.Core.Security ReplaySecurity
        {
            get; set;
        }
        //回播的周期
        public int ReplayPeriod
        {
            get; set;
        }

        //回播的交易日
        public int ReplayTradeDate
        {
            get; set;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as QuoteReplayDataKeyModel);
        }

        /// <summary>
        /// Equal only when all three parts match; because the security check runs first and needs a
        /// non-null value, a key whose ReplaySecurity is null is unequal to every key, itself
        /// included.
        /// </summary>
        public bool Equals(QuoteReplayDataKeyModel other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReplaySecurity != null && ReplaySecurity.Equals(other.ReplaySecurity))
            {
                if (ReplayPeriod.Equals(other.ReplayPeriod))
                {
                    if(ReplayTradeDate.Equals(other.ReplayTradeDate))
                    {
                        return true;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Combines the security's string form rather than its own hash, with a null security
        /// giving null; equal keys hash alike as long as equal securities print the same string.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(ReplaySecurity?.ToString(), ReplayPeriod, ReplayTradeDate);
        }
    }

    /// <summary>
    /// SortedList keeps the long time keys ascending, so data can be looked up around a playback
    /// time, and adding a key that already exists throws.
    /// </summary>
    public class QuoteReplayDataCacheModel
    {
        /// <summary>
        /// 用于存储回播时间和回播数据对，方便使用K线回播的时候，回溯实时数据和快照数据的时间
        /// </summary>
        public SortedList<long, List<Dictionary<int, object>>> ReplayData
        {
            get; set;
        }
    }
    /// <summary>
    /// Groups one replay job: the handler id, the security, trade date and period being replayed,
    /// and the cached data for it.
    /// </summary>
    public class QuoteReplayDataModel
    {
        //回播的处理对象Id
        public long ReplayHandlerId
        {
            get; set;
        }

        //回播的股票Security
        public Weldalio.Core.Security ReplaySecurity
        {
            get; set;
        }

        //回播的交易日期 
        public int ReplayTradeDate
        {
            get; set;
        }

        public int period
        {
            get; set;
        }
        //用于存储回播数据
        public QuoteReplayDataCacheModel ReplayData
        {
            get; set;
        }

    }

    /// <summary>
    /// Same equality pattern as QuoteReplayDataKeyModel but without a trade date, so one key covers
    /// a security and period across all trade dates; a null security never matches.
    /// </summary>
    public class QuoteReplayPushKeyModel : IEquatable<QuoteReplayPushKeyModel>
    {
        //推送回放数据的股票Security
        public Weldalio.Core.Security security
        {
            get; set;
        }

        //回播的周期
        public int Period
        {
            get; set;
        }


        public override bool Equals(object obj)
        {
            return Equals(obj as QuoteReplayPushKeyModel);
        }

        public bool Equals(QuoteReplayPushKeyModel other)
        {
            if (other == null)
            {
                return false;
            }

            if (security != null && security.Equals(other.security))
            {
                if (Period.Equals(other.Period))
                {
                        return true;
                }
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Stays consistent with Equals, since both use only security and Period.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(security?.ToString(), Period);
        }
    }

    /// <summary>
    /// Filled from JSON through the JsonPropertyName attributes, so a "trade_date" field sets
    /// TradeDate and "trade_sections" fills the list of sessions.
    /// </summary>
    public class QuoteReplayMarketInfoModel
    {
        [System.Text.Json.Serialization.JsonPropertyName("code")]
        public string Code
        {
            get; set;
        }

        [System.Text.Json.Serialization.JsonPropertyName("changedtip")]
        public int ChangedTip
        {
            get; set;
        }

        [System.Text.Json.Serialization.JsonPropertyName("market")]
        public string Market
        {
            get; set;
        }

        /// <summary>
        /// 交易日
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("trade_date")]
        public int TradeDate
        {
            get; set;
        }

        [System.Text.Json.Serialization.JsonPropertyName("trade_sections")]
        public List<QuoteReplayTradeSection> TradeSections
        {
            get; set;
        }
    }

    /// <summary>
    /// One trading session, bounded by OpenTime and EndTime as read from "open_time" and
    /// "end_time".
    /// </summary>
    public class QuoteReplayTradeSection
    {
        /// <summary>
        /// 开盘时间
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("open_time")]
        public long OpenTime
        {
            get; set;
        }

        /// <summary>
        /// 闭盘时间
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("end_time")]
        public long EndTime
        {
            get; set;
        }
    }

    /// <summary>
    /// With AllowReadingFromString, playertime accepts a JSON number or a numeric string such as
    /// "123"; the lowercase property names must match the JSON keys under default serializer
    /// options.
    /// </summary>
    public class QuoteReplayPushedDataModel
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        public string code
        {
            get;
            set;
        }

        /// <summary>
        /// 证券市场
        /// </summary>
        public string market
        {
            get;
            set;
        }

        /// <summary>
        /// 播放时间
        /// </summary>
        [System.Text.Json.Serialization.JsonNumberHandling(JsonNumberHandling.AllowReadingFromString)]
        public long playertime
        {
            get;
            set;
        }

        public List<QuoteReplayTradeRecordModel> records
        {
            get;
            set;
        }

    }

    /// <summary>
    /// Groups period records under one trade date.
    /// </summary>
    public class QuoteReplayTradeRecordModel
    {
        /// <summary>
        /// 交易日
        /// </summary>
        public int trade_date
        {
            get;
            set;
        }
        public List<QuoteReplayPeriodRecordModel> records
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Groups snapshot records under one period.
    /// </summary>
    public class QuoteReplayPeriodRecordModel
    {
        /// <summary>
        /// 周期
        /// </summary>
        public int period
        {
            get;
            set;
        }
        public List<QuoteReplayPushedDataRecordModel> records
        {
            get;
            set;
        }

    }

    /// <summary>
    /// One snapshot: timestamp places it on the replay timeline while tickstamp is the snapshot's
    /// own time, both read from numbers or numeric strings; quote_field keeps the raw JSON.
    /// </summary>
    public class QuoteReplayPushedDataRecordModel
    {
        /// <summary>
        /// 快照播放时间
        /// </summary>
        [System.Text.Json.Serialization.JsonNumberHandling(JsonNumberHandling.AllowReadingFromString)]
        public long timestamp
        {
            get;
            set;
        }

        /// <summary>
        /// 真正的快照本身的时间
        /// </summary>
        [System.Text.Json.Serialization.JsonNumberHandling(JsonNumberHandling.AllowReadingFromString)]
        public long tickstamp
        {
            get;
            set;
        }

        /// <summary>
        /// 快照详细内容
        /// </summary>
        public System.Text.Json.JsonElement quote_field
        {
            get;
            set;
        }
    }

}
