/*
 * Wraps a security code string in a value type whose equality, hashing and text form all come from
 * that one string. A default Code holds a null string; IsBad treats it like the empty BadCode, and
 * GetHashCode hashes it like the empty string.
 */
using System;

namespace Weldalio.Core
{
    public struct Code : IEquatable<Code>
    {
        public static Code BadCode { get; } = new Code(string.Empty);
        public bool IsBad
        {
            get
            {
                return string.IsNullOrEmpty(code_string);
            }
        }

        public Code(string code)
        {
            this.code_string = code;
        }

        string code_string
        {
            get;
            set;
        }

        public override string ToString()
        {
            return code_string;
        }

        #region 接口及操作符重载 IEquatable<Code>
        public override bool Equals(object obj)
        {
            return (obj is Code) && this == (Code)obj;
        }

        public bool Equals(Code code)
        {
            return this == code;
        }

        public static bool operator ==(Code left, Code right)
        {
            // String == is ordinal and case-sensitive, so "abc" and "ABC" are different codes, and
            // a null string is not equal to an empty one.
            return left.code_string == right.code_string;
        }

        public static bool operator !=(Code left, Code right)
        {
            return !(left == right);
        }

        public override int GetHashCode()
        {
            if (this.code_string == null)
            {
                return string.Empty.GetHashCode();
            }
            else
            {
                return this.code_string.GetHashCode();
            }
        }
        #endregion
    }
}
