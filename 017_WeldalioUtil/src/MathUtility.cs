using System;

namespace Weldalio.Util
{
    /// <summary>
    /// Base-32 conversions of non-negative integers, digits 0-9 then A-V.
    /// </summary>
    public static class MathUtility
    {
        private const string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUV";

        /// <summary>
        /// nSrc is a non-negative decimal integer; the result is left-padded with '0' to length.
        /// </summary>
        public static string Number10To32(string nSrc, int length = 0)
        {
            ulong value = ulong.Parse(nSrc.Trim());
            string text = "";
            do
            {
                text = Digits[(int)(value % 32)] + text;
                value /= 32;
            }
            while (value > 0);
            return text.PadLeft(length, '0');
        }

        public static string Number10To32(long nSrc, int length = 0)
        {
            return Number10To32(nSrc.ToString(), length);
        }

        /// <summary>
        /// Letters are read in either case; a character outside the digits throws FormatException.
        /// </summary>
        public static string Number32To10(string strDst)
        {
            ulong value = 0;
            foreach (char c in strDst.Trim().ToUpperInvariant())
            {
                int digit = Digits.IndexOf(c);
                if (digit < 0)
                {
                    throw new FormatException(strDst);
                }
                value = checked(value * 32 + (ulong)digit);
            }
            return value.ToString();
        }
    }
}
