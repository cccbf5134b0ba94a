/*
 * Models trading sessions as start and stop DateTime pairs, parsed either from free-form times or
 * from compact field strings, and collects consecutive string pairs into session lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Weldalio.Sdk {
    /// <summary>
    /// 必须是属于同一段交易时段的开始与结束，且开始在前结束在后
    /// </summary>
    public class TradeTimeSpan {
        /// <summary>
        /// 开始交易的时段
        /// </summary>
        public DateTime start;

        /// <summary>
        /// 停止交易的时段
        /// </summary>
        public DateTime stop;

        /// <summary>
        /// DateTime.Parse uses the current culture; a time-only string such as "9:30" yields that
        /// time on the current date, and unparseable input throws FormatException.
        /// </summary>
        public TradeTimeSpan(string today_start_string, string today_stop_string) {
            start = DateTime.Parse(today_start_string);
            stop = DateTime.Parse(today_stop_string);
        }


        /// <summary>
        /// Each string must match yyyyMMddHHmm exactly, twelve digits for year, month, day, hour
        /// and minute; any other shape throws FormatException.
        /// </summary>
        public static TradeTimeSpan from_field_string(string start_string, string stop_string) {
            var start = DateTime.ParseExact(
                start_string,
                 "yyyyMMddHHmm",
                CultureInfo.CurrentCulture
            );
            var stop = DateTime.ParseExact(
                stop_string,
                "yyyyMMddHHmm",
                CultureInfo.CurrentCulture
            );
            return new TradeTimeSpan(start, stop);
        }

        /// <summary>
        /// 开始和结束的时间都要求是正常的交易时间
        /// </summary>
        /// <param name="start">开始的日期</param>
        /// <param name="stop">结束的日期</param>
        public TradeTimeSpan(DateTime start, DateTime stop) {
            this.start = start;
            this.stop = stop;
        }
    }

    public class show_info_collection {
        public show_info_collection(axis_type axis_show_type) {
            axis_y_deault_type = axis_show_type;
        }

        public axis_type axis_y_deault_type{get;private set;}
    }

    /// <summary>
    /// 交易时段集合
    /// </summary>
    public class TradeTimeSpanCollection : List<TradeTimeSpan> {

        /// <summary>
        /// Arguments are read in pairs, start then stop: ("9:30", "11:30", "13:00", "15:00") gives
        /// two spans. An odd count throws IndexOutOfRangeException at the last, unpaired item.
        /// </summary>
        public TradeTimeSpanCollection(params string[] date_time_strings) {
            for (int i = 0; i < date_time_strings.Count(); i += 2) {
                Add(new TradeTimeSpan(date_time_strings[i],date_time_strings[i+1]));
            }
        }

        /// <summary>
        /// Builds an empty collection through the params constructor, then adds one span per pair
        /// in the field format; the same pairing rule applies.
        /// </summary>
        public static TradeTimeSpanCollection FromFieldStrings(string[] field_strings) {
            TradeTimeSpanCollection ret = new TradeTimeSpanCollection();
            for (int i = 0; i < field_strings.Count(); i += 2) {
                ret.Add(TradeTimeSpan.from_field_string(field_strings[i], field_strings[i + 1]));
            }
            return ret;
        }
    }
}
