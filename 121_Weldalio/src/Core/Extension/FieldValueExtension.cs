/*
 * Turns loosely typed field values into strings, ints, longs and doubles with fixed fallbacks, and
 * converts between raw-object dictionaries and FieldValue dictionaries. Missing or unusable values
 * become "--" for strings, 0 for integers and NaN for doubles. The Try variants report whether
 * that fallback was produced.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core.DataModel;

namespace Weldalio.Core.Extension
{
    public static class FieldValueExtension
    {
        /// <summary>
        /// Public and mutable: changing it changes both what ValueAsString returns for missing
        /// values and what TryValueAsString treats as failure. A real value whose text is "--" also
        /// reports failure.
        /// </summary>
        public static string bad_String = "--";
        public static bool TryValueAsString(this object value, out string result)
        {
            result = ValueAsString(value);
            return result != bad_String;
        }
        public static string ValueAsString(this object value)
        {
            // Null and a NaN double give bad_String. DBNull is not tested here, so it falls
            // through to ToString and gives an empty string.
            if (value == null || (value is double && double.IsNaN((double)value)))
                return bad_String;
            if (value is string)
                return value as string;
            return value.ToString();
        }

        /// <summary>
        /// A double is truncated toward zero, so 3.9 gives 3 and -3.9 gives -3. Unparsable strings
        /// give 0, as do types not listed, such as a boxed long or float.
        /// </summary>
        public static int ValueAsInt32(this object value)
        {
            if (value.IsNull())
                return 0;
            if (value is double)
                return (int)(double)value;
            else if (value is string)
            {
                if (int.TryParse(value as string, out int result))
                    return result;
                else
                    return 0;
            }
            else if (value is int)
                return (int)value;
            else if (value is Enum)
                return (int)value;
            return 0;
        }

        /// <summary>
        /// The number a text holds (the header settings' field IDs and counts, a version); text that
        /// does not parse as an integer, and null, give 0, as ValueAsInt32 does for strings.
        /// </summary>
        public static int ValueAsInt32New(this string value)
        {
            return int.TryParse(value, out int result) ? result : 0;
        }

        /// <summary>
        /// Same as IsNull but also counts a NaN double as missing, matching the cases ValueAsString
        /// maps to bad_String plus DBNull.
        /// </summary>
        public static bool IsBad(this object value)
        {
            return (value == System.DBNull.Value || value == null || (value is double @double && double.IsNaN(@double)));
        }

        public static bool IsNull(this object value)
        {
            return (value == System.DBNull.Value || value == null);
        }


        public static double ValueAsDouble(this object value)
        {
            if (value == System.DBNull.Value || value == null)
                return double.NaN;
            else if (value is double)
            {
                var result = (double)value;
                return double.IsNaN(result) ? double.NaN : result;
            }
            else if (value is string)
            {
                if (double.TryParse(value as string, out double result))
                    return result;
                else
                    return double.NaN;
            }
            else if (value is int)
            {
                int int_result = (int)value;
                double result = int_result;
                return result;
            }
            else if (value is long)
            {
                long int_result = (long)value;
                double result = int_result;
                return result;
            }
            return Convert.ToDouble(value);
        }

        /// <summary>
        /// Returns false both for missing or unparsable input and for a value that is itself NaN.
        /// </summary>
        public static bool TryValueAsDouble(this object value, out double result)
        {
            result = ValueAsDouble(value);
            return !double.IsNaN(result);
        }
        /// <summary>
        /// Mirrors ValueAsInt32 at 64 bits: int and long pass through, a double is truncated (2.7
        /// gives 2), and a string is parsed. Anything else, such as a boxed float, gives 0.
        /// </summary>
        public static long ValueAsInt64(this object value)
        {
            if (value.IsNull())
                return 0;
            if (value is int int_value)
                return int_value;
            else if (value is long long_value)
                return long_value;
            else if (value is double db_value)
            {
                return (long)db_value;
            }
            else if (value is string @string)
            {
                if (long.TryParse(@string, out var result))
                    return result;
                else
                    return 0;
            }

            return 0;
        }

        /// <summary>
        /// Unwraps each FieldValue to its stored value under the same key. Inputs with unique keys
        /// give one output entry per input entry.
        /// </summary>
        public static Dictionary<Field, object> ConvertToObjectDic(this Dictionary<Field, FieldValue> values)
        {
            var result = new Dictionary<Field, object>();
            foreach (var item in values)
            {
                result[item.Key] = item.Value.value;
            }
            return result;
        }
        /// <summary>
        /// Same unwrapping for QuoteField keys, with each key stored in a Field-keyed result.
        /// </summary>
        public static Dictionary<Field, object> ConvertToObjectDic(this Dictionary<QuoteField, FieldValue> values)
        {
            var result = new Dictionary<Field, object>();
            foreach (var item in values)
            {
                result[item.Key] = item.Value.value;
            }
            return result;
        }
        public static Dictionary<Field, FieldValue> ConvertToFieldValueDic(this Dictionary<Field, object> values)
        {
            var result = new Dictionary<Field, FieldValue>();
            foreach (var item in values)
            {
                // The full_code value is always stored as its ToString text, so the code is kept
                // as a string whatever type it arrived as. A null value under that key throws
                // NullReferenceException.
                if (item.Key.Equals(QuoteFields.full_code))
                {
                    result[item.Key] = new FieldValue((object)item.Value.ToString());
                }
                else
                {
                    result[item.Key] = new FieldValue(item.Value);
                }
            }
            return result;
        }



        /// <summary>
        /// Converts per security, each inner dictionary going through the Field overload above.
        /// </summary>
        public static Dictionary<Security, Dictionary<Field, object>> ConvertToObjectDic(this Dictionary<Security, Dictionary<Field, FieldValue>> values)
        {
            var result = new Dictionary<Security, Dictionary<Field, object>>();
            foreach (var item in values)
            {
                result[item.Key] = item.Value.ConvertToObjectDic();
            }
            return result;
        }
    }
}
