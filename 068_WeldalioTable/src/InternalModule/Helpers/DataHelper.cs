/*
 * Tests incoming values for signs of missing or unchanged data. Null and DBNull count as bad, and
 * double.MinValue marks a number that wasn't updated. An empty or null string counts as no update.
 * For five price fields, a zero also counts as no update.
 */
using System;
using System.Collections.Concurrent;
using Weldalio.DataModel.Business;
using Weldalio.Core;

namespace Weldalio.Table.InternalModule.Helpers
{
    internal static class DataHelper
    {
        public static bool IsDataBad(object value)
        {
            // Both DBNull.Value and null count as bad; other values, including 0 or an empty
            // string, don't.
            return value == DBNull.Value || value == null;
        }

        public static bool IsPushNoUpdate(double value)
        {
            // Only the exact double.MinValue marker matches; other negatives such as -1 count as
            // real updates.
            return value == double.MinValue;
        }

        /// <summary>
        /// 判断推送是否为不更新或者为坏数据
        /// </summary>
        /// <param name="value"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static bool IsPushNoUpdate(double value,Weldalio.Core.Field field)
        {
            // 如果是0，但是为需要正常的字段，返回为无效数据
            if (value == 0 )
            {
                // Zero counts as no update only for these five fields. For any other field a 0
                // goes on to the MinValue test and counts as a real value.
                if (field.Equals(QuoteFields.latest) ||
                    field.Equals(QuoteFields.open) ||
                    field.Equals(QuoteFields.prev_close) ||
                    field.Equals(QuoteFields.high) ||
                    field.Equals(QuoteFields.low))
                {
                    return true;
                }
            }
            return value == double.MinValue;
        }

        /// <summary>
        /// Both null and an empty string mean no update.
        /// </summary>
        public static bool IsPushNoUpdate(string value)
        {
            return string.IsNullOrEmpty(value);
        }

    }
}
