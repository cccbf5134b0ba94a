namespace Weldalio.Core.Protocols
{
    public static partial class StringExtension
    {
        /// <summary>
        /// The text without the NUL characters that pad fixed-width text of a reply's records.
        /// </summary>
        public static string TrimZeroEnd(this string value)
        {
            return value.TrimEnd('\0');
        }
    }
}
