using System;
using Weldalio.DataModel.Business;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// Double primitive extension
    /// </summary>
    public static class DoubleExtension
    {
        /// <summary>
        /// static properties to identify a NULL value on response of double
        /// </summary>
        public static uint HxLongBadResponse1 {get;} = 0xFFFFFFFF;

        /// <summary>
        /// static properties to identify a NULL value on response of double
        /// </summary>
        public static uint HxLongBadResponse2 {get;} = 0x80000000;
        
        /// <summary>
        /// static properties to identify no normal value on push of double
        /// </summary>
        public static uint HxLongPushBad {get;} = 0x80000000;

        /// <summary>
        /// static properties to identify no push update on push of double
        /// </summary>
        public static uint HxLongPushNoUpdate {get;} = 0xFFFFFFFF;

        /// <summary>
        /// Whether a value indicates a no push update in a push response
        /// </summary>
        public static bool IsPushNoUpdate(this double value)
        {
            // Only the exact double.MinValue sentinel counts here; zero is an ordinary value
            // without a field to judge it by.
            return value == double.MinValue;
        }

        /// <summary>
        /// Whether a value indicates a no push update in a push response
        /// </summary>
        public static bool IsPushNoUpdate(this double value, Field field)
        {
            // Exact comparison is intended: a zero on a key price field means no update, since a
            // real quote never pushes zero there.
            if (value == 0.0)
            {
                // Field.Equals decides the match, so a field that is equal to but not the same
                // instance as a QuoteFields entry still counts.
                if (field.Equals(QuoteFields.latest)
                 || field.Equals(QuoteFields.open)
                 || field.Equals(QuoteFields.prev_close)
                 || field.Equals(QuoteFields.high)
                 || field.Equals(QuoteFields.low))
                {
                    return true;
                }
            }
            // Any other field, or any nonzero value, falls back to the MinValue sentinel check.
            return value == double.MinValue;
        }

        
        /// <summary>
        /// Whether a value indicates a no push update in a push response
        /// </summary>
        public static bool IsPushNoUpdate(this double value, string Column_name)
        {
            if (value == 0.0)
            {
                // Column names follow the form "Field_" plus the FieldID, so the match is
                // case-sensitive and must use exactly that form.
                if (Column_name == $"Field_{QuoteFields.latest.FieldID}"
                 || Column_name == $"Field_{QuoteFields.open.FieldID}"
                 || Column_name == $"Field_{QuoteFields.prev_close.FieldID}"
                 || Column_name == $"Field_{QuoteFields.high.FieldID}"
                 || Column_name == $"Field_{QuoteFields.low.FieldID}")
                {
                    return true;
                }
            }
            return value == double.MinValue;
        }
    }
}
