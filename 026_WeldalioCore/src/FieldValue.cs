/*
 * Wraps one value together with a type tag and offers lenient conversions to double, int, long,
 * string or any T, along with equality, hashing and ordering. The one-argument constructor infers
 * the tag from the runtime type, while the two-argument one takes the tag as given. A value counts
 * as bad when it is null, DBNull or a boxed NaN double. The conversions map bad input to NaN, 0 or
 * "--", and the Try methods report false by checking for those sentinel results. Equality and
 * hashing treat every bad value as one value; ordering puts double.MinValue first and bad values
 * after good ones.
 */
using System;
using System.Data.Common;

namespace Weldalio.Core
{
    public struct FieldValue : IEquatable<FieldValue>, IComparable
    {
        /// <summary>
        /// Tag UserDefined with a null value, so both IsBad and IsNull are true for it.
        /// </summary>
        public static FieldValue bad_value = new FieldValue(FieldDataType.UserDefined, null);
        /// <summary>
        /// CompareTo orders a double.MinValue value before every other value, bad values included,
        /// so this works as a lowest sentinel.
        /// </summary>
        public static FieldValue min_value = new FieldValue(double.MinValue);
        /// <summary>
        /// ValueAsString returns this for a null value, and TryValueAsString compares against it,
        /// so a genuine string "--" also reads as a failure there.
        /// </summary>
        public static string bad_String = "--";

        public FieldDataType datatype { get; }
        public object value { get; }

        public bool IsBad
        {
            // Extends IsNull with a NaN check, but only for a boxed double; a float NaN is not
            // bad.
            get { return value == DBNull.Value || value == null || ((value is double) && double.IsNaN((double)value)); }
        }

        public bool IsNull
        {
            get { return value == DBNull.Value || value == null; }
        }

        /// <summary>
        /// Bad values, DBNull included, print as "--", and so does any value whose own ToString
        /// throws.
        /// </summary>
        public override string ToString()
        {
            if (IsBad)
                return "--";

            try
            {
                return this.ValueAsString();
            }
            catch (Exception)
            {
                return "--";
            }
        }

        /// <summary>
        /// Tagging goes by runtime type only: 5L becomes Integer, while a short, float or decimal
        /// falls through to UserDefined.
        /// </summary>
        public FieldValue(object value)
            : this()
        {
            this.value = value;
            if (value is double)
            {
                this.datatype = FieldDataType.Floating;
            }
            else if ((value is int) || (value is uint) || (value is long) || (value is ulong))
            {
                this.datatype = FieldDataType.Integer;
            }
            else if (value is string)
            {
                this.datatype = FieldDataType.Text;
            }
            else if (value is bool)
            {
                this.datatype = FieldDataType.Boolean;
            }
            else
            {
                this.datatype = FieldDataType.UserDefined;
            }
        }

        /// <summary>
        /// The tag is not checked against the value, and every conversion below looks at the value,
        /// never the tag.
        /// </summary>
        public FieldValue(FieldDataType type, object value)
        {
            this.datatype = type;
            this.value = value;
        }

        public double ValueAsDouble()
        {
            if (this.IsNull)
            {
                return double.NaN;
            }
            if (this.value is double)
            {
                double result = (double)this.value;
                if (double.IsNaN(result))
                {
                    return double.NaN;
                }
                else
                {
                    return result;
                }

            }

            else if (this.value is string)
            {
                double result;
                if (double.TryParse(this.value as string, out result))
                    return result;
                else
                {
                    return double.NaN;
                }
            }
            else if (this.value is int)
            {
                return (int)this.value;
            }
            else if (this.value is long)
            {
                return (long)this.value;
            }
            else
            {
                try
                {
                    return Convert.ToDouble(this.value);
                }
                catch (Exception)
                {
                    return double.NaN;
                }
            }
        }

        /// <summary>
        /// A double is truncated toward zero, so 2.9 gives 2 and -2.9 gives -2. Unparsable text
        /// gives 0, which cannot be told apart from a real zero.
        /// </summary>
        public int ValueAsInt32()
        {
            if (this.IsNull)
            {
                return 0;
            }
            if (this.value is double)
            {
                return (int)(double)this.value;
            }
            else if (this.value is string)
            {
                int result;
                if (int.TryParse(this.value as string, out result))
                    return result;
                else
                {
                    return 0;
                }
            }
            else
            {
                // Other types go through Convert.ToInt32, so a long or uint in range converts; a
                // value that cannot be converted or is out of range throws.
                return Convert.ToInt32(this.value);
            }
        }

        /// <summary>
        /// Only null gives "--". DBNull is not caught here and yields DBNull's empty string, unlike
        /// ToString, which checks IsBad first.
        /// </summary>
        public string ValueAsString()
        {
            if (this.value == null)
                return bad_String;
            if (this.value is string)
            {
                return this.value as string;
            }
            return this.value.ToString();
        }

        /// <summary>
        /// Anything other than null or int is unboxed straight as long, so a boxed double, uint or
        /// string throws InvalidCastException.
        /// </summary>
        public long ValueAsInt64()
        {
            if (this.IsNull)
            {
                return 0;
            }
            if (this.value is int)
            {
                return (int)this.value;
            }
            else
            {
                return (long)this.value;
            }
        }

        public bool TryValueAsInt32(out int result)
        {
            // This returns false for null, unparsable text and values that do not convert to int.
            result = 0;
            if (this.IsNull)
                return false;
            // Text is parsed here and never reaches ValueAsInt32; other types rely on ValueAsInt32
            // throwing to produce false.
            if (this.value is string)
                return int.TryParse(this.value as string, out result);
            try
            {
                result = this.ValueAsInt32();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public bool TryValueAsDouble(out double result)
        {
            // False exactly when the result is NaN, which covers a stored NaN, null and unparsable
            // text alike.
            result = this.ValueAsDouble();
            return !double.IsNaN(result);
        }

        public bool TryValueAsString(out string result)
        {
            result = this.ValueAsString();
            return result != bad_String;
        }

        /// <summary>
        /// The value converted to T (the old SDK's form, which module code calls): a bad value or
        /// a failed conversion gives NaN for double and "--"/null for string; other targets throw.
        /// </summary>
        public T ValueAs<T>()
        {
            // A value that already is a T is returned as it is, even a NaN double.
            if (value is T)
                return (T)value;

            Type target = typeof(T);
            try
            {
                if (this.IsBad)
                {
                    if (target == typeof(double))
                        return (T)(object)double.NaN;
                    else if (target == typeof(string))
                        return (T)(object)bad_String;
                    else
                        throw new InvalidCastException();
                }
                // This string-to-double path parses in the current culture, whereas the general
                // conversion further down uses the invariant culture.
                if ((value is string) && (target == typeof(double)))
                {
                    double db;
                    if (!double.TryParse((string)value, out db))
                        return (T)(object)double.NaN;
                    return (T)(object)db;
                }
                // Convert.ChangeType cannot target Nullable<T>, so the underlying type is used
                // instead: for T = int? and a value of 5L, this converts to int and the boxed int
                // then casts to int?.
                if (target.IsGenericType && target.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    target = Nullable.GetUnderlyingType(target);
                }
                return (T)Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // A failed conversion gives null for string here, not the "--" that the bad-value
                // branch returns.
                if (target == typeof(double))
                    return (T)(object)double.NaN;
                else if (target == typeof(string))
                    return (T)(object)null;
                else
                    throw;
            }
        }
      

        //IEquatable
        public override bool Equals(object obj)
        {
            // Any object that is not a FieldValue compares unequal.
            FieldValue fv = obj is FieldValue ? (FieldValue)obj : new FieldValue();
            return (obj is FieldValue) && this.Equals(fv);
        }
        /// <summary>
        /// The tags are ignored, and the values must be Equal as objects, so a boxed int 1 and a
        /// boxed long 1 differ.
        /// </summary>
        public bool Equals(FieldValue rhs)
        {
            if (this.IsBad && rhs.IsBad)
                return true;
            if (this.IsBad || rhs.IsBad)
                return false;
            return this.value.Equals(rhs.value);
        }

        //IComparable
        public int CompareTo(object obj)
        {
            // A non-FieldValue argument sorts before this value.
            if (!(obj is FieldValue))
                return 1;
            FieldValue rhs = (FieldValue)obj;
            if (value is double && ((double)value).Equals(double.MinValue))
            {
                if (rhs.value is double && ((double)rhs.value).Equals(double.MinValue))
                    return 0;
                //20150422 @因为这个函数的利用情况，top_value都应该是在左边
                return -1;
            }
            else if (rhs.value is double && ((double)rhs.value).Equals(double.MinValue))
            {
                return 1;
            }
            // Bad values sort after good ones and tie with each other.
            if (this.IsBad && rhs.IsBad)
                return 0;
            if (this.IsBad)
                return 1;
            if (rhs.IsBad)
                return -1;
            // Mixed runtime types, such as int against long, are never equal and are ordered by
            // type name.
            if (this.value.GetType() != rhs.value.GetType())
                return string.CompareOrdinal(this.value.GetType().FullName, rhs.value.GetType().FullName); // hmmmm .. don't be strange pls

            // Both values here share one runtime type. Text compares case-insensitively under the
            // zh-CN culture, and a type that is not IComparable ties with everything.
            if (this.value is double)
                return ((double)this.value).CompareTo((double)rhs.value);
            else if (this.value is int)
                return ((int)this.value).CompareTo((int)rhs.value);
            else if (this.value is uint)
                return ((uint)this.value).CompareTo((uint)rhs.value);
            else if (this.value is long)
                return ((long)this.value).CompareTo((long)rhs.value);
            else if (this.value is ulong)
                return ((ulong)this.value).CompareTo((ulong)rhs.value);
            else if (this.value is string)
                return string.Compare(this.value as string, rhs.value as string, new System.Globalization.CultureInfo("zh-CN"), System.Globalization.CompareOptions.IgnoreCase);
            else if (this.value is bool)
                return ((bool)this.value).CompareTo((bool)rhs.value);
            else if (this.value is IComparable)
                return ((IComparable)this.value).CompareTo(rhs.value);
            else
                return 0;
        }

        public override int GetHashCode()
        {
            // All bad values hash to 0, which keeps hashing in line with Equals treating them as
            // equal.
            return this.IsBad ? 0 : this.value.GetHashCode();
        }
    }
}
