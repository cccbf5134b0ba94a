/*
 * Wraps one boxed data-set cell together with a FieldDataType tag that is either inferred from the
 * value's runtime type or supplied by the caller. The ValueAs accessors coerce the value to
 * double, int, long or string, turning null, DBNull and unparseable text into NaN, 0 or the
 * bad_String placeholder. The Try variants reuse those results and then tell a genuine value apart
 * from a failure. Equals and GetHashCode treat null, DBNull and NaN as one single bad value.
 * CompareTo puts the min_value sentinel first and bad values last, orders different runtime types
 * by type name, and compares same-type values by content.
 */
using System;
using System.Globalization;

namespace Weldalio.Core
{
    // implementation for storage of field values in DataSet
    public struct FieldValue : IEquatable<FieldValue>, IComparable
    {
        // ------------------------------------------------------------------------------
        // data
        // ------------------------------------------------------------------------------

        // type of data
        private readonly FieldDataType m_datatype;

        // actual data held in object field
        private readonly object m_value;

        // standard values
        public static FieldValue bad_value = new FieldValue(FieldDataType.UserDefined, null);
        /// <summary>
        /// Holds double.MinValue, which CompareTo treats as a sentinel: it orders before every
        /// other value, bad ones included, and ties only with another double.MinValue.
        /// </summary>
        public static FieldValue min_value = new FieldValue(double.MinValue);

        /// <summary>
        /// Placeholder text returned by ToString and ValueAsString for missing values.
        /// TryValueAsString compares results with it by content, so stored text equal to it also
        /// counts as a failure.
        /// </summary>
        public static string bad_String = "(n/a)";
        public readonly FieldDataType datatype { get { return m_datatype; } }

        public readonly object value { get { return m_value; } }

        // ------------------------------------------------------------------------------
        // accessors
        // ------------------------------------------------------------------------------

        // default implementation returns bad_String if value is not set
        public override string ToString()
        {
            // Bad covers null, DBNull and NaN, so a FieldValue holding double.NaN prints as the
            // placeholder rather than as "NaN".
            if (IsBad) return bad_String;

            // An exception thrown by the stored object's own ToString is turned into the
            // placeholder instead of reaching the caller.
            try
            {
                return ValueAsString();
            }
            catch (Exception)
            {
                return bad_String;
            }
        }
        /// <summary>
        /// IsBad is IsNull plus a NaN double. Equality, hashing, ordering and ToString use IsBad,
        /// while ValueAsDouble, ValueAsInt32 and ValueAsInt64 test only IsNull.
        /// </summary>
        public bool IsBad => value == System.DBNull.Value
                             || value == null
                             || (value is double && double.IsNaN((double)value));

        public bool IsNull => value == System.DBNull.Value
                              || value == null;


        // ------------------------------------------------------------------------------
        // factory methods
        // ------------------------------------------------------------------------------
        public FieldValue(object value)
        {
            m_value = value;
            // The tag is inferred from the boxed runtime type. int, uint, long and ulong all map
            // to Integer, and any other type, such as float, decimal or a null value, becomes
            // UserDefined.
            if (value is double)
                m_datatype = FieldDataType.Floating;
            else if (value is int || value is uint || value is long || value is ulong)
                m_datatype = FieldDataType.Integer;
            else if (value is string)
                m_datatype = FieldDataType.Text;
            else if (value is bool)
                m_datatype = FieldDataType.Boolean;
            else
                m_datatype = FieldDataType.UserDefined;
        }
        //------------------------------------------------------------------
        public FieldValue(FieldDataType type, object value)
        {
            // The tag is stored as given and is not checked against the value's runtime type; the
            // conversions and comparisons here look only at the runtime type.
            m_datatype = type;
            m_value = value;
        }

        // -------------------------------------------------------------------------------
        // value accessors
        // ------------------------------------------------------------------------------

        // convert value to double
        // (returns NaN if cannot convert)
        // -------------------------------------------------------------------------------
        public double ValueAsDouble()
        {
            // Null and DBNull give NaN, the same result as an unparseable string, so the return
            // value alone cannot tell the two apart.
            if (IsNull) return double.NaN;

            switch (value)
            {
                case double d:
                {
                    double result = d;
                    if (double.IsNaN(result)) return double.NaN;
                    return result;
                }
                case string value_string:
                {
                    double result;
                    // Parsing uses the current culture, so "3.5" yields 3.5 only where the decimal
                    // separator is a period; text that fails to parse yields NaN.
                    if (double.TryParse(value_string, out result))
                    {
                        return result;
                    }
                    else
                    {
                        return double.NaN;
                    }
                }
                case int integer:
                    return integer;
                case long l:
                    return l;
                default:
                    try
                    {
                        return Convert.ToDouble(value);
                    }
                    catch (Exception)
                    {
                        return double.NaN;
                    }
            }
        }

        // -------------------------------------------------------------------------------
        // convert value to Int32
        // (returns 0 if cannot convert or is NULL)
        // -------------------------------------------------------------------------------
        public int ValueAsInt32()
        {
            try
            {
                if (IsNull)
                {
                    return 0;
                }
                // Doubles are truncated toward zero, so 2.9 gives 2 and -2.9 gives -2.
                if (value is double)
                {
                    double n = (double)value;
                    return (int)n;
                }
                if (value is string)
                {
                    // Only whole-number text parses; "2.5" or "abc" gives 0 rather than a rounded
                    // value.
                    if (int.TryParse(value as string, out int result))
                    {
                        return result;
                    }

                    return 0;
                }
                // Other types go through Convert.ToInt32. A value that cannot be converted or is out
                // of range throws, which the catch below turns into 0.
                return Convert.ToInt32(value);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        // -------------------------------------------------------------------------------
        // convert value to string
        // (returns bad_String if value is NULL)
        // -------------------------------------------------------------------------------
        public string ValueAsString()
        {
            // Only a real null gives the placeholder here. DBNull goes through its own ToString
            // and becomes an empty string, and a NaN double becomes "NaN", whereas ToString maps
            // both to the placeholder.
            if (value == null) return bad_String;
            if (value is string) return value as string;
            return value.ToString();
        }

        // convert value to Int64
        // (returns 0 if cannot convert or is NULL)
        // -------------------------------------------------------------------------------
        public long ValueAsInt64()
        {
            if (IsNull) return 0;
            if (value is double)
            {
                double n = (double)value;
                // Truncates toward zero like ValueAsInt32, so 7.8 gives 7.
                return (long)n;
            }
            if (value is int)
            {
                int n = (int)value;
                return n;
            }
            if (value is string)
            {
                if (long.TryParse(value as string, out long result))
                {
                    return result;
                }

                return 0;
            }
            // Exceptions from Convert.ToInt64 are not caught here and reach the caller, whereas
            // ValueAsInt32 maps them to 0.
            return Convert.ToInt64(value);
        }

        // try to convert value to int - return a boolean update result variable
        // if it succeeded
        // -------------------------------------------------------------------------------
        public bool TryValueAsInt32(out int result)
        {
            // Returns false when the value is null or cannot be converted. A stored zero still
            // returns true.
            result = ValueAsInt32();
            // ValueAsInt32 maps every failure to 0, so a nonzero result proves success. Only a
            // zero needs the checks below, to tell a stored zero from a failed conversion.
            if (result != 0) return true;
            if (IsNull) return false;
            // For "0", int.TryParse succeeds and the method returns true; for "abc" it fails and
            // the method returns false.
            if (value is string) return int.TryParse(value as string, out _);
            // For a double 0.4 the result is 0, and Convert.ToInt32(0.4) succeeds, so the method
            // returns true.
            try
            {
                Convert.ToInt32(value);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // try to convert value to double - return a boolean update result variable
        // if it succeeded
        // -------------------------------------------------------------------------------
        public bool TryValueAsDouble(out double result)
        {
            result = ValueAsDouble();
            // NaN marks failure, so both a stored NaN and a null return false even though result
            // has been set.
            var isNan = double.IsNaN(result);
            return !isNan;
        }

        // try to convert value to string - return a boolean update result variable
        // if it succeeded
        // -------------------------------------------------------------------------------
        public bool TryValueAsString(out string result)
        {
            result = ValueAsString();
            // String inequality compares content, so a null value and text equal to the
            // placeholder both return false. DBNull yields an empty string and returns true.
            return result != bad_String;
        }

        /// <summary>
        /// Any object that is not a FieldValue, null included, is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is FieldValue)
            {
                FieldValue rhs = (FieldValue)obj;
                return this.Equals(rhs);
            }
            return false;
        }

        public bool Equals(FieldValue rhs)
        {
            bool bad1 = IsBad;
            bool bad2 = rhs.IsBad;

            // All bad values equal each other, so null, DBNull and NaN all match; this agrees with
            // GetHashCode returning 0 for each of them.
            if (bad1 && bad2) return true;
            // Good values use the boxed object's Equals, which also compares runtime types, so int
            // 5 and long 5 are unequal.
            if (bad1 || bad2) return false;
            else return value.Equals(rhs.value);
        }

        public int CompareTo(object obj)
        {
            // A non-FieldValue argument, null included, makes this instance compare greater.
            if (!(obj is FieldValue))
            {
                return 1;
            }

            FieldValue rhs = (FieldValue)obj;

            // The sentinel test runs before the bad-value test, so min_value also sorts ahead of
            // null, DBNull and NaN.
            if (value is double d && d.Equals(double.MinValue))
            {
                if (rhs.value is double rhs_d && rhs_d.Equals(double.MinValue))
                {
                    return 0;
                }

                return -1;
            }

            if (rhs.value is double rhs_d1 && rhs_d1.Equals(double.MinValue))
            {
                return 1;
            }

            // Bad values sort after every good value, and two bad values tie.
            if (IsBad && rhs.IsBad)
            {
                return 0;
            }

            if (IsBad)
            {
                return 1;
            }

            if (rhs.IsBad)
            {
                return -1;
            }

            // Values of different runtime types are not compared by content. They are ordered by
            // type name, so an int 5 against a long 5 never gives 0.
            if (value.GetType() != rhs.value.GetType())
            {
                // For example, System.Double sorts before System.Int32 because the full type names
                // are compared ordinally.
                return string.CompareOrdinal(value.GetType().FullName, rhs.value.GetType().FullName);
            }

            switch (value)
            {
                case double double_value:
                    return double_value.CompareTo((double)rhs.value);
                case int i:
                    return i.CompareTo((int)rhs.value);
                case uint ui:
                    return ui.CompareTo((uint)rhs.value);
                case long l:
                    return l.CompareTo((long)rhs.value);
                case ulong value1:
                    return value1.CompareTo((ulong)rhs.value);
                case string _:
                    // Text compares case-insensitively under the zh-cn culture, so "abc" and "ABC"
                    // tie; a new CultureInfo is created for each string comparison.
                    return string.Compare(value as string, rhs.value as string, new CultureInfo("zh-cn"),
                        CompareOptions.IgnoreCase);
            }

            if (value is bool)
            {
                // false sorts before true.
                return ((bool)value).CompareTo((bool)rhs.value);
            }

            // Same-type values of any other runtime type, for example decimal, compare as greater
            // here even against an equal value.
            return 1;
        }

        public override int GetHashCode()
        {
            // Every bad value hashes to 0, matching Equals, which treats them all as equal.
            if (IsBad) return 0;
            return this.value.GetHashCode();
        }
    }
}
