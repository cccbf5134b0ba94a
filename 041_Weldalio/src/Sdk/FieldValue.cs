/*
 * Wraps one boxed value with a DataType tag and defines conversion, equality, hashing and ordering
 * around bad values, which are those that are null or a Double NaN. The tag is either inferred
 * from the runtime type or given, but IsBad, Equals and CompareTo read only the boxed value and
 * its runtime type. ValueAs converts to a requested type, turning failures into NaN for Double and
 * into a marker or null for String, and TryValueAs turns its exceptions into false. Ordering puts
 * Double.MinValue first and bad values last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Weldalio.Sdk {
    public struct FieldValue : IVerifyable, IEquatable<FieldValue>,
IComparable, IEqualityComparer<FieldValue> {
        /// <summary>
        /// Its value is null, so it reports IsBad whatever its tag.
        /// </summary>
        public static FieldValue bad_value = new
FieldValue(DataType.UserDefined, null);

        /// <summary>
        /// CompareTo puts a Double.MinValue ahead of every other value, bad ones included, so this
        /// value sorts first in any list.
        /// </summary>
        public static FieldValue min_value = new FieldValue(double.MinValue);
        public static readonly String bad_String = "--";

        public DataType datatype {
            get;
        }

        public Object value {
            get;
        }

        public bool IsBad {
            get {
                return value == null ||
                    ( value is Double && Double.IsNaN((Double)value) );
            }
        }

        public override string ToString() {
            if (IsBad) {
                return bad_String;
            }
            try {
                return this.ValueAs<String>();
            }
            catch (Exception) {
                return bad_String;
            }
        }

        public FieldValue(Object value) {
            this.value = value;

            // Only these four integer types map to Integer; a Single, Decimal or null value, for
            // example, falls through to UserDefined.
            if (value is Double)
                datatype = DataType.Floating;
            else if ( value is Int32 || value is UInt32 ||
                value is Int64 || value is UInt64 )
                datatype = DataType.Integer;
            else if (value is String)
                datatype = DataType.Text;
            else if (value is Boolean)
                datatype = DataType.Boolean;
            else
                datatype = DataType.UserDefined;
        }

        public FieldValue(DataType type, Object value) {
            datatype = type;
            this.value = value;
        }

        #region Convert values between different data types

        /// <summary>
        /// Check whether the type of the value is compatible with the
///     target type.
        /// </summary>
        /// <typeparam name="T">
        /// T is the "to" type
        /// </typeparam>
        /// <returns>
        /// Creates an object from the field value and the target type
        /// </returns>
        public T ValueAs<T>() {
            if ( value is T )
                return (T)value;

            Type target = typeof(T);

            try {
                //***************************************************************
                // For bad value, just return a value whose type is
                // compatible with the target type.
                if (this.IsBad) {
                    // A bad value converts only to Double (NaN) or String (the marker); any other
                    // target throws here, and the catch below rethrows it since the target is
                    // neither.
                    if (target == typeof(Double))
                        return (T)(Object)Double.NaN;
                    else if (target == typeof(String))
                        return (T)Convert.ChangeType(bad_String, target,
CultureInfo.InvariantCulture);
                    else
                        throw new InvalidCastException();
                }

                //*************************************************************
                // If the original type is string, and it expects a floating
                //     value, try to convert the value.
                if ((value is String) && (target == typeof(Double))) {
                    Double db;
                    // Double.TryParse is called without a culture argument, so the current culture
                    // applies; an unparseable text such as "abc" yields NaN instead of throwing.
                    if (!Double.TryParse((String)value, out db))
                        return (T)(Object)Double.NaN;
                    return (T)(Object)db;
                }

                //*************************************************************
                // For generic nullable type, remove the nullability.
                    if (target.IsGenericType &&
                        (target.GetGenericTypeDefinition() ==
typeof(Nullable<>)) ) {

                    // Convert.ChangeType cannot target Nullable<T> directly, so for double? the
                    // conversion is done to double and the boxed result is then cast to T.
                    target = Nullable.GetUnderlyingType(target);
                }

                // For example Int32 42 asked for as Int64 becomes 42L; Text "x" asked for as Int32
                // throws FormatException, which reaches the catch below.
                return (T)Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            catch (Exception e) {

                // Conversion failures become NaN for Double and null for String, not the "--"
                // marker used for bad values; any other target rethrows.
                if (target == typeof(Double))
                    return (T)(Object)Double.NaN;
                else if (target == typeof(String))
                    return (T)(Object)null;
                else
                    throw e;
            }
        }

        public bool TryValueAs<T>(out T result) {
            try {
                result = ValueAs<T>();
                return true;
            }
            catch (Exception) {
                // Any exception from ValueAs, such as a bad value asked for as Int32, lands here
                // with result set to default, e.g. 0.
                result = default(T);
                return false;
            }
        }
        #endregion

        #region IEquatable<Field> Members

        public bool Equals(FieldValue other) {
            // Two bad values are equal, so null equals NaN; the DataType tag is not compared.
            if ( IsBad && other.IsBad )
                return true;

            if ( IsBad || other.IsBad )
                return false;

            // Runtime types must match exactly: Int32 5 and Int64 5 are not equal.
            if (value.GetType() != other.value.GetType())
                return false;

            return value.Equals(other.value);
        }

        #endregion

        #region IComparable Members

        public int CompareTo(Object obj) {
            if (!(obj is FieldValue))
                return 1;

            FieldValue other = (FieldValue)obj;
            //*******************************************************************
            // The minimum value will be always the first data in the list

            if(this.value is double)
            {
                // Double.MinValue is checked before badness, so it sorts ahead even of a bad
                // value, and two MinValues compare as equal.
                if(((double)this.value).Equals(double.MinValue))
                {
                    if(other.value is double)
                    {
                        if(((double)other.value).Equals(double.MinValue))
                            return 0;
                    }
                    return -1;
                }
            }
            if(other.value is double)
            {
                if(((double)other.value).Equals(double.MinValue))
                    return 1;
            }

            //********************************************************************
            if ( IsBad && other.IsBad )
                return 0;

            // Bad values sort after every good value.
            if ( IsBad )
                return 1;

            if ( other.IsBad )
                return -1;

            // Values of different runtime types return 1 whichever is on the left, so an Int32 and
            // a String each report being greater than the other.
            if (value.GetType() != other.value.GetType())
                return 1;

            // Both values now share one runtime type, so the casts succeed; strings compare
            // case-insensitively under zh-CN culture rules.
            if (value is Double)
                return ( (Double)value ).CompareTo( (Double)other.value);

            else if (value is Int32)
                return ( (Int32)value ).CompareTo( (Int32)other.value);

            else if (value is UInt32)
                return ( (UInt32)value ).CompareTo( (UInt32)other.value);

            else if (value is Int64)
                return ( (Int64)value ).CompareTo( (Int64)other.value);

            else if (value is UInt64)
                return ( (UInt64)value ).CompareTo( (UInt64)other.value);

            else if ( value is String )
                return String.Compare( value as String, other.value as
String, new CultureInfo("zh-CN"), CompareOptions.IgnoreCase);

            else if (value is Boolean)
                return ( (Boolean)value ).CompareTo( (Boolean)other.value);
            else
                return 1;
        }

        #endregion

        #region IEqualityComparer<FieldValue> Members

        public bool Equals(FieldValue x, FieldValue y) {
            // Same rules as the instance Equals, applied to the two given values; the instance
            // itself is not consulted.
            if (x.IsBad && y.IsBad)
                return true;

            if (x.IsBad || y.IsBad)
                return false;

            if (x.value.GetType() != y.value.GetType())
                return false;

            return x.value.Equals(y.value);
        }

        /// <summary>
        /// All bad values share one hash, and a good value hashes by its value alone, matching
        /// the bad-value and type rules used in Equals.
        /// </summary>
        public int GetHashCode(FieldValue obj) {
            if (obj.IsBad)
                return 0;
            return obj.value.GetHashCode();
        }

        #endregion
    }
}
