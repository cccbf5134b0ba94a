using System.Linq;
using System.Text;

namespace Weldalio.Util
{
    /// <summary>
    /// Full-width (SBC) and half-width (DBC) forms: U+3000 is the full-width space, U+FF01-U+FF5E
    /// the full-width forms of '!'-'~'. The conversions keep the string's length.
    /// </summary>
    public static class SBC_DBC
    {
        private const char FullSpace = '\u3000';
        private const int Offset = 0xFEE0;

        private static bool IsFullWidth(char c) => c == FullSpace || (c >= '\uFF01' && c <= '\uFF5E');

        /// <summary>
        /// True when the string holds a full-width character.
        /// </summary>
        public static bool is_SBC(string checkString)
        {
            return !string.IsNullOrEmpty(checkString) && checkString.Any(IsFullWidth);
        }

        /// <summary>
        /// True when the string holds no full-width character.
        /// </summary>
        public static bool is_DBC(string checkString)
        {
            return !is_SBC(checkString);
        }

        /// <summary>
        /// 半角转全角
        /// </summary>
        public static string ToSBC(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }
            var text = new StringBuilder(input.Length);
            foreach (char c in input)
            {
                text.Append(c == ' ' ? FullSpace : c >= '!' && c <= '~' ? (char)(c + Offset) : c);
            }
            return text.ToString();
        }

        /// <summary>
        /// 全角转半角
        /// </summary>
        public static string ToDBC(this string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }
            var text = new StringBuilder(input.Length);
            foreach (char c in input)
            {
                text.Append(c == FullSpace ? ' ' : IsFullWidth(c) ? (char)(c - Offset) : c);
            }
            return text.ToString();
        }
    }
}
