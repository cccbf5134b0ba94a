/*
 * Wraps a security code string in a value type that converts implicitly from string. A Code counts
 * as bad when null, empty or longer than 8 characters, and it compares and orders by that string.
 */
using System;

namespace Weldalio.Sdk
{
	public struct Code : IVerifyable, IEquatable<Code>, IComparable<Code>
	{
		public Code(string code_string)
		{
			this._code_string = code_string;
		}

		public static implicit operator Code(string code_string)
		{
			return new Code(code_string);
		}

		public bool IsBad
		{
			get {
				if (string.IsNullOrEmpty(_code_string))
				{
					return true;
				}
				if (_code_string.Length > 8)
					return true;
				return false;
			}
		}


		public override string ToString()
		{
			return this._code_string;
		}

		public static bool operator ==(Code lhs, Code rhs)
		{
			return lhs.Equals(rhs);
		}

		public static bool operator !=(Code lhs, Code rhs)
		{
			return !lhs.Equals(rhs);
		}

		public bool Equals(Code other)
		{
			// Either side null or empty makes the result false, so an empty Code is unequal even
			// to itself, and == on two empty codes gives false.
			if (string.IsNullOrEmpty(other._code_string) || string.IsNullOrEmpty(this._code_string))
				return false;
			
			return this._code_string.Equals(other._code_string);
		}
		
		public int CompareTo(Code other)
		{
			return this._code_string.CompareTo(other._code_string);
		}


		internal static readonly Code _bad_value = new Code("");

		private readonly string _code_string;
	}
}
