/*
 * Wraps a string code with value equality by string content and treats an empty code as the bad
 * value. Equals, the operators and IsNullOrBad all go through the static Equals, so any Code built
 * from an empty string is equal to BadCode.
 */
using System;

namespace Weldalio.Core
{
    public class Code : IEquatable<Code>
    {
        private string code = string.Empty;
        private static readonly Code s_BadCode = new Code(string.Empty);
        public Code(string code)
        {
            this.code = code;
        }
        public static bool IsNullOrBad(Code value)
        {
            // The == here compares content, so new Code(string.Empty) counts as bad even though it
            // is not the BadCode instance.
            return value == null || value == BadCode;
        }

        public static bool IsGood(Code value)
        {
            return !IsNullOrBad(value);
        }
        public bool IsBad
        {
            get { return string.IsNullOrEmpty(this.code); }
        }

        public static Code BadCode => s_BadCode;

        public override string ToString()
        {
            return this.code;
        }
        public override bool Equals(object obj)
        {
            if ((object)this == obj)
                return true;

            // Safe and simple way of doing this cast if incompatible types count as not equal.
            var codeObject = obj as Code;
            return Equals(this, codeObject);
        }

        public bool Equals(Code value)
        {
            if ((object)this == (object)value)
                return true;

            return Equals(this, value);
        }

        /// <summary>
        /// Same reference or both null is equal, exactly one null is not, and otherwise the wrapped
        /// strings are compared with string.Equals.
        /// </summary>
        public static bool Equals(Code codeA, Code codeB)
        {
            if ((object)codeA == (object)codeB)
                return true;

            if ((object)codeA == null || (object)codeB == null)
                return false;

            return (codeA.code.Equals(codeB.code));
        }

        public static bool operator ==(Code left, Code right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(Code left, Code right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// A null code hashes like the empty string, in line with IsBad, which treats null and
        /// empty alike.
        /// </summary>
        public override int GetHashCode()
        {
            return (this.code == null) ? string.Empty.GetHashCode() : this.code.GetHashCode();
        }
    }
}
